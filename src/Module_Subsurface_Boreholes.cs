/*
 * Borehole display toggles, both on by default, plus the list of borehole entries; the list shares
 * its display name with the ShowBoreholes toggle.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Boreholes", ERAtt.Description, "Subsurface borehole logs")]
public class Module_Subsurface_Boreholes : RTab {
	[RAtt(ERAtt.Name, "Labels", ERAtt.Description, "Show Borehole ID labels", ERAtt.Val, true)]
	public REntryBool ShowLabels;
	
	[RAtt(ERAtt.Name, "Boreholes", ERAtt.Description, "Show Boreholes", ERAtt.Val, true)]
	public REntryBool ShowBoreholes;
	
	[RAtt(ERAtt.Name, "Boreholes", ERAtt.Description, "Subsurface Borehole Data")]
	public REntryList Boreholes;
}
