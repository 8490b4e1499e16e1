/*
 * Shows one child tab per configured soil nail test, cloned from a verification or proof template
 * child. Existing child tabs are reused by name and type, and the rest are destroyed. The rebuild
 * runs lazily from DrawGui2. Selecting the tab also saves and shows the screen plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name,"SnTest",ERAtt.Description,"Soil nail verification and proof testing tab (click tab to hide or show user interface)")]
public class SnapTest:RTab
{
	public SnapTest_TestTypes TestTypes;
	public GameObject ScreenPlane;
	public GameObject FloorPlane;

	public override bool CanShow
	{
		get { return Pkg.tcp.ProjectSelected; }
	}

	/// <summary>
	/// Starts true so that the first DrawGui2 builds the child tabs.
	/// </summary>
	bool rebuildTabs=true;
	public override void ResetTabMenu()
	{
		rebuildTabs=true;
		base.ResetTabMenu();
	}
	public void RebuildTabs()
	{
		// Tab 0 stays in place, and every later tab becomes a candidate for reuse.
		var oldTabs = tabs.ToList();
		oldTabs.RemoveAt(0);
		tabs.RemoveRange(1,tabs.Count-1);
		for(int i=0;i<TestTypes.Tests.Length;i++)
		{
			RTab tab=null;
			var t=TestTypes.test(i);
			// A child tab is matched to a test by its name equal to the test ID.
			var oldTab = oldTabs.FirstOrDefault(a=>a.Name==t.ID.v);
			if(oldTab!=null)
			{
				tab = oldTab;
				oldTabs.Remove(oldTab);
				// A type mismatch clears oldTab while tab is still set, so the stale tab is
				// destroyed below and replaced.
				if(t.TestEnum==ERSnapTest.Verification && !(tab is SnapTest_Verification)) oldTab=null;
				else if(t.TestEnum==ERSnapTest.Proof && !(tab is SnapTest_Proof)) oldTab=null;
			}
			if(oldTab==null)
			{
				if(tab!=null)
				{
					tab.OnDestroy();
					GameObject.Destroy(tab.gameObject);
					GameObject.Destroy(tab);
				}
				// An unset type of -1 becomes 0 before a template is chosen.
				if(t.TestType.v==-1) t.TestType.v=0;
				switch(t.TestEnum)
				{
				case ERSnapTest.Verification:	tab = GameObject.Instantiate(GetComponentInChildren<SnapTest_Verification>());break;
				case ERSnapTest.Proof:			tab = GameObject.Instantiate(GetComponentInChildren<SnapTest_Proof>());break;
				}
				tab.transform.parent=transform;
				tab.transform.name=t.ID;
			}
			if(tab!=null)
			{
				tabs.Insert(i+1,tab);
				tab.ParentTab=this;
				tab.enabled=true;
				tab.tabIndex=i+1;
				tab.Name=t.ID;
				tab.StartGui();
				tab.Description = t.TestDescription;
			}
		}
		// Renumbers every tab consecutively from 0.
		for(int i=0;i<tabs.Count;i++) tabs[i].tabIndex=i;
		// Old tabs that matched no test are destroyed.
		foreach(var tab in oldTabs)
		{
			tab.OnDestroy();
			GameObject.Destroy(tab.gameObject);
			GameObject.Destroy(tab);
		}
		base.ResetTabMenu();
		rebuildTabs=false;
	}



	public override void DrawGui2()
	{
		// Tests can be added or removed without ResetTabMenu, so a count mismatch also forces a
		// rebuild.
		if(tabs.Count!=TestTypes.Tests.Length+1) rebuildTabs=true;
		if(rebuildTabs) RebuildTabs();
		base.DrawGui2();
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		// Saves only on selection, and not during start-up or loading.
		if(selected&&!Pkg.InStartGui&&!InStartGui&&!Pkg.isLoading&&!isLoading) Save();
		ScreenPlane.Active(selected);
	}
}
