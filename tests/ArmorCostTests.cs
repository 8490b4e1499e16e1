using System;
using System.Linq;
using UnityPlayer;
using Xunit;

/// <summary>
/// The ArmorMax cost tab of an SN wall (its Settings and Breakdown), as a user reaches it in SNAP3: a vertical
/// wall from (0,0) to (0,6) m with no embedment and no facing, W m wide, labour at 50 $/hr.
/// </summary>
public class ArmorCostTests
{
	static void Exec(Player p, params string[] cmds)
	{
		foreach (string c in cmds)
			Assert.Equal("", p.Execute(c));
	}

	// Area = 6 m * 10 m = 60 m^2, facing time 8 hr/m^2 * 60 = 480 hr, its labour 480 * 50 = 24000 $;
	// anchors and pins 8 hr/nail each over rows * floor(W / S_H) nails; the wall's total is labour plus the
	// steel of the breakdown. Widening the wall to 20 m doubles the area and the facing time when the tab is
	// shown again.
	[Fact]
	public void CostBreakdownFollowsTheWall()
	{
		Player p = Run.Start("SNAP3");
		Exec(p, "type Project = AcJob5", "key Return", "click USnap", "click Supports", "click +", "click SN Wall 1",
			"type #4 = 0,0", "key Return", "type #5 = 0,6", "key Return", "type #9 = 10", "key Return",
			"click Settings", "type #2 = 50", "key Return", "click Breakdown");
		Assert.Contains("Wall | Nails | Slope | Checks | Vars | Design | [Settings]", p.Screen());
		USnap_SnWall w = UnityEngine.Object.FindObjectsOfType<USnap>().First().snWalls_All.First();
		USnap_ArmorMax_Cost c = w.ArmorMaxCost;
		Assert.Equal(60f, c.Breakdown.wall.WallArea.w, 3);
		Assert.Equal(480f, c.Settings.facing.TotalTime.w, 3);
		Assert.Equal(24000f, c.Settings.facing.LaborCost.w, 1);
		int n = w.nails.NailList.Length * (int)Math.Floor(10 / (float)w.nails.S_H);
		Assert.Equal(n, (int)c.Breakdown.anchors.NailCount);
		Assert.Equal(480f + 16f * n, c.Settings.materials.TotalTime.w, 2);
		Assert.Equal(c.Settings.materials.TotalLaborCost.w + c.Breakdown.totals.TotalCost.w, c.Settings.materials.TotalCost.w, 1);

		Exec(p, "click Wall", "type #9 = 20", "key Return", "click Settings");
		Assert.Equal(120f, c.Breakdown.wall.WallArea.w, 3);
		Assert.Equal(960f, c.Settings.facing.TotalTime.w, 3);
	}

	// Only the packages that offer ArmorMax show its cost tab: SNAP_2's wall has none.
	[Fact]
	public void CostTabOnlyWhereArmorMaxIsOffered()
	{
		Player p = Run.Start("SNAP_2");
		Exec(p, "type Project = AcGate", "key Return", "click SNAP", "click Supports", "click +", "click SN Wall 1");
		Assert.Contains("[Wall] | Nails | Slope | Checks | Vars\n", p.Screen().Replace("\r", ""));
	}
}
