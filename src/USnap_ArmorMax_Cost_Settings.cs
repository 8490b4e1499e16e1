/*
 * Holds the user's cost inputs and the labor summary. A materials section carries the steel price,
 * labor rate and grand totals. Anchor, pin and facing sections each carry a time per unit along
 * with computed total time and labor cost. Each section is the first item of a list that does not
 * allow adding items, and the accessors return that item or null.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Cost Settings and Summary")]
[Serializable]
public class USnap_ArmorMax_Cost_Settings : RTab
{
    public USnap_ArmorMax_Cost_Settings()
    {
    }


    //Tabs

    [RAtt(ERAtt.Name, "Materials", ERAtt.Description, "Approximate cost of wall building materials, including shipment", ERAtt.CanAddItems, false)]
    public REntryList Materials;

    [RAtt(ERAtt.Name, "Anchor", ERAtt.Description, "Anchor cost and time", ERAtt.CanAddItems, false)]
    public REntryList Anchor;

    [RAtt(ERAtt.Name, "Pin", ERAtt.Description, "Pin cost and time", ERAtt.CanAddItems, false)]
    public REntryList Pin;

    [RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Mat Facing cost and time", ERAtt.CanAddItems, false)]
    public REntryList Facing;

    //Access

    public USnap_ArmorMax_Cost Design => ParentTab as USnap_ArmorMax_Cost;


    /// <summary>
    /// The cost tab reads Steel_Cost and Labor_Cost from this section, so a null result stops both
    /// computations with an exception.
    /// </summary>
    public USnap_ArmorMax_Cost_Settings_Materials materials => Materials == null || Materials.Items == null || Materials.Items.Count == 0 ? null : Materials.Items[0] as USnap_ArmorMax_Cost_Settings_Materials;

    public USnap_ArmorMax_Cost_Settings_Anchor anchor => Anchor == null || Anchor.Items == null || Anchor.Items.Count == 0 ? null : Anchor.Items[0] as USnap_ArmorMax_Cost_Settings_Anchor;

    public USnap_ArmorMax_Cost_Settings_Pin pin => Pin == null || Pin.Items == null || Pin.Items.Count == 0 ? null : Pin.Items[0] as USnap_ArmorMax_Cost_Settings_Pin;

    public USnap_ArmorMax_Cost_Settings_Facing facing => Facing == null || Facing.Items == null || Facing.Items.Count == 0 ? null : Facing.Items[0] as USnap_ArmorMax_Cost_Settings_Facing;

}
