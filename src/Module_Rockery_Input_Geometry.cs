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
[RAtt(R.Name,"Geometry",R.Description,"Rockery Wall Geometry")]
public class Module_Rockery_Input_Geometry : RTab
{
	public Module_Rockery_Input_Geometry(){}
	
	/// <summary>
	/// Total height is bounded to 1.2 to 4.572 m; Hr's upper bound follows it at runtime.
	/// </summary>
	[RAtt(R.Name,"H", R.Description,"Rockery height, total", R.Unit,"m", R.Format,"0.0#", R.MinMax,1.2,4.572, R.Val,2.7f, R.Slider) ]
	public REntryFloat H;		//Rockery height, total
	/// <summary>
	/// The default exposed height of 2.4 m is the default H of 2.7 m minus the default embedment D
	/// of 0.3 m.
	/// </summary>
	[RAtt(R.Name,"H_r^", R.Description,"Rockery height, exposed", R.Unit,"m", R.Format,"0.00", R.MinMax,0.2,4.572, R.Val,2.4f, R.Slider) ]
	public REntryFloat Hr;		//Rockery height, exposed
	[RAtt(R.Name,"D", R.Description,"Embedment depth at toe of rockery", R.Unit,"m", R.Format,"0.00", R.MinMax,0,1, R.Val,0.3f, R.Slider) ]
	public REntryFloat D;		//Embedment depth at toe of rockery
	[RAtt(R.Name,"B", R.Description,"Base rock width", R.Unit,"m", R.Format,"0.00", R.MinMax,0.3f,3, R.Val,1.4f, R.Slider) ]
	public REntryFloat B;		//Base rock width
	[RAtt(R.Name,"D_f", R.Description,"Depth of soil to neglect for passive resisting force", R.Unit,"m", R.Format,"0.0#", R.MinMax,0,1, R.Val,0, R.Slider) ]
	public REntryFloat Df;		//Depth of soil to neglect for passive resisting force
	[RAtt(R.Name,"{b}", R.Description,"Retained ground surface inclination (\"backslope\")", R.Unit,"^o", R.Format,"0.0", R.MinMax,0,35, R.Val,0, R.Slider) ]
	public REntryFloat Beta;	//Retained ground surface inclination
	[RAtt(R.Name,"Face", R.Description,"Face Ratio: 1/Face", R.Format,"0.0", R.MinMax,3,8, R.Val,4, R.Slider) ]
	public REntryFloat FaceRatio;	//Face
	[RAtt(R.Name,"Backcut", R.Description,"Backcut Ratio, 1/Backcut", R.Format,"0.0", R.MinMax,2,10, R.Val,8, R.Slider) ]
	public REntryFloat BackcutRatio;	//backcut
	/// <summary>
	/// Derived from BackcutRatio only when that entry changes; e.g. a ratio of 8 gives about 82.9
	/// degrees.
	/// </summary>
	[RAtt(R.Name,"{a}", R.Description,"{a} = tan^-1_(Backcut)", R.Unit,"^o", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat Alpha;	//{a}
	[RAtt(R.Name,"{y}", R.Description,"{y} = 90 - {a}", R.Unit,"^o", R.Format,"0.0#", R.ReadOnly) ]
	public REntryFloat Psi;	//{y}
	[RAtt(R.Name,"q_s^", R.Description,"Vertical surcharge on surface behind rockery", R.Unit,"kN/m^3", R.Format,"0.00", R.MinMax,0,50, R.Val,12.36f, R.Slider) ]
	public REntryFloat qs;		//Vertical surcharge on surface behind rockery
	[RAtt(R.Name,"{g}_R", R.Description,"Unit weight of rockery facing (net density, including voids)", R.Unit,"kN/m^3", R.Format,"0.0", R.MinMax,20,25, R.Val,23.5f, R.Slider) ]
	public REntryFloat GammaR;	//Unit weight of rockery facing
	
#region Properties
	public Module_Rockery_Input Input{ get{return (ParentEntryList==null)?null:ParentEntryList.parentTab as Module_Rockery_Input;} }
#endregion

	/// <summary>
	/// Runs the H handler once at start so Hr's limit and value match the loaded H.
	/// </summary>
	public override void StartGui()
	{
		base.StartGui();
		ValueChanged(H);
	}
	public override void ValueChanged(REntry entry=null, object prevVal=null, bool save=false)
	{
		if(entry==H)
		{
			// Caps the exposed height at the total height so Hr can never exceed H.
			Hr.max = H.v;
			// Keeps H = Hr + D by holding D and moving Hr, e.g. H 2.7 with D 0.3 gives Hr 2.4.
			Hr.v = H.v-D.v;
		}
		else if(entry==Hr){		D.w = H-Hr;	}
		else if(entry==D){		Hr.w = H-D;	}
		else if(entry==BackcutRatio){
			Alpha.v = RMath.ATanDeg(BackcutRatio);
			// Psi is the complement of Alpha; with Alpha 82.9 it is 7.1 degrees.
			Psi.v = 90-Alpha;
		}
		base.ValueChanged(entry,prevVal,save);
		// Every geometry edit triggers a full recalculation once the base handler has run.
		if(Input!=null){Input.Calc();}
	}
}
