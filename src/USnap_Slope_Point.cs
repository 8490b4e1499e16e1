/*
 * Holds one vertex of a slope cross-section inside a list tab, together with the segment running
 * to the next vertex. XY is the stored position, while Len, Angle, XLen and YLen describe the
 * outgoing segment and are not saved. ValueChanged keeps the two views consistent: editing a
 * position recomputes segments, and editing a segment moves every later vertex. UpdateSphere draws
 * the vertex and a line to the next one, which needs that vertex's sphere to exist already.
 */
using LorriMex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RAtt(ERAtt.Name, "Item")]
[RAtt(ERAtt.Description, "Existing slope item")]
[Serializable]
public class USnap_Slope_Point : RTab, IV2
{
    [RAtt(ERAtt.Name, "XY")]
    [RAtt(ERAtt.Description, "Horizontal X and vertical Y coordinates")]
    [RAtt(ERAtt.Unit, "m")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.FormatUS, "0.0")]
    [RAtt(ERAtt.ShowIf, "ShowXY", true)]
    public REntryV2 XY;
    [RAtt(ERAtt.Name, "X")]
    [RAtt(ERAtt.Description, "Horizontal coordinates")]
    [RAtt(ERAtt.Unit, "m")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.FormatUS, "0.0")]
    [RAtt(ERAtt.ShowIf, "ShowX", true)]
    public REntryFloat X;
    [RAtt(ERAtt.Name, "Y")]
    [RAtt(ERAtt.Description, "Vertical coordinates")]
    [RAtt(ERAtt.Unit, "m")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.FormatUS, "0.0")]
    [RAtt(ERAtt.ShowIf, "ShowY", true)]
    public REntryFloat Y;

    [RAtt(ERAtt.Name, "{q}")]
    [RAtt(ERAtt.Description, "Angle in degrees from horizontal")]
    [RAtt(ERAtt.Unit, "^o")]
    [RAtt(ERAtt.Format, "0")]
    [RAtt(ERAtt.MinMax, -89.9, 89.9)]
    [RAtt(ERAtt.Val, 0)]
    [RAtt(ERAtt.Slider)]
    [RAtt(ERAtt.Save, false)]
    [RAtt(ERAtt.ShowIf, "ShowAngle", true)]
    public REntryFloat Angle;
    [RAtt(ERAtt.Name, "L")]
    [RAtt(ERAtt.Description, "Length of segment")]
    [RAtt(ERAtt.Unit, "m")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.FormatUS, "0.0")]
    [RAtt(ERAtt.Save, false)]
    [RAtt(ERAtt.ShowIf, "ShowLen", true)]
    public REntryFloat Len;
    [RAtt(ERAtt.Name, "L_H^")]
    [RAtt(ERAtt.Description, "Horizontal length of segment")]
    [RAtt(ERAtt.Unit, "m")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.FormatUS, "0.0")]
    [RAtt(ERAtt.Save, false)]
    [RAtt(ERAtt.ShowIf, "ShowXLen", true)]
    public REntryFloat XLen;
    [RAtt(ERAtt.Name, "L_V^")]
    [RAtt(ERAtt.Description, "Vertical length, or height, of segment")]
    [RAtt(ERAtt.Unit, "m")]
    [RAtt(ERAtt.Format, "0.00")]
    [RAtt(ERAtt.FormatUS, "0.0")]
    [RAtt(ERAtt.Save, false)]
    [RAtt(ERAtt.ShowIf, "ShowYLen", true)]
    public REntryFloat YLen;

    public USnap_Slope_Point() : base() { }
    public REntryV2 EntryV2 { get { return XY; } }
    public V2 V2 { get { return EntryV2.w; } set { EntryV2.w = value; } }
    public GameObject sphere { get; set; }
    public GameObject line { get; set; }

    public USnap_Slope_Points Points { get { return ParentTab as USnap_Slope_Points; } }
    public USnap_Slope Slope { get { return Points == null ? null : Points.ParentTab as USnap_Slope; } }
    public USnap LSnap { get { return Slope == null ? null : Slope.ParentTab as USnap; } }

    /// <summary>
    /// Redraws this point's sphere and line after the list changes and passes the change up to the
    /// slope.
    /// </summary>
    public override void OnListChange()
    {
        base.OnListChange();
        UpdateSphere();
        if (LSnap != null) { Slope.OnListChange(); }
    }
    /// <summary>
    /// Destroys child objects left from earlier drawing, keeping child tabs that are row items,
    /// disabled or inactive and marking those as row items. The sphere and line are drawn under
    /// this transform, so their references are dropped and UpdateSphere draws new ones.
    /// </summary>
    public override void StartGui()
    {
        base.StartGui();
        foreach (Transform t in transform)
        {
            RTab tab = t.gameObject.GetComponent<RTab>();
            if (tab != null)
            {
                if (tab.isRowItem || !tab.enabled || !tab.gameObject.activeSelf) { tab.isRowItem = true; continue; }
            }
            GameObject.Destroy(t.gameObject);
        }
        sphere = null;
        line = null;
    }
    public void UpdateSphere()
    {
        if (RTab.Pkg == null) { return; }
        bool sel = IsSelected();
        // Selected points get a larger sphere; sphere and line are both hidden unless the point is
        // selected.
        float r = (sel ? 0.01f : 0.005f) * RTab.Pkg.panelTextHeight;
        float lw = sel ? r / 2 : r * 2;
        if (ParentEntryList != null)
        {
            Color color = (sel && RowSelected) ? Color.magenta :  Color.yellow;
            sphere = RTab.Pkg.DrawSphere(sphere, this.transform, new V3(XY.w.x, XY.w.y, 0), r, color, 10);
            sphere.Active(sel);

            int indx = ParentEntryList.Items.IndexOf(this);
            // Each point but the last draws the line to the next one, if that point's sphere
            // exists. A point that has become last destroys the line it had.
            if (indx >= 0 && indx < ParentEntryList.Length - 1)
            {
                Vector3 p0 = sphere.transform.position;
                USnap_Slope_Point ptab = ParentEntryList[indx + 1] as USnap_Slope_Point;
                if (ptab != null && ptab.sphere != null)
                {
                    Vector3 p1 = ptab.sphere.transform.position;
                    line = RTab.Pkg.DrawLine(line, this.transform, p0, p1, lw, Color.yellow, 0);
                    line.Active(sel);
                }

            }
            else if (line != null)
            {
                GameObject.Destroy(line);
                line = null;

            }
        }
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (sphere != null) { GameObject.Destroy(sphere); sphere = null; }
        if (line != null) { GameObject.Destroy(line.gameObject); line = null; }
    }

    /// <summary>
    /// Field visibility follows the first item of the slope's ShowFields. With no slope, XY shows
    /// and the segment fields hide. X and Y appear only in SNAP_2, where XY hides whenever
    /// ShowFields exists.
    /// </summary>
    public USnap_Slope_ShowFields Show { get { return Slope == null ? null : (USnap_Slope_ShowFields)Slope.ShowFields.Items[0]; } }
    bool ShowXY { get { return Show == null ? true : (bool)Show.XY && (RTab.Pkg.Package != ERPackage.SNAP_2); } }
    bool ShowX { get { return (RTab.Pkg.Package == ERPackage.SNAP_2); } }
    bool ShowY { get { return (RTab.Pkg.Package == ERPackage.SNAP_2); } }
    bool ShowAngle { get { return Show == null ? false : (bool)Show.Angle; } }
    bool ShowLen { get { return Show == null ? false : (bool)Show.Len; } }
    bool ShowXLen { get { return Show == null ? false : (bool)Show.HLen; } }
    bool ShowYLen { get { return Show == null ? false : (bool)Show.VLen; } }

    /// <summary>
    /// Blocks nested calls during an update; the X and Y branches lower it briefly so their nested
    /// XY call runs.
    /// </summary>
    bool InValueChanged = false;
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // A point outside a list has no neighbours, so nothing is updated.
        if (ParentEntryList == null) { return; }
        List<RTab> items = ParentEntryList.Items;
        int indx = items.IndexOf(this);
        if (indx < 0 || indx >= items.Count) { return; }
        if (InValueChanged) { return; }
        InValueChanged = true;
        if (entry == XY)
        {
            // Starts one point back because the previous segment ends here. Example: moving item 2
            // of 5 updates segments 1-2, 2-3 and 3-4.
            for (int i = Math.Max(0, indx - 1); i < items.Count - 1; i++)
            {
                USnap_Slope_Point p0 = (USnap_Slope_Point)items[i];
                USnap_Slope_Point p1 = (USnap_Slope_Point)items[i + 1];
                V2 d = p1.XY.w - p0.XY.w;
                V2 amp_deg = d.ToAmpPhaseDeg();
                p0.Len.w = amp_deg.x;
                p0.Angle.w = amp_deg.y;
                p0.XLen.w = d.x;
                p0.YLen.w = d.y;
                // The last point has no outgoing segment, so its Angle, Len and XLen are set to 0.
                if (i == items.Count - 2)
                {
                    p1.Angle.w = 0;
                    p1.Len.w = 0;
                    p1.XLen.w = 0;
                }
                p0.X.w = p0.XY.w.x;
                p0.Y.w = p0.XY.w.y;
                p1.X.w = p1.XY.w.x;
                p1.Y.w = p1.XY.w.y;
            }
        }
        else if (entry == X)
        {
            // X and Y are single-axis views of XY; the edit is written into XY and handled by the
            // XY branch.
            XY.w = new V2((float)X, XY.w.y);
            InValueChanged = false;
            ValueChanged(XY);
            InValueChanged = true;
        }
        else if (entry == Y)
        {
            XY.w = new V2(XY.w.x, (float)Y);
            InValueChanged = false;
            ValueChanged(XY);
            InValueChanged = true;
        }
        else if (indx < items.Count - 1)
        {
            USnap_Slope_Point p0 = (USnap_Slope_Point)items[indx];
            USnap_Slope_Point p1 = (USnap_Slope_Point)items[indx + 1];
            // The shown segment fields decide what an edit changes; with L and the angle both
            // shown, each is kept as entered.
            if ((entry == Angle && ShowLen) || (entry == Len && ShowAngle))
            {
                // do nothing    if showing L and q, then user can enter L and q and nothing affects it
            }
            else if ((entry == Angle && ShowXLen) || (entry == XLen && ShowAngle))
            {
                // Length is the horizontal length over the cosine of the angle: XLen 4 at 60
                // degrees gives L 8.
                p0.Len.w = (float)XLen / p0.Angle.w.CosDeg();
            }
            else if ((entry == Angle && ShowYLen) || (entry == YLen && ShowAngle))
            {
                // Dividing by sin of the angle breaks down at an angle of 0, so the length is kept then.
                var sin = p0.Angle.w.SinDeg();
                if (sin != 0) { p0.Len.w = (float)YLen / sin; }
            }
            else if (entry == XLen || entry == YLen)
            {
                // Both component lengths given: length and angle are derived from them.
                V2 amp_deg = new V2((float)XLen, (float)YLen).ToAmpPhaseDeg();
                p0.Len.w = amp_deg.x;
                p0.Angle.w = amp_deg.y;
            }

            // Each following point is placed at the previous point plus the offset from that
            // point's Len and Angle. All later points move with the edit, and earlier ones stay.
            for (int i = Math.Max(0, indx - 1); i < items.Count - 1; i++)
            {
                p0 = (USnap_Slope_Point)items[i];
                p1 = (USnap_Slope_Point)items[i + 1];
                p1.XY.w = (V2)p0.XY + new V2((float)p0.Len, (float)p0.Angle).ToIQDeg();
            }
        }

        Points.RebuildGui = true;
        RebuildGui = true;
        base.ValueChanged(entry, prevVal, save);
        InValueChanged = false;
        // A saved change also redraws all spheres, recomputes the slice lines and recentres the
        // drawing.
        if (save && Slope != null)
        {
            Points.BuildSpheres();
            LSnap.CalcSliceLines(false);
            LSnap.Scene.CenterDrawing();
        }
    }
    public override void Load(RLoadStream b)
    {
        base.Load(b);
        // X and Y are refreshed from the loaded XY.
        X.w = XY.w.x;
        Y.w = XY.w.y;
    }





    /// <summary>
    /// Both work through the sphere: with no sphere they read 0 and RColor.Empty and writes are
    /// ignored.
    /// </summary>
    public float Radius { get { return sphere == null ? 0f : sphere.transform.localScale.x; } set { if (sphere != null) { sphere.transform.localScale = new V3(value); } } }
    public Color Color { get { return sphere == null ? RColor.Empty : sphere.GetComponent<Renderer>().material.color; } set { if (sphere != null) { sphere.GetComponent<Renderer>().material.color = value; } } }

    /// <summary>
    /// A new point starts at the centre of the slope points' bounds and steps by V2(1) while an
    /// existing point sits at about the same place. Without bounds it stays at zero.
    /// </summary>
    public override void NewItem(REntryList list)
    {
        base.NewItem(list);
        XY.w = V2.zero;
        if (Slope != null && Slope.SlopePntsMinMax != null)
        {
            XY.v = Slope.SlopePntsMinMax.Center().ToV2XY;
            while (Points.Points.Items.Find((a) => ((USnap_Slope_Point)a).XY.w.AboutEquals(XY.v)))
            {
                XY.v += new V2(1);
            }
        }
    }
    public override void AddedNewItem(REntryList list, bool save = true)
    {
        // Only for an interactive add, not while the parent loads and with save set. Spheres are
        // rebuilt, this becomes the only selected row, and focus goes to its first field that can
        // show.
        if (Points != null && ParentEntryList != null && ParentEntryList.parentTab != null &&
            !ParentEntryList.parentTab.isLoading && save)
        {
            Points.BuildSpheres();
            foreach (RTab tab in ParentEntryList.Items)
            {
                tab.RowSelected = tab == this;
            }

            var fields = EntryFields.Where((field) => field != null).Select((field) => new { field = field, entry = field.GetValue(this) as REntry });
            List<REntry> fieldEntries = fields.Where(a => a.entry != null && a.entry.CanShow()).Select(a => a.entry).ToList();
            if (fieldEntries.Count > 0) { RPackage.focusedEntry = fieldEntries[0]; }
            else { RPackage.focusedEntry = null; RBase.Write("RPackage.focusedEntry = null"); }
        }
    }
    public override void DeleteItem(REntryList list)
    {
        // Removes the drawn sphere and line along with the point's own object.
        if (line != null) { GameObject.Destroy(line); line = null; }
        if (sphere != null) { GameObject.Destroy(sphere); sphere = null; }
        GameObject.Destroy(gameObject);
    }


    bool IV2.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}
