using System.Linq;
using UnityPlayer;
using Xunit;

/// <summary>
/// Global stability (USnap_Bishop) of a 6 m vertical cut in level ground at y = 6 m (default soil
/// gamma 18.85 kN/m^3, phi 33, typed c' = 10 kPa, no water), held by an SN wall from (0,0) to (0,6)
/// with nails at 15 deg, S_V = S_H = 1.5 m, C_d 0.75 m.
/// </summary>
public class BishopNailTests
{
	static Player P;
	static void Exec(params string[] cmds) { foreach (string c in cmds) Assert.Equal("", P.Execute(c)); }

	// Runs the search on the cut (L = 0: the bare cut typed as slope points) and returns the Bishop
	// tab's minimum and the wall's own.
	static (float, float) Fs(string project, float L)
	{
		P = Run.Start("SNAP_2");
		Exec("type Project = " + project, "key Return", "click SNAP", L > 0 ? @"clipboard -20\t6\n20\t6" : @"clipboard -20\t0\n0\t0\n0.01\t6\n20\t6",
			"click Paste Points", "click Soils", "type #4 = 10", "key Return");
		if (L > 0)
			Exec("click Facings", "click +", "click Shotcrete 1", "click Mesh", "click Supports", "click +", "click SN Wall 1",
				"type #3 = 0,0", "key Return", "type #4 = 0,6", "key Return", "click Nails 2", "type #1 = " + L, "key Return",
				"type #2 = 1.5", "key Return", "type #3 = 1.5", "key Return", "type #4 = 15", "key Return", "type #5 = 0.75", "key Return");
		Exec("click Bishop", "click Calc");
		USnap s = RPackage.LSnap;
		for (int i = 0; i < 200 && (s.Bishop.IsCalculating || s.Bishop.FoS.w == 0); i++) Exec("frames 5");
		Assert.Equal("(no errors)\n", P.Execute("log"));   // the level ground's one-row grid once broke BuildMesh2D
		return (s.Bishop.FoS.w, L > 0 ? s.snWalls_All.First().circle_fs : 0);
	}

	// Nails add their available force where they cross the circle (the T-force diagram at L_fail, per
	// S_H) to the resisting side, so the factor is above the bare cut's and grows with nail length
	// until the head side (facing, tendon) governs. With no water typed, the floor under the cut is
	// dry: the water fallback once sat at the original ground, 6 m above the cut's toe.
	[Fact]
	public void NailsRaiseTheFactorOfSafetyWithTheirLength()
	{
		float bare = Fs("BnBare", 0).Item1;
		Assert.InRange(bare, 0.5f, 1f);   // Culmann: a 6 m vertical cut stands only to about 3.9 m
		float last = bare;
		foreach (float L in new[] { 3f, 6f, 9f })
		{
			(float fs, float wall) = Fs("BnL" + L, L);
			Assert.True(fs > last, "L " + L + ": " + fs + " after " + last);
			Assert.Equal(fs, wall, 2);   // the minimum circle runs through the wall
			last = fs;
		}
	}
}
