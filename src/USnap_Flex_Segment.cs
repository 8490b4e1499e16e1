/*
 * Defines one segment of a flexible-facing list, with a chosen facing, an X range and a width. The
 * referencing getters climb the parent tabs in turn: the entry list's parent is the flex tab, its
 * parent is the supports tab, and that tab's parent is the snap tab, whose facings and slope are
 * exposed. Any missing or wrongly typed link makes the getters above it return null. The dropdown
 * offers only flexible facings, and a GUI refresh selects the facing by itself when just one
 * exists. Saving a change to X makes the parent flex tab recompute its forces.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using LorriMex;


[System.Serializable]
[RAtt(
	ERAtt.Name, "Segment",
	ERAtt.Description, "Flexible facing segment")]
public class USnap_Flex_Segment : RTab
{
	///<summary>
	///Flexible facing
	///</summary>
	[RAtt(
		ERAtt.Name, "Facing", 
		ERAtt.Description, "Flexible facing",
		ERAtt.DropDownListItems, "GetFacings")]
	public REntryDropDownList Facing;
	
	///<summary>
	///Flexible facing X range
	///</summary>
	[RAtt(
		ERAtt.Name, "X", 
		ERAtt.Description, "Flexible facing X range",
		ERAtt.Unit, "m",
		ERAtt.Format, "0.0",
		ERAtt.MinMax, -20, 30,
		ERAtt.Val, "0~10",
		ERAtt.SliderStyle, ERSliderStyle.Long)]
	public REntryFloatRange X;
	
	///<summary>
	///Width of support, extending along Z-Axis
	///</summary>
	[RAtt(
		ERAtt.Name, "Width", 
		ERAtt.Description, "Width of support, extending along Z-Axis",
		ERAtt.Val, 100,
		ERAtt.Unit, "m",
		ERAtt.Format, "0.0",
		ERAtt.FormatUS, "0")]
	public REntryFloat Width;
	
	#region Referencing
	public USnap_Facings Facings
	{
		get
		{
			return LSnap == null? null: LSnap.Facings;
		}
	}

	public USnap_Slope Slope
	{
		get
		{
			return LSnap == null? null: LSnap.Slope;
		}
	}
	
	public USnap LSnap
	{
		get
		{
			return Supports == null? null : Supports.ParentTab as USnap;
		}
	}
	
	public USnap_Supports Supports
	{
		get
		{
			return Flex == null? null : Flex.ParentTab as USnap_Supports;
		}
	}

	public USnap_Flex Flex
	{
		get
		{
			return ParentEntryList == null? null : ParentEntryList.parentTab as USnap_Flex;
		}
	}
	#endregion

	public string[] GetFacings()
	{
		List<string> facings = new List<string>();
	
		// A leading empty item lets the dropdown show that no facing is chosen, and UpdateGui
		// treats an empty value as unchosen.
		facings.Add(string.Empty);

		if (Facings != null)
		{
			foreach (USnap_Facings_Settings_Item props in Facings.Settings.Props)
			{
				// Only facings of the flexible type are offered, listed by their ID strings.
				if (props.FacingEnum == ERFacing.Flexible)
					facings.Add (props.ID.v);
			}
		}
		
		return facings.ToArray();
	}
	
	public USnap_Facing_Flexible facingFlex
	{
		get 
		{
			// Finds the facing tab whose name equals the selected string; the result is null when
			// no tab matches or the match is not a flexible facing.
			return (Facings.tabs.Find(a => a.Name == Facing.GetVString())) as USnap_Facing_Flexible; 
		}
	}
	
	public override void UpdateGui ()
	{
		base.UpdateGui ();
		
		// Auto-selection is skipped while a package loads or the GUI starts, so stored choices are
		// not replaced.
		if (RPackage.IsLoading || InStartGui)
			return;
		
		if (Facing.vStr.IsEmpty() && Facing.itemNames.Length > 0)
		{
			IEnumerable<string> names = 
				from a in Facing.itemNames
				where a.IsNotEmpty()
				select a;
			
			// For example, items {"", "F1"} leave one non-empty name, so "F1" is chosen, while
			// {"", "F1", "F2"} keep the choice empty.
			if (names.Count() == 1)
			{
				Facing.SetVString(names.ElementAt(0));
				Facing.RebuildGui();
			}
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// Moving the facing ends lays the nails out again, as on the ArmorMax segment.
		if (save && entry == X && Flex != null)
			Flex.CalcTForces();
		base.ValueChanged(entry, prevVal, save);
	}
}
