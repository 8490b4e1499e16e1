/*
 * Holds the read-only figures of the original wall design that a design search compares against:
 * geometry, nail layout, bar size, minimum factors of safety and total cost. Each field's
 * attribute names a Show_ property of this class as its ShowIf condition. Those properties read
 * the matching flag from the options of the parent search tab, so one set of option flags governs
 * this tab as well as the ranges and result tabs. Cost is stored in millions and exposed in
 * dollars through totalCost.
 */
using System;
using System.Linq;
using UnityEngine;
using LorriMex;

[Serializable, RAtt(ERAtt.Name, "Options", ERAtt.Description, "Wall options")]
public class USnap_SnWall_Design_Search_Original : RTab
{
    /// <summary>
    /// The ShowIf condition points at Show_IsOriginalLoaded, which returns false in every case, so
    /// this flag's display condition is never met; its default value is false.
    /// </summary>
    [RAtt(ERAtt.Name, "Original Loaded", ERAtt.Description, "Has original design been loaded", ERAtt.ShowIf, "Show_IsOriginalLoaded", true, ERAtt.Val, false)]
    public REntryBool IsOriginalLoaded;
    
    [RAtt(ERAtt.Name, "H", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "Show_H", true, ERAtt.ReadOnly)]
    public REntryFloat H;
	[RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_theta", true, ERAtt.ReadOnly)]
    public REntryFloat theta;
	/// <summary>
	/// From L down through Bolt_Bar_No the fields also carry Unity's HideInInspector, keeping them
	/// out of the Unity Inspector, while H, theta, the safety factors and cost stay visible there.
	/// </summary>
	[RAtt(ERAtt.Name, "L", ERAtt.Description, "Nail length", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_L", true, ERAtt.ReadOnly), HideInInspector]
    public REntryFloat L;
	[RAtt(ERAtt.Name, "S_V^", ERAtt.Description, "Vertical nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_S_V", true, ERAtt.ReadOnly), HideInInspector]
    public REntryFloat S_V;
	[RAtt(ERAtt.Name, "S_H^", ERAtt.Description, "Horizontal nail spacing", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_S_H", true, ERAtt.ReadOnly), HideInInspector]
    public REntryFloat S_H;
	[RAtt(ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_delta", true, ERAtt.ReadOnly), HideInInspector]
    public REntryFloat delta;
	[RAtt(ERAtt.Name, "{d}_fan^", ERAtt.Description, "Nail fan, inclination of last nail", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_deltaFan", true, ERAtt.ReadOnly), HideInInspector]
    public REntryFloat deltaFan;
	[RAtt(ERAtt.Name, "C_d^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ShowIf, "Show_C_d", true, ERAtt.ReadOnly), HideInInspector]
    public REntryFloat C_d;
	[RAtt(ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "Show_D", true, ERAtt.ReadOnly)  , HideInInspector]
    public REntryFloat D;
	
	/// <summary>
	/// Unlike the matching field on the result tab, this one defaults to 25; the description
	/// switches between the US range 3-18 and the metric range 10-57.
	/// </summary>
	[RAtt(ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail Size 10-57", ERAtt.Format, "0.0"   , ERAtt.Val, 25  , ERAtt.ShowIf, "Show_Bolt_Bar_No", true	, ERAtt.ReadOnly),HideInInspector]
    
    public REntryFloat Bolt_Bar_No;
										  
	/// <summary>
	/// Each safety factor carries two ShowIf conditions: a loading-case name and its own Show_
	/// property.
	/// </summary>
	[RAtt(ERAtt.Name, "FS", ERAtt.Description, "Minimum factor of safety for static loading", ERAtt.Format, "0.00", ERAtt.Val, 1.5f, ERAtt.ShowIf, "Static", true, ERAtt.ShowIf, "Show_FS_static", true, ERAtt.ReadOnly)]
    public REntryFloat FS_static;
	
	[RAtt(ERAtt.Name, "FS_s^", ERAtt.Description, "Minimum factor of safety for seismic loading", ERAtt.Format, "0.00", ERAtt.Val, 1.1f, ERAtt.ShowIf, "Seismic", true, ERAtt.ShowIf, "Show_FS_seis", true, ERAtt.ReadOnly)]
    public REntryFloat FS_seis;
    [RAtt(ERAtt.Name, "FS_c", ERAtt.Description, "Minimum factor of safety for staging cuts", ERAtt.Format, "0.00", ERAtt.Val, 1.00, ERAtt.ShowIf, "SearchStageCuts", true, ERAtt.ShowIf, "Show_FS_cut", true, ERAtt.ReadOnly)]
    public REntryFloat FS_cut;

    [RAtt(ERAtt.Name, "P", ERAtt.Description, "Total cost, in millions of $", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]
    public REntryFloat TotalCost;
    

    /// <summary>
    /// Resolves to null when this tab's parent is not a USnap_SnWall_Design_Search, because of the
    /// as cast; every Show_ property below then returns true.
    /// </summary>
    public USnap_SnWall_Design_Search search
    {
        get { return ParentTab as USnap_SnWall_Design_Search; }
    }
    public bool Show_IsOriginalLoaded { get { return false; } }
    /// <summary>
    /// Each Show_ property casts the like-named entry of search.options to bool.
    /// </summary>
    public bool Show_H { get { return (search == null) ? true : (bool)search.options.H; } }
    public bool Show_theta { get { return (search == null) ? true : (bool)search.options.theta; } }
    public bool Show_L { get { return (search == null) ? true : (bool)search.options.L; } }
    public bool Show_S_V { get { return (search == null) ? true : (bool)search.options.S_V; } }
    public bool Show_S_H { get { return (search == null) ? true : (bool)search.options.S_H; } }
    public bool Show_delta { get { return (search == null) ? true : (bool)search.options.delta; } }
    /// <summary>
    /// The fan angle is shown only when both delta and deltaFan are on, since the conditional
    /// operator binds more loosely than &amp;&amp;.
    /// </summary>
    public bool Show_deltaFan { get { return (search == null) ? true : (bool)search.options.delta && (bool)search.options.deltaFan; } }
    public bool Show_C_d { get { return (search == null) ? true : (bool)search.options.C_d; } }
    public bool Show_D { get { return (search == null) ? true : (bool)search.options.D; } }
    public bool Show_Bolt_Bar_No { get { return (search == null) ? true : (bool)search.options.Bolt_Bar_No; } }
    public bool Show_FS_static { get { return (search == null) ? true : (bool)search.options.FS_static; } }
    public bool Show_FS_seis { get { return (search == null) ? true : (bool)search.options.FS_seis; } }
    public bool Show_FS_cut { get { return (search == null) ? true : (bool)search.options.FS_cut; } }
    /// <summary>
    /// Converts between dollars and the stored millions: setting 2,500,000 writes 2.5 into
    /// TotalCost, shown as 2.500 by its format, and reading returns 2.5 × 1e6.
    /// </summary>
    public float totalCost
    {
        get { return TotalCost * 1e6f; }
        set { TotalCost.w = value / 1e6f; }
    }
}
