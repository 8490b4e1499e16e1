/*
 * Presents the soil layers as a tab that holds one points tab for each layer after the first, and
 * keeps those tabs in step with the Settings soil list. DrawGui2 compares the tab count with the
 * soil count on each draw. On a mismatch, RebuildTabs reuses existing points tabs by soil name,
 * clones a template for new layers and destroys tabs whose soil is gone. SelectionChanged
 * refreshes every layer point's sphere and switches the parent USnap's 2D view along with the
 * selection.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using LorriMex;

[Serializable]
		[RAtt(
			ERAtt.Name, "Soils",
			ERAtt.Description, "Soil specifications"
		)]
public class USnap_Soils : RTab {

	public USnap_Soils_Settings Settings;

	public USnap_Soil_Points soilPoints;

	/// <summary>
	/// Starts true so the first DrawGui2 builds the per-soil tabs; RebuildTabs clears it when done.
	/// </summary>
	bool rebuildTabs = true;

	public USnap_Soils() {
	}

	public override void ResetTabMenu() {
		rebuildTabs = true;
		base.ResetTabMenu();
	}

	public void RebuildTabs() {
		// The first tab stays in place and is left out of the reuse pool; anything still in
		// oldTabs after matching is destroyed at the end.
		var oldTabs = tabs.ToList();
		oldTabs.RemoveAt(0);

		tabs.RemoveRange(1, tabs.Count - 1);
		// Starts at 1, so soil 0 gets no points tab. A matched tab leaves the pool, so of two
		// soils with the same name only the first reuses a tab and the second gets a fresh clone.
		for (int soilI = 1; soilI < Settings.Soils.Length; soilI++) {

			USnap_Soil_Points aSoilPoints = null;
			var soil = Settings.Soil(soilI);

			var oldTab = oldTabs.FirstOrDefault(a => a.Name == soil.SoilName.v);
			if (oldTab != null) {
				aSoilPoints = (USnap_Soil_Points)oldTab;
				oldTabs.Remove(oldTab);
			}
			else {
				// The template is found once and cached in soilPoints, trying in order the package
				// USnap's Soils tab, children of the package, children of USnap, then
				// Pkg.SoilPoints.
				if (soilPoints == null) {
					if (RPackage.LSnap == null) {
						RPackage.LSnap = Pkg.GetComponentInChildren<USnap>();
					}
					soilPoints = RPackage.LSnap.Soils.soilPoints;
				}
				if (soilPoints == null) {
					soilPoints = Pkg.GetComponentInChildren<USnap_Soil_Points>();
				}
				if (soilPoints == null) {
					soilPoints = RPackage.LSnap.GetComponentInChildren<USnap_Soil_Points>();
				}
				if (soilPoints == null) {
					soilPoints = Pkg.SoilPoints;
				}
				if (soilPoints) {
					aSoilPoints = GameObject.Instantiate(soilPoints);
					aSoilPoints.transform.parent = transform;
					aSoilPoints.transform.name = soil.SoilName;
				}
				else {
					W("USnap_Soil_Points == null");
				}
			}

			if (aSoilPoints != null) {

				aSoilPoints.SetParentSoil(soil);

				tabs.Add(aSoilPoints);
				aSoilPoints.ParentTab = this;
				aSoilPoints.enabled = true;
				aSoilPoints.tabIndex = soilI;
				aSoilPoints.Name = soil.SoilName;
				aSoilPoints.Description = "Points at top of " + soil.SoilName;

				aSoilPoints.StartGui();
			}

		}

		// Renumbers by position because a soil that got no points tab leaves a gap in soilI.
		for (int i = 0; i < tabs.Count; i++) {
			tabs[i].tabIndex = i;
		}

		foreach (var a in oldTabs) {
			a.OnDestroy();
			GameObject.Destroy(a.gameObject);
			GameObject.Destroy(a);
		}
		base.ResetTabMenu();
		rebuildTabs = false;
	}

	public override void DrawGui2() {
		// The first tab plus one tab per soil from index 1 gives exactly Soils.Length, so any
		// other count means layers were added or removed.
		if (tabs.Count != Settings.Soils.Length) {
			rebuildTabs = true;
		}
		if (rebuildTabs) {
			RebuildTabs();
		}
		base.DrawGui2();
	}

	public USnap LSnap {
		get {
			return ParentTab as USnap;
		}
	}

	public override void SelectionChanged(bool selected) {
		base.SelectionChanged(selected);
		for (int i = 0; i < Settings.Soils.Length; i++) {
			var soil = Settings.Soil(i);
			if (soil.childPoints != null) {
				for (int pointI = 0; pointI < soil.childPoints.Points.Length; pointI++) {
					var point = soil.childPoints.Point(pointI);
					point.UpdateSphere();
				}
			}
		}
		LSnap.Set_2D(selected);
	}
}
