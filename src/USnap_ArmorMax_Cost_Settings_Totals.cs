/*
 * Read-only settings tab that shows the whole wall's build time in hours and its labor cost; it
 * has no logic of its own, so its values are set from outside.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Totals", ERAtt.Description, "Wall totals for cost and time")]
public class USnap_ArmorMax_Cost_Settings_Totals : RTab {

	[RAtt(ERAtt.Name, "Total Time", ERAtt.Description, "Total time to build wall", ERAtt.Unit, "hr", ERAtt.ReadOnly, ERAtt.Format, "0")]
	public REntryFloat TotalTime;

	[RAtt(ERAtt.Name, "Labor Cost", ERAtt.Description, "Total labor cost to build wall", ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0")]
	public REntryFloat LaborCost;
	
	public USnap_ArmorMax_Cost_Settings_Totals() : base() {}
}
