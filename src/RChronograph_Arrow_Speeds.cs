/*
 * Builds the per-arrow speed table from the recorded shots. Shots are reduced to one averaged time
 * per distance, and speeds between neighbouring distances are estimated by finite differences.
 * Fixed distance rows are then filled with velocity, flight time, drag, kinetic energy and a
 * game-size label. The distance-0 row also sets the arrow's initial velocity and drag, and the
 * table is recalculated each time the tab is selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Speeds", ERAtt.Description, "Arrow Speeds", ERAtt.NameAssigned)]
public class RChronograph_Arrow_Speeds : RTab
{
	
	[RAtt(ERAtt.Name, "Speeds", ERAtt.Description, "Arrow speeds", ERAtt.CanAddItems, false, ERAtt.MaxDisplayN, 100)]
	public REntryList Speeds;
		
	public RChronograph_Arrow_Speeds (){}
	public RChronograph_Arrow_Item ArrowItem {
		get {
			return ParentTab == null ? null : ParentTab as RChronograph_Arrow_Item;
		}
	}
	public RChronograph_Arrow_List_Item GetParentArrow() {
		return ArrowItem == null ? null : ArrowItem.GetParentArrow ();
	}
	public RChronograph_Arrow_Speed Speed(int i)
	{
		return (RChronograph_Arrow_Speed)Speeds [i];
	}
	public override void Load (RLoadStream b)
	{
		foreach (Transform child in transform){child.gameObject.Active(false);}
		base.Load(b);
	}

	public override void OnDestroy ()
	{
		base.OnDestroy ();
		for (int i = Speeds.Length - 1; i >= 0; i--) {
			Speed (i).OnDestroy ();
		}
		if (Speeds != null && Speeds.Items != null) {
			Speeds.Items.Clear ();
		}
	}

	public override void SelectionChanged (bool selected)
	{
		base.SelectionChanged (selected);
		if (selected) {
			CalcSpeeds ();

			if (ArrowItem != null && ArrowItem.ArrowTab != null && ArrowItem.ArrowTab.tabs != null) {
				for (int i = 1; i < ArrowItem.ArrowTab.tabs.Count; i++) {
					ArrowItem.ArrowTab.tabs [i].selectedTabI = tabIndex;
				}
			}
		}
	}
	/// <summary>
	/// Expects ArrowItem, its ArrowTab and the chronograph to be set, because they are dereferenced
	/// without checks.
	/// </summary>
	public void CalcSpeeds()
	{
		
		RChronograph_Arrow_Tab tab = ArrowItem.ArrowTab;
		RChronograph chronograph = tab.Chronograph;
		RChronograph_Settings settings = chronograph.settings;
		
		RChronograph_Arrow_Item item = ArrowItem;
		REntryList speeds = item.ArrowSpeeds.Speeds;
		RChronograph_Arrow_Shots shots = item.ArrowShots;
		REntryList shotList = shots.Shots;

		//use the average distance and flight times
		V2s points = new V2s ();
		for (int i = 0; i < shotList.Items.Count; i++) {
			RChronograph_Arrow_Shot shot = shots.Shot (i);
			points.Add (new V2 (shot.Distance, shot.FlightTime));
		}
		// now make sure each distance is unique, average the time at that distance
		List<V2> orderedPoints = points.OrderBy (a => a.x).ToList ();
		// Walks the sorted pairs from the end so that removals do not shift indices still to be
		// visited, and numSame keeps a running mean. For example, times 0.40, 0.42 and 0.44 at one
		// distance become 0.43, then (0.40 + 0.43*2)/3 = 0.42.
		int count=orderedPoints.Count-2;
		int numSame=0;
		for (; count >= 0; count--) {
			V2 pt1 = orderedPoints [count];
			V2 pt2 = orderedPoints [count+1];
			if (pt1.x == pt2.x) {
				numSame++;
				pt1.y = (pt1.y + pt2.y * numSame) / (numSame + 1);
				orderedPoints [count] = pt1;
				orderedPoints.RemoveAt (count + 1);
			} else {
				numSame = 0;
			}
		}
		V2[] ptsByTime = orderedPoints.ToArray ();
		V2[] slopes = orderedPoints.ToArray ();
		V2[] ptsByDist = orderedPoints.ToArray ();
		// Each slope is a speed in distance per time. For example, points (20, 0.40), (40, 0.85)
		// and (60, 1.35) give 40/0.85 ≈ 47.1 at 20, 40/0.95 ≈ 42.1 at 40 and 20/0.50 = 40 at 60.
		for (int i = 0; i < slopes.Length; i++) {
			if (i == 0 && i + 1 < slopes.Length) {
				slopes [i].y = ptsByDist[i+1].x / ptsByDist[i+1].y; // Forward difference
			}
			else if(i == slopes.Length - 1 && i > 0) {
				slopes [i].y = (ptsByDist[i].x - ptsByDist[i-1].x) / ( ptsByDist[i].y - ptsByDist[i-1].y); // Backward difference
			}else if(i > 0 && i < slopes.Length-1) {
				slopes [i].y = (ptsByDist[i+1].x - ptsByDist[i-1].x) / (ptsByDist[i+1].y - ptsByDist[i-1].y); // central difference
			}else {
				slopes [i].y = ptsByDist[i].x / ptsByDist[i].y; // a single distance: its average speed
			}
		}

		// A point at distance 0 is prepended using the first point's average speed, which is
		// 20/0.40 = 50 in the example, or 1 if there are no shots.
		float v_0= ptsByDist.Length>0 ? ptsByDist[0].x / ptsByDist[0].y : 1f;
		List<V2> slopesIncl = slopes.ToList ();
		slopesIncl.Insert (0, new V2 (0f, v_0));
		slopes = slopesIncl.ToArray ();

		int distSpeedSaved = 0;
		// Rows are written for 0, 20, 30, 40, 50, 60, 80 and 100 of the shown unit (m or yd), which is 8 rows. 10, 70 and 90
		// are skipped. Existing rows are reused in order, and missing ones are appended.
		for (int dist = 0; dist <=100; dist+=10) {
			if (dist != 10 && dist != 70 && dist != 90) {
				RChronograph_Arrow_Speed speed = distSpeedSaved < speeds.Items.Count ? (RChronograph_Arrow_Speed)speeds.Items [distSpeedSaved] : speeds.AppendNewRowItem (item.ArrowSpeeds) as RChronograph_Arrow_Speed;
				
				speed.Distance.v = dist;
				// Velocity is read from the slope table at this distance, and drag is the drop in
				// that value over the next one unit of distance.
				speed.Velocity.w = slopes.GetY (speed.Distance.w).Max (1);
				speed.FlightTime.w = speed.Distance / speed.Velocity;
				speed.Drag.w = speed.Velocity - slopes.GetY (speed.Distance.w + 1f).Max (1f);
				RChronograph_Arrow_List_Item arrow = GetParentArrow ();
				if (arrow != null) {
					// ArrowWeight is divided by one million to get the mass used in KE = m v^2 /
					// 2. The label is chosen by converting that energy with U.ft_lbf and comparing
					// it against the thresholds 25, 42 and 65.
					float arrowMass = (float)arrow.ArrowWeight / 1000000.0f;
					speed.KE.w = arrowMass * speed.Velocity.w.Sqr () / 2.0f;
					float ft_lbs = speed.KE.v / U.ft_lbf;
					if (ft_lbs < 25) {
						speed.SizeOfGame.v = "Rabbit";
					} else if (ft_lbs < 42) {
						speed.SizeOfGame.v = "Deer";
					} else if (ft_lbs < 65) {
						speed.SizeOfGame.v = "Elk";
					} else {
						speed.SizeOfGame.v = "Grizzly";
					}
					if(dist == 0){
						arrow.InitialVelocity.w = speed.Velocity;
						arrow.Drag.w = speed.Drag;
					}

				}
				distSpeedSaved ++;
			}
		}


	}
}
