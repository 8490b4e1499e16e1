/*
 * Holds the list of soil layers and the settings that act on all of them, and computes per-layer
 * results on request. Saving any value recomputes bearing capacity factors for every layer, after
 * first keeping the four equation choices mutually exclusive. The excavation calculation runs as a
 * coroutine that, for each construction cut, sets the supports' construction number and waits for
 * the end of the frame. It then integrates removed soil depth along the slice lines times the
 * active wall width, and finally turns the cumulative rows into per-cut amounts. Lookup helpers
 * find layers by index, by point or by extreme property values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using LorriMex;

[Serializable]
		[RAtt(
			ERAtt.Name, "Settings",
			ERAtt.Description, "Soil specifications"
		)]
public class USnap_Soils_Settings : RTab {

	[RAtt(
		ERAtt.Name,			"Calc Bearing Capacity Factors",
		ERAtt.Description,	"Automatically calculate bearing capacity factors assuming flat downslope",
		ERAtt.Val,			false
	)]
	public REntryBool CalcBearingCapacity;

	/// <summary>
	/// The four equation toggles stay hidden because ShowBearingCapacityEquations always returns
	/// false.
	/// </summary>
	[RAtt(
		ERAtt.Name,			"Terzaghi",
		ERAtt.Description,	"Calculate bearing capacity factors using Terzaghi equations",
		ERAtt.Val,			false,
		ERAtt.ShowIf,		"ShowBearingCapacityEquations", true
	)]
	public REntryBool Terzaghi;

	[RAtt(
		ERAtt.Name,			"Meyerhof",
		ERAtt.Description,	"Calculate bearing capacity factors using Meyerhof equations",
		ERAtt.Val,			false,
		ERAtt.ShowIf,		"ShowBearingCapacityEquations", true
	)]
	public REntryBool Meyerhof;

	[RAtt(
		ERAtt.Name,			"Hansen",
		ERAtt.Description,	"Calculate bearing capacity factors using Hansen equations",
		ERAtt.Val,			false,
		ERAtt.ShowIf,		"ShowBearingCapacityEquations", true
	)]
	public REntryBool Hansen;

	[RAtt(
		ERAtt.Name,			"Vesic",
		ERAtt.Description,	"Calculate bearing capacity factors using Vesic equations",
		ERAtt.Val,			false,
		ERAtt.ShowIf,		"ShowBearingCapacityEquations", true
	)]
	public REntryBool Vesic;

	[RAtt(
		ERAtt.Name,			"Soils",
		ERAtt.Description,	"Soil properties"
	)]
	public REntryList Soils;

	/// <summary>
	/// Switched on by the excavation calculation so the results list is displayed.
	/// </summary>
	public bool Show_SoilExcavation;
	[RAtt(
		ERAtt.Name,			"Soil Excavation Totals",
		ERAtt.Description,	"Total volume of soil excavation after corresponding staging cut",
		ERAtt.CanAddItems,			false,
		ERAtt.ShowIf,		"Show_SoilExcavation",		true
	)]
	public REntryList SoilExcavation;

	[RAtt(
		ERAtt.Name,			"All Cuts",
		ERAtt.Description,	"Include soil excavation volumes from all construction sequences",
		ERAtt.Val,			true,
		ERAtt.ShowIf,		"Show_Method_CalcSoils",		true
	)]
	public REntryBool AllCuts;

	[RAtt(
		ERAtt.Name,			"Calc Soil Excavation",
		ERAtt.Description,	"Calculate soil excavation for each construction cut after entering supports",
		ERAtt.ShowIf,		"Show_Method_CalcSoils",		true
	)]
	public REntryMethod Method_CalcSoils;

	public USnap_Soils_Settings() {
	}



	public bool ShowBearingCapacityEquations {
		get {
			return false;
		}
	}



	/// <summary>
	/// Bounds-checked: an index below 0 or at or past Soils.Length yields null instead of throwing.
	/// </summary>
	public USnap_Soils_Settings_Soil Soil(int i) {
		return i >= 0 && i < Soils.Length ? (USnap_Soils_Settings_Soil)Soils[i] : null;
	}

	/// <summary>
	/// Null when the list or its items are missing, or when i is at or past the item count.
	/// </summary>
	public USnap_Soils_Excavation soilExcavation(int i) {
		return SoilExcavation == null || SoilExcavation.Items == null || i >= SoilExcavation.Items.Count ? null : SoilExcavation.Items[i] as USnap_Soils_Excavation;
	}

	/// <summary>
	/// Hides the AllCuts option and the excavation button when the package is SNAP_2.
	/// </summary>
	public bool Show_Method_CalcSoils { get {
		return !(Pkg.Package == ERPackage.SNAP_2);
	}}

	public void CalcSoils(){
		StartCoroutine(CalcSoils_Coroutine());
	}

	/// <summary>
	/// With AllCuts the range runs from cut 1 to the largest last-cut value among active walls.
	/// Otherwise it covers only the Bishop construction number: number 3 gives cutI0 2 and cutN 3,
	/// which is a single row labelled Total.
	/// </summary>
	public IEnumerator CalcSoils_Coroutine() {
		Show_SoilExcavation = true;

		var cutI0 = 0;
		var cutN = 0;
		if (AllCuts) {

			foreach (var tab in LSnap.Supports.tabs) {
				if (tab is USnap_SnWall) {
					var snWall = tab as USnap_SnWall;
					if (snWall.isWallActive && snWall.cuts.Length > 0) {
						RMath.SetMax(ref cutN, snWall.cuts[snWall.cuts.Length-1]);
					}
				}
			}
		}
		else {
			cutI0 = (int)LSnap.Bishop.ConstructionNumber-1;
			cutN = cutI0+1;
		}
		var soilN = LSnap.Soils.Settings.Soils.Length;

		// Rows are appended in loop order, so row k holds cut cutI0+k+1; the subtraction pass
		// below indexes rows by i and therefore matches only when cutI0 is 0.
		SoilExcavation.Items.Clear();
		for (var i = cutI0; i < cutN; i++) {
			var cutI = i+1;
			var cut = SoilExcavation.AppendNewRowItem(this, true) as USnap_Soils_Excavation;
			cut.ConstructionNumber.v = ""+cutI;
			if (i == cutN-1) {
				cut.ConstructionNumber.v = "Total";
			}

			// Setting the supports' construction number with save moves the model to this cut, and
			// the yield lets that frame finish before the slice elevations are read.
			LSnap.Supports.Settings.ConstructionNumber.v = cutI;
			LSnap.Supports.Settings.ValueChanged(LSnap.Supports.Settings.ConstructionNumber, null, true);

			yield return new WaitForEndOfFrame();

			// The width comes from the last active wall, in tab order, whose first cut is at or
			// before this cut; if none qualifies, w stays 0 and every volume for this cut is 0.
			var w = 0.0f;
			foreach (var tab in LSnap.Supports.tabs) {
				if (tab is USnap_SnWall) {
					var snWall = tab as USnap_SnWall;
					if (snWall.isWallActive && snWall.cuts.Length > 0 && snWall.cuts[0] <= cutI) {
						w = (float)snWall.wall.Width;
					}
				}
			}

			// Only slots below the soil count are shown; the remaining ones up to twenty are
			// hidden.
			for (int soilI = 0; soilI < 20; soilI++) {

				cut.set_Show_SoilVolume(soilI, (soilI < soilN));
			}

			for (int soilI = 0; soilI < soilN; soilI++) {
				var aSoil = LSnap.Soils.Settings.Soil(soilI);

				CalcSoilVolume(i, cutN, cut.soilVolume(soilI), w, soilI, aSoil);
			}
		}

		// Converts cumulative volumes into per-cut amounts, running downward so that each row
		// subtracts a predecessor that is still cumulative. The first row and the last, labelled
		// Total, stay cumulative. Example with cumulative 10, 25 and 40 for three cuts: only row 1
		// changes, to 15, and Total stays 40. With a single cut the loop does not run.
		for (int i = cutN-2; i > cutI0; i--) {
			for (int soilI = 0; soilI < soilN; soilI++) {
				this.soilExcavation(i).soilVolume(soilI).w -= this.soilExcavation(i-1).soilVolume(soilI).w;
			}
		}
		Show_SoilExcavation = true;

		RebuildGui = true;
	}
	/// <summary>
	/// Trapezoidal sum over adjacent slice lines. The depth at each line is SoilElevations0 minus
	/// SoilElevations for this soil, clamped at 0, and each strip adds the average depth times the
	/// slice spacing dx times w. Example: depths 2 and 1, dx 0.5 and w 10 give 1.5 × 0.5 × 10 = 7.5
	/// m^3. Fewer than two slice lines give 0.
	/// </summary>
	void CalcSoilVolume(int i, int cutN, REntryFloat cutSoilVolume, float w, int soilI, USnap_Soils_Settings_Soil aSoil) {

		cutSoilVolume.Name = aSoil.SoilName;

		var V = 0.0f;

		for (int sliceI = 1; sliceI < LSnap.SliceLines.Count; sliceI++) {
			var slice0 = LSnap.SliceLines[sliceI-1];
			var slice = LSnap.SliceLines[sliceI];

			var h0 = RMathExtensions.Max(slice0.SoilElevations0[soilI] - slice0.SoilElevations[soilI], 0);
			var h = RMathExtensions.Max(slice.SoilElevations0[soilI] - slice.SoilElevations[soilI], 0);

			var hAvg = RMathExtensions.Average(h0, h);

			if (hAvg > 0) {
				V += hAvg * LSnap.SliceLines.dx * w;
			}
		}

		cutSoilVolume.w = V;
	}

	public USnap_Soils soils {
		get {
			return ParentTab as USnap_Soils;
		}
	}

	public USnap LSnap {
		get {
			return soils == null ? null : soils.LSnap;
		}
	}

	public USnap_Scene Scene {
		get {
			return LSnap == null ? null : LSnap.Scene;
		}
	}

	/// <summary>
	/// Returns the first unused name of the form "Soil N", starting at 1. With Soil 1 and Soil 2
	/// taken, the suffix moves to 2 and then 3, and "Soil 3" is returned.
	/// </summary>
	public string GetNewID() {
		var name = "Soil";
		var suffix = " 1";
		var i = 2;
		while (Soils.Items.FirstOrDefault(a => ((USnap_Soils_Settings_Soil)a).SoilName == name+suffix) != null) {
			suffix = " "+i++;
		}
		return name+suffix;
	}

	public IEnumerator GetEnumerator() {
		return Soils.GetEnumerator();
	}

	/// <summary>
	/// Starting from soil 0, steps to each following layer while that layer's GetY at p.x lies
	/// above p.y, and returns the last layer passed. Example: layer 1 at 5 and layer 2 at 2 with
	/// p.y 3 gives layer 1. Returns null only when there are no soils.
	/// </summary>
	public USnap_Soils_Settings_Soil GetSoilLayerAt(V2 p) {
		var aSoil = Soil(0);
		if (aSoil == null) {
			return null;
		}
		var i = 1;
		while (i < Soils.Length && Soil(i).GetY(p.x) > p.y) {
			aSoil = Soil(i);
			i++;
		}
		return aSoil;
	}

	/// <summary>
	/// Enumerable.Min and Max throw on an empty sequence, so this and the next three helpers need
	/// at least one soil.
	/// </summary>
	public float GetMin_qu() {
		return Soils.Items.Min(a => ((USnap_Soils_Settings_Soil)a).qu.w);
	}

	public float GetMinPhi() {
		return Soils.Items.Min(a => ((USnap_Soils_Settings_Soil)a).Phi.w);
	}

	public float GetMaxGamma() {
		return Soils.Items.Max(a => ((USnap_Soils_Settings_Soil)a).GammaS.w);
	}

	public float GetMinGamma() {
		return Soils.Items.Min(a => ((USnap_Soils_Settings_Soil)a).GammaS.w);
	}

	/// <summary>
	/// Scans from startIndex and keeps the soil each time RMath.SetMin reports a new minimum Phi;
	/// returns null when startIndex is at or past the soil count.
	/// </summary>
	public USnap_Soils_Settings_Soil GetMinPhiSoil(int startIndex = 0) {
		USnap_Soils_Settings_Soil minSoil = null;
		var minPhi = Mathf.Infinity;

		for (int i = startIndex; i < Soils.Length; i++) {
			if (RMath.SetMin(ref minPhi, Soil(i).Phi)) {
				minSoil = Soil(i);
			}
		}
		return minSoil;
	}

	public override void UpdateGui() {
		base.UpdateGui();

		// Guarantees one layer once a project is selected: an empty list gets a row named "Soil
		// 1", and its texture change is raised with save set.
		if (Pkg.tcp.ProjectSelected && Soils.Length == 0) {
			Soils.AppendNewRowItem(this, true);
			var aSoil = Soil(0);
			aSoil.SoilName.v = "Soil 1";
			aSoil.ValueChanged(aSoil.SoilTexture, null, true);
		}
	}

	public void CalcSoilMeshes() {
		foreach (USnap_Soils_Settings_Soil soil in Soils) {
			soil.CalcSoilMesh();
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		// The four equation flags act as one choice: saving one of them inverts that flag's value
		// and clears the other three before the factors are recalculated.
		if (save && (entry == Terzaghi || entry == Meyerhof || entry == Hansen || entry == Vesic)) {
			EntrySelected(entry);
		}
		if (save) {
			CalcBearingCapacityFactors();
		}
		base.ValueChanged(entry, prevVal, save);
	}

	void EntrySelected(REntry bearingCapacityEquation) {
		Terzaghi.v = bearingCapacityEquation == Terzaghi ? !Terzaghi : false;
		Meyerhof.v = bearingCapacityEquation == Meyerhof ? !Meyerhof : false;
		Hansen.v = bearingCapacityEquation == Hansen ? !Hansen : false;
		Vesic.v = bearingCapacityEquation == Vesic ? !Vesic : false;
	}

	public void CalcBearingCapacityFactors() {
		foreach (USnap_Soils_Settings_Soil soil in Soils) {
			soil.CalcBearingCapacityFactors();
		}
	}

	public override void DrawGui2() {
		base.DrawGui2();
		foreach (USnap_Soils_Settings_Soil soil in Soils) {
			soil.DrawGui2();
		}
	}

	public override void Load() {
		// Existing soil tabs are disabled and the list is emptied, so base Load starts from no
		// items.
		foreach (RTab tab in Soils.Items) {
			tab.enabled = false;
		}
		Soils.Items.Clear();
		base.Load();
	}
}
