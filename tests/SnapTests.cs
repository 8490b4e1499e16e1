using System;
using System.IO;
using System.Linq;
using LorriMex;
using UnityPlayer;
using Xunit;

/// <summary>
/// SNAP's project, slope, soils, water, nails, facings, loads and Bishop tabs as a user works them
/// in the player: a small slope (0,0) (10,0) (20,10) (30,10) in m, the default soil (gamma 18.85
/// kN/m^3, phi 33), a second soil and water typed or pasted in.
/// </summary>
public class SnapTests
{
	static Player P;
	const string Slope = @"clipboard 20\t10\n0\t0\n10\t0\n30\t10", Work = "CoreWork";   // a typed name starts the project afresh

	static void Exec(params string[] cmds) { foreach (string c in cmds) Assert.Equal("", P.Execute(c)); }
	static USnap New(string package, string project, string tab, params string[] more)
	{
		P = Run.Start(package);
		if (project != null) Exec("type Project = " + project, "key Return");
		if (tab != null) Exec("click " + tab);
		Exec(more);
		return RPackage.LSnap;
	}
	static void Pick(string item)   // a drop-down item, scrolled into view
	{
		for (int i = 0; i < 30 && !P.Screen().Contains("[Button] " + item + "\n"); i++) Exec("scroll 100");
		Exec("click " + item);
	}
	static RSliceLine Slice(float x) { return RPackage.LSnap.SliceLines.OrderBy(s => Math.Abs(s.x - x)).First(); }
	static void Near(double expected, double actual, double tol = 0.01) { Assert.InRange(actual, expected - tol, expected + tol); }

	// Description and units saved under the project folder and read back on a restart (values
	// convert: -18.8976 m is -62.0 ft); a project not in use moves to the archive and back.
	[Fact]
	public void ProjectSettingsSurviveRestartAndArchive()
	{
		New("SNAP_2", "CoreProj", "v");
		Pick("CoreProj");
		Exec("click Settings", "type #1 = Wall A", "key Return", "click US");
		string dir = Path.Combine(Run.Data, "SNAP_2", "CoreProj") + "/";
		Assert.True(File.Exists(dir + "Pkg_Project_Settings.settings"));
		New("SNAP_2", null, "v");
		Pick("CoreProj");
		Exec("click Settings");
		Assert.Contains("[TextField] Wall A", P.Screen());
		Assert.Contains("[Button] US", P.Screen());
		Exec("click SNAP");
		Assert.Contains("[TextField] -62.0", P.Screen());
		Exec("click Project", "click Select", "type Project = CoreProj3", "key Return", "click v");
		for (int i = 0; i < 30 && !P.Screen().Contains("[Button] CoreProj\n"); i++) Exec("scroll 100");
		string[] lines = P.Screen().Split('\n');
		int x = lines.TakeWhile(l => l != "[Button] CoreProj").Count(l => l == "[Button] x");
		Exec("click x " + (x + 1));
		Assert.True(File.Exists(dir + "~Pkg_Project.settings"));
		Assert.DoesNotContain("[Button] CoreProj\n", P.Screen());
		Pick("v");   // the archive's drop-down, below the open project list
		Pick("CoreProj");
		Assert.True(File.Exists(dir + "Pkg_Project.settings"));
	}

	// Language (SNAP3 only): the 中文 toggle of the language table renames tabs and entries.
	[Fact]
	public void ChineseNamesFollowTheLanguageToggle()
	{
		New("SNAP3", Work, null);
		RProject_Select_Language l = RPackage.This.Project.Tcp.language;
		l.Chinese.v = true;
		l.ValueChanged(l.Chinese, false);   // what the table's toggle reports
		Exec("frames 2");
		Assert.Contains("[SelectionGrid] [Project 项目]", P.Screen());
		Assert.Contains("[Label] Archive 存档", P.Screen());
	}

	// Pasted rows sorted by x, shown, typed over, copied back; GetY interpolates and extends
	// the end segments. Text with no point on any line leaves no points: the default line returns.
	[Fact]
	public void SlopePointsPasteCopyAndGetY()
	{
		USnap s = New("SNAP_2", Work, "SNAP", Slope, "click Paste Points", "type #5 = 12", "key Return");
		Assert.Equal(new[] { 0f, 12f, 20f, 30f }, s.Slope.Slope_Points.Points.Items.Select(p => ((USnap_Slope_Point)p).X.w));
		Near(5, s.Slope.GetY(16));
		Near(0, s.Slope.GetY(-5));
		Near(10, s.Slope.GetY(40));
		Exec("click Copy Points");
		Assert.Equal("0.00\t0.00\r\n12.00\t0.00\r\n20.00\t10.00\r\n30.00\t10.00\r\n\n", P.Execute("clipboard"));
		Exec(@"clipboard some\ntext", "click Paste Points", "frames 2");
		Assert.Equal(new[] { -18.8976f, 15.24f }, s.Slope.Slope_Points.Points.Items.Select(p => ((USnap_Slope_Point)p).XY.w.x));
	}

	// Phi 30 gives delta 20 and, with the factors calculated, Nq = tan^2 60 e^(pi tan 30)
	// = 18.40, Nc = (Nq - 1) / tan 30 = 30.14, Ngamma = 2 (Nq + 1) tan 30 = 22.40. Soil 2's top at
	// y = 5 cuts the slice lines under the crest and is held to the ground at the toe.
	[Fact]
	public void SoilLayersPropertiesAndSliceLines()
	{
		USnap s = New("SNAP_2", Work, "SNAP", Slope, "click Paste Points", "click Soils", "click Calc Bearing Capacity Factors",
			"type #3 = 30", "key Return", "click +", "click Soil 2", "click +", "click +", "type #1 = 0", "key Return", "type #2 = 5", "key Return",
			"type #3 = 30", "key Return", "type #4 = 5", "key Return");
		USnap_Soils_Settings_Soil soil = s.Soils.Settings.Soil(0);
		Near(20, soil.Delta.w);
		Near(Math.Tan(Math.PI / 6), soil.TanPhi, 1e-4);
		Near(18.40, soil.Nq.w);
		Near(30.14, soil.Nc.w);
		Near(22.40, soil.Ngamma.w);
		Assert.Equal(new[] { 10f, 5f }, Slice(25).SoilElevations.Select(y => (float)Math.Round(y, 3)));
		Assert.Equal(new[] { 0f, 0f }, Slice(5).SoilElevations.Select(y => (float)Math.Round(y, 3)));
		Exec("click Settings", "type #3 = 0", "key Return");
		Near(Math.PI + 2, soil.Nc.w);   // the limit at phi 0
	}

	// Each cut's excavated volume per soil (trapezoids over the slice lines times the wall
	// width), rows as increments, the last as the total; soil 2 lies below every cut.
	[Fact]
	public void SoilExcavationPerCut()
	{
		USnap s = New("LSnap", Work, "LSNAP", "click Soils", "click +", "click Soil 2", "click +", "type #1 = -40,-5", "key Return",
			"click +", "type #2 = 40,-5", "key Return", "click Supports", "click +",
			"click Soils", "click Settings", "click Calc Soil Excavation", "frames 20");
		var rows = s.Soils.Settings.SoilExcavation.Items.Cast<USnap_Soils_Excavation>().ToList();
		Assert.Equal("Total", rows.Last().ConstructionNumber.v);
		Assert.True(rows.Last().soilVolume(0).w > 0);
		Near(rows.Last().soilVolume(0).w, rows.Take(rows.Count - 1).Sum(r => r.soilVolume(0).w), 0.5);
		Assert.All(rows, r => Assert.Equal(0f, r.soilVolume(1).w));
	}

	// Water points pasted in any order, shown and copied sorted; the slice lines hold the water
	// line, kept at or under the ground.
	[Fact]
	public void WaterPointsPasteAndSliceLines()
	{
		New("SNAP_2", Work, "SNAP", Slope, "click Paste Points", "click Water", @"clipboard 30 6\n0 -1", "click Paste Points");
		Assert.Contains("[TextField] 30.00\n[TextField] 6.00", P.Screen());
		Near(-1 + 7 * 25 / 30.0, Slice(25).WaterElevation);
		Near(0, Slice(5).WaterElevation);
		Exec("click Copy Points");
		Assert.StartsWith("0.00\t-1.00\r\n30.00\t6.00\r\n", P.Execute("clipboard"));
	}

	// Each Generate button adds a launched nail linked to its own inner bar, whose bar number
	// follows its diameter; a typed bar number snaps to a size (19 mm: 19.1 mm, 286.5 mm^2).
	[Fact]
	public void NailCataloguesGenerateAndBarNumbers()
	{
		USnap s = New("LSnap", Work, "LSNAP", "click Nails", "click Standard Launched Nail", "click Launched Nail #6",
			"click Launched Nail #4", "click Fiberglass Launched Nail", "frames 4");
		var tubes = s.SoilNails.Tubes.Tubes.Items.Cast<USnap_Tubes_Tube>().ToList();
		Assert.Equal(new[] { "Standard Launched Nail 1", "Launched Nail #6 1", "Launched Nail #4 1", "Fiberglass Launched Nail 1" }, tubes.Select(t => t.ID.v));
		USnap_Bars_Bar bar4 = tubes[2].bar;
		Assert.Equal("Bar for Launched Nail #4 1", bar4.ID.v);
		Near(12.7, bar4.D_out.w);
		Near(12.7, bar4.Bolt_Bar_No.w);
		Exec("click Nails 2", "type #11 = 20", "key Return");
		USnap_Bars_Bar bar1 = s.SoilNails.Bars.Bar(0);
		Assert.Equal((19f, 19.1f), (bar1.Bolt_Bar_No.w, bar1.D_out.w));
		Near(286.5, bar1.BarArea(), 0.1);
		Assert.Equal(1.8f, s.SoilNails.Bars.factorsOfSafety.Bar_Fy_FoS.w);
	}

	// A facing row of each type makes a facing tab of its class (SNAP3 offers all four); a
	// cast-in-place facing sets its wall's bar counts from the spacing: height / hr, width / vr.
	[Fact]
	public void FacingTabsAndBarCounts()
	{
		USnap s = New("SNAP3", Work, "USnap", "click Nails", "click Tiebacks");
		Assert.Contains("[TextField] Tieback 1", P.Screen());
		Exec("click Facings", "click +", "click +", "click +", "click +", "click v 2", "click Cast-In-Place", "click v 3", "click Flexible",
			"click v 4", "click ArmorMax");
		Assert.Equal(new[] { typeof(USnap_Facing_sc), typeof(USnap_Facing_cip), typeof(USnap_Facing_Flexible), typeof(USnap_Facing_ArmorMax) },
			s.Facings.tabs.Skip(1).Select(t => t.GetType()));

		s = New("SNAP_2", Work, "SNAP", "click Facings", "click +", "click v", "click Cast-In-Place", "click Supports", "click +",
			"click Facings", "click Cast-In-Place 1", "click Bars", "type #1 = 500", "key Return", "type #4 = 20000", "key Return");
		USnap_SnWall w = s.snWalls_All.First();
		Assert.Equal(Math.Round(w.WallBase.Distance(w.WallTop) / 0.5), w.wall.H_Bars.v);
		Assert.Equal(Math.Round(w.wall.Width.w / 20), w.wall.V_Bars.v);
	}

	// A surcharge counts between X1 and X2 (10~20 kPa interpolated) at the stages of its
	// construction sequence only; an unreadable sequence is marked. A = 0.4: A_m = 0.4 (1.45 - 0.4)
	// = 0.42, K_h = 0.74 A_m (A_m / 3 in)^0.25 = 0.190 for d = 76.2 mm, A / 2 for d = 300 mm.
	[Fact]
	public void SurchargeAndSeismicCoefficients()
	{
		USnap s = New("SNAP_2", Work, "SNAP", Slope, "click Paste Points", "click Surcharge", "click +", "type #3 = 5", "key Return",
			"type #4 = 15", "key Return", "type #5 = 10~20", "key Return");
		Assert.Equal(0f, s.Surcharge.GetQ(10).y);
		Exec("type #2 = 1-40", "key Return");
		Near(15, s.Surcharge.GetQ(10).y);
		Assert.Equal(0f, s.Surcharge.GetQ(16).y);
		Near(1.5, Slice(10).Q, 0.05);
		Exec("type #2 = one", "key Return");
		Assert.Equal(0f, s.Surcharge.GetQ(10).y);
		Assert.Contains("[Error]", s.Surcharge.Point(0).ConstructionSequence.Description);

		Exec("click Seismic", "type #2 = 0.4", "key Return");
		Near(0.42, s.Seismics.Am.w, 1e-4);
		Near(0.74 * 0.42 * Math.Pow(0.42 / 3, 0.25), s.Seismics.Kh.w, 1e-3);
		Exec("type #1 = 300", "key Return");
		Near(0.2, s.Seismics.Kh.w, 1e-4);
	}

	// The minimum circle on the uniform slope (c' = 10 kPa) against the Bishop equation summed
	// by hand for that circle, F = sum (c b + W tan phi) / m_a / sum W sin a, m_a = cos a + tan phi sin
	// a / F; the seismic case adds K_h W to the drive and lowers F.
	[Fact]
	public void BishopMinimumCircleMatchesHandCheck()
	{
		USnap s = New("SNAP_2", Work, "SNAP", Slope, "click Paste Points", "click Soils", "type #4 = 10", "key Return", "click Bishop", "click Calc");
		USnap_Bishop b = s.Bishop;
		for (int i = 0; i < 200 && (b.IsCalculating || b.FoS.w == 0); i++) Exec("frames 5");
		float fs = b.FoS.w;
		V2 c = b.fs_center.w;
		double r = b.fs_radius.w, g = s.Soils.Settings.Soil(0).GammaS.w, tan = Math.Tan(33 * Math.PI / 180), drive = 0, f = 1.5;
		Func<double, double> ground = x => s.Slope.GetY((float)x), arc = x => c.y - Math.Sqrt(Math.Max(r * r - (x - c.x) * (x - c.x), 0));
		var cols = new System.Collections.Generic.List<double>();   // the last run of columns under the ground, as the code takes the slide
		double dx = 2 * r / 30000;
		for (double x = c.x - r + dx / 2; x < c.x + r; x += dx)
			if (arc(x) < ground(x)) { if (cols.Count > 0 && x - cols[cols.Count - 1] > 1.5 * dx) cols.Clear(); cols.Add(x); }
		foreach (double x in cols) drive += g * (ground(x) - arc(x)) * dx * (x - c.x) / r;
		for (int k = 0; k < 50; k++)
			f = cols.Sum(x => (10 * dx + g * (ground(x) - arc(x)) * dx * tan) / (Math.Sqrt(r * r - (x - c.x) * (x - c.x)) / r + tan * (x - c.x) / r / f)) / drive;
		Assert.InRange(fs, f * 0.98, f * 1.02);
		Assert.StartsWith(fs < 1.3 ? "[Error]" : fs < 1.5 ? "[Warning]" : "[Check]", b.FoS.Description);

		Exec("click Seismics", "click Calc");
		for (int i = 0; i < 200 && b.IsCalculating; i++) Exec("frames 5");
		Assert.True(b.UseSeismics.v && b.FoS.w < fs);
	}
}
