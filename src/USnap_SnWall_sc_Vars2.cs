/*
 * Groups read-only shotcrete facing results for nail head strengths and reinforcement detailing:
 * flexure and punching strengths, development lengths of waler bars and wire mesh, bar coverage,
 * and the governing lengths. Only display names, units and formats are defined, and nothing is
 * computed here.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_sc_Vars2 : RTab
{
  /// <summary>
  /// Nominal and allowable values come in pairs. They use three decimals in metric and whole
  /// numbers in the US format.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_FN_F^^", ERAtt.Description, "Nominal nail head strength - flexure", ERAtt.Unit, "N", ERAtt.Format, "0.000", ERAtt.FormatUS, "0")]
  public REntryFloat TFN_F = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_F_F^^", ERAtt.Description, "Allowable nail head strength - flexure", ERAtt.Unit, "N", ERAtt.Format, "0.000", ERAtt.FormatUS, "0")]
  public REntryFloat TF_F = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_FN_P^^", ERAtt.Description, "Nominal nail head strength - punching", ERAtt.Unit, "N", ERAtt.Format, "0.000", ERAtt.FormatUS,  "0")]
  public REntryFloat TFN_P = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_F_P^^", ERAtt.Description, "Allowable nail head strength - punching", ERAtt.Unit, "N", ERAtt.Format, "0.000", ERAtt.FormatUS, "0")]
  public REntryFloat TF_P = null;

  /// <summary>
  /// Per its description, this holds the largest of three candidate lengths rather than a value of
  /// its own.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "MaxDevLen", ERAtt.Description, "Maximum of (L_c_vb^^/20), (15*d_B^), and (h_c^/2)", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat Max_Dev_Len = null;

  /// <summary>
  /// This is a percentage value, shown with one decimal.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "%CVB", ERAtt.Description, "Percent coverage from vertical bars", ERAtt.Unit, "%", ERAtt.Format, "0.0")]
  public REntryFloat CVB = null;

  /// <summary>
  /// The basic waler bar development length comes first, followed by the development length itself.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "L_DBwb^", ERAtt.Description, "Basic development length of waler bars, AASHTO 8.25.1", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat LDBwb = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "L_Dwb^", ERAtt.Description, "Development length of waler bars, AASHTO 8.25", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat LDwb = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "L_D^", ERAtt.Description, "Basic development length of wire mesh, AASHTO 8.30", ERAtt.Unit, "mm", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000")]
  public REntryFloat LD = null;

  /// <summary>
  /// This is the governing splice length for the wire mesh, kept apart from LD.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "MaxDevLenMesh", ERAtt.Description, "Minimum wire mesh splice length", ERAtt.Unit, "mm", ERAtt.Format, "0.0")]
  public REntryFloat Max_Dev_Len_Mesh = null;
}
