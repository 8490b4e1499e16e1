/*
 * Offers a US or SI unit choice. Load sets the global U.LoadUS flag when the loaded choice is US.
 * A saved change to the choice converts the whole package to the selected system before the base
 * handling runs.
 */
using System;
using UnityEngine;

using LorriMex;
using RPkg;

[RAtt(
ERAtt.Name, "Settings",
ERAtt.Description, "BowSight settings"
)]
[Serializable]
public class RBowSight_Info_Settings : RTab 
{
	[HideInInspector]
	[RAtt(ERAtt.Name, "Units",
	ERAtt.Description, "Type of units", ERAtt.Val, "US",
	ERAtt.DropDownListItems, "GetUnits"
	)]
	public REntryDropDownList UnitType;


	RChronograph Chronograph
	{
		get
		{
			return ParentTab as RChronograph;
		}
	}

	RChronograph_Actions actions
	{
		get
		{
			return Chronograph == null ? null : Chronograph.actions;
		}
	} // actions

	public string[] GetUnits()
	{
		return new string[] { "US|English units, such as yds, ft/s, mph, ^o_F", "SI|Metric units, such as m, m/s, ^o_C" };
	} // GetUnits

	public override void Load(RLoadStream b)
	{
		base.Load(b);
		// The flag is only ever set to true here; an SI load leaves it as it was.
		if (UnitType == "US")
		{
			U.LoadUS = true;
		}
	} // Load

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// Conversion happens only when the change is saved and comes from UnitType. Every other
		// change goes straight to the base.
		if (save && entry == UnitType)
		{
			if (UnitType == "US")
			{
				RTab.Pkg.ConvertToUS();
			}
			else
			{
				RTab.Pkg.ConvertToSI();
			}
		}
		base.ValueChanged(entry, prevVal, save);
	} // ValueChanged
} // class RBowSight_Info_Settings 
