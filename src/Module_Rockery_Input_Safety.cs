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
[RAtt(R.Name,"Safety Factors",R.Description,"Rockery Wall Factors of Safety")]
public class Module_Rockery_Input_Safety : RTab
{
	/// <summary>
	/// Output-only tab: each factor of safety is filled in by Input.Calc and marked ReadOnly.
	/// </summary>
	[RAtt(R.Name,"FS_sl", R.Description,"Factor of safety with respect to base sliding", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSsl;		//Factor of safety with respect to base sliding
	[RAtt(R.Name,"FS_ot", R.Description,"Factor of safety with respect to external overturning", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSot;		//Factor of safety with respect to external overturning
	[RAtt(R.Name,"FS_bc", R.Description,"Factor of safety with respect to bearing capacity", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSbc;		//Factor of safety with respect to bearing capacity
	/// <summary>
	/// Minimum over the heights listed in Input.FSint, which the Coefficients report prints line by
	/// line.
	/// </summary>
	[RAtt(R.Name,"FS_int,ot", R.Description,"Factor of safety with respect to internal (inter-rock) overturning", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSint_ot;		//Factor of safety with respect to internal (inter-rock) overturning
	/// <summary>
	/// The height at which FSint_ot, the smallest internal overturning factor, occurs.
	/// </summary>
	[RAtt(R.Name,"H_int,ot", R.Description,"Height of minimum factor of safety of internal (inter-rock) overturning", R.Format,"0.0", R.ReadOnly, R.Unit,"m") ]
	public REntryFloat Hint_ot;	//Height of minimum factor of safety of internal (inter-rock) overturning
	/// <summary>
	/// The ,s entries are the seismic counterparts of the static sliding, overturning and bearing
	/// factors above.
	/// </summary>
	[RAtt(R.Name,"FS_sl,s", R.Description,"Factor of safety with respect to base seismic sliding", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSsls;		//Factor of safety with respect to base seismic sliding
	[RAtt(R.Name,"FS_ot,s", R.Description,"Factor of safety with respect to external seismic overturning", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSots;		//Factor of safety with respect to external seismic overturning
	[RAtt(R.Name,"FS_bc,s", R.Description,"Factor of safety with respect to seismic bearing capacity", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSbcs;		//Factor of safety with respect to seismic bearing capacity
	[RAtt(R.Name,"FS_seismic", R.Description,"Factor of safety against wall movement due to seismic activity", R.Format,"0.0", R.ReadOnly) ]
	public REntryFloat FSseismic;	//Factor of safety against wall movement due to seismic activity
	
	public Module_Rockery_Input_Safety(){}
}
