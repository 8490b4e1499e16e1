/*
 * Holds the unit prices for steel and labor, and read-only time and cost totals for the whole
 * wall, in one settings tab. The owning cost design is found two tab levels up, and a saved edit
 * here makes that design recompute.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Materials and Labor", ERAtt.Description, "Approximate cost of labor and wall building materials, including shipment.")]
public class USnap_ArmorMax_Cost_Settings_Materials : RTab {

	/// <summary>
	/// Steel is priced per kilogram, and its default is given through ValUS rather than Val, unlike
	/// the other entries.
	/// </summary>
	[RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Average cost of steel per unit weight", ERAtt.ValUS, 0.35, ERAtt.Unit, "$/kg", ERAtt.Format, "0.00")]
	public REntryFloat Steel_Cost;

	[RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Average cost of labor and equipment per hour", ERAtt.Val, 1.0, ERAtt.Unit, "$/hr", ERAtt.Format, "0.00")]
	public REntryFloat Labor_Cost;

	/// <summary>
	/// This entry and the three after it are read-only totals. Nothing in this class writes them,
	/// so their values are set from outside it.
	/// </summary>
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Total time to construct wall", ERAtt.Val, 1.0, ERAtt.Unit, "hr", ERAtt.Format, "0", ERAtt.ReadOnly)]
	public REntryFloat TotalTime;
	
	[RAtt(ERAtt.Name, "Material", ERAtt.Description, "Total cost of materials", ERAtt.Val, 1.0, ERAtt.Unit, "$", ERAtt.Format, "0", ERAtt.ReadOnly)]
	public REntryFloat TotalMaterialCost;

	[RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Total cost of labor", ERAtt.Val, 1.0, ERAtt.Unit, "$", ERAtt.Format, "0", ERAtt.ReadOnly)]
	public REntryFloat TotalLaborCost;

	[RAtt(ERAtt.Name, "Cost", ERAtt.Description, "Total cost of wall, including materials and labor", ERAtt.Val, 1.0, ERAtt.Unit, "$", ERAtt.Format, "0", ERAtt.ReadOnly)]
	public REntryFloat TotalCost;

	public USnap_ArmorMax_Cost_Settings_Materials() : base() { }
	
	public USnap_ArmorMax_Cost Design { get { return ParentTab.ParentTab as USnap_ArmorMax_Cost; } }

	/// <summary>
	/// Any saved edit, including one to a read-only total, reruns Compute on the owning design.
	/// ParentTab.ParentTab must be a USnap_ArmorMax_Cost, or Design is null and the call throws.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		base.ValueChanged(entry, prevVal, save);
		if(save) Design.Compute();
	}
}
