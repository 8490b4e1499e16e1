/*
 * Read-only result row of the design tab. SnapTest_Design.Calc writes each value, and the Val
 * defaults hold only until Calc overwrites them.
 */
using System;
using LorriMex;
using SimpleJSON;

[RAtt(ERAtt.Name, "Outputs", ERAtt.Description, "Parameters for design test load")]
[Serializable]
public class SnapTest_Design_Outputs : RTab
{
    #region Variables 

    [RAtt(ERAtt.Name, "C", ERAtt.Description, "Nail yield strength constant, 90% when F_y^ <= 517.1f, 80% otherwise", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
    public REntryFloat C;

    [RAtt(ERAtt.Name, "Q_u^", ERAtt.Description, "Ultimate pullout resistance", ERAtt.Unit, "N/m", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 43326.37f)]
    public REntryFloat Qu;

    [RAtt(ERAtt.Name, "Q_d^", ERAtt.Description, "Allowable pullout resistance", ERAtt.Unit, "N/m", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 21663.186f)]
    public REntryFloat Qd;

    [RAtt(ERAtt.Name, "L_BV calc^", ERAtt.Description, "Calculated maximum bond length", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.#", ERAtt.Val, 5.4864f)]
    public REntryFloat L_BV_calc;

    [RAtt(ERAtt.Name, "DTL", ERAtt.Description, "Design test load", ERAtt.Unit, "kN", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 65.83366f)]
    public REntryFloat DTL;

    /// <summary>
    /// Shown only while the enclosing test is a SnapTest_Verification. A SnapTest_Proof derives
    /// from SnapTest_TestBase directly, so it fails the type test and this row stays hidden.
    /// </summary>
    [RAtt(ERAtt.Name, "Load_Max^", ERAtt.Description, "Not-to-exceed load on the bar, 90%", ERAtt.Unit, "kN", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 65.83366f, ERAtt.ShowIf, "Show_Load_Max", true)]
    public REntryFloat Load_Max;

    /// <summary>
    /// Holds Load_Max divided by DTL, so a value of 2.0 or more matches a pass of the twice-DTL
    /// check.
    /// </summary>
    [RAtt(ERAtt.Name, "Load_Max^ Factor", ERAtt.Description, "Maximum factor for allowable design load before exceeding ultimate tensile strength", ERAtt.Unit, "", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 65.83366f, ERAtt.ShowIf, "Show_Load_Max_Percent", true)]
    public REntryFloat Load_Max_Percent;

    #region Properties
    public SnapTest_Design Design { get { return ParentTab as SnapTest_Design; } }
    /// <summary>
    /// Both visibility flags fall back to false when the row has no SnapTest_Design parent.
    /// </summary>
    public bool Show_Load_Max { get { return Design == null ? false : Design.isVerificationTest; } }
    public bool Show_Load_Max_Percent { get { return Design == null ? false : Design.Show_Load_Max_Percent; } }
    #endregion Properties
    #endregion Variables 
}
