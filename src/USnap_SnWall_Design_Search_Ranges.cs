/*
 * Holds the editable search ranges for each wall design variable, plus the minimum factors of
 * safety a candidate must meet. Each range is a three-component entry that its description defines
 * as minimum, maximum and resolution. Visibility follows the same pattern as the original-design
 * and result tabs. Every field's ShowIf names a Show_ property here, and each of those reads the
 * matching option flag on the parent search, falling back to visible when there is no such parent.
 * Unlike on those tabs, the factors of safety here carry no ReadOnly flag.
 */
using System;
using System.Linq;
using UnityEngine;
using LorriMex;

[Serializable, RAtt(ERAtt.Name, "Options", ERAtt.Description, "Wall options")]
public class USnap_SnWall_Design_Search_Ranges : RTab
{
	/// <summary>
	/// H has only a metric default, 5 to 20 in steps of 0.5; the fields from theta down to D carry
	/// only a US default through ValUS.
	/// </summary>
	[RAtt(ERAtt.Name, "H", ERAtt.Description, "Wall height, (min, max, resolution)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.Val, "5, 20, 0.5", ERAtt.ShowIf, "Show_H", true)]
    public REntryV3 H;
	[RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Wall batter angle, degrees from vertical, (min, max, resolution)", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ValUS, "0, 40, 2", ERAtt.ShowIf, "Show_theta", true)]
    public REntryV3 theta;
	/// <summary>
	/// Fields from L to Bolt_Bar_No are kept out of the Unity Inspector by HideInInspector.
	/// </summary>
	[RAtt(ERAtt.Name, "L", ERAtt.Description, "Nail length, (min, max, resolution)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ValUS, "5, 40, 1", ERAtt.ShowIf, "Show_L", true), HideInInspector]
    public REntryV3 L;
	[RAtt(ERAtt.Name, "S_V^", ERAtt.Description, "Vertical nail spacing, (min, max, resolution)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ValUS, "2, 10, 0.5", ERAtt.ShowIf, "Show_S_V", true), HideInInspector]
    public REntryV3 S_V;
	[RAtt(ERAtt.Name, "S_H^", ERAtt.Description, "Horizontal nail spacing, (min, max, resolution)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ValUS, "2, 10, 0.5", ERAtt.ShowIf, "Show_S_H", true), HideInInspector]
    public REntryV3 S_H;
	[RAtt(ERAtt.Name, "{d}", ERAtt.Description, "Nail inclination, degrees from horizontal, (min, max, resolution)", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ValUS, "4, 40, 1", ERAtt.ShowIf, "Show_delta", true), HideInInspector]
    public REntryV3 delta;
	[RAtt(ERAtt.Name, "{d}_fan^", ERAtt.Description, "Nail fan, inclination of last nail, (min, max, resolution)", ERAtt.Unit, "^o", ERAtt.Format, "0.0", ERAtt.ValUS, "4, 40, 1", ERAtt.ShowIf, "Show_deltaFan", true), HideInInspector]
    public REntryV3 deltaFan;
	[RAtt(ERAtt.Name, "C_d^", ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail, (min, max, resolution)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ValUS, "1, 3, 0.5", ERAtt.ShowIf, "Show_C_d", true), HideInInspector]
    public REntryV3 C_d;
	[RAtt(ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter, (min, max, resolution)", ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.ValUS, "8, 12, 1", ERAtt.ShowIf, "Show_D", true), HideInInspector]
    public REntryV3 D;
	/// <summary>
	/// Bar size is the one range with both defaults, 10 to 57 metric and 3 to 18 US, stepping by 1;
	/// its format shows whole numbers where the other tabs show one decimal.
	/// </summary>
	[RAtt(ERAtt.Name, "Bar No", ERAtt.Description, "Bar #, nail size: 10-57 (min, max, resolution)", ERAtt.DescriptionUS, "Bar #, nail size: 3-18 (min, max, resolution)" , ERAtt.Unit, "Bar #", ERAtt.Format, "0", ERAtt.Val, "10, 57, 1", ERAtt.ValUS, "3, 18, 1", ERAtt.ShowIf, "Show_Bolt_Bar_No", true), HideInInspector]
    public REntryV3 Bolt_Bar_No;
	[RAtt(ERAtt.Name, "FS", ERAtt.Description, "Minimum factor of safety for static loading", ERAtt.Format, "0.00", ERAtt.Val, 1.5f, ERAtt.ShowIf, "Static", true, ERAtt.ShowIf, "Show_FS_static", true)]
    public REntryFloat FS_static;
	[RAtt(ERAtt.Name, "FS_s^", ERAtt.Description, "Minimum factor of safety for seismic loading", ERAtt.Format, "0.00", ERAtt.Val, 1.1f, ERAtt.ShowIf, "Seismic", true, ERAtt.ShowIf, "Show_FS_seis", true)]
    public REntryFloat FS_seis;
    [RAtt(ERAtt.Name, "FS_c", ERAtt.Description, "Minimum factor of safety for staging cuts", ERAtt.Format, "0.00", ERAtt.Val, 1.00, ERAtt.ShowIf, "SearchStageCuts", true, ERAtt.ShowIf, "Show_FS_cut", true)]
    public REntryFloat FS_cut;
    
    /// <summary>
    /// Null when the parent tab is not a USnap_SnWall_Design_Search; every Show_ property then
    /// returns true.
    /// </summary>
    public USnap_SnWall_Design_Search search
    {
        get { return ParentTab as USnap_SnWall_Design_Search; }
    }
    public bool Show_H { get { return (search == null) ? true : (bool)search.options.H; } }
    public bool Show_theta { get { return (search == null) ? true : (bool)search.options.theta; } }
    public bool Show_L { get { return (search == null) ? true : (bool)search.options.L; } }
    public bool Show_S_V { get { return (search == null) ? true : (bool)search.options.S_V; } }
    public bool Show_S_H { get { return (search == null) ? true : (bool)search.options.S_H; } }
    public bool Show_delta { get { return (search == null) ? true : (bool)search.options.delta; } }
    /// <summary>
    /// Requires both the delta and deltaFan flags, so turning off nail inclination also hides its
    /// fan range.
    /// </summary>
    public bool Show_deltaFan { get { return (search == null) ? true : (bool)search.options.delta && (bool)search.options.deltaFan; } }
    public bool Show_C_d { get { return (search == null) ? true : (bool)search.options.C_d; } }
    public bool Show_D { get { return (search == null) ? true : (bool)search.options.D; } }
    public bool Show_Bolt_Bar_No { get { return (search == null) ? true : (bool)search.options.Bolt_Bar_No; } }
    /// <summary>
    /// The safety-factor flags are separate properties from the design-variable flags, so a factor
    /// can be shown while its variables are hidden, or the reverse.
    /// </summary>
    public bool Show_FS_static { get { return (search == null) ? true : (bool)search.options.FS_static; } }
    public bool Show_FS_seis { get { return (search == null) ? true : (bool)search.options.FS_seis; } }
    public bool Show_FS_cut { get { return (search == null) ? true : (bool)search.options.FS_cut; } }

}
