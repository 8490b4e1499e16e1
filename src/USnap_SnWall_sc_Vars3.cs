/*
 * Groups read-only shotcrete results for earth pressure coefficients, nail tendon area and loads,
 * and the one-way service shear and moment per metre. The one-way shear strength is shown only
 * when the owning wall's facing is shotcrete. That check goes through the grandparent soil nail
 * wall.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_sc_Vars3 : RTab
{
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "K_A^", ERAtt.Description, "Coulomb active earth pressure coefficient", ERAtt.Format, "0.000")]
  public REntryFloat KA = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_N^", ERAtt.Description, "Nail tendon area", ERAtt.Unit, "mm^2", ERAtt.Format, "0", ERAtt.FormatUS, "0.00")]
  public REntryFloat AN = null;

  /// <summary>
  /// The nominal tendon load comes first, followed by the allowable load.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_NN^", ERAtt.Description, "Nominal nail tendon tensile load", ERAtt.Unit, "N", ERAtt.Format, "0.0")]
  public REntryFloat TNN = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_N^", ERAtt.Description, "Allowable nail tendon tensile load", ERAtt.Unit, "N", ERAtt.Format, "0.0")]
  public REntryFloat TN = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "K_A_LC^^", ERAtt.Description, "Active earth pressure coefficient for load component normal to wall", ERAtt.Format, "0.000")]
  public REntryFloat KA_LC = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "v", ERAtt.Description, "One-way unit service shear force", ERAtt.Unit, "N/m", ERAtt.Format, "0.0")]
  public REntryFloat v = null;

  /// <summary>
  /// Hidden through the IsSC property below, so it appears only for shotcrete facings.
  /// </summary>
  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "V_NS^", ERAtt.Description, "Nominal one-way unit shear strength", ERAtt.Unit, "N/m", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsSC", true)]
  public REntryFloat VNS = null;

  [RAtt(ERAtt.ReadOnly, ERAtt.Name, "m_S^", ERAtt.Description, "One-way unit service moment", ERAtt.Unit, "N-m/m", ERAtt.Format, "0.0")]
  public REntryFloat mS = null;

  public USnap_SnWall SnWall
  {
    get
    {
      // The owning soil nail wall is two levels up. The result is null if a link is missing or of
      // another type.
      return ParentTab == null ? null : ParentTab.ParentTab as USnap_SnWall;
    }
  }

  public bool IsSC
  {
    get
    {
      // Gives false without an owning wall. This hides VNS until the wall is known to use a
      // shotcrete facing.
      return SnWall != null && SnWall.wall.IsSC;
    }
  }
}
