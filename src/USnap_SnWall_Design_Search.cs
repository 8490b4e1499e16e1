/*
 * Drives the design search tab. It owns one-item entry lists for search options, ranges, original,
 * snap and current settings, and actions. It also maps dotted input names to float entries on the
 * wall, nails and nail bar of the design's soil nail wall. CalcEntries filters the fixed input and
 * output name lists by the options flags each time the tab is selected. SaveOriginalVals_Coroutine
 * records a baseline in Original: it copies the current inputs, steps the supports construction
 * number through the cut stages, runs Bishop for the static, seismic and staging-cut factors of
 * safety, and then computes the total cost.
 */
using UnityEngine;
using LorriMex;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Tab "Search".
/// </summary>
[System.Serializable]
[RAtt(
	ERAtt.Name, "Search",
	ERAtt.Description, "Design search options"
)]
public class USnap_SnWall_Design_Search : RTab
{

	#region RTab

	#endregion RTab

	#region USnap_SnWall_Design_Search

	[RAtt(
		ERAtt.Name, "Options",
		ERAtt.Description, "Search options",
		ERAtt.CanAddItems, false
	)]
	public REntryList Options;

	[RAtt(
		ERAtt.Name, "Ranges",
		ERAtt.Description, "Search ranges and desired factors of safety",
		ERAtt.CanAddItems, false
	)]
	public REntryList Ranges;

	[RAtt(
		ERAtt.Name, "Original",
		ERAtt.Description, "Original settings",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "ShowOriginal", true
	)]
	public REntryList Original;

	[RAtt(
		ERAtt.Name, "Snap",
		ERAtt.Description, "Snap settings",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "ShowSnap", true
	)]
	public REntryList Snap;

	[RAtt(
		ERAtt.Name, "Current",
		ERAtt.Description, "Current settings",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "ShowCurrent", true
	)]
	public REntryList Current;

	[RAtt(
		ERAtt.Name, "Actions",
		ERAtt.Description, "Search actions",
		ERAtt.CanAddItems, false,
		ERAtt.HideHeaders
	)]
	public REntryList Actions;

	/// <summary>
	/// Filled by CalcEntries with the names from inputEntries and outputEntries whose option flag
	/// is on, keeping list order.
	/// </summary>
	public string[] activeInputEntries;
	public string[] activeOutputEntries;

	/// <summary>
	/// The prefix picks the owning object in GetInputEntry. The part after the last dot is the
	/// entry name used by every lookup method.
	/// </summary>
	string[] inputEntries = new string[] { "wall.H", "wall.theta", "nails.L", "nails.S_V", "nails.S_H", "nails.delta", "nails.deltaFan", "nails.C_d", "nails.bar.D", "nails.bar.Bolt_Bar_No" };
	public string[] outputEntries = new string[] { "FS_static", "FS_seis", "FS_cut" };

	public USnap_SnWall_Design design { get { return ParentTab as USnap_SnWall_Design; } }
	public USnap_SnWall SnWall { get { return design == null ? null : design.SnWall; } }
	public USnap LSnap { get { return SnWall == null ? null : SnWall.LSnap; } }
	public USnap_Supports_Settings Walls { get { return LSnap.Supports.Settings; } }
	public USnap_Bishop Bishop { get { return LSnap.Bishop; } }

	/// <summary>
	/// options and actions return null for a missing or empty list. ranges, original, snap and
	/// current read Items[0] after only a null check on the list.
	/// </summary>
	public USnap_SnWall_Design_Search_Options options { get { return (Options == null || (Options.Items == null) || Options.Items.Count == 0) ? null : Options.Items[0] as USnap_SnWall_Design_Search_Options; } }
	public USnap_SnWall_Design_Search_Ranges ranges { get { return Ranges == null ? null : Ranges.Items[0] as USnap_SnWall_Design_Search_Ranges; } }
	public bool ShowOriginal { get { return true; } }
	public USnap_SnWall_Design_Search_Original original { get { return Original == null ? null : Original.Items[0] as USnap_SnWall_Design_Search_Original; } }
	/// <summary>
	/// Snap settings appear only when the design has at least one example.
	/// </summary>
	public bool ShowSnap { get { return design.Examples.Examples.Length > 0; } }
	public USnap_SnWall_Design_Search_Snap snap { get { return Snap == null ? null : Snap.Items[0] as USnap_SnWall_Design_Search_Snap; } }
	public bool ShowCurrent { get { return false; } }
	public USnap_SnWall_Design_Search_Current current { get { return Current == null ? null : Current.Items[0] as USnap_SnWall_Design_Search_Current; } }
	public USnap_SnWall_Design_Search_Actions actions { get { return (Actions == null || (Actions.Items == null) || Actions.Items.Count == 0) ? null : Actions.Items[0] as USnap_SnWall_Design_Search_Actions; } }

	/// <summary>
	/// Writes v into V.w only when option is on and the value differs, and then sets changed. It
	/// never clears changed, so several calls can share one flag.
	/// </summary>
	void Changed(bool option, REntryFloat V, float v, ref bool changed)
	{
		if (option && V.w != v)
		{
			changed = true;
			V.w = v;
		}
	}

	/// <summary>
	/// For example, "nails.bar.D" fails the "wall." test, matches "nails.bar." and looks up "D" on
	/// the bar. "nails.L" falls through to the nails object and looks up "L".
	/// </summary>
	public REntryFloat GetInputEntry(string entry)
	{
		string name = entry.AfterLast(".");
		return (REntryFloat)(entry.StartsWith("wall.") ? SnWall.wall.GetEntry(name) : entry.StartsWith("nails.bar.") ? SnWall.nails.bar.GetEntry(name) : SnWall.nails.GetEntry(name));
	}

	public REntryV3 GetRangeEntry(string entry)
	{
		return (REntryV3)ranges.GetEntry(entry.AfterLast("."));
	}

	public REntryFloat GetOriginalEntry(string entry)
	{
		return (REntryFloat)original.GetEntry(entry.AfterLast("."));
	}

	public REntryFloat GetCurrentEntry(string entry)
	{
		return (REntryFloat)current.GetEntry(entry.AfterLast("."));
	}

	public REntryFloat GetSnapEntry(string entry)
	{
		return (REntryFloat)snap.GetEntry(entry.AfterLast("."));
	}

	public REntryBool GetEntryBool(string entry)
	{
		string name = entry.AfterLast(".");
		return options.GetEntry(name) as REntryBool;
	}

	/// <summary>
	/// One list is reused for inputs and then outputs, cleared in between.
	/// </summary>
	public void CalcEntries()
	{
		List<string> l = new List<string>();

		foreach (string n in inputEntries)
			if (GetEntryBool(n)) l.Add(n);
		activeInputEntries = l.ToArray();

		l.Clear();
		foreach (string n in outputEntries)
			if (GetEntryBool(n)) l.Add(n);
		activeOutputEntries = l.ToArray();
	}


	/// <summary>
	/// While a run is in progress, a second start returns at once. The flag is cleared only at the
	/// end of the method.
	/// </summary>
	bool inSaveOriginalVals_Coroutine = false;
	public IEnumerator SaveOriginalVals_Coroutine()
	{
		if (inSaveOriginalVals_Coroutine) yield break;
		inSaveOriginalVals_Coroutine = true;

		// The action's description doubles as a progress label. The original text is kept here and
		// restored when the run finishes.
		actions.Method_SaveOriginal.OriginalDescription = actions.Method_SaveOriginal.Description;
		actions.Method_SaveOriginal.Description = "Loading inputs";
		yield return null;

		// Get input entries
		foreach (string entry in inputEntries)
		{
			REntryFloat orig = GetOriginalEntry(entry);
			REntryFloat v = GetInputEntry(entry);
			if (orig.w != v.w)
				orig.w = v.w;
		}

		// Compute minimum safety for cuts
		int cutN = 0;
		// cutN becomes the largest last cut value over active wall tabs, and stage cutN+1 is
		// treated as the finished wall. For example, a last cut of 3 gives stages 1 to 4 with
		// FS_cut on, or only stage 4 with it off.
		foreach (RTab tab in LSnap.Supports.tabs)
			if (tab is USnap_SnWall)
			{
				USnap_SnWall snWall = tab as USnap_SnWall;
				if (snWall.isWallActive && snWall.cuts.Length > 0)
					RMath.SetMax(ref cutN, snWall.cuts[snWall.cuts.Length-1]);
			}
		// Starts at 10 as a ceiling, so FS_cut is written only when some cut stage scored below
		// 10.
		float minFsCut = 10f;
		for (int cutI=options.FS_cut?1:cutN+1; cutI<=cutN+1; cutI++) // If not computing FS_cut, get FS_static from cutNumber= cutN+1
		{
			actions.Method_SaveOriginal.Description = "Loading cut "+cutI;
			yield return null;
			// Setting the construction number and firing ValueChanged switches the supports to
			// this stage before Bishop runs.
			Walls.ConstructionNumber.v = cutI;
			Walls.ValueChanged(Walls.ConstructionNumber);
			
			// Stages before the last feed the minimum cut factor, and the last stage supplies
			// FS_static. When FS_static is off, the last stage skips this static run.
			if (options.FS_static || (options.FS_cut && cutI <= cutN))
			{
				actions.Method_SaveOriginal.Description = "Computing static global factor of safety for cut "+cutI;
				yield return null;
				yield return StartCoroutine(LSnap.SelectTab_Coroutine("Bishop"));
				Bishop.UseSeismics.v = false;
				Bishop.ValueChanged(Bishop.UseSeismics);
				// Waits for the end of the frame, then polls IsCalculating, so circle_fs is read
				// only after Bishop has finished.
				yield return new WaitForEndOfFrame();
				while (Bishop.IsCalculating)
					yield return null;
				float v = SnWall.circle_fs;
				if (cutI <= cutN)
					RMath.SetMin(ref minFsCut, v);
				else
				{
					REntryFloat orig = original.FS_static;
					if (orig.w != v)
						orig.w = v;
				}
			}
			
			// The seismic factor is computed only for the finished wall, after that stage's static
			// run.
			if (options.FS_seis && cutI == cutN+1)
			{
				actions.Method_SaveOriginal.Description = "Computing seismic global factor of safety for cut "+cutI;
				yield return null;
				yield return StartCoroutine(LSnap.SelectTab_Coroutine("Bishop"));
				Bishop.UseSeismics.v = true;
				Bishop.ValueChanged(Bishop.UseSeismics);
				yield return new WaitForEndOfFrame();
				while (Bishop.IsCalculating)
					yield return null;
				REntryFloat orig = original.FS_seis;
				float v = SnWall.circle_fs;
				if (orig.w != v)
					orig.w = v;
				// Turns seismics back off, so later runs use static loading.
				Bishop.UseSeismics.v = false;
			}
		}
		if (minFsCut < 10f)
		{
			REntryFloat orig = original.FS_cut;
			float v = minFsCut;
			if (orig.w != v)
				orig.w = v;
		}

		// Compute cost
		yield return StartCoroutine(LSnap.SelectTab_Coroutine("Supports"));
		actions.Method_SaveOriginal.Description = "Computing cost";
		yield return null;
		design.Cost.total.Calc();
		{
			float orig = original.totalCost;
			float v = design.Cost.total.totalCost;
			if (orig != v)
				original.totalCost = v;
		}

		inSaveOriginalVals_Coroutine = false;
		actions.Method_SaveOriginal.Description = actions.Method_SaveOriginal.OriginalDescription;
	}
	public void SaveOriginal()
	{
	}

	/// <summary>
	/// On selection, the active entry lists are rebuilt. On deselection with camera panel view off,
	/// a coroutine starts on each ancestor to select the child leading down to this tab.
	/// </summary>
	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (selected)
			CalcEntries();
		else if (!Pkg.enable_cameraPanelView)
		{
			// Select tabs on path to here
			RTab P = this;
			while (P.ParentTab != null)
			{
				StartCoroutine(P.ParentTab.SelectTab_Coroutine(P));
				P = P.ParentTab;
			}
		}
	}

	#endregion USnap_SnWall_Design_Search

}
