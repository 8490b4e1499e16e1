/*
 * Solves a random traveling-salesman tour by simulated annealing and draws the tour as line
 * segments on the tab's axes. Run places the cities with a fixed seed and starts Order_Coroutine.
 * For each proposed move, the coroutine picks indices into the shared array n, prices the move
 * with trncst or revcst, accepts it through metrop, and applies it with trnspt or reverse. The
 * cost call must come before its apply call for the same n, because the cost functions fill in the
 * neighbour indices that the apply functions read. After each temperature step the path length and
 * drawing are refreshed and one frame is yielded. An optional river penalty adds a cost to every
 * tour edge whose ends lie on opposite sides of x = 0.5.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LorriMex;

[Serializable]
[RAtt(
	ERAtt.Name, "Annealing", 
	ERAtt.Description, "Simulated annealing tab (click tab to hide or show user interface)"
)]
public class Annealing : RTab {
    /// <summary>
    /// Nested tab holding the traveling salesman problem.
    /// </summary>
    public TravelingSalesman travelingSalesman;
}

/// <summary>
/// Each field carrying an RAtt attribute declares a named entry with a description and a default
/// value.
/// </summary>
[Serializable]
[RAtt(
	ERAtt.Name, "Traveling Salesman", 
	ERAtt.Description, "Traveling salesman problem (click tab to hide or show user interface)"
)]
public class TravelingSalesman : RTab {
	[RAtt(ERAtt.Name, "City #", ERAtt.Description, "Number of cities", ERAtt.Val, 100)]
	public REntryInt NumberOfCities;
	
	/// <summary>
	/// Added once for each tour edge that crosses x = 0.5, both in the initial path and in every
	/// move cost; a negative value makes crossing cheaper.
	/// </summary>
	[RAtt(ERAtt.Name, "River Penalty", ERAtt.Description, "Penalty for crossing river, 0.5 penalty, -0.05 reward", ERAtt.Val, 0)]
	public REntryFloat RiverPenalty;

	[RAtt(ERAtt.Name, "Path Length", ERAtt.Description, "Length of travel path", ERAtt.Val, 0, ERAtt.ReadOnly, ERAtt.Unit, "m", ERAtt.Format, "0.00")]
	public REntryFloat PathLength;
	
	/// <summary>
	/// City positions, each coordinate drawn by RRandom.Float in Run.
	/// </summary>
	private V2[] cities = null;
	/// <summary>
	/// The tour as a permutation of city indices: iorder[i] is the i-th city visited, and the last
	/// city links back to the first.
	/// </summary>
	private int[] iorder = null;
	
	// method entries
	[RAtt(ERAtt.Name, "Run", ERAtt.Description, "Run simulated annealing")]
	public REntryMethod Method_Run;
	
	/// <summary>
	/// Pool of drawn segments reused between redraws: one per tour edge plus one for the river when
	/// it is shown.
	/// </summary>
	private List<GameObject> lines = new List<GameObject>();
	
	/// <summary>
	/// Tour lines follow the tab's selection, and selecting the tab also recomputes the axes, which
	/// redraws the graph.
	/// </summary>
	public override void SelectionChanged(bool selected) {
		foreach (var line in lines) {
			line.Active(selected);
		}
		if (selected) {
			Axes.gameObject.Active(selected);
			CalcAxis();
		}
		base.SelectionChanged(selected);
	}
	
	/// <summary>
	/// Does nothing while loading, starting or unselected, because the axes belong to the selected
	/// tab.
	/// </summary>
	public override void CalcAxis() {
		// depends on value, updated
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected()) {
			return;
		}
		// A fixed world box with a value range of 0 to 1 on both axes, so the square the cities
		// fill covers the plot.
		Axes.minw = new V3(-7, -11f, -0.2f);
		Axes.maxw = new V3(8, 0, -0.2f);
		Axes.minv = new V3(0, 0, -0.2f);
		Axes.maxv = new V3(1, 1, -0.2f);
		Axes.minv2 = Axes.maxv2 = V3.zero;
		Axes.xTitle = "X";
		Axes.yTitle = "Y";
		Axes.xUnit = Axes.yUnit = "m";
		Axes.xTitle2 = Axes.yTitle2 = null;
		Axes.Calc_XYAxis(this);
		CalcGraph();
	}
	
	/// <summary>
	/// Reuses pool entries in order, with l counting the entries used so far; each DrawLine call
	/// receives the existing entry (null for a new slot), and its result is stored back.
	/// </summary>
	public void CalcGraph() { 
		var selected = IsSelected();
		if (cities == null) {
			return;			
		}
		int count = cities.Length;
		int l = 0;
		float width = 0.1f;
		for (int i = 0; i < count; i++) {
			if (l == lines.Count) {
				lines.Add(null);
			}
			// Edge i joins iorder[i] to iorder[(i + 1) % count], so the final edge closes the
			// loop.
			var a = Axes.ToGlobalXY(cities[iorder[i]]).ToV3XY - V3.ZAxis * 0.2f;
			var b = Axes.ToGlobalXY(cities[iorder[(i + 1) % count]]).ToV3XY - V3.ZAxis * 0.2f;
			lines[l] = Pkg.DrawLine(lines[l], transform, a, b, width, RColor.Brown, 0);
			l++;
		}
		// The river is drawn as the vertical line x = 0.5 from y = 0 to 1, set at a depth slightly
		// different from the tour lines.
		if (RiverPenalty != 0) {
			if (l == lines.Count) {
				lines.Add(null);
			}
			var a = Axes.ToGlobalXY(new V2(0.5f, 0)).ToV3XY - V3.ZAxis * 0.19f;
			var b = Axes.ToGlobalXY(new V2(0.5f, 1)).ToV3XY - V3.ZAxis * 0.19f;
			lines[l] = Pkg.DrawLine(lines[l], transform, a, b, width, Color.blue, 0);
			l++;
		}
		// Entries beyond those drawn this time are destroyed, for example after the city count
		// drops from 100 to 50 or the penalty is set to 0.
		for (int i = lines.Count - 1; i >= l; i--) {
			GameObject.Destroy(lines[i]);
			lines.RemoveAt(i);
		}
	}
	
	
    
	/// <summary>
	/// The fixed seed 4321 gives the same city layout for a given city count on every run, and the
	/// starting tour visits cities in index order.
	/// </summary>
	public void Run() {
		RRandom.Randomize(4321);
		cities = cities.SetLength((int) NumberOfCities);
		iorder = iorder.SetLength((int) NumberOfCities);
		for (int i = 0; i < cities.Length; i++) {
			cities[i] = new V2(RRandom.Float(), RRandom.Float());
			iorder[i] = i;
		}
		// Reseeding without an argument lets the search itself differ between runs.
		RRandom.Randomize();
		StartCoroutine(Order_Coroutine());
	}
	
	/// <summary>
	/// Scratch indices into iorder shared across calls: n[0] and n[1] end the chosen segment, and
	/// the cost functions fill the rest.
	/// </summary>
	private int[] n = new int[6];
	
	/// <summary>
	/// Metropolis rule: an improvement is always accepted, and a worse move is accepted with
	/// probability exp(-de / t); de = 0.1 gives about 0.82 at t = 0.5 but about 0.14 at t = 0.05.
	/// </summary>
	private bool metrop(float de, float t) {
		return de < 0 || 
			RRandom.Float() < (-de / t).Exp();
	}
	
	/// <summary>
	/// path is computed once in full and then kept up to date by adding the de of each accepted
	/// move.
	/// </summary>
	private IEnumerator Order_Coroutine() {
		const float TFACTR = 0.9f;
		float path = 0;
		float t = 0.5f;
		int ncity = cities.Length; 
		// Each temperature allows up to nover trials and ends early after nlimit accepted moves.
		// Over 100 steps t falls from 0.5 by a factor of 0.9 each step, to about 1.3e-5. Three or
		// fewer cities have one tour only, so no trial is made for them.
		int nover = ncity < 4 ? 0 : 100 * ncity, nlimit = 10 * ncity; 
		int i;
		for (i = 0; i < ncity; i++) {
			path += cities[iorder[i]].Distance(cities[iorder[(i + 1)%ncity]]);
		}
		path += GetRiverPenalty();
		PathLength.w = path;
		float de;
		bool ans;
		// Up to 100 temperature steps; each one redraws the tour and yields a frame so the display
		// can update.
		for (int j = 0; j < 100; j++) {
			int nsucc = 0;
			for (int k = 0; k < nover; k++) {
				int nn;
				// Bumping n[1] past n[0] gives two distinct positions. nn counts the cities
				// outside the segment n[0]..n[1]. At least two are required, so fewer than four
				// cities could never leave this loop.
				do {
					n[0] = RRandom.Int(0, ncity - 1);
					n[1] = RRandom.Int(0, ncity - 2);
					if (n[1] >= n[0]) {
						n[1]++;
					}
					// Example with ncity = 10, n[0] = 7, n[1] = 3: the segment wraps as
					// 7,8,9,0,1,2,3, and nn = (7 - 3 + 9) % 10 = 3 counts the outside cities 4, 5
					// and 6.
					nn = (n[0] - n[1] + ncity - 1) % ncity;
				} while (nn < 2);
				// Half the trials move the segment elsewhere in the tour, and half reverse it in
				// place.
				if (RRandom.Float() < 0.5f) { 
					// n[2] steps forward from n[1] into the cities outside the segment, wrapping
					// at ncity; the segment will be reinserted after it.
					n[2] = n[1] + RRandom.Int(1, nn.Abs() - 1);
					n[2] = n[2] % ncity;
					de = trncst();
					ans = metrop(de, t);
					if (ans) {
						nsucc++;
						// Adding de keeps path equal to the tour length without a full recount.
						path += de; 
						trnspt();
					}
				} else { 
					de = revcst(); 
					ans = metrop(de, t); 
					if (ans) { 
						nsucc++; 
						path += de; 
						reverse(); 
					} 
				}
				if (nsucc >= nlimit) {
					break;
				}
			}
			// The early stop at nlimit successes still reaches this refresh for the temperature.
			PathLength.w = path;
			CalcGraph();
			yield return null;
			t *= TFACTR;
			// The run ends once a whole temperature step accepts no move; the cooling has already
			// been applied by then.
			if (nsucc == 0) {
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Prices moving segment n[0]..n[1], in its current order, to sit between n[2] and n[3]; n[4]
	/// is the city before the segment and n[5] the city after it. The edges n1–n5, n0–n4 and n2–n3
	/// are removed, and n2–n0, n1–n3 and n4–n5 are added.
	/// </summary>
	private float trncst() {
		V2[] xx = null;
		xx = xx.SetLength(6);
		int ncity = cities.Length;
		n[3] = (n[2] + 1) % ncity;
		n[4] = (n[0] + ncity - 1) % ncity;
		n[5] = (n[1] + 1) % ncity;
		for (int i = 0; i < 6; i++) {
			xx[i] = cities[iorder[n[i]]];
		}
		// Each edge term carries its own river penalty, so de matches the way path was first
		// computed.
		var de = -xx[1].Distance(xx[5]) - GetRiverPenalty(xx[1], xx[5]);
		de -= xx[0].Distance(xx[4]) + GetRiverPenalty(xx[0], xx[4]);
		de -= xx[2].Distance(xx[3]) + GetRiverPenalty(xx[2], xx[3]);
		de += xx[0].Distance(xx[2]) + GetRiverPenalty(xx[0], xx[2]);
		de += xx[1].Distance(xx[3]) + GetRiverPenalty(xx[1], xx[3]);
		de += xx[4].Distance(xx[5]) + GetRiverPenalty(xx[4], xx[5]);
		return de;
	}
	
	// crosses in X-axix middle, at 0.5
	private bool crossRiver(V2 a, V2 b) {
		// The product is negative only when the ends lie on opposite sides; an end exactly at 0.5
		// gives zero and does not count as a crossing.
		return (a.x - 0.5f) * (b.x - 0.5f) < 0;
	}
	
	private float GetRiverPenalty(V2 a, V2 b) {
		return crossRiver(a, b) ? RiverPenalty.w : 0;
	}
	
	/// <summary>
	/// Whole-tour penalty, used only for the starting path; it returns 0 when the penalty is 0.
	/// </summary>
	private float GetRiverPenalty() {
		float retVal = 0;
		if (RiverPenalty != 0) {
			int n = cities.Length;
			for (int i = 0; i < n; i++) {
				retVal += GetRiverPenalty(cities[iorder[i]], cities[iorder[(i + 1) % n]]);
			}
		}
		return retVal;
	}
	
	/// <summary>
	/// Rebuilds the order as segment n[0]..n[1], then n[3]..n[4], then n[5]..n[2], which together
	/// cover every city once. Example with ncity = 10, n = 2,4,7: n[3] = 8, n[4] = 1, n[5] = 5,
	/// giving 2,3,4, 8,9,0,1, 5,6,7.
	/// </summary>
	private void trnspt() {
		int ncity = iorder.Length;
		int[] jorder = null;
		jorder = jorder.SetLength(ncity);
		int m1 = (n[1] - n[0] + ncity) % ncity;
		int m2 = (n[4] - n[3] + ncity) % ncity; 
		int m3 = (n[2] - n[5] + ncity) % ncity;
		int l = 0;
		for (int i = 0; i <= m1; i++) {
			int k = (i + n[0]) % ncity;
			jorder[l++] = iorder[k];
		}
		for (int i = 0; i <= m2; i++) {
			int k = (i + n[3]) % ncity;
			jorder[l++] = iorder[k];
		}
		for (int i = 0; i <= m3; i++) {
			int k = (i + n[5]) % ncity;
			jorder[l++] = iorder[k];
		}
		for (int i = 0; i < ncity; i++) {
			iorder[i] = jorder[i];
		}
	}
	
	/// <summary>
	/// Length change from reversing segment n[0]..n[1]. The edges into n[0] and out of n[1] are
	/// swapped for the crossed pair, each with its river penalty.
	/// </summary>
	private float revcst() {
		// n[2] is the city before the segment and n[3] the one after it; reversal turns edges
		// n0–n2 and n1–n3 into n0–n3 and n1–n2.
		V2[] xx = new V2[4];
		int ncity = cities.Length;
		n[2] = (n[0] + ncity - 1) % ncity;
		n[3] = (n[1] + 1) % ncity;
		for (int i = 0; i < 4; i++) {
			xx[i] = cities[iorder[n[i]]];
		}
		float de = - xx[0].Distance(xx[2]) - GetRiverPenalty(xx[0], xx[2]);
		de -= xx[1].Distance(xx[3]) + GetRiverPenalty(xx[1], xx[3]);
		de += xx[0].Distance(xx[3]) + GetRiverPenalty(xx[0], xx[3]);
		de += xx[1].Distance(xx[2]) + GetRiverPenalty(xx[1], xx[2]);
		return de;
	}
	
	/// <summary>
	/// Swaps pairs from both ends inward, wrapping round the tour. With ncity = 10, n[0] = 8 and
	/// n[1] = 1, the segment holds 4 cities, so nn = 2 and positions 8↔1 and 9↔0 are swapped.
	/// </summary>
	private void reverse() {
		int ncity = iorder.Length;
		int nn = (1 + ((n[1] - n[0] + ncity) % ncity))/2;
		for (int j = 0; j < nn; j++) {
			int k = (n[0] + j) % ncity;
			int l = (n[1] - j + ncity) % ncity;
			iorder.Swap(k, l);
		}
	}
}
