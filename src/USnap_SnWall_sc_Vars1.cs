/*
 * Groups read-only shotcrete facing results in one tab: steel areas near the nail head and at the
 * mid-point, unit moment resistances, punching cone diameters, punching shear strength, and the
 * cone and grout column areas. The fields carry only names, units and display formats, and the
 * class has no logic.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_sc_Vars1 : RTab
{
  /// <summary>
  /// The US format shows three decimals, so small converted areas stay visible.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_S_NEG^^", ERAtt.Description, "Cross sectional area of steel near the nail head", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000")]
  public REntryFloat AS_NEG = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_S_POS^^", ERAtt.Description, "Cross sectional area of steel near the nail mid-point", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000")]
  public REntryFloat AS_POS = null;

  /// <summary>
  /// Moments here are shown as whole numbers, unlike the one-decimal format of the cast-in-place
  /// tab.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "m_V_NEG^^", ERAtt.Description, "NEG average nominal unit moment resistance", ERAtt.Unit, "N-m/m", ERAtt.Format, "0")]
  public REntryFloat mV_NEG = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "m_V_POS^^", ERAtt.Description, "POS average nominal unit moment resistance", ERAtt.Unit, "N-m/m", ERAtt.Format, "0")]
  public REntryFloat mV_POS = null;

  /// <summary>
  /// D'_C is the effective punching cone diameter and D_C is its base diameter.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "D'_C^", ERAtt.Description, "Effective diameter of punching cone", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat DCp = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "D_C^", ERAtt.Description, "Base diameter of punching cone", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat DC = null;

  /// <summary>
  /// The strength and the two areas below are shown as whole numbers in both unit systems.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "V_N^", ERAtt.Description, "Nominal internal punching shear strength of the shotcrete facing", ERAtt.Unit, "N", ERAtt.Format, "0")]
  public REntryFloat VN = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_C^", ERAtt.Description, "Cross-sectional area at base of punching cone", ERAtt.Unit, "mm^2", ERAtt.Format, "0")]
  public REntryFloat AC = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_GC^", ERAtt.Description, "Cross-sectional area of grout column", ERAtt.Unit, "mm^2", ERAtt.Format, "0")]
  public REntryFloat AGC = null;

}
