/*
 * Holds the two inputs of the upper cantilever serviceability check for cast-in-place facings: the
 * exposure factor z and the distance d.
 */
using System;
using UnityEngine;
using LorriMex;

// Cast-in-place facings - cantilever tab

[Serializable]
[RAtt(
	ERAtt.Name, "CastInPlace", 
	ERAtt.Description, "Cast-in-place facing specification"
)]
public class USnap_Facing_cip_cantilever : RTab
{
	[RAtt(
		ERAtt.Name, "z", 
		ERAtt.Description, "Exposure factor for upper cantilever serviceability check (AASHTO 8.16.8: z=170 for moderate exposure, 130 for severe)",
		ERAtt.Unit, "kN/mm", ERAtt.Format, "0.###", ERAtt.ValUS, 130
	)]
	public REntryFloat z_cip;
    
	/// <summary>
	/// 50.8 mm equals 2 inches, the upper limit named in the description.
	/// </summary>
	[RAtt(
		ERAtt.Name, "d", 
		ERAtt.Description, "Distance for upper cantilever serviceability check, not more than 2 inches (AASHTO 8.16.8)",
		ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.Val, 50.8f
	)]
	public REntryFloat d_cip;

	public USnap_Facing_cip_cantilever()
	{
		
	}
}
