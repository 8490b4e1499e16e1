/*
 * Keeps a list of ground-water elevation points that the user edits by clicking and dragging in
 * the scene panel or by pasting from the clipboard, and builds a water mesh from the slice lines'
 * water elevations. Points are kept sorted by X, and GetY interpolates between them. Each point
 * row owns a sphere marker and a line to the next point. Its ValueChanged keeps the combined XY,
 * the separate X and Y fields, and the segment angle and length fields in step. Most edits end in
 * BuildSpheres, which re-sorts and redraws, and then in a slice-line recalculation on the parent
 * USnap.
 */
using System;
using System.Collections.Generic;
using LorriMex;
using UnityEngine;
using System.Linq;

[RAtt(ERAtt.Name, "Water", ERAtt.Description, "Ground water")]
[Serializable]
public class USnap_Water : RTab
{
    /// <summary>
    /// Object created by CalcWaterMesh; isWaterMeshObj records whether it exists, so it is
    /// destroyed before it is replaced and in OnDestroy.
    /// </summary>
    GameObject WaterMeshObj;
    public Material WaterMaterial;
    bool isWaterMeshObj;
    /// <summary>
    /// OnDestroy destroys palette only when isPalette is set.
    /// </summary>
    bool isPalette;
    public Mesh WaterMesh { get; set; }
    public Material palette { get; set; }
    /// <summary>
    /// Builds a strip mesh with two vertices per slice, bottom then top, so each slice becomes a
    /// vertical edge from the slice lines' bottomY up to that slice's WaterElevation. When there
    /// are no slices it returns before touching the existing mesh object.
    /// </summary>
    public void                 CalcWaterMesh()
    {
        RSliceLines sl = LSnap.SliceLines;
        if (sl.Count == 0)
            return;

        // The old object is destroyed first so that repeated calls do not leave stale water meshes
        // in the scene.
        if (isWaterMeshObj)
            Destroy(WaterMeshObj);
        isWaterMeshObj = false;

        Mesh m = null;
        // m is filled through ref with the mesh that CreateSliceMesh builds, sized from the slice
        // count.
        WaterMeshObj = LSnap.CreateSliceMesh(ref m, WaterMaterial, "Water Mesh", base.transform, sl.Count);
        WaterMeshObj.transform.position = new Vector3(0, 0, -0.4f);
        isWaterMeshObj = true;
        WaterMesh = m;

        var vertices = WaterMesh.vertices;
        var uvs = WaterMesh.uv;
        float z = -0.1f;

        // Fills vertices.Length / 2 - 1 pairs, so the last pair in the array keeps the values
        // CreateSliceMesh gave it. With 10 vertices, i runs from 0 to 3 and sets vertices 0 to 7;
        // vertices 8 and 9 are untouched.
        for (int i = 0; i < vertices.Length / 2 - 1; i++)
        {
            var slice = sl[i];
            V2 v = new V2(slice.x, slice.WaterElevation);
            V2 v1 = v;
            v1.y = sl.bottomY;
            // Even index is the bottom and odd is the top. Slice x = 5, WaterElevation = 12 and
            // bottomY = -3 give (5, -3, -0.1) and (5, 12, -0.1).
            vertices[i * 2] = new V3(v1.x, v1.y, z);              // нижняя точка
            vertices[i * 2 + 1] = new V3(v.x, v.y, z); // верхняя точка
            // UVs are the XY positions scaled by 0.2, so the texture repeats every 5 units; the
            // top point (5, 12) maps to (1, 2.4).
            float rU = 0.2f;
            uvs[i * 2] = v1 * rU; 
            uvs[i * 2 + 1] = v * rU;
        }
		
        WaterMesh.vertices = vertices;
        WaterMesh.uv = uvs;
        // Bounds are recomputed because the vertices moved; without this, Unity would cull and
        // pick against the old bounds.
        WaterMesh.RecalculateBounds();
    }
    /// <summary>
    /// Releases the water mesh object, the palette, and every point's sphere and line through the
    /// point's own OnDestroy, then empties the list.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (isWaterMeshObj)
            Destroy(WaterMeshObj);
        WaterMeshObj = null;
        isWaterMeshObj = false;
        if (isPalette)
            Destroy(palette);
        palette = null;
        isPalette = false;
        // Goes backwards over the rows; each point's OnDestroy destroys its sphere and line.
        for (int i = Points.Length - 1; i >= 0; i--)
            Point(i).OnDestroy();
        if (Points != null && Points.Items != null)
            Points.Items.Clear();
    }


    // ==============================================================================================

    USnap_Water_Point Point(int i) => (USnap_Water_Point)Points[i];
    /// <summary>
    /// Rows are USnap_Water_Point instances; Point(i) casts the row at index i.
    /// </summary>
    [RAtt(ERAtt.Name, "Points", ERAtt.Description, "Ground water elevation points")]
    public REntryList Points;

    [RAtt(ERAtt.Name, "Copy Points", ERAtt.Description, "Copy points to clipboard")]
    public REntryMethod Method_CopyPoints;

    [RAtt(ERAtt.Name, "Paste Points", ERAtt.Description, "Paste points from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
    public REntryMethod Method_PastePoints;

    /// <summary>
    /// Writes one CRLF-terminated line per point, in list order, with X and Y separated by a tab
    /// and formatted with the XY field's format.
    /// </summary>
    public void CopyPoints()
    {
        string s = string.Empty;
        foreach (USnap_Water_Point pnt in Points.Items)
            s += pnt.XY.v.ToString(pnt.XY.format, "\t") + "\r\n";
        RPackage.Clipboard = s;
    }


    /// <summary>
    /// Replaces every point with the rows on the clipboard. Each line is split with the "\t "
    /// separators. Lines with fewer than two fields, such as a blank trailing line, are skipped,
    /// and columns after the second are ignored.
    /// </summary>
    public void PastePoints()
    {
        string s = RPackage.Clipboard;
        // The existing points' visuals are destroyed before Clear; clearing the list alone would
        // leave their spheres and lines in the scene.
        for (int i = Points.Length - 1; i >= 0; i--)
            Point(i).OnDestroy();
        if (Points != null && Points.Items != null)
            Points.Items.Clear();
        string[] ss = RStringExtensions.Split(s, "\r\n");
        for (int i = 0; i < ss.Length; i++)
        {
            string[] xy = RStringExtensions.Split(ss[i], "\t ");
            if (xy.Length >= 2)
            {
                // AppendNewRowItem runs NewItem, which places the point at the slope centre; the
                // pasted X and Y then overwrite that position.
                USnap_Water_Point pnt = Points.AppendNewRowItem(this) as USnap_Water_Point;
                pnt.XY.v = new V2(xy[0], xy[1]);
            }
        }
        // Pasted rows may be in any order. GetY and the slice lines need points ascending in X;
        // BuildSpheres sorts them and refreshes each row's X and Y from XY.
        BuildSpheres();
        // Recalculates the slice lines so that their water elevations follow the new point set.
        LSnap.RecalcSliceLines();
    }

    // ==============================================================================================

    bool leftMouseDrag, leftMouseClick, leftMouse0;
    /// <summary>
    /// Plane position of the previous drag step. Each step moves the selection by the offset from
    /// this point and then resets it, so movement builds up step by step.
    /// </summary>
    V2 clickP;

    public USnap LSnap => ParentTab as USnap;

    /// <summary>
    /// Any add, delete or reorder of rows re-sorts the points and redraws them.
    /// </summary>
    public override void OnListChange()
    {
        base.OnListChange();
        BuildSpheres();
    }

    /// <summary>
    /// Sorts rows by X; OrderBy is stable, so points with equal X keep their order. It then
    /// renumbers tabIndex and redraws every sphere and line. ValueChanged on the first point with
    /// XY recomputes the segment fields and X/Y mirrors of every pair from index 0 to the end.
    /// Finally, any row missing ParentEntryList is linked back to Points.
    /// </summary>
    public virtual void BuildSpheres()
    {
        Points.Items = Points.Items.OrderBy(a => ((IV2)a).V2.x).ToList();
        for (int i = 0; i < Points.Items.Count; i++)
            Points.Items[i].tabIndex = i;

        foreach (IV2 v2 in Points.Items)
            v2.UpdateSphere();
        if (Points.Length > 0)
            Point(0).ValueChanged(Point(0).XY);

        foreach (RTab item in Points.Items)
        {
            if (item.ParentEntryList == null)
                item.ParentEntryList = Points;
        }
    }


    /// <summary>
    /// Returns the held state of the button, not a click; click edges come from leftMouseClick.
    /// </summary>
    public bool LeftMouse() { return Input.GetMouseButton(0); }
    public bool RightMouse() { return Input.GetMouseButton(1); }
    /// <summary>
    /// Runs each GUI pass. Spheres are always refreshed; editing happens only while this tab
    /// IsSelected. The camera rotator is turned off so that left-drags edit points instead of
    /// rotating the view. A left click on a sphere changes the selection or starts a drag. A left
    /// click on empty panel adds a point. Delete removes magenta points. Releasing a drag commits
    /// the change.
    /// </summary>
    public override void DrawGui2()
    {
        base.DrawGui2();

        foreach (USnap_Water_Point pnt in Points.Items)
            pnt.UpdateSphere();

        if (!IsSelected())
            return;
        if (RPackage.This.cameraRotator.enabled)
            RPackage.This.cameraRotator.enabled = false;

        // Removes points whose sphere sits exactly at the origin. The loop goes backwards so that
        // each deletion leaves lower indices valid.
        for (int i = Points.Length - 1; i >= 0; i--)
        {
            IV2 v2 = Points[i] as IV2;
            if (v2 != null && v2.sphere != null && v2.sphere.transform != null && v2.sphere.transform.position.IsZero())
                Points.DeleteItem(i);
        }
        Event e = Pkg.currentEvent;
        if (e != null)
        {
            var c = Pkg.cameraPanelView.GetComponent<Camera>();
            var mp = e.mousePosition;
            // IMGUI mouse positions count y from the top, while ScreenPointToRay counts from the
            // bottom, so y is flipped.
            mp.y = c.pixelHeight - mp.y;
            Ray ray = c.ScreenPointToRay(mp);

            bool hitPlane = Physics.Raycast(ray, out RaycastHit ht, float.PositiveInfinity, 1 << RPackage.panelLayer);
            V2 planePoint = hitPlane ? new V2(ht.point.x, ht.point.y) : V2.Empty;
            // Mask 1024 selects layer 10 only, the same number passed last to DrawSphere. Spheres
            // are tested only when the ray also hits the panel.
            bool hitSphere = hitPlane && Physics.Raycast(ray, out ht, float.PositiveInfinity, 1024);
            V2 spherePoint = hitSphere ? new V2(ht.point.x, ht.point.y) : V2.Empty;
            // Position of the hit sphere's owner in Points, or -1 when nothing was hit or the
            // collider is not one of these spheres.
            int cindex = hitSphere ? Points.Items.Select(a => ((IV2)a).sphere).ToList().IndexOf(ht.collider.gameObject) : -1;


            leftMouseClick = LeftMouse() && !leftMouse0;
            leftMouse0 = LeftMouse();
            // A hotControl of 0 means no IMGUI control currently owns the mouse, so clicks go to
            // point editing.
            if (GUIUtility.hotControl == 0)
                if (LeftMouse())
                {
                    if (hitPlane)
                        if (leftMouseClick)
                        {
                            if (hitSphere)
                            {
                                bool bSel = (cindex >= 0 && cindex < Points.Length) ? Points.Items[cindex].RowSelected : false;
                                // Ctrl-click toggles the selection of only the clicked point.
                                if (e.control)
                                {
                                    if (cindex >= 0 && cindex < Points.Length)
                                        Points.Items[cindex].RowSelected = !Points.Items[cindex].RowSelected;
                                }
                                else if (e.shift)
                                {
                                    // Shift-click on an unselected point selects it and the points
                                    // before it, stopping at the first point already selected.
                                    // With points 0 to 5 and point 1 selected, shift-clicking 4
                                    // selects 4, 3 and 2. Shift-click on a selected point
                                    // deselects every point after it.
                                    if (!bSel)
                                    {
                                        for (int i = cindex; i >= 0 && !Points.Items[i].RowSelected; i--)
                                            Points.Items[i].RowSelected = true;
                                    }
                                    else
                                    {
                                        for (int i = cindex + 1; i < Points.Length; i++)
                                            Points.Items[i].RowSelected = false;
                                    }
                                }
                                else
                                {
                                    // A plain click on an unselected point makes it the only
                                    // selection. A plain click on a selected point starts dragging
                                    // the whole selection.
                                    if (!bSel)
                                    {
                                        foreach (RTab item in Points.Items)
                                            item.RowSelected = false;
                                        if (cindex >= 0 && cindex < Points.Length)
                                            Points.Items[cindex].RowSelected = true;
                                    }
                                    else
                                    {
                                        clickP = spherePoint;
                                        leftMouseDrag = true;
                                    }
                                }

                            }
                            else if (!RPackage.This.mouseOverControl)
                            {
                                // A click on empty panel, away from GUI controls, adds a point at
                                // the mouse, makes it the only selection and starts dragging it at
                                // once.
                                IV2 point = Points.AppendNewRowItem(this) as IV2;
                                point.V2 = planePoint;
                                foreach (RTab item in Points.Items)
                                    item.RowSelected = false;
                                point.RowSelected = true;
                                clickP = planePoint;
                                leftMouseDrag = true;
                            }
                            // Re-sorting after every click can change point indices, so cindex is
                            // valid only for this pass.
                            BuildSpheres();
                        }
                        else
                        {
                            if (LeftMouse() && leftMouseDrag)
                            {
                                // Moves all selected points by the offset since the last step.
                                // With clickP at (2, 3) and the mouse at (2.5, 3), each selected
                                // point moves by (0.5, 0). BuildSpheres then re-sorts, so dragging
                                // past a neighbour reorders the rows.
                                V2 deltaP = planePoint - clickP;
                                foreach (IV2 pnt in Points.Items)
                                    if (pnt.RowSelected)
                                        pnt.V2 += deltaP;
                                clickP = planePoint;
                                BuildSpheres();
                            }
                        }
                }


                else if (e.keyCode == KeyCode.Delete && e.type != EventType.Used)
                {
                    // deleteKeyUsed flips on each Delete event that reaches here, so the deletion
                    // runs only on every other event. The first point's ValueChanged with save set
                    // runs first. Then each point whose sphere is magenta, meaning it was drawn as
                    // selected, is removed.
                    if (!deleteKeyUsed && Points.Length > 0)
                    {
                        Point(0).ValueChanged(Point(0).XY, null, true);
                        for (int i = Points.Length - 1; i >= 0; i--)
                        {
                            USnap_Water_Point pnt = Points[i] as USnap_Water_Point;
                            if (pnt.sphere != null && pnt.sphere.GetComponent<Renderer>().material.color == Color.magenta)
                                Points.DeleteItem(i);
                        }
                    }
                    deleteKeyUsed = !deleteKeyUsed;
                    e.Use();
                    Calc();

                }

            // When the button is released after a drag, the change is saved and recalculated only
            // if the mouse is over a magenta sphere.
            if (!LeftMouse() && leftMouseDrag)
            {
                leftMouseDrag = false;
                if (hitSphere && cindex >= 0 && Point(cindex).sphere.GetComponent<Renderer>().material.color == Color.magenta)
                {
                    Point(cindex).ValueChanged(Point(cindex).XY, null, true);
                    Calc();
                }
            }
            if (GUIUtility.hotControl == 0 && hitPlane)
            {
                // The status bar shows axis-local coordinates while the mouse is inside the axes'
                // world range, and is cleared otherwise.
                RBase.Status(planePoint.Inside(LSnap.Axes.minw.ToV2XY, LSnap.Axes.maxw.ToV2XY) ? LSnap.Axes.ToLocalXY(planePoint).ToString() : string.Empty, 0);
            }
        }
    }


    /// <summary>
    /// Besides the base recalculation, rebuilds the parent's slice lines so they pick up the
    /// current points.
    /// </summary>
    public override void Calc()
    {
        base.Calc();
        LSnap.RecalcSliceLines();
    }

    /// <summary>
    /// Reads and writes a row's position through IV2.V2, which is the XY entry's w value.
    /// </summary>
    public V2 this[int i]
    {
        get { return ((IV2)Points.Items[i]).V2; }
        set { ((IV2)Points.Items[i]).V2 = value; }
    }


    public float GetY(float x) { return GetY(x, out int i); }
    /// <summary>
    /// Linear interpolation over the X-sorted points, with extrapolation beyond both ends along the
    /// end segments. No points gives negative infinity and one point gives a constant. For points
    /// (0,0), (10,5) and (20,5): x = 4 gives 2 with segmentI 0; x = 25 gives 5 with segmentI 1; x =
    /// -5 gives -2.5. When a segment's two X values are equal, the float division gives an infinity
    /// or NaN.
    /// </summary>
    public float GetY(float x, out int segmentI)
    {
        int n = Points.Length;    // количество точек
        segmentI = 0;
        if (n == 0)
            return float.NegativeInfinity;
        V2 P1 = this[0];
        if (n == 1)
            return P1.y;
        V2 P2 = this[n - 1];
        IV2 point = null;
        while (segmentI < n - 1)
        {
            point = Points[segmentI + 1] as IV2;
            P2 = point.V2;
            if (x < P2.v.x || segmentI == n - 2)
                return (x - P1.v.x) / (P2.v.x - P1.v.x) * (P2.v.y - P1.v.y) + P1.v.y;
            P1 = P2;
            segmentI++;
        }

        return 0;
    }


    /// <summary>
    /// Destroys the current point components and empties the list before the base load, so the
    /// loaded rows do not mix with the old ones.
    /// </summary>
    public override void Load()
    {
        foreach (RTab item in Points.Items)
            Destroy(item);
        Points.Items.Clear();
        base.Load();
    }
}


/// <summary>
/// One water-table point. XY is its stored position and X and Y mirror it. Angle, Len, XLen and
/// YLen describe the segment to the next point; they are not saved and ValueChanged recomputes
/// them.
/// </summary>
[Serializable]
public class USnap_Water_Point : RTab, IV2
{
    [RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates", ERAtt.Unit, "m",
      ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowXY", true)]
    public REntryV2 XY;

    [RAtt(ERAtt.Name, "X", ERAtt.Description, "Horizontal coordinates", ERAtt.Unit, "m",
      ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowX", true)]
    public REntryFloat X;

    [RAtt(ERAtt.Name, "Y", ERAtt.Description, "Vertical coordinates", ERAtt.Unit, "m",
      ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.ShowIf, "ShowY", true)]
    public REntryFloat Y;

    [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Angle in degrees from horizontal", ERAtt.Unit, "^o",
          ERAtt.Format, "0", ERAtt.MinMax, -89.9, 89.9, ERAtt.Val, 0, ERAtt.Slider, ERAtt.Save, false, ERAtt.ShowIf, "ShowAngle", true)]
    public REntryFloat Angle;

    [RAtt(ERAtt.Name, "L", ERAtt.Description, "Length of segment", ERAtt.Unit, "m",
          ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.Save, false, ERAtt.ShowIf, "ShowLen", true)]
    public REntryFloat Len;

    [RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Horizontal length of segment", ERAtt.Unit, "m",
          ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.Save, false, ERAtt.ShowIf, "ShowXLen", true)]
    public REntryFloat XLen;

    [RAtt(ERAtt.Name, "L_V^", ERAtt.Description, "Vertical length, or height, of segment", ERAtt.Unit, "m",
          ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0", ERAtt.Save, false, ERAtt.ShowIf, "ShowYLen", true)]
    public REntryFloat YLen;

    /// <summary>
    /// Exposes XY through IV2, so sorting, dragging and the indexer all act on XY.w.
    /// </summary>
    public REntryV2 EntryV2 => XY;
    public V2 V2 { get { return EntryV2.w; } set { EntryV2.w = value; } }
    public GameObject sphere { get; set; }
    public GameObject line { get; set; }

    /// <summary>
    /// Each link in this chain is null when the one before it is missing, so callers must check for
    /// null.
    /// </summary>
    public USnap_Water Water => ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Water;
    public USnap LSnap => Water == null ? null : Water.ParentTab as USnap;
    public USnap_Slope Slope => LSnap == null ? null : LSnap.Slope;
    /// <summary>
    /// Redraws this marker and then lets the owning water tab re-sort and redraw all points.
    /// </summary>
    public override void OnListChange()
    {
        base.OnListChange();
        UpdateSphere();
        if (Water != null)
            Water.OnListChange();
    }


    /// <summary>
    /// Keeps child objects that carry an RTab which is a row item, disabled or inactive, marking
    /// them as row items, and destroys every other child. The sphere and line references are then
    /// cleared so UpdateSphere draws new ones.
    /// </summary>
    public override void StartGui()
    {
        base.StartGui();
        foreach (Transform t in transform)
        {
            RTab o1 = t.gameObject.GetComponent<RTab>();
            if (o1 != null && (o1.isRowItem || !o1.enabled || !o1.gameObject.activeSelf))
                o1.isRowItem = true;
            else
                Destroy(t.gameObject);
        }
        sphere = null;
        line = null;
    }
    /// <summary>
    /// Marker size follows panelTextHeight. With a height of 20, the radius is 0.2 when selected
    /// and 0.1 otherwise, and the line width is 0.1 when selected and 0.2 otherwise. The sphere is
    /// magenta only when selected and row-selected, and both objects are shown only while selected.
    /// A line is drawn to the next point only once that point has a sphere. The last point's line
    /// is destroyed.
    /// </summary>
    public void UpdateSphere()
    {
        if (Pkg == null) return;
        bool bSelected = IsSelected();
        float r1 = (bSelected ? 0.01f : 0.005f) * Pkg.panelTextHeight;
        float w1 = bSelected ? r1 * 0.5f : r1 * 2;
        if (ParentEntryList != null)
        {
            Color col = bSelected && RowSelected ? Color.magenta : Color.yellow;
            sphere = Pkg.DrawSphere(sphere, transform, new V3(XY.w.x, XY.w.y, 0f), r1, col, 10);
            sphere.Active(bSelected);
            int i = ParentEntryList.Items.IndexOf(this);
            if (i >= 0 && i < ParentEntryList.Length - 1)
            {
                V3 p1 = sphere.transform.position;
                USnap_Water_Point next = ParentEntryList[i + 1] as USnap_Water_Point;
                if (next != null && next.sphere != null)
                {
                    V3 p2 = next.sphere.transform.position;
                    line = Pkg.DrawLine(line, transform, p1, p2, w1, Color.blue, 0);
                    line.Active(bSelected);
                }
            }
            else if (line != null)
            {
                Destroy(line);
                line = null;
            }
        }
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (sphere != null)
        {
            Destroy(sphere);
            sphere = null;
        }
        if (line != null)
        {
            Destroy(line.gameObject);
            line = null;
        }
    }

    /// <summary>
    /// Refills the unsaved X and Y mirrors from the loaded XY.
    /// </summary>
    public override void Load(RLoadStream b)
    {
        base.Load(b);
        X.w = XY.w.x;
        Y.w = XY.w.y;
    }

    /// <summary>
    /// The first ShowFields entry of the slope decides which segment fields are visible.
    /// </summary>
    public USnap_Slope_ShowFields Show => Slope == null ? null : (USnap_Slope_ShowFields)Slope.ShowFields.Items[0];

    /// <summary>
    /// For the SNAP_2 package, the separate X and Y fields are shown instead of the combined XY
    /// field.
    /// </summary>
    bool ShowXY => Show == null ? true : Show.XY && Pkg.Package != ERPackage.SNAP_2;
    bool ShowX => Pkg.Package == ERPackage.SNAP_2;
    bool ShowY => Pkg.Package == ERPackage.SNAP_2;
    bool ShowAngle => Show == null ? false : Show.Angle;
    bool ShowLen => Show == null ? false : Show.Len;
    bool ShowXLen => Show == null ? false : Show.HLen;
    bool ShowYLen => Show == null ? false : Show.VLen;

    bool InValueChanged;
    /// <summary>
    /// InValueChanged blocks re-entry from setting fields on neighbours. It is cleared around the
    /// X and Y branches' own call with XY, so that call runs.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Does nothing for rows not in a list or not found in it, and does nothing while a call is
        // already running.
        if (ParentEntryList == null) return;
        List<RTab> Items = ParentEntryList.Items;
        int index = Items.IndexOf(this);
        if (index < 0 || index >= Items.Count)
            return;
        if (InValueChanged) return;
        InValueChanged = true;

        if (entry == XY)
        {
            // Starts one point back, because the previous point's segment ends at this one, and
            // runs to the end. At index 2 of 5 points, i runs from 1 to 3. The last point's Angle,
            // Len and XLen are set to zero.
            for (int i = Math.Max(0, index - 1); i < Items.Count - 1; i++)
            {
                USnap_Water_Point wi = (USnap_Water_Point)Items[i];
                USnap_Water_Point wi1 = (USnap_Water_Point)Items[i + 1];
                V2 d = wi1.XY.w - wi.XY.w;
                V2 ap = d.ToAmpPhaseDeg();
                wi.Len.w = ap.x;
                wi.Angle.w = ap.y;
                wi.XLen.w = d.x;
                wi.YLen.w = d.y;
                // Для последнего элемента кроме точки еще и указываем нулевые длины
                if (i == Items.Count - 2)
                {
                    wi1.Angle.w = 0;
                    wi1.Len.w = 0;
                    wi1.XLen.w = 0;
                }
                wi.X.w = wi.XY.w.x;
                wi.Y.w = wi.XY.w.y;
                wi1.X.w = wi1.XY.w.x;
                wi1.Y.w = wi1.XY.w.y;
            }
        }
        else
        if (entry == X)
        {
            // Rebuilds XY from the edited X, then runs the XY branch by briefly clearing the guard
            // so that the nested call is not blocked.
            XY.w = new V2(X, XY.w.y);
            InValueChanged = false;
            ValueChanged(XY, null, false);
            InValueChanged = true;
        }
        else if (entry == Y)
        {
            XY.w = new V2(XY.w.x, Y);
            InValueChanged = false;
            ValueChanged(XY, null, false);
            InValueChanged = true;
        }
        else
        {
            // Segment edits on a point that has a successor. Which field is derived depends on
            // which pair is shown. With Angle and Len shown, nothing is derived. With XLen shown,
            // Len = XLen / cos(Angle), so 4 at 60° gives 8. With YLen shown, Len = YLen /
            // sin(Angle), so 2 at 30° gives 4.
            if (index < Items.Count - 1)
            {
                USnap_Water_Point wi = (USnap_Water_Point)Items[index];
                USnap_Water_Point wi1 = (USnap_Water_Point)Items[index + 1];

                // Изменилось, что в точке, от которой идет указанный сегмент
                if ((entry == Angle && ShowLen) || (entry == Len && ShowAngle))
                { }
                else if ((entry == Angle && ShowXLen) || (entry == XLen && ShowAngle))
                    wi.Len.w = XLen / wi.Angle.w.CosDeg();
                else if ((entry == Angle && ShowYLen) || (entry == YLen && ShowAngle))
                    wi.Len.w = YLen / wi.Angle.w.SinDeg();
                else if (entry == XLen || entry == YLen)
                {
                    V2 dr = new V2(XLen, YLen);
                    V2 ap = dr.ToAmpPhaseDeg();
                    wi.Len.w = ap.x;
                    wi.Angle.w = ap.y;
                }

                // Изменилось, что в точке, к которой идет указанный сегмент
                for (int i = Math.Max(0, index - 1); i < Items.Count - 1; i++)
                {
                    wi = (USnap_Water_Point)Items[i];
                    wi1 = (USnap_Water_Point)Items[i + 1];

                    wi1.XY.w = (V2)wi.XY + new V2(wi.Len, wi.Angle).ToIQDeg();
                }
            }
        }
        // Marks both the water tab and this row for a GUI rebuild so the recomputed fields appear.
        ParentEntryList.parentTab.RebuildGui = true;
        RebuildGui = true;
        base.ValueChanged(entry, prevVal, save);
        InValueChanged = false;
        // Only a saving change with a slope present recalculates slice lines and re-centres the
        // drawing.
        if (save && Slope != null)
        {
            LSnap.CalcSliceLines(false);
            LSnap.Scene.CenterDrawing();
        }
    }

    /// <summary>
    /// Uses the sphere's uniform local scale; reads 0 and ignores writes when there is no sphere.
    /// </summary>
    public float Radius
    {
        get { return sphere == null ? 0 : sphere.transform.localScale.x; }
        set { if (sphere != null) sphere.transform.localScale = new V3(value); }
    }

    public Color Color
    {
        get { return sphere == null ? RColor.Empty : sphere.GetComponent<Renderer>().material.color; }
        set { if (sphere != null) sphere.GetComponent<Renderer>().material.color = value; }
    }

    /// <summary>
    /// Places a new point at the centre of the slope's point bounds. It steps the point by (1, 1)
    /// until it no longer matches an existing point, so an occupied centre (10, 5) becomes (11, 6).
    /// Without slope bounds the point stays at zero.
    /// </summary>
    public override void NewItem(REntryList list)
    {
        base.NewItem(list);
        XY.w = V2.zero;
        if (Slope != null && Slope.SlopePntsMinMax != null)
        {
            XY.v = Slope.SlopePntsMinMax.Center().ToV2XY;
            while (Water.Points.Items.Find(a => ((USnap_Water_Point)a).XY.w.AboutEquals(XY.v)) != null)
                XY.v += new V2(1);
        }
    }

    public override void AddedNewItem(REntryList list, bool save = true)
    {
        // Outside loading, and when saving, re-sorts the points, makes this point the only
        // selected one and focuses its XY field.
        if (Water != null && ParentEntryList != null && ParentEntryList.parentTab != null && !ParentEntryList.parentTab.isLoading && save)
        {
            Water.BuildSpheres();
            foreach (RTab item in ParentEntryList.Items)
                item.RowSelected = item == this;
            RPackage.focusedEntry = XY;
        }
        base.AddedNewItem(list, save);
    }

    /// <summary>
    /// Deletion removes the line, the sphere and the row's whole game object.
    /// </summary>
    public override void DeleteItem(REntryList list)
    {
        base.DeleteItem(list);
        if (line != null)
        {
            Destroy(line);
            line = null;
        }
        if (sphere != null)
        {
            Destroy(sphere);
            sphere = null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Forwards IV2's RowSelected to the row's own selection flag.
    /// </summary>
    bool IV2.RowSelected { get => RowSelected; set => RowSelected = value; }
}
