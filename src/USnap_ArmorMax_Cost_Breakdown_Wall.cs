/*
 * Read-only wall results filled by the cost tab. Height, thickness, width, area and volume come
 * from the parent wall, while facing steel volume, weight and cost come from mesh and plates.
 * Height includes embedment, and thickness is the sum of the layers present.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Cost breakdown for wall")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown_Wall : RTab
{
    public USnap_ArmorMax_Cost_Breakdown_Wall()
    {
    }

    [RAtt(ERAtt.Name, "Total", ERAtt.Description, "Total facing cost", ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat TotalFacingCost;

    [RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Total facing steel cost", ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat TotalWallSteelCost;

    /// <summary>
    /// The facing cost divided by height times width, shown in $/m^2. For example, 1200 over a 6.5
    /// by 10 wall gives 18.46, and a zero area gives infinity or NaN.
    /// </summary>
    [RAtt(ERAtt.Name, "Cost", ERAtt.Description, "Total cost", ERAtt.Unit, "$/m^2", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat TotalCostFt2;

    [RAtt(ERAtt.Name, "Height", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat WallHeight;

    [RAtt(ERAtt.Name, "Thickness", ERAtt.Description, "Wall thickness", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat WallThickness;

    [RAtt(ERAtt.Name, "Width", ERAtt.Description, "Wall width", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat WallWidth;

    [RAtt(ERAtt.Name, "Area", ERAtt.Description, "Wall area", ERAtt.Unit, "m^2", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat WallArea;

    /// <summary>
    /// Thickness times height times width; for example, 0.35 × 6.5 × 10 gives 22.75 m^3.
    /// </summary>
    [RAtt(ERAtt.Name, "Total Volume", ERAtt.Description, "Total wall volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat TotalWallVolumeFt3;

    [RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Facing steel volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat FacingSteelVolume;

    [RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Facing steel weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat FacingSteelWeight;

}
