using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "List", ERAtt.Description, "List of arrows")]
public class RChronograph_Arrow_List : RTab
{
	// RChronograph_Arrow_List
	[RAtt(ERAtt.Name, "Arrows", ERAtt.Description, "Arrow properties", ERAtt.MaxDisplayN, 100)]
	public REntryList Arrows;

	public RChronograph_Arrow_Tab Arrow_Tab { get { return ParentTab == null ? null : ParentTab as RChronograph_Arrow_Tab; } }

	public RChronograph_Arrow_List_Item Arrow(int i)
	{
		// Returns null for an index outside the list instead of throwing.
		return i >= 0 && i < Arrows.Length ? Arrows[i] as RChronograph_Arrow_List_Item : null;
	}

	public string GetNewID()
	{
		string name = "A-";
		string suffix = "1";

		int j = 1;

		// Returns the first free name in the order and so on. Every item in Arrows
		// must be an RChronograph_Arrow_List_Item, or the cast throws.
		while (Arrows.Items.FirstOrDefault (a => ((RChronograph_Arrow_List_Item)a).ArrowName == name + suffix) != null)
		{
			suffix = string.Empty + j++;
		}

		return name + suffix;
	}
}
