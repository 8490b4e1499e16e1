/*
 * Holds the target wall parameters that the user asks the design search to meet. The entries
 * mirror the actual-parameter tab but are editable, except the bar number. A row shows only when
 * the search option for that quantity is on and the model marks it as important. Any edit calls
 * the model's Search before the base change handling, so changing a target reruns the search.
 */
using LorriMex;
using System;
using UnityEngine;
using E = LorriMex.ERAtt;

[Serializable, RAtt(E.Name, "Options", E.Description, "Wall options")]
public class USnap_SnWall_Design_Model_ParametersDesired : RTab
{
    #region Desired Definitions

    /// <summary>
    /// Each E.ShowIf string must match a Show_ property name below; renaming one side without the
    /// other breaks the link between the row and its condition.
    /// </summary>
    [RAtt(E.Name, "H", E.Description, "Wall height", E.Unit, "m", E.Format, "0.00", E.FormatUS, "0.0", E.MinMax, 0, 20, E.Val, 2.77f, E.Slider, E.ShowIf, "Show_H", true)]
    public REntryFloat H;
    [RAtt(E.Name, "{q}", E.Description, "Wall batter angle, degrees from vertical", E.Unit, "^o", E.Format, "0.0", E.MinMax, 0, 60, E.Val, 21.5, E.Slider, E.ShowIf, "Show_theta", true)]
    public REntryFloat theta;

    [RAtt(E.Name, "L", E.Description, "Nail length", E.Unit, "m", E.Format, "0.00", E.MinMax, 0, 80, E.Val, 5.49f, E.Slider, E.ShowIf, "Show_L", true), HideInInspector]
    public REntryFloat L;
    [RAtt(E.Name, "S_V^", E.Description, "Vertical nail spacing", E.Unit, "m", E.Format, "0.00", E.MinMax, 0.1f, 5f, E.Val, 0.79f, E.Slider, E.ShowIf, "Show_S_V", true), HideInInspector]
    public REntryFloat S_V;
    [RAtt(E.Name, "S_H^", E.Description, "Horizontal nail spacing", E.Unit, "m", E.Format, "0.00", E.MinMax, 0.1f, 5, E.Val, 0.79f, E.Slider, E.ShowIf, "Show_S_H", true), HideInInspector]
    public REntryFloat S_H;
    [RAtt(E.Name, "{d}", E.Description, "Nail inclination, degrees from horizontal", E.Unit, "^o", E.Format, "0.0", E.MinMax, 0, 90, E.Val, 20f, E.Slider, E.ShowIf, "Show_delta", true), HideInInspector]
    public REntryFloat delta;
    [RAtt(E.Name, "{d}_fan^", E.Description, "Nail inclination, degrees from horizontal", E.Unit, "^o", E.Format, "0.0", E.MinMax, 0, 90, E.Val, 20f, E.Slider, E.ShowIf, "Show_deltaFan", true), HideInInspector]
    public REntryFloat deltaFan;
    [RAtt(E.Name, "C_d^", E.Description, "Cantilever distance, vertical distance from top of wall to top nail", E.Unit, "m", E.Format, "0.00", E.MinMax, 0, 3, E.Val, 0.3f, E.Slider, E.ShowIf, "Show_C_d", true), HideInInspector]
    public REntryFloat C_d;
    [RAtt(E.Name, "D", E.Description, "Drill hole diameter", E.Unit, "mm", E.Format, "0", E.FormatUS, "0.0", E.MinMax, 0, 304.8, E.Val, 203.2f, E.Slider, E.ShowIf, "Show_D", true), HideInInspector]
    public REntryFloat D;
    /// <summary>
    /// Bolt_Bar_No is the only entry here with E.ReadOnly, the same flag that every entry on the
    /// actual-parameter tab carries.
    /// </summary>
    [RAtt(E.Name, "Bar No", E.Unit, "Bar #", E.DescriptionUS, "Nail size 3-18", E.Description, "Nail Size 10-57", E.Format, "0.0", E.MinMax, 10, 57, E.Val, 25, E.Slider, E.ShowIf, "Show_Bolt_Bar_No", true, E.ReadOnly), HideInInspector]
    public REntryFloat Bolt_Bar_No;

    [RAtt(E.Name, "FS", E.Description, "Minimum factor of safety for static loading", E.Format, "0.00", E.Val, 1.5f, E.ShowIf, "Show_FS_static", true, E.MinMax, 0, 10, E.Val, 0f, E.Slider)]
    public REntryFloat FS_static;
    [RAtt(E.Name, "FS_s^", E.Description, "Minimum factor of safety for seismic loading", E.Format, "0.00", E.Val, 1.1f, E.ShowIf, "Show_FS_seis", true, E.MinMax, 0, 10, E.Val, 0f, E.Slider)]
    public REntryFloat FS_seis;
    [RAtt(E.Name, "FS_c", E.Description, "Minimum factor of safety for staging cuts", E.Format, "0.00", E.Val, 1d, E.ShowIf, "Show_FS_cut", true, E.MinMax, 0, 10, E.Val, 0f, E.Slider)]
    public REntryFloat FS_cut;

    /// <summary>
    /// Unlike the other targets, TotalCost's visibility ignores the search options and follows only
    /// the importance flag.
    /// </summary>
    [RAtt(E.Name, "P", E.Description, "Total cost, in millions of $", E.Unit, "M$", E.Format, "0.000", E.MinMax, 0.5f, 1.5f, E.Val, 1f, E.Slider, E.ShowIf, "Show_TotalCost", true)]
    public REntryFloat TotalCost;

    #endregion Desired Definitions

    /// <summary>
    /// The same null-propagating walk from ParentTab. The Show_ properties test only search before
    /// reading model.parameterImportance, which is reachable whenever search is non-null.
    /// </summary>
    public USnap_SnWall_Design_Model model { get { return ParentTab as USnap_SnWall_Design_Model; } }
    public USnap_SnWall_Design design { get { return model == null ? null : model.design; } }
    public USnap_SnWall_Design_Search search { get { return design == null ? null : design.Search; } }

    #region Visibility Conditions

    /// <summary>
    /// A row needs both flags: with search.options.H true and parameterImportance.H false, Show_H
    /// is false and the H target is hidden. With no search, every row shows.
    /// </summary>
    public bool Show_H { get { return search == null ? true : search.options.H && model.parameterImportance.H; } }
    public bool Show_theta { get { return search == null ? true : search.options.theta && model.parameterImportance.theta; } }
    public bool Show_L { get { return search == null ? true : search.options.L && model.parameterImportance.L; } }
    public bool Show_S_V { get { return search == null ? true : search.options.S_V && model.parameterImportance.S_V; } }
    public bool Show_S_H { get { return search == null ? true : search.options.S_H && model.parameterImportance.S_H; } }
    public bool Show_delta { get { return search == null ? true : search.options.delta && model.parameterImportance.delta; } }
    /// <summary>
    /// Here deltaFan tests only its own option and its importance flag, not the delta option that
    /// the actual and importance tabs also require.
    /// </summary>
    public bool Show_deltaFan { get { return search == null ? true : (search.options.deltaFan && model.parameterImportance.deltaFan); } }
    public bool Show_C_d { get { return search == null ? true : search.options.C_d && model.parameterImportance.C_d; } }
    public bool Show_D { get { return search == null ? true : search.options.D && model.parameterImportance.D; } }
    public bool Show_Bolt_Bar_No { get { return search == null ? true : search.options.Bolt_Bar_No && model.parameterImportance.Bolt_Bar_No; } }
    public bool Show_FS_static { get { return search == null ? true : search.options.FS_static && model.parameterImportance.FS_static; } }
    public bool Show_FS_seis { get { return search == null ? true : search.options.FS_seis && model.parameterImportance.FS_seis; } }
    public bool Show_FS_cut { get { return search == null ? true : search.options.FS_cut && model.parameterImportance.FS_cut; } }
    public bool Show_TotalCost { get { return search == null ? true : model.parameterImportance.TotalCost; } }

    #endregion Visibility Conditions

    /// <summary>
    /// Uses the same million-fold scaling as the actual tab: setting 750,000 stores 0.75, which
    /// reads back as 750,000.
    /// </summary>
    public float totalCost { get { return TotalCost * 1000000f; } set { TotalCost.w = value / 1000000f; } }

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // The search runs first, with the new target already in place. The base handler still runs
        // when no model is reachable.
        if (model != null) { model.Search(); }
        base.ValueChanged(entry, prevVal, save);
    }
}
