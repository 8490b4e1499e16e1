using System;
using System.Collections;
using LorriMex;

/// <summary>
/// Writes an html report of the slope, its soils, water, surcharge, seismics, facings, walls and
/// global stability, with a screenshot of each, and opens it in the browser.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Report", ERAtt.Description, "Slope support report")]
public class USnap_Report : RTab
{
	[RAtt(ERAtt.Name, "Both Units", ERAtt.Description, "Include both US and SI units in report", ERAtt.Val, false)]
	public REntryBool IncludeBothUnits;

	[RAtt(ERAtt.Name, "Report", ERAtt.Description, "Generate html report")]
	public REntryMethod Method_GenerateReport;

	public USnap LSnap { get { return ParentTab as USnap; } }

	/// <summary>
	/// Stays true while the coroutine runs, so other code can tell a report is being built.
	/// </summary>
	public bool isBuildingReport { get; set; }

	public void GenerateReport()
	{
		if (!isBuildingReport && LSnap != null)
			StartCoroutine(GenerateReport_Coroutine());
	}

	public IEnumerator GenerateReport_Coroutine()
	{
		isBuildingReport = true;
		bool both = (bool)IncludeBothUnits;
		string path = RFile.ProjectPath + tabName + "/";
		string[] s = ReportTitle(Pkg.Package.Name() + " Report");
		Pkg.Project.Settings.Settings.ReportHtmlTable_EntryString(s);

		// Each section selects its tab for the screenshot, then adds the tab's entries as a table.
		RTab[] sections = { LSnap.Slope, LSnap.Soils, LSnap.Water, LSnap.Surcharge, LSnap.Seismics, LSnap.Facings, LSnap.Supports };
		foreach (RTab tab in sections)
		{
			if (tab == null || !tab.CanShow) continue;
			ReportHeaderText(s, tab.Name);
			yield return StartCoroutine(tab.SaveScreenshot_Coroutine(s, path, string.Empty, false));
			tab.ReportHtmlTable_Entry(s, both);
			if (tab.tabs != null)
				foreach (RTab sub in tab.tabs)
					if (sub != null && sub.CanShow)
					{
						ReportHeaderText(s, tab.Name + " - " + sub.Name);
						sub.ReportHtmlTable_Entry(s, both);
					}
		}

		// Global stability last, after the walls have been recalculated for the report.
		if (LSnap.Bishop != null && LSnap.Bishop.CanShow)
		{
			ReportHeaderText(s, LSnap.Bishop.Name);
			LSnap.Bishop.Calc();
			yield return null;
			while (LSnap.Bishop.IsCalculating) yield return null;
			yield return StartCoroutine(LSnap.Bishop.SaveScreenshot_Coroutine(s, path, string.Empty, false));
			LSnap.Bishop.ReportHtmlTable_Entry(s, both);
		}

		s[0] += "\r\n</BODY>\r\n</HTML>";
		string file = path + "Report.html";
		RSaveStream bs = new RSaveStream(file);
		bs.WriteString(s[0]);
		bs.Close();
		RPackage.OpenWebPage(file, true);
		yield return StartCoroutine(LSnap.SelectTab_Coroutine(this));
		Pkg.Expanded = true;
		isBuildingReport = false;
	}
}
