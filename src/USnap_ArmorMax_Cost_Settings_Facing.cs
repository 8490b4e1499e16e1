using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Wall facing cost")]
public class USnap_ArmorMax_Cost_Settings_Facing : RTab {

	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Time required to construct unit area of wall facing", ERAtt.Val, 8, ERAtt.Unit, "hr/m^2", ERAtt.Format, "0.00")]
	public REntryFloat Time;

	[RAtt(ERAtt.Name, "Total Time", ERAtt.Description, "Total time required for wall facing", ERAtt.Val, 8, ERAtt.Unit, "hr", ERAtt.ReadOnly, ERAtt.Format, "0")]
	public REntryFloat TotalTime;

	[RAtt(ERAtt.Name, "Labor Cost", ERAtt.Description, "Total labor cost of wall facing", ERAtt.Val, 8, ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0")]
	public REntryFloat LaborCost;

	public USnap_ArmorMax_Cost_Settings_Facing() : base() {}

	public USnap_ArmorMax_Cost Design { get { return ParentTab.ParentTab as USnap_ArmorMax_Cost; } }
	
	/// <summary>
	/// Only a saved change recomputes the design, so values changed without saving do not trigger
	/// Compute. Design must resolve to a USnap_ArmorMax_Cost or this throws.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		base.ValueChanged(entry, prevVal, save);
		if(save) Design.Compute();
	}
}
