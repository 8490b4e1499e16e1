/*
 * Input row of the design tab, holding the soil, drill hole, bar and bond-length values that
 * SnapTest_Design.Calc reads through its forwarding properties. A change to the bar number or area
 * is mirrored into the other field. A saved change reruns the design calculation and then the test
 * data calculation and graph.
 */
using System;
using LorriMex;
using SimpleJSON;

[RAtt(ERAtt.Name, "Inputs", ERAtt.Description, "Parameters for design test load")]
[Serializable]
public class SnapTest_Design_Inputs : RTab
{
    #region Variables 

    [RAtt(ERAtt.Name, "Nail #", ERAtt.Description, "Test nail number")]
    public REntryString TestNailNumber;

    [RAtt(ERAtt.Name, "q_u^", ERAtt.Description, "Ultimate bond strength", ERAtt.Unit, "kPa  ", ERAtt.Format, "0.0", ERAtt.Val, 103.4214f)]
    public REntryFloat qu;

    [RAtt(ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.00", ERAtt.Val, 133.35f)]
    public REntryFloat D;

    [RAtt(ERAtt.Name, "FS", ERAtt.Description, "Bond factor of safety", ERAtt.Format, "0.00", ERAtt.Val, 2)]
    public REntryFloat FS;

    [RAtt(ERAtt.Name, "L_UBV^", ERAtt.Description, "Unbonded length of nail", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, 1.524f, ERAtt.ValUS, 6)]
    public REntryFloat L;

    /// <summary>
    /// The bar number is limited to 10..57 on a slider and may be null; ValueChanged sets the area
    /// from it.
    /// </summary>
    [RAtt(ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail size 10-57", ERAtt.MinMax, 10, 57, ERAtt.Val, 25, ERAtt.Slider, ERAtt.Format, "0.0", ERAtt.CanBeNull)]
    public REntryFloat Bolt_Bar_No;

    [RAtt(ERAtt.Name, "A_S^", ERAtt.Description, "Bar area", ERAtt.Unit, "mm^2", ERAtt.Description, "Cross-sectional area of nail", ERAtt.Format, "0.000", ERAtt.ValUS, 0.79)]
    public REntryFloat A_S;

    [RAtt(ERAtt.Name, "E", ERAtt.Description, "Elastic modulus of nail steel", ERAtt.Unit, "MPa", ERAtt.Format, "0.00", ERAtt.Val, 199.94804f, ERAtt.ValUS, 29)]
    public REntryFloat E;

    [RAtt(ERAtt.Name, "F_y^", ERAtt.Description, "Steel yield strength of bar", ERAtt.Unit, "MPa", ERAtt.Format, "0.000", ERAtt.FormatUS, "0.0", ERAtt.Val, 517.107f)]
    public REntryFloat fy;

    [RAtt(ERAtt.Name, "L_BV used^", ERAtt.Description, "Actual nail bond length", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, 3.048f)]
    public REntryFloat L_BV_used;

    [RAtt(ERAtt.Name, "P_r^", ERAtt.Description, "Pullout resistance factor", ERAtt.Format, "0.0", ERAtt.Val, 2)]
    public REntryFloat Pr;

    #region Properties
    public SnapTest_Design Design { get { return ParentTab as SnapTest_Design; } }
    /// <summary>
    /// TestBase and TestData dereference without null checks. They work only when this row sits
    /// inside a SnapTest_Design that sits inside a SnapTest_TestBase.
    /// </summary>
    public SnapTest_TestBase TestBase { get { return Design.ParentTab as SnapTest_TestBase; } }
    public SnapTest_TestData TestData { get { return TestBase.TestData; } }
    #endregion Properties
    #endregion Variables 
    #region Methods
    #region ValueChanged
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Same bar number and area pairing as SnapTest_Design.ValueChanged, applied when the
        // change is raised on this row; for example, an area of 510 mm² yields bar 25.5 in SI.
        if (entry == Bolt_Bar_No)
        {
            U.RoundBarNumber(Bolt_Bar_No);
            A_S.w = U.BarNo2Area(Bolt_Bar_No.v.Round());
        }
        else
        if (entry == A_S) // area
        {
            float a = (4 * (float)A_S / RMath.PI).Sqrt();
            if (U.IsUS)
            {
                Bolt_Bar_No.v = a / 25.4f * 8f;
            }
            else
            {
                Bolt_Bar_No.w = a;
            }
        }

        if (save && Design != null)
            Design.Calc();
        // The design outputs are refreshed before the test data is recalculated and graphed. The
        // TestData null test itself goes through TestBase, which has no guard.
        if (save && TestData != null)
        {
            TestData.Calc();
            TestData.CalcGraph();
        }
        base.ValueChanged(entry, prevVal, save);
    }
    #endregion ValueChanged
    #endregion Methods
}
