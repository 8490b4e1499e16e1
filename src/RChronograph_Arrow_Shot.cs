/*
 * Holds one recorded shot of an arrow as a distance, a flight time and an average velocity, and
 * keeps the three consistent when one of them is saved. It reaches its arrow through the shot list
 * that owns it.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Shot", ERAtt.Description, "Arrow shot")]
public class RChronograph_Arrow_Shot : RTab
{
	[RAtt(ERAtt.Name, "Dist", ERAtt.Description, "Distance", ERAtt.Unit, "m ", ERAtt.Format,"0")]
	public REntryFloat Distance;
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Flight time", ERAtt.Unit, "s", ERAtt.Format,"0.000")]
	public REntryFloat FlightTime;
	[RAtt(ERAtt.Name, "V_avg^", ERAtt.Description, "Average velocity", ERAtt.Unit, "m/s", ERAtt.Format,"0.0",ERAtt.FormatUS,"0")]
	public REntryFloat VelocityAvg;


	public RChronograph_Arrow_Shot ()
	{
	}
	public RChronograph_Arrow_List_Item Arrow {
		get {
			return Shots == null ? null : Shots.GetParentArrow ();
		}
	}
	public RChronograph_Arrow_Shots Shots {
		get {
			return ParentEntryList == null ? null : ParentEntryList.parentTab as RChronograph_Arrow_Shots;
		}
	}
	/// <summary>
	/// Runs only on save. Editing the time recomputes the velocity, while editing the velocity or
	/// the distance recomputes the time and keeps the velocity. For example, 20 m at 50 m/s gives
	/// 0.4 s.
	/// </summary>
	public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
	{
		if (save) {
			if (entry == FlightTime) {
				VelocityAvg.w = Distance / FlightTime;
			} else if (entry == VelocityAvg) {
				FlightTime.w = Distance / VelocityAvg;
			} else if (entry == Distance) {
				FlightTime.w = Distance / VelocityAvg;
			}
		}
		base.ValueChanged (entry, prevVal, save);
	}
	public override void DeleteItem (REntryList list)
	{
		base.DeleteItem (list);
		Destroy (this.gameObject);
	}
}
