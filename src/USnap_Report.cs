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

		// Global stability first, so that each wall's checks carry the factor of safety of its slip
		// surface; its section comes last.
		USnap_Bishop bishop = LSnap.Bishop != null && LSnap.Bishop.CanShow ? LSnap.Bishop : null;
		if (bishop != null)
		{
			bishop.Calc();
			yield return null;
			while (bishop.IsCalculating) yield return null;
		}

		// Each section selects its tab for the screenshot, then adds the tab's entries as a table,
		// and those of its sub-tabs (each wall's geometry, nails, checks and vars) after it.
		RTab[] sections = { LSnap.Slope, LSnap.Soils, LSnap.Water, LSnap.Surcharge, LSnap.Seismics, LSnap.Facings, LSnap.Supports, bishop };
		foreach (RTab tab in sections)
		{
			if (tab == null || !tab.CanShow) continue;
			ReportHeaderText(s, tab.Name);
			yield return StartCoroutine(tab.SaveScreenshot_Coroutine(s, path, string.Empty, false));
			Section(s, tab, tab.Name, both);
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

	void Section(string[] s, RTab tab, string title, bool both)
	{
		tab.ReportHtmlTable_Entry(s, both);
		if (tab.tabs != null)
			foreach (RTab sub in tab.tabs)
				if (sub != null && sub.CanShow)
				{
					ReportHeaderText(s, title + " - " + sub.Name);
					Section(s, sub, title + " - " + sub.Name, both);
				}
	}
}
