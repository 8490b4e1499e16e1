/*
 * Keeps one point of a downslope ground profile behind a soil-nail wall, along with the segment
 * that runs from this point to the next point in its list, or to the wall base for the last point.
 * Editing XY recomputes the angle, length and horizontal and vertical lengths of the segments
 * touching the point. Editing any other field first settles Len and Angle from the fields shown,
 * then rebuilds every point's XY backward from the wall base. The owning wall, supports, USnap and
 * slope are reached by walking parent tabs. UpdateSphere draws a marker and the segment line in
 * the scene.
 */
using LorriMex;
using UnityEngine;

[System.Serializable]
public class USnap_SnWall_Downslope : RTab, IV2
{
  [RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
  ERAtt.ShowIf, "ShowXY", true)]
  public REntryV2 XY;
  [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Angle in degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0",
  ERAtt.MinMax, -89.9, 89.9, ERAtt.Slider, ERAtt.ShowIf, "ShowAngle", true)]
  public REntryFloat Angle;
  [RAtt(ERAtt.Name, "L", ERAtt.Description, "Length of segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
  ERAtt.ShowIf, "ShowLen", true)]
  public REntryFloat Len;
  [RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Horizontal length of segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
  ERAtt.ShowIf, "ShowXLen", true)]
  public REntryFloat XLen;
  [RAtt(ERAtt.Name, "L_V^", ERAtt.Description, "Vertical length, or height, of segment", ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
  ERAtt.ShowIf, "ShowYLen", true)]
  public REntryFloat YLen;
  /// <summary>
  /// Set while ValueChanged runs on this point, so a nested call on the same point returns at once;
  /// it is cleared only after base.ValueChanged.
  /// </summary>
  bool InValueChanged;

  public REntryV2 EntryV2
  {
    get
    {
      return XY;
    }
  }

  /// <summary>
  /// Reads and writes XY's value through EntryV2, so IV2 callers move the point by writing XY.
  /// </summary>
  public V2 V2
  {
    get
    {
      return EntryV2.w;
    }

    set
    {
      EntryV2.w = value;
    }
  }

	//Graphics
	public GameObject sphere { get; set; }
	public GameObject line { get; set; }

  /// <summary>
  /// Null when any link in the parent chain is missing; Supports and LSnap below follow the same
  /// rule.
  /// </summary>
  public USnap_Slope Slope
  {
    get
    {
      return LSnap == null ? null : LSnap.Slope;
    }
  }

  public USnap LSnap
  {
    get
    {
      return Supports == null ? null : Supports.ParentTab as USnap;
    }
  }

  public USnap_Supports Supports
  {
    get
    {
      return SnWall == null ? null : SnWall.ParentTab as USnap_Supports;
    }
  }

  /// <summary>
  /// Casts the list item at i without a bounds check, so callers keep i within ParentEntryList.
  /// </summary>
  USnap_SnWall_Downslope Point(int i)
  {
    return (USnap_SnWall_Downslope)ParentEntryList.Items[i];
  }

  /// <summary>
  /// The list's tab is either the wall itself or a tab directly under the wall.
  /// </summary>
  public USnap_SnWall SnWall
  {
    get
    {
      if (ParentEntryList == null)
      {
        return null;
      }
      else if (ParentEntryList.parentTab is USnap_SnWall)
      {
        return ParentEntryList.parentTab as USnap_SnWall;
      }
      else
      {
        return ParentEntryList.parentTab.ParentTab as USnap_SnWall;
      }
    }
  }

  /// <summary>
  /// The end point of the last segment; it needs SnWall to be non-null.
  /// </summary>
  V2 WallBase
  {
    get
    {
      return SnWall.WallBase;
    }
  }

  public override void OnListChange()
  {
    // Redraws this point, then passes the change to the wall only when a USnap sits above it.
    base.OnListChange();
    UpdateSphere();
    if (LSnap != null)
    {
      SnWall.OnListChange();
    }
  }

  public void UpdateSphere()
  {
    var selected = IsSelected();
    // The size scales with panel text height. For example, height 20 gives radius 0.1, or 0.2 when
    // selected. The line is then 0.1 when selected and 0.2 when not.
    var radius = 0.005f * RTab.Pkg.panelTextHeight;
    if (selected)
    {
      radius *= 2;
    }

    var lineRadius = selected ? radius / 2 : radius * 2;
    // The list's row item is a template row, not a profile point, so nothing is drawn for it.
    if (ParentEntryList == null || this == ParentEntryList.RowItem) //Only draw for list
    {
      return;
    }

    var color = selected && RowSelected ? Color.magenta : Color.yellow;
    var v = new V3(XY.w.x, XY.w.y, 0f);
    sphere = Pkg.DrawSphere(sphere, transform, v, radius, color, 10);
    // The sphere and line stay visible only while this point is selected.
    LorriMexExtensions.Active(sphere, selected);

    //Draw line
    var i = ParentEntryList.Items.IndexOf(this);
    if (i >= 0 && i < ParentEntryList.Length)
    {
      var point = Point(i);
      var lastPoint = i == ParentEntryList.Length - 1;
      var p1 = point.XY.w.ToV3XY;
      // The last point's segment ends at the wall base.
      var p2 = lastPoint ? WallBase.ToV3XY : Point(i + 1).XY.w.ToV3XY;
      line = Pkg.DrawLine(line, transform, p1, p2, lineRadius, Color.yellow, 0);
      LorriMexExtensions.Active(line, selected);
    }
    else if (line != null)
    {
      GameObject.Destroy(line);
    }
  }

  /// <summary>
  /// Destroys both scene objects and clears the references, so a later UpdateSphere would create
  /// new ones.
  /// </summary>
  public override void OnDestroy()
  {
    base.OnDestroy();
    if (sphere != null)
    {
      GameObject.Destroy(sphere);
    }

    sphere = null;
    if (line != null)
    {
      GameObject.Destroy(line.gameObject);
    }

    line = null;
  }

  public USnap_Slope_ShowFields Show
  {
    get
    {
      // The first item of the slope's ShowFields holds the flags; without a slope the flags below
      // fall back to showing XY only.
      return Slope == null ? null : Slope.ShowFields.Items[0] as USnap_Slope_ShowFields;
    }
  }

  bool ShowXY
  {
    get
    {
      return Show == null ? true : Show.XY;
    }
  }

  bool ShowAngle
  {
    get
    {
      return Show == null ? false : Show.Angle;
    }
  }

  bool ShowLen
  {
    get
    {
      return Show == null ? false : Show.Len;
    }
  }

  bool ShowXLen
  {
    get
    {
      return Show == null ? false : Show.HLen;
    }
  }

  bool ShowYLen
  {
    get
    {
      return Show == null ? false : Show.VLen;
    }
  }

  /// <summary>
  /// Keeps XY and the segment fields consistent after any edit to this point. It returns early when
  /// the point is not in a list or is already inside this method.
  /// </summary>
  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    if (ParentEntryList == null)
    {
      return;
    }

    var points = ParentEntryList.Items;
    var i = points.IndexOf(this);
    if (i < 0 || i >= points.Count)
    {
      return;
    }

    if (InValueChanged)
    {
      return;
    }

    InValueChanged = true;

		//Enter X,Y -> Update profile line lengths and angles
    if (entry == XY)
    {
      // Runs from the last point back to the point before this one so that each segment reads its
      // end point after that point is final.
      for (var j = points.Count - 1; j >= Mathf.Max(i - 1, 0); j--)	//IMPORTANT: Start at last point and go to first modified point
      {
        var point = Point(j);
        var point1 = point.XY.w;
        var lastPoint = j == points.Count - 1;
        var point2 = lastPoint ? WallBase : Point(j + 1).XY.w;
        var v = point2 - point1;
        var ap = v.ToAmpPhase();
        point.Angle.w = RMathExtensions.ToDeg(ap.y);
        point.Len.w = ap.x;
        point.XLen.w = v.x;
        point.YLen.w = v.y;
      }

      // The slice lines are skipped while the wall is still in its start GUI.
      if (LSnap != null && !SnWall.InStartGui)
      {
        LSnap.CalcSliceLines(false);
      }
    }
    else//We need to update X,Y first, based on shown fields -> Then update profile line lengths
    {
      var LItem = points[i] as USnap_SnWall_Downslope;
      if (entry == Angle && ShowLen || entry == Len && ShowAngle)
      {
      }
      else if (entry == Angle && ShowXLen || entry == XLen && ShowAngle)
      {
        // For example, XLen 3 at Angle 60 gives Len 6. The Angle slider limit of ±89.9 keeps the
        // cosine away from zero.
        LItem.Len.w = (float)XLen / RMathExtensions.CosDeg(LItem.Angle.w);
      }
      else if (entry == Angle && ShowYLen || entry == YLen && ShowAngle)
      {
        // For example, YLen 4 at Angle 30 gives Len 8.
        LItem.Len.w = (float)YLen / RMathExtensions.SinDeg(LItem.Angle.w);
      }
      else if (entry == XLen || entry == YLen)
      {
        // When Angle is hidden, both lengths set Len and Angle. For example, (3,4) gives Len 5 and
        // Angle about 53.13.
        var ap = new V2((float)XLen, (float)YLen).ToAmpPhaseDeg();
        LItem.Len.w = ap.x;
        LItem.Angle.w = ap.y;
      }

      // Each point is placed at its segment's end minus the segment vector built from Len and
      // Angle. The loop goes backward so that each end point is already final. For example, wall
      // base (10,0) with Len 5 and Angle 53.13 puts the last point at (7,-4).
      for (var j = points.Count - 1; j >= 0; j--)	//IMPORTANT: Start at last point and go to first point
      {
        LItem = Point(j);
        var p = j < points.Count - 1 ? Point(j + 1) : null;
        var nowXY = p ? Point(j + 1).XY.w : WallBase;
        LItem.XY.w = nowXY - new V2((float)LItem.Len, (float)LItem.Angle).ToIQDeg();
      }

      if (LSnap != null && !SnWall.InStartGui)
      {
        LSnap.CalcSliceLines(false);
      }
    }


    // Both the list's tab and this point are flagged for a GUI rebuild before the base handling
    // runs.
    ParentEntryList.parentTab.RebuildGui = true;
    RebuildGui = true;
    base.ValueChanged(entry, prevVal, save);
    InValueChanged = false;
    // When a save is requested, the slice lines are recalculated again after the base handling.
    if (save && SnWall != null && LSnap != null && !SnWall.InStartGui)
    {
      LSnap.CalcSliceLines(false);
    }
  }

  public float Radius
  {
    get
    {
      // Uses the sphere's x scale as the radius, and 0 without a sphere. Writes are ignored when
      // there is no sphere.
      return sphere == null ? 0 : sphere.transform.localScale.x;
    }

    set
    {
      if (sphere != null)
      {
        sphere.transform.localScale = new V3(value);
      }
    }
  }

  public Color Color
  {
    get
    {
      // Reads and writes the sphere renderer's material color; without a sphere, reads return
      // RColor.Empty and writes do nothing.
      return sphere == null ? RColor.Empty : sphere.GetComponent<Renderer>().material.color;
    }

    set
    {
      if (sphere != null)
      {
        sphere.GetComponent<Renderer>().material.color = value;
      }
    }
  }

  /// <summary>
  /// Forwards the IV2 flag to this tab's own RowSelected.
  /// </summary>
  bool IV2.RowSelected
  {
    get
    {
      return RowSelected;
    }
    set
    {
      RowSelected = value;
    }
  }
}
