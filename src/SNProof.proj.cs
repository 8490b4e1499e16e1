/*
 * Defines the soil-nail proof tabs: creep-rate rows, the design-load calculator with its inputs,
 * outputs and test-type subtabs, and the HTML report builder. Each subtab finds its owner through
 * ParentTab, and SNProof_Design reaches its child tabs as the first item of each REntryList.
 * Editing an input with save set runs SNProof_Design.Calc to refresh the outputs, then the sibling
 * Test tab's Calc and CalcGraph. The report coroutine walks the Design, Test, CreepMovement and
 * CreepRate tabs in a fixed order and appends HTML tables and screenshots to one shared string
 * buffer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriMex;
using System;
using System.Linq;

/// <summary>
/// One row of the creep-rate table, showing per-gauge movement rates that are shown only when the
/// matching creep-movement column has data.
/// </summary>
[System.Serializable][RAtt(new object[] { ERAtt.Name, "Data", ERAtt.Description, "Existing design" })] 
public class SNProof_CreepRate_Data:RTab
{ 
    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "LI", ERAtt.Description, "Load increment (%DTL)")] 
    public REntryString LI; 

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Time", ERAtt.Description, "Time from load increment", ERAtt.Format, "0", ERAtt.Unit, "min", ERAtt.ReadOnly)] 
    public REntryFloat Time;

    // Visibility is bound by name to Show_Creep1, so renaming that property hides this column.
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "D1", ERAtt.Description, "Creep movement rate using dial gauge 1", ERAtt.Format, "0.000000", ERAtt.Unit, "mm/min", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep1", true)] 
    public REntryFloat Creep1;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "D2", ERAtt.Description, "Creep movement rate using dial gauge 2", ERAtt.Format, "0.000000", ERAtt.Unit, "mm/min", ERAtt.ReadOnly, ERAtt.ShowIf, "Show_Creep2", true)] 
    public REntryFloat Creep2;  
     
    //--------------------------------------------------------------------------

    public SNProof SNProof => ParentTab as SNProof;
    // Both lookups return null when this row has no SNProof parent, so the Show_ properties can
    // bail out early.
    public SNProof_CreepMovement CreepMovement => SNProof == null?null:SNProof.CreepMovement;
    public SNProof_CreepRate CreepRate => SNProof == null?null:SNProof.CreepRate;

    //--------------------------------------------------------------------------

    public bool Show_Creep1
    {
        get
        {
            // A missing movement tab, list or item array means there is nothing to plot, so the
            // column stays hidden.
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null) return false;
            // Keeps movement rows that are visible, have a non-empty gauge 1 reading and a
            // positive time; a row at time 0 alone does not count.
            var plot = from a in CreepMovement.DataList.Items where a.CanShow && ((SNProof_CreepMovement_Data)a).Creep1.vStr.IsNotEmpty() && ((SNProof_CreepMovement_Data)a).Time.v > 0 select new V2(((SNProof_CreepMovement_Data)a).Time.v, ((SNProof_CreepMovement_Data)a).Creep1.w);
            // The V2 points are built only to be counted: one qualifying row is enough to show the
            // column.
            return plot.Count() > 0;
        }
    }

    public bool Show_Creep2
    {
        get
        {
            // Same test as Show_Creep1, but against the gauge 2 readings.
            if (CreepMovement == null || CreepMovement.DataList == null || CreepMovement.DataList.Items == null) return false;
            var plot = from a in CreepMovement.DataList.Items where a.CanShow && ((SNProof_CreepMovement_Data)a).Creep2.vStr.IsNotEmpty() && ((SNProof_CreepMovement_Data)a).Time.v > 0 select new V2(((SNProof_CreepMovement_Data)a).Time.v, ((SNProof_CreepMovement_Data)a).Creep2.w);
            return plot.Count() > 0;
        }
    }
}

/// <summary>
/// Design tab that derives the design test load and bar load limit from the Inputs subtab and
/// writes them into the Outputs subtab.
/// </summary>
[System.Serializable][RAtt(new object[] { ERAtt.Name, "Design", ERAtt.Description, "Parameters for design test load" })] 
public class SNProof_Design:RTab
{ 
    [RAtt(ERAtt.Name, "Test Type", ERAtt.Description, "Type of test", ERAtt.CanAddItems, false, ERAtt.HideHeaders)] 
    public REntryList TestType; 

    [RAtt(ERAtt.Name, "Inputs", ERAtt.Description, "Inputs", ERAtt.CanAddItems, false)] 
    public REntryList Inputs;  

    [RAtt(ERAtt.Name, "Outputs", ERAtt.Description, "Outputs", ERAtt.CanAddItems, false)] 
    public REntryList Outputs;  

    //--------------------------------------------------------------------------
    public bool Show_Load_Max_Percent;

    //--------------------------------------------------------------------------

    public SNProof_Design_TestType testType => TestType == null || TestType.Length==0 ? null : TestType.Items[0] as SNProof_Design_TestType;
    // Each child accessor takes item 0 of its list and yields null when the list is missing, empty
    // or holds another type.
    public SNProof_Design_Inputs inputs => Inputs == null || Inputs.Length==0? null:Inputs.Items[0] as SNProof_Design_Inputs;
    public SNProof_Design_Outputs outputs => Outputs == null || Outputs.Length == 0 ? null : Outputs.Items[0] as SNProof_Design_Outputs;

    //--------------------------------------------------------------------------

    public SNProof SNProof => ParentTab as SNProof;
    public SNProof_Test Test => SNProof == null?null:SNProof.Test;

    //--------------------------------------------------------------------------

    public bool VerificationTest => testType == null ? true : testType.TestType.Is("Verification");
    public bool ProofTest => testType == null ? false : testType.TestType.Is("Proof");

    //--------------------------------------------------------------------------

    public REntryString TestNailNumber => inputs == null ? null : inputs.TestNailNumber;
    // These pass-throughs return null when the owning subtab is absent, so callers that use them
    // in arithmetic need both subtabs present.
    public REntryFloat qu => inputs == null ? null : inputs.qu; 
    public REntryFloat D => inputs == null ? null : inputs.D; 
    public REntryFloat FS => inputs == null ? null : inputs.FS; 
    public REntryFloat L => inputs == null ? null : inputs.L; 
    public REntryFloat Bolt_Bar_No => inputs == null ? null : inputs.Bolt_Bar_No; 
    public REntryFloat A_S => inputs == null ? null : inputs.A_S; 
    public REntryFloat E => inputs == null ? null : inputs.E; 
    public REntryFloat fy => inputs == null ? null : inputs.fy; 
    public REntryFloat C => outputs == null ? null : outputs.C; 
    public REntryFloat Pr => outputs == null ? null : inputs.Pr; 
    public REntryFloat L_BV_used => inputs == null ? null : inputs.L_BV_used; 
    public REntryFloat Qu => outputs == null ? null : outputs.Qu; 
    public REntryFloat Qd => outputs == null ? null : outputs.Qd; 
    public REntryFloat L_BV_calc => outputs == null ? null : outputs.L_BV_calc; 
    public REntryFloat DTL => outputs == null ? null : outputs.DTL; 
    public REntryFloat Load_Max => outputs == null ? null : outputs.Load_Max; 
    public REntryFloat Load_Max_Percent => outputs == null ? null : outputs.Load_Max_Percent; 

    //--------------------------------------------------------------------------

    public override void Load(RLoadStream b)
    {
        base.Load(b);
        // With save left false this skips the bar/area conversion and Calc, and only forwards the
        // entry to the base handler after loading.
        ValueChanged(L_BV_used);
    }

    public override void UpdateGui()
    {
        base.UpdateGui();

        // Re-points the three subtabs at this tab after each GUI update, so their Design
        // properties resolve to it.
        if (inputs != null) inputs.ParentTab=outputs.ParentTab=testType.ParentTab = this;
    }

    public override bool DrawGui()
    {
        var c = base.DrawGui();
        // Outputs are recomputed on every draw unless the L_BV_used description contains a
        // bracket.
        if (!L_BV_used.Description.Contains("[")) Calc();
        return c;
    }

    // Chains the outputs in order: C from fy, Qu = qu·D·π, Qd = Qu/FS, then L_BV_calc and DTL from
    // Qd. With qu 103.4214 kPa, D 133.35 mm and FS 2, Qu ≈ 43326 N/m and Qd ≈ 21663 N/m. L_BV_calc
    // is at least 3, and DTL with L_BV_used 3.048 m gives 3.048·21663/1000 ≈ 66.0 kN.
    public override void Calc()
    {
        // eqn 4.3.2.4 (iv-a)
        C.w = (float)fy <= 517.1075f ? 0.9f : 0.8f;   // 75 ksi
        // Only the description text changes with units; the 517.1075 threshold itself is used in
        // both.
        if (U.IsUS) C.Description = "Nail yield strength constant, 90% when F_y^ <= 75, 80% otherwise";
        else C.Description = "Nail yield strength constant, 90% when F_y^ <= 517.1, 80% otherwise";

        // pdf report eqn 16
        Qu.w = qu*D * Mathf.PI;

        // pdf report eqn 18
        Qd.w = Qu / FS;

        // eqn 4.3.2.4 (iii)
        L_BV_calc.w = (new float[] { 3f, C * fy * A_S / (Pr * Qd) }).Max();

        // pdf report eqn 17
        DTL.w = (L_BV_used * Qd) / 1000f;

        // Minimum bond length is 3 in SI and 10 in US units, so the same check reads the value in
        // whichever unit is active.
        L_BV_used.Warning(L_BV_used.v >= (U.IsSI ? 3 : 10), "L_BV used^ must be a minimum of " + (U.IsSI ? "3 m" : "10 ft") + " - OK", "L_BV used^ must be a minimum of " + (U.IsSI ? "3 m" : "10 ft") + " - Not OK");

        // Load_Max and its factor are only recalculated for verification tests; for proof tests
        // they and Show_Load_Max_Percent keep their last values.
        if (VerificationTest)
        {
            // eqn 4.3.2.4 (iv-a)
            Load_Max.w = 0.9f * fy * A_S / 1000f;
            // Load_Max is 0.9·fy·A_S/1000, which turns MPa·mm² (N) into kN; the check requires
            // twice the DTL to fit under it.
            Load_Max.Warning(2f * DTL <= Load_Max, "ok", "not ok, increase cross sectional area of bar, or increase bar yield strength");

            // pdf report eqn 17
            if (2f * DTL <= Load_Max)
            {
                // Read by SNProof_Design_Outputs.Show_Load_Max_Percent to decide whether the
                // factor row is drawn.
                Show_Load_Max_Percent = true;
                // Shown only when 2·DTL ≤ Load_Max, so a shown factor is never below 2; for
                // example Load_Max 150 kN and DTL 66 kN give about 2.27.
                Load_Max_Percent.w = Load_Max / DTL;
            }
            else
            {
                Show_Load_Max_Percent = false;
            }
        }
    }

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Bar number and area drive each other: a new bar number is rounded and its tabulated area
        // written to A_S.
        if (entry == Bolt_Bar_No)
        {
            U.RoundBarNumber(Bolt_Bar_No);
            A_S.w = U.BarNo2Area(Bolt_Bar_No.v.Round());
        }
        else if (entry == A_S)
        {
            // Area is turned back into a diameter with d = √(4A/π); an area of 506.7 gives d ≈
            // 25.4.
            float tempDiameter = (4f * A_S / Mathf.PI).Sqrt();
            if (U.IsUS)
            {
                // In US units the bar number is the diameter over 25.4 times 8, so d = 25.4 gives
                // bar 8.
                Bolt_Bar_No.v = tempDiameter / 25.4f * 8;
            }
            else
            {
                // In SI units the bar number is the diameter itself, so d = 25.4 gives 25.4.
                Bolt_Bar_No.w = tempDiameter;
            }
        }

        // Recalculation runs only on a saving change; Design.Calc runs first so the test
        // calculation and graph follow the refreshed design outputs.
        if (save)
        {
            Calc();
            if (Test != null)
            {
                Test.Calc();
                Test.CalcGraph();
            }
        }

        base.ValueChanged(entry, prevVal, save);
    }

    public override void SelectionChanged(bool selected)
    {
        // Selecting the design tab redraws the test graph.
        if (selected && Test != null) Test.CalcGraph();
        base.SelectionChanged(selected);
    }

    public USnap LSnap => RPackage.LSnap;
}

/// <summary>
/// Editable design inputs; the ERAtt.Val values are the defaults, with ValUS overriding some for US
/// units.
/// </summary>
[System.Serializable][RAtt(new object[] { ERAtt.Name, "Inputs", ERAtt.Description, "Parameters for design test load" })] 
public class SNProof_Design_Inputs:RTab
{ 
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

    // Slider range 10 to 57 matches the SI bar sizes, while the US description states 3 to 18.
    [RAtt(ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail size 10-57", ERAtt.MinMax, 10, 57, ERAtt.Val, 25, ERAtt.Slider, ERAtt.Format, "0.0", ERAtt.CanBeNull)] 
    public REntryFloat Bolt_Bar_No;

    [RAtt(ERAtt.Name, "A_S^", ERAtt.Description, "Bar area", ERAtt.Unit, "mm^2", ERAtt.Description, "Cross-sectional area of nail", ERAtt.Format, "0.000", ERAtt.ValUS, 0.79)] 
    public REntryFloat A_S; 

    [RAtt(ERAtt.Name, "E", ERAtt.Description, "Elastic modulus of nail steel", ERAtt.Unit, "MPa", ERAtt.Format, "0.00", ERAtt.Val, 199.94804f, ERAtt.ValUS, 29)] 
    public REntryFloat E; 

    [RAtt(ERAtt.Name, "F_y^", ERAtt.Description, "Steel yield strength of bar", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.0", ERAtt.Val, 517.107f)] 
    public REntryFloat fy;

    [RAtt(ERAtt.Name, "L_BV used^", ERAtt.Description, "Actual nail bond length", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, 3.048f)] 
    public REntryFloat L_BV_used; 

    [RAtt(ERAtt.Name, "P_r^", ERAtt.Description, "Pullout resistance factor", ERAtt.Format, "0.0", ERAtt.Val, 2)] 
    public REntryFloat Pr;

    //--------------------------------------------------------------------------

    public SNProof_Design_Inputs() { }

    public SNProof_Design Design => ParentTab as SNProof_Design;
    // Design is dereferenced without a null check, so this throws if the tab has no SNProof_Design
    // parent.
    public SNProof SNProof => Design.ParentTab as SNProof;
    public SNProof_Test Test => null;

    public USnap LSnap => RPackage.LSnap;

    //--------------------------------------------------------------------------

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Same bar-number and area conversion as SNProof_Design.ValueChanged, so the two must be
        // kept in step.
        if (entry == Bolt_Bar_No)
        {
            U.RoundBarNumber(Bolt_Bar_No);
            A_S.w = U.BarNo2Area(Bolt_Bar_No.v.Round());
        }
        else if (entry == A_S)
        {
            float diameter = (4f * A_S / Mathf.PI).Sqrt();
            if (U.IsUS)
            {
                Bolt_Bar_No.v = diameter / 25.4f * 8;
            }
            else
            {
                Bolt_Bar_No.w = diameter;
            }
        }

        // Design.Calc runs only when this tab is attached to a Design; Test is always null here,
        // so the test refresh that follows never runs from this tab.
        if (save && Design != null) Design.Calc();
        if (save && Test != null)
        {
            Test.Calc();
            Test.CalcGraph();
        }
        base.ValueChanged(entry, prevVal, save);
    }
}

/// <summary>
/// Read-only results written by SNProof_Design.Calc; the ERAtt.Val values are only shown until the
/// first Calc.
/// </summary>
[System.Serializable][RAtt(new object[] { ERAtt.Name, "Outputs", ERAtt.Description, "Parameters for design test load" })] 
public class SNProof_Design_Outputs:RTab
{ 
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

    [RAtt(ERAtt.Name, "Load_Max^", ERAtt.Description, "Not-to-exceed load on the bar, 90%", ERAtt.Unit, "kN", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 65.83366f, ERAtt.ShowIf, "Show_Load_Max", true)] 
    public REntryFloat Load_Max;

    [RAtt(ERAtt.Name, "Load_Max^ Factor", ERAtt.Description, "Maximum factor for allowable design load before exceeding ultimate tensile strength", ERAtt.Unit, "", ERAtt.ReadOnly, ERAtt.Format, "0.0", ERAtt.Val, 65.83366f, ERAtt.ShowIf, "Show_Load_Max_Percent", true)] 
    public REntryFloat Load_Max_Percent;

    //--------------------------------------------------------------------------

    public SNProof_Design_Outputs() { }

    public SNProof_Design Design => ParentTab as SNProof_Design;

    //--------------------------------------------------------------------------

    public bool Show_Load_Max => Design == null ? false : Design.VerificationTest;
    // Both flags defer to the owning design tab and hide their rows when there is none.
    public bool Show_Load_Max_Percent => Design == null ? false : Design.Show_Load_Max_Percent;
}

/// <summary>
/// Holds the verification or proof choice that SNProof_Design reads through VerificationTest and
/// ProofTest.
/// </summary>
[System.Serializable][RAtt(new object[] { ERAtt.Name, "Test Type", ERAtt.Description, "Parameters for design test load" })] 
public class SNProof_Design_TestType:RTab
{
    [HideInInspector][RAtt(ERAtt.Name, "Test type", ERAtt.Description, "Test type", ERAtt.Val, "Verification", ERAtt.DropDownListItems, "GetTestTypes")] 
    public REntryDropDownList TestType; 

    //--------------------------------------------------------------------------

    public SNProof_Design_TestType() { }

    public SNProof_Design Design => ParentTab as SNProof_Design;

    //--------------------------------------------------------------------------

    public string[] GetTestTypes()
    {
        // Items are supplied through the GetTestTypes name given in the TestType attribute, so
        // that method name must not change.
        return new string[] { "Verification|Verification test", "Proof|Proof test" };
    }

    //--------------------------------------------------------------------------

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Switching test type on save recalculates the design and then the test, since Load_Max is
        // only derived for verification tests.
        if (save && entry == TestType)
        {
            Design.Calc();
            Design.Test.Calc();
            Design.Test.CalcGraph();
        }
        base.ValueChanged(entry, prevVal, save);
    }
}

/// <summary>
/// Report tab that assembles an HTML file from the other SNProof tabs and opens it.
/// </summary>
[System.Serializable][RAtt(new object[] { ERAtt.Name, "Report", ERAtt.Description, "SNProof report" })] 
public class SNProof_Report:RTab
{ 
    [RAtt(ERAtt.Name, "Both Units", ERAtt.Description, "Include both US and SI units in report", ERAtt.Val, false)] 
    public REntryBool IncludeBothUnits; 

    [RAtt(ERAtt.Name, "Report", ERAtt.Description, "Generate html report")] 
    public REntryMethod Method_HtmlReport; 

    [RAtt(ERAtt.Name, "Help", ERAtt.Description, "Generate help", ERAtt.Val, false, ERAtt.ShowIf, "Show_IsHelpReport", true)] 
    public REntryBool IsHelpReport; 

    //--------------------------------------------------------------------------

    public SNProof_Report() { }

    public SNProof SNProof => ParentTab as SNProof;
    public SNProof_CreepMovement CreepMovement => SNProof == null ? null : SNProof.CreepMovement;
    public SNProof_CreepRate CreepRate => SNProof == null ? null : SNProof.CreepRate;

    // The project selection comes from the package's tcp member.
    public RProject_Select Project => Pkg.tcp;

    //--------------------------------------------------------------------------

    public void HtmlReport()
    {
        // The report is built in a coroutine because screenshot capture has to yield between
        // frames.
        StartCoroutine(ShowHtmlReport_Coroutine());
    }

    // The help option is offered only for the Ultimate upgrade.
    public bool Show_IsHelpReport => Pkg == null ? false : Pkg.Upgrade==ERUpgrade.Ultimate;

    //--------------------------------------------------------------------------

    public bool isHelp => Show_IsHelpReport && IsHelpReport;
    // True from the start of report building until the last step, and only cleared if the
    // coroutine runs to its end.
    public bool isBuildingReport { get; set; }

    public bool isNotHelp => !isHelp;

    public IEnumerator ShowHtmlReport_Coroutine()
    {
        isBuildingReport = true;

        // strW acts as a shared buffer: every helper appends to strW[0], which ends up holding the
        // whole document.
        string[] strW = ReportTitle("SNProof Report");

        // Project
        Pkg.Project.Settings.Settings.ReportHtmlTable_EntryString(strW);

        // Design
        ReportHeaderText(strW, "Design");
        // Each table is written with IncludeBothUnits so the report can carry US and SI values
        // side by side.
        SNProof.Design.ReportHtmlTable_Entry(strW, IncludeBothUnits); 

        // Test
        ReportHeaderText(strW, "Test");
        // The sample is hidden only while the test table is written and shown again right after.
        SNProof.Test.Sample.Hide = true; // hide sample
        SNProof.Test.ReportHtmlTable_Entry(strW, IncludeBothUnits);
        SNProof.Test.Sample.Hide = false; // un-hide sample
        
        // Test screen shot
        yield return StartCoroutine(SNProof.SaveScreenshot_Coroutine(strW, RFile.ProjectPath + tabName + "/",string.Empty,isHelp));

        // Creep Movement
        ReportHeaderText(strW, "Creep Movement");
        // Each section's table comes before its screenshot, and each screenshot is awaited before
        // the next section starts, keeping the HTML in order.
        SNProof.CreepMovement.ReportHtmlTable_Entry(strW, IncludeBothUnits); 

        // Creep Movement screen shot
        yield return StartCoroutine(SNProof.CreepMovement.SaveScreenshot_Coroutine(strW, RFile.ProjectPath + tabName + "/", string.Empty, isHelp));

        // Creep Rate
        ReportHeaderText(strW, "Creep Rate");
        // Creep rate is the last section before the closing BODY and HTML tags are appended.
        SNProof.CreepRate.ReportHtmlTable_Entry(strW, IncludeBothUnits);

        // Creep Rate screen shot
        yield return StartCoroutine(SNProof.CreepRate.SaveScreenshot_Coroutine(strW, RFile.ProjectPath + tabName + "/",string.Empty,isHelp));

        // End HTML
        strW[0] += "\r\n</BODY>\r\n</HTML>";

        // The report is written to a fixed file name in the project folder, replacing any earlier
        // report; screenshots go into a subfolder named after this tab.
        string file = RFile.ProjectPath + "SNProof_Report.html";
        RSaveStream stream = new RSaveStream(file);
        stream.WriteString(strW[0]);
        stream.Close();
        // Opened only after the stream is closed, so the browser reads the finished file.
        RPackage.OpenWebPage(file,true);

        // Reselects the Report tab once screenshots have switched views, then expands the package.
        yield return StartCoroutine(SNProof.SelectTab_Coroutine("Report"));

        Pkg.Expanded = true;

        isBuildingReport = false;
    }

    //--------------------------------------------------------------------------

    public override void SelectionChanged(bool selected)
    {
        // Selecting the report tab redraws the test graph before any screenshot is taken from it.
        if (selected) SNProof.Test.CalcGraph();
        base.SelectionChanged(selected);
    }
}
