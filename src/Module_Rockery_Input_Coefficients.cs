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
[RAtt(R.Name,"Coefficients",R.Description,"Rockery Wall Output Coefficients")]
public class Module_Rockery_Input_Coefficients : RTab
{
	/// <summary>
	/// Output-only tab: every value here is marked ReadOnly and is filled in by Input.Calc, not
	/// edited by the user.
	/// </summary>
	[RAtt(R.Name,"K_a", R.Description,"Lateral earth pressure coefficient", R.Format,"0.0##", R.ReadOnly) ]
	public REntryFloat Ka;	//Lateral earth pressure coefficient
	[RAtt(R.Name,"F_H", R.Description,"Total horizontal force", R.Format,"0.0", R.ReadOnly, R.Unit, "kN/m^3") ]
	public REntryFloat F_H;	//Total horizontal force
	[RAtt(R.Name,"W", R.Description,"Wall weight", R.Format,"0.0", R.ReadOnly, R.Unit, "kN/m") ]
	public REntryFloat W;	//Wall weight
	[RAtt(R.Name,"F_{m}", R.Description,"Frictional Resistance", R.Format,"0.0", R.ReadOnly, R.Unit, "kN/m") ]
	public REntryFloat Fm;	//Frictional Resistance
	[RAtt(R.Name,"F_p", R.Description,"Passive Frictional Resistance", R.Format,"0.0", R.ReadOnly, R.Unit, "kN/m") ]
	public REntryFloat Fp;	//Passive Frictional Resistance
	[RAtt(R.Name,"M_o", R.Description,"External moment overturning", R.Format,"0.0", R.ReadOnly, R.Unit, "kN-m/m") ]
	public REntryFloat Mo;	//External moment overturning
	[RAtt(R.Name,"M_r", R.Description,"External moment overturning resistance", R.Format,"0.0", R.ReadOnly, R.Unit, "kN-m/m") ]
	public REntryFloat Mr;	//External moment overturning resistance
	
	/// <summary>
	/// When true, the three bearing factors below are recalculated by Input.CalcN instead of being
	/// taken as typed.
	/// </summary>
	[RAtt(R.Name,"N",  R.Description,"Automatically calculate N_q^, N_c^, and N_{g}^, assuming flat downslope", R.Val,true) ]
	public REntryBool CalcN;	//Calculate bearing capacity factors
	[RAtt(R.Name,"N_q",  R.Description,"Bearing capacity factor", R.Format,"0.0", R.MinMax,0,50, R.Val,32.2f, R.Slider) ]
	public REntryFloat Nq;	//Bearing capacity factor
	[RAtt(R.Name,"N_c",  R.Description,"Bearing capacity factor", R.Format,"0.0", R.MinMax,0,50, R.Val,48.1f, R.Slider) ]
	public REntryFloat Nc;	//Bearing capacity factor
	[RAtt(R.Name,"N_{g}",  R.Description,"Bearing capacity factor", R.Format,"0.0", R.MinMax,0,50, R.Val,33.3f, R.Slider) ]
	public REntryFloat Ngamma;	//Bearing capacity factor
	
	public Module_Rockery_Input_Coefficients(){}
#region Properties
	/// <summary>
	/// Null until this tab is placed in an entry list whose parent tab is a Module_Rockery_Input;
	/// callers must check before use.
	/// </summary>
	public Module_Rockery_Input Input{ get{return (ParentEntryList==null)?null:ParentEntryList.parentTab as Module_Rockery_Input;} }
#endregion
public override string ReportText()
	{
		// Appends one line per internal overturning height after the base report; this assumes
		// Input is set and FSint_Hp is at least as long as FSint.
		string txt = base.ReportText();
		for(int i=0; i< Input.FSint.Length; i++)
		{
			txt+=	RStringExtensions.Append("\r\nFS_int^[",Input.FSint_Hp[i].ToString("0.0#"),"]\tFactor of safety with respect to internal (inter-rock) overturning at corresponding Height\t",Input.FSint[i].ToString("0.0"),"\t\t",Input.FSint[i].ToString("0.0"));
		}
		return txt;
	}
	public override void ValueChanged(REntry entry=null, object prevVal=null, bool save=false)
	{
		// With automatic factors on, an edit to Nq, Nc or Ngamma is overwritten by CalcN, so a
		// hand-entered value does not stick.
		if(CalcN && Input!=null && Nq!=null && Nc!=null && Ngamma!=null)
		{
			if(entry == Nq)
			{
				Input.CalcN();
			}else if(entry == Nc)
			{
				Input.CalcN();
			}else if(entry == Ngamma)
			{
				Input.CalcN();
			}
		}
		// Toggling CalcN either way reruns the full calculation so the outputs match the new mode.
		if(entry == CalcN && Input!=null)
		{
			Input.Calc();
		}
		// With automatic factors off, hand edits to a factor feed straight into a full
		// recalculation.
		if(!CalcN && Input!=null)
		{
			if(entry==Nq || entry==Nc || entry==Ngamma){Input.Calc();}
		}
		
		// The base handler runs last, after the recalculation has already updated the values.
		base.ValueChanged(entry,prevVal,save);
	}
}
