/*
 * Holds one arrow's shot and speed tables with a two-way link to its arrow-list entry:
 * SetParentArrow also sets that entry's childItem to this item.
 */
using UnityEngine;


using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Arrows", ERAtt.Description, "Arrow data", ERAtt.NameAssigned)]
public class RChronograph_Arrow_Item : RTab
{
	// RChronograph_Arrow_Item
	public RChronograph_Arrow_Shots  ArrowShots;
	public RChronograph_Arrow_Speeds ArrowSpeeds;

	private RChronograph_Arrow_List_Item ParentArrow;
	public  RChronograph_Arrow_List_Item GetParentArrow()			{return ParentArrow;}
	public  void         SetParentArrow(RChronograph_Arrow_List_Item value)	
	{
		ParentArrow = value;
		ParentArrow.childItem = this;
	}

	public RChronograph_Arrow_Tab ArrowTab {get {return ParentTab as RChronograph_Arrow_Tab;}}
}
