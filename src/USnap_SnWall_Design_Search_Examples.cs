/*
 * Defines a read-only record of a wall design with the same fields and labels as the editable
 * design entries, but without ranges or sliders. A second tab holds such records in an REntryList.
 * A record finds the search through a chain of parents: record to list tab, list tab to its
 * USnap_SnWall_Design parent, then that design's Search. The Show_ properties use the search's
 * option toggles to decide which values appear. The list tab hides itself when the search's snap
 * object turns Show_SnapVars off. example(i) and GetEntryFloat give indexed and name-based access
 * to records and their values.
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
public class USnap_SnWall_Design_Search_Example : RTab {
	/// <summary>
	/// These entries are ReadOnly and have no Val or MinMax, unlike the editable design entries
	/// with the same names.
	/// </summary>
	[RAtt( ERAtt.Name, "H", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "Show_H", true, ERAtt.ReadOnly)]
	public REntryFloat H;
	[RAtt( ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_theta", true, ERAtt.ReadOnly)]
	public REntryFloat theta;
	[HideInInspector]
	[RAtt( ERAtt.Name, "L", ERAtt.Description, "Nail length", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_L", true, ERAtt.ReadOnly)]
	public REntryFloat L;
	[HideInInspector]
	[RAtt( ERAtt.Name, "S_V^", ERAtt.Description, "Vertical nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_S_V", true, ERAtt.ReadOnly)]
	public REntryFloat S_V;
	[RAtt( ERAtt.Name, "S_H^", ERAtt.Description, "Horizontal nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_S_H", true, ERAtt.ReadOnly)]
	[HideInInspector]
	public REntryFloat S_H;
	[HideInInspector]
	[RAtt( ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_delta", true, ERAtt.ReadOnly)]
	public REntryFloat delta;
	[HideInInspector]
	[RAtt( ERAtt.Name, "{d}_fan^", ERAtt.Description, "Nail fan, inclination of last nail", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_deltaFan", true, ERAtt.ReadOnly)]
	public REntryFloat deltaFan;
	[RAtt( ERAtt.Name, "C_d^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_C_d", true, ERAtt.ReadOnly)]
	[HideInInspector]
	public REntryFloat C_d;
	[HideInInspector]
	[RAtt( ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "Show_D", true, ERAtt.ReadOnly)]
	public REntryFloat D;
	/// <summary>
	/// Unlike the fields above, Bolt_Bar_No and the factors of safety keep a default Val.
	/// </summary>
	[HideInInspector]
	[RAtt( ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail Size 10-57", ERAtt.Format, "0.0", ERAtt.Val, 25, ERAtt.ShowIf, "Show_Bolt_Bar_No", true, ERAtt.ReadOnly)]
	public REntryFloat Bolt_Bar_No;
	[RAtt( ERAtt.Name, "FS", ERAtt.Description, "Minimum factor of safety for static loading", ERAtt.Format, "0.00", ERAtt.Val,1.50f, ERAtt.ShowIf, "Static", true, ERAtt.ShowIf, "Show_FS_static", true, ERAtt.ReadOnly)]
	public REntryFloat FS_static;
	[RAtt( ERAtt.Name, "FS_s^", ERAtt.Description, "Minimum factor of safety for seismic loading", ERAtt.Format, "0.00", ERAtt.Val,1.10f, ERAtt.ShowIf, "Seismic", true, ERAtt.ShowIf, "Show_FS_seis", true, ERAtt.ReadOnly)]
	public REntryFloat FS_seis;
	[RAtt( ERAtt.Name, "FS_c", ERAtt.Description, "Minimum factor of safety for staging cuts", ERAtt.Format, "0.00", ERAtt.Val,1.00, ERAtt.ShowIf, "SearchStageCuts", true, ERAtt.ShowIf, "Show_FS_cut", true, ERAtt.ReadOnly)]
	public REntryFloat FS_cut;
	[RAtt( ERAtt.Name, "P", ERAtt.Description, "Total cost, in millions of $", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]
	public REntryFloat TotalCost;
	public USnap_SnWall_Design_Search_Example() {
	}

	// Accessors
	public USnap_SnWall_Design_Search_Examples examples { get { return ParentTab as USnap_SnWall_Design_Search_Examples; } }
	/// <summary>
	/// This is null if the record is not inside a USnap_SnWall_Design_Search_Examples tab or that
	/// tab has no search. In that case every Show_ property returns true and all values are shown.
	/// </summary>
	public USnap_SnWall_Design_Search search { get { return examples==null ? null : examples.search; } }

	// Methods
	public REntryFloat GetEntryFloat(string entry) { return (REntryFloat)GetEntry(entry.AfterLast(".")); }

	// Properties
	public bool Show_H { get { return search == null ? true : search.options.H; } }
	public bool Show_theta { get { return search == null ? true : search.options.theta; } }
	public bool Show_L { get { return search == null ? true : search.options.L; } }
	public bool Show_S_V { get { return search == null ? true : search.options.S_V; } }
	public bool Show_S_H { get { return search == null ? true : search.options.S_H; } }
	public bool Show_delta { get { return search == null ? true : search.options.delta; } }
	/// <summary>
	/// Both the delta and deltaFan toggles must be on, matching the editable design's rule.
	/// </summary>
	public bool Show_deltaFan { get { return search == null ? true : search.options.delta && search.options.deltaFan; } }
	public bool Show_C_d { get { return search == null ? true : search.options.C_d; } }
	public bool Show_D { get { return search == null ? true : search.options.D; } }
	public bool Show_Bolt_Bar_No { get { return search == null ? true : search.options.Bolt_Bar_No; } }
	public bool Show_FS_static { get { return search == null ? true : search.options.FS_static; } }
	public bool Show_FS_seis { get { return search == null ? true : search.options.FS_seis; } }
	public bool Show_FS_cut { get { return search == null ? true : search.options.FS_cut; } }
	/// <summary>
	/// Uses the same dollar conversion as the editable design, so a stored 0.75 reads as 750,000.
	/// </summary>
	public float totalCost { get{ return TotalCost*1e6f; } set{ TotalCost.w = value/1e6f; } }
} // end class USnap_SnWall_Design_Search_Example
[Serializable]
[RAtt( ERAtt.Name, "Examples", ERAtt.Description, "Search examples" )]
public class USnap_SnWall_Design_Search_Examples : RTab {
	/// <summary>
	/// Each item is expected to be a USnap_SnWall_Design_Search_Example; example(i) returns null
	/// for any item that is not.
	/// </summary>
	[RAtt( ERAtt.Name, "Examples", ERAtt.Description, "Search examples" )]
	public REntryList Examples;
	public USnap_SnWall_Design_Search_Examples() {
	}

	// Properties
	public override bool CanShow { get { return search == null ? true : search.snap.Show_SnapVars; } set { base.CanShow = value; } }

	// Accessors
	public USnap_SnWall_Design design { get { return ParentTab as USnap_SnWall_Design; } }
	/// <summary>
	/// This is null when the parent tab is not a USnap_SnWall_Design. search, CanShow and each
	/// record's search then fall back to null or true.
	/// </summary>
	public USnap_SnWall_Design_Search search { get { return design==null ? null : design.Search; } }

	// Methods
	public USnap_SnWall_Design_Search_Example example(int i) { return Examples == null ? null : Examples.Items[i] as USnap_SnWall_Design_Search_Example; }
} // end class USnap_SnWall_Design_Search_Examples
