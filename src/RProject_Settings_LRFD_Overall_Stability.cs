/*
 * Holds three overall stability resistance factors (temporary or unsupported slope, slope carrying
 * a structure, and seismic) as two-decimal float entries. RProject_Settings reaches an instance as
 * overallStability through its LRFD_Overall_Stability list.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
public class RProject_Settings_LRFD_Overall_Stability: RTab {
  [RAtt(ERAtt.Name, "{f}_s temp^", ERAtt.Description, "Overall stability resistance factor when slope does not support a structure or for temp SNW", ERAtt.Format, "0.00", ERAtt.Val, 0.75f)]
  public REntryFloat Phi_s_temp;
  [RAtt(ERAtt.Name, "{f}_s struct^", ERAtt.Description, "Overall stability resistance factor when slope supports a structure", ERAtt.Format, "0.00", ERAtt.Val, 0.65f)]
  public REntryFloat Phi_s_struct;
  [RAtt(ERAtt.Name, "{f}_s seis^", ERAtt.Description, "Overall stability resistance factor for seismic loading", ERAtt.Format, "0.00", ERAtt.Val, 0.9f)]
  public REntryFloat Phi_s_seis;
}
