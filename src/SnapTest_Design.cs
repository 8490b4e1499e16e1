/*
 * Design tab of a proof or verification test. It keeps one inputs row and one outputs row, and it
 * computes the design test load from the inputs. Edits arrive through ValueChanged, which keeps
 * bar number and bar area in step and, on save, reruns Calc, then the test data calculation and
 * graph. Calc also runs on draw, so the outputs follow the inputs while the tab is shown.
 */
using System;
using LorriMex;
using SimpleJSON;

[RAtt(ERAtt.Name, "Design", ERAtt.Description, "Parameters for design test load")]
[Serializable]
public class SnapTest_Design : RTab
{
    #region Variables 

    [RAtt(ERAtt.Name, "Inputs", ERAtt.Description, "Inputs", ERAtt.CanAddItems, false)] 
    public REntryList Inputs;

    [RAtt(ERAtt.Name, "Outputs", ERAtt.Description, "Outputs", ERAtt.CanAddItems, false)] 
    public REntryList Outputs;

    public bool Show_Load_Max_Percent;

    #region Properties
    #region Classes
    /// <summary>
    /// Rows cannot be added, and only the first item of each list is read; null is returned when
    /// the list is missing or empty.
    /// </summary>
    public SnapTest_Design_Inputs inputs { get { return Inputs == null || Inputs.Length == 0 ? null : Inputs.Items[0] as SnapTest_Design_Inputs; } }
    public SnapTest_Design_Outputs outputs { get { return Outputs == null || Outputs.Length == 0 ? null : Outputs.Items[0] as SnapTest_Design_Outputs; } }
    public SnapTest_TestBase TestBase { get { return ParentTab as SnapTest_TestBase; } }
    public SnapTest_TestData TestData { get { return TestBase == null ? null : TestBase.TestData; } }
    public bool isVerificationTest { get { return TestBase is SnapTest_Verification; } }
    public bool isProofTest { get { return TestBase is SnapTest_Proof; } }
    #endregion Classes
    #region REntry(s)
    #region Inputs
    public REntryString TestNailNumber { get { return inputs == null ? null : inputs.TestNailNumber; } }
    public REntryFloat qu { get { return inputs == null ? null : inputs.qu; } }
    public REntryFloat D { get { return inputs == null ? null : inputs.D; } }
    public REntryFloat FS { get { return inputs == null ? null : inputs.FS; } }
    public REntryFloat L { get { return inputs == null ? null : inputs.L; } }
    public REntryFloat Bolt_Bar_No { get { return inputs == null ? null : inputs.Bolt_Bar_No; } }
    public REntryFloat A_S { get { return inputs == null ? null : inputs.A_S; } }
    public REntryFloat E { get { return inputs == null ? null : inputs.E; } }
    public REntryFloat fy { get { return inputs == null ? null : inputs.fy; } }
    public REntryFloat C { get { return outputs == null ? null : outputs.C; } }
    public REntryFloat Pr { get { return inputs == null ? null : inputs.Pr; } }
    public REntryFloat L_BV_used { get { return inputs == null ? null : inputs.L_BV_used; } }
    #endregion Inputs
    #region Outputs
    public REntryFloat Qu { get { return outputs == null ? null : outputs.Qu; } }
    public REntryFloat Qd { get { return outputs == null ? null : outputs.Qd; } }
    public REntryFloat L_BV_calc { get { return outputs == null ? null : outputs.L_BV_calc; } }
    public REntryFloat DTL { get { return outputs == null ? null : outputs.DTL; } }
    public REntryFloat Load_Max { get { return outputs == null ? null : outputs.Load_Max; } }
    public REntryFloat Load_Max_Percent { get { return outputs == null ? null : outputs.Load_Max_Percent; } }
    #endregion Outputs
    #endregion REntry(s)
    #endregion Properties
    #endregion Variables 
    #region Methods
    #region Load
    public override void Load(RLoadStream b)
    {
        base.Load(b);
        // L_BV_used matches neither bar branch, and save is false, so no recalculation happens
        // here; only the base handler sees the call.
        ValueChanged(L_BV_used);
    }
    #endregion Load
    #region DrawGui
    public override bool DrawGui()
    {
        bool tb = base.DrawGui();
        // Calc runs on every draw unless the L_BV_used description contains "[", in which case the
        // outputs keep their stored values.
        if (!L_BV_used.Description.Contains("["))
            Calc();
        return tb;
    }
    #endregion DrawGui
    #region Calc
    /// <summary>
    /// Needs both inputs and outputs rows, since the forwarding properties are null otherwise. With
    /// the inputs' Val values (q_u 103.4214, D 133.35, FS 2, L_BV used 3.048) this gives Qu ≈ 43326
    /// N/m, Qd ≈ 21663 N/m and DTL ≈ 66.0 kN.
    /// </summary>
    public override void Calc()
    {
        C.w = ((float)fy <= 517.1075f ? 0.9f : 0.8f);  // US: 75 ksi
        C.Description = U.IsUS ? "Nail yield strength constant, 90% when F_y^ <= 75, 80% otherwise" : "Nail yield strength constant, 90% when F_y^ <= 517.107, 80% otherwise";
        Qu.w = (float)qu * (float)D * RMath.PI;
        Qd.w = (float)Qu / (float)FS;
        // C × F_y^ × A_S^ is a force and Pr × Qd a force per metre, so the quotient is a length,
        // floored at 3 whatever unit system is active.
        L_BV_calc.w = RMath.Max(3, (float)C * (float)fy * (float)A_S / ((float)Pr * (float)Qd));  // minimum 3 m
        DTL.w = (float)L_BV_used * (float)Qd / 1000;
        L_BV_used.Warning(L_BV_used.v >= (U.IsSI ? 3 : 10), "L_BV used^ must be a minimum of " + (U.IsSI ? "3 m" : "10 ft") + " - OK", "L_BV used^ must be a minimum of " + (U.IsSI ? "3 m" : "10 ft") + " - Not OK");
        if (isVerificationTest)
        {
            // F_y^ × A_S^ gives N, so dividing by 1000 gives kN. For example, 517.107 MPa on 300
            // mm² gives 0.9 × 155132 / 1000 ≈ 139.6 kN.
            Load_Max.w = 0.9f * (float)fy * (float)A_S / 1000; // = 90% to comply with target: "not exceed 90% of the nail's ultimate tensile strength"
            // The bar passes when Load_Max covers twice the DTL; with a DTL of 66.0 kN it needs at
            // least 132.0 kN.
            Load_Max.Warning(2 * (float)DTL <= (float)Load_Max, "ok", "not ok, increase cross sectional area of bar, or increase bar yield strength");
            if (2 * (float)DTL <= (float)Load_Max)
            {
                Show_Load_Max_Percent = true;
                // This is a ratio, for example 139.6 / 66.0 ≈ 2.1. It is recomputed only when the
                // check passes and otherwise keeps its last value.
                Load_Max_Percent.w = (float)Load_Max / (float)DTL;
            }
            else
            {
                Show_Load_Max_Percent = true;
            }
        }
    }
    #endregion Calc
    #region ValueChanged
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (entry == Bolt_Bar_No)
        {
            U.RoundBarNumber(Bolt_Bar_No);
            A_S.w = U.BarNo2Area(Bolt_Bar_No.v.Round());
        }
        else
        if (entry == A_S)
        {
            // The equivalent diameter is d = √(4A/π), so 510 mm² gives about 25.5 mm. That becomes
            // bar 25.5 in SI and 25.5 / 25.4 × 8 ≈ 8.0 in US mode, a count of eighths of an inch.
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

        // Recalculation happens only on save. The design outputs are refreshed before the test
        // data and its graph, and the base handler runs last.
        if (save)
        {
            Calc();
            if (TestData != null)
            {
                TestData.Calc();
                TestData.CalcGraph();
            }
        }
        base.ValueChanged(entry, prevVal, save);
    }
    #endregion ValueChanged
    #region SelectionChanged
    public override void SelectionChanged(bool selected)
    {
        if (selected && TestData != null)
            TestData.CalcGraph();
        base.SelectionChanged(selected);
    }
    #endregion SelectionChanged
    public USnap LSnap { get { return RPackage.LSnap; } }
    #endregion Methods
}
