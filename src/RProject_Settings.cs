/*
 * Project settings tab with a unit selector, a one-item project description list, an analysis
 * selector, one-item lists of LRFD resistance factors and an optional HTML report. A saved change
 * of units calls the package's ConvertToUS or ConvertToSI, then Project.Tcp.CalcAllTabs, and flags
 * the GUI for rebuild. The report coroutine builds its HTML in the first element of a string
 * array, adding screenshots and help text in help mode. It then writes the file and opens it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
[RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Project settings", ERAtt.NameChinese, "设置", ERAtt.DescriptionChinese, "项目设置")]
public class RProject_Settings: RTab {
  public RProject Project { get { return ParentTab as RProject; } }

  [HideInInspector]
  [RAtt(ERAtt.Name, "Units", ERAtt.Description, "Type of units to use in project", ERAtt.NameChinese, "单位", ERAtt.DescriptionChinese, "项目使用的单位类型"
    , ERAtt.Val, "SI", ERAtt.ShowIf, "ProjectSelected", true, ERAtt.DropDownListItems, "GetUnits")]
  public REntryDropDownList UnitType;
  /// <summary>
  /// Each item is "value|description"; the part before the bar is what ValueChanged compares with
  /// "US" or "SI".
  /// </summary>
  public string[] GetUnits() { return new string[] { "US|English units, such as ft, psi, lbm, etc.", "SI|Metric units, such as m, kPa, kg, etc." }; }

  public bool ProjectSelected { get { return Project.Tcp.ProjectSelected; } }

  [RAtt(ERAtt.Name, "Project Description", ERAtt.Description, "Description of project, such as name, location, etc."
    , ERAtt.NameChinese, "项目简介", ERAtt.DescriptionChinese, "项目说明，如名称，位置等。"
    ,ERAtt.CanAddItems, false, ERAtt.ShowIf, "ProjectSelected", true)]
  public REntryList SettingsList;
  /// <summary>
  /// Null when the list has no items or when its first item is not an RProject_Settings_Settings.
  /// </summary>
  public RProject_Settings_Settings Settings { get { return SettingsList.Items.Count == 0 ? null : SettingsList.Items[0] as RProject_Settings_Settings; } }

  [RAtt(ERAtt.Name, "Help", ERAtt.Description, "Generate help", ERAtt.Val, false, ERAtt.ShowIf, "Show_IsHelpReport", true)]
  public REntryBool IsHelpReport;
  public bool Show_IsHelpReport { get { return Pkg == null ? false : Pkg.Upgrade == ERUpgrade.Ultimate; } }
  /// <summary>
  /// Help mode needs both the Ultimate upgrade and the checkbox; without Ultimate the checkbox
  /// value is ignored.
  /// </summary>
  public bool isHelp { get { return Show_IsHelpReport && IsHelpReport; } }
  public bool isNotHelp { get { return !isHelp; } }

  [RAtt(ERAtt.Name, "Help Report", ERAtt.Description, "Generate help report", ERAtt.ShowIf, "Show_Method_GenerateReport", true)]
  public REntryMethod Method_GenerateReport;
  public bool Show_Method_GenerateReport { get { return Show_IsHelpReport && IsHelpReport; } }
  public void GenerateReport() { StartCoroutine(GenerateReport_Coroutine()); }

  /// <summary>
  /// True from the start of GenerateReport_Coroutine until the file has been written and opened.
  /// </summary>
  public bool isBuildingReport { get; set; }

  public IEnumerator GenerateReport_Coroutine() {
    isBuildingReport = true;

    // For example, a tabName of "Settings" gives ProjectPath + "Settings_Help/" in help mode and
    // ProjectPath + "Settings/" otherwise; Report.html is written in that folder.
    string path = RFile.ProjectPath + tabName + (isHelp ? "_Help/" : "/");
    string app = Pkg.Package.Name();
    // s[0] accumulates the HTML. The helpers below receive the array, and the closing tags are
    // appended to s[0] afterwards.
    string[] s = ReportTitle(app + (isHelp ? " Help" : " Report"));

    if(isHelp) {
      // Each screenshot coroutine is awaited before its bullet text is added, which keeps image
      // and text in order in the report.
      yield return StartCoroutine(Pkg.Project.Tcp.SaveScreenshot_Coroutine(s, path, string.Empty, isHelp));
      ReportBulletText(s
        , "To copy a project, select the project and enter a new name in the Project edit box, then press enter."
        , "To create a new project, reopen the program and type in a new name."
        , "To archive a project, click the \"x\" next to the project name."
        , "To unarchive a project, select the project in the Archive box."
        , "To permanently delete a project folder, click the \"x\" next to the Archive name."
      );
      yield return StartCoroutine(Pkg.Project.Settings.SaveScreenshot_Coroutine(s, path, string.Empty, isHelp));
      ReportBulletText(s
        , "Selecting US or SI units will convert all existing data in project to the corresponding units"
        , "Project Description data will appear in the report"
      );
    }

    // Runs in both modes, so a plain report holds only the title and the project description
    // table.
    Pkg.Project.Settings.Settings.ReportHtmlTable_EntryString(s);

    s[0] += "\r\n</BODY>\r\n</HTML>";
    string file = path + "Report.html";
    RSaveStream f = new RSaveStream(file);
    f.WriteString(s[0]);
    f.Close();
    RPackage.OpenWebPage(file, true);


    Pkg.Expanded = true;
    isBuildingReport = false;
    RBase.Status(string.Empty, 0);
  }

  [RAtt(ERAtt.Name, "Analysis", ERAtt.Description, "Type of analysis method to use in project", ERAtt.NameChinese, "分析", ERAtt.DescriptionChinese, "项目中使用的分析方法的类型"
    , ERAtt.Val, "ASD", ERAtt.ShowIf, "Show_ASD_LRDF", true, ERAtt.DropDownListItems, "Get_ASD_LRDF")]
  [HideInInspector]
  public REntryDropDownList ASD_LRDF;
  /// <summary>
  /// Always false, so the analysis selector stays hidden even where StartGui sets its showList. Its
  /// stored value still drives isASD and, through it, the LRFD lists.
  /// </summary>
  public bool Show_ASD_LRDF { get { return false; } }
  public string[] Get_ASD_LRDF() {
    return new string[] { "ASD|Allowable Stress Design", "LRFD_all|Load Resistance Factor Design, accounting for both temporary and permanent facing components", 
      "LRFD_perm|Load Resistance Factor Design, ignoring temporary facing when using permanent walls" };
  }

  /// <summary>
  /// These compare the raw item value. With the default "ASD", isASD is true, so the LRFD lists,
  /// whose ShowIf asks for isASD false, are hidden.
  /// </summary>
  public bool isLRFD_all { get { return ASD_LRDF.GetVString() == "LRFD_all"; } }
  public bool isLRFD_perm { get { return ASD_LRDF.GetVString() == "LRFD_perm"; } }
  public bool isASD { get { return ASD_LRDF.GetVString() == "ASD"; } }

  [RAtt(ERAtt.Name, "LRFD Soil Failure", ERAtt.Description, "Load resistance factors for soil failure"
    , ERAtt.NameChinese, "LRFD土壤故障", ERAtt.DescriptionChinese, "负载电阻土壤失败因素"
    , ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
  public REntryList LRFD_Soil_Failure;
  /// <summary>
  /// Each LRFD accessor returns null for a null list, an empty list or a first item of another
  /// type.
  /// </summary>
  public RProject_Settings_LRFD_Soil_Failure soilFailure { get { return LRFD_Soil_Failure == null ? null : LRFD_Soil_Failure.Items.Count == 0 ? null : 
    LRFD_Soil_Failure.Items[0] as RProject_Settings_LRFD_Soil_Failure; } }

  [RAtt(ERAtt.Name, "LRFD Overall Stability", ERAtt.Description, "Load resistance factors for overall stability"
    , ERAtt.NameChinese, "LRFD整体稳定", ERAtt.DescriptionChinese, "负载电阻整体稳定的因素"
    , ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
  public REntryList LRFD_Overall_Stability;
  public RProject_Settings_LRFD_Overall_Stability overallStability { get { return LRFD_Overall_Stability == null ? null : LRFD_Overall_Stability.Items.Count == 0 ? null : 
    LRFD_Overall_Stability.Items[0] as RProject_Settings_LRFD_Overall_Stability; } }

  [RAtt(ERAtt.Name, "LRFD Nail Tension", ERAtt.Description, "Structural load resistance factors for nail in tension"
    , ERAtt.NameChinese, "LRFD指甲张力", ERAtt.DescriptionChinese, "钉在张力的的结构负载电阻的因素"
    , ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
  public REntryList LRFD_Nail_Tension;
  public RProject_Settings_LRFD_Nail_Tension nailTension { get { return LRFD_Nail_Tension == null ? null : LRFD_Nail_Tension.Items.Count == 0 ? null : 
    LRFD_Nail_Tension.Items[0] as RProject_Settings_LRFD_Nail_Tension; } }

  [RAtt(ERAtt.Name, "LRFD Facing Flexure", ERAtt.Description, "Structural load resistance factors for facing flexure"
    , ERAtt.NameChinese, "LRFD向弯曲", ERAtt.DescriptionChinese, "面对弯曲的结构负载电阻的因素"
    , ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
  public REntryList LRFD_Facing;
  public RProject_Settings_LRFD_Facing facing { get { return LRFD_Facing == null ? null : LRFD_Facing.Items.Count == 0 ? null : LRFD_Facing.Items[0] as RProject_Settings_LRFD_Facing; } }

  [RAtt(ERAtt.Name, "LRFD Pullout", ERAtt.Description, "Structural load resistance factors for pullout"
    , ERAtt.NameChinese, "LRFD单人沙发", ERAtt.DescriptionChinese, "结构负载电阻的因素撤军"
    , ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
  public REntryList LRFD_Pullout;
  public RProject_Settings_LRFD_Pullout pullout { get { return LRFD_Pullout == null ? null : LRFD_Pullout.Items.Count == 0 ? null : LRFD_Pullout.Items[0] as RProject_Settings_LRFD_Pullout; } }


  public override void StartGui() {
    base.StartGui();
    // Only SNAP_2 shows the unit and analysis selector lists; every other package hides them.
    if(Pkg.Package == ERPackage.SNAP_2) {
      UnitType.showList = ASD_LRDF.showList = true;
    }
    else {
      UnitType.showList = ASD_LRDF.showList = false;
    }
  }

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
    // Conversion runs only on a saved change of UnitType. A value other than "US" or "SI" skips
    // conversion but still recalculates and rebuilds.
    if(save && entry == UnitType) {
      if((string)UnitType == "US") { Pkg.ConvertToUS(); }
      else if((string)UnitType == "SI") { Pkg.ConvertToSI(); }
      Project.Tcp.CalcAllTabs();
      RebuildGui = true;
    }

    OnListChange();
    if(entry != null) { entry.ValueChanged(prevVal, save); }
    // Save comes last, after the list update and the entry's own handler.
    if(save) { Save(); }
  }

}
