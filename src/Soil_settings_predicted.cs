/*
 * Defines editor tabs for soil nails, for soil top points and for shotcrete values. A
 * USnap_Soil_Points tab owns a list of USnap_Soil_Point rows that it keeps sorted by X. Each row
 * draws a sphere and a line to the next row's sphere. Edits to a point's XY, X, Y, angle or
 * lengths are made consistent across neighbouring points by ValueChanged, which is guarded against
 * re-entry. The points tab's DrawGui2 turns mouse and key events into picking, selecting,
 * dragging, adding and deleting points, then rebuilds the spheres and asks the parent USnap to
 * recalc slice lines.
 */
using System;
using LorriMex;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Specifications for nail bars and tubes")]
public class USnap_SoilNails: RTab
{
	public USnap_Tubes Tubes;
	public USnap_Bars Bars;
	public USnap_TiebackBars TiebackBars;

	public USnap LSnap { get { return ParentTab as USnap; }}
	/// <summary>
	/// Runs the base selection handling first, then passes the state to Set_2D on the parent. This
	/// expects ParentTab to be a USnap, since LSnap is only a cast of it.
	/// </summary>
	public override void SelectionChanged (bool selected)
	{
		base.SelectionChanged (selected);
		LSnap.Set_2D (selected);
	}
	/// <summary>
	/// The getter reports true whatever was assigned, while the setter still stores the value
	/// through base.
	/// </summary>
	public override bool CanShow { get { return true; }set{ base.CanShow = value; }}
}
[Serializable]
[RAtt(ERAtt.Name, "Pnt", ERAtt.Description, "Soil point")]
public class USnap_Soil_Point: RTab, IV2
{
	[RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ShowIf, "ShowXY", true)]
	public REntryV2 XY;
	[RAtt(ERAtt.Name, "X", ERAtt.Description, "Horizontal coordinates", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowX", true)]
	public REntryFloat X;
	[RAtt(ERAtt.Name, "Y", ERAtt.Description, "Vertical coordinates", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowY", true)]
	public REntryFloat Y;
	[RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Angle in degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0", ERAtt.MinMax, -89.9, 89.9, ERAtt.Slider, ERAtt.ShowIf, "ShowAngle", true)]
	public REntryFloat Angle;
	[RAtt(ERAtt.Name, "L", ERAtt.Description, "Length of segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowLen", true)]
	public REntryFloat Len;
	[RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Horizontal length of segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowHLen", true)]
	public REntryFloat HLen;
	[RAtt(ERAtt.Name, "L_V^", ERAtt.Description, "Vertical length, or height, of segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowVLen", true)]
	public REntryFloat VLen;

	/// <summary>
	/// V2 reads and writes XY's w value. Through IV2, the points list sorts, drags and places
	/// points by this value.
	/// </summary>
	public REntryV2 EntryV2 { get { return XY; }}
	public V2 V2 { get { return EntryV2.w; }set { EntryV2.w = value; } }
	public GameObject sphere{ get; set; }
	public GameObject line{ get; set; }
	/// <summary>
	/// Set while ValueChanged is running, because that method writes entries of this point and of
	/// other points, which could call back into it.
	/// </summary>
	bool InValueChanged;

	/// <summary>
	/// These resolve the chain ParentEntryList, then USnap_Soil_Points, then USnap_Soils, then
	/// USnap. Each step yields null when an earlier link is missing, so callers must check for
	/// null.
	/// </summary>
	public USnap LSnap { get { return Soils == null ? null : Soils.ParentTab as USnap; }}
	public USnap_Slope Slope { get { return LSnap == null ? null : LSnap.Slope; }}
	public USnap_Soils Soils { get{ return Points == null ? null : Points.ParentTab as USnap_Soils; }}
	public USnap_Soils_Settings_Soil Soil { get{ return Points == null ? null : Points.GetParentSoil(); }}
	public USnap_Soil_Points Points { get{ return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Soil_Points; }}
	/// <summary>
	/// Hides leftover child objects (the old sphere and line) before loading. Afterwards X and Y
	/// are copied from the loaded XY so that the separate fields match it.
	/// </summary>
	public override void Load (RLoadStream b)
	{
		foreach (Transform t in transform)
			t.gameObject.Active (false);
		base.Load (b);
		X.w = XY.w.x;
		Y.w = XY.w.y;
	}
	/// <summary>
	/// A new point starts at the centre of the slope points' bounds. It is stepped by new V2(1)
	/// until no existing point sits at the same spot, so two new points never overlap.
	/// </summary>
	public override void NewItem (REntryList list)
	{
		base.NewItem (list);
		XY.w = V2.zero;
		if (Slope != null && Slope.SlopePntsMinMax != null) {
			XY.v = Slope.SlopePntsMinMax.Center().ToV2XY;
			while (Points.Points.Items.Find (a => ((USnap_Soil_Point)a).XY.w.AboutEquals (XY.v)) != null)
				XY.v += new V2 (1);
		}
	}
	public override void AddedNewItem (REntryList list, bool save = true)
	{
		// Only on an interactive add, meaning the parent is not loading and save is true: rebuild
		// spheres, make this the only selected row and focus its XY entry.
		if (Points != null && ParentEntryList != null && ParentEntryList.parentTab != null 
			&& !ParentEntryList.parentTab.isLoading && save) {
			Points.BuildSpheres ();
			foreach (RTab b in ParentEntryList.Items)
				b.RowSelected = b == this;
			RPackage.focusedEntry = XY;
		}
		base.AddedNewItem (list, save);
	}
	public override void OnListChange ()
	{
		base.OnListChange ();
		UpdateSphere ();
		if (LSnap != null)
			Slope.OnListChange ();
	}
	/// <summary>
	/// The point is visible only when the USnap and its Soils are selected. It must also be
	/// selected itself, or, when it sits in a list with a parent tab, that parent tab must be
	/// selected; this second test replaces the first.
	/// </summary>
	public void UpdateSphere()
	{
		if (LSnap == null || LSnap.Soils == null || Soil == null)
			return;
		bool visible = LSnap.IsSelected () && LSnap.Soils.IsSelected () && IsSelected ();
		if (ParentEntryList != null && ParentEntryList.parentTab != null)
			visible = LSnap.IsSelected () && LSnap.Soils.IsSelected () && ParentEntryList.parentTab.IsSelected ();
		// The sphere radius is 1% of the panel text height and the line is half as thick. For
		// example, a text height of 20 gives r 0.2 and r2 0.1. Both are set to 0 when hidden.
		float r = .01f * Pkg.panelTextHeight;
		float r2 = r / 2;
		if (!visible) {
			r = 0;
			r2 = 0;
		}

		if (ParentEntryList != null) {
			Color c = RowSelected ? Color.magenta : Color.yellow;
			V3 pnt = new V3 (XY.w.x, XY.w.y, 0);
			// A point at the origin is never drawn. A sphere is created only when visible, but an
			// existing one is still updated so that it can be hidden. It is drawn at z -1.
			if (pnt.IsNotZero ())
			if (visible || sphere != null) {
				sphere = Pkg.DrawSphere (sphere, transform, new V3 (XY.w.x, XY.w.y, -1), r, c, 10);
				sphere.gameObject.Active (visible);
			}
			// Each point except the last draws the segment to the next point's sphere, coloured by
			// its soil. The last point, or one without a sphere, destroys any line it still holds.
			int i = ParentEntryList.Items.IndexOf (this);
			if (i >= 0 && i < ParentEntryList.Length - 1 && sphere != null) {
				Vector3 p1 = sphere.transform.position;
				USnap_Soil_Point p = (USnap_Soil_Point)ParentEntryList [i + 1];
				if (p != null && p.sphere != null) {
					Vector3 p2 = p.sphere.transform.position;
					line = Pkg.DrawLine (line, transform, p1, p2, r2, Soil.GetColor (), 0);
					line.gameObject.Active (visible);
				}
			} else if (line != null)
				GameObject.Destroy (line);
		}
	}
	/// <summary>
	/// Removes the sphere, the line and then this row's own game object.
	/// </summary>
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		if (sphere != null)
			GameObject.Destroy (sphere);
		sphere = null;
		if (line != null)
			GameObject.Destroy (line.gameObject);
		line = null;
		GameObject.Destroy (gameObject);
	}
	/// <summary>
	/// The display switches come from the first item of the slope's ShowFields. With no slope, XY
	/// is shown and the angle and length fields are hidden. In SNAP_2, X and Y replace XY.
	/// </summary>
	public USnap_Slope_ShowFields Show { get { return Slope == null ? null : (USnap_Slope_ShowFields)Slope.ShowFields.Items [0]; } }
	bool ShowXY {get { return Show == null ? true : (bool)Show.XY && !(Pkg.Package == ERPackage.SNAP_2); }}
	bool ShowX { get { return Pkg.Package == ERPackage.SNAP_2; }} 
	bool ShowY { get { return Pkg.Package == ERPackage.SNAP_2; }} 
	bool ShowAngle { get { return Show == null ? false : (bool)Show.Angle; }} 
	bool ShowLen { get { return Show == null ? false : (bool)Show.Len; }} 
	bool ShowHLen { get { return Show == null ? false : (bool)Show.HLen; }} 
	bool ShowVLen { get { return Show == null ? false : (bool)Show.VLen; }} 
	/// <summary>
	/// Returns early when the point is not in a list or when a call is already in progress. The
	/// entry that changed decides which values are derived from which.
	/// </summary>
	public override void ValueChanged (REntry entry = null, object prevVal = null, 
		bool save = false)
	{
		if (ParentEntryList == null)
			return;
		List<RTab> tabs = ParentEntryList.Items;
		int i = tabs.IndexOf (this);
		if (i < 0 || i >= tabs.Count)
			return;
		
		if (InValueChanged)
			return;
		InValueChanged = true;

		// recalc all values
		if (entry == XY) {
			// An XY change affects the segment that ends here and every one after it, so the
			// recompute starts one point earlier. For example, p1 at (0,0) and p2 at (3,4) give p1
			// HLen 3 and VLen 4.
			for (int j = Math.Max(0, i - 1); j < tabs.Count - 1; j++) {
				USnap_Soil_Point p1 = (USnap_Soil_Point)tabs [j];
				USnap_Soil_Point p2 = (USnap_Soil_Point)tabs [j + 1];
				V2 xy = p2.XY.w - p1.XY.w;
				V2 v = xy.ToAmpPhase ();
				p1.Angle.w = RMathExtensions.ToDeg (v.y);
				p1.Len.w = v.x;
				p1.HLen.w = xy.x;
				p1.VLen.w = xy.y;
				// The last point has no outgoing segment, so its Angle, Len and HLen are zeroed
				// here; VLen is not reset in this step.
				if (j == tabs.Count - 2) {
					p2.Angle.w = 0;
					p2.Len.w = 0;
					p2.HLen.w = 0;
				}
				p1.X.w = p1.XY.w.x;
				p1.Y.w = p1.XY.w.y;
				p2.X.w = p2.XY.w.x;
				p2.Y.w = p2.XY.w.y;
			}
		}
		// recalc xy based on x or y entry
		else if (entry == X) {
			// An X or Y edit is folded into XY, then the XY branch recomputes the angles and
			// lengths. InValueChanged is cleared around that nested call so that it runs.
			XY.w = new V2 (X, XY.w.y);
			InValueChanged = false;
			ValueChanged (XY);
			InValueChanged = true;
		} else if (entry == Y) {
			XY.w = new V2 (XY.w.x, Y);
			InValueChanged = false;
			ValueChanged (XY);
			InValueChanged = true;
		}
		// recalc all values under this item only
		else for (int j = i; j < tabs.Count - 1; j++) {
				USnap_Soil_Point p1 = (USnap_Soil_Point)tabs [j];
				USnap_Soil_Point p2 = (USnap_Soil_Point)tabs [j + 1];

				if (entry == Angle) {
					// Angle and HLen edits keep the horizontal span and derive the rest. For
					// example, HLen 3 at 60 degrees gives Len 6 and VLen sqrt(36-9)=5.2. VLen
					// comes from a square root and takes the sign of the segment direction.
					p1.Len.w = p1.HLen / RMathExtensions.CosDeg (p1.Angle.w);
					p1.VLen.w = RMathExtensions.Sqrt (RMathExtensions.Sqr (p1.Len.w) - RMathExtensions.Sqr (p1.HLen.w)) * Math.Sign (p1.Len.w) * Math.Sign (p1.Angle.w);
				} else if (entry == HLen) {
					p1.Len.w = p1.HLen.w / RMathExtensions.CosDeg (p1.Angle.w);
					p1.VLen.w = RMathExtensions.Sqrt (RMathExtensions.Sqr (p1.Len.w) - RMathExtensions.Sqr (p1.HLen.w)) * Math.Sign (p1.Len.w) * Math.Sign (p1.Angle.w);
				} else if (entry == VLen) {
					// A VLen edit derives the angle from VLen/HLen and the length from the
					// hypotenuse; for example, HLen 3 and VLen 4 give Len 5.
					p1.Angle.w = RMathExtensions.ATanDeg (p1.VLen / p1.HLen);
					p1.Len.w = RMathExtensions.Sqrt (RMathExtensions.Sqr (p1.HLen.w) + RMathExtensions.Sqr (p1.VLen.w));
				} else if (entry == Len) {
					// A Len edit sets the horizontal span from the length and the current angle,
					// then derives VLen from both.
					p1.HLen.v = p1.Len.v * RMathExtensions.CosDeg (p1.Angle.w);
					p1.VLen.w = RMathExtensions.Sqrt (RMathExtensions.Sqr (p1.Len.w) - RMathExtensions.Sqr (p1.HLen.w)) * Math.Sign (p1.Len.w) * Math.Sign (p1.Angle.w);
				}
				// Len and the angle in radians form a polar pair that ToIQ turns into an offset.
				// The next point is placed at this point plus that offset.
				V2 v = new V2 (p1.Len, RMathExtensions.ToRad (p1.Angle.w));
				V2 xy = v.ToIQ ();
				p2.XY.w = p1.XY + xy;
			}
		// Flags both this row and the list's tab for a GUI rebuild before the base call, then
		// clears the guard. Only a saving change with a slope present recalcs the slice lines and
		// recentres the scene.
		ParentEntryList.parentTab.RebuildGui = true;
		RebuildGui = true;
		base.ValueChanged (entry, prevVal, save);
		InValueChanged = false;
		if (save && Slope != null) {
			if (LSnap != null)
				LSnap.CalcSliceLines (false);
			LSnap.Scene.CenterDrawing ();
		}
	}
	/// <summary>
	/// Radius is the sphere's X scale, and setting it scales all three axes equally. Without a
	/// sphere the getter returns 0 and the setter does nothing.
	/// </summary>
	public float Radius { 
		get { return sphere == null ? 0 : sphere.transform.localScale.x; }
		set {
			if (sphere != null)
				sphere.transform.localScale = new V3 (value);
		} 
	}
	/// <summary>
	/// The sphere colour is magenta while the row is selected, and DrawGui2 reads it to decide
	/// which points to delete or to save after a drag.
	/// </summary>
	public Color Color { 
		get { return sphere == null ? RColor.Empty : sphere.GetComponent<Renderer> ().material.color; }
		set {
			if (sphere != null)
				sphere.GetComponent<Renderer> ().material.color = value;
		} 
	}
	/// <summary>
	/// After the base removal, the sphere, the line and the row object are destroyed, and the
	/// references are cleared.
	/// </summary>
	public override void DeleteItem (REntryList list)
	{
		base.DeleteItem (list);
		if (line != null) {
			GameObject.Destroy (line);
			line = null;
		}
		if (sphere != null) {
			GameObject.Destroy (sphere);
			sphere = null;
		}
		GameObject.Destroy (gameObject);
	}
	bool IV2.RowSelected{ get { return RowSelected; } set { RowSelected = value; } }
}
[Serializable]
[RAtt(ERAtt.Name, "Soil Pnts", ERAtt.Description, "Top points of soil", ERAtt.NameAssigned)]
public class USnap_Soil_Points: RTab
{
	[RAtt(ERAtt.Name, "Pnts_top", ERAtt.Description, "Points specifying top elevation of soil")]
	public REntryList Points;

	#region Gui
	/// <summary>
	/// Mouse state kept between DrawGui2 calls: leftMouse0 is the button state from the previous
	/// call, used to detect a new press; leftMouseDrag marks an active drag; clickP is the last
	/// drag position.
	/// </summary>
	bool leftMouseDrag, leftMouseClick, leftMouse0;
	V2 clickP;

	public USnap LSnap { get{ return Soils == null ? null : Soils.ParentTab as USnap; }}
	public USnap_Slope ExistingSlope { get{ return LSnap.Slope; }}
	public USnap_Soils Soils { get{ return ParentTab == null ? null : ParentTab as USnap_Soils; }}
	public USnap_Soil_Point Point(int i)
	{
		return (USnap_Soil_Point)Points [i];
	}
	/// <summary>
	/// Indexes the list by row and reads or writes the point position through IV2.
	/// </summary>
	public V2 this[int i] {
		get {
			return ((IV2)Points.Items [i]).V2;
		} set {
			((IV2)Points.Items [i]).V2 = value;
		}
	}
	public override void Calc ()
	{
		base.Calc ();
		LSnap.RecalcSliceLines ();
	}
	/// <summary>
	/// Sorts the rows by X (stably, so rows with equal X keep their order) and renumbers tabIndex.
	/// It can clear child objects, then redraws each row. Calling ValueChanged on point 0's XY
	/// recomputes every segment, because the start index clamps to 0.
	/// </summary>
	public void BuildSpheres(bool destroyChildren = true)
	{
		Points.Items = Points.Items.OrderBy (a=>((IV2)a).V2.x).ToList();
		for (int i = 0; i < Points.Items.Count; i++)
			Points.Items [i].tabIndex = i;
		if (destroyChildren)
		for (int i = 0; i < Points.Length; i++) {
			RTab row = Points.Items [i];
			foreach (Transform t in row.transform)
				Destroy (t.gameObject);
		}
		foreach (IV2 tab in Points)
			tab.UpdateSphere ();
		if (Points.Length > 0)
			Point (0).ValueChanged (Point (0).XY);
		// make sure all items have their parents specified
		foreach (RTab tab in Points.Items)
		if (tab.ParentEntryList == null)
			tab.ParentEntryList = Points;
		if (LSnap != null)
		LSnap.RecalcSliceLines ();
	}
	public override void Load (RLoadStream b)
	{
		foreach (Transform t in transform)
			t.gameObject.Active (false);
		base.Load (b);
	}
	public override void OnListChange ()
	{
		base.OnListChange ();
		BuildSpheres ();
	}
	public bool LeftMouse()
	{
		return RBase.LeftMouse;
	}
	public override void DrawGui2 ()
	{
		base.DrawGui2 ();
		if (LSnap == null)
			return;
		// ignore if this is not the selected slope
		if (LSnap.IsNotSelected ())
			return;
		foreach (USnap_Soil_Point p in Points.Items)
			p.UpdateSphere ();
		// don't do any extra stuff unless this slope is selected
		if (!IsSelected ())
			return;
		// delete any points whose sphere lies at the origin
		for (int i = Points.Length - 1; i >= 0; i--) {
			IV2 p = Points [i] as IV2;
			if (p != null && p.sphere != null && p.sphere.transform != null
				&& p.sphere.transform.position.IsZero ())
				Points.DeleteItem (i);
		}
		if (Soils != null) {
			// first point on first soil is immutable (top of slope)
			if (Soils.Settings.Soils [0] == this) {
				Points.canAddItems = false;
				 Points.canShowList = false; 
			} else {
				Points.canAddItems = true;
			 	Points.canShowList = true; 
			}
		}

		Event e = Pkg.currentEvent;
		if (e != null) {
			// get mouse xy position
			Camera cam = Pkg.cameraPanelView.GetComponent<Camera> ();
			Vector2 mp = e.mousePosition;
			// GUI events measure y from the top while camera rays measure it from the bottom, so y
			// is flipped.
			mp.y = cam.pixelHeight - mp.y;
			Ray ray = cam.ScreenPointToRay (mp);
			RaycastHit hit;
			// xy position on near plane
			bool hitn = Physics.Raycast (ray, out hit, float.PositiveInfinity, 
				(1 << RPackage.panelLayer));
			V2 xyn =  hitn ? new V2 (hit.point.x, hit.point.y) : V2.Empty;
			// xy position on far plane
			bool hitf = hitn ? Physics.Raycast (ray, out hit, float.PositiveInfinity, 
				(1 << 10)) : false;
			V2 xyf = hitf ? new V2 (hit.point.x, hit.point.y) : V2.Empty;
			// index of point closest to cursor, -1 if none
			int closest = hitf ? Points.Items.Select (a => ((IV2)a).sphere).ToList ().IndexOf (hit.collider.gameObject) : -1;
			// left mouse events

			leftMouseClick = LeftMouse () && !leftMouse0;
			leftMouse0 = LeftMouse ();
			if (GUIUtility.hotControl == 0) {
				if (LeftMouse ()) {
					if (hitn) {
						if (leftMouseClick) {
							if (hitf) {
								bool selected = closest >= 0 && closest < Points.Length ? 
									Points.Items [closest].RowSelected : false;
								// ctrl-leftmouse to toggle closest item selected
								if (e.control) {
									if (closest >= 0 && closest < Points.Length)
										Points.Items [closest].RowSelected = !Points.Items [closest].RowSelected;
								}
								// shift-leftmouse selects all from closest to start or until the next selected item
								else if (e.shift) {
									// Shift on an unselected point selects it and earlier points
									// until one that is already selected; for example, [F,T,F,F]
									// with index 3 gives [F,T,T,T]. Shift on a selected point
									// deselects every point after it.
									if (!selected) {
										for (int i = closest; i >= 0; i--)
											if (!Points.Items [i].RowSelected)
												Points.Items [i].RowSelected = true;
											else
												break;
									} else {
										for (int i = closest + 1; i < Points.Length; i++)
											Points.Items [i].RowSelected = false;
									}
									// just leftmouse deselects all but closest and selects closest if it is selected
								} else {
									// if closest is not selected deselect all, select closest
									if (!selected) {
										foreach (RTab a in Points.Items)
											a.RowSelected = false;
										if (closest >= 0 && closest < Points.Length)
											Points.Items [closest].RowSelected = true;
									} else {
										// setup for drag by clicking onto a selected point
										clickP = xyf;
										leftMouseDrag = true;
									}
								}
							// if no point is hit create one at that point if not over gui
							} else if (!Pkg.mouseOverControl) {
								// ignore anything after first point of first soil
								if (Soils != null && Soils.Settings.Soils [0] == this)
									return;
								// Clicking empty panel space appends a point at the cursor,
								// selects only it and starts dragging it.
								IV2 np = Points.AppendNewRowItem (this) as IV2;
								np.V2 = xyn;
								foreach (RTab tab in Points.Items)
									tab.RowSelected = false;
								np.RowSelected = true;
								clickP = xyn;
								leftMouseDrag = true;
							}
							// This re-sorts by X, so row indices may change after a point is added
							// or a selection changes.
							BuildSpheres (false);
						// drag the selected points
						}	else if (LeftMouse () && leftMouseDrag) {
							// Each call moves every selected point by the cursor movement since
							// the last call. For example, clickP (1,1) and xyn (1.5,1) shift the
							// points by (0.5,0).
							V2 v = xyn - clickP;
							foreach (IV2 p in Points.Items)
							if (p.RowSelected)
								p.V2 += v;
							clickP = xyn;
							BuildSpheres (false);
						}
					}
				// handle delete keypress once only (triggered multiple times without deleteKeyUsed toggle)
				} else if (e.keyCode == KeyCode.Delete && e.type != EventType.MouseDrag) {
					if (!deleteKeyUsed)
					if (Points.Length > 0) {
						Point (0).ValueChanged (Point (0).XY, null, true);
						for (int i = Points.Length - 1; i >= 0; i--) {
							USnap_Soil_Point p = Points [i] as USnap_Soil_Point;
							if (p.sphere != null && p.sphere.GetComponent<Renderer> ().material.color == Color.magenta)
								Points.DeleteItem (i);
						}
					}
					deleteKeyUsed = !deleteKeyUsed;
					e.Use ();
					Calc ();
				}
			}
			// when a drag ends over a selected point, save the moved points and recalc
			if (!LeftMouse () && leftMouseDrag) {
				leftMouseDrag = false;
				if (hitf && closest >= 0 && Point (closest).sphere.GetComponent<Renderer> ().material.color == Color.magenta) {
						Point (closest).ValueChanged (Point (closest).XY, 
							null, true);
					Calc ();
				}
			}
			// Shows the cursor position in the axes' local coordinates, or an empty status when
			// outside the axes bounds.
			if (GUIUtility.hotControl == 0 && hitn)
				RBase.Status (xyn.Inside (LSnap.Axes.minw.ToV2XY, LSnap.Axes.maxw.ToV2XY) ? 
					LSnap.Axes.ToLocalXY (xyn).ToString () : string.Empty);
		}
	}
	#endregion

	/// <summary>
	/// Saves every soil tab except the one at index 0.
	/// </summary>
	public void SaveSoils()
	{
		for (int i = 1; i < Soils.tabs.Count; i++)
			Soils.tabs [i].ValueChanged (null, null, true);
	}
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		// Destroys the point rows from last to first, then empties the list.
		for (int i = Points.Length - 1; i >= 0; i--)
			Point (i).OnDestroy ();
		if (Points != null && Points.Items != null)
			Points.Items.Clear ();
	}

	private USnap_Soils_Settings_Soil ParentSoil;

	public USnap_Soils_Settings_Soil GetParentSoil ()
	{
		return ParentSoil;
	}

	/// <summary>
	/// Links both directions at once: this list records its soil, and the soil records this list as
	/// childPoints. The value must not be null.
	/// </summary>
	public void SetParentSoil (USnap_Soils_Settings_Soil value)
	{
		ParentSoil = value;
		ParentSoil.childPoints = this;
	}
}
[Serializable]
[RAtt(ERAtt.Name, "Shotcrete", ERAtt.Description, "Shotcrete temporary facing specification")]
public class USnap_SnWall_sc_Vars4: RTab
{
	/// <summary>
	/// Read-only shotcrete results. Nothing in this class computes them; they are only displayed
	/// with the given units and formats.
	/// </summary>
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_LB^", ERAtt.Description, 
		"Cross-sectional area of vertical reinforcement", ERAtt.Unit, "mm^2", ERAtt.Format, "0.000")]
	public REntryFloat ALB;
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "A_E^", ERAtt.Description, 
		"Area of concrete in flexural tension which surrounds each vertical reinforcement bar.", 
		ERAtt.Unit, "mm^2", ERAtt.Format, "0.0")]
	public REntryFloat AE;
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "{r}", ERAtt.Description, 
		"Ratio of steel reinforcement area to total panel area", 
		ERAtt.Format, "0.00000")]
	public REntryFloat rho;
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "k", ERAtt.Description, 
		"Variable used to calculate f_s", 
		ERAtt.Format, "0.00")]
	public REntryFloat k_sc;
	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "j", ERAtt.Description, 
		"Variable used to calculate f_s", 
		ERAtt.Format, "0.000")]
	public REntryFloat j_sc;
}
