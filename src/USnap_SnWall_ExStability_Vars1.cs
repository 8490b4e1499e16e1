/*
 * Shows the input values for the wall's external stability check: back-wall inclination, ground
 * slope, surcharge, the friction angles, the soil unit weights, cohesion and interface friction.
 * Every field is read-only, so other code fills the values and this tab only displays them. The
 * attributes set each field's symbol, unit and number format: degrees, kPa and kN/m^3.
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_ExStability_Vars1 : RTab
{
  /// <summary>
  /// theta carries an explicit starting value of 0 through ERAtt.Val.
  /// </summary>
  [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Inclination of back wall measured CCW from vertical plane", ERAtt.Unit, "^o", ERAtt.Format, "0.0",
  ERAtt.ReadOnly, ERAtt.Val, 0)]
  public REntryFloat theta;
  [RAtt(ERAtt.Name, "{b}", ERAtt.Description, "Inclination of ground slope behind wall measured CCW from horiz. plane", ERAtt.Unit, "^o", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat beta;
  [RAtt(ERAtt.Name, "q_s^", ERAtt.Description, "Surcharge load behind wall", ERAtt.Unit, "kPa", ERAtt.Format, "0",
  ERAtt.ReadOnly)]
  public REntryFloat qs;
  [RAtt(ERAtt.Name, "{f}", ERAtt.Description, "Internal friction angle of weakest retained soil", ERAtt.Unit, "^o", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat phi;
  [RAtt(ERAtt.Name, "{f}_f^", ERAtt.Description, "Internal friction angle of weakest foundation soil", ERAtt.Unit, "^o", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat phi_f;
  [RAtt(ERAtt.Name, "{g}_1^", ERAtt.Description, "Unit weight of weakest retained soil", ERAtt.Unit, "kN/m^3", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat gamma1;
  [RAtt(ERAtt.Name, "{g}_2^", ERAtt.Description, "Unit weight of weakest foundation soil", ERAtt.Unit, "kN/m^3", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat gamma2;
  [RAtt(ERAtt.Name, "c", ERAtt.Description, "Cohesion - weakest foundation soil", ERAtt.Unit, "kPa", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat c;
  [RAtt(ERAtt.Name, "{d}", ERAtt.Description, "Wall/soil interface friction angle", ERAtt.Unit, "^o", ERAtt.Format, "0.0",
  ERAtt.ReadOnly)]
  public REntryFloat delta;
}
