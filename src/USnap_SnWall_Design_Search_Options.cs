/*
 * Holds one on/off toggle per wall design value. The editable and example design tabs read these
 * toggles through their Show_ properties to decide which values to show. All defaults are off
 * except the static factor of safety. Saving a change keeps the delta and fan toggles consistent
 * and then asks the parent search to recalculate its entries.
 */
using UnityEngine;
using System;
using System.Linq;
using LorriMex;
using R_Geo;
using R_Eng;
using R_Set;
//------+---------+---------+---------+---------+---------+---------+---------+---------+---------+---------+--
[Serializable]
[RAtt( ERAtt.Name, "Options", ERAtt.Description, "Wall options" )]
public class USnap_SnWall_Design_Search_Options : RTab {
	[RAtt( ERAtt.Name, "H", ERAtt.Description, "Wall height", ERAtt.Val, false)]
	public REntryBool H;
	[RAtt( ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical", ERAtt.Val, false)]
	public REntryBool theta;
	[HideInInspector]
	[RAtt( ERAtt.Name, "L", ERAtt.Description, "Nail length", ERAtt.Val, false)]
	public REntryBool L;
	[HideInInspector]
	[RAtt( ERAtt.Name, "S_V^", ERAtt.Description, "Vertical nail spacing", ERAtt.Val, false)]
	public REntryBool S_V;
	[HideInInspector]
	[RAtt( ERAtt.Name, "S_H^", ERAtt.Description, "Horizontal nail spacing", ERAtt.Val, false, ERAtt.ShowIf,"Show_S_H",true)]
	public REntryBool S_H;
	[RAtt( ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal", ERAtt.Val, false)]
	[HideInInspector]
	public REntryBool delta;
	[RAtt( ERAtt.Name, "{d}_fan^", ERAtt.Description, "Nail fan, inclination of last nail", ERAtt.Val, false, ERAtt.ShowIf,"Show_deltaFan",true)]
	[HideInInspector]
	public REntryBool deltaFan;
	[RAtt( ERAtt.Name, "C_d^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail", ERAtt.Val, false)]
	[HideInInspector]
	public REntryBool C_d;
	[RAtt( ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter", ERAtt.Val, false)]
	[HideInInspector]
	public REntryBool D;
	[RAtt( ERAtt.Name, "Bar No", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail Size 10-57", ERAtt.Val, false)]
	[HideInInspector]
	public REntryBool Bolt_Bar_No;
	[RAtt( ERAtt.Name, "FS", ERAtt.Description, "Minimum factor of safety for static loading", ERAtt.Val,true)]
	public REntryBool FS_static;
	[RAtt( ERAtt.Name, "FS_s^", ERAtt.Description, "Minimum factor of safety for seismic loading", ERAtt.Val,false)]
	public REntryBool FS_seis;
	[RAtt( ERAtt.Name, "FS_c^", ERAtt.Description, "Minimum factor of safety for staging cuts", ERAtt.Val,false)]
	public REntryBool FS_cut;
	[RAtt( ERAtt.Name, "Cut_s^", ERAtt.Description, "Allow staging cut skipping, taking 2 or more stage cuts at once", ERAtt.Val, false, ERAtt.ShowIf,"ShowSkipStageCuts", true)]
	public REntryBool SkipStageCuts;
	public USnap_SnWall_Design_Search_Options() {
	}

	// Accessors
	public USnap_SnWall_Design_Search search { get { return ParentTab as USnap_SnWall_Design_Search; } }

	// Properties
	public bool Show_S_H { get { return search == null || search.SnWall == null ? false : !search.SnWall.TabNails.SameSvSh; } }
	/// <summary>
	/// Needs the delta toggle on and the wall's nails object to report Show_deltaFan.
	/// </summary>
	public bool Show_deltaFan { get { return search == null || search.SnWall == null ? false : delta && search.SnWall.nails.Show_deltaFan; } }
	public bool ShowSkipStageCuts { get { bool ret = FS_cut; if (false && ret) return true; return false; } }

	// Events
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		// When a saved change turns delta off, deltaFan is cleared as well, because the design
		// tabs show the fan angle only when both toggles are on. Clearing it before CalcEntries
		// lets the recalculation see the updated pair.
		if (save && entry == delta && !delta && deltaFan) {
			deltaFan.v = false;
		}
		// Recalculation runs only on saved changes and reads search directly, so this tab is
		// expected to sit under a search when saving.
		if (save)
			search.CalcEntries();
		// The base handler runs last, after the toggles and the search entries are updated.
		base.ValueChanged(entry, prevVal, save);
	} // end ValueChanged
} // end class USnap_SnWall_Design_Search_Options
