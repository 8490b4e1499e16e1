/*
 * Read-only grand totals. Steel volume is summed over the facing, nail, mesh, plate and stud
 * entries, weight uses 8000 per cubic metre, and cost uses the steel price. The cost here is steel
 * alone, and labor is added in the materials settings.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Totals", ERAtt.Description, "Cost breakdown Totals")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown_Totals : RTab
{
    public USnap_ArmorMax_Cost_Breakdown_Totals()
    {
    }

    [RAtt(ERAtt.Name, "Cost", ERAtt.Description, "Total cost", ERAtt.Unit, "$", ERAtt.ReadOnly)]
    public REntryFloat TotalCost;

    [RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Total steel cost", ERAtt.Unit, "$", ERAtt.ReadOnly)]
    public REntryFloat TotalSteelCost;

    [RAtt(ERAtt.Name, "Steel Volume", ERAtt.Description, "Steel volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat SteelVolume;

    [RAtt(ERAtt.Name, "Steel Weight", ERAtt.Description, "Steel weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat SteelWeight;
}
