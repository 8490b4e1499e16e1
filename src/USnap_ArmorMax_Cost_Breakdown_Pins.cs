/*
 * Declares a read-only section with the same entry names, units and formats as the anchor
 * breakdown, and its display name is also Nails. Pin time and labor are computed in the Pin
 * settings section, as the pin time per nail times the nail count.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Cost Breakdown for nails")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown_Pins : RTab
{
    public USnap_ArmorMax_Cost_Breakdown_Pins()
    {
    }

    /// <summary>
    /// These entries carry the ReadOnly flag, so they are displayed values rather than inputs.
    /// </summary>
    [RAtt(ERAtt.Name, "Total Steel", ERAtt.Description, "Total nail steel cost", ERAtt.Unit, "$", ERAtt.ReadOnly)]
    public REntryFloat TotalNailSteelCost;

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
