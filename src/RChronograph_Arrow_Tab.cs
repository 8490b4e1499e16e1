/*
 * Keeps one sub-tab per arrow after a fixed first tab, rebuilding the set when flagged or when the
 * tab count stops matching the arrow list. Existing sub-tabs are reused by name, new ones are
 * cloned from a template item, and sub-tabs left without an arrow are destroyed. The tab is shown
 * only when the chronograph's advanced settings are on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Arrows", ERAtt.Description, "Arrow data")]
public class RChronograph_Arrow_Tab : RTab
{
	public RChronograph_Arrow_List ArrowList;
	public RChronograph_Arrow_Item ArrowItem;
	public MonoBehaviour Chronograph_Arrow_Item;
	private bool rebuildTabs = true;
	public RChronograph_Arrow_Tab () {}
	public RChronograph Chronograph {
		get {
			return RTab.Pkg == null ? null : RTab.Pkg.chronograph;
		}
	}
	public override bool CanShow { 
		get {
			return Chronograph == null ? false : Chronograph.settings.AdvancedSettings.v;
		}
		set {
			base.CanShow = value;
		}
	}
	public override void ResetTabMenu ()
	{
		rebuildTabs = true;
		base.ResetTabMenu ();
	}
	public void RebuildTabs()
	{
		
		// Tab 0 stays, and the rest are set aside to be matched to arrows by name, so renaming an
		// arrow creates a fresh tab and drops the old one.
		var remainingTabs = tabs.ToList ();
		remainingTabs.RemoveAt (0);
		tabs.RemoveRange (1, tabs.Count - 1);

		for (int i = 0; i < ArrowList.Arrows.Length; i++) {
			
			RChronograph_Arrow_Item arrowItem = null;
			RChronograph_Arrow_List_Item arrow = ArrowList.Arrow (i);
			RTab tab = remainingTabs.FirstOrDefault (a => a.Name == arrow.ArrowName.v);
			if (tab != null) {
				arrowItem = (RChronograph_Arrow_Item)tab;
				remainingTabs.Remove (tab);
			} else {
				if (ArrowItem == null) {
					ArrowItem = Chronograph_Arrow_Item as RChronograph_Arrow_Item;
				}
				if (ArrowItem) {
					arrowItem = Instantiate (ArrowItem);
					arrowItem.transform.parent = transform;
					arrowItem.name = (string)arrow.ArrowName;
				} else {
					RBase.W ("RChronograph_Arrow_Item == null");
				}
			}
			if (arrowItem != null) {
				arrowItem.SetParentArrow(arrow);
				tabs.Insert(i + 1, arrowItem);
				arrowItem.ParentTab = this;
				arrowItem.enabled = true;
				arrowItem.tabIndex = i + 1;
				arrowItem.Name = (string)arrow.ArrowName;
				arrowItem.Description = "Data for " + (string)arrow.ArrowName;
				arrowItem.StartGui();
			}
		}
		// Indices are renumbered so that each tab's tabIndex equals its position.
		for (int i = 0; i < tabs.Count; i++) {
			tabs[i].tabIndex = i;
		}
		foreach (RTab remTab in remainingTabs) {
			remTab.OnDestroy ();
			Destroy (remTab.gameObject);
			Destroy (remTab);
		}
		base.ResetTabMenu ();
		rebuildTabs = false;
	}
	public override void DrawGui2 ()
	{
		// The expected count is one tab per arrow plus tab 0.
		if (tabs.Count != ArrowList.Arrows.Length + 1) {
			rebuildTabs = true;
		}
		
		if (rebuildTabs) {
			RebuildTabs ();
		}
		base.DrawGui2 ();
	}
}
