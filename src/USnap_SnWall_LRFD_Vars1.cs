/*
 * Shows read-only facing flexure values for LRFD design: the resistance factor and nominal
 * resistance, the nail head load T_o, the pressure factor C_F, the facing thickness h, and the
 * mesh reinforcement areas per unit width in the vertical and horizontal directions, at nail heads
 * and at midspan. Each field starts at 0 through ERAtt.Val until other code writes a value. The
 * class attribute takes no arguments, unlike the stability pages, which set a name and
 * description.
 */
using LorriMex;

[System.Serializable]
[RAtt]
public class USnap_SnWall_LRFD_Vars1 : RTab
{
  [RAtt(ERAtt.Name, "{f}_FF^", ERAtt.Description, "Resistance factor for flexure in facing", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat phi_FF;

  [RAtt(ERAtt.Name, "R_FF^", ERAtt.Description, "Nominal resistance for flexure in facing", ERAtt.Unit, "kN", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat R_FF;

  [RAtt(ERAtt.Name, "T_o^", ERAtt.Description, "Maximum load in the head of a soil nail", ERAtt.Unit, "kN", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat T_o;

  [RAtt(ERAtt.Name, "C_F^", ERAtt.Description, "Factor that considers non-uniform soil pressures behind facing. Used in estimation of nominal resistances at the soil nail head.", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat C_F;

  /// <summary>
  /// The description says h is either of two facing thicknesses; this field holds only whichever
  /// value is written to it, in millimetres.
  /// </summary>
  [RAtt(ERAtt.Name, "h", ERAtt.Description, "Thickness of facing that can take the values h_t^ or h_f^", ERAtt.Unit, "mm", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat h;

  [RAtt(ERAtt.Name, "a_vn^", ERAtt.Description, "Cross-sectional area (per unit width) of mesh reinforcement in the wall facing, in the vertical direction, at soil nail heads", ERAtt.Unit, "mm^2_/m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat a_vn;

  [RAtt(ERAtt.Name, "a_vm^", ERAtt.Description, "Cross-sectional area (per unit width) of mesh reinforcement in the wall facing, in the vertical direction, at midspan between soil nails", ERAtt.Unit, "mm^2_/m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat a_vm;

  [RAtt(ERAtt.Name, "a_hn^", ERAtt.Description, "Cross-sectional area (per unit width) of mesh reinforcement in the wall facing, in the horizontal direction, at soil nail heads", ERAtt.Unit, "mm^2_/m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat a_hn;

  [RAtt(ERAtt.Name, "a_hm^", ERAtt.Description, "Cross-sectional area (per unit width) of mesh reinforcement in the wall facing, in the horizontal direction, at midspan between soil nails", ERAtt.Unit, "mm^2_/m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat a_hm;
}
