/*
 * Shows the fourth page of external stability results: the seismic vertical pressure PAEV, the
 * acceleration coefficients A and Am, the inertial force PIR and its centroid YIR, the vertical
 * stress at the footing base, and the bearing capacities q_ult and q_allow. PAEV, A and Am appear
 * only when seismics are on; every field is read-only.
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_ExStability_Vars4 : RTab
{
  [RAtt(ERAtt.Name, "P_AE_V^^", ERAtt.Description, "Vertical lateral earth pressure with seismic", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ShowIf, "UseSeismic", true, ERAtt.ReadOnly)]
  public REntryFloat PAEV;
  [RAtt(ERAtt.Name, "A", ERAtt.Description, "Peak ground acceleration coefficient, as a fraction of gravity", ERAtt.Unit, "", ERAtt.Format, "0.0",
  ERAtt.ShowIf, "UseSeismic", true, ERAtt.ReadOnly)]
  public REntryFloat A;
  [RAtt(ERAtt.Name, "A_m^", ERAtt.Description, "Maximum wall acceleration coefficient, as a fraction of gravity", ERAtt.Unit, "", ERAtt.Format, "0.000",
  ERAtt.ShowIf, "UseSeismic", true, ERAtt.ReadOnly)]
  public REntryFloat Am;
  [RAtt(ERAtt.Name, "P_IR^", ERAtt.Description, "Horizontal inertial force", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat PIR;
  [RAtt(ERAtt.Name, "Y_IR^", ERAtt.Description, "Y-coordinate of centroid of mass for inertial force", ERAtt.Unit, "m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat YIR;
  [RAtt(ERAtt.Name, "{s}_v^", ERAtt.Description, "Vertical effective stress at base of footing", ERAtt.Unit, "kPa", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat sigmaV;
  [RAtt(ERAtt.Name, "q_ult^", ERAtt.ReadOnly, ERAtt.Description, "Terzaghi bearing capacity", ERAtt.Unit, "kPa", ERAtt.Format, "0")]
  public REntryFloat q_ult;
  /// <summary>
  /// q_allow is shown as q_ult divided by the factor of safety, as its description states.
  /// </summary>
  [RAtt(ERAtt.Name, "q_allow^", ERAtt.ReadOnly, ERAtt.Description, "Terzaghi bearing capacity q_allow^ = q_ult^/FOS", ERAtt.Unit, "kPa", ERAtt.Format, "0")]
  public REntryFloat q_allow;

  /// <summary>
  /// Walks to the wall and its USnap the same way as the other pages, reporting false whenever a
  /// link is missing.
  /// </summary>
  public bool UseSeismic
  {
    get
    {
      USnap_SnWall w = ParentTab == null ? null : ParentTab.ParentTab as USnap_SnWall;
      return w != null && w.LSnap != null && (bool)w.LSnap.Seismics.UseSeismics;
    }
  }
}
