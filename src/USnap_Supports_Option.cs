/*
 * Represents one wall entry in a support option group, chosen from a dropdown of the walls defined
 * in the supports settings. The dropdown blanks out walls already picked by other entries in the
 * same group. Any change to the group's list makes the supports settings reactivate their walls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Wall",
ERAtt.Description, "Wall specifications")]
public class USnap_Supports_Option : RTab
{
    [RAtt(ERAtt.Name, "Wall",
    ERAtt.Description, "Wall to include in this support option group.",
    ERAtt.DropDownListItems, "GetWalls")]
    public REntryDropDownList Wall;
    [RAtt(ERAtt.Name, "Con_seq",
    ERAtt.Description, "Construction (stage cut) sequence, ie. \"1-5\" or \"2,4-6\"",
    ERAtt.Val, "1")]
    public REntryString ConstructionSequence;
    public USnap LSnap
    {
        get
        {
            return Options == null ? null : Options.LSnap;
        }
    }
    public USnap_Slope Slope
    {
        get
        {
            return LSnap == null ? null : LSnap.Slope;
        }
    }
    public USnap_Supports_Settings Walls
    {
        get
        {
            return LSnap == null ? null : LSnap.Supports.Settings;
        }
    }
    public USnap_Supports_Options Options
    {
        get
        {
            return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Supports_Options;
        }
    }
    /// <summary>
    /// Builds the dropdown: an empty first item, then one item per wall in settings order, with
    /// walls taken by other entries shown as empty so positions still line up with walls. With
    /// walls W1, W2, W3 and W2 taken, it returns "", W1, "", W3; with no parent group it returns
    /// only "".
    /// </summary>
    public string[] GetWalls()
    {
        List<string> walls = new List<string>();
        walls.Add(string.Empty);

        if (Options != null)
        {
            List<string> alreadyChosen = new List<string>();

            foreach (USnap_Supports_Option el in Options.Options)
            {
                if (el != this && el.Wall.vStr.IsNotEmpty())
                    alreadyChosen.Add(el.Wall.vStr);
            }

            if (alreadyChosen.Count == 0)
            {
                foreach (USnap_Supports_Support wall in Walls.Walls)
                {
                    walls.Add(wall.ID.v);
                }
            }
            else
            {
                foreach (USnap_Supports_Support wall in Walls.Walls)
                {
                    if (!alreadyChosen.Contains(wall.ID))
                    {
                        walls.Add(wall.ID);
                    }
                    else
                    {
                        walls.Add(string.Empty);
                    }
                }
            }
        }
        return walls.ToArray();
    }

    public override void OnListChange()
    {
        base.OnListChange();
        if (Walls != null) Walls.ActivateWalls();
    }
}
