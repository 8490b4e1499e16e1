/*
 * One XYZ coordinate entry in feet exposed through IV3, whose V3 reads and writes go to the
 * entry's value and whose row selection maps onto RowSelected; its sphere object, if any, is
 * destroyed with the point.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
public class Module_Subsurface_BoreholePoint : RTab, IV3 {
	[RAtt(ERAtt.Name, "XYZ", ERAtt.Description, "coordinates", ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Val, "1, 1, 1")]
	public REntryV3 XYZ;
	
	/// <summary>
	/// Walks up from the owning entry list to that list's tab and then to its parent tab; yields
	/// null when that tab is not an RSurface.
	/// </summary>
	public RSurface RSurface { get { return ParentEntryList.parentTab.ParentTab as RSurface; } }
	public REntryV3 EntryV3 { get { return XYZ; } }
	public V3 V3 { get { return EntryV3.v; } set { EntryV3.v = value; } }
	public GameObject sphere { get; set; }
	
	public override void OnListChange() {
		base.OnListChange();
		UpdateSphere();
	}
	
	public void UpdateSphere() {
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
		if(sphere != null) Destroy(sphere);
	}
	
	bool IV3.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}
