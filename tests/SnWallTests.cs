using System;
using System.Linq;
using LorriMex;
using UnityPlayer;
using Xunit;

/// <summary>
/// The soil nail wall of SNAP as a user makes it: level ground at y = 6 m (default soil: gamma 18.85
/// kN/m^3 = 120 pcf, phi 33, delta 2/3 phi = 22, c 0, q_u 100 kPa), a shotcrete facing with the default mesh,
/// a vertical 6 m wall from (0,0) to (0,6) with 6 m nails at 15 deg, S_V = S_H = 1.5 m, C_d 0.75 m.
/// </summary>
public class SnWallTests
{
	static Player P;

	static USnap_SnWall Wall(string project, string package = "SNAP_2", params string[] more)
	{
		Player p = P = Run.Start(package);
		int k = package == "SNAP3" ? 1 : 0;   // SNAP3 shows Skip_cuts on the wall and Crop on the nails
		string[] cmds = { "type Project = " + project, "key Return", "click " + (k == 1 ? "USnap" : "SNAP"), @"clipboard -20\t6\n20\t6",
			"click Paste Points", "click Facings", "click +", "click Shotcrete 1", "click Mesh", "click Supports", "click +", "click SN Wall 1",
			"type #" + (3 + k) + " = 0,0", "key Return", "type #" + (4 + k) + " = 0,6", "key Return", "click Nails 2", "type #1 = 6", "key Return",
			"type #2 = 1.5", "key Return", "type #3 = 1.5", "key Return", "type #4 = 15", "key Return", "type #" + (5 + k) + " = 0.75", "key Return" };
		foreach (string c in cmds.Concat(more))
			Assert.Equal("", p.Execute(c));
		return UnityEngine.Object.FindObjectsOfType<USnap>().First().snWalls_All.First();
	}

	static void Near(double expected, double actual, double tol = 0.002) { Assert.InRange(actual, expected * (1 - tol) - 1e-3, expected * (1 + tol) + 1e-3); }

	// Rows C_d below the top every S_V down to the base, each nail's tension diagram from the
	// head, T_F + q_u pi D (L/100) / FS_y = 61380 N + 100 kPa pi 0.2032 m 0.06 m / 1.8 = 63.51 kN,
	// capped at the tendon's T_N = 506.7 mm^2 413.69 MPa / 1.8 = 116.46 kN, down to 0 at the tail.
	[Fact]
	public void AddedWallLaysOutItsNailsAndTheirTForces()
	{
		USnap_SnWall w = Wall("SnJob1");
		Assert.Equal(new[] { 5.25f, 3.75f, 2.25f, 0.75f }, w.nails.NailList.Items.Cast<USnap_Nails_Nail>().Select(n => (float)Math.Round(n.StartPoint.w.y, 2)));
		USnap_Nails_Nail top = w.nails.nail(0);
		Near(6 * Math.Cos(15 * Math.PI / 180), top.EndPoint.w.x);
		var rows = top.TForces.Items.Cast<USnap_Nails_Nail_TForce>().ToList();
		Near(63.51, rows[0].TForce.w);
		Assert.Equal("Punching/Flexure Failure", rows[0].FailureMode.v);
		Assert.Contains(rows, r => r.FailureMode.v == "Tendon Failure" && Math.Abs(r.TForce.w - 116.46) < 0.1);
		Assert.Equal((6f, 0f), ((float)Math.Round(rows.Last().NailDist.w, 2), rows.Last().TForce.w));
		Assert.True(top.isInstalled);
	}

	// Hand calculation (SI, per m of wall):
	// facing flexure: mesh a = 19 mm^2 * 1000 / 152.4 mm = 124.7 mm^2/m, T = a 413.69 MPa = 51575 N/m,
	//   m = T (d - T / (1.7 f'c b)) = 51575 (101.5 - 1.084) = 5179 N-m/m at nail head and midspan,
	//   T_FN = C_F (m_neg + m_pos) 8 S_H / S_V = 82863 N, T_F = 82863 / 1.35 = 61380 N (governs
	//   punching and the tendon's 116456 N);
	// t_F = F_F K_A gamma H S_H S_V = 0.5 * 0.26446 * 18.85 * 6 * 1.5 * 1.5 = 33650 N, with Coulomb
	//   K_A = cos^2 33 / (cos 22 (1 + sqrt(sin 55 sin 33 / cos 22))^2) = 0.26446;
	// block B = L cos 15 = 5.7956 m, V1 = 18.85 * 6 * B = 655.5 kN, K_a (delta = beta = 0) = 0.2948,
	//   F_T = 18.85 * 36 * 0.2948 / 2 = 100.03 kN, FS_SL = V1 tan 33 / F_T = 4.256,
	//   e = B/2 - (V1 B/2 - F_T H/3) / V1 = 0.305 m, sigma_v = V1 / (B - 2e) = 126.42 kPa,
	//   q_ult = 0.5 gamma (B - 2e) N_gamma = 0.5 * 18.85 * 5.1852 * 41.1 = 2008.6 kPa, FS_BC = 15.89;
	// displacement: 0.002 * 6 m = 12 mm, D_DEF = 1.25 (1 - tan 0) 6 = 7.5 m.
	[Fact]
	public void WallChecksMatchTheHandCalculation()
	{
		USnap_SnWall w = Wall("SnJob2", "SNAP_2", "click Checks");
		USnap_SnWall_Checks c = w.checks;
		Near(61380, c.TF.w);
		Near(33650, c.tF.w);
		Assert.StartsWith("[Check]", c.tF.Description);
		Near(4.256, c.FSsl.w);
		Near(0.3052, c.ecc.w, 0.01);
		Near(15.89, c.FSbc.w, 0.01);
		Assert.All(new REntry[] { c.FSsl, c.FSbc, c.ecc, c.V, c.M }, e => Assert.StartsWith("[Check]", e.Description));
		Near(12, w.displacement.d.w);
		Near(7.5, w.displacement.D_DEF.w);
		Near(116456, w.sc_vars3.TN.w);
		Near(5179, w.sc_vars1.mV_NEG.w);
	}

	// Seismic branch (k_h 0.125, k_v 0, A 0.25): psi = atan 0.125 = 7.125, Mononobe-Okabe
	// K_AE = 0.3706, P_AE = 18.85 * 36 * K_AE / 2 = 125.76 kN, A_m = (1.45 - A) A = 0.3,
	// P_IR = 0.5 A_m gamma H2 H = 101.79 kN, FS_SL = 655.5 tan 33 / (P_AE + P_IR) = 1.871 (min 1.1);
	// the facing and tendon take their seismic factors: T_F = 82863 / 1.1 = 75330 N.
	[Fact]
	public void SeismicChecksUseTheSeismicThrustAndFactors()
	{
		USnap_SnWall w = Wall("SnSeis", "SNAP_2", "click Seismic", "click Seismic 2", "click Supports", "click Checks");
		Near(0.3706, w.TabVars.exVars3.KAE.w);
		Near(101793, w.TabVars.exVars4.PIR.w);
		Near(1.871, w.checks.FSsl.w);
		Assert.Contains("minimum 1.1", w.checks.FSsl.Description);
		Near(75330, w.checks.TF.w);
		Near(209620 / 1.35, w.sc_vars3.TN.w);
	}

	// Cast-in-place facing (203.2 mm, default mesh, 4 studs of 22.2 mm, 413.69 MPa) over the
	// shotcrete one: T_F is the least of the temporary flexure 61380 N, the permanent flexure
	// 16 * 5184 N-m/m / 1.5 = 55297 N, punching through the studs (cone 142.9 mm deep, 249.6 mm wide:
	// 0.33 sqrt(f'c) pi 249.6 * 142.9 = 195573 N) and stud tension 4 * 387.9 mm^2 * 413.69 / 2 = 320977 N.
	[Fact]
	public void CastInPlaceFacingTakesTheLeastOfItsStrengths()
	{
		USnap_SnWall w = Wall("SnCip", "SNAP_2", "click Facings", "click List", "click +", "click v 2", "click Cast-In-Place",
			"click Cast-In-Place 1", "click Mesh", "click Studs", "click v", "click Shotcrete 1 2", "click Supports", "click Wall", "click v",
			"click Cast-In-Place 1", "click Checks");
		Assert.True(w.IsCIP);
		Near(55297, w.checks.TF.w);
		Near(195573, w.cip_vars3.VN.w);
		Near(320977, w.cip_vars3.TF_HST.w);
		Assert.StartsWith("[Check]", w.checks.fs_cip.Description);
	}

	// LRFD (GEC 7): T_max = K_A gamma H S_H S_V = 67.30 kN, T_o = T_max (0.6 + 0.2 (1.5 - 1)) = 47.11
	// kN; flexure 0.67 * 82.86 / 47.11 = 1.178; punching 0.67 * 452.07 / 47.11 = 6.43; nail tension
	// 0.56 * 506.7 mm^2 * 413.69 MPa / 67.30 = 1.744 (pullout of the whole 6 m is larger); the mesh
	// ratio 124.7 / (1000 * 101.5) = 0.123 % is under rho_min = 20 sqrt(f'c) / f_y = 0.256 %.
	[Fact]
	public void LrfdRatiosAndTheirMarks()
	{
		USnap_SnWall w = Wall("SnLrfd");
		RTab.Pkg.Project.Settings.ASD_LRDF.SetVString("LRFD_all");
		Assert.Equal("", P.Execute("click Checks"));
		USnap_SnWall_Checks c = w.checks;
		Near(47.11, w.TabVars.lrfd_Vars_1.T_o.w);
		Near(1.178, c.FlexureRatio.w);
		Near(6.43, c.PunchingRatio.w);
		Near(1.744, c.NailRatio.w);
		Assert.StartsWith("[Check]", c.NailRatio.Description);
		Near(0.1228, c.rho.w.x);
		Assert.StartsWith("[Error]", c.rho.Description);
		Near(0.2558, w.TabVars.lrfd_Vars_2.rho_min.w);
	}

	// One cut per nail row, S_V/2 below it (4.5, 3.0, 1.5, 0), then the final grade; a row's
	// nails go in the stage after its cut; a skipped cut is dug with the next one; the ground in
	// front is the lowest surface of the active walls.
	[Fact]
	public void StagedConstructionCutsAndInstallsRowByRow()
	{
		USnap_SnWall w = Wall("SnJob3", "SNAP3", "click Wall", "type #1 = 2", "key Return");
		USnap_Supports sup = w.LSnap.Supports;
		Assert.Equal(new[] { 4.5f, 3f, 1.5f, 0f, 0f }, w.cutY.Select(y => (float)Math.Round(y, 2)));
		Assert.Equal((1, 1), (w.cutI, w.nailN));
		Assert.True(w.nails.nail(0).isInstalled && !w.nails.nail(1).isInstalled);
		Near(3, sup.GetSurfaceY(-5));
		Near(6, sup.GetSurfaceY(5));

		foreach (string c in new[] { "type #3 = 1", "key Return" })
			Assert.Equal("", P.Execute(c));
		Assert.Equal("1", w.construction.SkipCuts.v);
		Assert.Equal(new[] { 1, 1, 2, 3, 4 }, w.cuts);
		Assert.Equal((2, 2), (w.cutI, w.nailN));
		Near(1.5, sup.GetSurfaceY(-5));

		foreach (string c in new[] { "type #1 = 40", "key Return" })
			Assert.Equal("", P.Execute(c));
		Near(0, sup.GetSurfaceY(-5));
		Assert.All(w.nails.NailList.Items.Cast<USnap_Nails_Nail>(), n => Assert.True(n.isInstalled));
	}

	// Take-off of the 6 m wall, 100 m wide: 4 rows x floor(100 / 1.5) = 66 columns = 264
	// nails, 264 * 6 m = 1584 m of bar, 506.7 mm^2 * 1584 m = 0.8026 m^3 of it; then a search over
	// the nail length alone, for a static factor of safety of at least 0.2, ends with a design that
	// meets it and costs no more than the original, loaded into the wall.
	[Fact]
	public void DesignTakeOffAndSearchForACheaperDesign()
	{
		USnap_SnWall w = Wall("SnDesign", "SNAP3", "click Design", "click Breakdown");
		USnap_SnWall_Design_Breakdown_Nails n = w.Design.Breakdown.nails;
		Assert.Equal((4, 66, 264), ((int)n.NailRows, (int)n.NailColumns, (int)n.NailCount));
		Near(1584, n.TotalNailLength.w);
		Near(0.8026, n.TotalNailVolume.w);

		USnap_SnWall_Design_Search s = w.Design.Search;
		s.options.L.v = true;   // a toggle drawn without text; selecting the tab again picks it up
		foreach (string c in new[] { "click Search", "click Cost", "click Search", "type #2 = 0.2", "key Return", "click Save Original" })
			Assert.Equal("", P.Execute(c));
		for (int i = 0; i < 3000 && s.actions.Method_SaveOriginal.Description != s.actions.Method_SaveOriginal.OriginalDescription; i++) P.Frame();
		Near(6, s.original.L.w);
		Assert.Equal("", P.Execute("click Search 2"));
		for (int i = 0; i < 30000 && RTab.Pkg.isRunningSupportDesignSearch; i++) P.Frame();
		P.Frame(20);
		Assert.Equal("Search", s.actions.Method_Search.Name);
		Assert.True(s.snap.FS_static.w >= 0.2f);
		Assert.True(s.snap.totalCost <= s.original.totalCost);
		Near(s.snap.L.w, w.nails.L.w);
		Assert.True(w.Design.Examples.Examples.Length >= 5);
	}

	// The ArmorMax tool starts at its licence login; the same support in the free SNAP3 on a
	// 1:2 slope, mat from x 0 to 10, anchors L 5.49 m at 20 deg every S_V 0.79 m from C_d 0.3 m down
	// the 11.18 m of ground: 14 anchors. The lowest one's tail is 4.457 m deep, its 102 x 150 mm
	// plate bears (18.85 * 4.457 * 29.4 + 0.5 * 18.85 * 0.15 * 41.1) * 0.0153 = 38.68 kN, less than
	// the connection (6895 kPa * pi 0.203^2 / 4 = 223 kN) and the mat (58.4 kN/m * 0.79 m = 46.1 kN).
	[Fact]
	public void ArmorMaxAnchorsAndTheirForces()
	{
		RPackage.isFree = false;   // as in a new process: a free package run before in this one leaves it set
		Player p = Run.Start("ArmorMax_Design_Tool");
		Assert.Contains("[Label] Login", p.Screen());
		Assert.DoesNotContain("Supports", p.Screen());

		p = P = Run.Start("SNAP3");
		foreach (string c in new[] { "type Project = SnArmorMax", "key Return", "click USnap", @"clipboard -20\t0\n0\t0\n12\t6\n20\t6",
			"click Paste Points", "click Facings", "click +", "click v", "click ArmorMax", "click Supports", "click +", "click v", "click ArmorMax",
			"click ArmorMax 1", "click v", "click ArmorMax 1 2", "frames 5" })
			Assert.Equal("", p.Execute(c));
		USnap_ArmorMax a = UnityEngine.Object.FindObjectsOfType<USnap>().First().ArmorMax_Supports_All.First();
		Assert.Equal(14, a.nails.NailList.Length);
		USnap_Nails_Nail low = a.nails.nail(13);
		Near(0.546, low.StartPoint.w.x, 0.01);
		var rows = low.TForces.Items.Cast<USnap_Nails_Nail_TForce>().ToList();
		Assert.Equal(2, rows.Count);
		Near(38.68, rows[1].TForce.w, 0.005);
		Assert.Equal("Anchor Pullout", rows[0].FailureMode.v);
		// A typed anchor length moves the tails; the forces follow at once, as reselecting the tab gives them.
		float before = a.nails.nail(0).tForce(0).TForce.w;
		Assert.Equal("", p.Execute("type #5 = 4"));
		Assert.Equal("", p.Execute("key Return"));
		float typed = a.nails.nail(0).tForce(0).TForce.w;
		Assert.True(typed < before - 1);   // a shorter anchor's tail is shallower: less plate bearing
		p.Execute("click List");
		p.Execute("click ArmorMax 1");
		Assert.Equal(a.nails.nail(0).tForce(0).TForce.w, typed);
	}

	// A typed nail spacing gives at once the head force that reselecting the tab gives (the checks' T_F
	// follows S_H S_V, so the nails' diagrams are recomputed after the checks).
	[Fact]
	public void TypedNailSpacingGivesTheForcesAtOnce()
	{
		USnap_SnWall w = Wall("SnStale");
		Assert.Equal("", P.Execute("type #2 = 1.2"));
		Assert.Equal("", P.Execute("key Return"));
		float typed = w.nails.nail(0).tForce(0).TForce.w, tF = w.checks.TF.w;
		Near(61380 * 1.5 / 1.2, tF);
		P.Execute("click Checks");
		P.Execute("click Nails 2");
		Assert.Equal(w.nails.nail(0).tForce(0).TForce.w, typed);
		Assert.Equal(w.checks.TF.w, tF);
	}

	// The report walks every tab shown, down to each wall's checks, with their marks
	// coloured as in the program's other reports.
	[Fact]
	public void ReportHasEachWallsChecksWithTheirMarks()
	{
		USnap_SnWall w = Wall("SnReport", "SNAP_2", "click Checks", "click Report", "click Report 2", "frames 100");
		string html = System.IO.File.ReadAllText(RFile.ProjectPath + w.LSnap.Report.tabName + "/Report.html");
		Assert.Contains("Supports - SN Wall 1 - Checks", html);
		Assert.Contains("#9999FF\"> Estimated nail head service load", html);
		Assert.False(w.LSnap.Report.isBuildingReport);
	}
}
