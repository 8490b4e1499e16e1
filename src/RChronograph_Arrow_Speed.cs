/*
 * Holds one read-only row of the derived speed table: distance, flight time, velocity,
 * deceleration, kinetic energy and a game-size label, all written by the speeds tab. It reaches
 * its arrow through the speed list that owns it.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Pnt", ERAtt.Description, "Arrow point")]
public class RChronograph_Arrow_Speed : RTab
{
	[RAtt(ERAtt.Name, "Dist", ERAtt.Description, "Distance", ERAtt.Unit, "m ", ERAtt.Format,"0", ERAtt.ReadOnly)]
	public REntryFloat Distance;
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Flight time", ERAtt.Unit, "s", ERAtt.Format,"0.000", ERAtt.ReadOnly)]
	public REntryFloat FlightTime;
	[RAtt(ERAtt.Name, "V", ERAtt.Description, "Velocity of arrow at this distance", ERAtt.Unit, "m/s", ERAtt.Format,"0", ERAtt.ReadOnly)]
	public REntryFloat Velocity;
	[RAtt(ERAtt.Name, "Drag", ERAtt.Description, "Deceleration of arrow at this distance", ERAtt.Unit, "m/s^2", ERAtt.Format,"0.000", ERAtt.ReadOnly)]
	public REntryFloat Drag;
	[RAtt(ERAtt.Name, "KE", ERAtt.Description, "Kinetic Energy", ERAtt.Unit, "J", ERAtt.Format,"0", ERAtt.ReadOnly)]
	public REntryFloat KE;
	[RAtt(ERAtt.Name, "Game", ERAtt.Description, "Size of game", ERAtt.Val, "", ERAtt.ReadOnly)]
	public REntryString SizeOfGame;
	public RChronograph_Arrow_Speed ()
	{
	}
	public RChronograph_Arrow_List_Item Arrow {
		get {
			return Speeds == null ? null : Speeds.GetParentArrow ();
		}
	}
	public RChronograph_Arrow_Speeds Speeds {
		get {
			return ParentEntryList == null ? null : ParentEntryList.parentTab as RChronograph_Arrow_Speeds;
		}
	}
	/// <summary>
	/// Every child object is deactivated before the base load runs.
	/// </summary>
	public override void Load (RLoadStream b)
	{
		foreach (Transform child in transform){child.gameObject.Active(false);}
		base.Load(b);
	}
	public override void NewItem (REntryList list)
	{
		base.NewItem (list);
	}
	/// <summary>
	/// When not loading and only on save, a new row becomes the sole selected row of its list and
	/// its distance entry gets focus. The base call runs in every case afterwards.
	/// </summary>
	public override void AddedNewItem (REntryList list, bool save = true)
	{
		if (Speeds!=null && ParentEntryList!=null && ParentEntryList.parentTab!=null && ParentEntryList.parentTab.isLoading == false && save) {
			foreach (RTab speed in ParentEntryList.Items) {
				speed.RowSelected = speed == this;
			}
			RPackage.focusedEntry= this.Distance;
		}
		base.AddedNewItem (list, save);

	}
	/// <summary>
	/// The base removal runs first, then the row's game object is destroyed.
	/// </summary>
	public override void DeleteItem (REntryList list)
	{
		base.DeleteItem (list);
		Destroy (this.gameObject);
	}
}
