/*
 * Each row in a list of backslope points behind a soil nail wall holds a point's XY and the
 * segment that reaches it from the previous point, or from the wall top for the first row. That
 * segment is stored four ways: angle, length, horizontal length and vertical length. Editing any
 * one of them recomputes the others for this row and every later row, then has the owning snap
 * recalculate its slice lines. Each row draws a sphere at its point and a line from the previous
 * point, both visible only while selected. The owner is found by walking up from the entry list to
 * the wall, then to supports, then to the snap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorriMex;


[Serializable]
public class USnap_SnWall_Backslope : RTab, IV2
{
#pragma warning disable 0649
	/// <summary>
	/// Absolute point coordinates; the other four entries describe the segment ending here.
	/// </summary>
	[RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates",
		ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
		ERAtt.ShowIf, "ShowXY", true)]
	public REntryV2 XY;

	/// <summary>
	/// The range stops short of ±90 degrees, which matters because the horizontal-length edit
	/// divides by the cosine of this angle.
	/// </summary>
	[RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Angle in degrees from horizontal",
		ERAtt.Unit, "^o", ERAtt.Format, "0", ERAtt.MinMax, -89.9, 89.9, ERAtt.Slider,
		ERAtt.ShowIf, "ShowAngle", true)]
	public REntryFloat Angle;

	[RAtt(ERAtt.Name, "L", ERAtt.Description, "Length of segment",
		ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
		ERAtt.ShowIf, "ShowLen", true)]
	public REntryFloat Len;

	[RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Horizontal length of segment",
		ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
		ERAtt.ShowIf, "ShowHLen", true)]
	public REntryFloat HLen;

	[RAtt(ERAtt.Name, "L_V^", ERAtt.Description, "Vertical length, or height, of segment",
		ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
		ERAtt.ShowIf, "ShowVLen", true)]
	public REntryFloat VLen;


	public USnap_SnWall_Backslope() { }


	public REntryV2 EntryV2 { get { return XY; }}


	public V2 V2 { get { return EntryV2.w; } set { EntryV2.w = value; }}


	public GameObject sphere { get; set; }
	public GameObject line { get; set; }


	public USnap_Slope Slope { get { return LSnap == null ? null : LSnap.Slope; } }

	public USnap LSnap { get { return Supports == null ? null : Supports.ParentTab as USnap; } }

	public USnap_Supports Supports { get {	return SnWall == null ? null : SnWall.ParentTab as USnap_Supports; } }

	/// <summary>
	/// Resolves the wall whether the list sits directly on the wall tab or on a tab one level below
	/// it; null when the row is in no list.
	/// </summary>
	public USnap_SnWall SnWall 
	{ 
		get 
		{ 
			if (ParentEntryList == null) return null; 
			if (ParentEntryList.parentTab is USnap_SnWall) return ParentEntryList.parentTab as USnap_SnWall; 
			return ParentEntryList.parentTab.ParentTab as USnap_SnWall; 
		} 
	}


    public override void OnListChange()
    {
		base.OnListChange();
        UpdateSphere();
		// A non-null LSnap implies Supports and SnWall also resolved, so SnWall is safe to use
		// here.
		if (LSnap != null) SnWall.OnListChange();
    }


	public void UpdateSphere()
	{
		bool selected = IsSelected();
		// The sphere radius scales with panel text height and is zero when unselected. Example:
		// text height 10 gives r 0.1 and a line width of 0.05; unselected gives 0 for both.
		float r = (selected ? 0.010f : 0) * RTab.Pkg.panelTextHeight;
		float r2 = selected ? r/2 : r*2;
		{
			// The list's RowItem row is never drawn.
			if (ParentEntryList != null && this != ParentEntryList.RowItem)
			{
				// Magenta marks the row itself as selected; yellow marks selected but not
				// row-selected.
				Color c = selected && RowSelected ? Color.magenta : Color.yellow;
				sphere = RTab.Pkg.DrawSphere(sphere, transform, new V3(XY.w.x, XY.w.y, 0), r, c, 10);
				sphere.Active(selected);

				int i = ParentEntryList.Items.IndexOf(this);
				if (i >= 0 && i < ParentEntryList.Length)
				{
					// The first segment starts at the wall top.
					V2 point0 = i == 0 ? WallTop : Point(i-1).XY.w;
					V2 point2 = Point(i).XY.w;

					line = RTab.Pkg.DrawLine(line, transform, point0.ToV3XY, point2.ToV3XY, r2, Color.yellow, 0);
					line.Active(selected);
				}
				else if (line != null) Destroy(line);
			}
		}
	}


	public override void OnDestroy()
	{
		base.OnDestroy();
		if (sphere != null) Destroy(sphere);
		sphere = null;

		if (line != null) Destroy(line);
		line = null;

		foreach (GameObject line2 in Arrow2s)  
		{
			GameObject.Destroy(line2);
		}
		Arrow2s.Clear();
	}


	/// <summary>
	/// Settings come from the first item of the slope's ShowFields; with no slope, only XY is
	/// shown.
	/// </summary>
	public USnap_Slope_ShowFields Show { get { return Slope == null ? null : (USnap_Slope_ShowFields)Slope.ShowFields.Items[0]; }}
	bool ShowXY		{ get { return Show == null ? true : Show.XY; }}
	bool ShowAngle	{ get { return Show == null ? false : Show.Angle; }}
	bool ShowLen	{ get { return Show == null ? false : Show.Len; }}
	bool ShowHLen	{ get { return Show == null ? false : Show.HLen; }}
	bool ShowVLen	{ get { return Show == null ? false : Show.VLen; }}


	USnap_SnWall_Backslope Point(int i) { return (USnap_SnWall_Backslope)ParentEntryList.Items[i]; }
	V2 WallTop { get { return SnWall.WallTop; } }
	/// <summary>
	/// Blocks re-entrant calls while rows are being rewritten.
	/// </summary>
	bool InValueChanged = false;


	List<GameObject> Arrow2s = new List<GameObject>();


	/// <summary>
	/// Work starts at this row's index and runs to the end of the list, because each later segment
	/// hangs off the point before it and must move too.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (ParentEntryList == null) return;
		List<RTab> list = ParentEntryList.Items;
		int i = list.IndexOf(this);
		if (i < 0 || i >= list.Count) return;
		if (InValueChanged) return;
		InValueChanged = true;

		// An XY edit keeps the points and re-derives the polar form. Example: prev (0,0), current
		// (3,4) gives Len 5, Angle about 53.13, HLen 3, VLen 4.
		if (entry == XY) //iterate again through list
		{
			for (int i2 = i; i2 < list.Count; i2++)
			{
				USnap_SnWall_Backslope point = Point(i2);
				V2 prev = i2 == 0 ? WallTop : Point(i2-1).XY.w;
				V2 current = point.XY.w;
				V2 current_prev = current - prev;
				V2 current_ampPhase = current_prev.ToAmpPhase();
				point.Angle.w = current_ampPhase.y.ToDeg();
				point.Len.w = current_ampPhase.x;
				point.HLen.w = current_prev.x;
				point.VLen.w = current_prev.y;	
			}
			if (LSnap != null && !SnWall.InStartGui) LSnap.CalcSliceLines(false);		
		}
		else //iterate again through list
		{
			for (int i2 = i; i2 < list.Count; i2++)
			{
				USnap_SnWall_Backslope point = Point(i2);
				V2 prev = i2 == 0 ? WallTop : Point(i2-1).XY.w;

				// An angle edit keeps each row's length and converts its length and angle (in
				// radians) back to a horizontal/vertical offset.
				if (entry == Angle)
				{
					V2 current = new V2((float)point.Len, ((float)point.Angle).ToRad());
					V2 current2 = current.ToIQ();
					point.XY.w = prev + current2;
					point.HLen.w = current2.x;
					point.VLen.w = current2.y;
				}
				else if (entry == HLen)
				{
					point.Len.w = (float)point.HLen / ((float)point.Angle).CosDeg();
					point.VLen.w = Mathf.Sqrt( Mathf.Pow(point.Len.w, 2) - Mathf.Pow(point.HLen.w, 2));
				}
				else if (entry == VLen)
				{
					point.Angle.w = ((float)point.VLen / (float)point.HLen).ATanDeg();
					point.Len.w = Mathf.Sqrt( Mathf.Pow((float)point.HLen, 2) + Mathf.Pow((float)point.VLen, 2));
				}
				else if (entry == Len)
				{
					point.HLen.w = (float)point.Len * ((float)point.Angle).CosDeg();
					point.VLen.w = Mathf.Sqrt( Mathf.Pow(point.Len.w, 2) - Mathf.Pow(point.HLen.w, 2));
				}
				// For length edits, the point is placed at the previous point plus the polar
				// segment.
				if (entry == HLen || entry == VLen || entry == Len) point.XY.w = prev + new V2((float)point.Len, ((float)point.Angle).ToRad()).ToIQ();
			}
			if (LSnap != null && !SnWall.InStartGui) LSnap.CalcSliceLines(false);		
		}

		ParentEntryList.parentTab.RebuildGui = true;
		RebuildGui = true;
		base.ValueChanged(entry, prevVal, save);
		InValueChanged = false;
		// On save, slice lines are recalculated again after the base handler has run.
		if (save && SnWall != null && LSnap != null && !SnWall.InStartGui) LSnap.CalcSliceLines(false);
	}


	/// <summary>
	/// Reads the x scale only, and writes a uniform scale.
	/// </summary>
	public float Radius { get { return sphere == null ? 0 : sphere.transform.localScale.x; } set { if (sphere != null) sphere.transform.localScale = new V3(value); }}
	public Color Color { get { return sphere == null ? RColor.Empty : sphere.GetComponent<Renderer>().material.color; } set { if (sphere != null ) sphere.GetComponent<Renderer>().material.color = value; }}
	

	bool IV2.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}
