/*
 * Holds the three LRFD facing resistance factors (flexure, puncture shear and headed-stud tension)
 * as float entries shown to two decimals, with defaults taken from their attribute Val.
 * RProject_Settings reaches an instance as the first item of its LRFD_Facing list.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
public class RProject_Settings_LRFD_Facing: RTab {
  [RAtt(ERAtt.Name, "{f}_FF^", ERAtt.Description, "Structural resistance factor for facing flexure, temporary and final facing reinforced shotcrete or concrete", ERAtt.Format, "0.00", ERAtt.Val, 0.67f)]
  public REntryFloat Phi_FF;
  [RAtt(ERAtt.Name, "{f}_FP^", ERAtt.Description, "Structural resistance factor for facing puncture shear, temporary and final facing reinforced shotcrete or concrete", ERAtt.Format, "0.00", ERAtt.Val, 0.67f)]
  public REntryFloat Phi_FP;
  [RAtt(ERAtt.Name, "{f}_FH^", ERAtt.Description, "Structural resistance factor for facing headed-stud tensile, steel bolt A307: 0.5, A325: 0.59f", ERAtt.Format, "0.00", ERAtt.Val, 0.5f)]
  public REntryFloat Phi_FH;
}
