/*
 * Keeps the lab-test measurement list and mirrors it as one test tab per row, inserted into the
 * parent Lab tab's list right after this table. A GUI start, load or download only sets a counter
 * through ResetPacketTabs. UpdateGui advances that counter and, two calls later, runs
 * ResetPacketTabs2. That method reuses tabs by name, clones new ones from a template under the
 * snapshot, renumbers every tab and rebuilds the Lab menu. The second class defines the columns of
 * each measurement row.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using LorriMex;

using System;

#region USnap_Levee_Lab_Tests

[System.Serializable]
[RAtt(ERAtt.Name, "Lab", ERAtt.Description, "Lab test results")]

public class USnap_Levee_Lab_Tests : RTab
{
	
	[RAtt(ERAtt.Name, "Measurement", ERAtt.Description, "Lab test measurement")]
	public REntryList Measurement;

	#region nonserialized members

	// these fields are not serialized and updated on runtime
	int listChanged = 0;

	// convenience method for access to measurement list
	public USnap_Levee_Lab_Tests_Item TestItem(int i) { return i >= 0 && i  < Measurement.Length ? (USnap_Levee_Lab_Tests_Item) Measurement[i] : null; }
	/// <summary>
	/// Null when there is no Lab parent or the Lab has no Levee.
	/// </summary>
	public USnap LSnap { get { return Lab==null || Lab.Levee==null ? null : Lab.Levee.LSnap; } }
	
	// the Lab tab, whose tab list holds this table and one test tab per row after it
	public USnap_Levee_Lab Lab { get { return ParentTab as USnap_Levee_Lab; } }
	/// <summary>
	/// Lets foreach walk the measurement rows directly, as ResetPacketTabs2 does.
	/// </summary>
	public IEnumerator GetEnumerator() { return Measurement.GetEnumerator(); }

	// convenience method for access to measurement list
	public USnap_Levee_Lab_Tests_Item this[int i] { get { return (USnap_Levee_Lab_Tests_Item) Measurement[i]; } }

	#endregion // nonserialized members

	public override void StartGui()
	{
		base.StartGui();
		ResetPacketTabs();
	}

	/// <summary>
	/// Sets the counter to 1 instead of rebuilding at once, so repeated calls before the rebuild
	/// collapse into one; a call made while the counter is 2 pushes the rebuild back one update.
	/// </summary>
	public void ResetPacketTabs() { listChanged = 1; }

	public override void Load()
	{
		// Before reloading, each current row's tab is dropped from Lab.tabs and destroyed by
		// matching its Name against the row's Name; only the first match per row is removed.
		foreach (var child in Measurement.Items)
		{
			for (int itab = 0; itab < Lab.tabs.Count; itab++)
				if (Lab.tabs[itab].Name == child.Name)
				{
					GameObject.Destroy(Lab.tabs[itab]);
					Lab.tabs.RemoveAt(itab);
					break;
				}
		}
		Measurement.Items.Clear();
		base.Load();
		ResetPacketTabs();
	}
	public override void DownloadFile_Callback(string filename, byte[] bytes)
	{
		base.DownloadFile_Callback(filename, bytes);
		ResetPacketTabs();
	}
	public void ResetPacketTabs2()
	{
		// Existing test tabs are pulled out first and reused by name, so a tab whose test still
		// exists keeps its state; any left in oldTestTabs at the end are destroyed.
		List<RTab> oldTestTabs = (from a in Lab.tabs where a.IsType(typeof(USnap_Levee_Lab_Test)) select a).ToList();
		foreach (RTab t in oldTestTabs)
			Lab.tabs.Remove(t);

		// New tabs go right after this table: with this table at index 2 and tests A and B, they
		// land at 3 and 4, pushing later tabs down.
		int last_tab_index = tabIndex;
		// make new ones
		foreach (USnap_Levee_Lab_Tests_Item test in this)
		{
            RTab testTab = null;
			// Matching compares the tab Name with the row's ID.v; a reused tab is taken out of
			// oldTestTabs so the cleanup below does not destroy it.
			var match_tab = oldTestTabs.FirstOrDefault(a => a.Name == test.ID.v);
			if (match_tab != null)
			{
                testTab = match_tab;
				oldTestTabs.Remove(match_tab);
			}
			else
			{
				// A new tab clones the first USnap_Levee_Lab_Test found under the snapshot; if
				// there is none, the row gets no tab.
				var template = LSnap.GetComponentInChildren<USnap_Levee_Lab_Test>();
				testTab = template == null ? null : GameObject.Instantiate(template);
				if (testTab!=null)
				{
					testTab.transform.parent = transform;
					testTab.transform.name = "Test " + (string)test.ID;
				}
			}
			if (testTab!=null)
			{
				last_tab_index++;
				Lab.tabs.Insert(last_tab_index, testTab);
				testTab.ParentTab = Lab;
				testTab.enabled = true;
				testTab.tabIndex = last_tab_index;
				testTab.Name = test.ID;
				testTab.Description = test.TestDescription;
				testTab.StartGui();
			}
		}
		// Insertions shift the later tabs, so every tabIndex is rewritten from its list position.
		for (int i = 0; i < Lab.tabs.Count; i++)
			Lab.tabs[i].tabIndex = i;

		foreach (var oldTab in oldTestTabs)
			GameObject.Destroy(oldTab.gameObject);

		Lab.ResetTabMenu();
	}

	public override void UpdateGui()
	{
		base.UpdateGui();

		// A counter of 1 becomes 2 on one call; on the next call the rebuild runs and the counter
		// returns to 0.
		if (listChanged == 2)
		{
			ResetPacketTabs2();
			listChanged = 0;
		}
		else if (listChanged > 0)
			listChanged++;
			

		if (!IsSelected())
			return;

		// While this tab is selected, the camera rotator is turned off on every update.
		if (RPackage.This.cameraRotator.enabled)
			RPackage.This.cameraRotator.enabled = false;

	}

}
#endregion // USnap_Levee_Lab_Tests

#region USnap_Levee_Lab_Tests_Test

/// <summary>
/// Columns of one measurement row: ID names the matching test tab and TestDescription becomes that
/// tab's description.
/// </summary>
[System.Serializable]
[RAtt(ERAtt.Name, "Test", ERAtt.Description, "Lab test results")]
public class USnap_Levee_Lab_Tests_Item : RTab
{
	[RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of test")]
	public REntryString ID;

	[RAtt(ERAtt.Name, "Description", ERAtt.Description, "Test description")]
	public REntryString TestDescription;

	[RAtt(ERAtt.Name, "Movement", ERAtt.Description, "Axial movement of rod", ERAtt.Unit, "mm")]
	public REntryFloat Movement;

	/// <summary>
	/// The load readings carry ERAtt.CanBeNull, which ID, TestDescription and Movement lack.
	/// </summary>
	[RAtt(ERAtt.Name, "0", ERAtt.Description, "Load at 0 minutes", ERAtt.Unit, "N", ERAtt.CanBeNull)]
	public REntryFloat Load0;

	[RAtt(ERAtt.Name, "0.5", ERAtt.Description, "Load at 0.5 minutes", ERAtt.Unit, "N", ERAtt.CanBeNull)]
	public REntryFloat Load0_5;

	[RAtt(ERAtt.Name, "1", ERAtt.Description, "Load at 1 minute", ERAtt.Unit, "N", ERAtt.CanBeNull)]
	public REntryFloat Load1;

	[RAtt(ERAtt.Name, "2", ERAtt.Description, "Load at 2 minutes", ERAtt.Unit, "N", ERAtt.CanBeNull)]
	public REntryFloat Load2;

	[RAtt(ERAtt.Name, "5", ERAtt.Description, "Load at 5 minutes", ERAtt.Unit, "N", ERAtt.CanBeNull)]
	public REntryFloat Load5;

	[RAtt(ERAtt.Name, "10", ERAtt.Description, "Load at 10 minutes", ERAtt.Unit, "N", ERAtt.CanBeNull)]
	public REntryFloat Load10;

}

#endregion // USnap_Levee_Lab_Tests_Test
