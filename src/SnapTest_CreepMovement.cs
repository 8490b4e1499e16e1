/*
 * Draws a chart of creep movement against time for a load test tab. Each gauge row in DataList
 * holds a stage label, a time and two gauge readings, Creep1 and Creep2, labelled D1 and D2. Seven
 * tick boxes choose which load stages are plotted. A stage's tick box is offered only when a row
 * with its label exists and every earlier stage's tick box is offered too. A saved change
 * re-filters rows through CanShow, copies the tick states into CreepRate and calls CalcGraph,
 * which sets the axes from GetMinMax and redraws lines, point spheres and legend. Line and sphere
 * objects are kept in lists and reused between redraws, and all of them are hidden while the tab
 * is not selected.
 */
using System.Collections.Generic;
using System.Linq;
using System;

using UnityEngine;

using LorriMex;

/// Snap test
[Serializable]
[RAtt(ERAtt.Name, "Creep Movement", ERAtt.Description, "Creep movement vs time plot")]
public partial class SnapTest_CreepMovement : RTab
{
	/// Points
	V2s pnts;

    /// Creep movement at 1.50 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "1.50 DTL", ERAtt.Description, "Show creep movement at 1.50 DTL", ERAtt.ShowIf, "Show_DTL_150", true, ERAtt.Val, true )]
    public REntryBool DTL_150;
    /// Creep movement at 1.75 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "1.75 DTL", ERAtt.Description, "Show creep movement at 1.75 DTL", ERAtt.ShowIf, "Show_DTL_175", true )]
    public REntryBool DTL_175;
    /// Creep movement at 2.00 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.00 DTL", ERAtt.Description, "Show creep movement at 2.00 DTL", ERAtt.ShowIf, "Show_DTL_200", true )]
    public REntryBool DTL_200;
    /// Creep movement at 2.25 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.25 DTL", ERAtt.Description, "Show creep movement at 2.25 DTL", ERAtt.ShowIf, "Show_DTL_225", true )]
    public REntryBool DTL_225;
    /// Creep movement at 2.50 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.50 DTL", ERAtt.Description, "Show creep movement at 2.50 DTL", ERAtt.ShowIf, "Show_DTL_250", true )]
    public REntryBool DTL_250;
    /// Creep movement at 2.75 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "2.75 DTL", ERAtt.Description, "Show creep movement at 2.75 DTL", ERAtt.ShowIf, "Show_DTL_275", true )]
    public REntryBool DTL_275;
    /// Creep movement at 3.00 DTL
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "3.00 DTL", ERAtt.Description, "Show creep movement at 3.00 DTL", ERAtt.ShowIf, "Show_DTL_300", true )]
    public REntryBool DTL_300;

	/// Gauge reading list
	[RAtt(ERAtt.Name, "Gauge Data", ERAtt.Description, "Gauge readings for load tests", ERAtt.CanAddItems, false )]
	public REntryList DataList;

	/// Gauge reading lines
	List<GameObject> lines = new List<GameObject>();
	/// Data point lines
	List<GameObject> linePnts = new List<GameObject>();

	/// Legend texts
	List<RText3D> legendTexts = new List<RText3D>();

}

/// Data
public partial class SnapTest_CreepMovement
{
	/// Snap test
	public SnapTest SnapTest { get { return TestBase.ParentTab as SnapTest; } }
	/// Test base
	public SnapTest_TestBase TestBase { get { return ParentTab as SnapTest_TestBase; } }
	/// Design
	public SnapTest_Design Design { get { return TestBase == null ? null : TestBase.Design; } }
	/// Test data
	public SnapTest_TestData TestData { get { return TestBase == null ? null : TestBase.TestData; } }
	/// Creep rate
	public SnapTest_CreepRate CreepRate { get { return TestBase == null ? null : TestBase.CreepRate; } }

    /// Should DTL_150 show
    public bool Show_DTL_150 { get { return (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "1.50 DTL")) != null; } }
    /// Should DTL_175 show
    public bool Show_DTL_175 { get { return Show_DTL_150 && (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "1.75 DTL")) != null; } }
    /// Should DTL_200 show
    public bool Show_DTL_200 { get { return Show_DTL_175 && (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "2.00 DTL")) != null; } }
    /// Should DTL_225 show
    public bool Show_DTL_225 { get { return Show_DTL_200 && (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "2.25 DTL")) != null; } }
    /// Should DTL_250 show
    public bool Show_DTL_250 { get { return Show_DTL_225 && (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "2.50 DTL")) != null; } }
    /// Should DTL_275 show
    public bool Show_DTL_275 { get { return Show_DTL_250 && (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "2.75 DTL")) != null; } }
    /// Should DTL_300 show
    public bool Show_DTL_300 { get { return Show_DTL_275 && (DataList.Items.FirstOrDefault(a => (a as SnapTest_CreepMovement_Data).LI.v == "3.00 DTL")) != null; } }
    /// Data at row i
    public SnapTest_CreepMovement_Data data(int i) { return (DataList.Items[i] as SnapTest_CreepMovement_Data); }
}

/// Data
public partial class SnapTest_CreepMovement
{
    /// Value changed
    public override void ValueChanged(REntry entry = null, System.Object prevVal = null, bool save = false)
    {
        // A tick box reports its change without the save flag; it takes effect as a saved change.
        save |= !InStartGui && entry is REntryBool;
        // Filtering, copying to CreepRate and redrawing happen only on a saved change, while every
        // call still reaches the base method at the end.
        if (save == true)
        {
            // Show only items of the selected loads
            var show = true;
            // show is declared outside the loop, so a row with an empty label keeps the verdict of
            // the nearest labelled row above it, and rows before any label stay shown. Example:
            // labels "1.50 DTL", "", "1.75 DTL", "" with only 1.50 ticked give shown, shown,
            // hidden, hidden.
            for ( var k = 0; k < DataList.Length; k++ )
            {
                var item = data(k);
                if ( item.LI.v.IsNotEmpty() )
                {
                    show = false;
                    // A labelled row is shown when one branch matches: that stage's Show_ property
                    // holds, its tick box is on and its Name equals the label. A label that
                    // matches no ticked stage hides the row.
                    if (Show_DTL_150 && DTL_150 && DTL_150.Name == item.LI.v) { show = true; }
                    else if (Show_DTL_175 && DTL_175 && DTL_175.Name == item.LI.v) { show = true; }
                    else if (Show_DTL_200 && DTL_200 && DTL_200.Name == item.LI.v) { show = true; }
                    else if (Show_DTL_225 && DTL_225 && DTL_225.Name == item.LI.v) { show = true; }
                    else if (Show_DTL_250 && DTL_250 && DTL_250.Name == item.LI.v) { show = true; }
                    else if (Show_DTL_275 && DTL_275 && DTL_275.Name == item.LI.v) { show = true; }
                    else if (Show_DTL_300 && DTL_300 && DTL_300.Name == item.LI.v) { show = true; }
                }

                // Apply the show flag
                item.CanShow = show;
            }

			// Save
			CreepRate.DTL_150.v = DTL_150;
			// Together with the line above, each of the seven tick box states is copied to the
			// entry of the same stage on CreepRate.
			CreepRate.DTL_175.v = DTL_175;
			CreepRate.DTL_200.v = DTL_200;
			CreepRate.DTL_225.v = DTL_225;
			CreepRate.DTL_250.v = DTL_250;
			CreepRate.DTL_275.v = DTL_275;
			CreepRate.DTL_300.v = DTL_300;

            // Create graph
            CalcGraph();
        }

        // Call base
        base.ValueChanged(entry, prevVal, save);
    }
}

/// Data
public partial class SnapTest_CreepMovement
{
	/// Get
	public RMinMax GetMinMax()
	{
		// Get min/max
		var minMax = new RMinMax();
		// The range is reset by Init and then widened one reading at a time by ClampMinMax.
		minMax.Init();
		// Only shown rows with a positive time and a non-empty D1 entry count, which is the same
		// filter CalcGraph uses for the D1 series. The time must be above zero because CalcAxis
		// puts time on a log10 scale.
		var ress = DataList.Items.Where(a => a.CanShow == true && (a as SnapTest_CreepMovement_Data).Time.v > 0 && (a as SnapTest_CreepMovement_Data).Creep1.vStr.IsNotEmpty()).Select(a => new V3((a as SnapTest_CreepMovement_Data).Time.v, (a as SnapTest_CreepMovement_Data).Creep1.v, 0)).ToArray();
		foreach (var res in ress) { minMax.ClampMinMax(res); }
		// The D2 readings widen the same range, so one y axis holds both gauges; z is always 0.
		ress = DataList.Items.Where(a => a.CanShow == true && (a as SnapTest_CreepMovement_Data).Time.v > 0 && (a as SnapTest_CreepMovement_Data).Creep2.vStr.IsNotEmpty()).Select(a => new V3((a as SnapTest_CreepMovement_Data).Time.v, (a as SnapTest_CreepMovement_Data).Creep2.v, 0)).ToArray();
		foreach (var res in ress) { minMax.ClampMinMax(res); }
		
		// Return
		return minMax;
	}
}

/// Data
public partial class SnapTest_CreepMovement
{
    /// Calc axes
    public override void CalcAxis()
    {
		// Axes are computed only for the selected tab.
		if ( IsSelected() == false ) { return; }

		// Calc axis
	    Axes.minw = new V3(-7f, -9f, -0.2f);
	    // The plot area spans x from -7 to 8 and y from -9 to 6 in panel world units. CalcGraph
	    // places the legend below minw.y and the title above maxw.y from these values.
	    Axes.maxw = new V3(8f, 6f, -0.2f);
		var minMax = GetMinMax();
	    // The value range comes from the shown readings through GetMinMax, and Calc_XYAxis then
	    // builds the axes from all settings made here.
	    Axes.minv = minMax.Min;
	    Axes.maxv = minMax.Max;
        // Time is drawn on a log10 scale, which is why GetMinMax and CalcGraph skip rows whose
        // time is not above zero.
        Axes.IsLog10.x = 1;
	    Axes.xTitle = "Time";
		Axes.xUnit = "min";
	    Axes.yTitle = "Creep Movement";
		// The y unit is taken from U.GetUnitFromSI on each call, so a unit change appears after
		// the redraw that ConvertToSI and ConvertToUS trigger.
		Axes.yUnit = U.GetUnitFromSI("mm");
		
	    // Call base
        Axes.Calc_XYAxis(this);
	}

	/// Selection changed
	public override void SelectionChanged(bool selected)
	{
		// Call base
		base.SelectionChanged(selected);

		// Selected
		if ( selected == true && TestData != null )
		{
			// Calc
			TestData.CalcGraph();
			// On selection the test data is recalculated first, and ValueChanged with save set
			// then re-filters rows, copies the tick states and draws the graph.
			TestData.Calc();
			
			// Set value
			ValueChanged( null, null, true );
		}
		
		// Calc graph
		CalcGraph();
	}

	/// Create graph
	public void CalcGraph()
	{
		// Get line objects
		var isSelected = IsSelected();
		// CalcGraph also runs on deselection. Drawing is skipped then, and only the activation at
		// the end runs, which hides everything.
		if ( isSelected == true )
		{
			// Calc
            CalcAxis();

			// Create graph
			var lineCount = 0;
			// lineCount and linePntCount count the pool slots used in this pass, and any slots
			// past them are destroyed at the end.
			var linePntCount = 0;
			var linewidth = 0.25f;
			var legendPos = default(V3);
            
			// Create legend
            foreach (var legendText in legendTexts ) { GameObject.Destroy(legendText.gameObject); }
            // Legend texts are not pooled: each pass destroys and rebuilds all of them.
            legendTexts.Clear();
            var itemCount = 0;
            var pnts = DataList.Items.Where( a => a.CanShow == true && (a as SnapTest_CreepMovement_Data).Creep1.vStr.IsNotEmpty() && (a as SnapTest_CreepMovement_Data).Time.v > 0 ).Select( a => new V2((a as SnapTest_CreepMovement_Data).Time.v, (a as SnapTest_CreepMovement_Data).Creep1.v ) ).ToArray();
            // d1RunCount counts the runs of the D1 series: one, plus one for each step where a
            // point does not lie to the right of the one before it. The drawing loop below treats
            // such a step as the start of a new stage. Example: times 1, 2, 5, 1, 3 give two runs,
            // and fewer than two points give zero.
            var d1RunCount = 1;
            for (var j = 1; j < pnts.Count(); j++)
            {
                var p1 = Axes.ToGlobalXY(pnts[j - 1]).ToV3XY - V3.ZAxis * 0.05f;
                var p2 = Axes.ToGlobalXY(pnts[j]).ToV3XY - V3.ZAxis * 0.05f;
                if ( p2.x <= p1.x ) { d1RunCount++; }
            }
            if ( pnts.Length < 2 ) { d1RunCount = 0; }
			// Legend labels are three quarters of the panel text height, and the title uses three
			// times that size.
			var textSize = Pkg.panelTextHeight * 0.75f;
            // colorCurve is the position on the rainbow palette and grows by 1/14 for each new
            // legend entry, so the fourteenth entry reaches 1.
            var colorCurve = 0f;
            // Pass 0 draws the D1 readings (Creep1) and pass 1 the D2 readings (Creep2) with the
            // same row filter. itemCount and colorCurve carry over from pass 0 into pass 1.
            for ( var jj = 0; jj < 2; jj++ )
            {
                // pnts is rebuilt at the start of each pass, and in pass 0 it holds the same
                // points used for d1RunCount.
                if ( jj == 0 ) { pnts = DataList.Items.Where(a => a.CanShow == true && (a as SnapTest_CreepMovement_Data).Creep1.vStr.IsNotEmpty() && (a as SnapTest_CreepMovement_Data).Time.v > 0).Select(a => new V2((a as SnapTest_CreepMovement_Data).Time.v, (a as SnapTest_CreepMovement_Data).Creep1.v)).ToArray(); }
                else { pnts = DataList.Items.Where(a => a.CanShow == true && (a as SnapTest_CreepMovement_Data).Creep2.vStr.IsNotEmpty() && (a as SnapTest_CreepMovement_Data).Time.v > 0).Select(a => new V2((a as SnapTest_CreepMovement_Data).Time.v, (a as SnapTest_CreepMovement_Data).Creep2.v)).ToArray(); }
                // A series with fewer than two points draws nothing and adds no legend entry.
                if ( pnts.Length > 1 ) 
                {
                    // This colour is the one of the latest legend entry, or the palette start in
                    // pass 0. When itemCount is a multiple of four, the line and sphere drawn with
                    // it sit at the slot the next block then draws over.
                    var color = RColor.PaletteColor(ERPalette.Rainbow, colorCurve, 1);
                    // Legend slots fill columns of four. Column c = itemCount / 4 sits at minw.x -
                    // 2 + width * (c + 1) / 4. With minw.x = -7 and maxw.x = 8, column 0 starts at
                    // x = -5.25 and column 1 at x = -1.5. A series starts at the row of the slot
                    // before it, so its stages go on below the earlier ones.
                    legendPos = new V3(((Axes.maxw.x - Axes.minw.x) * ((itemCount / 4) + 1) / 4) + Axes.minw.x - 2, Axes.minw.y - 1.5f - 0.5f * (itemCount % 4 == 0 ? 0 : itemCount % 4 - 1), -0.2f);
                    var legendPos2 = legendPos + V3.XAxis * 1f;
                    // A pool slot is added as null when first needed. Pkg.DrawLine receives the
                    // slot's previous object and its result is stored back, so objects carry over
                    // between redraws.
                    if ( lineCount == lines.Count ) { lines.Add(null); }
                    lines[lineCount] = Pkg.DrawLine(lines[lineCount], transform, legendPos, legendPos2, linewidth, color, 0);
                    lineCount++;
                    if ( linePntCount == linePnts.Count ) { linePnts.Add(null); }
                    linePnts[linePntCount] = Pkg.DrawSphere(linePnts[linePntCount], transform, (legendPos + legendPos2) / 2f, linewidth, color, 10);
                    linePntCount++;
				
                    // items lists the labels of shown, labelled rows in list order, and the legend
                    // picks its text from it by itemCount.
                    var items = DataList.Items.Where(a => a.CanShow == true && (a as SnapTest_CreepMovement_Data).LI.v.IsNotEmpty()).Select(a => (a as SnapTest_CreepMovement_Data).LI.v).ToArray();
                    if (items.Length > 0)
                    {
                        // The first legend entry of the series also places a sphere at the second
                        // data point, pnts[1].
                        var pnt = Axes.ToGlobalXY(pnts[1]).ToV3XY - V3.ZAxis * 0.05f;
                        // A multiple of four starts a new column at its top row; otherwise the
                        // slot moves 0.5 down from the position set above. Example: itemCount 5
                        // gives column 1 at y = -10.5 above, then -11.0 here, the second row.
                        if (itemCount % 4 == 0) 
                        { 
                            legendPos = new V3(((Axes.maxw.x - Axes.minw.x) * ( (itemCount / 4) + 1) / 4) + Axes.minw.x - 2, Axes.minw.y - 1.5f, -0.2f); 
                            legendPos2 = legendPos + V3.XAxis * 1f;
                        } 
                        else 
                        { 
                            legendPos.v.y -= 0.5f;
                            legendPos2.v.y -= 0.5f;
                        }
                        // Each new legend entry moves 1/14 along the rainbow palette, so entries
                        // differ in colour.
                        colorCurve += 1f / 14f;
                        color = RColor.PaletteColor(ERPalette.Rainbow, colorCurve, 1);
                        if ( lineCount == lines.Count ) { lines.Add(null); }
                        lines[lineCount] = Pkg.DrawLine(lines[lineCount], transform, legendPos, legendPos2, linewidth, color, 0);
                        lineCount++;
                        if ( linePntCount == linePnts.Count ) { linePnts.Add(null); }
                        linePnts[linePntCount] = Pkg.DrawSphere(linePnts[linePntCount], transform, (legendPos + legendPos2) / 2f, linewidth, color, 10);
                        linePntCount++;
                        // The D2 pass reuses the label list from its start, so subtracting d1RunCount
                        // (the number of load-stage breaks in the D1 series plus one) steps back
                        // to the first stage's label. This holds only when both gauges have
                        // readings at the same stages.
                        legendTexts.Add(new RText3D(Axes.gameObject, legendPos2 + V3.XAxis * 0.1f, items[jj == 0 ? itemCount : itemCount - d1RunCount] + (jj == 0 ? ", D1" : ", D2"), textSize, TextAnchor.MiddleLeft));
                        // itemCount counts legend entries across both passes and sets the slot and
                        // label of the next one.
                        itemCount++;
                        if ( linePntCount == linePnts.Count ) { linePnts.Add(null); }
                        linePnts[linePntCount] = Pkg.DrawSphere(linePnts[linePntCount], transform, pnt, linewidth, color, 10);
                        linePntCount++;
                    }

                    // Draw
				    for (var j = 1; j < pnts.Count(); j++)
				    {
                        var p1 = Axes.ToGlobalXY( pnts[j-1] ).ToV3XY - V3.ZAxis * 0.05f;
					    var p2 = Axes.ToGlobalXY( pnts[j] ).ToV3XY - V3.ZAxis * 0.05f;
					    
                        // A point to the right of the previous one continues the current run.
                        // Otherwise the series has gone back in time, and a new run with its own
                        // legend entry starts, with no segment joining the two runs.
                        if ( p2.x > p1.x )
                        {
                            if ( lineCount == lines.Count ) { lines.Add(null); }
					        lines[lineCount] = Pkg.DrawLine( lines[lineCount], transform, p1, p2, linewidth, color, 0 );
                            lineCount++;
					        // The first point of the series gets its sphere only at j == 1, while
					        // later run starts get theirs in the else branch.
					        if (j == 1) { if ( linePntCount == linePnts.Count ) { linePnts.Add(null); } linePnts[linePntCount] = Pkg.DrawSphere( linePnts[linePntCount], transform, p1, linewidth, color, 10 ); linePntCount++; }
                            if ( linePntCount == linePnts.Count ) { linePnts.Add(null); }
					        linePnts[linePntCount] = Pkg.DrawSphere( linePnts[linePntCount], transform, p2, linewidth, color, 10 );
					        linePntCount++;
                        }
                        else
                        {
                            if (itemCount % 4 == 0) 
                            { 
						        legendPos = new V3(((Axes.maxw.x - Axes.minw.x) * ( (itemCount / 4) + 1) / 4) + Axes.minw.x - 2, Axes.minw.y - 1.5f, -0.2f); 
						        legendPos2 = legendPos + V3.XAxis * 1f;
                            } 
                            else 
                            { 
						        legendPos.v.y -= 0.5f;
						        legendPos2.v.y -= 0.5f;
                            }
                            colorCurve += 1f / 14f;
					        color = RColor.PaletteColor(ERPalette.Rainbow, colorCurve, 1);
                            if ( lineCount == lines.Count ) { lines.Add(null); }
                            lines[lineCount] = Pkg.DrawLine(lines[lineCount], transform, legendPos, legendPos2, linewidth, color, 0);
                            lineCount++;
                            if ( linePntCount == linePnts.Count ) { linePnts.Add(null); }
                            linePnts[linePntCount] = Pkg.DrawSphere(linePnts[linePntCount], transform, (legendPos + legendPos2) / 2f, linewidth, color, 10);
                            linePntCount++;
                            // ElementAtOrDefault returns null when the index is outside items, and
                            // the label then reads only ", D1" or ", D2".
                            legendTexts.Add(new RText3D(Axes.gameObject, legendPos2 + V3.XAxis * 0.1f, items.ElementAtOrDefault(jj == 0 ? itemCount : itemCount - d1RunCount) + (jj == 0 ? ", D1" : ", D2"), textSize, TextAnchor.MiddleLeft));
                            itemCount++;
                            if ( linePntCount == linePnts.Count ) { linePnts.Add(null); }
                            // This sphere marks the first point of the new run, and its segment is
                            // drawn on the next step if the following point lies to the right.
                            linePnts[linePntCount] = Pkg.DrawSphere(linePnts[linePntCount], transform, p2, linewidth, color, 10);
                            linePntCount++;
                        }
				    }
                }
            }
            // The title is centred over the plot, 0.1 above its top edge, and names the test kind
            // from Design.isProofTest.
            legendPos = new V3((Axes.minw.x + Axes.maxw.x) / 2f, Axes.maxw.y + 0.1f, -0.2f);
            legendTexts.Add(new RText3D(Axes.gameObject, legendPos, (TestBase.Design.isProofTest ? "Proof" : "Verification") + " Test - Creep vs. Time", textSize * 3, TextAnchor.LowerCenter));

	        // Destroy the remainder
	        for ( var j = lines.Count - 1; j >= lineCount; j-- ) { GameObject.Destroy(lines[j]); lines.RemoveAt(j); }
	        // Pool entries beyond the counts used in this pass are destroyed and removed from the
	        // end backwards, so RemoveAt does not shift indices still to be visited.
	        for ( var j = linePnts.Count - 1; j >= linePntCount; j-- ) { GameObject.Destroy(linePnts[j]); linePnts.RemoveAt(j); }

		}

		// Active
		if ( legendTexts != null ) { foreach (var legendText in legendTexts) { if ( legendText != null ) { legendText.gameObject.Active( isSelected ); } } }
        // Activation follows isSelected, so after deselection the objects from the last draw stay
        // in place but hidden; the null checks skip entries that are missing.
        if ( lines != null ) { foreach (var line in lines) { if ( line != null && line.gameObject != null ) { line.gameObject.Active( isSelected ); } } }
		if ( linePnts != null ) { foreach (var pnt in linePnts) { if ( pnt != null && pnt.gameObject != null ) { pnt.gameObject.Active( isSelected ); } } }
	}
}

/// Input
public partial class SnapTest_CreepMovement
{
	/// Draw gui
	public override void DrawGui2()
	{
		// Call base
		base.DrawGui2();
		// Status output is produced only for the selected tab, while base.DrawGui2 runs in every
		// case.
		if (IsSelected() == false) { return; }

		// Status
		var e = Pkg.currentEvent;
		if (e != null)
		{            
			// Camera
			var cam = Pkg.cameraPanelView.GetComponent<Camera>();
			var mousePos = e.mousePosition;
			// The GUI event position counts y from the top and ScreenPointToRay counts from the
			// bottom, so y is flipped using the camera's pixel height.
			mousePos.y = cam.pixelHeight - mousePos.y;
			var ray = cam.ScreenPointToRay(mousePos);
			RaycastHit hitInfo;
			// The ray tests only colliders on the panel layer, selected by the bit mask 1 <<
			// panelLayer, at any distance.
			var isHit = Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 1 << RPackage.panelLayer);
			var hitPnt = isHit == true ? new V2(hitInfo.point.x, hitInfo.point.y) : V2.Empty;

			// Mouse inside panel
			if (GUIUtility.hotControl == 0 && isHit == true)
			{
				// Mouse inside
				if (hitPnt.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY) == true)
				{
					// Inside the plot the hit point is turned into time and creep values, and the
					// creep is also shown in the other unit at 25.4 mm to the inch. While a GUI
					// control is active or nothing is hit, the status is left as it was; outside
					// the plot area it is cleared.
					var localPos = Axes.ToLocalXY(hitPnt);

					// SI
					if (U.IsSI == true) { RBase.Status(string.Empty.Append(localPos.x, " min, ", localPos.y, " mm, ", localPos.y / 25.4f, " in"), 0); }
					else { RBase.Status(string.Empty.Append(localPos.x, " min, ", localPos.y, " in, ", localPos.y * 25.4f, " mm"), 0); }
				}
				else { RBase.Status(string.Empty, 0); }
			}
		}
	}

	/// Convert to SI
	public override void ConvertToSI()
	{
		// Call base
		base.ConvertToSI();
		
		// Estimate graph again
		CalcGraph();
    }

	/// Convert to US
	public override void ConvertToUS()
	{
		// Call base
		base.ConvertToUS();
		
		// Estimate graph again
		CalcGraph();
	}
}
