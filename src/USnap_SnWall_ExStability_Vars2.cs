/*
 * Shows the second page of external stability values: effective base width and height, the bearing
 * capacity factors, H2, Ka and the angle S, all read-only. It also reaches the USnap above the
 * wall, whose seismic switch decides which fields appear.
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_ExStability_Vars2 : RTab
{
  [RAtt(ERAtt.Name, "B", ERAtt.Description, "Effective width of wall at the base", ERAtt.Unit, "m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat B;
  [RAtt(ERAtt.Name, "h", ERAtt.Description, "Effective total height of soil at back of reinforced soil mass", ERAtt.Unit, "m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat h;
  [RAtt(ERAtt.Name, "N{g}", ERAtt.Description, "See Fig 4.4.7.1.1.4B and Table 4.4.7.1A AASHTO", ERAtt.Unit, "", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat Ngamma;
  [RAtt(ERAtt.Name, "N_c^", ERAtt.Description, "Bearing capacity coefficient - weakest foundation soil", ERAtt.Unit, "", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat Nc;
  [RAtt(ERAtt.Name, "N_q^", ERAtt.Description, "Bearing capacity coefficient - weakest foundation soil", ERAtt.Unit, "", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat Nq;
  [RAtt(ERAtt.Name, "H2", ERAtt.Description, "A height near the back of wall for calculating PIR and PAE", ERAtt.Unit, "m", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat H2;
  /// <summary>
  /// Ka appears only while seismics are off, because its ShowIf expects UseSeismic to be false.
  /// </summary>
  [RAtt(ERAtt.Name, "K_a^", ERAtt.Description, "Active earth pressure coefficient - no seismic forces", ERAtt.Unit, "", ERAtt.Format, "0.000",
  ERAtt.ShowIf, "UseSeismic", false, ERAtt.ReadOnly)]
  public REntryFloat Ka;
  [RAtt(ERAtt.Name, "S", ERAtt.Description, "Angle relating the horizontal and vertical seismic coefficients", ERAtt.Unit, "^o", ERAtt.Format, "0.000",
  ERAtt.ReadOnly)]
  public REntryFloat S;

  public USnap LSnap
  {
    get
    {
      // This tab is an item of the wall's Vars tab, so USnap is above the wall.
      USnap_SnWall w = ParentTab == null ? null : ParentTab.ParentTab as USnap_SnWall;
      return w == null ? null : w.LSnap;
    }
  }

  /// <summary>
  /// Reports false when no USnap can be reached, so Ka stays visible then.
  /// </summary>
  public bool UseSeismic
  {
    get
    {
      return LSnap == null ? false : (bool)LSnap.Seismics.UseSeismics;
    }
  }
}
