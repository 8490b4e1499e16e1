/*
 * Draws the creep-rate-versus-time chart for a proof or verification load test, using the gauge
 * rows in DataList and the parent SNProof's shared axes. When a value is saved, it works out which
 * rows are visible from the per-load DTL toggles, copies those toggles into the CreepMovement tab
 * and redraws. Selecting the tab refreshes the Test tab first. CalcGraph sizes the axes through
 * CalcAxis and GetMinMax, then draws the D1 (Creep1) and D2 (Creep2) series, starting a new
 * coloured legend entry wherever time stops increasing. Line and sphere objects are cached in
 * lists, reused by index across redraws, and hidden rather than destroyed on deselection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorriMex;

// ************************************************************
// Summary
// -------
// Summary: Creeprate plot for Proof or Verification Load Test
// Revised: 01/01/2015 (1.0.6)
// Revised: 03/05/2021 (1.0.9)

// ************************************************************
[System.Serializable, RAtt(ERAtt.Name, "Creep Rate", ERAtt.Description, "Creep rate vs time plot")]
public class SNProof_CreepRate : RTab
{
    // variables --------------------------------------
    private List<GameObject> lines = new List<GameObject>();
    /// <summary>
    /// Holds the sphere markers, as lines holds the segments. Each redraw passes the object at an
    /// index back to the draw call and keeps what it returns, then destroys any objects beyond the
    /// count used.
    /// </summary>
    private List<GameObject> linePnts = new List<GameObject>();
    /// <summary>
    /// Legend and title texts are not reused: CalcGraph destroys and recreates all of them on every
    /// redraw.
    /// </summary>
    private List<RText3D> legendTexts = new List<RText3D>();

    public V2s pnts;

    /// <summary>
    /// A toggle is only offered when its own load label and every lower one appear in DataList (see
    /// the Show_DTL properties). ValueChanged copies all seven toggles into CreepMovement.
    /// </summary>
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "1.50 DTL", ERAtt.Description, "Show creep movement rate at 1.50 DTL", ERAtt.ShowIf, "Show_DTL_150", true, ERAtt.Val, true)]
    public REntryBool DTL_150;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "1.75 DTL", ERAtt.Description, "Show creep movement rate at 1.75 DTL", ERAtt.ShowIf, "Show_DTL_175", true)]
    public REntryBool DTL_175;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.00 DTL", ERAtt.Description, "Show creep movement rate at 2.00 DTL", ERAtt.ShowIf, "Show_DTL_200", true)]
    public REntryBool DTL_200;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.25 DTL", ERAtt.Description, "Show creep movement rate at 2.25 DTL", ERAtt.ShowIf, "Show_DTL_225", true)]
    public REntryBool DTL_225;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.50 DTL", ERAtt.Description, "Show creep movement rate at 2.50 DTL", ERAtt.ShowIf, "Show_DTL_250", true)]
    public REntryBool DTL_250;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.75 DTL", ERAtt.Description, "Show creep movement rate at 2.75 DTL", ERAtt.ShowIf, "Show_DTL_275", true)]
    public REntryBool DTL_275;
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "3.00 DTL", ERAtt.Description, "Show creep movement rate at 3.00 DTL", ERAtt.ShowIf, "Show_DTL_300", true)]
    public REntryBool DTL_300;

    [RAtt(ERAtt.Name, "Gauge Data", ERAtt.Description, "Gauge readings for load tests", ERAtt.CanAddItems, false)]
    public REntryList DataList;

    // properties -------------------------------------
    public SNProof SNProof { get { return ParentTab as SNProof; } }
    /// <summary>
    /// These return null when the parent tab is not an SNProof.
    /// </summary>
    public SNProof_Design Design { get { return SNProof == null ? null : SNProof.Design; } }
    public SNProof_Test Test { get { return SNProof == null ? null : SNProof.Test; } }
    public SNProof_CreepMovement CreepMovement { get { return SNProof == null ? null : SNProof.CreepMovement; } }

    /// <summary>
    /// True when some row's LI label equals "1.50 DTL". Each later property also requires the one
    /// before it, so a missing 1.75 DTL row hides the 2.00 to 3.00 toggles even when those rows
    /// exist.
    /// </summary>
    public bool Show_DTL_150 { get { return DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "1.50 DTL") != null; } }
    public bool Show_DTL_175 { get { return Show_DTL_150 && DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "1.75 DTL") != null; } }
    public bool Show_DTL_200 { get { return Show_DTL_175 && DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "2.00 DTL") != null; } }
    public bool Show_DTL_225 { get { return Show_DTL_200 && DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "2.25 DTL") != null; } }
    public bool Show_DTL_250 { get { return Show_DTL_225 && DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "2.50 DTL") != null; } }
    public bool Show_DTL_275 { get { return Show_DTL_250 && DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "2.75 DTL") != null; } }
    public bool Show_DTL_300 { get { return Show_DTL_275 && DataList.Items.FirstOrDefault(a => ((SNProof_CreepRate_Data)a).LI.v == "3.00 DTL") != null; } }

    // functions --------------------------------------
    public SNProof_CreepRate_Data data(int i) { return DataList.Items[i] as SNProof_CreepRate_Data; }

    // RTab
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Row visibility and the CreepMovement copy are only refreshed on save.
        if (save)
        {
            // show is carried from one row to the next. A row with an empty LI label keeps the
            // visibility of the nearest labelled row above it, and rows before the first label
            // stay visible. For example, with rows labelled 1.50 DTL, blank, blank, 1.75 DTL,
            // blank and only the 1.50 toggle on, the first three rows show and the last two are
            // hidden.
            var show = true;
            for (int i = 0; i < DataList.Length; i++)
            {
                var data = this.data(i);
                if (data.LI.v.IsNotEmpty())
                {
                    show = false;
                    // A labelled row shows only if a toggle is offered, switched on and has a Name
                    // equal to the row's label. A label matching no toggle hides the row.
                    if (Show_DTL_150 && DTL_150 && DTL_150.Name == data.LI.v) { show = true; }
                    else if (Show_DTL_175 && DTL_175 && DTL_175.Name == data.LI.v) { show = true; }
                    else if (Show_DTL_200 && DTL_200 && DTL_200.Name == data.LI.v) { show = true; }
                    else if (Show_DTL_225 && DTL_225 && DTL_225.Name == data.LI.v) { show = true; }
                    else if (Show_DTL_250 && DTL_250 && DTL_250.Name == data.LI.v) { show = true; }
                    else if (Show_DTL_275 && DTL_275 && DTL_275.Name == data.LI.v) { show = true; }
                    else if (Show_DTL_300 && DTL_300 && DTL_300.Name == data.LI.v) { show = true; }
                }
                data.CanShow = show;
            }

            // Keeps the CreepMovement tab's toggles in step with this tab's before redrawing here.
            CreepMovement.DTL_150.v = DTL_150;
            CreepMovement.DTL_175.v = DTL_175;
            CreepMovement.DTL_200.v = DTL_200;
            CreepMovement.DTL_225.v = DTL_225;
            CreepMovement.DTL_250.v = DTL_250;
            CreepMovement.DTL_275.v = DTL_275;
            CreepMovement.DTL_300.v = DTL_300;

            CalcGraph();
        }
        base.ValueChanged(entry, prevVal, save);
    }
    public RMinMax GetMinMax()
    {
        // Starts an empty range that each ClampMinMax call widens to include a point.
        RMinMax minMax = new RMinMax();
        minMax.Init();

        // Rows need Time above zero because CalcAxis puts time on a log10 axis. A blank creep
        // string is skipped so an empty cell adds no zero rate to the range. D1 and D2 points both
        // feed the same range.
        var vs = DataList.Items.Where(a => a.CanShow && ((SNProof_CreepRate_Data)a).Time.v > 0 && ((SNProof_CreepRate_Data)a).Creep1.vStr.IsNotEmpty()).Select(a => new V3(((SNProof_CreepRate_Data)a).Time.v, ((SNProof_CreepRate_Data)a).Creep1.v, 0)).ToArray();
        foreach (var v in vs) { minMax.ClampMinMax(v); }
        vs = DataList.Items.Where(a => a.CanShow && ((SNProof_CreepRate_Data)a).Time.v > 0 && ((SNProof_CreepRate_Data)a).Creep2.vStr.IsNotEmpty()).Select(a => new V3(((SNProof_CreepRate_Data)a).Time.v, ((SNProof_CreepRate_Data)a).Creep2.v, 0)).ToArray();
        foreach (var v in vs) { minMax.ClampMinMax(v); }

        return minMax;
    }
    public override void CalcAxis()
    {
        // The axes belong to the parent and are shared with sibling tabs, so only the selected tab
        // sets them up.
        if (!this.IsSelected()) { return; }

        var axes = SNProof.Axes;

        // Fixed drawing frame in world units; CalcGraph places the legend and title relative to
        // these bounds.
        axes.minw = new V3(-7f, -9f, -0.2f);
        axes.maxw = new V3(8f, 6f, -0.2f);

        var minMax = GetMinMax();
        axes.minv = minMax.Min;
        axes.maxv = minMax.Max;

        axes.IsLog10.x = 1;
        axes.xTitle = "Time";
        axes.xUnit = "min";
        axes.yTitle = "Creep Rate";
        // Rates are stored in mm/min, and the axis unit label follows the current unit system.
        axes.yUnit = U.GetUnitFromSI("mm/min");

        axes.Calc_XYAxis(SNProof);
    }

    // Selectable
    public override void SelectionChanged(bool selected)
    {
        base.SelectionChanged(selected);
        // On selection the Test tab is recalculated first, then ValueChanged with save recomputes
        // row visibility and draws. The CalcGraph after it also runs on deselection, where it only
        // hides this tab's objects.
        if (selected && Test != null) { Test.CalcGraph(); Test.Calc(); ValueChanged(save: true); }
        CalcGraph();
    }

    // --------------------------------------
    public void CalcGraph()
    {
        var isSelected = this.IsSelected();
        if (isSelected)
        {
            this.CalcAxis();
            RAxes axes = this.SNProof.Axes;
            int curLine = 0;
            int curPnt = 0;
            float lineThickness = 0.25f;

            // Legend texts are rebuilt every time, while lines and spheres are kept and
            // overwritten by index through curLine and curPnt.
            foreach (var a in legendTexts) { GameObject.Destroy(a.gameObject); }
            legendTexts.Clear();

            V3 p1, p2;
            V2[] vs;
            int legendI = 0;

            // count is the number of runs in the D1 series, where a run ends wherever the next
            // point is not to the right of the one before it. It starts at 1 and is zeroed for
            // fewer than two points. For example, D1 times 1, 2, 5, 1, 2, 5 give one drop and
            // count = 2, so the D1 entries use titles 0 and 1, and the D2 entries at legendI 2 and
            // 3 use titles 0 and 1 again.
            int count = 1;
            vs = this.DataList.Items.Where(a => a.CanShow && ((SNProof_CreepRate_Data)a).Creep1.vStr.IsNotEmpty() && ((SNProof_CreepRate_Data)a).Time.v > 0).Select(a => new V2(((SNProof_CreepRate_Data)a).Time.v, ((SNProof_CreepRate_Data)a).Creep1.v)).ToArray();
            for (int i = 1; i < vs.Count(); i++)
            {
                V3 p1_ = this.SNProof.Axes.ToGlobalXY(vs[i - 1]).ToV3XY - V3.ZAxis * 0.05f;
                V3 p2_ = this.SNProof.Axes.ToGlobalXY(vs[i]).ToV3XY - V3.ZAxis * 0.05f;
                // Uses the same on-screen x test as the drawing loop below, so the run count
                // matches the legend entries it adds.
                if(p2_.x <= p1_.x) { count++; }
            }
            if (vs.Length < 2) { count = 0; }

            float legendFontSize = RTab.Pkg.panelTextHeight * 0.75f;

            float hue = 0;
            // g = 0 draws D1 from Creep1 and g = 1 draws D2 from Creep2, using the same row filter
            // as GetMinMax. A series with fewer than two points draws nothing. hue carries on
            // across both series, so each legend entry gets the next colour.
            for(int g = 0; g < 2; g++)
            {
                if(g == 0) { vs = this.DataList.Items.Where(a => a.CanShow && ((SNProof_CreepRate_Data)a).Creep1.vStr.IsNotEmpty() && ((SNProof_CreepRate_Data)a).Time.v > 0).Select(a => new V2(((SNProof_CreepRate_Data)a).Time.v, ((SNProof_CreepRate_Data)a).Creep1.v)).ToArray(); }
                else { vs = this.DataList.Items.Where(a => a.CanShow && ((SNProof_CreepRate_Data)a).Creep2.vStr.IsNotEmpty() && ((SNProof_CreepRate_Data)a).Time.v > 0).Select(a => new V2(((SNProof_CreepRate_Data)a).Time.v, ((SNProof_CreepRate_Data)a).Creep2.v)).ToArray(); }

                if(vs.Length > 1)
                {
                    var color = LorriMex.RColor.PaletteColor(ERPalette.Rainbow, hue);

                    // Legend entries run in columns of four below the plot. legendI / 4 picks the
                    // column, with each column a quarter of the frame width, and each row steps
                    // down 0.5. For example, with minw.x = -7 and maxw.x = 8, column 0 starts at x
                    // = 15 * 1 / 4 - 7 - 2 = -5.25. A series starts at the row of the entry before it,
                    // so its entries go on below the earlier ones.
                    p1 = new V3((axes.maxw.x - axes.minw.x) * (legendI / 4 + 1) / 4f + axes.minw.x - 2f, this.SNProof.Axes.minw.y - 1.5f - 0.5f * (legendI % 4 == 0 ? 0 : legendI % 4 - 1), -0.2f);
                    p2 = p1 + V3.XAxis * 1f;
                    // Adds an empty slot when the index reaches the end of the cache, so the
                    // indexed assignment stays in range.
                    if (curLine == this.lines.Count) { this.lines.Add(null); }
                    this.lines[curLine] = RTab.Pkg.DrawLine(this.lines[curLine], base.transform, p1, p2, lineThickness, color, 0);
                    curLine++;
                    if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                    this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, (p1 + p2) / 2f, lineThickness, color, 10);
                    curPnt++;

                    // One title per visible labelled row, in list order. Without any titles, the
                    // series gets no labelled legend entry for its first run.
                    var titles = this.DataList.Items.Where(a => a.CanShow && ((SNProof_CreepRate_Data)a).LI.v.IsNotEmpty()).Select(a => ((SNProof_CreepRate_Data)a).LI.v).ToArray();
                    if(titles.Length > 0)
                    {
                        // p3 is the series' second point, which gets a sphere in the legend
                        // colour.
                        V3 p3 = this.SNProof.Axes.ToGlobalXY(vs[1]).ToV3XY - V3.ZAxis * 0.05f;

                        // Every fourth entry starts a new column at the top row; otherwise the
                        // entry goes one row (0.5) below p1.
                        if (legendI % 4 == 0)
                        {
                            p1 = new V3((axes.maxw.x - axes.minw.x) * (legendI / 4 + 1) / 4f + axes.minw.x - 2f, this.SNProof.Axes.minw.y - 1.5f, -0.2f);
                            p2 = p1 + V3.XAxis * 1f;
                        }
                        else
                        {
                            p1.v.y -= 0.5f;
                            p2.v.y -= 0.5f;
                        }

                        // Each legend entry moves the hue on by 1/14, so successive runs get
                        // distinct rainbow colours.
                        hue += 1f / 14f;
                        color = LorriMex.RColor.PaletteColor(ERPalette.Rainbow, hue);

                        if (curLine == this.lines.Count) { this.lines.Add(null); }
                        this.lines[curLine] = RTab.Pkg.DrawLine(this.lines[curLine], base.transform, p1, p2, lineThickness, color, 0);
                        curLine++;
                        if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                        this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, (p1 + p2) / 2f, lineThickness, color, 10);
                        curPnt++;

                        // For D2 the title index is shifted back by count, so D2 runs reuse the
                        // titles of the D1 runs in the same order.
                        this.legendTexts.Add(new RText3D(axes.gameObject, p2 + V3.XAxis * 0.1f, titles[g == 0 ? legendI : legendI - count] + (g == 0 ? ", D1" : ", D2"), legendFontSize, TextAnchor.MiddleLeft));
                        legendI++;

                        if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                        this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, p3, lineThickness, color, 10);
                        curPnt++;
                    }

                    // Segments are drawn only where time increases on screen. The start sphere is
                    // added once at j = 1, and each drawn segment adds its end sphere.
                    for (int j = 1; j < vs.Count(); j++)
                    {
                        V3 _p1 = this.SNProof.Axes.ToGlobalXY(vs[j - 1]).ToV3XY - V3.ZAxis * 0.05f;
                        V3 _p2 = this.SNProof.Axes.ToGlobalXY(vs[j]).ToV3XY - V3.ZAxis * 0.05f;

                        if (_p2.x > _p1.x)
                        {
                            if (curLine == this.lines.Count) { this.lines.Add(null); }
                            this.lines[curLine] = RTab.Pkg.DrawLine(this.lines[curLine], base.transform, _p1, _p2, lineThickness, color, 0);
                            curLine++;

                            if(j == 1)
                            {
                                if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                                this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, _p1, lineThickness, color, 10);
                                curPnt++;
                            }

                            if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                            this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, _p2, lineThickness, color, 10);
                            curPnt++;
                        }
                        else
                        {
                            // A point not to the right of the one before it starts a new run. No
                            // segment joins the two runs; instead a new legend entry with the next
                            // colour is added, and the new run's first point gets a sphere.
                            if (legendI % 4 == 0)
                            {
                                p1 = new V3((axes.maxw.x - axes.minw.x) * (legendI / 4 + 1) / 4f + axes.minw.x - 2f, this.SNProof.Axes.minw.y - 1.5f, -0.2f);
                                p2 = p1 + V3.XAxis * 1f;
                            }
                            else
                            {
                                p1.v.y -= 0.5f;
                                p2.v.y -= 0.5f;
                            }

                            hue += 1f / 14f;
                            color = LorriMex.RColor.PaletteColor(ERPalette.Rainbow, hue);

                            if (curLine == this.lines.Count) { this.lines.Add(null); }
                            this.lines[curLine] = RTab.Pkg.DrawLine(this.lines[curLine], base.transform, p1, p2, lineThickness, color, 0);
                            curLine++;
                            if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                            this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, (p1 + p2) / 2f, lineThickness, color, 10);
                            curPnt++;

                            // ElementAtOrDefault gives null when there are more runs than titles,
                            // so the text is then just ", D1" or ", D2".
                            this.legendTexts.Add(new RText3D(axes.gameObject, p2 + V3.XAxis * 0.1f, titles.ElementAtOrDefault(g == 0 ? legendI : legendI - count) + (g == 0 ? ", D1" : ", D2"), legendFontSize, TextAnchor.MiddleLeft));
                            legendI++;

                            if (curPnt == this.linePnts.Count) { this.linePnts.Add(null); }
                            this.linePnts[curPnt] = RTab.Pkg.DrawSphere(this.linePnts[curPnt], base.transform, _p2, lineThickness, color, 10);
                            curPnt++;
                        }

                    }
                }
            }

            // plot title
            p1 = new V3((axes.minw.x + axes.maxw.x) / 2f, this.SNProof.Axes.maxw.y + 0.1f, -0.2f);
            // The title text is kept in legendTexts so it is destroyed along with the legend on
            // the next redraw.
            this.legendTexts.Add(new RText3D(this.SNProof.Axes.gameObject, p1, (this.SNProof.Design.ProofTest ? "Proof" : "Verification") + " Test - Creep Rate vs. Time", legendFontSize * 2f, TextAnchor.LowerCenter));

            // Objects past the last index used in this redraw belong to series or runs that no
            // longer exist, so they are destroyed.
            for (int i = this.lines.Count - 1; i >= curLine; i--) { GameObject.Destroy(this.lines[i]); this.lines.RemoveAt(i); }
            for (int i = this.linePnts.Count - 1; i >= curPnt; i--) { GameObject.Destroy(this.linePnts[i]); this.linePnts.RemoveAt(i); }
        }

        // Runs whether or not the tab is selected, so deselecting hides the cached objects without
        // destroying them.
        if (legendTexts != null) { foreach (var m in legendTexts) { if (m != null) { m.gameObject.Active( isSelected); } } }
        if (this.lines != null) { foreach (var a in this.lines) { if (a != null && a.gameObject != null) { a.gameObject.Active(isSelected); } } }
        if (this.linePnts != null) { foreach (var a in this.linePnts) { if (a != null && a.gameObject != null) { a.gameObject.Active(isSelected); } } }
    }

    // RTab
    public override void DrawGui2()
    {
        base.DrawGui2();
        var isSelected = this.IsSelected();
        if (!isSelected) { return; }

        Event e = RTab.Pkg.currentEvent;
        if (e != null)
        {
            Camera cam = RTab.Pkg.cameraPanelView.GetComponent<Camera>();
            Vector2 mousePos = e.mousePosition;
            // GUI event coordinates count y from the top and screen rays count from the bottom, so
            // y is flipped against the camera's pixel height.
            mousePos.y = cam.pixelHeight - mousePos.y;
            var mouseRay = cam.ScreenPointToRay(mousePos);
            // Only colliders on the panel layer are hit.
            bool raycasted = Physics.Raycast(mouseRay, out RaycastHit hitInfo, float.PositiveInfinity, 1 << RPackage.panelLayer);
            var tp = raycasted ? new V2(hitInfo.point.x, hitInfo.point.y) : V2.Empty;
            var axes = this.SNProof.Axes;

            // A hotControl of 0 means no GUI control holds the mouse, so the status is not
            // overwritten while a control is being dragged.
            if (GUIUtility.hotControl == 0 && raycasted)
            {
                if (tp.Inside(axes.minw.ToV2XY, axes.maxw.ToV2XY))
                {
                    var lp = axes.ToLocalXY(tp);
                    // The y value is shown in the current unit and also converted at 25.4 mm per
                    // inch. For example, 2.54 mm/min also reads as 0.1 in/min.
                    string status = LorriMex.U.IsSI ? lp.x + " min, " + lp.y + " mm/min, " + lp.y / 25.4f + " in/min" : lp.x + " min, " + lp.y + " in/min, " + lp.y * 25.4f + " mm/min";
                    LorriMex.RBase.Status(status);
                }
                else { LorriMex.RBase.Status(string.Empty); }
            }
        }
    }

    // RTab
    public override void ConvertToSI() { base.ConvertToSI(); ConversionChanged(); }
    public override void ConvertToUS() { base.ConvertToUS(); ConversionChanged(); }
    /// <summary>
    /// After a unit change the Test tab is recalculated before its axes and graph are redrawn, then
    /// this tab and CreepMovement redraw in the new units.
    /// </summary>
    private void ConversionChanged() { Test.Calc(); Test.CalcAxis(); Test.CalcGraph(); CalcAxis(); CalcGraph(); CreepMovement.CalcAxis(); CreepMovement.CalcGraph(); }
    /// <summary>
    /// Recalculates the Test tab, sets the package's selected tab index to 2, then waits for the
    /// end of the frame.
    /// </summary>
    private System.Collections.IEnumerator ConversionChanged_Coroutine()
    {
        Test.Calc();
        RTab.Pkg.selectedTabI = 2;
        yield return new WaitForEndOfFrame();
    }
}
