/*
 * Defines the "Wall" tab of a soil nail wall, which holds two fixed-length entry lists: one for
 * the construction specification and one for the wall geometry. Callers reach the first item of
 * each list through typed properties instead of indexing the lists. The tab climbs its parent
 * chain, from soil nail wall to supports to the root model, to reach the root model. When the tab
 * is selected, every active soil nail wall switches to the same tab index.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Soil nail wall geometry")]
public class USnap_SnWall_TabWall : RTab
{
  [RAtt(ERAtt.Name, "Construction", ERAtt.Description, "Construction specification", ERAtt.CanAddItems, false)]
  public REntryList Construction = null;

  [RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Soil nail wall size and location", ERAtt.CanAddItems, false)]
  public REntryList Wall = null;

  public USnap_SnWall_TabWall()
    : base()
  {
  }

  public USnap_SnWall_Construction construction
  {
    get
    {
      // Returns null when the list is empty, and also when the first item is not a construction
      // entry.
      return Construction.Length == 0 ? null : Construction[0] as USnap_SnWall_Construction;
    }
  }

  public int constructionNumber
  {
    get
    {
      return construction == null ? 0 : construction.ConstructionNumber;
    }

    set
    {
      // Writes only on a real change, then raises ValueChanged with save true so the new number is
      // saved. A null construction makes the setter do nothing.
      if (construction != null && construction.ConstructionNumber.v != value)
      {
        construction.ConstructionNumber.v = value;
        construction.ValueChanged(construction.ConstructionNumber, null, true);
      }
    }
  }

  public USnap_SnWall_Wall wall
  {
    get
    {
      // This is a null-tolerant check, unlike the one on the construction getter.
      return Wall == null || Wall.Items == null || Wall.Items.Count == 0 ? null : Wall.Items[0] as USnap_SnWall_Wall;
    }
  }

  private USnap_SnWall SnWall
  {
    get
    {
      return ParentTab as USnap_SnWall;
    }
  }

  private USnap_Supports Supports
  {
    get
    {
      // Each step of the parent chain gives null if the parent is missing or is of another type.
      // That null flows on to LSnap.
      return SnWall == null ? null : SnWall.ParentTab as USnap_Supports;
    }
  }

  private USnap LSnap
  {
    get
    {
      return Supports == null ? null : Supports.ParentTab as USnap;
    }
  }

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);
    // Selecting this tab on one wall selects the same tab index on each active wall, so switching
    // walls keeps the same view.
    if (selected && LSnap != null)
    {
      foreach (USnap_SnWall snWall in LSnap.snWalls_Active)
      {
        snWall.selectedTabI = tabIndex;
      }
    }
  }
}
