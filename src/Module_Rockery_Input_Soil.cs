using UnityEngine;

using LorriMex;

//START: Menu Attributes
using R = LorriMex.ERAtt;						//ERAtt is an enum
using RAtt = LorriMex.RAtt;						//RAtt class is an [attribute] that can be associated with a field or property
//END:   Menu Attributes

//START: Module Attributes
using RM = LorriMex.ERM;						//ERM is an enum
using RMAtt = LorriMex.RMAtt;					//RMAtt class is an [attribute] that can be associated with a class
//END:   Module Attributes

[System.Serializable]
[RAtt(R.Name,"Soil",R.Description,"Rockery Wall Soil Parameters")]
public class Module_Rockery_Input_Soil : RTab
{
	/// <summary>
	/// The extra "ReadOnly" argument ties editability to the ReadOnly property below, so soil
	/// inputs lock without a valid project key.
	/// </summary>
	[RAtt(R.Name,"{g}_s^", R.Description,"Unit weight of retained soil", R.Unit,"kN/m^3", R.Format,"0.#", R.MinMax,15, 25, R.Val,20.6f, R.Slider, R.ReadOnly, "ReadOnly", true) ]
	public REntryFloat GammaS;	//Unit weight of retained soil
	[RAtt(R.Name,"{f}", R.Description,"Soil friction angle / angle of internal friction", R.Unit,"^o", R.Format,"0.#", R.MinMax,25,40, R.Val,33 ,R.Slider, R.ReadOnly, "ReadOnly", true ) ]
	public REntryFloat Phi;		//Soil friction angle
	/// <summary>
	/// Derived from Phi only; the default Phi of 33 gives 22 degrees.
	/// </summary>
	[RAtt(R.Name,"{d}", R.Description,"{s} = 2/3{f}", R.Unit,"^o", R.Format,"0.#", R.ReadOnly) ]
	public REntryFloat Delta;		//Two thirds of the soil friction angle
	[RAtt(R.Name,"C", R.Description,"Effective cohesion for soil beneath foundation", R.Unit,"kPa", R.Format,"0.0##", R.MinMax,0,10, R.Val,0 ,R.Slider, R.ReadOnly, "ReadOnly", true ) ]
	public REntryFloat C;		//Effective cohesion
	[RAtt(R.Name,"{f}_f", R.Description,"Friction angle of foundation soil and soil at toe of rockery", R.Unit,"^o", R.Format,"0.#", R.MinMax,0,40, R.Val,0, R.Slider, R.ReadOnly, "ReadOnly", true) ]
	public REntryFloat PhiF;		//Friction angle of foundation soil and soil at toe of rockery
	[RAtt(R.Name,"Calc {m}", R.Description,"Automatically calculate {m} from {f}, {m} = tan({f})", R.Val,true) ]
	public REntryBool CalcMu;		//Calculate Mu
	/// <summary>
	/// The default of 0.649 is tan(33 degrees), matching the default Phi.
	/// </summary>
	[RAtt(R.Name,"{m}", R.Description,"Allowable sliding friction factor", R.Format,"0.000", R.MinMax,0.3f,0.75f, R.Val,0.649f ,R.Slider, R.ReadOnly, "ReadOnly", true ) ]
	public REntryFloat Mu;		//Allowable sliding friction factor
	[RAtt(R.Name,"{g}", R.Description,"Effective unit weight for soil beneath foundation", R.Unit,"kN/m^3", R.Format,"0.#", R.MinMax,0,5000, R.Val,20.6f, R.Slider, R.ReadOnly, "ReadOnly", true ) ]
	public REntryFloat Gamma;	//Effective unit weight for soil
	[RAtt(R.Name,"{f}_BC", R.Description,"Foundation soil friction angle", R.Unit,"^o", R.Format,"0.#", R.MinMax,0,60, R.Val,33 ,R.Slider, R.ReadOnly, "ReadOnly", true ) ]
	public REntryFloat PhiBC;	//Foundation soil friction angle
	
	public Module_Rockery_Input_Soil(){}
	
#region Properties
	/// <summary>
	/// Through Input while this tab is a row of Input's list; a loaded project makes the module its parent tab.
	/// </summary>
	public Module_Rockery Rockery{ get{return (Input!=null)?Input.Rockery:ParentTab as Module_Rockery;} }
	public Module_Rockery_Project Project{ get{return (Rockery==null)?null:Rockery.Project;} }
	public Module_Rockery_Input Input{ get{return (ParentEntryList==null)?null:ParentEntryList.parentTab as Module_Rockery_Input;} }
	/// <summary>
	/// True, meaning locked, unless a project is present with a valid key; a missing parent or
	/// project also locks and writes a message.
	/// </summary>
	bool ReadOnly{
		get{
			if(Project){
				if(Project.IsValidKey){return false;}
				RBase.Write("Project != null, but IsValidKey == false");
				return true;
			}
			if(ParentTab==null){	RBase.Write("ParentModule == null");	}
			else{	RBase.Write("Rockery.Project == null");	}
			return true;
		}
	}
#endregion
	public override void ValueChanged(REntry entry=null, object prevVal=null, bool save=false)
	{
		if(entry==Phi)
		{
			Delta.v = 2f/3f *(float)Phi;
			// Mu follows Phi only while CalcMu is set; with it off, Mu keeps its last value.
			if(CalcMu.v){Mu.v = RMath.TanDeg(Phi);}
		}
		else if(entry==CalcMu && CalcMu.v){Mu.v = RMath.TanDeg(Phi);}
		base.ValueChanged(entry,prevVal,save);
		// Recalculation runs after the base handler, so Delta and Mu are already updated when it
		// runs.
		if(Input!=null){Input.Calc();}
	}
}
