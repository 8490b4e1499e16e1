/*
 * Read-only results tab for a soil nail wall. It shows nail head strength and load, facing steel
 * stresses, shear and moment capacities, bar and splice lengths, overturning eccentricity, sliding
 * and bearing factors, LRFD ratios, and the global stability factor. Visibility depends on the
 * project's design method (ASD or LRFD) and, under ASD, on whether the wall facing is shotcrete or
 * cast-in-place. The tab sits two levels below its wall. CalcChecks prepares the snap's Bishop
 * analysis before running the wall's calculation.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary Facing specification")]
public class USnap_SnWall_Checks : RTab
{
#pragma warning disable 0649
	/// <summary>
	/// Shown only under ASD.
	/// </summary>
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "T_F^", ERAtt.Description, "Allowable nail head strength - minimum of temporary T_FF^, T_FP^ and permanent T_FF^, T_FP^, T_FHST^", ERAtt.Unit, "N", ERAtt.Format, "0", ERAtt.ShowIf, "isASD", true)]
	public REntryFloat TF;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "t_F^", ERAtt.Description, "Estimated nail head service load", ERAtt.Unit, "N", ERAtt.Format, "0")]
	public REntryFloat tF;

 	/// <summary>
 	/// This and fs_cip appear only for cast-in-place facing under ASD.
 	/// </summary>
 	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "F_s^", ERAtt.Description, "Calculated stress in the reinforcement at service load (AASHTO 8.16.8)", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsCIP", true)]
	public REntryFloat Fs_cip;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "f_s^", ERAtt.Description, "Service steel stress in the reinforcement", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsCIP", true)]
	public REntryFloat fs_cip;

	/// <summary>
	/// V, M, LVB and LS appear only for shotcrete facing under ASD.
	/// </summary>
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "V", ERAtt.Description, "Allowable one-way unit shear strength", ERAtt.Unit, "N/m", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsSC", true)]
	public REntryFloat V;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "M", ERAtt.Description, "Allowable one-way unit moment", ERAtt.Unit, "N-m/m", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsSC", true)]
	public REntryFloat M;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "L_VB^", ERAtt.Description, "Minimum total length of vertical bearing bars", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsSC", true)]
	public REntryFloat LVB;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "L_S^", ERAtt.Description, "Minimum waler splice length, AASHTO 8.32", ERAtt.Unit, "mm", ERAtt.Format, "0.0", ERAtt.ShowIf, "IsSC", true)]
	public REntryFloat LS;

	[RAtt(ERAtt.Name, "ecc", ERAtt.Description, "Eccentricity check for overturning", ERAtt.Format, "0.0", ERAtt.ReadOnly, ERAtt.Unit, "m", ERAtt.ShowIf, "isASD", true)]
	public REntryFloat ecc;

	[RAtt(ERAtt.Name, "FS_SL^", ERAtt.ReadOnly, ERAtt.Description, "Factor of safety with respect to base sliding", ERAtt.Format, "0.0", ERAtt.ShowIf, "isASD", true)]
	public REntryFloat FSsl;

	[RAtt(ERAtt.Name, "FS_BC^", ERAtt.ReadOnly, ERAtt.Description, "Factor of safety with respect to bearing capacity FS_BC^ = q_ult^/{s}_v^", ERAtt.Format, "0.0", ERAtt.ShowIf, "isASD", true)]
	public REntryFloat FSbc;


	/// <summary>
	/// The four ratios and rho appear only under LRFD.
	/// </summary>
	[RAtt(ERAtt.Name, "  Nail Ratio", ERAtt.Description, "Minimum ratio of nail pullout and tension to T_max^", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "isLRFD", true)]
	public REntryFloat NailRatio;

	[RAtt(ERAtt.Name, "  Flexure Ratio", ERAtt.Description, "Flexure limit state, ratio of nominal tensile resistance to tensile load at soil nail head.", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "isLRFD", true)]
	public REntryFloat FlexureRatio;

	[RAtt(ERAtt.Name, "  {r}", ERAtt.Description, "Amount of steel reinforcement placed in facing", ERAtt.Unit, "%", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "isLRFD", true)]
	public REntryFloatRange rho;

	[RAtt(ERAtt.Name, "  Punching Ratio", ERAtt.Description, "Punching limit state, ratio of punching shear resistance to tensile load at soil nail head.", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "isLRFD", true)]
	public REntryFloat PunchingRatio;

	[RAtt(ERAtt.Name, "  Stud Ratio", ERAtt.Description, "Limit state for facing heade-stud in tension, ratio of stud resistance to tensile load at soil nail head.", ERAtt.Format, "0.00", ERAtt.ReadOnly, ERAtt.ShowIf, "isLRFD", true)]
	public REntryFloat StudRatio;

	/// <summary>
	/// Shown under both design methods.
	/// </summary>
	[RAtt(ERAtt.Name, "FoS_GS^", ERAtt.Description, "Factor of safety of global stability slip surface", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
	public REntryFloat FoS;

	/// <summary>
	/// show_fs is always false, so the center and radius stay hidden.
	/// </summary>
	[RAtt(ERAtt.Name, "Center", ERAtt.Description, "Center of global stability slip surface", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ReadOnly, ERAtt.ShowIf, "show_fs", true)]
	public REntryV2 fs_center;

	[RAtt(ERAtt.Name, "Radius", ERAtt.Description, "Radius of global stability slip surface", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ReadOnly, ERAtt.ShowIf, "show_fs", true)]
	public REntryFloat fs_radius;
#pragma warning restore 0649


	/// <summary>
	/// The wall is the grandparent tab; null when either level is missing.
	/// </summary>
	public USnap_SnWall SnWall { get { return ParentTab == null ? null : ParentTab.ParentTab as USnap_SnWall; } }


	/// <summary>
	/// Each facing flag also requires ASD, so under LRFD both IsSC and IsCIP are false.
	/// </summary>
	public bool IsSC { get { return SnWall != null && SnWall.wall.IsSC && isASD; } }
	public bool IsCIP  { get { return SnWall != null && SnWall.wall.IsCIP && isASD; } }

	public bool isLRFD { get { return !isASD; } }
	public bool isASD { get { return RTab.Pkg.Project.Settings.isASD; } }


	/// <summary>
	/// Assumes SnWall and its LSnap resolve; if either is null, a NullReferenceException is raised.
	/// Bishop preparation must run before Calc.
	/// </summary>
	public void CalcChecks()
	{
		SnWall.LSnap.Bishop.CalcPrepare();
		SnWall.Calc();
	}


	public bool show_fs { get { return false; } }
}
