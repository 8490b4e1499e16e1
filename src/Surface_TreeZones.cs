/*
 * Declares tree zone points: an empty point class and a packet row that links a soil layer
 * material and shows a read-only ultimate pullout in lbf/ft. Its vertex and sphere members are
 * stubs. It updates only while its list's owning tab is selected and its point list is showing. It
 * reaches the slope section and soil layers through that owning tab.
 */
using LorriMex;
using System;
using UnityEngine;

/// <summary>
/// Tree Zone Point
/// </summary>
[Serializable]
public class Surface_TreeZonePoint
{
}

[Serializable]
public class Surface_TreeZonePoints : Module_Packet_Base_V2, IV2
{
	[RAtt(ERAtt.Name, "Material", ERAtt.Description, "Soil layer material")]
	public REntryLink Material;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "Q_u", ERAtt.Description, "Ultimate Pullout", 
		ERAtt.Unit, "lbf/ft", ERAtt.Format, "0")]
	public REntryFloat Qu;

	private RShape slopeSection;

	public REntryV2 EntryV2 { get { return null; } }
	public V2 V2 { get { return V2.zero; } set { } }
	public GameObject sphere { get; set; }
	public void UpdateSphere() { }
	public override void BuildSpheres() { }
	/// <summary>
	/// With no parent tab it always counts as selected.
	/// </summary>
	public override bool IsSelected() { return ParentTab == null ? true : (ParentTab.IsSelected() && ParentEntryList.parentTab.tabIndex == ParentTab.selectedTabI) && Points.showList; }
	public override void StartGui()
	{
		base.StartGui();
		Points.Description = "Soil layer points";
	}
	public Module_SlopeSection SlopeSection { get { return ParentEntryList.parentTab.ParentTab as Module_SlopeSection; } }
	public Module_SlopeSection_SoilLayers SoilLayers { get { return SlopeSection != null ? SlopeSection.SoilLayers : null; } }

	public override void UpdateGui()
	{
		if (ParentEntryList.parentTab.IsSelected() && Points.showList)
			base.UpdateGui();
	}

	public void BuildSlopeSection()
	{
	}

	bool IV2.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}
