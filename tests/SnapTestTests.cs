using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorriMex;
using UnityPlayer;
using Xunit;

/// <summary>
/// SnapTest in SNAP_2 as a user runs it: a new project, the SnTest tab, tests added with "+" (a new
/// test is a Proof test; its readings start as the Sample schedule: loads in kips, dials in inches,
/// shown in kN and mm).
/// </summary>
public class SnapTestTests
{
	static Player P;

	static SnapTest Start(string project, params string[] more)
	{
		P = Run.Start("SNAP_2");
		foreach (string c in new[] { "type Project = " + project, "key Return", "click SnTest" }.Concat(more))
			Assert.Equal("", P.Execute(c));
		return P.Pkg.tabs.OfType<SnapTest>().First();
	}
	static SnapTest_TestBase Test(SnapTest st, string id) => st.tabs.OfType<SnapTest_TestBase>().First(t => t.Name == id);
	static string[] Tabs(SnapTest st) => st.tabs.Skip(1).Select(t => t.Name).ToArray();
	static void Near(double expected, double actual, double tol = 0.002) { Assert.InRange(actual, expected - Math.Abs(expected) * tol - 1e-4, expected + Math.Abs(expected) * tol + 1e-4); }

	// The Tests list and one tab per row, named after its ID, of the row's type; a test keeps its
	// readings under its own name (a cut and pasted test gets its tab and readings back).
	[Fact]
	public void TestRowsAddPasteCutDeleteEachWithItsTab()
	{
		SnapTest st = Start("StRows", "click +", "click v", "click Verification", "click +", "click v 2", "click Proof", "type #3 = Nail A", "key Return");
		Assert.Equal(new[] { "Verification 1", "Nail A" }, Tabs(st));
		Assert.IsType<SnapTest_Verification>(Test(st, "Verification 1"));
		Assert.IsType<SnapTest_Proof>(Test(st, "Nail A"));
		Assert.Equal("", P.Execute("click Nail A") + P.Execute("click Test") + P.Execute("click Clear") + P.Execute("click Tests"));
		foreach (string c in new[] { "click 1", "key ctrl+C", "click 1", "key ctrl+V" }) Assert.Equal("", P.Execute(c));
		Assert.Equal(new[] { "Verification 1", "Nail A", "Verification 2" }, Tabs(st));
		foreach (string c in new[] { "click 2", "key ctrl+X" }) Assert.Equal("", P.Execute(c));
		Assert.Equal(new[] { "Verification 1", "Verification 2" }, Tabs(st));
		Assert.Equal("", P.Execute("key ctrl+V"));
		Assert.Equal(new[] { "Verification 1", "Verification 2", "Nail A" }, Tabs(st));
		Assert.True(Test(st, "Nail A").TestData.DataList.Items.Cast<SnapTest_TestData_Data>().All(d => d.Dial1.vStr.IsEmpty()));
		Assert.Equal("Pkg_SnTest_Nail A_Test", Test(st, "Nail A").TestData.tabName);
		foreach (string c in new[] { "click 3", "click 1", "key Delete" }) Assert.Equal("", P.Execute(c));
		Assert.Equal(new[] { "Verification 2", "Nail A" }, Tabs(st));
	}

	// Q_u 103.4214 kPa, D 133.35 mm, FS 2, A_S 510 mm^2, F_y 517.107 MPa, L_BV 3.048 m, P_r 2:
	// C 0.9, Q_u = q_u pi D = 43326 N/m, Q_d = 21663 N/m, L_BV calc = C F_y A_S / (P_r Q_d) = 5.48 m,
	// DTL = L_BV Q_d = 66.03 kN, Load_Max = 0.9 F_y A_S = 237.35 kN (verification only).
	[Fact]
	public void DesignGivesTheTestLoadsAndWarnings()
	{
		SnapTest_Design d = Test(Start("StDesign", "click +", "click v", "click Verification", "click Verification 1"), "Verification 1").Design;
		Near(0.9, d.C.w); Near(43326.4, d.Qu.w); Near(21663.2, d.Qd.w); Near(5.478, d.L_BV_calc.w); Near(66.03, d.DTL.w); Near(237.35, d.Load_Max.w);
		Assert.StartsWith("[Check]", d.Load_Max.Description);
		Assert.Equal("", P.Execute("type #10 = 2") + P.Execute("key Return"));
		Near(43.33, d.DTL.w);
		Assert.EndsWith("must be a minimum of 3 m - Not OK", d.L_BV_used.Description);
		Assert.Equal("", P.Execute("type #10 = 10") + P.Execute("key Return"));
		Near(216.63, d.DTL.w);
		Assert.EndsWith("not ok, increase cross sectional area of bar, or increase bar yield strength", d.Load_Max.Description);
		Assert.Equal("", P.Execute("type #2 = 150") + P.Execute("key Return"));
		Near(62839.7, d.Qu.w); Near(3.777, d.L_BV_calc.w);
	}

	// A proof test on the Sample readings: creep 6 min - 2 min = (0.227 - 0.222) in = 0.127 mm
	// < 1 mm without a 60 min reading; the load-movement plot has one point per loaded row up to 1.50
	// DTL; Copy, Clear and Paste round-trip the table.
	[Fact]
	public void TestDataSampleCopyClearPaste()
	{
		SnapTest_TestData t = Test(Start("StData", "click +", "click Proof 1", "click Test"), "Proof 1").TestData;
		Near(0.127, t.Creep.w);
		Assert.EndsWith("6 min - 2 min reading, Creep acceptance must be less than 1 mm - OK", t.Creep.Description);
		Assert.StartsWith("[Check] Total movement acceptance, TMA OK", t.TMA.Description);
		Assert.Equal(6, t.pmAvg.Count);
		Assert.Equal(t.PL_AE.Last().y, t.TMA.w);
		Assert.Equal("", P.Execute("click Copy") + P.Execute("click Clear"));
		string copied = P.Execute("clipboard");
		Assert.Equal(84, copied.Split("\r\n").Length - 1);
		Assert.StartsWith("LI\tP, kN\tGauge, kPa  \tHT\tDial 1, mm\tDial 2, mm\r\n0.05 DTL\t\t\t1 min\t\t\r\n0.25 DTL\t42.52\t6895\t<10 min\t0.0000\t\r\n", copied);
		Assert.Equal(83, t.DataList.Length);
		Assert.True(t.DataList.Items.Cast<SnapTest_TestData_Data>().All(d => d.Dial1.vStr.IsEmpty() && d.P.vStr.IsEmpty()));
		Assert.Equal("", P.Execute("click Paste"));
		Assert.Equal("1.50 DTL", t.data(6).LI.v);
		Assert.Equal("60  min", t.data(16).HT.v);
		Near(0.8636, t.data(2).Dial1.w);
		Near(0.127, t.Creep.w);
	}

	// The verification Sample holds 1.50, 1.75 and 2.00 DTL for 10 min: 7 creep rows each; the
	// rate is the central difference, at 2 min ((0.222 - 0.219) + (0.225 - 0.222)) / 2 in/min.
	[Fact]
	public void CreepTablesFollowTheHoldRowsAndTickBoxes()
	{
		SnapTest_TestBase v = Test(Start("StCreep", "click +", "click v", "click Verification", "click Verification 1", "click Creep Movement"), "Verification 1");
		Assert.Equal(21, v.CreepMovement.DataList.Length);
		Assert.Equal(7, v.CreepMovement.DataList.Items.Count(a => a.CanShow));
		Assert.Contains("[Button] D1, mm\n", P.Screen());
		Assert.Equal(1, v.CreepMovement.Axes.IsLog10.x);
		Assert.Equal("", P.Execute("click 1.75 DTL"));
		Assert.True(v.CreepRate.DTL_175.v);
		Assert.Equal(14, v.CreepMovement.DataList.Items.Count(a => a.CanShow));
		foreach (SnapTest_TestData_Data d in v.TestData.DataList.Items) (d.Dial2.v, d.Dial2.vStr) = (d.Dial1.v, d.Dial1.vStr);   // gauge 2 reads as gauge 1
		v.TestData.Calc();
		// Gauge 2's legend entries go on below gauge 1's, none over another.
		Func<RTab, List<RText3D>> legend = tab => (List<RText3D>)tab.GetType().GetField("legendTexts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(tab);
		Func<RTab, int> places = tab => legend(tab).Select(t => (t.gameObject.transform.localPosition.x, t.gameObject.transform.localPosition.y)).Distinct().Count();
		v.CreepMovement.CalcGraph();
		Assert.Equal((7, 7), (legend(v.CreepMovement).Count, places(v.CreepMovement)));
		Assert.Equal("", P.Execute("click Creep Rate"));
		Assert.Equal(14, v.CreepRate.DataList.Items.Count(a => a.CanShow));
		Assert.True(v.CreepMovement.DTL_175.v);
		Near(0.003 * 25.4, v.CreepRate.data(2).Creep1.w);
		Assert.Equal(1, v.CreepRate.Axes.IsLog10.x);
		Assert.Equal((5, 5), (legend(v.CreepRate).Count, places(v.CreepRate)));
	}

	// The report and its screenshots go under the project folder; Help needs the Ultimate upgrade.
	[Fact]
	public void ReportWritesHtmlWithScreenshots()
	{
		SnapTest st = Start("StReport", "click +", "click Proof 1", "click Report");
		Assert.DoesNotContain("Help", P.Screen());
		Assert.Equal("", P.Execute("click Report 2") + P.Execute("frames 60"));
		string html = Directory.GetFiles(RFile.ProjectPath, "SnapTest_Report.html", SearchOption.AllDirectories).Single();
		Assert.Contains("Creep Rate", File.ReadAllText(html));
		Assert.Equal(2, Directory.GetFiles(Path.GetDirectoryName(html), "*.png").Length);
	}

	// A proof test typed as a spreadsheet copies it (P in kN, both dials in mm): 10 min reading 2.9 mm, so a
	// 60 min reading of 4.8 mm passes (1.9 < 2 mm) and 5.0 mm fails; TMA = 0.8 P L / (A E) at 99 kN is
	// 0.8 * 99 kN * 1.524 m / (510 mm^2 * 199.948 GPa) = 1.18 mm, passed by a final reading of 2.5 mm,
	// failed by 1.0 mm; a row with a missing column is dropped. In US units TMA and the plots are in inches.
	static string Table(string d0, string d60, string extra = "")
	{
		var rows = new List<string> { "LI\tP\tGauge\tHT\tDial 1\tDial 2", "0.05 DTL\t3\t100\t1 min\t\t" };
		string[] li = { "0.25", "0.50", "0.75", "1.00", "1.25" }, p = { "16.5", "33", "49.5", "66", "82.5" };
		for (int i = 0; i < 5; i++) rows.Add(li[i] + " DTL\t" + p[i] + "\t1000\t<10 min\t" + (i * 0.2f).ToString("0.0") + "\t" + (i * 0.2f).ToString("0.0"));
		rows.Add("1.50 DTL\t99\t12000\t0 min\t" + d0 + "\t" + d0);
		string[] ht = { "1", "2", "3", "5", "6", "10", "20", "30", "50", "60" }, d = { "2.6", "2.7", "2.75", "2.8", "2.85", "2.9", "3.2", "3.5", "4.5", d60 };
		for (int i = 0; i < ht.Length; i++) rows.Add("\t\t\t" + ht[i] + " min\t" + d[i] + "\t" + d[i]);
		rows.Add("1.75 DTL\t115.5\t14000\t0 min\t5.6\t5.6");
		return "clipboard " + string.Join("\n", rows).Replace("\t", "\\t").Replace("\n", "\\n") + extra;
	}

	[Fact]
	public void ProofCreepAndTmaAcceptance()
	{
		SnapTest_TestData t = Test(Start("StAccept", "click +", "click Proof 1", "click Test", Table("2.5", "4.8"), "click Paste"), "Proof 1").TestData;
		Near(1.9, t.Creep.w);
		Assert.EndsWith("60 min - 10 min reading, Creep acceptance must be less than 2 mm - OK", t.Creep.Description);
		Near(1.1837, t.TMA.w, 0.01);
		Assert.StartsWith("[Check]", t.TMA.Description);
		Assert.Equal("", P.Execute(Table("1.0", "5.0", "\\n2.00 DTL\\t132\\t16000\\t0 min\\t5.4")) + P.Execute("click Paste"));
		Assert.Equal(18, t.DataList.Length);
		Near(2.1, t.Creep.w);
		Assert.EndsWith("Creep acceptance must be less than 2 mm - Not OK", t.Creep.Description);
		Assert.EndsWith("Final dial gauge value must be GREATER than TMA result", t.TMA.Description);
		Assert.Equal("", P.Execute("click Project") + P.Execute("click Settings") + P.Execute("click US") + P.Execute("click SnTest"));
		Near(1.1837 / 25.4, t.TMA.v, 0.01);   // shown in inches
		Assert.EndsWith("Final dial gauge value must be GREATER than TMA result", t.TMA.Description);
		Assert.Equal(("kip", "in"), (t.Axes.xUnit, t.Axes.yUnit));
		Assert.Equal("", P.Execute("click Creep Movement"));
		Assert.Equal("in", t.TestBase.CreepMovement.Axes.yUnit);
		Assert.Equal("", P.Execute("click Project") + P.Execute("click v") + P.Execute("click SI"));
	}
}
