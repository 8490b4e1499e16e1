/*
 * Holds four nail tension resistance factors, static and seismic for mild and for high-resistance
 * steel bars, as float entries shown to two decimals, with defaults from their attributes.
 * RProject_Settings exposes an instance as nailTension, the first item of LRFD_Nail_Tension, shown
 * only when the analysis is not ASD.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
public class RProject_Settings_LRFD_Nail_Tension: RTab {
  [RAtt(ERAtt.Name, "{f}_T static mild^", ERAtt.Description, "Nail in tension resistance factor for static loading, mild steel bars - grades 60 & 75 (ASTM A 615)", ERAtt.Format, "0.00", ERAtt.Val, 0.56f)]
  public REntryFloat Phi_T_static_mild;
  [RAtt(ERAtt.Name, "{f}_T static high^", ERAtt.Description, "Nail in tension resistance factor for static loading, high-resistance steel bars - grades 150 (ASTM A 722)", ERAtt.Format, "0.00", ERAtt.Val, 0.5f)]
  public REntryFloat Phi_T_static_high;
  [RAtt(ERAtt.Name, "{f}_T seis mild^", ERAtt.Description, "Nail in tension resistance factor for seismic loading, mild steel bars - grades 60 & 75 (ASTM A 615)", ERAtt.Format, "0.00", ERAtt.Val, 0.74f)]
  public REntryFloat Phi_T_seis_mild;
  [RAtt(ERAtt.Name, "{f}_T seis high^", ERAtt.Description, "Nail in tension resistance factor for seismic loading, high-resistance steel bars - grades 150 (ASTM A 722)", ERAtt.Format, "0.00", ERAtt.Val, 0.67f)]
  public REntryFloat Phi_T_seis_high;
}
