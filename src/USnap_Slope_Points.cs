/*
 * Keeps an editable list of slope surface points, ordered by x, and lets the user edit them in the
 * plot and through the clipboard. Each list change goes through BuildSpheres, which sorts the
 * rows, refreshes their spheres and recomputes slice lines through the parent USnap. DrawGui2
 * turns mouse input in the panel into selecting, adding and dragging points, and GetY interpolates
 * along the sorted points. The code expects ParentTab to be a USnap_Slope whose own ParentTab is a
 * USnap, and LSnap, Scene, Surcharge and Image are all reached through that chain.
 */
using LorriMex;
using System;
using UnityEngine;
using System.ComponentModel;
using System.Linq;
using Drawing = System.Drawing;

[Serializable]
[RAtt(ERAtt.Name, "Slope", ERAtt.Description, "Existing slope")]
public class USnap_Slope_Points : RTab
{
	[RAtt(ERAtt.Name, "Scale", ERAtt.Description, "Plot scale, zoom factor",
		ERAtt.Format, "0.00", ERAtt.MinMax, 0.1f, 10f,
		ERAtt.Val, 1, ERAtt.Slider)]
	[HideInInspector]
	public REntryFloat PlotScale;

	[HideInInspector]
	[RAtt(ERAtt.Name, "Center", ERAtt.Description, "Image offset, center",
		ERAtt.Format, "0.0", ERAtt.Unit, "m", ERAtt.Val, "0,0",
		ERAtt.MinMax, "-50, -50", "50, 50",
		ERAtt.SliderStyle, ERSliderStyle.Long)]
	public REntryV2 Offset;

	/// <summary>
	/// Point bounds from the last SetView call; the drawing is recentred only when new bounds
	/// differ from these or none are recorded yet.
	/// </summary>
	RMinMax minMax0 = null;
	/// <summary>
	/// Set when a press lands on an already selected point or adds a new point, and cleared on the
	/// first frame the button is up.
	/// </summary>
	bool leftMouseDrag;
	bool leftMouseClick;
	/// <summary>
	/// Button state from the previous DrawGui2 call, so leftMouseClick is true only on the frame
	/// the button goes down.
	/// </summary>
	bool leftMouse0;
	/// <summary>
	/// Last cursor position used while dragging; each frame moves the selection by the distance
	/// from here and then replaces it.
	/// </summary>
	V2 clickP;

	public V2s slopePnts;
	public RMinMax SlopePntsMinMax;
	public V3 SlopePntsCenter;

	[RAtt(ERAtt.Name, "Surface Points", ERAtt.Description, "Existing slope points",
		ERAtt.MaxDisplayN, 13)]
	public REntryList Points;

	[RAtt(ERAtt.Name, "Copy Points", ERAtt.Description, "Copy points to clipboard")]
	[HideInInspector]
	public REntryMethod Method_CopyPoints;

	[RAtt(ERAtt.Name, "Paste Points", ERAtt.Description, "Paste points from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
	[HideInInspector]
	public REntryMethod Method_PastePoints;

	[RAtt(ERAtt.Name, "Show", ERAtt.Description, "Items to show in points grid",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "Show_ShowFields", true)]
	public REntryList ShowFields;

	public override void Calc()
	{
		base.Calc();

		BuildSpheres();
		LSnap.CalcSliceLines(false);

		LSnap.Scene.CenterDrawing();
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// Both plot scale and offset only change the view, so each just recentres before the base
		// handling runs.
		if (entry == PlotScale)
		{
			Scene.CenterDrawing();
		}
		else if (entry == Offset)
		{
			Scene.CenterDrawing();
		}

		base.ValueChanged(entry, prevVal, save);
	}

	public void SetView()
	{
		CalcSlopePoints();
		RMinMax mm = slopePnts.GetMinMax();
		if (minMax0 == null || mm.Min != minMax0.Min || mm.Max != minMax0.Max)
		{
			minMax0 = mm;
			Scene.CenterDrawing();
		}
	}

	/// <summary>
	/// Returns zero until CalcSlopePoints has filled slopePnts.
	/// </summary>
	public LorriMex.V3 Center() { return slopePnts == null ? V3.zero : slopePnts.GetMinMax().Center(); }

	public override void OnListChange()
	{
		base.OnListChange();
		BuildSpheres();
	}

	public virtual void BuildSpheres()
	{

		//to sort the points, just take all, sort from min to max

		Points.Items = Points.Items.OrderBy(a => ((IV2)a).V2.x).ToList();
		// tabIndex is renumbered to match the sorted order; OrderBy is stable, so points with
		// equal x keep their previous relative order, and GetY depends on this ordering.
		for (int i = 0; i < Points.Items.Count; i++) Points.Items[i].tabIndex = i;
		foreach (IV2 rs in Points.Items) rs.UpdateSphere();

		if (Points.Length > 0) Point(0).ValueChanged(Point(0).XY, save: false);

		// Rows added without a parent list are attached to Points.
		foreach (RTab ri in Points.Items) if (ri.ParentEntryList == null) ri.ParentEntryList = Points;

		LSnap.CalcSliceLines(false);
	}

	public bool LeftMouse() { return (Input.GetMouseButton(0)); }
	public bool RightMouse() { return (Input.GetMouseButton(1)); }


	public override void DrawGui2()
	{
		for (int pi = 0; pi < Points.Length; pi++)
		{
			if (Point(pi).ParentTab != this) Point(pi).ParentTab = this;
		}

		if (IsSelected() && RTab.Pkg.UndoI == 1) Save();
		base.DrawGui2();

		// An empty list in a selected project is seeded with two default points so the slope
		// always has a segment to draw.
		if (RTab.Pkg.tcp.ProjectSelected && Points.Length == 0)
		{
			USnap_Slope_Point pnt2a = Points.AppendNewRowItem(this, true) as USnap_Slope_Point;
			pnt2a.XY.w = (new V2(-18.8976f, 0));

			USnap_Slope_Point pnt2b = Points.AppendNewRowItem(this, true) as USnap_Slope_Point;
			pnt2b.XY.w = (new V2(15.24f, 12.192f));

			LSnap.CalcSliceLines_Thread(false);
			Scene.CenterDrawing();
		}

		// isLoaded is set by Load, so the first draw after loading recentres once.
		if (isLoaded)
		{
			Scene.CenterDrawing();
			isLoaded = false;
		}
		foreach (USnap_Slope_Point ps in Points.Items)
		{
			ps.UpdateSphere();
		}

		if (!IsSelected()) return;
		Event eventCurrent = RTab.Pkg.currentEvent;
		if (eventCurrent == null) return;

		Camera cam = RTab.Pkg.cameraPanelView.GetComponent<Camera>();

		Vector2 draw = eventCurrent.mousePosition;
		// GUI event positions count y from the top, while camera screen points count from the
		// bottom, so y is flipped before building the ray.
		draw.y = cam.pixelHeight - draw.y;
		Ray ray = cam.ScreenPointToRay(draw);

		RaycastHit hit;
		// The first ray hits the plot panel and gives the cursor's world XY; the second, tried
		// only if the first hit, looks on layer 10, and hitIndex matches the hit collider against
		// each row's sphere, or is -1.
		bool hit1 = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer);
		V2 hit1p = hit1 ? new V2(hit.point.x, hit.point.y) : V2.Empty;

		bool hit2 = hit1 ? Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 10) : false;
		V2 hit2p = hit2 ? new V2(hit.point.x, hit.point.y) : V2.Empty;
		int hitIndex = hit2 ? Points.Items.Select(a => ((IV2)a).sphere).ToList().IndexOf(hit.collider.gameObject) : -1;

		// GUIUtility.hotControl of zero means no IMGUI control owns the mouse, so the click
		// belongs to the plot.
		leftMouseClick = LeftMouse() && !leftMouse0;
		leftMouse0 = LeftMouse();
		if (GUIUtility.hotControl == 0)
		{
			if (LeftMouse())
			{
				if (hit1)
				{
					if (leftMouseClick)
					{
						if (hit2)
						{
							bool hitWasSelected = hitIndex >= 0 && hitIndex < Points.Length ? Points.Items[hitIndex].RowSelected : false;

							if (eventCurrent.control)
							{
								Points.Items[hitIndex].RowSelected = !Points.Items[hitIndex].RowSelected;
							}
							else if (eventCurrent.shift)
							{
								//shift up or shift down
								if (!hitWasSelected)
								{
									// Shift on an unselected point selects it and every row below
									// it down to the nearest selected one; with row 1 selected,
									// shift-clicking row 4 selects 4, 3 and 2.
									for (int psj = hitIndex; psj >= 0; psj--)
									{
										if (Points.Items[psj].RowSelected) break;
										Points.Items[psj].RowSelected = true;
									}
								}
								else
								{
									// Shift on a selected point trims the selection by deselecting
									// every row after it.
									for (int psj = hitIndex + 1; psj < Points.Length; psj++)
									{
										Points.Items[psj].RowSelected = false;
									}
								}
							}
							else
							{
								// A plain click on an unselected point makes it the only
								// selection; a plain click on a selected point starts dragging the
								// whole selection.
								if (!hitWasSelected)
								{
									foreach (RTab ps in Points.Items) ps.RowSelected = false;
									{
										if (hitIndex >= 0 && hitIndex < Points.Length) Points.Items[hitIndex].RowSelected = true;
									}
								}
								else
								{
									clickP = hit2p;
									leftMouseDrag = true;
								}
							}
						}
						else if (!RPackage.This.mouseOverControl)
						{
							//add a point, clear selection
							IV2 pnt0 = Points.AppendNewRowItem(this, true) as IV2;
							// The new point is placed under the cursor, becomes the only selection
							// and starts a drag, so one press both adds and positions it.
							pnt0.V2 = hit1p;
							foreach (RTab pts in Points.Items) pts.RowSelected = false;
							pnt0.RowSelected = true;
							clickP = hit1p;
							leftMouseDrag = true;
						}
						// Rebuilding re-sorts by x, so row indices can change after any click.
						BuildSpheres();
					}
					else if (LeftMouse() && leftMouseDrag)
					{
						// Incremental move: with clickP (2, 3) and the cursor at (2.5, 3), every
						// selected point shifts by (0.5, 0).
						V2 v2 = hit1p - clickP;
						foreach (IV2 ptsva in Points.Items)
						{
							if (ptsva.RowSelected)
							{
								ptsva.V2 += v2;
							}
						}

						clickP = hit1p;
						BuildSpheres();
					}
				}
			}
			else if (eventCurrent.keyCode == KeyCode.Delete && eventCurrent.type != EventType.Used)
			{
				// The save through the first point runs only when deleteKeyUsed is false, and the
				// flag flips on each delete event, so successive events alternate; the event is
				// then consumed.
				if (!deleteKeyUsed && Points.Length > 0) Point(0).ValueChanged(Point(0).XY, save: true);
				deleteKeyUsed = !deleteKeyUsed;

				eventCurrent.Use();
				SetView();
			}
		}
		// Releasing the button ends the drag, saves once, recomputes slice lines and refits the
		// view.
		if (!LeftMouse() && leftMouseDrag)
		{
			leftMouseDrag = false;
			if (Points.Length > 0) Point(0).ValueChanged(Point(0).XY, save: true);
			LSnap.CalcSliceLines(false);
			SetView();
		}
		if (GUIUtility.hotControl == 0)
		{
			if (hit1)
			{
				// The status line shows the cursor in axis-local coordinates while it is inside
				// the axes box, and is cleared outside it.
				RBase.Status(hit1p.Inside(LSnap.Axes.minw.ToV2XY, LSnap.Axes.maxw.ToV2XY) ? LSnap.Axes.ToLocalXY(hit1p).ToString() : string.Empty);
			}
		}
	}

	public USnap_Slope_Point Point(int i) { return (USnap_Slope_Point)Points[i]; }
	public V2 this[int i]
	{
		get
		{
			return ((IV2)Points.Items[i]).V2;
		}
		set { ((IV2)Points.Items[i]).V2 = value; }
	}

	/// <summary>
	/// Returns the y-value for the specified x.
	/// </summary>
	public float GetY(float x)
	{
		int _;
		return GetY(x, out _);
	}

	/// <summary>
	/// Returns the y-value for the specified x, and uses out parameter Returns the y-segmentI for the specified x.
	/// </summary>
	public float GetY(float x, out int segmentI)
	{
		// Uses the first segment whose end x lies beyond x, or the last segment, so values past
		// either end are extrapolated; for points (0,0), (10,5), (20,5), x=4 gives 2, x=-2 gives
		// -1 and x=25 gives 5. Empty lists return 0 and one point returns its y, with segmentI 0
		// in both cases.
		int len = Points.Length;
		segmentI = 0;
		if (len == 0) return 0;
		V2 a = this[0];
		if (len == 1) return a.y;
		segmentI = 0;
		while (segmentI < len - 1)
		{
			V2 b = this[segmentI + 1];
			if (x < b.v.x || segmentI == len - 2)
			{
				return (x - a.v.x) / (b.v.x - a.v.x) * (b.v.y - a.v.y) + a.v.y;
			}
			a = b;
			segmentI++;
		}
		return 0;
	}

	public void CalcSlopePoints()
	{
		if (Points == null || Points.Items == null) return;

		// Rebuilds the cached points from each row's XY.w, in list order.
		slopePnts = new V2s(Points.Items.Select(a => ((USnap_Slope_Point)a).XY.w).ToArray());
		if (slopePnts.Count == 0) return;
		SlopePntsMinMax = slopePnts.GetMinMax();
		SlopePntsCenter = SlopePntsMinMax.Center();
		// The image offset range spans the point bounds widened by one full span on each side;
		// bounds (0,0)–(10,5) give (-10,-5)–(20,10), and an offset outside this is reset to the
		// centre.
		Image.Offset.min = SlopePntsMinMax.Min.ToV2XY - (SlopePntsMinMax.Max.ToV2XY - SlopePntsMinMax.Min.ToV2XY);
		Image.Offset.max = SlopePntsMinMax.Max.ToV2XY + (SlopePntsMinMax.Max.ToV2XY - SlopePntsMinMax.Min.ToV2XY);

		if (Image.Offset.w.Outside(Image.Offset.min, Image.Offset.max))
		{
			Image.Offset.w = SlopePntsCenter.ToV2XY;
		}

		if (Slope.IsNotSelected())
		{
			Scene.CenterDrawing();
		}
		if (Surcharge != null && Surcharge.Points != null && Surcharge.Points.Items != null)
			foreach (USnap_Surcharge_Item surcharge in Surcharge.Points.Items)
			{
				// Keeps every surcharge's X range within the slope's x extent.
				surcharge.X.min = SlopePntsMinMax.Min.x;
				surcharge.X.max = SlopePntsMinMax.Max.x;
			}

	}

	public void CopyPoints()
	{
		string s = string.Empty;
		// Writes one line per point, with x and y in the row's format separated by a tab and lines
		// ending in CRLF, a layout spreadsheets accept as two columns.
		foreach (USnap_Slope_Point rs in Points.Items) s = s.Append(rs.XY.v.ToString(rs.XY.format, "\t"), "\r\n");
		RPackage.Clipboard = s;
	}

	public void PastePoints()
	{
		string s = RPackage.Clipboard;

		// Existing rows are destroyed from last to first before the list is cleared, so the paste
		// replaces all points.
		for (int i = Points.Length - 1; i >= 0; i--) Point(i).OnDestroy();
		if (Points != null && Points.Items != null) Points.Items.Clear();
		string[] lines = RStringExtensions.Split(s, "\r\n");
		for (int i = 0; i < lines.Length; i++)
		{
			// Fields split on tab or space; lines with fewer than two fields, such as blank lines,
			// add no point.
			string[] two = RStringExtensions.Split(lines[i], "\t ");
			if (two.Length >= 2)
			{
				USnap_Slope_Point pnt = Points.AppendNewRowItem(this, true) as USnap_Slope_Point;
				pnt.XY.v = new V2(two[0], two[1]);
			}
		}
		// Sorts by x (pasted rows may arrive unordered) and refreshes each row's X and Y from XY.
		BuildSpheres();

		CalcSlopePoints();
		LSnap.CalcSliceLines(true);
		Scene.CenterDrawing();
	}
	public bool Show_ShowFields { get { return RTab.Pkg.Package != ERPackage.SNAP_2; } }

	public override void Load()
	{
		// Items already flagged as row items, disabled or inactive are kept and marked as row
		// items, while the others are destroyed; the list is emptied before base.Load.
		foreach (RTab item in Points.Items)
		{
			if (item.isRowItem == true || item.enabled == false || item.gameObject.activeSelf == false)
			{
				item.isRowItem = true;
			}
			else
			{
				Destroy(item);
			}
		}
		Points.Items.Clear();
		base.Load();
		isLoaded = true;
	}

	bool isLoaded = false;

	/// <summary>
	/// The parent USnap is reached through the slope tab, so it is null whenever Slope is null or
	/// its parent is not a USnap.
	/// </summary>
	public USnap LSnap { get { return Slope.ParentTab as USnap; } }

	public USnap_Scene Scene { get { return LSnap == null ? null : LSnap.Scene; } }

	public USnap_Surcharge Surcharge { get { return LSnap.Surcharge; } }

	public USnap_Slope Slope { get { return ParentTab as USnap_Slope; } }

	public USnap_Slope_Image Image { get { return Slope.Image; } }
}
