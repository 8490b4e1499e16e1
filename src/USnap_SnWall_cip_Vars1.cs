/*
 * Groups read-only results for a cast-in-place facing: vertical reinforcement area, the concrete
 * area around each bar, the steel ratio, the modular ratio n, and the factors k and j. The entries
 * are display fields only. ReadOnly stops users from editing them, and the class computes nothing
 * itself.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_cip_Vars1 : RTab
{
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_LB^", ERAtt.Description, "Cross-sectional area of vertical reinforcement", ERAtt.Unit, "mm^2", ERAtt.Format, "0.000")]
  public REntryFloat ALB_cip = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_E^", ERAtt.Description, "Area of concrete in flexural tension which surrounds each vertical reinforcement bar.", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0")]
  public REntryFloat AE_cip = null;

  /// <summary>
  /// This is a dimensionless ratio, so it has no unit and is shown with five decimals.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "{r}", ERAtt.Description, "Ratio of steel reinforcement area to total panel area", ERAtt.Format, "0.00000")]
  public REntryFloat rho_cip = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "n", ERAtt.Description, "Ratio of steel elastic modulus to concrete elastic modulus", ERAtt.Format, "0.0")]
  public REntryFloat ncip = null;

  /// <summary>
  /// k and j are unitless, like n, and are shown at different precisions.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "k", ERAtt.Description, "Variable used to calculate f_s", ERAtt.Format, "0.00")]
  public REntryFloat kcip = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "j", ERAtt.Description, "Variable used to calculate f_s", ERAtt.Format, "0.000")]
  public REntryFloat jcip = null;
}
