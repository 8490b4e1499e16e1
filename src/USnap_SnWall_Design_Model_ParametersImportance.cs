/*
 * Holds one true/false importance flag per wall quantity, which the desired-parameter tab reads: a
 * target row shows there only when its flag here is set and its search option is on. All flags
 * start false except FS_static. Each flag's own row here follows only the search options, and any
 * change reruns the model's search.
 */
using LorriMex;
using System;
using UnityEngine;
using E = LorriMex.ERAtt;

[Serializable, RAtt(E.Name, "Options", E.Description, "Wall options")]
public class USnap_SnWall_Design_Model_ParametersImportance : RTab
{
    #region Importance Definitions

    /// <summary>
    /// Every entry carries HideInInspector, so Unity's Inspector lists none of these flags.
    /// </summary>
    [RAtt(E.Name, "H", E.Description, "Wall height", E.Val, false, E.ShowIf, "Show_H", true), HideInInspector]
    public REntryBool H;
    [RAtt(E.Name, "{q}", E.Description, "Wall batter angle, degrees from vertical", E.Val, false, E.ShowIf, "Show_theta", true), HideInInspector]
    public REntryBool theta;

    [RAtt(E.Name, "L", E.Description, "Nail length", E.Val, false, E.ShowIf, "Show_L", true), HideInInspector]
    public REntryBool L;
    [RAtt(E.Name, "S_V^", E.Description, "Vertical nail spacing", E.Val, false, E.ShowIf, "Show_S_V", true), HideInInspector]
    public REntryBool S_V;
    [RAtt(E.Name, "S_H^", E.Description, "Horizontal nail spacing", E.Val, false, E.ShowIf, "Show_S_H", true), HideInInspector]
    public REntryBool S_H;
    [RAtt(E.Name, "{d}", E.Description, "Nail inclination, degrees from horizontal", E.Val, false, E.ShowIf, "Show_delta", true), HideInInspector]
    public REntryBool delta;
    [RAtt(E.Name, "{d}_fan^", E.Description, "Nail fan, inclination of last nail", E.Val, false, E.ShowIf, "Show_deltaFan", true), HideInInspector]
    public REntryBool deltaFan;
    [RAtt(E.Name, "C_d^", E.Description, "Cantilever distance, vertical distance from top of wall to top nail", E.Val, false, E.ShowIf, "Show_C_d", true), HideInInspector]
    public REntryBool C_d;
    [RAtt(E.Name, "D", E.Description, "Drill hole diameter", E.Val, false, E.ShowIf, "Show_D", true), HideInInspector]
    public REntryBool D;
    [RAtt(E.Name, "Bar No", E.DescriptionUS, "Nail size 3-18", E.Description, "Nail Size 10-57", E.Val, false, E.ShowIf, "Show_Bolt_Bar_No", true), HideInInspector]
    public REntryBool Bolt_Bar_No;

    /// <summary>
    /// FS_static is the only flag that defaults to true. With the defaults, Show_FS_static on the
    /// desired tab follows only search.options.FS_static.
    /// </summary>
    [RAtt(E.Name, "FS", E.Description, "Minimum factor of safety for static loading", E.Val, true, E.ShowIf, "Show_FS_static", true), HideInInspector]
    public REntryBool FS_static;
    [RAtt(E.Name, "FS_s^", E.Description, "Minimum factor of safety for seismic loading", E.Val, false, E.ShowIf, "Show_FS_seis", true), HideInInspector]
    public REntryBool FS_seis;
    [RAtt(E.Name, "FS_c", E.Description, "Minimum factor of safety for staging cuts", E.Val, false, E.ShowIf, "Show_FS_cut", true), HideInInspector]
    public REntryBool FS_cut;

    /// <summary>
    /// TotalCost has no E.ShowIf, so no Show_ property governs its row here; the desired tab reads
    /// this flag for Show_TotalCost.
    /// </summary>
    [RAtt(E.Name, "P", E.Description, "Total cost, in thousands of $", E.Val, false), HideInInspector]
    public REntryBool TotalCost;

    #endregion Importance Definitions

    /// <summary>
    /// The same null-propagating walk from ParentTab as on the other parameter tabs.
    /// </summary>
    public USnap_SnWall_Design_Model model { get { return ParentTab as USnap_SnWall_Design_Model; } }
    public USnap_SnWall_Design design { get { return model == null ? null : model.design; } }
    public USnap_SnWall_Design_Search search { get { return design == null ? null : design.Search; } }

    #region Visibility Conditions

    /// <summary>
    /// Returns true when no search is reachable. Otherwise each row follows the matching search
    /// option, whatever the flag's own value.
    /// </summary>
    public bool Show_H { get { return search == null ? true : search.options.H; } }
    public bool Show_theta { get { return search == null ? true : search.options.theta; } }
    public bool Show_L { get { return search == null ? true : search.options.L; } }
    public bool Show_S_V { get { return search == null ? true : search.options.S_V; } }
    public bool Show_S_H { get { return search == null ? true : search.options.S_H; } }
    public bool Show_delta { get { return search == null ? true : search.options.delta; } }
    /// <summary>
    /// The deltaFan flag needs both the delta and the deltaFan options on, matching the
    /// actual-parameter tab.
    /// </summary>
    public bool Show_deltaFan { get { return search == null ? true : (search.options.delta && search.options.deltaFan); } }
    public bool Show_C_d { get { return search == null ? true : search.options.C_d; } }
    public bool Show_D { get { return search == null ? true : search.options.D; } }
    public bool Show_Bolt_Bar_No { get { return search == null ? true : search.options.Bolt_Bar_No; } }
    public bool Show_FS_static { get { return search == null ? true : search.options.FS_static; } }
    public bool Show_FS_seis { get { return search == null ? true : search.options.FS_seis; } }
    public bool Show_FS_cut { get { return search == null ? true : search.options.FS_cut; } }

    #endregion Visibility Conditions


    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Each flag toggle calls model.Search() before the base handler; when no model is
        // reachable, only the search is skipped.
        if (model != null) { model.Search(); }
        base.ValueChanged(entry, prevVal, save);
    }
}
