/*
 * Shows the wall parameters of the current design as read-only sliders under the parent model.
 * Each field's RAtt names a Show_ property by string, and that property hides the row when the
 * search options switch the quantity off. The model, design and search accessors walk up from
 * ParentTab so the visibility checks can reach those options. totalCost converts between dollars
 * and the millions shown in TotalCost.
 */
using LorriMex;
using System;
using UnityEngine;
using E = LorriMex.ERAtt;

[Serializable, RAtt(E.Name, "Options", E.Description, "Wall options")]
public class USnap_SnWall_Design_Model_ParametersActual : RTab
{
    #region Actual Definitions

    /// <summary>
    /// H and theta lack HideInInspector, so Unity's Inspector shows them; the entries from L onward
    /// carry it, and the Inspector skips them.
    /// </summary>
    [RAtt(E.Name, "H", E.Description, "Wall height", E.Unit, "m", E.Format, "0.00", E.FormatUS, "0.0", E.MinMax, 0, 20, E.Val, 2.77f, E.Slider, E.ShowIf, "Show_H", true, E.ReadOnly)]
    public REntryFloat H;

    [RAtt(E.Name, "{q}", E.Description, "Wall batter angle, degrees from vertical", E.Unit, "^o", E.Format, "0.0", E.MinMax, 0, 60, E.Val, 21.5, E.Slider, E.ShowIf, "Show_theta", true, E.ReadOnly)]
    public REntryFloat theta;

    [RAtt(E.Name, "L", E.Description, "Nail length", E.Unit, "m", E.Format, "0.00", E.MinMax, 0, 80, E.Val, 5.49f, E.Slider, E.ShowIf, "Show_L", true, E.ReadOnly), HideInInspector]
    public REntryFloat L;
    [RAtt(E.Name, "S_V^", E.Description, "Vertical nail spacing", E.Unit, "m", E.Format, "0.00", E.MinMax, 0.1f, 5f, E.Val, 0.79f, E.Slider, E.ShowIf, "Show_S_V", true, E.ReadOnly), HideInInspector]
    public REntryFloat S_V;
    [RAtt(E.Name, "S_H^", E.Description, "Horizontal nail spacing", E.Unit, "m", E.Format, "0.00", E.MinMax, 0.1f, 5, E.Val, 0.79f, E.Slider, E.ShowIf, "Show_S_H", true, E.ReadOnly), HideInInspector]
    public REntryFloat S_H;
    [RAtt(E.Name, "{d}", E.Description, "Nail inclination, degrees from horizontal", E.Unit, "^o", E.Format, "0.0", E.MinMax, 0, 90, E.Val, 20f, E.Slider, E.ShowIf, "Show_delta", true, E.ReadOnly), HideInInspector]
    public REntryFloat delta;
    [RAtt(E.Name, "{d}_fan^", E.Description, "Nail fan, inclination of last nail", E.Unit, "^o", E.Format, "0.0", E.MinMax, 0, 90, E.Val, 20f, E.Slider, E.ShowIf, "Show_deltaFan", true, E.ReadOnly), HideInInspector]
    public REntryFloat deltaFan;
    [RAtt(E.Name, "C_d^", E.Description, "Cantilever distance, vertical distance from top of wall to top nail", E.Unit, "m", E.Format, "0.00", E.MinMax, 0, 3, E.Val, 0.3f, E.Slider, E.ShowIf, "Show_C_d", true, E.ReadOnly), HideInInspector]
    public REntryFloat C_d;
    /// <summary>
    /// D is in millimetres while the other lengths are in metres; its slider range of 0 to 304.8
    /// and its default of 203.2 use the same unit.
    /// </summary>
    [RAtt(E.Name, "D", E.Description, "Drill hole diameter", E.Unit, "mm", E.Format, "0", E.FormatUS, "0.0", E.MinMax, 0, 304.8, E.Val, 203.2f, E.Slider, E.ShowIf, "Show_D", true, E.ReadOnly), HideInInspector]
    public REntryFloat D;
    /// <summary>
    /// The bar number is held as a float with a slider range of 10 to 57; the US description gives
    /// a different size range, 3 to 18.
    /// </summary>
    [RAtt(E.Name, "Bar No", E.Unit, "Bar #", E.DescriptionUS, "Nail size 3-18", E.Description, "Nail Size 10-57", E.Format, "0.0", E.MinMax, 10, 57, E.Val, 25, E.Slider, E.ShowIf, "Show_Bolt_Bar_No", true, E.ReadOnly), HideInInspector]
    public REntryFloat Bolt_Bar_No;

    [RAtt(E.Name, "FS", E.Description, "Minimum factor of safety for static loading", E.Format, "0.00", E.Val, 1.5f, E.ShowIf, "Show_FS_static", true, E.ReadOnly, E.MinMax, 0, 10, E.Val, 0f, E.Slider)]
    public REntryFloat FS_static;
    [RAtt(E.Name, "FS_s^", E.Description, "Minimum factor of safety for seismic loading", E.Format, "0.00", E.Val, 1.1f, E.ShowIf, "Show_FS_seis", true, E.ReadOnly, E.MinMax, 0, 10, E.Val, 0f, E.Slider)]
    public REntryFloat FS_seis;
    [RAtt(E.Name, "FS_c", E.Description, "Minimum factor of safety for staging cuts", E.Format, "0.00", E.Val, 1d, E.ShowIf, "Show_FS_cut", true, E.ReadOnly, E.MinMax, 0, 10, E.Val, 0f, E.Slider)]
    public REntryFloat FS_cut;

    [RAtt(E.Name, "P", E.Description, "Total cost, in millions of $", E.Val, 900, E.Unit, "M$", E.Format, "0.000", E.MinMax, 0.5f, 1.5f, E.Val, 1f, E.Slider, E.ReadOnly)]
    public REntryFloat TotalCost;

    #endregion Actual Definitions

    /// <summary>
    /// Each accessor returns null once a link in the chain ParentTab, design, Search is missing, so
    /// any code that uses search must check it first.
    /// </summary>
    public USnap_SnWall_Design_Model model { get { return ParentTab as USnap_SnWall_Design_Model; } }
    public USnap_SnWall_Design design { get { return model == null ? null : model.design; } }
    public USnap_SnWall_Design_Search search { get { return design == null ? null : design.Search; } }

    #region Visibility Conditions

    /// <summary>
    /// When no search is reachable, every Show_ property returns true and all rows show; otherwise
    /// each row follows the matching flag in search.options.
    /// </summary>
    public bool Show_H { get { return search == null ? true : search.options.H; } }
    public bool Show_theta { get { return search == null ? true : search.options.theta; } }
    public bool Show_L { get { return search == null ? true : search.options.L; } }
    public bool Show_S_V { get { return search == null ? true : search.options.S_V; } }
    public bool Show_S_H { get { return search == null ? true : search.options.S_H; } }
    public bool Show_delta { get { return search == null ? true : search.options.delta; } }
    /// <summary>
    /// deltaFan needs both the delta and the deltaFan options, so turning delta off hides the fan
    /// row even when deltaFan is on.
    /// </summary>
    public bool Show_deltaFan { get { return search == null ? true : (search.options.delta && search.options.deltaFan); } }
    public bool Show_C_d { get { return search == null ? true : search.options.C_d; } }
    public bool Show_D { get { return search == null ? true : search.options.D; } }
    public bool Show_Bolt_Bar_No { get { return search == null ? true : search.options.Bolt_Bar_No; } }
    public bool Show_FS_static { get { return search == null ? true : search.options.FS_static; } }
    public bool Show_FS_seis { get { return search == null ? true : search.options.FS_seis; } }
    public bool Show_FS_cut { get { return search == null ? true : search.options.FS_cut; } }

    #endregion Visibility Conditions

    /// <summary>
    /// Scales by one million in both directions: a TotalCost of 1.25 reads as 1,250,000, and
    /// setting 900,000 stores 0.9 in TotalCost.w.
    /// </summary>
    public float totalCost { get { return TotalCost * 1000000f; } set { TotalCost.w = value / 1000000f; } }
}
