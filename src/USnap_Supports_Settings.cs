/*
 * Holds the editable lists of slope supports, segment chains and option groups, and links each
 * support row to the wall tab of the same name under the parent supports tab. ActivateWalls sets
 * each wall tab's active flag from the option groups. The segment helpers walk the chains to find
 * the wall above or below a given wall. Surface and force calculations go only to active walls,
 * and GetSurfaceY takes the lowest active wall surface or falls back to the slope. A new
 * construction number is pushed to the walls, Bishop, scene and surcharge tabs before slice lines
 * are recalculated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using RSection;

/// <summary>
/// Walls holds USnap_Supports_Support rows, Segments holds ordered wall chains, and Options holds
/// groups of walls that are switched on together.
/// </summary>
[System.Serializable]
[RAtt(new object[] { ERAtt.Name, "List", ERAtt.Description, "List of supports and walls to add to slope" })]
public class USnap_Supports_Settings : RTab
{
    // Ranges from 0 to 40 with a default of 40. ValueChanged copies it to the related tabs so they
    // all work on the same stage.
    [RAtt(new object[] { ERAtt.Name, "Construction #", ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences", ERAtt.MinMax, 0, 40, ERAtt.Val, 40, ERAtt.Slider, ERAtt.ShowIf, "ShowSegments", true })]
    public REntryInt ConstructionNumber;

    [RAtt(new object[] { ERAtt.Name, "Support Types", ERAtt.Description, "Support and wall types" })]
    public REntryList Walls;

    // Each row is a USnap_Supports_Segments chain. Within a chain a lower index is the upper
    // segment, which is how GetUpperSegment and GetLowerSegment read it.
    [RAtt(new object[] { ERAtt.Name, "Segments", ERAtt.Description, "Wall segments. Connects the base of one segment to the top of the other segment to form a composite wall.", ERAtt.ShowIf, "ShowSegments", true })]
    public REntryList Segments;

    // When this list is empty, ActivateWalls turns every wall on. Otherwise a wall is on only if
    // an active group names it.
    [RAtt(new object[] { ERAtt.Name, "Options", ERAtt.Description, "Wall groups describing different slope support options. Walls in a group are activated together.", ERAtt.ShowIf, "ShowSegments", true })]
    public REntryList Options;

    ///////////////////////////////////////////////////////////

    public USnap_Supports_Support Wall(int i)
    {
        // An out-of-range index gives null here instead of throwing as the indexer can.
        if (i >= 0 && i < Walls.Length)
            return (USnap_Supports_Support)Walls[i];
        return null;
    }

    ///////////////////////////////////////////////////////////

    public bool ShowSegments
    {
        get
        {
            return RPackage.This.Package == ERPackage.USnap;
        }
    }


    ///////////////////////////////////////////////////////////
    public USnap LSnap
    {
        get
        {
            // This is a null check on the parent tab. Slope, Bishop and Surcharge dereference
            // LSnap directly, so they need the parent chain to be present.
            if (!Supports)
                return null;
            return Supports.ParentTab as USnap;
        }

    }

    ///////////////////////////////////////////////////////////
    public USnap_Supports Supports
    {
        get
        {
            return ParentTab as USnap_Supports;
        }
    }

    ///////////////////////////////////////////////////////////

    public USnap_Slope Slope
    {
        get
        {
            return LSnap.Slope;
        }
    }

    ///////////////////////////////////////////////////////////
    public USnap_Bishop Bishop
    {
        get
        {
            return LSnap.Bishop;
        }
    }

    ///////////////////////////////////////////////////////////
    public USnap_Surcharge Surcharge
    {
        get
        {
            return LSnap.Surcharge;
        }
    }



    ///////////////////////////////////////////////////////////

    public System.Collections.IEnumerator GetEnumerator()
    {
        // Enumerating this tab yields the Walls rows, which is what the foreach in ActivateWalls
        // walks.
        return Walls.GetEnumerator();
    }
    public USnap_Supports_Support this[int i]
    {
        get { return (USnap_Supports_Support)Walls[i]; }
    }




    ///////////////////////////////////////////////////////////

    public override void DownloadFile_Callback(string filename, byte[] bytes)
    {
        base.DownloadFile_Callback(filename, bytes);
    }

    public override void Load()
    {
        // Before reloading, the first wall tab whose name matches each current row is destroyed
        // and removed. The rows are then cleared, so base.Load rebuilds the list without old wall
        // tabs left behind.
        for (int i = 0; i < Walls.Items.Count; i++)
        {
            var rTab = Walls.Items[i];
            for (int j = 0; j < Supports.tabs.Count; j++)
            {
                if (Supports.tabs[j].Name == rTab.Name)
                {
                    Destroy(Supports.tabs[j]);
                    Supports.tabs.RemoveAt(j);
                    break;
                }
            }
        }

        Walls.Items.Clear();
        base.Load();
    }

    public void ActivateWalls()
    {
        foreach (var item in this)
        {
            var wall = item as USnap_Supports_Support;

            // A row is linked to its wall tab only by the row ID being equal to the tab name. Rows
            // with no matching tab are skipped.
            var tab = Supports.tabs.FirstOrDefault(a => a.Name == wall.ID.v);
            if (tab != null)
            {
                var pack = tab as USnap_WallBase;
                if (pack != null)
                {
                    if (Options.Length == 0)
                        pack.isWallActive = true;
                    else
                    {
                        // The wall starts off and is switched on only on a match. A wall listed in
                        // several active groups stays active, and its construction sequence is
                        // overwritten by each matching group in turn, so the last matching group
                        // wins.
                        pack.isWallActive = false;

                        foreach (var item2 in Options)
                        {
                            var option = item2 as USnap_Supports_Options;
                            if (option.IsActive)
                            {
                                foreach (var item3 in option)
                                {
                                    var wallactive = item3 as USnap_Supports_Option;

                                    if (wallactive.Wall.GetVString() == wall.ID.v)
                                    {
                                        pack.isWallActive = true;

                                        var sn = pack as USnap_SnWall;
                                        if (sn != null && sn.construction != null)
                                        {
                                            // Only soil nail walls that have a construction object
                                            // take the group's construction sequence.
                                            sn.construction.ConstructionSequence.v = wallactive.ConstructionSequence;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
    }

    ///////////////////////////////////////////////////////////

    public override void UpdateGui()
    {
        base.UpdateGui();

        if (!IsSelected())
            return;

        // Camera rotation is turned off while this tab is selected.
        if (RPackage.This.cameraRotator.enabled)
            RPackage.This.cameraRotator.enabled = false;
    }

    // Each chain is searched from index 1 for the wall's name, and the wall tab one position
    // earlier is returned. For chain [A, B, C] and wall B the result is A. It returns null if the
    // wall is first in its chain, is in no chain, or the tab is not a USnap_SnWall. The first
    // chain that matches decides.
    public USnap_SnWall GetUpperSegment(USnap_WallBase wall)
    {
        foreach (var item in Segments)
        {
            var lst = item as USnap_Supports_Segments;

            for (int i = 1; i < lst.Walls.Length; i++)
            {
                var w = lst.Walls[i] as USnap_Supports_Segment;
                if (w.Wall.GetVString() == wall.Name)
                {
                    var id = ((USnap_Supports_Segment)lst.Walls[i - 1]).Wall.GetVString();

                    var tab = Supports.tabs.FirstOrDefault(a => a.Name == id);
                    return tab as USnap_SnWall;
                }
            }
        }
        return null;
    }

    // This mirrors GetUpperSegment: for chain [A, B, C] and wall B it returns C. The last wall of
    // a chain gets null.
    public USnap_SnWall GetLowerSegment(USnap_WallBase wall)
    {
        foreach (var item in Segments)
        {
            var lst = item as USnap_Supports_Segments;

            for (int i = 0; i < lst.Walls.Length - 1; i++)
            {
                var w = lst.Walls[i] as USnap_Supports_Segment;
                if (w.Wall.GetVString() == wall.Name)
                {
                    var id = ((USnap_Supports_Segment)lst.Walls[i + 1]).Wall.GetVString();

                    var tab = Supports.tabs.FirstOrDefault(a => a.Name == id);
                    return tab as USnap_SnWall;
                }
            }
        }
        return null;
    }

    // True when the wall appears anywhere but last in some chain, meaning another segment hangs
    // below it.
    public bool IsUpperSegment(USnap_WallBase wall)
    {
        foreach (var item in Segments)
        {
            var lst = item as USnap_Supports_Segments;

            for (int i = 0; i < lst.Walls.Length - 1; i++)
            {
                var w = lst.Walls[i] as USnap_Supports_Segment;
                if (w.Wall.GetVString() == wall.Name)
                    return true;
            }
        }
        return false;
    }

    // True when the wall appears anywhere but first in some chain, meaning another segment sits
    // above it.
    public bool IsLowerSegment(USnap_WallBase wall)
    {
        foreach (var item in Segments)
        {
            var lst = item as USnap_Supports_Segments;

            for (int i = 1; i < lst.Walls.Length; i++)
            {
                var w = lst.Walls[i] as USnap_Supports_Segment;
                if (w.Wall.GetVString() == wall.Name)
                    return true;
            }
        }
        return false;
    }

    // A wall that is in no chain counts as both top and bottom, because both Is checks return
    // false for it.
    public bool IsTopSegment(USnap_WallBase wall)
    {
        return !IsLowerSegment(wall);
    }

    public bool IsBottomSegment(USnap_WallBase wall)
    {
        return !IsUpperSegment(wall);
    }

    public float GetSurfaceY(float x)
    {
        // Starts at positive infinity so the minimum picks the lowest active wall surface. Active
        // walls at 5 and 3 give 3. If no wall is active, or every active wall gives infinity, the
        // slope height is used instead.
        var y = float.PositiveInfinity;

        var sngs = Supports.tabs.Where(a => RBase.IsType(a, typeof(USnap_WallBase))).Select(a => (USnap_WallBase)a).ToList();
        foreach (var sng in sngs)
        {
            if (sng.isWallActive)
                RMath.SetMin(ref y, sng.GetSurfaceY(x));
        }
        if (double.IsInfinity(y))
            y = Slope.GetY(x);
        return y;
    }

    public List<USnap_WallBase> GetActiveWalls()
    {
        // With no supports tab the result is an empty list, so CalcSurface and CalcTForces simply
        // do nothing.
        if (!Supports)
            return new List<USnap_WallBase>();
        return Supports.tabs.Where(a => RBase.IsType(a, typeof(USnap_WallBase)) && ((USnap_WallBase)a).isWallActive).Select(a => (USnap_WallBase)a).ToList();
    }

    // Which walls are recalculated is decided by isWallActive, the flag that ActivateWalls sets.
    public void CalcSurface()
    {
        var wallPackets = GetActiveWalls();

        for (int j = 0; j < wallPackets.Count; j++)
        {
            wallPackets[j].CalcSurface();
        }
    }

    public void CalcTForces()
    {
        var wallPackets = GetActiveWalls();

        for (int j = 0; j < wallPackets.Count; j++)
        {
            wallPackets[j].CalcTForces();
        }
    }


    ///////////////////////////////////////////////////////////
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Only a construction number change is handled here. All other entries go straight to the
        // base.
        if (entry == ConstructionNumber)
        {
            if (LSnap != null)
            {
                foreach (var tab in LSnap.Walls_All)
                {
                    // Every wall tab in LSnap is aligned with this construction number.
                    if (tab.constructionNumber != ConstructionNumber)
                        tab.constructionNumber = ConstructionNumber;
                }

                // Each peer tab is written and notified only when its value differs.
                // Surcharge.ValueChanged makes the same check before calling back here, so once
                // the values match the echo stops instead of looping.
                if (Bishop.ConstructionNumber.v != ConstructionNumber.v)
                {
                    Bishop.ConstructionNumber.v = ConstructionNumber;
                    Bishop.ValueChanged(Bishop.ConstructionNumber, null, true);
                }

                if (LSnap.Scene.ConstructionNumber.v != ConstructionNumber.v)
                {
                    LSnap.Scene.ConstructionNumber.v = ConstructionNumber;
                    LSnap.Scene.ValueChanged(LSnap.Scene.ConstructionNumber, null, true);
                }

                if (Surcharge.ConstructionNumber.v != ConstructionNumber.v)
                {
                    Surcharge.ConstructionNumber.v = ConstructionNumber;
                    Surcharge.ValueChanged(Surcharge.ConstructionNumber, null, true);
                }

                // Slice lines are rebuilt after all tabs share the new stage.
                LSnap.CalcSliceLines(true);
            }
        }
        base.ValueChanged(entry, prevVal, save);
    }

}


/// <summary>
/// One row of the Walls list. ID is also the name of the matching wall tab under Supports, which is
/// how edits here reach that tab.
/// </summary>
[System.Serializable]
[RAtt(new object[] { ERAtt.Name, "Wall", ERAtt.Description, "Wall specifications" })]
public class USnap_Supports_Support : RTab
{
    [RAtt(new object[] { ERAtt.Name, "Name", ERAtt.Description, "Name of wall" })]
    public REntryString ID;

    [RAtt(new object[] { ERAtt.Name, "Description", ERAtt.Description, "Wall Description" })]
    public REntryString WallDescription;

    // The choices come from GetWallTypes, and the field is shown only when ShowWallType is true.
    [RAtt(new object[] { ERAtt.Name, "Type", ERAtt.Description, "Wall type", ERAtt.Val, "SN Wall", ERAtt.DropDownListItems, "GetWallTypes", ERAtt.ShowIf, "ShowWallType", true })]
    public REntryDropDownList WallType;

    ///////////////////////////////////////////////////////////

    public USnap LSnap
    {
        get
        {
            if (!Supports)
                return null;
            return Supports.ParentTab as USnap;
        }

    }

    ///////////////////////////////////////////////////////////
    public USnap_Supports Supports
    {
        get
        {
            // Walks from the row to the settings tab that owns its list and then to that tab's
            // parent supports tab. Each step gives null when a link is missing.
            if (!Settings)
                return null;
            return Settings.ParentTab as USnap_Supports;
        }
    }

    ///////////////////////////////////////////////////////////
    public USnap_Supports_Settings Settings
    {
        get
        {
            if (ParentEntryList == null)
                return null;
            return ParentEntryList.parentTab as USnap_Supports_Settings;
        }
    }

    ///////////////////////////////////////////////////////////
    public string[] GetWallTypes()
    {
        // Each item joins a type name and a label with '|'. The set of choices depends on the
        // active package, and a default list covers any package not checked here.
        if (RPackage.This.Package == ERPackage.LSnap)
            return new string[] { "SN Wall|" + "Soil nail wall", "Flex|" + "Flexible facing support" };
        
        if (RPackage.This.Package == ERPackage.SNAP_2)
            return new string[] { "SN Wall|" + "Soil nail wall"};

        if (RPackage.This.Package == ERPackage.SNAP_2013)
            return new string[] { "SN Wall|" + "Soil nail wall"};

        if (RPackage.This.Package == ERPackage.SNAP3)
            return new string[] { "SN Wall|" + "Soil nail wall", "Tieback|" + "Tieback wall", "Flex|" + "Flexible facing slope support", "Rockery|" + "Rockery wall", "ArmorMax|ArmorMax slope support system by Braravo"};

        if (RPackage.This.Package == ERPackage.ArmorMax_Design_Tool)
            return new string[] { "ArmorMax|ArmorMax slope support system by Braravo" };
        
        return new string[] { "SN Wall|" + "Soil nail wall", "Flex|" + "Flexible facing slope support", "Rockery|" + "Rockery wall", "ArmorMax|ArmorMax slope support system by Braravo" };
    }

    ///////////////////////////////////////////////////////////
    public bool ShowWallType
    {
        get
        {
            return RPackage.This.Package == ERPackage.LSnap || RPackage.This.Package == ERPackage.USnap || RPackage.This.Package == ERPackage.SNAP3;
        }
    }

    ///////////////////////////////////////////////////////////

    public override void NewItem(REntryList list)
    {
        base.NewItem(list);

        // A new row is passed through PasteItemBefore at the end of the list so it gets a unique
        // name.
        PasteItemBefore(list, list.Items.Count);
    }

    ///////////////////////////////////////////////////////////

    string GetNewName()
    {
        // Builds the type name plus the lowest free number, starting at 1. With "SN Wall 1" and
        // "SN Wall 2" already taken, the loop tries " 1", then " 2", then " 3", and returns "SN
        // Wall 3".
        var name = WallType.GetVString();
        var id = " 1";
        int i = 2;
        while (Settings.Walls.Items.FirstOrDefault(a => (string)((USnap_Supports_Support)a).ID == name + id) != null)
            id = " " + i++;

        return name + id;
    }

    public USnap_WallBase GetPacket()
    {
        return GetPacket((string)ID);
    }

    public USnap_WallBase GetPacket(string id)
    {
        // Returns the first tab with that name cast to a wall. The result is null if no tab has
        // the name or the tab is not a USnap_WallBase.
        return Supports.tabs.Where(a => a.Name == id).FirstOrDefault(a => a) as USnap_WallBase;
    }

    ///////////////////////////////////////////////////////////
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save && entry == ID)
        {
            // During a rename the wall tab still has the old name, so it is found by prevVal, then
            // renamed, saved and listed again in the menu.
            var pack = GetPacket((string)prevVal);
            if (pack != null)
            {
                pack.Name = ID.v;
                pack.Save();
                Supports.ResetTabMenu();
            }
        }
        else if (save && entry == WallDescription)
        {
            var pack = GetPacket();
            if (pack != null)
            {
                pack.Description = WallDescription.v;
                Supports.ResetTabMenu();
            }
        }
        else if (save && entry == WallType)
        {
            // Changing the type gives the row the next free name for the new type.
            ID.v = GetNewName();
            Supports.ResetTabMenu();
        }

        base.ValueChanged(entry, prevVal, save);
    }

    // Every list edit (paste, cut or delete) refreshes the supports tab menu so it matches the
    // current rows.
    public override void PasteItemBefore(REntryList list, int index)
    {
        base.PasteItemBefore(list, index);
        
        if(ID.v.IsEmpty() || list.Items.FirstOrDefault(a=>((USnap_Supports_Support)a).ID.v == ID.v))
            ID.v = GetNewName();

        Supports.ResetTabMenu();
    }

    public override void CutItem(REntryList rEntryList)
    {
        base.CutItem(rEntryList);
        Supports.ResetTabMenu();
    }

    public override void DeleteItem(REntryList list)
    {
        base.DeleteItem(list);
        Supports.ResetTabMenu();
    }

    public override void PasteItemAfter(REntryList list, int index)
    {
        base.PasteItemAfter(list, index);
        Supports.ResetTabMenu();
    }

}
