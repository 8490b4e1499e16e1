/*
 * Read-only plate and stud results from the cost tab. Plate volume assumes one plate per nail, and
 * stud volume assumes N_H studs per nail, each modelled as two cylinders. Weights use the 8000
 * factor, and costs are weight times the steel price.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Plates", ERAtt.Description, "Cost breakdown for plates")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown_Plates : RTab
{
    public USnap_ArmorMax_Cost_Breakdown_Plates()
    {
    }

    [RAtt(ERAtt.Name, "Plate Cost", ERAtt.Description, "Total plate cost", ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat PlateCost;

    [RAtt(ERAtt.Name, "Plate Volume", ERAtt.Description, "Total plate volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalPlateVolume;

    [RAtt(ERAtt.Name, "Plate Weight", ERAtt.Description, "Total plate weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalPlateWeight;

    /// <summary>
    /// Stud cost stays outside the facing steel total, which counts only mesh and plates.
    /// </summary>
    [RAtt(ERAtt.Name, "Stud Cost", ERAtt.Description, "Total stud cost", ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat StudCost;

    [RAtt(ERAtt.Name, "Stud Volume", ERAtt.Description, "Total stud volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalStudVolume;

    [RAtt(ERAtt.Name, "Stud Weight", ERAtt.Description, "Total stud weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalStudWeight;
}
