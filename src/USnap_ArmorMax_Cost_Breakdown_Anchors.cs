/*
 * Holds the read-only nail results that the cost tab writes on each run: dollar figures from
 * ComputeCosts and counts and length, volume and weight totals from the quantity pass. Columns are
 * the floor of width over the horizontal spacing, and count is rows times columns.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Cost breakdown for nails")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown_Anchors : RTab
{
    public USnap_ArmorMax_Cost_Breakdown_Anchors()
    {
    }
    [RAtt(ERAtt.Name, "Total Steel", ERAtt.Description, "Total nail steel cost", ERAtt.Unit, "$", ERAtt.ReadOnly)]
    public REntryFloat TotalNailSteelCost;

    /// <summary>
    /// The total steel cost divided by the nail count. With 0 nails, this float division gives
    /// infinity or NaN.
    /// </summary>
    [RAtt(ERAtt.Name, "Cost", ERAtt.Description, "Nail cost", ERAtt.Unit, "$/Nail", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat NailCost_per_nail;

    [RAtt(ERAtt.Name, "Rows", ERAtt.Description, "Nail rows", ERAtt.ReadOnly)]
    public REntryInt NailRows;

    [RAtt(ERAtt.Name, "Columns", ERAtt.Description, "Nail columns", ERAtt.ReadOnly)]
    public REntryInt NailColumns;

    [RAtt(ERAtt.Name, "Count", ERAtt.Description, "Nail count", ERAtt.ReadOnly)]
    public REntryInt NailCount;

    [RAtt(ERAtt.Name, "Total Length", ERAtt.Description, "Total nail length", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalNailLength;

    [RAtt(ERAtt.Name, "Total Volume", ERAtt.Description, "Total nail volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalNailVolume;

    [RAtt(ERAtt.Name, "Total Weight", ERAtt.Description, "Total nail weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalNailWeight;

}
