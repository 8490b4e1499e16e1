/*
 * One arrow entry holding its name, weight and read-only launch speed and drag, which finds its
 * list through ParentEntryList. New entries get a fresh A-n name from that list, and renaming one
 * resets the arrow tab's menu.
 */
using UnityEngine;


using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Arrow", ERAtt.Description, "Arrow data")]
public class RChronograph_Arrow_List_Item : RTab
{
	// RChronograph_Arrow_List_Item
	[RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of arrow")]
	public REntryString ArrowName;


	[RAtt(ERAtt.Name, "mass", ERAtt.Description, "Total mass, or weight, of arrow, nock, fletches, and tip, in milli-grams",
		ERAtt.DescriptionUS, "Total mass, or weight, of arrow, nock, fletches, and tip, in grains",
		ERAtt.Unit, "mg", ERAtt.Format, "0", ERAtt.Val, 0)]
	public REntryFloat ArrowWeight;

	[RAtt(ERAtt.Name, "V_o^", ERAtt.Description, "Initial velocity of arrow, after leaving bow", ERAtt.Unit, "m/s", ERAtt.Format, "0", ERAtt.ReadOnly)]
	public REntryFloat InitialVelocity;

	[RAtt(ERAtt.Name, "Drag", ERAtt.Description, "Deceleration of arrow", ERAtt.Unit, "m/s^2", ERAtt.Format, "0", ERAtt.ReadOnly)]
	public REntryFloat Drag;

	[RAtt(ERAtt.ShowIf, "showChildItems", true)]
	[HideInInspector]
	public RChronograph_Arrow_Item childItem;

	public RChronograph_Arrow_List Arrow_List    { get {return ParentEntryList == null ? null : ParentEntryList.parentTab == null ? null : ParentEntryList.parentTab as RChronograph_Arrow_List;} }
	public RChronograph_Arrow_Tab   Arrow_Tab    { get {return Arrow_List == null ? null : Arrow_List.Arrow_Tab;} }

	/// <summary>
	/// Always false, so childItem stays hidden in the entry's display.
	/// </summary>
	public bool showChildItems {get {return false;}}

	public override void NewItem(REntryList list)
	{
		base.NewItem(list);

		if (Arrow_List != null)
		{
			ArrowName.v = Arrow_List.GetNewID();
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (entry == ArrowName && Arrow_Tab != null)
		{
			// Only name edits reset the menu; other edits go straight to the base handler.
			Arrow_Tab.ResetTabMenu();
		}

		base.ValueChanged(entry, prevVal, save);
	}
}
