/*
 * Builds the HTML report for one test by walking its design, test data, creep movement and creep
 * rate tabs in that order. Headers, tables and screenshots are appended to one shared string
 * buffer. Screenshot coroutines are yielded on, so sections are written strictly in sequence. Help
 * mode adds guidance text, more screenshots and the test type and option tables. The finished file
 * is saved, opened in the browser, and the Report tab is selected again.
 */
using System;
using System.Collections;
using LorriMex;
using SimpleJSON;

[RAtt(ERAtt.Name, "Report", ERAtt.Description, "SnapTest report")]
[Serializable]
public class SnapTest_Report : RTab
{
    #region Variables 
    #region Variables
    [RAtt(ERAtt.Name, "Both Units", ERAtt.Description, "Include both US and SI units in report", ERAtt.Val, false)]
    public REntryBool IncludeBothUnits;

    [RAtt(ERAtt.Name, "Help", ERAtt.Description, "Generate help", ERAtt.Val, false, ERAtt.ShowIf, "Show_IsHelpReport", true)]
    public REntryBool IsHelpReport;

    [RAtt(ERAtt.Name, "Report", ERAtt.Description, "Generate html report")]
    public REntryMethod Method_GenerateReport;
    #endregion Variables
    #region Properties
    public SnapTest_TestBase TestBase { get { return ParentTab as SnapTest_TestBase; } }
    public SnapTest snapTest { get { return TestBase == null ? null : TestBase.ParentTab as SnapTest; } }
    public SnapTest_CreepMovement CreepMovement { get { return TestBase == null ? null : TestBase.CreepMovement; } }
    public SnapTest_CreepRate CreepRate { get { return TestBase == null ? null : TestBase.CreepRate; } }
    public RProject_Select Project { get { return Pkg.tcp; } }
    #region Show condition(s)
    public bool Show_IsHelpReport { get { return Pkg == null ? false : Pkg.Upgrade == ERUpgrade.Ultimate; } }
    /// <summary>
    /// IsHelpReport counts only when the Ultimate upgrade shows that option; otherwise a stored
    /// true is ignored.
    /// </summary>
    public bool isHelp { get { return Show_IsHelpReport && (bool)IsHelpReport; } }
    public bool isNotHelp { get { return !isHelp; } }
    #endregion Show condition(s)
    #region Misc
    /// <summary>
    /// True from the start of report generation until the Report tab has been reselected at the
    /// end.
    /// </summary>
    public bool isBuildingReport { get; set; }
    #endregion Misc
    #endregion Properties
    #endregion Variables
    #region Methods
    #region GenerateReport
    public void GenerateReport()
    {
        // Returns as soon as the coroutine is started; the report is finished later.
        StartCoroutine(GenerateReport_Coroutine());
    }
    public IEnumerator GenerateReport_Coroutine()
    {
        isBuildingReport = true;

        // Help output goes to a folder named after the tab with "_Help" appended, so it does not
        // overwrite the normal report in the tab's own folder.
        string path = RFile.ProjectPath + tabName + (isHelp ? "_Help/" : "/");
        string[] s = ReportTitle("SnapTest" + (isHelp ? " Help" : " Report"));
        if (isNotHelp)
            Pkg.Project.Settings.Settings.ReportHtmlTable_EntryString(s);  // note: must place this before open other tabs below
        ReportHeaderText(s, "Test Types");
        if (isHelp) {
            ReportBulletText(s, "Enter any number of proof or verification tests");
            // snapTest is reached only in help mode and needs the test to sit under a SnapTest; it
            // is null otherwise.
            snapTest.TestTypes.ReportHtmlTable_Entry(s, (bool)IncludeBothUnits);
        }
        ReportHeaderText(s, "Design");
        if (isHelp) {
            yield return StartCoroutine(TestBase.Design.SaveScreenshot_Coroutine(s, path, "", isHelp));
            ReportBulletText(s, "Input design data");
            ReportBulletText(s, "Design data will appear in the report as follows:");
        }
        TestBase.Design.ReportHtmlTable_Entry(s, (bool)IncludeBothUnits);
        ReportHeaderText(s, "Test");
        if (isHelp) {
            yield return StartCoroutine(TestBase.TestData.SaveScreenshot_Coroutine(s, path, "", isHelp));
            ReportBulletText(s, "Input test data");
            ReportBulletText(s, "Test data will appear in the report as follows:");
        }
        // The sample is hidden only for the test data table and shown again straight after.
        TestBase.TestData.Sample.Hide = true;
        TestBase.TestData.ReportHtmlTable_Entry(s, (bool)IncludeBothUnits);
        TestBase.TestData.Sample.Hide = false;
        ReportHeaderText(s, "Creep Movement");
        // The creep movement and creep rate screenshots are taken in both modes, unlike the design
        // and test ones.
        yield return StartCoroutine(TestBase.CreepMovement.SaveScreenshot_Coroutine(s, path, "", isHelp));
        if (isHelp) {
            ReportBulletText(s, "View creep movement");
            ReportBulletText(s, "creep movement data will appear in the report as follows:");
        }
        TestBase.CreepMovement.ReportHtmlTable_Entry(s, (bool)IncludeBothUnits);
        ReportHeaderText(s, "Creep Rate");
        yield return StartCoroutine(TestBase.CreepRate.SaveScreenshot_Coroutine(s, path, "", isHelp));
        if (isHelp) {
            ReportBulletText(s, "View creep rate");
            ReportBulletText(s, "creep rate data will appear in the report as follows:");
        }
        TestBase.CreepRate.ReportHtmlTable_Entry(s, (bool)IncludeBothUnits);

        if (isHelp) {
            ReportHeaderText(s, "Report");
            yield return StartCoroutine(SaveScreenshot_Coroutine(s, path, "Report", isHelp));
            ReportBulletText(s, "Specify report options, the click \"Report\".",
                "Generate report with figures, tables, and design checks for each proof or verification check, if desired.",
                "After clicking \"Report\", wait for the report to show in your web browser. Do not click or interact with the program until the report is complete.",
                "The program will automatically move to different tabs to collect images for the report.",
                "The report will show up in your browser when complete.",
                "To copy to MS-Word, click in the report browser window, type &lt;ctrl-a&gt; to select all, then paste into Word.");
            ReportBulletText(s, "A description of report options are as follows:");
            ReportHtmlTable_Entry(s, (bool)IncludeBothUnits);
        }
        // Only s[0] is written, after the closing body and html tags are appended.
        s[0] += "\r\n</BODY>\r\n</HTML>";
        string file = path + "SnapTest_Report.html";
        RSaveStream bs = new RSaveStream(file);
        bs.WriteString(s[0]);
        bs.Close();
        RPackage.OpenWebPage(file, true);
        // Reselects the Report tab before the flags are reset, so isBuildingReport stays true
        // through that switch.
        yield return StartCoroutine(TestBase.SelectTab_Coroutine("Report"));
        Pkg.Expanded = true;
        isBuildingReport = false;
    }
    #endregion GenerateReport
    #endregion Methods
    #region SelectionChanged
    public override void SelectionChanged(bool selected)
    {
        if (selected) {
            // Assumes a parent test with test data; selecting the Report tab rebuilds that graph.
            TestBase.TestData.CalcGraph();
        }
        base.SelectionChanged(selected);
    }
    #endregion SelectionChanged
}
