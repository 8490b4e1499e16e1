/*
 * Read-only mesh results written by the cost tab. Length comes from the wire spacings of the
 * shotcrete and cast-in-place layers, volume is length times wire area, and weight and cost follow
 * from volume using the 8000 factor and the steel price.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "Cost breakdown for mesh")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown_Mesh : RTab
{
    public USnap_ArmorMax_Cost_Breakdown_Mesh()
    {
    }

    [RAtt(ERAtt.Name, "Total Cost", ERAtt.Description, "Total cost of mesh wire", ERAtt.Unit, "$", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat MeshWireCost;

    [RAtt(ERAtt.Name, "Length", ERAtt.Description, "Mesh wire length", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat MeshWireLength;

    [RAtt(ERAtt.Name, "Volume", ERAtt.Description, "Mesh wire volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat MeshWireVolume;

    [RAtt(ERAtt.Name, "Weight", ERAtt.Description, "Mesh wire weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat MeshWireWeight;

}
