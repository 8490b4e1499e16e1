/*
 * One point on a nail's tension diagram: distance from the nail head in m, T-force in kN there,
 * the soil layer at that point and the governing failure mode.
 */
using System;
using LorriMex;

/// <summary>
/// Read-only row of a nail's tension diagram, filled by USnap_Nails_Nail.CalcTForces.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "T-Force", ERAtt.Description, "Nail T-force at a distance from the nail head")]
public class USnap_Nails_Nail_TForce : RTab
{
	[RAtt(ERAtt.Name, "L", ERAtt.Description, "Distance from nail head", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
	public REntryFloat NailDist;
	[RAtt(ERAtt.Name, "T_Force^", ERAtt.Description, "Nail T-force at this distance", ERAtt.Unit, "kN", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
	public REntryFloat TForce;
	[RAtt(ERAtt.Name, "Soil", ERAtt.Description, "Soil layer at this distance", ERAtt.ReadOnly)]
	public REntryLink Soil;
	[RAtt(ERAtt.Name, "Failure", ERAtt.Description, "Failure mode governing the T-force", ERAtt.ReadOnly)]
	public REntryString FailureMode;

	/// <summary>
	/// The owning nail is found through the parent tab; the `as` cast gives null if this row sits
	/// under any other tab type.
	/// </summary>
	public USnap_Nails_Nail Nail { get { return ParentTab as USnap_Nails_Nail; } }
}
