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
[RAtt(R.Name,"More Coefficients",R.Description,"Rockery Wall Output Coefficients")]
public class Module_Rockery_Input_Coefficients2 : RTab
{
	/// <summary>
	/// Output-only tab for the bearing and seismic results; Input.Calc writes these values and the
	/// user cannot edit them.
	/// </summary>
	[RAtt(R.Name,"e", R.Description,"Eccentricty", R.Format,"0.00", R.ReadOnly) ]
	public REntryFloat e;		//Eccentricty
	/// <summary>
	/// R_max is the on-screen label for Q_max; the Q_ and R_ names refer to the same bearing
	/// pressures.
	/// </summary>
	[RAtt(R.Name,"R_max", R.Description,"Q_max^, Maximum applied bearing pressure at toe of base rock due to moment eccentricity", R.Unit,"kPa ", R.Format,"0.00", R.ReadOnly) ]
	public REntryFloat Qmax;		//Maximum bearing pressure
	[RAtt(R.Name,"R_ult", R.Description,"Q_ult^, Terzaghi bearing capacity", R.Format,"0.00", R.ReadOnly, R.Unit,"kPa ") ]
	public REntryFloat Qult;		//Terazaghi bearing capacity
	[RAtt(R.Name,"R_maxs", R.Description,"Q_maxs^, Maximum applied seismic bearing pressure", R.Format,"0.00", R.ReadOnly, R.Unit,"kPa ") ]
	public REntryFloat Qmaxs;		//Maximum applied seismic bearing pressure
	[RAtt(R.Name,"K_ae", R.Description,"Seismic earth pressure coefficient", R.Format,"0.0##", R.ReadOnly) ]
	public REntryFloat Kae;		//Seismic earth pressure coefficient
	[RAtt(R.Name,"F_A", R.Description,"Lateral surcharge pressure", R.Format,"0.0", R.ReadOnly, R.Unit,"kN/m") ]
	public REntryFloat F_A;		//Lateral surcharge pressure
	[RAtt(R.Name,"F_AE", R.Description,"Seismic surcharge pressure", R.Format,"0.0", R.ReadOnly, R.Unit,"kN/m") ]
	public REntryFloat F_AE;		//Seismic surcharge pressure 
	/// <summary>
	/// Change in seismic surcharge force; its value comes from Input.Calc.
	/// </summary>
	[RAtt(R.Name,"{D}F_AE", R.Description,"Delta seismic surcharge pressure", R.Format,"0.0", R.ReadOnly, R.Unit,"kN/m") ]
	public REntryFloat dF_AE;		//Delta seismic surcharge pressure
	
	public Module_Rockery_Input_Coefficients2(){}
}
