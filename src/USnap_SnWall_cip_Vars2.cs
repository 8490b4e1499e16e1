/*
 * Groups further read-only cast-in-place facing results in one tab: steel areas at the nail head
 * and at mid-span, and the matching unit moment resistances. It also holds the punching cone depth
 * and diameters. No values are computed here.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_cip_Vars2 : RTab
{
  /// <summary>
  /// NEG entries describe the steel near the nail head, and POS entries describe the steel near the
  /// mid-point between nails.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_S_NEG^^", ERAtt.Description, "Cross sectional area of steel near the nail head", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000")]
  public REntryFloat AS_NEG = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_S_POS^^", ERAtt.Description, "Cross sectional area of steel near the nail mid-point", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000")]
  public REntryFloat AS_POS = null;

  /// <summary>
  /// These are moments per metre of wall length, hence the N-m/m unit.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "m_V_NEG^^", ERAtt.Description, "NEG average nominal unit moment resistance", ERAtt.Unit, "N-m/m", ERAtt.Format, "0.0")]
  public REntryFloat mV_NEG = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "m_V_POS^^", ERAtt.Description, "POS average nominal unit moment resistance", ERAtt.Unit, "N-m/m", ERAtt.Format, "0.0")]
  public REntryFloat mV_POS = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "h_c_pl^", ERAtt.Description, "Effective punching cone depth", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat hc_pl = null;

  /// <summary>
  /// D'_C is the effective diameter and D_C is the base diameter. The two are separate results
  /// shown side by side.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "D'_C^", ERAtt.Description, "Effective diameter of punching cone", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat DCp = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "D_C^", ERAtt.Description, "Base diameter of punching cone", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat DC = null;
}
