/*
 * Describes one ArmorMax slope-support segment: which ArmorMax facing it uses, the X range it
 * covers and its width along Z. It reaches its USnap through the ArmorMax list that holds it and
 * the Supports tab above that, and each link returns null if a parent is missing. The X slider
 * bounds follow the first and last slice lines. A saved change to X makes the ArmorMax recompute
 * its tension forces.
 */
using UnityEngine;
using LorriMex;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
[RAtt(ERAtt.Name, "Segment", ERAtt.Description, "ArmorMax slope support segment")]
public class USnap_ArmorMax_Segment : RTab {

	[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "ArmorMax facing", ERAtt.DropDownListItems, "GetFacings")]
	public REntryDropDownList Facing;

	[RAtt(ERAtt.Name, "X", ERAtt.Description, "Flexible facing X range", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.MinMax, -5000, 5000, ERAtt.Val, "0~10", ERAtt.SliderStyle, ERSliderStyle.Long)]
	public REntryFloatRange X;

	[RAtt(ERAtt.Name, "Width", ERAtt.Description, "Width of support, extending along Z-Axis", ERAtt.Val, 100, ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.FormatUS, "0")]
	public REntryFloat Width;

	public float HeightMiddle = 1f; // reach factor of the DEM mat's anchor search (USnap_Levee_DEM_Mat2D)

	public USnap_ArmorMax_Segment() : base() { }

	public USnap LSnap { get { return Supports == null ? null : Supports.ParentTab as USnap; }}
	public USnap_Supports Supports { get { return ArmorMax == null ? null : ArmorMax.ParentTab as USnap_Supports; } } 
	public USnap_Slope Slope { get { return LSnap == null ? null : LSnap.Slope; } }
	public USnap_ArmorMax ArmorMax { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_ArmorMax; }}
	public USnap_Facings Facings { get { return LSnap == null ? null : LSnap.Facings; }}

	/// <summary>
	/// The list always starts with an empty entry, so that no facing can be chosen, then adds the
	/// ID of each facing item whose type is ArmorMax.
	/// </summary>
	public string[] GetFacings() {
		List<string> facings = new List<string>();
		facings.Add(string.Empty);
		if(Facings != null) {
			foreach(USnap_Facings_Settings_Item item in Facings.Settings.Props)
				if(item.FacingEnum == ERFacing.ArmorMax)
					facings.Add(item.ID.v);
		}
		return facings.ToArray();
	} 

	/// <summary>
	/// Finds the facing tab whose Name equals the chosen dropdown text; the result is null when
	/// none matches, and this throws if Facings is null.
	/// </summary>
	public USnap_Facing_ArmorMax facingArmorMax { get { return Facings.tabs.Find(a => a.Name == Facing.GetVString()) as USnap_Facing_ArmorMax; }}

	public override void UpdateGui() {
		base.UpdateGui();
		if(RPackage.IsLoading || InStartGui) return;

		if(Slope != null && LSnap != null && LSnap.SliceLines != null && LSnap.SliceLines.Count > 0) {
			X.min = LSnap.SliceLines[0].x;
			X.max = LSnap.SliceLines[LSnap.SliceLines.Count - 1].x;
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		if(save && entry == X) ArmorMax.CalcTForces();
		base.ValueChanged(entry, prevVal, save);
	}
}
