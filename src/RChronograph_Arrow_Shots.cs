/*
 * Owns the list of shots recorded for one arrow item and refreshes each shot's average velocity
 * when the tab is selected. It also keeps the same sub-tab chosen across all arrow tabs. It finds
 * its arrow by going up through its parent tab, and on first draw it builds its row template from
 * the shots tab of the arrow tab's template item.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shots", ERAtt.Description, "Arrow shots", ERAtt.NameAssigned)]
public class RChronograph_Arrow_Shots : RTab{
	[RAtt(ERAtt.Name, "Shots", ERAtt.Description, "Data for each shot", ERAtt.MaxDisplayN, 100)]
	public REntryList Shots;

	public RChronograph_Arrow_Shots (){}
	public RChronograph_Arrow_Item ArrowItem {
		get {
			return ParentTab == null ? null : ParentTab as RChronograph_Arrow_Item;
		}
	}
	public RChronograph_Arrow_List_Item GetParentArrow() {
		return ArrowItem == null ? null : ArrowItem.GetParentArrow ();
	}
	public RChronograph_Arrow_Shot Shot(int i)
	{
		return (RChronograph_Arrow_Shot)Shots [i];
	}
	public override void Load (RLoadStream b)
	{
		foreach (Transform child in transform){child.gameObject.Active(false);}
		base.Load(b);
	}
	public override void SelectionChanged (bool selected)
	{
		
		base.SelectionChanged (selected);
		if (selected) {
			CalcSpeeds ();

			// Tab 0 of the arrow tab is skipped, so each per-arrow tab from 1 up opens on this
			// same sub-tab.
			if (ArrowItem != null && ArrowItem.ArrowTab != null && ArrowItem.ArrowTab.tabs != null) {
				for (int i = 1; i < ArrowItem.ArrowTab.tabs.Count; i++) {
					ArrowItem.ArrowTab.tabs [i].selectedTabI = tabIndex;
				}
			}
		}
	}
	/// <summary>
	/// Recomputes every shot's average velocity as distance over time, and returns without change
	/// if the list or its items are missing.
	/// </summary>
	public void CalcSpeeds()
	{
		if (Shots == null || Shots.Items == null) { return;}
		for (int i = 0; i < Shots.Items.Count; i++) {
			RChronograph_Arrow_Shot shot = Shot (i);
			shot.VelocityAvg.w = shot.Distance / shot.FlightTime;
		}
	}
		
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		for (int i = Shots.Length - 1; i >= 0; i--) {
			Shot (i).OnDestroy ();
		}
		if (Shots != null && Shots.Items != null) {
			Shots.Items.Clear ();
		}
	}

	/// <summary>
	/// Creates the row template once by copying it from the template arrow item's shot list and
	/// starting it before use.
	/// </summary>
	public override bool DrawGui ()
	{
		if (Shots.RowItem == null) {
			RTab rowItem = ((RChronograph_Arrow_Item)ArrowItem.ArrowTab.Chronograph_Arrow_Item).ArrowShots.Shots.RowItem;
			RChronograph_Arrow_Shot instance = Instantiate (rowItem) as RChronograph_Arrow_Shot;
			instance.StartGui ();
			Shots.RowItem = instance;
		}

		return base.DrawGui();
	}
}
