/*
 * Shows the second page of read-only LRFD facing values: reinforcement yield strength, maximum
 * nail load, maximum nail spacing, the extra rebar and waler bar areas around nail heads, and the
 * minimum and maximum reinforcement ratios in percent. Each field starts at 0 except f_cp, which
 * has a nonzero default.
 */
using LorriMex;

[System.Serializable]
[RAtt]
public class USnap_SnWall_LRFD_Vars2 : RTab
{
  [RAtt(ERAtt.Name, "f_y-f^", ERAtt.Description, "Yield tensile nominal resistance of reinforcement in facing", ERAtt.Unit, "MPa", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat f_yf;

  [RAtt(ERAtt.Name, "T_max^", ERAtt.Description, "maximum nail load", ERAtt.Unit, "kN", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat T_max;

  [RAtt(ERAtt.Name, "S_max^", ERAtt.Description, "maximum soil nail spacing (i.e., greater of S_V^ and S_H^)", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat S_max;

  [RAtt(ERAtt.Name, "A_VH^", ERAtt.Description, "Total cross-sectional area of additional reinforcement (rebar) in wall facing, in the vertical direction and around soil nail heads", ERAtt.Unit, "mm^2", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat A_VH;

  [RAtt(ERAtt.Name, "A_HH^", ERAtt.Description, "Total cross-sectional area of additional reinforcement (i.e., waler bars) in wall facing, in the horizontal direction and around soil nail heads", ERAtt.Unit, "mm^2", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat A_HH;

  [RAtt(ERAtt.Name, "{r}_min^", ERAtt.Description, "Minimum reinforcement ratio in facing", ERAtt.Unit, "%", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat rho_min;

  [RAtt(ERAtt.Name, "{r}_max^", ERAtt.Description, "Maximum reinforcement ratio in facing", ERAtt.Unit, "%", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat rho_max;

  /// <summary>
  /// f_cp is the only field here with a nonzero starting value set through ERAtt.Val, in kPa.
  /// </summary>
  [RAtt(ERAtt.Name, "f_c'^", ERAtt.Description, "Concrete compressive nominal resistance", ERAtt.Unit, "kPa  ", ERAtt.Format, "0.0", ERAtt.Val, 27992.727f, ERAtt.ReadOnly)]
  public REntryFloat f_cp;
}
