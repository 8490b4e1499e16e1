/*
 * Holds read-only global stability results for the flexible facing as tab entries, with display
 * names, units and number formats set through RAtt attributes.
 */
using System;
using UnityEngine;
using LorriMex;

[RAtt(ERAtt.Name, "Flex", ERAtt.Description, "Flexible facing slope support checks")]
[Serializable]
public class USnap_Flex_Checks : RTab
{
	[RAtt(ERAtt.Name, "Center", ERAtt.Description, "Center of global stability slip surface", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ReadOnly)]
	public REntryV2 fs_center;
	[RAtt(ERAtt.Name, "Radius", ERAtt.Description, "Radius of global stability slip surface", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ReadOnly)]
	public REntryFloat fs_radius;
	/// <summary>
	/// Unitless ratio, so unlike centre and radius it carries no unit.
	/// </summary>
	[RAtt(ERAtt.Name, "FoS_GS^", ERAtt.Description, "Factor of safety of global stability slip surface", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
	public REntryFloat FoS;
}
