/*
 * Groups the last read-only cast-in-place facing results: punching shear strength, cone and grout
 * column areas, and nail head strengths for flexure, punching and headed stud tension. It also
 * holds the allowable tendon load and an earth pressure coefficient. The one piece of logic finds
 * the owning soil nail wall through the grandparent tab and reports whether its wall uses a
 * shotcrete facing.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_cip_Vars3 : RTab
{
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "V_N^", ERAtt.Description, "Nominal internal punching shear strength of the shotcrete facing", ERAtt.Unit, "N", ERAtt.Format, "0.0")]
  public REntryFloat VN = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_C^", ERAtt.Description, "Cross-sectional area at base of punching cone", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0")]
  public REntryFloat AC = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_GC^", ERAtt.Description, "Cross-sectional area of grout column", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0")]
  public REntryFloat AGC = null;

  /// <summary>
  /// Each check appears as a pair: a nominal strength (TFN_*) and an allowable strength (TF_*).
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_FN_F^^", ERAtt.Description, "Nominal nail head strength - flexure", ERAtt.Unit, "N", ERAtt.Format, "0.###")]
  public REntryFloat TFN_F = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_F_F^^", ERAtt.Description, "Allowable nail head strength - flexure", ERAtt.Unit, "N", ERAtt.Format, "0.###")]
  public REntryFloat TF_F = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_FN_P^^", ERAtt.Description, "Nominal nail head strength - punching", ERAtt.Unit, "N", ERAtt.Format, "0.0")]
  public REntryFloat TFN_P = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_F_P^^", ERAtt.Description, "Allowable nail head strength - punching", ERAtt.Unit, "N", ERAtt.Format, "0.0")]
  public REntryFloat TF_P = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_FN_HST^^", ERAtt.Description, "Nominal headed stud tension", ERAtt.Unit, "N", ERAtt.Format, "0.00")]
  public REntryFloat TFN_HST = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_F_HST^^", ERAtt.Description, "Allowable headed stud tension", ERAtt.Unit, "N", ERAtt.Format, "0.00")]
  public REntryFloat TF_HST = null;

  /// <summary>
  /// Shares the name T_N with the shotcrete results, but this entry belongs to the cast-in-place
  /// tab.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_N^", ERAtt.Description, "Allowable nail tendon tensile load", ERAtt.Unit, "N", ERAtt.Format, "0.0")]
  public REntryFloat TN = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "K_A_LC^^", ERAtt.Description, "Active earth pressure coefficient for load component normal to wall", ERAtt.Format, "0.000")]
  public REntryFloat KA_LC = null;

  public USnap_SnWall SnWall
  {
    get
    {
      // This tab sits one level below the soil nail wall, so the owner is the grandparent. The
      // result is null if either link is missing or of another type.
      return ParentTab == null ? null : ParentTab.ParentTab as USnap_SnWall;
    }
  }

  public bool IsSC
  {
    get
    {
      // Gives false when there is no owning wall. Otherwise it follows the wall's selected facing
      // type.
      return SnWall != null && SnWall.wall.IsSC;
    }
  }
}
