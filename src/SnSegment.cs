/*
 * Defines the tabs and the read-only variable tables that hang off one soil nail wall segment.
 * Tabs reach their owning USnap_SnWall through ParentTab, then its USnap_Supports and the
 * top-level USnap. Variable tables instead go through ParentEntryList.parentTab, because they sit
 * as items inside an entry list. When a tab is selected, it writes its tabIndex to every active
 * wall so that all walls show the same tab. The Checks and Vars tabs also rerun the checks. Edits
 * made with save set start recalculation: Vars6 calls the wall's Calc, and the Nails tab passes
 * the edit on to its nails item.
 */
using System;
using UnityEngine;
using System.Linq;
using LorriMex;

/// <summary>
/// Table of punching-shear results, all marked ReadOnly. Every entry starts at 0 except C_P, which
/// starts at 1.
/// </summary>
[RAtt, Serializable]
public class USnap_SnWall_LRFD_Vars3 : RTab
{
    [RAtt(ERAtt.Name, "{r}_vn^", ERAtt.Description, "Reinforcement ratio in vertical direction at nail head", ERAtt.Unit, "%", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat rho_vn;
    [RAtt(ERAtt.Name, "{r}_vm^", ERAtt.Description, "Reinforcement ratio in vertical direction at midspan between soil nails", ERAtt.Unit, "%", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat rho_vm;
    [RAtt(ERAtt.Name, "{r}_hn^", ERAtt.Description, "Reinforcement ratio in horizontal direction at nail head", ERAtt.Unit, "%", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat rho_hn;
    [RAtt(ERAtt.Name, "{r}_hm^", ERAtt.Description, "Reinforcement ratio in horizontal direction at midspan between soil nails", ERAtt.Unit, "%", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat rho_hm;
    [RAtt(ERAtt.Name, "{f}_FP^", ERAtt.Description, "Resistance factor for punching-shear in the facing", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat phi_FP;
    [RAtt(ERAtt.Name, "R_FP^", ERAtt.Description, "Nominal resistance for punching-shear in facing", ERAtt.Unit, "kN", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat R_FP;
    [RAtt(ERAtt.Name, "V_F^", ERAtt.Description, "Nominal punching-shear resistance acting through the facing section", ERAtt.Unit, "kN", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat V_F;
    [RAtt(ERAtt.Name, "C_P^", ERAtt.Description, "Correction factor that accounts for the contribution of the support resistance of the soil", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 1)]
    public REntryFloat C_P;
    [RAtt(ERAtt.Name, "D'_C^", ERAtt.Description, "Effective diameter of conical failure surface at the center of section (i.e., an average cylindrical failure surface is considered)", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat D_Cp;
    [RAtt(ERAtt.Name, "h_C^", ERAtt.Description, "Effective depth of conical surface", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat h_C;
}

/// <summary>
/// Table of facing connection dimensions, split by IsTemporary. L_BP and h_t are shown only when
/// the wall is shotcrete; the headed-stud and plate entries are shown only when it is not.
/// </summary>
[RAtt, Serializable]
public class USnap_SnWall_LRFD_Vars4 : RTab
{
    /// <summary>
    /// Gives null when the table is not inside an entry list, or when that list's parent tab is not
    /// a USnap_SnWall.
    /// </summary>
    public USnap_SnWall SnWall { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_SnWall; } }
    /// <summary>
    /// Read by the ShowIf attributes below. It dereferences SnWall with no null check, so the table
    /// must already belong to a wall's list when visibility is evaluated.
    /// </summary>
    public bool IsTemporary { get { return SnWall.IsSC; } }

    [RAtt(ERAtt.Name, "L_BP^", ERAtt.Description, "Bearing plate length", ERAtt.Unit, "m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "IsTemporary", true)]
    public REntryFloat L_BP;
    [RAtt(ERAtt.Name, "h_t^", ERAtt.Description, "Temporary facing thickness", ERAtt.Unit, "m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "IsTemporary", true)]
    public REntryFloat h_t;

    [RAtt(ERAtt.Name, "S_HS^", ERAtt.Description, "Headed-stud spacing", ERAtt.Unit, "m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "IsTemporary", false)]
    public REntryFloat S_HS;
    [RAtt(ERAtt.Name, "L_S^", ERAtt.Description, "Headed-stud length", ERAtt.Unit, "m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "IsTemporary", false)]
    public REntryFloat L_S;
    [RAtt(ERAtt.Name, "t_H^", ERAtt.Description, "Headed-stud head thickness", ERAtt.Unit, "m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "IsTemporary", false)]
    public REntryFloat t_H;
    [RAtt(ERAtt.Name, "t_P^", ERAtt.Description, "bearing plate thickness", ERAtt.Unit, "m", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0, ERAtt.ShowIf, "IsTemporary", false)]
    public REntryFloat t_P;
}

/// <summary>
/// Table of headed-stud tension values. All are read-only, and N_H starts at 4 studs where the
/// others start at 0.
/// </summary>
[RAtt, Serializable]
public class USnap_SnWall_LRFD_Vars5 : RTab
{
    [RAtt(ERAtt.Name, "{f}_FH^", ERAtt.Description, "Resistance factor for headed-stud  in  tension", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat phi_FH;
    [RAtt(ERAtt.Name, "R_FH^", ERAtt.Description, "Nominal tensile resistance of headed-stud", ERAtt.Unit, "kN", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat R_FH;
    [RAtt(ERAtt.Name, "N_H^", ERAtt.Description, "Number of headed-studs in the connection", ERAtt.Format, "0", ERAtt.ReadOnly, ERAtt.Val, 4)]
    public REntryInt N_H;
    /// <summary>
    /// A_S is in mm^2 and f_yhs in MPa, while the stud lengths in the Vars4 table are in metres.
    /// Mind the unit when combining entries across tables.
    /// </summary>
    [RAtt(ERAtt.Name, "A_S^", ERAtt.Description, "cross-sectional area of the headed-stud shaft", ERAtt.Unit, "mm^2", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat A_S;
    [RAtt(ERAtt.Name, "f_y-hs^", ERAtt.Description, "Yield tensile nominal resistance of headed-stud in facing", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat f_yhs;
}


/// <summary>
/// D_E and n_t are the only entries in this file without ReadOnly, so they are the inputs a user
/// can edit here. D_E starts at 10 and n_t at 1; the remaining entries are read-only.
/// </summary>
[RAtt, Serializable]
public class USnap_SnWall_LRFD_Vars6 : RTab
{
    /// <summary>
    /// Resolved through the entry list's parent tab, the same way as in the Vars4 table. It is null
    /// when the table is detached.
    /// </summary>
    public USnap_SnWall SnWall { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_SnWall; } }

    [RAtt(ERAtt.Name, "D_E^", ERAtt.Description, "Effective diameter of threaded anchor (or bolt) core", ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.Val, 10)]
    public REntryFloat D_E;
    [RAtt(ERAtt.Name, "n_t^", ERAtt.Description, "Number of threads per unit length in threaded anchor", ERAtt.Unit, "mm^-1", ERAtt.Format, "0.00", ERAtt.Val, 1)]
    public REntryFloat n_t;
    [RAtt(ERAtt.Name, "A_E^", ERAtt.Description, "Effective cross-sectional area of threaded anchors (or bolts)", ERAtt.Unit, "mm^2", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat A_E;

    [RAtt(ERAtt.Name, "A_H^", ERAtt.Description, "Cross-sectional area of the stud head", ERAtt.Unit, "mm^2", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat A_H;
    [RAtt(ERAtt.Name, "t_H^", ERAtt.Description, "Head thickness", ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat t_H;
    [RAtt(ERAtt.Name, "D_H^", ERAtt.Description, "Diameter of the stud head", ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat D_H;
    [RAtt(ERAtt.Name, "D_S^", ERAtt.Description, "Diameter of the headed-stud shaft", ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.ReadOnly, ERAtt.Val, 0)]
    public REntryFloat D_S;

    /// <summary>
    /// Only a committed edit (save true) reruns the wall's Calc; live edits go straight to the base
    /// handler. Calc runs before base.ValueChanged, so the base handling comes after the
    /// recalculation. Nothing is recalculated when the table has no owning wall.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save && SnWall != null)
            SnWall.Calc();

        base.ValueChanged(entry, prevVal, save);
    }
}

/// <summary>
/// Tab holding the facing checks list and the displacement list for one wall segment.
/// </summary>
[RAtt(ERAtt.Name, "Checks", ERAtt.Description, "Soil nail wall design checks")]
[Serializable]
public class USnap_SnWall_TabChecks : RTab
{
    [RAtt(ERAtt.Name, "Checks", ERAtt.Description, "Facing design checks", ERAtt.CanAddItems, false)]
    public REntryList Checks;

    [RAtt(ERAtt.Name, "Displacement", ERAtt.Description, "Long-term wall deformation and displacement parameters", ERAtt.CanAddItems, false)]
    public REntryList Displacement;

    /// <summary>
    /// Reads Items[0] with no length check, unlike displacement below. The Checks list must
    /// therefore hold at least one item before this property is used.
    /// </summary>
    public USnap_SnWall_Checks checks
    { get { return Checks.Items[0] as USnap_SnWall_Checks; } }

    /// <summary>
    /// Returns null when the Displacement list is empty, or when its first item is not a
    /// USnap_SnWall_Displacement.
    /// </summary>
    public USnap_SnWall_Displacement displacement
    { get { return Displacement.Length == 0 ? null : Displacement.Items[0] as USnap_SnWall_Displacement; } }

    /// <summary>
    /// Parent chain: tab to wall to supports to the top-level USnap. Each link is null when the
    /// parent above it is missing or of another type.
    /// </summary>
    USnap_SnWall SnWall
    { get { return ParentTab as USnap_SnWall; } }
    USnap_Supports Supports
    { get { return SnWall == null ? null : SnWall.ParentTab as USnap_Supports; } }
    USnap LSnap
    { get { return Supports == null ? null : Supports.ParentTab as USnap; } }

    /// <summary>
    /// Calls base first. Only on selection, and only when the full parent chain resolves, it copies
    /// this tab's index to the active walls and then recomputes the checks. Deselection does only
    /// the base work.
    /// </summary>
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected && LSnap != null)
        {
            // Example: selecting the tab at index 2 sets selectedTabI to 2 on each wall in
            // snWalls_Active, so switching walls keeps the same tab open.
            foreach (USnap_SnWall snWall in LSnap.snWalls_Active)
                snWall.selectedTabI = tabIndex;

            // Runs after the tab index is synced, so the checks are current whenever this tab is
            // shown.
            checks.CalcChecks();
        }
    }

}

/// <summary>
/// Tab for nail layout options and the single nails item.
/// </summary>
[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Soil nail wall nail geometry")]
[Serializable]
public class USnap_SnWall_TabNails : RTab
{
    /// <summary>
    /// Defaults to true. Toggling it with save recomputes the T-forces in ValueChanged.
    /// </summary>
    [RAtt(ERAtt.Name, "Shorten T_F^", ERAtt.Description, "Shorten T-Forces on lower nails due to deformation during construction", ERAtt.Val, true)]
    public REntryBool ShortenTForces;
    [RAtt(ERAtt.Name, "Fan Nails", ERAtt.Description, "Change nail {d} inclination angles from top nail to bottom nail", ERAtt.Val, false, ERAtt.ShowIf, "ShowFanNails", true)]
    public REntryBool FanNails;
    [RAtt(ERAtt.Name, "Fan Out", ERAtt.Description, "Nails should only fan out, bottom nail {d} >= top nail {d}", ERAtt.Val, true, ERAtt.ShowIf, "ShowFanNailsOut", true)]
    public REntryBool FanNailsOut;
    [RAtt(ERAtt.Name, "Same S_V^S_H^", ERAtt.Description, "Use same horizontal and vertical spacing on nails", ERAtt.Val, false, ERAtt.ShowIf, "ShowSameSvSh", true)]
    public REntryBool SameSvSh;

    [RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Soil nail sizes and locations", ERAtt.CanAddItems, false)]
    public REntryList Nails;

    /// <summary>
    /// Fan Nails is offered only when a nails item exists, its IsUniform entry is true, and the
    /// package is not SNAP_2. The &amp;&amp; order skips IsUniform when nails is null.
    /// </summary>
    public bool ShowFanNails
    {
        get
        {
            return nails != null && (bool)nails.IsUniform
                && Pkg.Package != ERPackage.SNAP_2;
        }
    }

    /// <summary>
    /// Fan Out depends on Fan Nails being both visible and switched on. Hiding Fan Nails therefore
    /// hides this as well.
    /// </summary>
    public bool ShowFanNailsOut { get { return ShowFanNails && (bool)FanNails; } }

    /// <summary>
    /// The same-spacing option is hidden only for the SNAP_2 package.
    /// </summary>
    public bool ShowSameSvSh { get { return Pkg.Package != ERPackage.SNAP_2; } }

    /// <summary>
    /// Null when the Nails list is empty, or when its first item is not a USnap_Nails.
    /// </summary>
    public USnap_Nails nails
    { get { return Nails.Length == 0 ? null : Nails[0] as USnap_Nails; } }

    USnap_SnWall SnWall
    { get { return ParentTab as USnap_SnWall; } }
    USnap_Supports Supports
    { get { return SnWall == null ? null : SnWall.ParentTab as USnap_Supports; } }
    USnap LSnap
    { get { return Supports == null ? null : Supports.ParentTab as USnap; } }

    /// <summary>
    /// Same index sync as the other tabs. Here selection causes no recalculation.
    /// </summary>
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected && LSnap != null)
        {
            foreach (USnap_SnWall snWall in LSnap.snWalls_Active)
                snWall.selectedTabI = tabIndex;
        }
    }

    /// <summary>
    /// On a committed edit, the changed option is turned into a replayed edit on the nails item.
    /// The nails item must exist when these options are saved, because nails is dereferenced
    /// without a check.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save)
        {
            if (entry == SameSvSh)
            {
                // Replays an S_V change on the nails item with save true, so the spacing logic
                // reruns under the new same-spacing setting.
                nails.ValueChanged(nails.S_V, null, save: true);
                // Keeps the design search option S_H as the inverse of SameSvSh. For example,
                // checking Same S_V S_H sets S_H to false.
                SnWall.Design.Search.options.S_H.v = !(bool)SameSvSh;
            }
            // Replays a delta change on the nails item, so the inclination angles are redone under
            // the new fan-out rule.
            if (entry == FanNailsOut)
                nails.ValueChanged(nails.delta, null, save: true);
        }

        // A separate save block, placed after the spacing and angle replays. The T-force
        // recalculation and the base call come after them.
        if (save)
        {
            if (entry == ShortenTForces)
                nails.CalcTForces();
        }
        base.ValueChanged(entry, prevVal, save);
    }

}

/// <summary>
/// Tab for the downslope and backslope cut lists of one wall segment.
/// </summary>
[RAtt(ERAtt.Name, "Slope", ERAtt.Description, "Backslope and downslope cuts")]
[Serializable]
public class USnap_SnWall_TabSlope : RTab
{
    [RAtt(ERAtt.Name, "Downslope", ERAtt.Description, "Final downslope cut")]
    public REntryList Downslope;
    [RAtt(ERAtt.Name, "Backslope", ERAtt.Description, "Final backslope cut")]
    public REntryList Backslope;

    /// <summary>
    /// Settings of the parent supports, or null when the wall's parent is not a USnap_Supports.
    /// </summary>
    public USnap_Supports_Settings Walls
    { get { return Supports == null ? null : Supports.Settings; } }
    /// <summary>
    /// Reads SnWall.ParentTab directly, so this needs the tab to sit under a USnap_SnWall. Walls
    /// and LSnap depend on it.
    /// </summary>
    public USnap_Supports Supports
    { get { return SnWall.ParentTab as USnap_Supports; } }
    public USnap_SnWall SnWall
    { get { return ParentTab as USnap_SnWall; } }
    USnap LSnap
    { get { return Supports == null ? null : Supports.ParentTab as USnap; } }

    /// <summary>
    /// These four flags and the two getters below forward to the owning wall, so segment position
    /// and neighbours are decided there.
    /// </summary>
    public bool IsBottomSegment { get { return SnWall.IsBottomSegment; } }
    public bool IsTopSegment { get { return SnWall.IsTopSegment; } }
    public bool IsLowerSegment { get { return SnWall.IsLowerSegment; } }
    public bool IsUpperSegment { get { return SnWall.IsUpperSegment; } }

    public USnap_SnWall GetUpperSegment() { return SnWall.GetUpperSegment(); }
    public USnap_SnWall GetLowerSegment() { return SnWall.GetLowerSegment(); }

    // Coordinates of slope cuts
    public V2s CutPoints = new V2s();

    /// <summary>
    /// These GUI overrides add nothing to the base behaviour.
    /// </summary>
    public override void StartGui()
    { base.StartGui(); }
    public override bool DrawGui()
    { return base.DrawGui(); }
    public override void DrawGui2()
    { base.DrawGui2(); }

    /// <summary>
    /// Unlike the other tabs, BuildSpheres runs on selection and on deselection alike, and even
    /// when LSnap is null. Only the tab index sync waits for a resolved parent chain.
    /// </summary>
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected && LSnap != null)
        {
            foreach (USnap_SnWall snWall in LSnap.snWalls_Active)
                snWall.selectedTabI = tabIndex;
        }
        SnWall.BuildSpheres();
    }

}

/// <summary>
/// Tab that groups the intermediate-variable tables. The ShowIf flags pick which groups appear for
/// the facing type and design method.
/// </summary>
[RAtt(ERAtt.Name, "Vars", ERAtt.Description, "Soil nail internal variables")]
[Serializable]
public class USnap_SnWall_TabVars : RTab
{
    /// <summary>
    /// The three shotcrete groups appear only when the wall is shotcrete and the project uses ASD.
    /// The CIP groups below follow the same rule for cast-in-place walls.
    /// </summary>
    [RAtt(ERAtt.Name, "SC Facing Vars", ERAtt.Description, "Shotctrete facing design intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "IsSC_ASD", true)]
    public REntryList SC_Vars1;
    [RAtt(ERAtt.Name, "SC Facing Vars 2", ERAtt.Description, "More shotctrete facing design intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "IsSC_ASD", true)]
    public REntryList SC_Vars2;
    [RAtt(ERAtt.Name, "SC Facing Vars 3", ERAtt.Description, "More shotctrete facing design intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "IsSC_ASD", true)]
    public REntryList SC_Vars3;

    [RAtt(ERAtt.Name, "CIP Facing Vars", ERAtt.Description, "Cast-in-place facing design intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "IsCIP_ASD", true)]
    public REntryList CIP_Vars1;
    [RAtt(ERAtt.Name, "CIP Facing Vars 2", ERAtt.Description, "More cast-in-place facing design intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "IsCIP_ASD", true)]
    public REntryList CIP_Vars2;
    [RAtt(ERAtt.Name, "CIP Facing Vars 3", ERAtt.Description, "More cast-in-place facing design intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "IsCIP_ASD", true)]
    public REntryList CIP_Vars3;


    /// <summary>
    /// The external stability groups appear for any facing type whenever the project uses ASD.
    /// </summary>
    [RAtt(ERAtt.Name, "Ex Vars", ERAtt.Description, "External stability intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", true)]
    public REntryList ExVars;
    [RAtt(ERAtt.Name, "Ex Vars 2", ERAtt.Description, "More external stability intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", true)]
    public REntryList ExVars2;
    [RAtt(ERAtt.Name, "Ex Vars 3", ERAtt.Description, "More external stability intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", true)]
    public REntryList ExVars3;
    [RAtt(ERAtt.Name, "Ex Vars 4", ERAtt.Description, "More external stability intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", true)]
    public REntryList ExVars4;

    /// <summary>
    /// The six LRFD groups appear only when isASD is false, and all share the display name "LRFD
    /// Vars".
    /// </summary>
    [RAtt(ERAtt.Name, "LRFD Vars", ERAtt.Description, "LRFD intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
    public REntryList LRFD_Vars_1;
    [RAtt(ERAtt.Name, "LRFD Vars", ERAtt.Description, "LRFD intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
    public REntryList LRFD_Vars_2;
    [RAtt(ERAtt.Name, "LRFD Vars", ERAtt.Description, "LRFD intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
    public REntryList LRFD_Vars_3;
    [RAtt(ERAtt.Name, "LRFD Vars", ERAtt.Description, "LRFD intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
    public REntryList LRFD_Vars_4;
    [RAtt(ERAtt.Name, "LRFD Vars", ERAtt.Description, "LRFD intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
    public REntryList LRFD_Vars_5;
    [RAtt(ERAtt.Name, "LRFD Vars", ERAtt.Description, "LRFD intermediate variables", ERAtt.CanAddItems, false, ERAtt.ShowIf, "isASD", false)]
    public REntryList LRFD_Vars_6;

    /// <summary>
    /// isLRFD is simply the negation of the project-wide ASD setting, so a project is always in
    /// exactly one of the two methods.
    /// </summary>
    public bool isLRFD { get { return !isASD; } }
    public bool isASD { get { return Pkg.Project.Settings.isASD; } }

    /// <summary>
    /// Null when the tab is not under a USnap_SnWall. The flags below dereference it directly, so
    /// they need an owning wall.
    /// </summary>
    public USnap_SnWall_Wall wall
    {
        get
        {
            USnap_SnWall snWall = ParentTab as USnap_SnWall;
            return snWall == null ? null : snWall.wall;
        }
    }

    public bool IsSC { get { return wall.IsSC; } }
    public bool IsCIP { get { return wall.IsCIP; } }

    /// <summary>
    /// These combined flags drive the ShowIf of the SC and CIP groups. For example, a shotcrete
    /// wall in an LRFD project gives false for both.
    /// </summary>
    public bool IsSC_ASD { get { return wall.IsSC && isASD; } }
    public bool IsCIP_ASD { get { return wall.IsCIP && isASD; } }

    /// <summary>
    /// Each accessor returns the first item of its list, cast to that list's table type. It gives
    /// null when the list is empty or the item is of another type.
    /// </summary>
    public USnap_SnWall_sc_Vars1 sc_vars1 { get { return SC_Vars1.Length == 0 ? null : SC_Vars1.Items[0] as USnap_SnWall_sc_Vars1; } }
    public USnap_SnWall_sc_Vars2 sc_vars2 { get { return SC_Vars2.Length == 0 ? null : SC_Vars2.Items[0] as USnap_SnWall_sc_Vars2; } }
    public USnap_SnWall_sc_Vars3 sc_vars3 { get { return SC_Vars3.Length == 0 ? null : SC_Vars3.Items[0] as USnap_SnWall_sc_Vars3; } }

    public USnap_SnWall_cip_Vars1 cip_vars1 { get { return CIP_Vars1.Length == 0 ? null : CIP_Vars1.Items[0] as USnap_SnWall_cip_Vars1; } }
    public USnap_SnWall_cip_Vars2 cip_vars2 { get { return CIP_Vars2.Length == 0 ? null : CIP_Vars2.Items[0] as USnap_SnWall_cip_Vars2; } }
    public USnap_SnWall_cip_Vars3 cip_vars3 { get { return CIP_Vars3.Length == 0 ? null : CIP_Vars3.Items[0] as USnap_SnWall_cip_Vars3; } }

    public USnap_SnWall_ExStability_Vars1 exVars { get { return ExVars.Length == 0 ? null : ExVars.Items[0] as USnap_SnWall_ExStability_Vars1; } }
    public USnap_SnWall_ExStability_Vars2 exVars2 { get { return ExVars2.Length == 0 ? null : ExVars2.Items[0] as USnap_SnWall_ExStability_Vars2; } }
    public USnap_SnWall_ExStability_Vars3 exVars3 { get { return ExVars3.Length == 0 ? null : ExVars3.Items[0] as USnap_SnWall_ExStability_Vars3; } }
    public USnap_SnWall_ExStability_Vars4 exVars4 { get { return ExVars4.Length == 0 ? null : ExVars4.Items[0] as USnap_SnWall_ExStability_Vars4; } }

    public USnap_SnWall_LRFD_Vars1 lrfd_Vars_1 { get { return LRFD_Vars_1.Length == 0 ? null : LRFD_Vars_1.Items[0] as USnap_SnWall_LRFD_Vars1; } }
    public USnap_SnWall_LRFD_Vars2 lrfd_Vars_2 { get { return LRFD_Vars_2.Length == 0 ? null : LRFD_Vars_2.Items[0] as USnap_SnWall_LRFD_Vars2; } }
    /// <summary>
    /// The LRFD accessors connect the group lists to the table classes above. For example,
    /// lrfd_Vars_4 yields the Vars4 bearing plate and stud table.
    /// </summary>
    public USnap_SnWall_LRFD_Vars3 lrfd_Vars_3 { get { return LRFD_Vars_3.Length == 0 ? null : LRFD_Vars_3.Items[0] as USnap_SnWall_LRFD_Vars3; } }
    public USnap_SnWall_LRFD_Vars4 lrfd_Vars_4 { get { return LRFD_Vars_4.Length == 0 ? null : LRFD_Vars_4.Items[0] as USnap_SnWall_LRFD_Vars4; } }
    public USnap_SnWall_LRFD_Vars5 lrfd_Vars_5 { get { return LRFD_Vars_5.Length == 0 ? null : LRFD_Vars_5.Items[0] as USnap_SnWall_LRFD_Vars5; } }
    public USnap_SnWall_LRFD_Vars6 lrfd_Vars_6 { get { return LRFD_Vars_6.Length == 0 ? null : LRFD_Vars_6.Items[0] as USnap_SnWall_LRFD_Vars6; } }

    USnap_SnWall SnWall
    { get { return ParentTab as USnap_SnWall; } }
    USnap_Supports Supports
    { get { return SnWall == null ? null : SnWall.ParentTab as USnap_Supports; } }
    USnap LSnap
    { get { return Supports == null ? null : Supports.ParentTab as USnap; } }

    /// <summary>
    /// On selection, it syncs the tab index across active walls and then recomputes the checks
    /// through the wall's checks item.
    /// </summary>
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        if (selected && LSnap != null)
        {
            foreach (USnap_SnWall snWall in LSnap.snWalls_Active)
                snWall.selectedTabI = tabIndex;

            // Goes through SnWall.checks, so the wall must expose its checks item. SnWall is
            // dereferenced here once LSnap, and with it the wall, has resolved.
            SnWall.checks.CalcChecks();
        }
    }
}
