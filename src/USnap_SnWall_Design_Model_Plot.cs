/*
 * Holds one on/off flag per wall design quantity for the plot options tab, each shown only when
 * the matching quantity is enabled in the design search options. Each flag's ShowIf attribute
 * names a Show_ property. Those properties walk ParentTab to the model, then to its design, then
 * to the design's Search tab, and read the flag of the same name from search.options. When any
 * link in that chain is missing, the properties return true, so every flag stays visible.
 * TotalCost carries no ShowIf condition.
 */
using UnityEngine;
using LorriMex;

/// <summary>
/// Tab "Model.Plot".
/// </summary>
[System.Serializable]
[RAtt(
	ERAtt.Name, "Options",
	ERAtt.Description, "Wall options"
)]
public class USnap_SnWall_Design_Model_Plot : RTab
{

	#region ShowIf

	/// <summary>
	/// Shown when Show_H is true, and off by default, like every flag here except FS_static.
	/// </summary>
	[RAtt(
		ERAtt.Name, "H",
		ERAtt.Description, "Wall height",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_H", true
	)]
	[HideInInspector]
	public REntryBool H;

	[RAtt(
		ERAtt.Name, "{q}",
		ERAtt.Description, "Wall batter angle, degrees from vertical",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_theta", true
	)]
	[HideInInspector]
	public REntryBool theta;

	[HideInInspector]
	[RAtt(
		ERAtt.Name, "L",
		ERAtt.Description, "Nail length",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_L", true
	)]
	public REntryBool L;

	[RAtt(
		ERAtt.Name, "S_V^",
		ERAtt.Description, "Vertical nail spacing",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_S_V", true
	)]
	[HideInInspector]
	public REntryBool S_V;

	[HideInInspector]
	[RAtt(
		ERAtt.Name, "S_H^",
		ERAtt.Description, "Horizontal nail spacing",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_S_H", true
	)]
	public REntryBool S_H;

	[HideInInspector]
	[RAtt(
		ERAtt.Name, "{d}",
		ERAtt.Description, "Nail inclination, degrees from horizontal",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_delta", true
	)]
	public REntryBool delta;

	/// <summary>
	/// Needs both delta and deltaFan enabled in the search options, as Show_deltaFan requires.
	/// </summary>
	[HideInInspector]
	[RAtt(
		ERAtt.Name, "{d}_fan^",
		ERAtt.Description, "Nail fan, inclination of last nail",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_deltaFan", true
	)]
	public REntryBool deltaFan;

	[RAtt(
		ERAtt.Name, "C_d^",
		ERAtt.Description, "Cantilever distance, vertical distance from top of wall to top nail",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_C_d", true
	)]
	[HideInInspector]
	public REntryBool C_d;

	[HideInInspector]
	[RAtt(
		ERAtt.Name, "D",
		ERAtt.Description, "Drill hole diameter",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_D", true
	)]
	public REntryBool D;

	[HideInInspector]
	[RAtt(
		ERAtt.Name, "Bar No",
		ERAtt.DescriptionUS, "Nail size 3-18",
		ERAtt.Description, "Nail Size 10-57",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_Bolt_Bar_No", true
	)]
	public REntryBool Bolt_Bar_No;

	/// <summary>
	/// The only flag in this tab whose attribute default is true.
	/// </summary>
	[HideInInspector]
	[RAtt(
		ERAtt.Name, "FS",
		ERAtt.Description, "Minimum factor of safety for static loading",
		ERAtt.Val, true,
		ERAtt.ShowIf, "Show_FS_static", true
	)]
	public REntryBool FS_static;

	[RAtt(
		ERAtt.Name, "FS_s^",
		ERAtt.Description, "Minimum factor of safety for seismic loading",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_FS_seis", true
	)]
	[HideInInspector]
	public REntryBool FS_seis;

	[HideInInspector]
	[RAtt(
		ERAtt.Name, "FS_c",
		ERAtt.Description, "Minimum factor of safety for staging cuts",
		ERAtt.Val, false,
		ERAtt.ShowIf, "Show_FS_cut", true
	)]
	public REntryBool FS_cut;

	/// <summary>
	/// Has no ShowIf entry, so its visibility does not depend on any search option.
	/// </summary>
	[HideInInspector]
	[RAtt(
		ERAtt.Name, "P",
		ERAtt.Description, "Total cost, in thousands of $",
		ERAtt.Val, false
	)]
	public REntryBool TotalCost;

	#endregion ShowIf

	#region RTab

	#endregion RTab

	#region USnap_SnWall_Design_Model_Plot

	/// <summary>
	/// Null when the parent tab is not a USnap_SnWall_Design_Model. design and search pass that
	/// null along instead of throwing, which lets the Show_ properties fall back to true.
	/// </summary>
	public USnap_SnWall_Design_Model model { get { return ParentTab as USnap_SnWall_Design_Model; } }
	public USnap_SnWall_Design design { get { return model == null ? null : model.design; } }
	public USnap_SnWall_Design_Search search { get { return design == null ? null : design.Search; } }

	/// <summary>
	/// Each Show_ property returns true when search is null. Otherwise it casts the search option
	/// of the same name to bool.
	/// </summary>
	public bool Show_H { get { return search == null ? true : (bool)search.options.H; } }
	public bool Show_theta { get { return search == null ? true : (bool)search.options.theta; } }
	public bool Show_L { get { return search == null ? true : (bool)search.options.L; } }
	public bool Show_S_V { get { return search == null ? true : (bool)search.options.S_V; } }
	public bool Show_S_H { get { return search == null ? true : (bool)search.options.S_H; } }
	public bool Show_delta { get { return search == null ? true : (bool)search.options.delta; } }
	/// <summary>
	/// The null check guards the whole &amp;&amp; expression, because ?: binds looser than
	/// &amp;&amp;. For example, with delta on and deltaFan off, this returns false and deltaFan is
	/// hidden.
	/// </summary>
	public bool Show_deltaFan { get { return search == null ? true : (bool)search.options.delta && (bool)search.options.deltaFan; } }
	public bool Show_C_d { get { return search == null ? true : (bool)search.options.C_d; } }
	public bool Show_D { get { return search == null ? true : (bool)search.options.D; } }
	public bool Show_Bolt_Bar_No { get { return search == null ? true : (bool)search.options.Bolt_Bar_No; } }
	public bool Show_FS_static { get { return search == null ? true : (bool)search.options.FS_static; } }
	public bool Show_FS_seis { get { return search == null ? true : (bool)search.options.FS_seis; } }
	public bool Show_FS_cut { get { return search == null ? true : (bool)search.options.FS_cut; } }

	#endregion USnap_SnWall_Design_Model_Plot

}
