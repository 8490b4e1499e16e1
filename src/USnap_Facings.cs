/*
 * Defines the editable tabs for shotcrete facings and the Facings container, which keeps one child
 * tab for each entry in the facings list. Each value tab is an RTab whose REntry fields take their
 * defaults, units, formats and visibility rules from RAtt attributes. When a value changes on the
 * shotcrete or plate sub-tab, forces are recalculated on every active wall of the parent USnap.
 * USnap_Facings rebuilds its child tabs from USnap_Facings_Settings during DrawGui2. It reuses
 * tabs whose name and type still match the list, and clones template tabs found under the USnap
 * for the rest.
 */
using LorriMex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable, RAtt(ERAtt.Name, "Cantilever", ERAtt.Description, "Cantilever factors")]
public class USnap_Facing_sc_cantilever : RTab
{
  /// <summary>
  /// Only US defaults (ValUS) are set for z and d. The metric figures appear only in the
  /// description text.
  /// </summary>
  [RAtt(ERAtt.Name, "z", ERAtt.Description, "Exposure factor for upper cantilever serviceability check (AASHTO 8.16.8: 170 (29.8) for moderate exposure, 130 (22.8) for severe)", ERAtt.Unit, "kN/mm", ERAtt.Format, "0.###", ERAtt.ValUS, 130)]
  public REntryFloat z_sc;

  [RAtt(ERAtt.Name, "d", ERAtt.Description, "Distance for upper cantilever serviceability check, not more than 2 in (50.8 mm) (AASHTO 8.16.8)", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.ValUS, 2)]
  public REntryFloat d_sc;
}

[Serializable, RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_Facing_sc_Vars : RTab
{
}

/// <summary>
/// A shotcrete facing holds four item lists: mesh, bars, shotcrete and plate. CanAddItems is false
/// on each list, and Mesh and Bars are shown only while their matching flag is true.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification", ERAtt.NameAssigned)]
public class USnap_Facing_sc : USnap_FacingBase
{
  [RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "true if temporary facing has mesh reinforcement")]
  public REntryBool HasMesh;

  [RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "Temporary facing mesh", ERAtt.CanAddItems, false, ERAtt.ShowIf, "HasMesh", true)]
  public REntryList Mesh;

  [RAtt(ERAtt.Name, "Bars", ERAtt.Description, "true if temporary facing has bar reinforcement")]
  public REntryBool HasBars;

  [RAtt(ERAtt.Name, "Bars", ERAtt.Description, "Temporary facing bars", ERAtt.CanAddItems, false, ERAtt.ShowIf, "HasBars", true)]
  public REntryList Bars;

  [RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Temporary shotcrete facing", ERAtt.CanAddItems, false)]
  public REntryList Shotcrete;

  [RAtt(ERAtt.Name, "Plate", ERAtt.Description, "Temporary facing plate", ERAtt.CanAddItems, false)]
  public REntryList Plate;

  /// <summary>
  /// Each of these accessors returns the first item of its list cast with "as". It returns null
  /// when the list is empty or when the first item is of another type.
  /// </summary>
  public USnap_Facing_mesh mesh
  {
    get
    {
      return Mesh.Length == 0 ? null : Mesh.Items[0] as USnap_Facing_mesh;
    }
  }

  public USnap_Facing_bars bars
  {
    get
    {
      return Bars.Length == 0 ? null : Bars.Items[0] as USnap_Facing_bars;
    }
  }

  public USnap_Facing_sc_shotcrete shotcrete
  {
    get
    {
      return Shotcrete.Length == 0 ? null : Shotcrete.Items[0] as USnap_Facing_sc_shotcrete;
    }
  }

  public USnap_Facing_sc_plate plate
  {
    get
    {
      return Plate.Length == 0 ? null : Plate.Items[0] as USnap_Facing_sc_plate;
    }
  }

  public USnap LSnap
  {
    get
    {
      // Resolves only when the direct parent tab is a USnap, otherwise null.
      return ParentTab as USnap;
    }
  }

  public override void Load()
  {
    base.Load();
    // After the base load, runs the mesh tab's ValueChanged for the bar number entry and then for
    // the vertical wire spacing, so the mesh handler sees the loaded values.
    if (mesh != null)
    {
      mesh.ValueChanged(bars.V_Bar_No);
      mesh.ValueChanged(mesh.S_vw);
    }
  }

  public override void UpdateGui()
  {
    base.UpdateGui();
    // Runs only while this tab is selected. On each GUI update it switches the camera rotator off
    // if it is on.
    if (!IsSelected())
      return;
    if (RPackage.This.cameraRotator.enabled)
      RPackage.This.cameraRotator.enabled = false;
  }

  public override void Calc()
  {
    base.Calc();
  }
}

[Serializable, RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_Facing_sc_shotcrete : RTab
{
  [RAtt(ERAtt.Name, "f_c'^", ERAtt.Description, "Shotcrete facing compressive strength", ERAtt.Unit, "kPa  ", ERAtt.Format, "0", ERAtt.FormatUS, "0", ERAtt.Val, 27992.727f)]
  public REntryFloat f_cp;

  [RAtt(ERAtt.Name, "h_c^", ERAtt.Description, "Shotcrete facing thickness", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.CanBeNull, ERAtt.Val, 203f)]
  public REntryFloat hc_sc;

  [RAtt(ERAtt.Name, "C_F^", ERAtt.Description, "Flexure pressure factor (Accounts for non-uniformity of pressure at back of facing)", ERAtt.Format, "0.###", ERAtt.Val, 1)]
  public REntryFloat CF_sc;

  [RAtt(ERAtt.Name, "C_S^", ERAtt.Description, "Shear pressure factor", ERAtt.Format, "0.###", ERAtt.Val, 1)]
  public REntryFloat CS_sc;

  [RAtt(ERAtt.Name, "TF FoS", ERAtt.Description, "Factor of safety for flexure and punching", ERAtt.Format, "0.00", ERAtt.Val, 1.35f)]
  public REntryFloat TF_FoS;

  [RAtt(ERAtt.Name, "TF_s^ FoS", ERAtt.Description, "Seismic factor of safety for flexure and punching", ERAtt.Format, "0.00", ERAtt.Val, 1.1f)]
  public REntryFloat TFs_FoS;

  /// <summary>
  /// C_P and f_y-f are shown only when the project is not set to ASD.
  /// </summary>
  [RAtt(ERAtt.Name, "C_P^", ERAtt.Description, "Factor that accounts for soil contribution to support. Used in estimating nominal resistances at soil nail head.", ERAtt.Format, "0.0", ERAtt.Val, 1, ERAtt.ShowIf, "isASD", false)]
  public REntryFloat C_P;

  [RAtt(ERAtt.Name, "f_y-f^", ERAtt.Description, "Yield tensile nominal resistance of reinforcement in facing", ERAtt.Unit, "kPa  ", ERAtt.Format, "0.000", ERAtt.Val, 413685.4f, ERAtt.ShowIf, "isASD", false)]
  public REntryFloat f_yf;

  public bool isASD
  {
    get
    {
      return Pkg.Project.Settings.isASD;
    }
  }

  public USnap LSnap
  {
    get
    {
      return ParentTab as USnap;
    }
  }

  public USnap_Facing_sc sc
  {
    get
    {
      // sc climbs through the owning entry list rather than the parent tab. It is null when the
      // tab is not held in a list.
      return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Facing_sc;
    }
  }

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    // Unlike the mesh and cast-in-place tabs, this calls CalcTForces on every active wall after
    // any change, whether or not save is set.
    base.ValueChanged(entry, prevVal, save);

    if (LSnap != null)
      foreach (var item in LSnap.snWalls_Active)
        item.CalcTForces();
  }
}

[Serializable, RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary Facing specification")]
public class USnap_Facing_sc_plate : RTab
{
  /// <summary>
  /// The plate side length is bounded to 101.6–304.8 mm by MinMax.
  /// </summary>
  [RAtt(ERAtt.Name, "b_PL^", ERAtt.Description, "Bearing plate side length", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.CanBeNull, ERAtt.Val, 203f, ERAtt.MinMax, 101.6f, 304.8f)]
  public REntryFloat b_PL;

  [RAtt(ERAtt.Name, "b_d^", ERAtt.Description, "Bearing plate thickness", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.CanBeNull, ERAtt.Val, 25.4f)]
  public REntryFloat b_d;

  [RAtt(ERAtt.Name, "F_F^", ERAtt.Description, "Nail head service load factor", ERAtt.Format, "0.###", ERAtt.Val, 0.5)]
  public REntryFloat F_F;

  public USnap LSnap
  {
    get
    {
      return ParentTab as USnap;
    }
  }

  public USnap_Facing_sc sc
  {
    get
    {
      return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Facing_sc;
    }
  }

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    // As on the shotcrete tab, every change reruns CalcTForces on each active wall, with or
    // without save.
    base.ValueChanged(entry, prevVal, save);

    if (LSnap != null)
      foreach (var item in LSnap.snWalls_Active)
        item.CalcTForces();
  }
}

/// <summary>
/// Tab 0 of this container is kept as it is, and tabs 1..n mirror Settings.Props in list order.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "Facings", ERAtt.Description, "Facing specifications")]
public class USnap_Facings : RTab
{
  public USnap_Facings_Settings Settings;

  /// <summary>
  /// Set by ResetTabMenu, cleared at the end of RebuildTabs, and read by DrawGui2.
  /// </summary>
  bool rebuildTabs = true;

  public override void ResetTabMenu()
  {
    rebuildTabs = true;
    base.ResetTabMenu();
  }

  public void RebuildTabs()
  {
    // prevTabs holds every tab except index 0, and tabs is cut back to index 0 only and refilled
    // below. Any tab still in prevTabs after the loop matched no facing ID and is destroyed at the
    // end.
    List<RTab> prevTabs = new List<RTab>(tabs);
    prevTabs.RemoveAt(0);

    tabs.RemoveRange(1, tabs.Count - 1);

    // iterate over settings facings
    for (int i = 0; i < Settings.Props.Length; i++)
    {
      RTab useTab = null;

      USnap_Facings_Settings_Item facing = Settings.prop(i);
      // find facing in prev tabs
      RTab prevTab = prevTabs.FirstOrDefault(a => a.Name == facing.ID.v);
      // A tab is reused when its name equals the facing ID, and it is taken out of prevTabs so the
      // final cleanup skips it. If its type no longer fits FacingEnum, prevTab is cleared while
      // useTab still points at it, so the next block destroys it and makes a fresh one.
      if (prevTab != null)
      {
        useTab = prevTab;
        prevTabs.Remove(prevTab);

        if (facing.FacingEnum == ERFacing.ArmorMax && !(useTab is USnap_Facing_ArmorMax))
          prevTab = null;
        else if (facing.FacingEnum == ERFacing.CastInPlace && !(useTab is USnap_Facing_cip))
          prevTab = null;
        else if (facing.FacingEnum == ERFacing.Shotcrete && !(useTab is USnap_Facing_sc))
          prevTab = null;
        else if (facing.FacingEnum == ERFacing.Flexible && !(useTab is USnap_Facing_Flexible))
          prevTab = null;
      }

      if (prevTab == null)
      {
        if (useTab != null)
        {
          useTab.OnDestroy();
          Destroy(useTab.gameObject);
          Destroy(useTab);
        }
        // A FacingType of -1 is set to 0 before a new tab is created.
        if (facing.FacingType.v == -1)
          facing.FacingType.v = 0;
        // A new tab is a copy of the template of the matching type found among the USnap's
        // children. It is reparented under this tab and named after the facing ID.
        switch (facing.FacingEnum)
        {
        case ERFacing.CastInPlace: useTab = Instantiate(LSnap.GetComponentInChildren<USnap_Facing_cip>()); break;
        case ERFacing.Shotcrete: useTab = Instantiate(LSnap.GetComponentInChildren<USnap_Facing_sc>()); break;
        case ERFacing.Flexible: useTab = Instantiate(LSnap.GetComponentInChildren<USnap_Facing_Flexible>()); break;
        case ERFacing.ArmorMax: useTab = Instantiate(LSnap.GetComponentInChildren<USnap_Facing_ArmorMax>()); break;
        }
        useTab.transform.parent = transform;
        useTab.transform.name = facing.ID;
      }

      if (useTab != null)
      {
        // Inserting at i + 1 keeps tab 0 first and the facings in list order; for example, facing
        // index 2 becomes tab 3.
        tabs.Insert(i + 1, useTab);

        useTab.ParentTab = this;
        useTab.enabled = true;
        useTab.tabIndex = i + 1;
        useTab.Name = facing.ID;
        useTab.StartGui();
        useTab.Description = facing.FacingDescription;
      }
    }

    // Renumbers every tab, including tab 0, so tabIndex always equals its position.
    for (int i = 0; i < tabs.Count; i++)
      tabs[i].tabIndex = i;

    foreach (RTab item in prevTabs)
    {
      item.OnDestroy();
      Destroy(item.gameObject);
      Destroy(item);
    }

    // Calls the base method directly, because this class's ResetTabMenu would also set
    // rebuildTabs.
    base.ResetTabMenu();

    rebuildTabs = false;
  }

  public override void DrawGui2()
  {
    // The tab count must equal the number of facings plus tab 0. With 3 facings, any count other
    // than 4 forces a rebuild even when the flag is clear.
    if (tabs.Count != Settings.Props.Length + 1)
      rebuildTabs = true;
    if (rebuildTabs)
      RebuildTabs();
    base.DrawGui2();
  }

  public USnap LSnap
  {
    get
    {
      return ParentTab as USnap;
    }
  }

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);

    // Switches the USnap's 2D mode with the selection. Saves on selection only when neither the
    // package nor this tab is starting its GUI or loading.
    LSnap.Set_2D(selected);

    if (selected && !Pkg.InStartGui && !InStartGui && !Pkg.isLoading && !isLoading)
      Save();
  }
}
