/*
 * Holds a set of editable wall design values: height, batter, nail layout, drill hole, bar size,
 * minimum factors of safety and total cost. Each value is an REntryFloat tagged with a label,
 * unit, format, range and default. Each entry's ShowIf key names one of the Show_ properties
 * below. Those properties read the matching toggle in the parent search's options, so the parent's
 * option choices decide which values appear. Cost is stored in millions and exposed in dollars
 * through totalCost.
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
public class USnap_SnWall_Design_Search_Current : RTab {
	/// <summary>
	/// The range 0 to 20 and the default 2.77 are in the stated unit, m. The same MinMax, Val and
	/// Slider pattern repeats on the editable entries below.
	/// </summary>
	[RAtt( ERAtt.Name, "H", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.MinMax, 0,20,ERAtt.Val,2.77f, ERAtt.Slider, ERAtt.ShowIf,"Show_H", true)]
	public REntryFloat H;
	[RAtt( ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.MinMax, 0,90,ERAtt.Val,21.5, ERAtt.Slider, ERAtt.ShowIf,"Show_theta", true)]
	public REntryFloat theta;
	/// <summary>
	/// HideInInspector affects only Unity's Inspector. It is separate from the Show_L condition
	/// named by ShowIf.
	/// </summary>
	[HideInInspector]
	[RAtt( ERAtt.Name, "L", ERAtt.Description, "Nail length", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.MinMax, 0,80,ERAtt.Val,5.49f, ERAtt.Slider, ERAtt.ShowIf,"Show_L", true)]
	public REntryFloat L;
	[HideInInspector]
	[RAtt( ERAtt.Name, "S_V^", ERAtt.Description, "Vertical nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.MinMax, .1f,5f,ERAtt.Val,.79f, ERAtt.Slider, ERAtt.ShowIf,"Show_S_V", true)]
	public REntryFloat S_V;
	[RAtt( ERAtt.Name, "S_H^", ERAtt.Description, "Horizontal nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.MinMax, .1f,5,ERAtt.Val,.79f, ERAtt.Slider, ERAtt.ShowIf,"Show_S_H", true)]
	[HideInInspector]
	public REntryFloat S_H;
	[HideInInspector]
	[RAtt( ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.MinMax, 0,90,ERAtt.Val,20f, ERAtt.Slider, ERAtt.ShowIf,"Show_delta", true)]
	public REntryFloat delta;
	[RAtt( ERAtt.Name, "{d}_fan^", ERAtt.Description, "Nail fan, inclination of last nail", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.MinMax, 0,90,ERAtt.Val,20f, ERAtt.Slider, ERAtt.ShowIf,"Show_deltaFan", true)]
	[HideInInspector]
	public REntryFloat deltaFan;
	[HideInInspector]
	[RAtt( ERAtt.Name, "C_d^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.MinMax, 0,3,ERAtt.Val,0.3f, ERAtt.Slider, ERAtt.ShowIf,"Show_C_d", true)]
	public REntryFloat C_d;
	/// <summary>
	/// The range is 0 to 304.8 mm with a default of 203.2 mm, and Format "0" shows whole
	/// millimetres.
	/// </summary>
	[HideInInspector]
	[RAtt( ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.MinMax, 0,304.8,ERAtt.Val,203.2f, ERAtt.Slider, ERAtt.ShowIf,"Show_D", true)]
	public REntryFloat D;
	/// <summary>
	/// This entry is ReadOnly and has no MinMax or Slider, unlike the entries above. Its default of
	/// 25 lies inside the 10-57 size range given in the description.
	/// </summary>
	[HideInInspector]
	[RAtt( ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail Size 10-57", ERAtt.Format, "0.0", ERAtt.Val, 25, ERAtt.ShowIf, "Show_Bolt_Bar_No", true, ERAtt.ReadOnly)]
	public REntryFloat Bolt_Bar_No;
	/// <summary>
	/// Each factor of safety carries two ShowIf conditions: a name not defined in this class, such
	/// as Static, plus its own Show_ property.
	/// </summary>
	[RAtt( ERAtt.Name, "FS", ERAtt.Description, "Minimum factor of safety for static loading", ERAtt.Format, "0.00", ERAtt.Val,1.50f, ERAtt.ShowIf, "Static", true, ERAtt.ShowIf, "Show_FS_static", true, ERAtt.ReadOnly)]
	public REntryFloat FS_static;
	[RAtt( ERAtt.Name, "FS_s^", ERAtt.Description, "Minimum factor of safety for seismic loading", ERAtt.Format, "0.00", ERAtt.Val,1.10f, ERAtt.ShowIf, "Seismic", true, ERAtt.ShowIf, "Show_FS_seis", true, ERAtt.ReadOnly)]
	public REntryFloat FS_seis;
	[RAtt( ERAtt.Name, "FS_c", ERAtt.Description, "Minimum factor of safety for staging cuts", ERAtt.Format, "0.00", ERAtt.Val,1.00, ERAtt.ShowIf, "SearchStageCuts", true, ERAtt.ShowIf, "Show_FS_cut", true, ERAtt.ReadOnly)]
	public REntryFloat FS_cut;
	/// <summary>
	/// This value is held in millions of dollars; read or write it in dollars through totalCost.
	/// </summary>
	[RAtt( ERAtt.Name, "P", ERAtt.Description, "Total cost, in millions of $", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]
	public REntryFloat TotalCost;
	public USnap_SnWall_Design_Search_Current() {
	}

	// Accessors
	public USnap_SnWall_Design_Search search { get { return ParentTab as USnap_SnWall_Design_Search; } }

	// Properties
	public bool Show_H { get { return search == null ? true : search.options.H; } }
	public bool Show_theta { get { return search == null ? true : search.options.theta; } }
	public bool Show_L { get { return search == null ? true : search.options.L; } }
	public bool Show_S_V { get { return search == null ? true : search.options.S_V; } }
	public bool Show_S_H { get { return search == null ? true : search.options.S_H; } }
	public bool Show_delta { get { return search == null ? true : search.options.delta; } }
	/// <summary>
	/// This needs both the delta and deltaFan options on, so the fan angle never shows while the
	/// inclination toggle is off.
	/// </summary>
	public bool Show_deltaFan { get { return search == null ? true : search.options.delta && search.options.deltaFan; } }
	public bool Show_C_d { get { return search == null ? true : search.options.C_d; } }
	public bool Show_D { get { return search == null ? true : search.options.D; } }
	public bool Show_Bolt_Bar_No { get { return search == null ? true : search.options.Bolt_Bar_No; } }
	public bool Show_FS_static { get { return search == null ? true : search.options.FS_static; } }
	public bool Show_FS_seis { get { return search == null ? true : search.options.FS_seis; } }
	public bool Show_FS_cut { get { return search == null ? true : search.options.FS_cut; } }
	/// <summary>
	/// Converts between dollars and the stored millions. Setting 2,500,000 writes 2.5 to
	/// TotalCost.w, which shows as 2.500 M$, and reading multiplies back by 1e6. As a float,
	/// amounts in the millions keep only about seven significant digits.
	/// </summary>
	public float totalCost { get{ return TotalCost*1e6f; } set{ TotalCost.w = value/1e6f; } }
} // end class USnap_SnWall_Design_Search_Current
