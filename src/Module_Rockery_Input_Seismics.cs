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
[RAtt(R.Name,"Seismics",R.Description,"Rockery Wall Seismic Parameters")]
public class Module_Rockery_Input_Seismics : RTab
{
	[RAtt(R.Name,"A", R.Description,"Peak Ground Acceleration coefficient as a fraction of gravity", R.Format,"0.0##", R.MinMax,0f,0.6f, R.Val,0.25f, R.Slider) ]
	public REntryFloat A;			//Peak Ground Acceleration coefficient
	/// <summary>
	/// When true, Kh is set from A on each change of A, and a hand-set Kh is replaced.
	/// </summary>
	[RAtt(R.Name,"Calc K_h", R.Description,"Automatically calculate Kh from A, Kh = A/2", R.Val,true) ]
	public REntryBool CalcKh;		//Calculate Kh
	[RAtt(R.Name,"K_h", R.Description,"Horizontal seismic coefficient", R.Format,"0.0##", R.MinMax,0f,0.3f, R.Val,0.125f, R.Slider) ]
	public REntryFloat Kh;		//Horizontal seismic coefficient
	/// <summary>
	/// Its range of 0 to 50 is much wider than Kh's 0 to 0.3.
	/// </summary>
	[RAtt(R.Name,"K_v", R.Description,"Vertical seismic coefficient", R.Format,"0.0##", R.MinMax,0,50, R.Val,0, R.Slider) ]
	public REntryFloat Kv;		//Vertical seismic coefficient
	
	public Module_Rockery_Input_Seismics(){}
#region Properties
	public Module_Rockery_Input Input{ get{return (ParentEntryList==null)?null:ParentEntryList.parentTab as Module_Rockery_Input;} }
#endregion
	public override void ValueChanged(REntry entry=null, object prevVal=null, bool save=false)
	{
		// The A/2 rule applies only when A itself changes; switching CalcKh back on does not
		// recompute Kh.
		if(entry==A && CalcKh.v)
		{
			// The default A of 0.25 gives the default Kh of 0.125.
			Kh.v = (float)A/2f;
		}
		base.ValueChanged(entry,prevVal,save);
		if(Input!=null){Input.Calc();}
	}
}
