/*
 * Shows the third page of external stability results: KAE, the lateral earth pressure FT with its
 * horizontal and vertical parts, the soil weights V1 and V2, the surcharge load F2, and the
 * seismic pressures PAE and PAEH. KAE, PAE and PAEH appear only when seismics are on. The other
 * fields always show, all read-only in N/m.
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_ExStability_Vars3 : RTab
{
  [RAtt(ERAtt.Name, "K_AE^", ERAtt.Description, "Active earth pressure coefficient - with seismic forces", ERAtt.Unit, "", ERAtt.Format, "0.0000",
  ERAtt.ShowIf, "UseSeismic", true, ERAtt.ReadOnly)]
  public REntryFloat KAE;
  [RAtt(ERAtt.Name, "F_T^", ERAtt.Description, "Lateral earth pressure", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat FT;
  [RAtt(ERAtt.Name, "F_H^", ERAtt.Description, "Horizontal lateral earth pressure", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat FH;
  [RAtt(ERAtt.Name, "F_V^", ERAtt.Description, "Vertical lateral earth pressure", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat FV;
  [RAtt(ERAtt.Name, "V_2^", ERAtt.Description, "Weight of soil above wall", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat V2;
  [RAtt(ERAtt.Name, "V_1^", ERAtt.Description, "Weight of soil above wall", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat V1;
  [RAtt(ERAtt.Name, "F_2^", ERAtt.Description, "Surcharge load", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat F2;
  [RAtt(ERAtt.Name, "P_AE^", ERAtt.Description, "Lateral earth pressure with seismic", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ShowIf, "UseSeismic", true, ERAtt.ReadOnly)]
  public REntryFloat PAE;
  [RAtt(ERAtt.Name, "P_AE_H^^", ERAtt.Description, "Horizontal lateral earth pressure with seismic", ERAtt.Unit, "N/m", ERAtt.Format, "0.0",
  ERAtt.ShowIf, "UseSeismic", true, ERAtt.ReadOnly)]
  public REntryFloat PAEH;

  /// <summary>
  /// Goes up two parent tabs to the wall, then to its USnap. It reports false whenever a link is
  /// missing, so the seismic-only fields then stay hidden.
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
