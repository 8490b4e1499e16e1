/*
 * Represents one wall entry in a segment group, with a dropdown limited to walls not used
 * elsewhere in the group and of the same wall type as the group's first chosen wall.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Wall",
ERAtt.Description, "Wall specifications")]
public class USnap_Supports_Segment : RTab
{
    [RAtt(ERAtt.Name, "Wall",
    ERAtt.Description, "Wall to include in segment group.",
    ERAtt.DropDownListItems, "GetWalls")]
    public REntryDropDownList Wall;

    public USnap LSnap
    {
        get
        {
            return Segments == null ? null : Segments.LSnap;
        }
    }

    public USnap_Slope Slope
    { get { return LSnap == null ? null : LSnap.Slope; } }
    public USnap_Supports_Settings Walls
    { get { return LSnap == null ? null : LSnap.Supports.Settings; } }
    public USnap_Supports_Segments Segments
    {
        get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Supports_Segments; }
    }
    /// <summary>
    /// Returns an empty first item and then one item per wall in settings order. Walls are left
    /// empty when another entry has taken them or when their type differs from the first chosen
    /// wall. If that first wall's ID no longer exists, every item is empty.
    /// </summary>
    public string[] GetWalls()
    {
        List<string> walls = new List<string>();
        walls.Add(string.Empty);

        if (Segments != null)
        {
            List<string> segs = new List<string>();
            foreach (USnap_Supports_Segment seg in Segments.Walls)
            {
                if (seg != this && seg.Wall.vStr.IsNotEmpty())
                    segs.Add(seg.Wall.vStr);
            }

            if (segs.Count == 0)
            {
                foreach (USnap_Supports_Support wall in Walls.Walls)
                {
                    walls.Add(wall.ID.v);
                }
            }
            else
            {
                USnap_Supports_Support firstWall = (USnap_Supports_Support)Walls.Walls.Items.Where(a => ((USnap_Supports_Support)a).ID.v == segs[0]).FirstOrDefault();
                foreach (USnap_Supports_Support wall in Walls.Walls)
                {
                    if (firstWall != null && !segs.Contains(wall.ID) && wall.WallType.v == firstWall.WallType.v)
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
}
