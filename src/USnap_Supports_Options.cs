/*
 * Defines a named group of walls that can be made the active support option. Saving Active as true
 * clears Active on every group in the supports settings and then reactivates the walls and slice
 * lines for this group. Trying to clear Active is undone, so a group stops being active only when
 * another one is activated. New or pasted groups get a unique name of the form "Option n".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Wall",
ERAtt.Description, "Wall specifications")]
public class USnap_Supports_Options : RTab
{
    [RAtt(ERAtt.Name, "Name",
    ERAtt.Description, "Name of slope support option group")]
    public REntryString ID;

    [RAtt(ERAtt.Name, "Active",
    ERAtt.Description, "Activate slope support option group",
    ERAtt.Val, false)]
    public REntryBool IsActive;
    [RAtt(ERAtt.Name, "Walls",
    ERAtt.Description, "Walls to include in slope support option group")]
    public REntryList Options;
    public USnap_Supports_Options() { }
    public USnap_Supports_Settings Settings
    {
        get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Supports_Settings; }
    }
    public USnap_Supports Supports
    {
        get { return Settings == null ? null : Settings.Supports; }
    }
    public USnap LSnap
    {
        get { return Supports == null ? null : Supports.ParentTab as USnap; }
    }
    public USnap_Supports_Settings Walls
    {
        get { return LSnap == null ? null : LSnap.Supports.Settings; }
    }
    public IEnumerator GetEnumerator()
    {
        return Options.GetEnumerator();
    }
    public USnap_Supports_Option this[int i]
    {
        get
        {
            return (USnap_Supports_Option)Options[i];
        }
    }
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save)
            if (entry == IsActive)
            {
                if (IsActive)
                {
                    // Clears Active on every group, including this one, and then sets it back on
                    // this one, so exactly this group stays active.
                    Walls.Options.Items.ForEach(a => ((USnap_Supports_Options)a).IsActive.v = false);
                    IsActive.v = true;
                    Walls.ActivateWalls();
                    LSnap.CalcSliceLines(true);
                }
                else IsActive.v = true;
            }

        base.ValueChanged(entry, prevVal, save);
    }
    /// <summary>
    /// Returns the first unused "Option n" name, starting at n = 1: if "Option 1" and "Option 2"
    /// exist, it returns "Option 3".
    /// </summary>
    string GetNewName()
    {
        string name = "Option";
        string suffix = " 1";
        int val = 2;
        while (Walls.Options.Items.FirstOrDefault(a => ((USnap_Supports_Options)a).ID.v == (name + suffix)) != null)
        {
            suffix = " " + val++;
        }
        return name + suffix;
    }
    /// <summary>
    /// A new item goes through the paste path at the end of the list, so it also gets a name.
    /// </summary>
    public override void NewItem(REntryList list)
    {
        base.NewItem(list);
        PasteItemBefore(list, list.Items.Count);
    }
    public override void PasteItemBefore(REntryList list, int index)
    {
        base.PasteItemBefore(list, index);

        // Renames the group when its name is empty or already used by an item in the list.
        if (ID.v.IsEmpty() || list.Items.FirstOrDefault(a => ((USnap_Supports_Options)a).ID.v == ID.v) != null)
            ID.v = GetNewName();
    }
}
