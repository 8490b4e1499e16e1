/*
 * Holds the result of a SNAP design search: the chosen wall geometry and nail layout, the factors
 * of safety, and the total cost. It also holds the savings against the original design, how many
 * designs SNAP evaluated against how many were possible, and the runtimes of both. All fields are
 * read-only. Design-variable visibility needs both the parent search's option flag and the package
 * check in Show_SnapVars. Factors of safety follow only their option flags, and cost, savings,
 * counts and times have no ShowIf at all.
 */
using System;
using System.Linq;
using UnityEngine;
using LorriMex;

[Serializable, RAtt(ERAtt.Name, "Options", ERAtt.Description, "Wall options")]
public class USnap_SnWall_Design_Search_Snap : RTab
{  
	[RAtt(ERAtt.Name, "H", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "Show_H", true, ERAtt.ReadOnly)]
    public REntryFloat H;
	
	[RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ShowIf, "Show_theta", true, ERAtt.ReadOnly)]
    public REntryFloat theta;
	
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
	/// Unlike on the original-design tab, bar size has no default value here.
	/// </summary>
	[RAtt(ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail Size 10-57", ERAtt.Format, "0.0"   , ERAtt.ShowIf, "Show_Bolt_Bar_No", true	, ERAtt.ReadOnly),HideInInspector]
    
    public REntryFloat Bolt_Bar_No;

	[RAtt(ERAtt.Name, "FS", ERAtt.Description, "Minimum factor of safety for static loading", ERAtt.Format, "0.00", ERAtt.Val, 1.5f, ERAtt.ShowIf, "Static", true, ERAtt.ShowIf, "Show_FS_static", true, ERAtt.ReadOnly)]
    public REntryFloat FS_static;
	
	[RAtt(ERAtt.Name, "FS_s^", ERAtt.Description, "Minimum factor of safety for seismic loading", ERAtt.Format, "0.00", ERAtt.Val, 1.1f, ERAtt.ShowIf, "Seismic", true, ERAtt.ShowIf, "Show_FS_seis", true, ERAtt.ReadOnly)]
    public REntryFloat FS_seis;
    [RAtt(ERAtt.Name, "FS_c", ERAtt.Description, "Minimum factor of safety for staging cuts", ERAtt.Format, "0.00", ERAtt.Val, 1.00, ERAtt.ShowIf, "SearchStageCuts", true, ERAtt.ShowIf, "Show_FS_cut", true, ERAtt.ReadOnly)]
    public REntryFloat FS_cut;

	/// <summary>
	/// Cost defaults to 0 here while Savings defaults to 1, both in millions.
	/// </summary>
	[RAtt(ERAtt.Name, "P", ERAtt.Description, "Total cost, in millions of $", ERAtt.Val, 0, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]
    public REntryFloat TotalCost;
    
    [RAtt(ERAtt.Name, "Savings", ERAtt.Description, "Savings, in millions of $, compared to original design", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]
    public REntryFloat Savings;

    /// <summary>
    /// Shares the display name Savings with the field above; the unit, % rather than M$, and the
    /// format 0 tell them apart, and it is stored as a plain percentage with no scaling accessor.
    /// </summary>
    [RAtt(ERAtt.Name, "Savings", ERAtt.Description, "Savings percentage, compared to original design", ERAtt.Val, 0, ERAtt.Unit, "%", ERAtt.Format, "0", ERAtt.ReadOnly)]
    public REntryFloat SavingsPercent;
    /// <summary>
    /// Design counts are held as floats; TotalExampleN uses the N0 format, so under a culture with
    /// comma separators 1234567 shows as 1,234,567.
    /// </summary>
    [RAtt(ERAtt.Name, "SNAP #", ERAtt.Description, "Number of designs evaluated by SNAP", ERAtt.Val, 0, ERAtt.Format, "0", ERAtt.ReadOnly)]
    public REntryFloat SnapExampleN;
    [RAtt(ERAtt.Name, "Total #", ERAtt.Description, "Total number of possible designs", ERAtt.Val, 0, ERAtt.Format, "N0", ERAtt.ReadOnly)]
    public REntryFloat TotalExampleN;
    /// <summary>
    /// Runtimes are plain strings, so the code that fills them decides their wording and units.
    /// </summary>
    [RAtt(ERAtt.Name, "SNAP Time", ERAtt.Description, "Runtime for SNAP design", ERAtt.ReadOnly)]
    public REntryString SnapTime;
    [RAtt(ERAtt.Name, "Search Time", ERAtt.Description, "Runtime for exhaustive search", ERAtt.ReadOnly)]
    public REntryString TotalTime;
    

    /// <summary>
    /// Null when the parent tab is not a USnap_SnWall_Design_Search.
    /// </summary>
    public USnap_SnWall_Design_Search search
    {
        get { return ParentTab as USnap_SnWall_Design_Search; }
    }
    /// <summary>
    /// Design variables are hidden unless the package is SNAP3, or SNAP_2013 with the
    /// Standard upgrade or later; cost, safety factors and counts are not gated by this.
    /// </summary>
    public bool Show_SnapVars
    {
        // With no parent search this returns true before the package is read; otherwise it depends
        // only on Pkg, not on any search option.
        get { return search == null ? true : Pkg.Package == ERPackage.SNAP3 || (Pkg.Package == ERPackage.SNAP_2013 && Pkg.Upgrade >= ERUpgrade.Standard); }
    }
    /// <summary>
    /// Each design-variable condition is true only if both the option flag and Show_SnapVars hold,
    /// so a set flag still hides the value when the package check fails.
    /// </summary>
    public bool Show_H { get { return (search == null) ? true : ((bool)search.options.H && Show_SnapVars); } }
    public bool Show_theta { get { return (search == null) ? true : ((bool)search.options.theta && Show_SnapVars); } }
    public bool Show_L { get { return (search == null) ? true : ((bool)search.options.L && Show_SnapVars); } }
    public bool Show_S_V { get { return (search == null) ? true : ((bool)search.options.S_V && Show_SnapVars); } }
    public bool Show_S_H { get { return (search == null) ? true : ((bool)search.options.S_H && Show_SnapVars); } }
    public bool Show_delta { get { return (search == null) ? true : ((bool)search.options.delta && Show_SnapVars); } }
    /// <summary>
    /// The fan angle needs three conditions: the delta flag, the deltaFan flag and the package
    /// check.
    /// </summary>
    public bool Show_deltaFan { get { return (search == null) ? true : ((bool)search.options.delta && (bool)search.options.deltaFan && Show_SnapVars); } }
    public bool Show_C_d { get { return (search == null) ? true : ((bool)search.options.C_d && Show_SnapVars); } }
    public bool Show_D { get { return (search == null) ? true : ((bool)search.options.D && Show_SnapVars); } }
    public bool Show_Bolt_Bar_No { get { return (search == null) ? true : ((bool)search.options.Bolt_Bar_No && Show_SnapVars); } }
    /// <summary>
    /// Factors of safety skip the package check and follow only their option flags.
    /// </summary>
    public bool Show_FS_static { get { return (search == null) ? true : (bool)search.options.FS_static; } }
    public bool Show_FS_seis { get { return (search == null) ? true : (bool)search.options.FS_seis; } }
    public bool Show_FS_cut { get { return (search == null) ? true : (bool)search.options.FS_cut; } }
    /// <summary>
    /// Reads and writes cost in dollars against the stored millions, dividing by 1e6 on set.
    /// </summary>
    public float totalCost
    {
        get { return TotalCost * 1e6f; }
        set { TotalCost.w = value / 1e6f; }
    }
    /// <summary>
    /// Works the same way for savings: assigning 750,000 stores 0.75, shown as 0.750 M$.
    /// </summary>
    public float savings
    {
        get { return Savings * 1e6f; }
        set { Savings.w = value / 1e6f; }
    }
}
