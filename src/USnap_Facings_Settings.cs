/*
 * Defines tabs for cast-in-place headed studs and concrete, for wire mesh, and for the list of
 * facings that USnap_Facings turns into child tabs. The stud tab checks the head proportions
 * whenever a head dimension changes. The concrete and mesh tabs recalculate forces on the active
 * walls of their USnap, but only for changes made with save set. USnap_Facings_Settings exposes
 * the Props list by index and by enumeration. On Load it first removes the Facings tabs named
 * after the current items, then clears the list before the base load.
 */
using LorriMex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable, RAtt(ERAtt.Name, "CastInPlace", ERAtt.Description, "Cast-in-place facing specification")]
public class USnap_Facing_cip_stud : RTab
{
  /// <summary>
  /// Most stud defaults are inch values converted at 25.4 mm per inch; for example, 0.875 in gives
  /// 22.225 mm.
  /// </summary>
  [RAtt(ERAtt.Name, "D_Hs^", ERAtt.Description, "Stud body diameter", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 0.875f * 25.4f)]
  public REntryFloat dhs_stud;

  [RAtt(ERAtt.Name, "D_H^", ERAtt.Description, "Stud head diameter", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 1.375f * 25.4f)]
  public REntryFloat dh_stud;

  [RAtt(ERAtt.Name, "t_H^", ERAtt.Description, "Stud head thickness", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 0.375f * 25.4f)]
  public REntryFloat th_stud;

  [RAtt(ERAtt.Name, "L_S^", ERAtt.Description, "Stud overall length", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 127)]
  public REntryFloat Lh_stud;

  [RAtt(ERAtt.Name, "S_hs^", ERAtt.Description, "Stud spacing", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 4.2f * 25.4f)]
  public REntryFloat Shs_stud;

  [RAtt(ERAtt.Name, "F_y^", ERAtt.Description, "Stud yield strength", ERAtt.Unit, "MPa", ERAtt.Format, "0.##", ERAtt.Val, 413.6856f)]
  public REntryFloat Fy_stud;

  [RAtt(ERAtt.Name, "P_Thick^", ERAtt.Description, "Plate thickness", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 1f * 25.4f)]
  public REntryFloat PThick_stud;

  [RAtt(ERAtt.Name, "N_H^", ERAtt.Description, "Number of headed-studs in the connection", ERAtt.Format, "0", ERAtt.Val, 4)]
  public REntryInt N_H;

  [RAtt(ERAtt.Name, "HT FoS", ERAtt.Description, "Headed-stud tensile fracture factor (for ASTM A307, α_FHS^ = 0.50; for ASTM A325 α_FHS^ = 0.59)", ERAtt.Format, "0.00", ERAtt.Val, 2d)]
  public REntryFloat HT_FoS;

  [RAtt(ERAtt.Name, "HT_s^ FoS", ERAtt.Description, "Seismic headed-stud tensile fracture factor", ERAtt.Format, "0.00", ERAtt.Val, 1.5d)]
  public REntryFloat HTs_FoS;

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    // Both head checks rerun, before the base handler, when any of the three head dimensions
    // changes. With the defaults, 1.58 × 22.225 = 35.1155 mm, so a head diameter of 34.925 mm
    // takes the warning text.
    if (entry == dh_stud || entry == dhs_stud || entry == th_stud)
    {
      // The following must be true for SN-walls: d_h^ ≥ 1.58 × d_hs^
      dh_stud.Warning(
        dh_stud >= 1.58f * (float)dhs_stud,
        "d_h^: Stud head diameter OK: d_h^ >= 1.58 * d_hs^, " + dh_stud.vStr + " >= 1.58 * " + dhs_stud.vStr + ", " + dh_stud.vStr + " >= " + (1.58f * dhs_stud.v).ToString(dh_stud.format),
        "d_h^: WARNING, Stud head diameter not OK: d_h^ < 1.58 * d_hs^, " + dh_stud.vStr + " < 1.58 * " + dhs_stud.vStr + ", " + dh_stud.vStr + " < " + (1.58f * dhs_stud.v).ToString(dh_stud.format)
        );
      // Each Warning call gets the condition plus a pass text and a fail text built from the
      // current values. With the defaults, (34.925 − 22.225) / 2 = 6.35 mm, so a thickness of
      // 9.525 mm passes.
      th_stud.Warning(
        th_stud >= (0.5f * ((float)dh_stud - (float)dhs_stud)),
        "t_h^: Stud head thickness Ok: t_h^ >= (d_h^ - d_hs^) / 2, " + th_stud.vStr + " >= (" + dh_stud.vStr + " - " + dhs_stud.vStr + ") / 2, " + th_stud.vStr + " >= " + ((dh_stud.v - dhs_stud.v) / 2f).ToString(th_stud.format),
        "t_h^: WARNING, Stud head thickness not OK: t_h^ < (d_h^ - d_hs^) / 2, " + th_stud.vStr + " < (" + dh_stud.vStr + " - " + dhs_stud.vStr + ") / 2, " + th_stud.vStr + " < " + ((dh_stud.v - dhs_stud.v) / 2f).ToString(th_stud.format)
        );
    }
    base.ValueChanged(entry, prevVal, save);
  }
}

/// <summary>
/// Concrete values for a cast-in-place facing. As with shotcrete, f_y-f is hidden when the project
/// uses ASD.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "CIP", ERAtt.Description, "CIP facing specification")]
public class USnap_Facing_cip_concrete : RTab
{
  [RAtt(ERAtt.Name, "f_c'^", ERAtt.Description, "Concrete compressive strength", ERAtt.Unit, "kPa  ", ERAtt.Format, "0.000", ERAtt.Val, 27992.727f)]
  public REntryFloat f_cp;

  [RAtt(ERAtt.Name, "h_c^", ERAtt.Description, "Permanent facing thickness", ERAtt.Unit, "mm", ERAtt.Format, "0.###", ERAtt.CanBeNull, ERAtt.Val, 8f * 25.4f)]
  public REntryFloat hc_cip;

  [RAtt(ERAtt.Name, "f_y-f^", ERAtt.Description, "Yield tensile nominal resistance of reinforcement in facing", ERAtt.Unit, "kPa  ", ERAtt.Format, "0.000", ERAtt.Val, 413685.6f, ERAtt.ShowIf, "isASD", false)]
  public REntryFloat f_yf;

  [RAtt(ERAtt.Name, "C_F^", ERAtt.Val, 1f, ERAtt.Description, "Flexure Pressure Factor, Table 4.2 (Accounts for non-uniformity of pressure at back of facing)", ERAtt.Format, "0.000")]
  public REntryFloat CF_cip;

  [RAtt(ERAtt.Name, "C_S^", ERAtt.Description, "Shear pressure factor", ERAtt.Format, "0.000", ERAtt.Val, 1)]
  public REntryFloat CS_cip;

  [RAtt(ERAtt.Name, "PF FoS", ERAtt.Description, "Factor of safety for flexure and punching", ERAtt.Format, "0.00", ERAtt.Val, 1.5f)]
  public REntryFloat PF_FoS;

  [RAtt(ERAtt.Name, "PF_s^ FoS", ERAtt.Description, "Seismic factor of safety for flexure and punching", ERAtt.Format, "0.00", ERAtt.Val, 1.1f)]
  public REntryFloat PFs_FoS;

  /// <summary>
  /// Reaches the USnap by climbing from the owning entry list to the cast-in-place tab, then to its
  /// Facings parent, then to that tab's parent. Any missing link gives null.
  /// </summary>
  public USnap LSnap
  {
    get
    {
      return Facings == null ? null : Facings.ParentTab as USnap;
    }
  }

  public USnap_Facings Facings
  {
    get
    {
      return cip == null ? null : cip.ParentTab as USnap_Facings;
    }
  }

  public USnap_Facing_cip cip
  {
    get
    {
      return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Facing_cip;
    }
  }

  public bool isASD
  {
    get
    {
      return Pkg.Project.Settings.isASD;
    }
  }

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    base.ValueChanged(entry, prevVal, save);

    // Forces are recalculated only when save is true and the USnap can be reached.
    if (save && LSnap != null)
      foreach (var item in LSnap.snWalls_Active)
        item.CalcTForces();
  }
}

[Serializable, RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "Mesh specification")]
public class USnap_Facing_mesh : RTab
{
  /// <summary>
  /// Wire spacings default to 152.4 mm (6 in) and are bounded to 0–254 mm (10 in).
  /// </summary>
  [RAtt(ERAtt.Name, "S_vw^", ERAtt.Description, "Vertical mesh spacing of wires", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.CanBeNull, ERAtt.Val, 6f * 25.4f, ERAtt.MinMax, 0, 10f * 25.4f)]
  public REntryFloat S_vw;

  [RAtt(ERAtt.Name, "S_hw^", ERAtt.Description, "Horizontal mesh spacing of wires", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.CanBeNull, ERAtt.Val, 6f * 25.4f, ERAtt.MinMax, 0, 10f * 25.4f)]
  public REntryFloat S_hw;

  [RAtt(ERAtt.Name, "A_wire^", ERAtt.Description, "Mesh area of wire", ERAtt.Unit, "mm^2", ERAtt.Format, "0", ERAtt.FormatUS, "0.000", ERAtt.CanBeNull, ERAtt.Val, 19f)]
  public REntryFloat A_wire;

  [RAtt(ERAtt.Name, "Mesh_F_y^^", ERAtt.Description, "Wire mesh yield strength", ERAtt.Unit, "MPa", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.Val, 413.6856f)]
  public REntryFloat Mesh_Fy;

  /// <summary>
  /// Unlike the concrete tab, the mesh finds its USnap as the direct parent tab.
  /// </summary>
  public USnap LSnap
  {
    get
    {
      return ParentTab as USnap;
    }
  }

  public bool isASD
  {
    get
    {
      return Pkg.Project.Settings.isASD;
    }
  }

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    base.ValueChanged(entry, prevVal, save);

    // As on the concrete tab, CalcTForces runs on the active walls only for changes made with save
    // set.
    if (save && LSnap != null)
      foreach (var item in LSnap.snWalls_Active)
        item.CalcTForces();
  }
}

/// <summary>
/// Holds the ordered facing items that USnap_Facings.RebuildTabs turns into child tabs, one tab per
/// item.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "List", ERAtt.Description, "List of wall facings to use in application")]
public class USnap_Facings_Settings : RTab
{
  [RAtt(ERAtt.Name, "Facings", ERAtt.Description, "Wall facing properties")]
  public REntryList Props;

  public USnap_Facings_Settings_Item prop(int i)
  {
    // Returns null for an index outside 0..Length-1 instead of throwing; the indexer below casts
    // without this check.
    return (i >= 0 && i < Props.Length) ? (USnap_Facings_Settings_Item)Props[i] : null;
  }

  public USnap LSnap
  {
    get
    {
      return Facings == null ? null : Facings.ParentTab as USnap;
    }
  }

  public USnap_Facings Facings
  {
    get
    {
      return ParentTab as USnap_Facings;
    }
  }

  /// <summary>
  /// A public GetEnumerator lets foreach walk the Props items directly over this tab.
  /// </summary>
  public IEnumerator GetEnumerator()
  {
    return Props.GetEnumerator();
  }

  public USnap_Facings_Settings_Item this[int i]
  {
    get
    {
      return (USnap_Facings_Settings_Item)Props[i];
    }
  }

  public override void Load()
  {
    // For each current item, the first Facings tab with the same name is removed from tabs. Props
    // is then emptied so base.Load starts from an empty list. DrawGui2 rebuilds whenever the tab
    // count differs from Props.Length + 1.
    foreach (var item in Props.Items)
    {
      for (int i = 0; i < Facings.tabs.Count; i++)
      {
        if (Facings.tabs[i].Name == item.Name)
        {
          // Only the tab component is destroyed here, not its game object.
          Destroy(Facings.tabs[i]);
          Facings.tabs.RemoveAt(i);
          break;
        }
      }
    }
    Props.Items.Clear();
    base.Load();
  }

  public override void DownloadFile_Callback(string filename, byte[] bytes)
  {
    // Only forwards to the base implementation.
    base.DownloadFile_Callback(filename, bytes);
  }

  public override void UpdateGui()
  {
    base.UpdateGui();
    // Runs only while this tab is selected. Each GUI update switches the camera rotator off if it
    // is on.
    if (!IsSelected())
      return;
    if (RPackage.This.cameraRotator.enabled)
      RPackage.This.cameraRotator.enabled = false;
  }
}
