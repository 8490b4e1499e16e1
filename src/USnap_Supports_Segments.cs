/*
 * Names a group of wall segments and holds its list of segment entries; LSnap is found one level
 * above the tab that owns the list holding this group.
 */
using UnityEngine;
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Wall",
ERAtt.Description, "Wall specifications")]
public class USnap_Supports_Segments : RTab
{
    [RAtt(ERAtt.Name, "Name",
    ERAtt.Description, "Name of wall segments group")]
    public REntryString ID;

    [RAtt(ERAtt.Name, "Walls",
    ERAtt.Description, "Walls to include in segment group")]
    public REntryList Walls;
    public USnap_Supports_Segments() { }
    public USnap LSnap
    {
        get { return ParentEntryList == null ? null : ParentEntryList.parentTab == null ? null : ParentEntryList.parentTab.ParentTab as USnap; }
    }
}
