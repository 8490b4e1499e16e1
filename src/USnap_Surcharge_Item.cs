using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;



[Serializable]
public class USnap_Surcharge_Item : RTab
{
	public GameObject Arrow_V, Arrow_H, Arrow_VX1, Arrow_HX1, Arrow_VX2, Arrow_HX2, Arrow_X1, Arrow_X2;

	[RAtt(ERAtt.Name, "Con_seq^", ERAtt.Description, "Construction sequence for applying surcharge, ie. \"1-5\" or \"2,4-6\"", ERAtt.Val, "1-20")]
	public REntryString ConstructionSequence;

	[RAtt(ERAtt.Name, "X", ERAtt.Description, "Surcharge X range", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, "0~10", ERAtt.ShowIf, "ShowX", false)]
	public REntryFloatRange X;

	[RAtt(ERAtt.Name, "X1", ERAtt.Description, "Surcharge X range start", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, 0, ERAtt.ShowIf, "ShowX", true)]
	public REntryFloat X1;

	[RAtt(ERAtt.Name, "X2", ERAtt.Description, "Surcharge X range end", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, 10, ERAtt.ShowIf, "ShowX", true)]
	public REntryFloat X2;

	[RAtt(ERAtt.Name, "q_s^", ERAtt.Description, "Vertical surcharge load on slope segment as a number (250) or a linearly interpolated range (100~250)", ERAtt.Unit, "kPa", ERAtt.Format, "0", ERAtt.ValUS, 250)]
	public REntryFloatRange q_s;

	[RAtt(ERAtt.Name, "q_sH^", ERAtt.Description, "Horizontal surcharge load on slope segment as a number (250) or a linearly interpolated range (100~250)", ERAtt.Unit, "kPa", ERAtt.Format, "0")]
	public REntryFloatRange q_sH;

	GameObject[] Arrows;

	bool leftMouseDrag, leftMouseClick, leftMouse0;

	V2 clickP;

	V2 P1, P2;
	V2 V;
	V2 VX1;
	V2 VX2;
	V2 H;
	V2 H1;
	V2 H2;

	GameObject Point;

	public USnap_Surcharge_Item() { }

	public USnap_Surcharge Surcharge { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Surcharge; } }

	public USnap LSnap { get { return Surcharge == null ? null : Surcharge.LSnap; } }
	public USnap_Slope ExistingSlope { get { return LSnap.Slope; } }

	bool ShowX { get { return RTab.Pkg.Package == ERPackage.SNAP_2 || RTab.Pkg.Package == ERPackage.SNAP_2013 || RTab.Pkg.Package == ERPackage.SNAP3; } }

	public override void StartGui()
	{
		base.StartGui();
		Arrows = new GameObject[] { Arrow_V, Arrow_H, Arrow_VX1, Arrow_HX1, Arrow_VX2, Arrow_HX2, Arrow_X1, Arrow_X2 };
		foreach(var g in Arrows)
			g.transform.localScale = new V3(0.1f);

		X.w = new V2(20, 30);
	}

	public override void Load()
	{
		base.Load();
		ValueChanged(X, null, true);
		foreach (var a in Arrows)
			a.SetActive(true);
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if(LSnap != null && Surcharge != null)
		{
			if (entry == X)
			{
				// When the range is empty or reversed its end is pushed to start plus 7, so a
				// typed range of 12~10 becomes 12~19 before being copied into X1 and X2.
				if(X.w.x >= X.w.y) X.w = new V2(X.w.x, X.w.x + 7);
				X1.w = X.w.x;
				X2.w = X.w.y;
			}
			else if (entry == X1 || entry == X2)
			{
				// The same rule for the separate start and end, e.g. X1 = 15 and X2 = 15 gives X2
				// = 22. The nested call with X then copies the values back and rebuilds, so slice
				// lines and arrows are rebuilt once inside it and again by this outer call.
				if(X1.w >= X2.w) X2.w = X1.w+7;
				X.w = new V2(X1.w, X2.w);
				ValueChanged(X, null, false);
			}

			// The slice lines hold the surcharge loads (and draw the arrows).
			if (!InStartGui) LSnap.RecalcSliceLines();
			// Arrows are rebuilt on every change, including during StartGui when the slice-line
			// recalculation above is skipped.
			Surcharge.BuildSurchargeArrows();
		}
		// The base handler runs last, so it sees the corrected ranges.
		base.ValueChanged(entry, prevVal, save);
	}

	/// <summary>
	/// These read the live Unity button state rather than the GUI event, so they stay true for as
	/// long as the button is held.
	/// </summary>
	public bool LeftMouse() { return Input.GetMouseButton(0); }
	public bool RightMouse() { return Input.GetMouseButton(1); }


	/// <summary>
	/// DrawGui2 uses this to select this row automatically whenever one of its inputs is being
	/// edited.
	/// </summary>
	public bool entryHasFocus { get { return X.hasFocus || X1.hasFocus || X2.hasFocus || ConstructionSequence.hasFocus || q_s.hasFocus || q_sH.hasFocus; } }

	public override void OnDestroy()
	{
		if (Arrows != null)
			foreach (var a in Arrows)
				if (a != null)
					Destroy(a);

		base.OnDestroy();
	}

	/// <summary>
	/// Runs every GUI pass. It places the eight handles from the current values, syncs row
	/// selection, shows or hides the handles and applies mouse drags back into X1, X2, q_s and
	/// q_sH.
	/// </summary>
	public override void DrawGui2()
	{
		base.DrawGui2();

		// Handle heights come from the slice lines' surface elevation, so nothing is drawn until
		// slice lines exist.
		if (LSnap == null || LSnap.SliceLines == null || LSnap.SliceLines.Count == 0) return;

		var sel = IsSelected();

		P1 = new V2(X1.w, LSnap.SliceLines.GetSurfaceElevation(X1.w));
		P2 = new V2(X2.w, LSnap.SliceLines.GetSurfaceElevation(X2.w));
		// Loads are drawn at 0.1 units per load unit above the surface. For example, P1 = (5, 2)
		// with a start load of 100 gives VX1 = (5, 12).
		V = P1.Avg(P2) + q_s.w.Middle * V2.YAxis * 0.1f;
		VX1 = P1 + q_s.w.x * V2.YAxis * 0.1f;
		VX2 = P2 + q_s.w.y * V2.YAxis * 0.1f;
		// Horizontal handles sit one unit above their vertical handle and are shifted left by 0.1
		// per load unit, so a positive horizontal load of 50 puts H 5 units left of V.
		H = V + 1 * V2.YAxis - q_sH.w.Middle * V2.XAxis * 0.1f;
		H1 = VX1 + 1 * V2.YAxis - q_sH.w.x * V2.XAxis * 0.1f;
		H2 = VX2 + 1 * V2.YAxis - q_sH.w.y * V2.XAxis * 0.1f;

		var rowSelectedByFocus = false;
		// If an input of this row has focus but the row isn't selected, this row is selected and
		// every other surcharge row is deselected. The flag triggers an arrow rebuild at the end.
		if(!RowSelected && entryHasFocus)
		 foreach (var l in Surcharge.Points.Items)
				{
					l.RowSelected = l == this;
					if (l.RowSelected)
						rowSelectedByFocus = true;
				}

		// Handles are visible only while the tab is selected and this row is the selected one.
		var show = IsSelected() && RowSelected;
		foreach (var a in Arrows)
			if (sel || a != null) a.SetActive(show);

		if (Arrow_X1 != null)
		{
			Arrow_X1.transform.localPosition = P1.ToV3XY;
			Arrow_X2.transform.localPosition = P2.ToV3XY;
			Arrow_V.transform.localPosition = V.ToV3XY;
			Arrow_VX1.transform.localPosition = VX1.ToV3XY;
			Arrow_VX2.transform.localPosition = VX2.ToV3XY;
			Arrow_H.transform.localPosition = H.ToV3XY;
			Arrow_HX1.transform.localPosition = H1.ToV3XY;
			Arrow_HX2.transform.localPosition = H2.ToV3XY;

			// Every handle is pulled 0.2 along negative Z off the drawing plane. The drag code
			// applies the same offset so positions stay consistent.
			foreach (var g in Arrows) g.transform.localPosition -= V3.ZAxis * 0.2f;
		}

		if (!IsSelected()) return;
		if (!show) return;
		// Camera rotation is switched off while handles are shown, so a drag moves a handle
		// instead of turning the view.
		if(RPackage.This.cameraRotator.enabled)
			RPackage.This.cameraRotator.enabled = false;

		var e = Pkg.currentEvent;
		if (e != null)
		{
			var camera = Pkg.cameraPanelView.GetComponent<Camera>();
			var mp = e.mousePosition;
			// GUI events measure y from the top, while ScreenPointToRay expects y from the bottom,
			// so y is flipped.
			mp.y = camera.pixelHeight - mp.y;
			var ray = camera.ScreenPointToRay(mp);
			RaycastHit hit;
			// The hit on the panel layer gives p, the cursor's point on the drawing plane; p is
			// V2.Empty when the ray misses.
			var hitPlane = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer); //axis plane
			var p = hitPlane ? new V2(hit.point.x, hit.point.y) : V2.Empty;
			// A second cast against layer 10 looks for a handle collider and overwrites hit, so
			// hit.collider below refers to the handle.
			var hitArrow = hitPlane ? Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 10) : false;
			// leftMouse0 keeps the previous pass's button state, so leftMouseClick is true only on
			// the pass where the button goes down.
			leftMouseClick = LeftMouse() && !leftMouse0;
			leftMouse0 = LeftMouse();


			// hotControl 0 means no IMGUI control owns the mouse, so a press on a text field
			// doesn't grab a handle.
			if (GUIUtility.hotControl == 0 && LeftMouse() && hitPlane)
			{ //manipulation
				// On the press pass, a handle under the cursor is grabbed and turned magenta.
				// clickP stores the offset from cursor to handle so the handle doesn't jump to the
				// cursor. A press away from handles and controls releases the grab and clears the
				// status.
				if (leftMouseClick)
					if (hitArrow)
					{
						Point = hit.collider.gameObject;
						Point.GetComponent<Renderer>().material.color = Color.magenta;
						clickP = Point.transform.localPosition.ToV2XY() - p;
					}
					else if (!RPackage.This.mouseOverControl)
					{
						Point = null;
						Status(string.Empty);
					}

				if (Point)
				{
					if(Point == Arrow_X1)
					{
						// The new start is the cursor x plus the grab offset. ValueChanged then
						// enforces X1 < X2, possibly pushing X2, and saves.
						X1.w = p.x + clickP.x;
						P1 = new V2(X1, LSnap.SliceLines.GetSurfaceElevation(X1));
                        Point.transform.localPosition = P1.ToV3XY - V3.ZAxis * 0.2f;
						ValueChanged(X1, null, true);
					}else if(Point == Arrow_X2)
					{
						X2.w = p.x + clickP.x;
						P2 = new V2(X2, LSnap.SliceLines.GetSurfaceElevation(X2));
                        Point.transform.localPosition = P2.ToV3XY - V3.ZAxis * 0.2f;
						ValueChanged(X2, null, true);
					}
					else

					if(Point == Arrow_V)
					{
						// The cursor height above the midpoint of P1 and P2, times 10, inverts the
						// 0.1 drawing scale. A height of 20 asks for a middle load of 200, and the
						// difference d from the current middle is added to q_s.w.
						var q_cen = (p.y + clickP.y - P1.Avg(P2).y)*10;
						var d = q_cen - q_s.w.Middle;
						q_s.w += d;
						V = P1.Avg(P2) + q_s.w.Middle * V2.YAxis * 0.1f;
						VX1 = P1 + q_s.w.x * V2.YAxis * 0.1f;
						VX2 = P2 + q_s.w.y * V2.YAxis * 0.1f;
						Arrow_V.transform.localPosition = V.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_VX1.transform.localPosition = VX1.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_VX2.transform.localPosition = VX2.ToV3XY - V3.ZAxis * 0.2f;
						ValueChanged(q_s, null, true);
					}
					else
					if(Point == Arrow_VX1)
					{
						// Only the start value changes. With P1.y = 2 and the handle dragged to y
						// = 14, the start load becomes 120.
						var q_cen = (p.y + clickP.y - P1.y) * 10;
						var d = q_cen - q_s.w.x;
						q_s.w = new V2(q_s.w.x+d, q_s.w.y);
						V = P1.Avg(P2) + q_s.w.Middle * V2.YAxis * 0.1f;
						VX1 = P1 + q_s.w.x * V2.YAxis * 0.1f;
						VX2 = P2 + q_s.w.y * V2.YAxis * 0.1f;
						Arrow_V.transform.localPosition = V.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_VX1.transform.localPosition = VX1.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_VX2.transform.localPosition = VX2.ToV3XY - V3.ZAxis * 0.2f;
						ValueChanged(q_s, null, true);
					}else 
					if(Point == Arrow_VX2)
					{
						// Mirror of the start-handle case, measured from P2 and changing only the
						// end value.
						var q_cen = (p.y + clickP.y - P2.y) * 10;
						var d = q_cen - q_s.w.y;
						q_s.w = new V2(q_s.w.x, q_s.w.y+d);
						V = P1.Avg(P2) + q_s.w.Middle * V2.YAxis * 0.1f;
						VX1 = P1 + q_s.w.x * V2.YAxis * 0.1f;
						VX2 = P2 + q_s.w.y * V2.YAxis * 0.1f;
						Arrow_V.transform.localPosition = V.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_VX1.transform.localPosition = VX1.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_VX2.transform.localPosition = VX2.ToV3XY - V3.ZAxis * 0.2f;
						ValueChanged(q_s, null, true);
					}else
					if (Point == Arrow_H)
					{
						// Negated because positive horizontal loads are drawn to the left.
						// Dragging 5 units left of the midpoint x asks for a middle load of 50.
						var q_cen = -(p.x + clickP.x - P1.Avg(P2).x) * 10;
						var d = q_cen - q_sH.w.Middle;
						q_sH.w += d;
						H = V + 1 * V2.YAxis - q_sH.w.Middle * V2.XAxis * 0.1f;
						H1 = VX1 + 1 * V2.YAxis - q_sH.w.x * V2.XAxis * 0.1f;
						H2 = VX2 + 1 * V2.YAxis - q_sH.w.y * V2.XAxis * 0.1f;
						Arrow_H.transform.localPosition = H.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_HX1.transform.localPosition = H1.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_HX2.transform.localPosition = H2.ToV3XY - V3.ZAxis * 0.2f;
						ValueChanged(q_sH, null, true);
					}
					else
					if(Point == Arrow_HX1)
					{
						// Measured from P1.x, which is also the x of VX1 that the HX1 handle hangs
						// from. Only the start value of q_sH changes.
						var q_cen = -(p.x + clickP.x - P1.x) * 10;
						var d = q_cen - q_sH.w.x;
						q_sH.w = new V2(q_sH.w.x+d, q_sH.w.y);
						H = V + 1 * V2.YAxis - q_sH.w.Middle * V2.XAxis * 0.1f;
						H1 = VX1 + 1 * V2.YAxis - q_sH.w.x * V2.XAxis * 0.1f;
						H2 = VX2 + 1 * V2.YAxis - q_sH.w.y * V2.XAxis * 0.1f;
						Arrow_H.transform.localPosition = H.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_HX1.transform.localPosition = H1.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_HX2.transform.localPosition = H2.ToV3XY - V3.ZAxis * 0.2f;

						ValueChanged(q_sH, null, true);
					}else
					if(Point == Arrow_HX2)
					{
						var q_cen = -(p.x + clickP.x - P2.x) * 10;
						var d = q_cen- q_sH.w.y;
						q_sH.w = new V2(q_sH.w.x, q_sH.w.y+d);
						H = V + 1 * V2.YAxis - q_sH.w.Middle * V2.XAxis * 0.1f;
						H1 = VX1 + 1 * V2.YAxis - q_sH.w.x * V2.XAxis * 0.1f;
						H2 = VX2 + 1 * V2.YAxis - q_sH.w.y * V2.XAxis * 0.1f;
						Arrow_H.transform.localPosition = H.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_HX1.transform.localPosition = H1.ToV3XY - V3.ZAxis * 0.2f;
						Arrow_HX2.transform.localPosition = H2.ToV3XY - V3.ZAxis * 0.2f;

						ValueChanged(q_sH, null, true);
					}
				}
			}

			// With the button up, the handle under the cursor is highlighted magenta and the
			// others are reset to yellow. While the button is held with no hot control, the status
			// shows the cursor in axis-local coordinates, or is cleared outside the axes.
			if (!LeftMouse())
			{
				if (leftMouseDrag)
					leftMouseDrag = false;

				if (hitPlane && hitArrow)
				{
					var h = hit.collider.gameObject;
					foreach (var l in Arrows)
						l.GetComponent<Renderer>().material.color = h == l ? Color.magenta : Color.yellow;
				}
				else
					foreach (var l in Arrows)
						l.GetComponent<Renderer>().material.color = Color.yellow;
			}else if(GUIUtility.hotControl == 0 && hitPlane)
			   Status(p.Inside(LSnap.Axes.minw.ToV2XY, LSnap.Axes.maxw.ToV2XY) ? LSnap.Axes.ToLocalXY(p).ToString() : string.Empty); //currentmouse position status

		}
		// A selection change made through input focus needs the arrows rebuilt to match the newly
		// selected row.
		if(rowSelectedByFocus)
			Surcharge.BuildSurchargeArrows();
	}

	/// <summary>
	/// X.w.GetNormal places x relative to the X range, and GetInvNormal maps that same position
	/// into each load range. The result holds the horizontal load in x and the vertical load in y,
	/// the reverse of the field order.
	/// </summary>
	public V2 GetQ(float x)
	{
		var xv = X.w.GetNormal(x);
		return new V2(q_sH.w.GetInvNormal(xv), q_s.w.GetInvNormal(xv));
	}
}



[Serializable]
[RAtt(ERAtt.Name, "Tiebacks", ERAtt.Description, "Tieback nail specifications")]
public class USnap_TiebackBars : RTab
{
	[RAtt(ERAtt.Name, "Factors of Safety   ", ERAtt.Description, "Properties for calculating strengths from factors of safety", ERAtt.CanAddItems, false)]
	public REntryList FactorsOfSafety;

	[RAtt(ERAtt.Name, "Tiebacks", ERAtt.Description, "Tiebacks properties")]
	public REntryList Bars;

	public USnap_TiebackBars()
	{
	}

	/// <summary>
	/// The setter passes values to the base, but the getter ignores the stored value and depends
	/// only on the package.
	/// </summary>
	public override bool CanShow { get { return RPackage.This.Package == ERPackage.USnap || RPackage.This.Package == ERPackage.SNAP3; } set { base.CanShow = value; } }
    /// <summary>
    /// Reads the first and only factors-of-safety row; the list attribute forbids adding rows.
    /// </summary>
    public USnap_TiebackBars_FactorsOfSafety factorsOfSafety { get { return FactorsOfSafety.Items[0] as USnap_TiebackBars_FactorsOfSafety; } }

	public USnap_TiebackBars_Bar Bar(int i) { return (USnap_TiebackBars_Bar)Bars[i]; }

	/// <summary>
	/// Reaches the top tab through the soil-nails tab that owns this tab's list; it is null if
	/// either link is missing.
	/// </summary>
	public USnap LSnap { get { return SoilNails == null ? null : SoilNails.ParentTab as USnap; } }

	public USnap_SoilNails SoilNails { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_SoilNails; } }

	public IEnumerator GetEnumerator() { return Bars.GetEnumerator(); }
	public USnap_TiebackBars_Bar this[int i] { get { return (USnap_TiebackBars_Bar)Bars[i]; } }

	/// <summary>
	/// Returns the first free "Tieback N", counting from 1. With "Tieback 1" and "Tieback 3"
	/// present, " 1" is taken, i moves to 3 after " 2" is tried, and "Tieback 2" is returned.
	/// </summary>
	public string GetNewID()
	{
		var name = "Tieback";
		var suffix = " 1"; var i = 2;
		while (Bars.Items.FirstOrDefault(a => (string)((USnap_TiebackBars_Bar)a).ID == name + suffix) != null)
			suffix = " " + (i++);

		return name+suffix;
	}

	public override void UpdateGui()
	{
		base.UpdateGui();
		// Nothing is done while a project loads, during StartGui, or with no project selected.
		if (RPackage.IsLoading || InStartGui || !Pkg.tcp.ProjectSelected) return;
		// Keeps at least one tieback. Running the bar-number handler on the new row derives D_out
		// and saves it.
		if (Bars.Length == 0)
		{
			var bar = Bars.AppendNewRowItem(this, true) as USnap_TiebackBars_Bar;
			bar.ValueChanged(bar.Bolt_Bar_No, null, true);
		}


        if (!IsSelected()) return;

		if(RPackage.This.cameraRotator.enabled)
			RPackage.This.cameraRotator.enabled = false;
	}

	public override void Load()
	{
		// Old bar tabs are destroyed and the list is emptied before loading, so loaded rows
		// replace the existing ones instead of adding to them.
		foreach (RTab item in Bars.Items)
			Destroy(item);

		Bars.Items.Clear();

		base.Load();
	}
};



[Serializable]
[RAtt(ERAtt.Name, "Tiebacks", ERAtt.Description, "Tieback geometry")]
public class USnap_TiebackBars_Bar : RTab
{
	[RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of tieback set")]
	[HideInInspector]
	public REntryString ID;

	/// <summary>
	/// The default of 8 × 25.4 gives 203.2 mm; D_out defaults to 25.4 mm.
	/// </summary>
	[RAtt(ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter", ERAtt.Unit, "mm",
		ERAtt.Format, "0", ERAtt.FormatUS, "0.0", ERAtt.Val, 8.0f*25.4f)]
	[HideInInspector]
	public REntryFloat D;

	[RAtt(ERAtt.Name, "D_out^", ERAtt.Description, "Outside diameter of bar", ERAtt.Unit, "mm",
		ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000",
		ERAtt.Val, 1.0f * 25.4f)]
	[HideInInspector]
	public REntryFloat D_out;

	[RAtt(ERAtt.Name, "D_in^", ERAtt.Description, "Inside diameter of bar", ERAtt.Unit, "mm",
		ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000",
		ERAtt.Val, 0.0f)]
	[HideInInspector]
	public REntryFloat D_in;

	/// <summary>
	/// The bar number drives D_out through ValueChanged, and a D_out change writes back into it.
	/// </summary>
	[HideInInspector]
	[RAtt(ERAtt.Name, "Bar No", ERAtt.Unit, "Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description, "Nail Size 10-57", ERAtt.Val, 25, ERAtt.Format, "0.0", ERAtt.CanBeNull)]
	public REntryFloat Bolt_Bar_No;

	[RAtt(ERAtt.Name, "F_y^", ERAtt.Description, "Steel yield strength of bar", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.0", ERAtt.Val, 413.69f)]
	[HideInInspector]
	public REntryFloat Bar_Fy;

	[RAtt(ERAtt.Name, "F_y^ FoS", ERAtt.Description, "Factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fy_FoS;

	[RAtt(ERAtt.Name, "F_ys^ FoS", ERAtt.Description, "Seismic factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fys_FoS;

	[RAtt(ERAtt.Name, "F_p^ FoS", ERAtt.Description, "Factor of safety for pullout", ERAtt.Format, "0.00", ERAtt.Val, 2f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fp_FoS;

	[RAtt(ERAtt.Name, "F_ps^ FoS", ERAtt.Description, "Seismic factor of safety for pullout", ERAtt.Format, "0.00", ERAtt.Val, 1.5f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fps_FoS;

	[HideInInspector]
	[RAtt(ERAtt.Name, "F_v^", ERAtt.Description, "Steel shear strength of bar", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.0", ERAtt.Val, 248.21f, ERAtt.ShowIf, "ShowShear", true)]
	public REntryFloat Bar_Fv;

	[RAtt(ERAtt.Name, "F_v^ FoS", ERAtt.Description, "Factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.ShowIf, "ShowShear", true)]
	[HideInInspector]
	public REntryFloat Bar_Fv_FoS;

	[RAtt(ERAtt.Name, "F_vs^ FoS", ERAtt.Description, "Seismic factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.ShowIf, "ShowShear", true)]
	[HideInInspector]
	public REntryFloat Bar_Fvs_FoS;

	public USnap_TiebackBars_Bar()
	{
	}

	/// <summary>
	/// With no parent tab this counts as uniform. The four factor-of-safety fields above are tied
	/// to IsUniform being false.
	/// </summary>
	public bool IsUniform { get { return Bars == null ? true : Bars.factorsOfSafety.Uniform.v; } }
    bool ShowShear { get { return RTab.Pkg.Package != ERPackage.SNAP_2 && RTab.Pkg.Package != ERPackage.SNAP_2013 && !IsUniform; } }

    public override void StartGui()
	{
		base.StartGui();
		// Derives D_out from the bar number as soon as the GUI starts.
		ValueChanged(Bolt_Bar_No, null, true);
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (entry == Bolt_Bar_No)
		{
			// In US mode the stored bar number is also rounded before D_out is looked up from the
			// rounded working value.
			U.RoundBarNumber(Bolt_Bar_No);
			if (LorriMex.U.IsUS) //anchor size 3~18
			{
				Bolt_Bar_No.v = Bolt_Bar_No.v.Round();
				D_out.w = U.BarNo2Diameter((Bolt_Bar_No.w.Round()));
			}
			else //anchor size  10~57
			{
				D_out.w = U.BarNo2Diameter((Bolt_Bar_No.w.Round()));
			}

		}
		else if (entry == D_out)
		{
			// Reverse mapping: in US mode D_out.v = 1 gives bar number 8. Otherwise the bar number
			// takes D_out's working value directly. The bar number is assigned rather than passed
			// through ValueChanged, so the two handlers don't call each other.
			if (U.IsUS)
				Bolt_Bar_No.v = D_out.v * 8;
			else
				Bolt_Bar_No.w = D_out;
		}


		// Descriptions are rebuilt from OriginalDescription on every call, so the prefixes never
		// accumulate. They flag an inside diameter at or above the outside diameter.
		if (D_out <= D_in)
		{
			D_out.Description = "[Error] " + D_out.OriginalDescription + ", D_out^ <= D_in^";
			D_in.Description = "[Error] " + D_in.OriginalDescription + ", D_out^ <= D_in^";
		}
		else
		{
			D_out.Description = "[Check] " + D_out.OriginalDescription + ", D_out^ > D_in^";
			D_in.Description = "[Check] " + D_in.OriginalDescription + ", D_out^ > D_in^";
		}


		// The drill hole must be wider than the bar. With the defaults, 203.2 > 25.4 gives the
		// Check text.
		if (D <= D_out)
		{
			D.Description = "[Error] " + D.OriginalDescription + ", D <= D_out^";
		}
		else
		{
			D.Description = "[Check] " + D.OriginalDescription + ", D > D_out^";
		}


		base.ValueChanged(entry, prevVal, save);

		// After any bar change, every active wall recomputes its tieback forces and the Bishop
		// analysis is told the slice lines changed.
		if (LSnap != null)
		{
			foreach (var w in LSnap.Walls_Active)
				w.CalcTForces();

			LSnap.Bishop.OnSliceLinesChanged();
		}
	}



	public USnap LSnap { get { return SoilNails == null ? null : SoilNails.ParentTab as USnap; } }
	public USnap_SoilNails SoilNails { get { return Bars == null ? null : Bars.ParentTab as USnap_SoilNails; } }

	public USnap_TiebackBars Bars { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_TiebackBars; } }

	/// <summary>
	/// Area of the hollow ring. D_out = 25.4 and D_in = 0 give about 506.7 square millimetres.
	/// </summary>
	public float BarArea() { return (D_out.w.Sqr() - D_in.w.Sqr()) * Mathf.PI / 4.0f; }

	public override void NewItem(REntryList list)
	{
		base.NewItem(list);
		// Runs after the base setup so the new row receives a name not already used in the list.
		ID.v = Bars.GetNewID();
	}
}
