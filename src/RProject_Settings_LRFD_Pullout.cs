/*
 * Holds pullout resistance factors for sand, clay, weathered rock and a combined case as
 * two-decimal float entries with defaults from their attributes. RProject_Settings returns the
 * first item of its LRFD_Pullout list as pullout, or null when that list is missing or empty.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
public class RProject_Settings_LRFD_Pullout: RTab {
  [RAtt(ERAtt.Name, "{f}_PO sand^", ERAtt.Description, "Structural resistance factor for pullout from sand", ERAtt.Format, "0.00", ERAtt.Val, 0.47f)]
  public REntryFloat Phi_PO_sand;
  [RAtt(ERAtt.Name, "{f}_PO clay^", ERAtt.Description, "Structural resistance factor for pullout from clay", ERAtt.Format, "0.00", ERAtt.Val, 0.51f)]
  public REntryFloat Phi_PO_clay;
  [RAtt(ERAtt.Name, "{f}_PO rock^", ERAtt.Description, "Structural resistance factor for pullout from weathered rock", ERAtt.Format, "0.00", ERAtt.Val, 0.45f)]
  public REntryFloat Phi_PO_rock;
  [RAtt(ERAtt.Name, "{f}_PO all^", ERAtt.Description, "Structural resistance factor for pullout from all", ERAtt.Format, "0.00", ERAtt.Val, 0.49f)]
  public REntryFloat Phi_PO_all;
}
