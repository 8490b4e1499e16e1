/*
 * Holds the anchor time inputs. A value change made with save set reruns the whole cost
 * calculation through the cost tab two levels up.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Nail", ERAtt.Description, "Wall cost")]
[Serializable]
public class USnap_ArmorMax_Cost_Settings_Anchor : RTab
{
    public USnap_ArmorMax_Cost_Settings_Anchor()
    {
    }

    /// <summary>
    /// Goes up two levels because this tab is an item in a list inside the settings tab. The as
    /// cast gives null if that ancestor is another type.
    /// </summary>
    public USnap_ArmorMax_Cost Design => ParentTab.ParentTab as USnap_ArmorMax_Cost;


    /// <summary>
    /// ComputeCosts multiplies this by the nail count, so 0.5 hr with 24 nails gives a total of 12
    /// hr.
    /// </summary>
    [RAtt(ERAtt.Name, "Time", ERAtt.Description, "Time required to drill and install a nail", ERAtt.Val, 8, ERAtt.Unit, "hr/nail", ERAtt.Format, "0.00")]
    public REntryFloat Time;

    [RAtt(ERAtt.Name, "Total Time", ERAtt.Description, "Total time required for installation of all nails", ERAtt.Val, 8, ERAtt.Unit, "hr", ERAtt.ReadOnly, ERAtt.Format, "0")]
    public REntryFloat TotalTime;

    [RAtt(ERAtt.Name, "Labor", ERAtt.Description, "Labor and equipment cost per hour for drilling and installing nail", ERAtt.Val, 500d, ERAtt.Unit, "$/hr", ERAtt.ReadOnly, ERAtt.Format, "0.00")]
    public REntryFloat LaborCost;

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        base.ValueChanged(entry, prevVal, save);

        if (save)
            Design.Compute();
    }
}
