/*
 * Holds unit prices for steel ($/kg), concrete ($/m^3) and labor ($/hr), plus read-only entries
 * for total time, material, labor and overall wall cost, which nothing in this class assigns.
 * Every entry change first goes through the base ValueChanged handler. Only changes passed with
 * save true go on to recompute the grandparent design tab, so unsaved edits never reach
 * Design.Compute().
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Materials and Labor", ERAtt.Description, "Approximate cost of labor and wall building materials, including shipment.")]
public class USnap_SnWall_Design_Cost_Materials : RTab {
	[RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Average cost of steel per unit weight", ERAtt.ValUS, .35, ERAtt.Unit, "$/kg", ERAtt.Format, "0.00")]				public REntryFloat Steel_Cost; //$/pound
	[RAtt(ERAtt.Name, "Concrete", ERAtt.Description, "Average cost of concrete/shotcrete per unit volume", ERAtt.Val, 1d, ERAtt.Unit, "$/m^3", ERAtt.Format, "0.00")]	public REntryFloat Concrete_Cost;
	[RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Average cost of labor and equipment per hour", ERAtt.Val, 1d, ERAtt.Unit, "$/hr", ERAtt.Format, "0.00")]			public REntryFloat Labor_Cost; // $/hour
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Total time to construct wall", ERAtt.Val, 1d, ERAtt.Unit, "hr", ERAtt.Format, "0", ERAtt.ReadOnly)]				public REntryFloat TotalTime;
	[RAtt(ERAtt.Name, "Material", ERAtt.Description, "Total cost of materials", ERAtt.Val, 1d, ERAtt.Unit, "$", ERAtt.Format, "0", ERAtt.ReadOnly)]				public REntryFloat TotalMaterialCost;
	[RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Total cost of labor", ERAtt.Val, 1d, ERAtt.Unit, "$", ERAtt.Format, "0", ERAtt.ReadOnly)]						public REntryFloat TotalLaborCost;
	[RAtt(ERAtt.Name, "Cost", ERAtt.Description, "Total cost of wall, including materials and labor", ERAtt.Val, 1d, ERAtt.Unit, "$", ERAtt.Format, "0", ERAtt.ReadOnly)]	public REntryFloat TotalCost;
	
	/// <summary>
	/// Reaches two tab levels up; the as cast gives null when that tab is not a
	/// USnap_SnWall_Design, and ValueChanged would then throw on Design.Compute().
	/// </summary>
	public USnap_SnWall_Design Design { get { return ParentTab.ParentTab as USnap_SnWall_Design; } }
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		base.ValueChanged(entry, prevVal, save);
		if(save)
			Design.Compute();
	}

}
