/*
 * Settings tab for pin cost: the time to drill and install one nail, the read-only total time over
 * all nails, and a read-only hourly labor rate. A saved edit reruns Compute on the cost design two
 * tab levels above.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Pin", ERAtt.Description, "Pin cost")]
public class USnap_ArmorMax_Cost_Settings_Pin : RTab {

	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Time required to drill and install a nail", ERAtt.Val, 8, ERAtt.Unit, "hr/nail", ERAtt.Format, "0.00")]
	public REntryFloat Time;

	[RAtt(ERAtt.Name, "Total Time", ERAtt.Description, "Total time required for installation of all nails", ERAtt.Val, 8, ERAtt.Unit, "hr", ERAtt.ReadOnly, ERAtt.Format, "0")]
	public REntryFloat TotalTime;

	[RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Labor and equipment cost per hour for drilling and installing nail", ERAtt.Val, 500.0, ERAtt.Unit, "$/hr", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
	public REntryFloat LaborCost;

	public USnap_ArmorMax_Cost_Settings_Pin() : base() {}

	public USnap_ArmorMax_Cost Design { get { return ParentTab.ParentTab as USnap_ArmorMax_Cost; } }

	/// <summary>
	/// Design is null, and this throws, when the grandparent tab is not a USnap_ArmorMax_Cost.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		base.ValueChanged(entry, prevVal, save);
		if(save) Design.Compute();
	}
}
