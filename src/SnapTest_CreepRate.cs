/*
 * Draws a creep rate against time plot for a load test tab and keeps its per-level tick boxes in
 * step with a sibling creep movement tab. A tick box change, or selecting the tab, marks which
 * gauge rows may show, copies the tick states into the creep movement tab and rebuilds the graph.
 * The graph code takes axis ranges from the visible rows and draws each of the two creep series as
 * coloured runs that restart wherever time does not increase, with one legend entry per run. Line
 * and sphere objects are pooled between redraws. While selected, the mouse position over the plot
 * goes to the status line, and a unit switch recalculates the parent's test data, this plot and
 * the creep movement plot.
 */
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;

[System.Serializable]
[RAtt(ERAtt.Name, "Creep Rate", ERAtt.Description, "Creep rate vs time plot")]
public class SnapTest_CreepRate : RTab
{
  #region Properties

  // UI

  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "1.50 DTL",
    ERAtt.Description, "Show creep movement rate at 1.50 DTL",
    ERAtt.ShowIf, "Show_DTL_150", true,
    ERAtt.Val, true)]
  public REntryBool DTL_150;

  /// <summary>
  /// Each tick box's ShowIf names the matching Show_DTL_* property below, and its Name text is what
  /// ValueChanged compares with row labels.
  /// </summary>
  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "1.75 DTL",
    ERAtt.Description, "Show creep movement rate at 1.75 DTL",
    ERAtt.ShowIf, "Show_DTL_175", true)]
  public REntryBool DTL_175;

  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "2.00 DTL",
    ERAtt.Description, "Show creep movement rate at 2.00 DTL",
    ERAtt.ShowIf, "Show_DTL_200", true)]
  public REntryBool DTL_200;

  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "2.25 DTL",
    ERAtt.Description, "Show creep movement rate at 2.25 DTL",
    ERAtt.ShowIf, "Show_DTL_225", true)]
  public REntryBool DTL_225;

  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "2.50 DTL",
    ERAtt.Description, "Show creep movement rate at 2.50 DTL",
    ERAtt.ShowIf, "Show_DTL_250", true)]
  public REntryBool DTL_250;

  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "2.75 DTL",
    ERAtt.Description, "Show creep movement rate at 2.75 DTL",
    ERAtt.ShowIf, "Show_DTL_275", true)]
  public REntryBool DTL_275;

  [RAtt(
    ERAtt.CanBeNull, ERAtt.Name, "3.00 DTL",
    ERAtt.Description, "Show creep movement rate at 3.00 DTL",
    ERAtt.ShowIf, "Show_DTL_300", true)]
  public REntryBool DTL_300;


  /// <summary>
  /// Rows are read as SnapTest_CreepRate_Data; only their LI label, Time, Creep1 and Creep2 entries
  /// are used here.
  /// </summary>
  [RAtt(
    ERAtt.Name, "Gauge Data",
    ERAtt.Description, "Gauge readings for load tests",
    ERAtt.CanAddItems, false)]
  public REntryList DataList;

  // Graph

  public V2s pnts;

  /// <summary>
  /// Pools reused by index on every redraw: CalcGraph passes slot k back to DrawLine or DrawSphere,
  /// grows the list with null slots as needed and destroys the surplus tail afterwards.
  /// </summary>
  List<GameObject> lines = new List<GameObject>();
  List<GameObject> linePnts = new List<GameObject>();
  /// <summary>
  /// Unlike the pools, legend texts are destroyed and rebuilt on each selected redraw.
  /// </summary>
  List<RText3D> legendTexts = new List<RText3D>();

  #endregion

  #region References

  /// <summary>
  /// Reaches the grandparent tab through TestBase, so it depends on the parent being a
  /// SnapTest_TestBase.
  /// </summary>
  public SnapTest SnapTest { get { return TestBase.ParentTab as SnapTest; } }
  public SnapTest_TestBase TestBase { get { return ParentTab as SnapTest_TestBase; } }
  /// <summary>
  /// These three return null when the parent tab is not a SnapTest_TestBase.
  /// </summary>
  public SnapTest_Design Design { get { return TestBase == null ? null : TestBase.Design; } }
  public SnapTest_TestData TestData { get { return TestBase == null ? null : TestBase.TestData; } }
  public SnapTest_CreepMovement CreepMovement { get { return TestBase == null ? null : TestBase.CreepMovement; } }

  /// <summary>
  /// The chain means a level shows only if every lower level also has a labelled row. For example,
  /// rows labelled 1.50 DTL and 2.00 DTL but not 1.75 DTL make Show_DTL_150 true and both
  /// Show_DTL_175 and Show_DTL_200 false.
  /// </summary>
  public bool Show_DTL_150 { get { return DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "1.50 DTL") != null; } }

  public bool Show_DTL_175 { get { return Show_DTL_150 && DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "1.75 DTL") != null; } }

  public bool Show_DTL_200 { get { return Show_DTL_175 && DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "2.00 DTL") != null; } }

  public bool Show_DTL_225 { get { return Show_DTL_200 && DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "2.25 DTL") != null; } }

  public bool Show_DTL_250 { get { return Show_DTL_225 && DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "2.50 DTL") != null; } }

  public bool Show_DTL_275 { get { return Show_DTL_250 && DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "2.75 DTL") != null; } }

  public bool Show_DTL_300 { get { return Show_DTL_275 && DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepRate_Data).LI.v == "3.00 DTL") != null; } }

  /// <summary>
  /// Returns null if row i is not a SnapTest_CreepRate_Data.
  /// </summary>
  public SnapTest_CreepRate_Data data(int i) { return DataList.Items[i] as SnapTest_CreepRate_Data; }

  #endregion

  #region Entry Change

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    // A tick box reports its change without the save flag; it takes effect as a saved change.
    save |= !InStartGui && entry is REntryBool;
    // Row visibility, the creep movement copy and the redraw happen only on saved changes, so
    // plain edits pass straight to the base class.
    if (save)
    {
      // show is kept across rows: a labelled row sets it, and the unlabelled rows after it inherit
      // that value, so a label heads a group. Rows before the first label stay visible.
      var show = true;
      for (var j = 0; j < DataList.Length; j++)
      {
        var row = data(j);
        if (row.LI.v.IsNotEmpty())
        {
          show = false;
          // A labelled row shows only when a visible, ticked box has a Name equal to the label.
          if (Show_DTL_150 && DTL_150 && DTL_150.Name == row.LI.v) { show = true; }
          else if (Show_DTL_175 && DTL_175 && DTL_175.Name == row.LI.v) { show = true; }
          else if (Show_DTL_200 && DTL_200 && DTL_200.Name == row.LI.v) { show = true; }
          else if (Show_DTL_225 && DTL_225 && DTL_225.Name == row.LI.v) { show = true; }
          else if (Show_DTL_250 && DTL_250 && DTL_250.Name == row.LI.v) { show = true; }
          else if (Show_DTL_275 && DTL_275 && DTL_275.Name == row.LI.v) { show = true; }
          else if (Show_DTL_300 && DTL_300 && DTL_300.Name == row.LI.v) { show = true; }
        }
        // CanShow is what GetMinMax and CalcGraph filter on.
        row.CanShow = show;
      }
      // Copies the tick states so the creep movement tab shows the same levels.
      CreepMovement.DTL_150.v = DTL_150;
      CreepMovement.DTL_175.v = DTL_175;
      CreepMovement.DTL_200.v = DTL_200;
      CreepMovement.DTL_225.v = DTL_225;
      CreepMovement.DTL_250.v = DTL_250;
      CreepMovement.DTL_275.v = DTL_275;
      CreepMovement.DTL_300.v = DTL_300;

      // Redraws before base.ValueChanged runs.
      CalcGraph();
    }
    base.ValueChanged(entry, prevVal, save);
  }

  #endregion

  #region Graph

  /// <summary>
  /// Scans Creep1 and then Creep2 points of visible rows. Time must be positive, which keeps points
  /// off the log-scaled x axis where log10 is undefined, and a blank creep text skips the point.
  /// </summary>
  public RMinMax GetMinMax()
  {
    var mM = new RMinMax();
    mM.Init();

    V3[] pnts = DataList.Items.Where(a => a.CanShow && (a as SnapTest_CreepRate_Data).Time.v > 0 && (a as SnapTest_CreepRate_Data).Creep1.vStr.IsNotEmpty()).Select(a => new V3((a as SnapTest_CreepRate_Data).Time.v, (a as SnapTest_CreepRate_Data).Creep1.v, 0)).ToArray();

    foreach (var p in pnts)
    {
      mM.ClampMinMax(p);
    }

    pnts = DataList.Items.Where(a => a.CanShow && (a as SnapTest_CreepRate_Data).Time.v > 0 && (a as SnapTest_CreepRate_Data).Creep2.vStr.IsNotEmpty()).Select(a => new V3((a as SnapTest_CreepRate_Data).Time.v, (a as SnapTest_CreepRate_Data).Creep2.v, 0)).ToArray();

    foreach (var p in pnts)
    {
      mM.ClampMinMax(p);
    }

    return mM;
  }

  public override void CalcAxis()
  {
    if (!IsSelected()) return;

    // World-space rectangle of the plot area; CalcGraph places the legend below minw.y and the
    // title above maxw.y from these same values.
    Axes.minw = new V3(-7, -9, -0.2f);
    Axes.maxw = new V3(8, 6, -0.2f);

    var mm = GetMinMax();
    Axes.minv = mm.Min;
    Axes.maxv = mm.Max;
    // Sets the x axis to a log10 scale.
    Axes.IsLog10.x = 1;

    Axes.xTitle = "Time";
    Axes.xUnit = "min";
    Axes.yTitle = "Creep Rate";
    // The y unit is found from the SI unit mm/min, in the current unit system.
    Axes.yUnit = U.GetUnitFromSI("mm/min");

    Axes.Calc_XYAxis(this);
  }

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);

    if (selected && TestData != null)
    {
      TestData.CalcGraph();
      TestData.Calc();
      // Forces the saved path of ValueChanged so row visibility and the creep movement ticks are
      // refreshed on selection.
      ValueChanged(null, null, true);
    }

    // Runs on deselection too, where it only hides the drawn objects.
    CalcGraph();
  }

  public void CalcGraph()
  {
    var isSelected = IsSelected();

    if (isSelected)
    {
      CalcAxis();

      var lineI = 0;
      var lineJ = 0;
      // Shared thickness for lines and sphere size.
      var weight = 0.25f;
      foreach (var item in legendTexts)
      {
        Destroy(item.gameObject);
      }
      legendTexts.Clear();

      var p = V3.zero;
      V2[] pnts;
      var legendItemI = 0;

      // count is one more than the number of times time fails to increase in the Creep1 series.
      // Before D2 is drawn it is set to the number of D1 legend entries, which the D2 legend uses
      // to restart label numbering. For example, Creep1 rows at 1,2,5,1,2,5
      // min give count 2.
      var count = 1;

      // Drawing order follows row order, so a run break is wherever a row's time is not after the
      // row before it.
      pnts = DataList.Items.Where(a => a.CanShow && (a as SnapTest_CreepRate_Data).Creep1.vStr.IsNotEmpty() && (a as SnapTest_CreepRate_Data).Time.v > 0).Select(a => new V2((a as SnapTest_CreepRate_Data).Time.v, (a as SnapTest_CreepRate_Data).Creep1.v)).ToArray();

      for (var i = 1; i < pnts.Length; i++)
      {
        var p0 = (Axes.ToGlobalXY(pnts[i - 1]).ToV3XY - V3.ZAxis * 0.05f);
        var p1 = (Axes.ToGlobalXY(pnts[i]).ToV3XY - V3.ZAxis * 0.05f);

        if (p1.x <= p0.x)
        {
          count += 1;
        }
      }

      var textSize = RTab.Pkg.panelTextHeight * 0.75f;

      var hue = 0.0f;

      // Pass 0 draws Creep1 labelled D1 and pass 1 draws Creep2 labelled D2; legendItemI carries
      // on across both passes so D2 entries follow D1 entries in the legend.
      for (var j = 0; j < 2; j++)
      {
        if (j == 1) count = legendItemI;

        if (j == 0)
        {
          pnts = DataList.Items.Where(a => a.CanShow && (a as SnapTest_CreepRate_Data).Creep1.vStr.IsNotEmpty() && (a as SnapTest_CreepRate_Data).Time.v > 0).Select(a => new V2((a as SnapTest_CreepRate_Data).Time.v, (a as SnapTest_CreepRate_Data).Creep1.v)).ToArray();
        }
        else
        {
          pnts = DataList.Items.Where(a => a.CanShow && (a as SnapTest_CreepRate_Data).Creep2.vStr.IsNotEmpty() && (a as SnapTest_CreepRate_Data).Time.v > 0).Select(a => new V2((a as SnapTest_CreepRate_Data).Time.v, (a as SnapTest_CreepRate_Data).Creep2.v)).ToArray();
        }

        // A series with fewer than two points draws nothing, not even a legend entry.
        if (pnts.Length > 1)
        {
          var color = RColor.PaletteColor(ERPalette.Rainbow, hue);

          // Legend columns each hold four entries. Column k starts at x = 15*(k+1)/4 - 9, which is
          // -5.25 for the first column, and 1.5 below the plot. A series starts at the row of the
          // entry before it, so its entries go on below the earlier ones.
          p = new V3((Axes.maxw.x - Axes.minw.x) * (legendItemI / 4 + 1) / 4 + Axes.minw.x - 2, Axes.minw.y - 1.5f - 0.5f * (legendItemI % 4 == 0 ? 0 : legendItemI % 4 - 1), -0.2f);
          var pEnd = p + V3.XAxis * 1;
          if (lineI == lines.Count)
          {
            lines.Add(null);
          }

          // This line and sphere use the colour before hue is advanced, so where there are labels
          // they lie under the swatch of the entry before, or of the column's first entry.
          lines[lineI] = RTab.Pkg.DrawLine(lines[lineI++], transform, p, pEnd, weight, color, 0);

          if (lineJ == linePnts.Count)
          {
            linePnts.Add(null);
          }
          linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, (p + pEnd) / 2, weight, color, 10);
          lineJ++;

          // Labels of visible rows in row order; the k-th run of a series takes the k-th label.
          var labels = DataList.Items.Where(a => a.CanShow && (a as SnapTest_CreepRate_Data).LI.v.IsNotEmpty()).Select(a => (a as SnapTest_CreepRate_Data).LI.v)
            .ToArray();
          if (labels.Length > 0)
          {
            // Marks the run's second point; its first point gets a sphere in the segment loop when
            // i is 1.
            var lp = Axes.ToGlobalXY(pnts[1]).ToV3XY - V3.ZAxis * 0.05f;

            // Entry 0, 4, 8 and so on start a new column at its top row; other entries step 0.5
            // down from the previous slot held in p.
            if (legendItemI % 4 == 0)
            {
              p = new V3((Axes.maxw.x - Axes.minw.x) * (legendItemI / 4 + 1) / 4 + Axes.minw.x - 2, Axes.minw.y - 1.5f, -0.2f);
              pEnd = p + V3.XAxis * 1;
            }
            else
            {
              p.v.y -= 0.5f;
              pEnd.v.y -= 0.5f;
            }
            // Each legend entry advances the hue by 1/14, so the swatch and the run after it share
            // the new colour.
            hue += 1.0f / 14.0f;
            color = RColor.PaletteColor(ERPalette.Rainbow, hue);

            if (lineI == lines.Count)
            {
              lines.Add(null);
            }
            lines[lineI] = RTab.Pkg.DrawLine(lines[lineI++], transform, p, pEnd, weight, color, 0);

            if (lineJ == linePnts.Count)
            {
              linePnts.Add(null);
            }
            linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, (p + pEnd) / 2, weight, color, 10);
            lineJ++;

            // For D2 the index counts from the first D2 entry. For example, with three D1 entries
            // count is 3, and the first D2 entry at legendItemI 3 uses label 0.
            legendTexts.Add(new RText3D(Axes.gameObject, pEnd + V3.XAxis * 0.1f, labels[j == 0 ? legendItemI : legendItemI - count] + (j == 0 ? ", D1" : ", D2"), textSize, TextAnchor.MiddleLeft));
            legendItemI++;

            if (lineJ == linePnts.Count)
            {
              linePnts.Add(null);
            }

            linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, lp, weight, color, 10);
            lineJ++;
          }

          for (var i = 1; i < pnts.Length; i++)
          {
            var p0 = (Axes.ToGlobalXY(pnts[i - 1]).ToV3XY - V3.ZAxis * 0.05f);
            var p1 = (Axes.ToGlobalXY(pnts[i]).ToV3XY - V3.ZAxis * 0.05f);

            // A rising x joins the two points; a non-rising x starts a new run with no line
            // between p0 and p1.
            if (p1.x > p0.x)
            {
              if (lineI == lines.Count)
              {
                lines.Add(null);
              }
              lines[lineI] = RTab.Pkg.DrawLine(lines[lineI++], transform, p0, p1, weight, color, 0);

              if (i == 1)
              {
                if (lineJ == linePnts.Count)
                {
                  linePnts.Add(null);
                }
                linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, p0, weight, color, 10);
                lineJ++;
              }
              if (lineJ == linePnts.Count)
              {
                linePnts.Add(null);
              }
              linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, p1, weight, color, 10);
              lineJ++;
            }
            else
            {
              // Same legend slot step as for the first entry of the series.
              if (legendItemI % 4 == 0)
              {
                p = new V3((Axes.maxw.x - Axes.minw.x) * (legendItemI / 4 + 1) / 4 + Axes.minw.x - 2, Axes.minw.y - 1.5f, -0.2f);
                pEnd = p + V3.XAxis * 1;
              }
              else
              {
                p.v.y -= 0.5f;
                pEnd.v.y -= 0.5f;
              }
              hue += 1.0f / 14.0f;
              color = RColor.PaletteColor(ERPalette.Rainbow, hue);

              if (lineI == lines.Count)
              {
                lines.Add(null);
              }
              lines[lineI] = RTab.Pkg.DrawLine(lines[lineI++], transform, p, pEnd, weight, color, 0);

              if (lineJ == linePnts.Count)
              {
                linePnts.Add(null);
              }
              linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, (p + pEnd) / 2, weight, color, 10);
              lineJ++;

              // The label index is the running legend count (restarted for D2), so labels must appear in the same
              // order as the segment breaks.
              var labelI = j == 0 ? legendItemI : legendItemI - count;
              // Runs beyond the label count still get a swatch and a new colour, but no text.
              if (labelI < labels.Length) legendTexts.Add(new RText3D(Axes.gameObject, pEnd + V3.XAxis * 0.1f, labels[labelI] + (j == 0 ? ", D1" : ", D2"), textSize, TextAnchor.MiddleLeft));
              legendItemI++;

              if (lineJ == linePnts.Count)
              {
                linePnts.Add(null);
              }
              // First point of the new run, in its colour.
              linePnts[lineJ] = RTab.Pkg.DrawSphere(linePnts[lineJ], transform, p1, weight, color, 10);
              lineJ++;
            }
          }
        }
      }

      p = new V3((Axes.minw.x + Axes.maxw.x) / 2, Axes.maxw.y + 0.1f, -0.2f);
      // The title is kept in legendTexts so the next redraw destroys it with the legend.
      legendTexts.Add(new RText3D(Axes.gameObject, p, (TestBase.Design.isProofTest ? "Proof" : "Verification") + " Test - Creep Rate vs. Time", textSize * 2, TextAnchor.LowerCenter));
      // Trims pool objects not reused on this redraw, from the end so removal keeps lower indexes
      // valid.
      for (var i = lines.Count - 1; i >= lineI; i--)
      {
        Destroy(lines[i]);
        lines.RemoveAt(i);
      }

      for (var i = linePnts.Count - 1; i >= lineJ; i--)
      {
        Destroy(linePnts[i]);
        linePnts.RemoveAt(i);
      }
    }

    // Shows or hides every drawn object to match the selection.
    if (legendTexts != null) foreach (var item in legendTexts) if (item != null) item.gameObject.Active(isSelected);

    if (lines != null) foreach (var item in lines) if (item != null && item.gameObject != null) item.gameObject.Active(isSelected);

    if (linePnts != null) foreach (var item in linePnts) if (item != null && item.gameObject != null) item.gameObject.Active(isSelected);
  }

  public override void DrawGui2()
  {
    base.DrawGui2();

    var isSelected = IsSelected();
    if (!isSelected) return;

    var e = RTab.Pkg.currentEvent;
    if (e != null)
    {
      var cam = RTab.Pkg.cameraPanelView.GetComponent<Camera>();
      var mousePos = e.mousePosition;
      // GUI mouse y runs down from the top while screen y runs up, so it is flipped before the ray
      // is cast.
      mousePos.y = cam.pixelHeight - mousePos.y;
      var ray = cam.ScreenPointToRay(mousePos);
      RaycastHit hit;
      // Only colliders on the panel layer are tested.
      bool isHit = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer);
      var hitPnt = isHit ? new V2(hit.point.x, hit.point.y) : V2.Empty;

      // With a GUI control hot, the status line is left unchanged.
      if (GUIUtility.hotControl == 0 && isHit)
      {
        if (hitPnt.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY))
        {
          var mPos = Axes.ToLocalXY(hitPnt);
          // Shows the rate in both units: in SI mode 2.54 mm/min also reads as 0.1 in/min, and in
          // US mode 0.1 in/min also reads as 2.54 mm/min.
          var str = U.IsSI ? mPos.x + " min, " + mPos.y + " mm/min, " + mPos.y / 25.4f + " in/min" : mPos.x + " min, " + mPos.y + " in/min, " + mPos.y * 25.4f + " mm/min";
          RBase.Status(str);
        }
        else
        {
          RBase.Status("");
        }
      }
    }

  }

  #endregion

  #region Conversions

  public override void ConvertToSI()
  {
    base.ConvertToSI();

    ConversionChanged();
  }

  public override void ConvertToUS()
  {
    base.ConvertToUS();

    ConversionChanged();
  }

  void ConversionChanged()
  {
    // Test data is recalculated before any axis or graph is redrawn in the new units.
    TestData.Calc();
    TestData.CalcAxis();
    TestData.CalcGraph();
    CalcAxis();
    CalcGraph();

    CreepMovement.CalcAxis();
    CreepMovement.CalcGraph();
  }

  System.Collections.IEnumerator ConversionChanged_Coroutine()
  {

    // As an iterator, this does nothing until it is enumerated, for example through
    // StartCoroutine, and then sets the selected tab index to 2 before waiting for the end of the
    // frame.
    TestData.Calc();
    RTab.Pkg.selectedTabI = 2;
    yield return new WaitForEndOfFrame();
  }
  #endregion
}
