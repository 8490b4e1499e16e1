/*
 * Draws a chart of creep movement against time for its parent SNProof tab and keeps the chosen
 * load levels in step with the sibling CreepRate tab. Seven checkboxes choose which load levels to
 * plot. Each checkbox is offered only when the gauge data holds a row with that label and every
 * lower level is offered too. A saving ValueChanged marks each data row shown or hidden from those
 * checkboxes, copies them to CreepRate and redraws. CalcGraph sizes the axes from the shown rows,
 * then draws one polyline per series for each of the two gauge columns, with a legend. It reuses
 * pooled line and sphere objects between redraws and hides them while the tab is not selected;
 * DrawGui2 puts the chart value under the mouse in the status bar.
 */
using System;
using System.Collections.Generic;
using LorriMex;
using UnityEngine;
using System.Linq;


[Serializable]
[RAtt( ERAtt.Name, "Creep Movement", ERAtt.Description, "Creep movement vs time plot" )]
public class SNProof_CreepMovement: RTab
{
    V2s pnts;

    /// <summary>
    /// Each level checkbox is visible only while its matching Show_DTL property is true.
    /// ValueChanged reads them to decide which labelled rows are drawn and copies them into
    /// CreepRate. Only this one's attribute also gives ERAtt.Val true.
    /// </summary>
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "1.50 DTL",
        ERAtt.Description, "Show creep movement at 1.50 DTL",
        ERAtt.ShowIf, "Show_DTL_150", true, ERAtt.Val, true )]
    public REntryBool DTL_150;
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "1.75 DTL",
        ERAtt.Description, "Show creep movement at 1.75 DTL",
        ERAtt.ShowIf, "Show_DTL_175", true )]
        public REntryBool DTL_175;
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "2.00 DTL",
        ERAtt.Description, "Show creep movement at 2.00 DTL",
        ERAtt.ShowIf, "Show_DTL_200", true )]
        public REntryBool DTL_200;
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "2.25 DTL",
        ERAtt.Description, "Show creep movement at 2.25 DTL",
        ERAtt.ShowIf, "Show_DTL_225", true )]
        public REntryBool DTL_225;
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "2.50 DTL",
        ERAtt.Description, "Show creep movement at 2.50 DTL",
        ERAtt.ShowIf, "Show_DTL_250", true )]
        public REntryBool DTL_250;
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "2.75 DTL",
        ERAtt.Description, "Show creep movement at 2.75 DTL",
        ERAtt.ShowIf, "Show_DTL_275", true )]
        public REntryBool DTL_275;
    [RAtt( ERAtt.CanBeNull,
        ERAtt.Name, "3.00 DTL",
        ERAtt.Description, "Show creep movement at 3.00 DTL",
        ERAtt.ShowIf, "Show_DTL_300", true )]
        public REntryBool DTL_300;
    /// <summary>
    /// Every item is cast to SNProof_CreepMovement_Data, which supplies the row label LI, the Time
    /// and the two gauge readings Creep1 and Creep2. Its attribute turns off adding items.
    /// </summary>
    [RAtt( ERAtt.Name, "Gauge Data",
        ERAtt.Description, "Gauge readings for load tests",
        ERAtt.CanAddItems, false )]
    public REntryList DataList;

    /// <summary>
    /// Pool of segment objects reused across CalcGraph calls: each redraw overwrites slots by index
    /// through curLine, then destroys the slots past it.
    /// </summary>
    List<GameObject> lines = new List<GameObject>();
    /// <summary>
    /// Same pooling for the sphere markers, indexed by curPnt.
    /// </summary>
    List<GameObject> linePnts = new List<GameObject>();
    /// <summary>
    /// Not pooled: every selected redraw destroys these texts and creates them again.
    /// </summary>
    List<RText3D> legendTexts = new List<RText3D>();

    public SNProof_CreepMovement() { }
    /// <summary>
    /// Null when the parent tab is not an SNProof; the three properties below pass that null on
    /// instead of throwing.
    /// </summary>
    public SNProof SNProof
    {
        get { return ParentTab as SNProof; }
    }
    public SNProof_Design Design
    {
        get { return this.SNProof == null ? null : this.SNProof.Design; }
    }
    public SNProof_Test Test
    {
        get { return this.SNProof == null ? null : this.SNProof.Test; }
    }
    public SNProof_CreepRate CreepRate
    {
        get { return this.SNProof == null ? null : this.SNProof.CreepRate; }
    }

    /// <summary>
    /// True when any row is labelled "1.50 DTL". Each later Show_DTL property also requires the one
    /// before it, so a level is offered only when all lower levels are present. With rows labelled
    /// 1.50 and 2.00 but not 1.75, Show_DTL_200 is false.
    /// </summary>
    public bool Show_DTL_150  { 
        get { 
            return DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v == "1.50 DTL" ) != null;
        } 
    }
    public bool Show_DTL_175  { 
        get { 
            return Show_DTL_150 && DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ==  "1.75 DTL" ) != null;
        } 
    }
    public bool Show_DTL_200  { 
        get { 
            return Show_DTL_175 && DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ==  "2.00 DTL" ) != null;
        } 
    }
    public bool Show_DTL_225  { 
        get { 
            return Show_DTL_200 && DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ==  "2.25 DTL" ) != null;
        } 
    }
    public bool Show_DTL_250  { 
        get { 
            return Show_DTL_225 && DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ==  "2.50 DTL" ) != null;
        } 
    }
    public bool Show_DTL_275  { 
        get { 
            return Show_DTL_250 && DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ==  "2.75 DTL" ) != null;
        } 
    }
    public bool Show_DTL_300  { 
        get { 
            return Show_DTL_275 && DataList.Items.FirstOrDefault( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ==  "3.00 DTL" ) != null;
        } 
    }
    
    /// <summary>
    /// Uses as, so an item of another type gives null.
    /// </summary>
    public SNProof_CreepMovement_Data data( int i )
    {
        return DataList.Items[ i ] as SNProof_CreepMovement_Data;
    }
    /// <summary>
    /// Only a saving change recomputes row visibility and redraws; the base call runs in every
    /// case.
    /// </summary>
    public override void ValueChanged( REntry entry = null, object prevVal = null, bool save = false )
    {
        if( save )
        {
            // foundSel lives across iterations, so a row with an empty label keeps the verdict of
            // the nearest labelled row above it. Rows before any labelled row stay shown because
            // it starts true. Example: rows "1.50 DTL", "", "1.75 DTL", "" with only 1.50 ticked
            // come out shown, shown, hidden, hidden.
            bool foundSel = true;
            for( int i = 0; i < DataList.Length; i++ )
            {
                SNProof_CreepMovement_Data data = this.data( i );
                if( data.LI.v.IsNotEmpty() )
                {
                    foundSel = false;
                    // A level matches only if its checkbox is offered, ticked and has a Name equal
                    // to this row's label; a label that matches none hides the row.
                    if( Show_DTL_150 && DTL_150 && DTL_150.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                    else if( Show_DTL_175 && DTL_175 && DTL_175.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                    else if( Show_DTL_200 && DTL_200 && DTL_200.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                    else if( Show_DTL_225 && DTL_225 && DTL_225.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                    else if( Show_DTL_250 && DTL_250 && DTL_250.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                    else if( Show_DTL_275 && DTL_275 && DTL_275.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                    else if( Show_DTL_300 && DTL_300 && DTL_300.Name == data.LI.v )
                    {
                        foundSel = true;
                    }
                }
                // CanShow is the flag that GetMinMax and CalcGraph filter on.
                data.CanShow = foundSel;
            }
            // Copies the seven checkbox states into CreepRate's entries of the same names, so both
            // tabs use the same levels.
            CreepRate.DTL_150.v = DTL_150;
            CreepRate.DTL_175.v = DTL_175;
            CreepRate.DTL_200.v = DTL_200;
            CreepRate.DTL_225.v = DTL_225;
            CreepRate.DTL_250.v = DTL_250;
            CreepRate.DTL_275.v = DTL_275;
            CreepRate.DTL_300.v = DTL_300;
            // Redrawn only after every CanShow is settled, since the chart reads them.
            CalcGraph();
        }
        base.ValueChanged( entry, prevVal, save );
    }
    /// <summary>
    /// The range covers both gauge columns of the shown rows. Rows with a blank reading, or a time
    /// of zero or less, are skipped, which keeps every point valid on the log time axis set in
    /// CalcAxis. Example: shown rows (1, 0.2, 0.3) and (10, 0.5, blank) give min (1, 0.2) and max
    /// (10, 0.5).
    /// </summary>
    public RMinMax GetMinMax()
    {
        RMinMax mm = new RMinMax();
        mm.Init();
        V3[] vals;
        // Blank is judged by the text form vStr, so an empty cell is skipped instead of being
        // plotted from its numeric value.
        vals = DataList.Items.Where( a => a.CanShow && ( ( SNProof_CreepMovement_Data )a ).Time.v > 0 && (
            (( SNProof_CreepMovement_Data )a ).Creep1.vStr.IsNotEmpty() ) ).Select(a => new V3(((SNProof_CreepMovement_Data)a).Time.v, ((SNProof_CreepMovement_Data)a).Creep1.v, 0.0f)).ToArray();
        foreach( V3 val in vals ) mm.ClampMinMax( val );
        vals = DataList.Items.Where( a => a.CanShow && ( ( SNProof_CreepMovement_Data )a ).Time.v > 0 
            && ( ( SNProof_CreepMovement_Data )a ).Creep2.vStr.IsNotEmpty() ).Select(a => new V3(((SNProof_CreepMovement_Data)a).Time.v, ((SNProof_CreepMovement_Data)a).Creep2.v, 0.0f)).ToArray();
        foreach( V3 val in vals ) mm.ClampMinMax( val );
        return mm;
    }
    /// <summary>
    /// Does nothing unless selected. It sets the plot's world box and value range, then lets
    /// Calc_XYAxis finish the axes; CalcGraph calls it before mapping any point.
    /// </summary>
    public override void CalcAxis()
    {
        if( !IsSelected() ) return;
        RAxes axes = this.SNProof.Axes;
        // World corners of the plot, a 15 by 15 square. CalcGraph places the legend below minw.y
        // and the title above maxw.y.
        axes.minw = new V3( -7, -9, -0.2f );
        axes.maxw = new V3( 8, 6, -0.2f );
        RMinMax mm = GetMinMax();
        axes.minv = mm.Min;
        axes.maxv = mm.Max;
        axes.IsLog10.x = 1;
        axes.xTitle = "Time";
        axes.xUnit = "min";
        axes.yTitle = "Creep Movement";
        // The y unit label comes from converting the SI unit "mm" through U.
        axes.yUnit = U.GetUnitFromSI( "mm" );
        axes.Calc_XYAxis( this.SNProof );
    }

    /// <summary>
    /// On selection, Test is recomputed first; then a saving ValueChanged refreshes row visibility
    /// and the CreepRate copy, and redraws. The final CalcGraph also runs on deselection, where it
    /// only hides the drawn objects.
    /// </summary>
    public override void SelectionChanged( bool selected )
    {        
        base.SelectionChanged( selected );
        if( selected && Test != null )
        {
            Test.CalcGraph();
            Test.Calc();
            ValueChanged( null, null, true );
        }
        CalcGraph();
    }

    public void CalcGraph()
    {
        // When not selected, nothing is rebuilt; the loops at the end hide every existing object
        // instead.
        bool isSelected = IsSelected();
        if( isSelected )
        {
            CalcAxis();
            RAxes axes = this.SNProof.Axes;
            // Write indices into the lines and linePnts pools. DrawLine and DrawSphere get the
            // slot's current object (null for a new slot), and their result is stored back.
            int curLine = 0;
            int curPnt = 0;
            float radius = 0.25f;
            // Legend texts are destroyed and rebuilt each pass, so the list is cleared with them.
            foreach( RText3D text in legendTexts )
            {
                GameObject.Destroy( text.gameObject );
            }
            legendTexts.Clear();
            V3 pos;

            V2[] graphPnts;
            // y counts the legend entries placed so far across both passes and sets each entry's
            // grid position.
            int y = 0;
            // numLines counts the Creep1 series: a new series starts wherever a point's plotted x
            // is not right of the one before, that is, where time drops back. Times 1, 2, 5, 1, 2,
            // 5 have one drop, giving numLines 2; fewer than two points give 0. The D2 pass
            // subtracts it from y so its titles restart at the first label.
            int numLines = 1;
            graphPnts = DataList.Items.Where( a => a.CanShow && 
                (( SNProof_CreepMovement_Data )a).Creep1.vStr.IsNotEmpty()
                && (( SNProof_CreepMovement_Data )a).Time.v > 0 )
                .Select( a => new V2( (( SNProof_CreepMovement_Data )a).Time.v,(( SNProof_CreepMovement_Data )a).Creep1.v ) ).ToArray();
            for( int i = 1; i < graphPnts.Count(); i++ )
            {
                V3 prevPnt = this.SNProof.Axes.ToGlobalXY( graphPnts[ i - 1 ] ).ToV3XY - V3.ZAxis * 0.05f;
                V3 pnt = this.SNProof.Axes.ToGlobalXY( graphPnts[ i ] ).ToV3XY - V3.ZAxis * 0.05f;
                if( pnt.x <= prevPnt.x )
                {
                    numLines++;
                }
            }
            if( graphPnts.Length < 2 ) { numLines = 0; }
            float textSize = Pkg.panelTextHeight * 0.75f;
            // Palette position, raised by 1/14 before each series takes its colour. Series
            // therefore get 1/14, 2/14 and so on, and the fourteenth reaches the end of the
            // rainbow palette.
            float cVal = 0f;
            // Pass t = 0 plots the Creep1 column labelled D1, and pass t = 1 the Creep2 column
            // labelled D2, with the same row filters as GetMinMax.
            for( int t = 0; t < 2; t++ )
            {
                if( t == 0 )
                {
                    graphPnts = DataList.Items.Where( a => a.CanShow && 
                        (( SNProof_CreepMovement_Data )a).Creep1.vStr.IsNotEmpty() && 
                            (( SNProof_CreepMovement_Data )a).Time.v > 0 )
                        .Select( a => new V2( (( SNProof_CreepMovement_Data )a).Time.v, (( SNProof_CreepMovement_Data )a).Creep1.v ) ).ToArray();
                }
                else
                {
                    graphPnts = DataList.Items.Where( a => a.CanShow && 
                        (( SNProof_CreepMovement_Data )a).Creep2.vStr.IsNotEmpty() && 
                            (( SNProof_CreepMovement_Data )a).Time.v > 0 )
                        .Select( a => new V2( (( SNProof_CreepMovement_Data )a).Time.v, (( SNProof_CreepMovement_Data )a).Creep2.v ) ).ToArray();
                }
                // A column with fewer than two usable points draws nothing and adds no legend
                // entry.
                if( graphPnts.Length > 1 )
                {
                    // c1 here is the previous series' colour, or palette position 0 before the
                    // first series.
                    Color c1 = LorriMex.RColor.PaletteColor( ERPalette.Rainbow, cVal, 1.0f );
                    // Legend entries form columns of four; y / 4 picks the column across a quarter
                    // of the plot width, and the block sits 1.5 below the plot. A series starts at
                    // the row of the entry before it, so its entries go on below the earlier ones.
                    pos = new V3( ( axes.maxw.x - axes.minw.x ) * ( y / 4 + 1 ) / 4.0f + axes.minw.x - 2, this.SNProof.Axes.minw.y - 1.5f - 0.5f * ( y % 4 == 0 ? 0 : y % 4 - 1 ), -0.2f );
                    V3 pos2 = pos + V3.XAxis * 1.0f;
                    if( curLine == lines.Count )
                    {
                        lines.Add( null );
                    }
                    // This swatch sits at the previous entry's row. When y is a multiple of four,
                    // the block below redraws a swatch at this same spot in the new colour.
                    lines[ curLine ] = Pkg.DrawLine( lines[ curLine ], this.transform, pos, pos2, radius, c1, 0 );
                    curLine++;

                    if( curPnt == linePnts.Count )
                    {
                        linePnts.Add( null );
                    }
                    linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, ( pos + pos2 ) / 2.0f, radius, c1, 10 );
                    curPnt++;


                    //Legend
                    string[] titles = DataList.Items.Where( a => a.CanShow && ( ( SNProof_CreepMovement_Data )a ).LI.v.IsNotEmpty() ).Select( a => ( ( SNProof_CreepMovement_Data )a ).LI.v ).ToArray();
                    // titles holds the labels of shown rows in list order, and series k of either
                    // pass takes titles[k]. Example: labels 1.50 DTL and 1.75 DTL with numLines 2
                    // put D1 entries at y 0 and 1 and D2 entries at y 2 and 3, both pairs reading
                    // titles 0 and 1.
                    if( titles.Length > 0 )
                    {
                        int pntIdx = 1;
                        // nextPos is the series' second point, marked below in the series colour.
                        V3 nextPos = this.SNProof.Axes.ToGlobalXY( graphPnts[ pntIdx ] ).ToV3XY - V3.ZAxis * 0.05f;
                        // Every fourth entry starts a new column at the top row, and the others
                        // step 0.5 down from the previous entry. With the box from CalcAxis, y = 0
                        // lands at x = 15 * 1 / 4 - 7 - 2 = -5.25, y = -9 - 1.5 = -10.5. y = 5
                        // lands at x = 15 * 2 / 4 - 9 = -1.5, y = -11.
                        if( y % 4 == 0 )
                        {
                            pos = new V3( ( axes.maxw.x - axes.minw.x ) * ( y / 4 + 1 ) / 4.0f + axes.minw.x - 2, this.SNProof.Axes.minw.y - 1.5f, -0.2f );
                            pos2 = pos + V3.XAxis * 1.0f;
                        }
                        else
                        {
                            pos.v.y -= 0.5f;
                            pos2.v.y -= 0.5f;
                        }
                        cVal = cVal + ( 1.0f / 14 );
                        c1 = LorriMex.RColor.PaletteColor( ERPalette.Rainbow, cVal, 1.0f );
                        if( curLine == lines.Count )
                        {
                            lines.Add( null );
                        }
                        lines[ curLine ] = Pkg.DrawLine( lines[ curLine ], this.transform, pos, pos2, radius, c1, 0 );
                        curLine++;

                        if( curPnt == linePnts.Count )
                        {
                            linePnts.Add( null );
                        }
                        linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, ( pos + pos2 ) / 2.0f, radius, c1, 10 );
                        curPnt++;


                        // The label sits 0.1 right of the swatch; y then moves on to the next
                        // legend slot.
                        legendTexts.Add( new RText3D( axes.gameObject, pos2 + V3.XAxis * 0.1f, titles[ t == 0 ? y : y - numLines ] + ( t == 0 ? ", D1" : ", D2" ), textSize, TextAnchor.MiddleLeft ) );
                        y++;
                        if( curPnt == linePnts.Count )
                        {
                            linePnts.Add( null );
                        }
                        linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, nextPos, radius, c1, 10 );
                        curPnt++;
                    }

                    // Consecutive points with increasing plotted x are joined in the current
                    // colour, with a sphere on each point, the series' first point included. A
                    // step where x does not increase draws no segment back and starts the next
                    // series.
                    for( int i = 1; i < graphPnts.Count(); i++ )
                    {
                        V3 prevPnt = this.SNProof.Axes.ToGlobalXY( graphPnts[ i - 1 ] ).ToV3XY - V3.ZAxis * 0.05f;
                        V3 pnt = this.SNProof.Axes.ToGlobalXY( graphPnts[ i ] ).ToV3XY - V3.ZAxis * 0.05f;
                        if( pnt.x > prevPnt.x )
                        {
                            if( curLine == lines.Count )
                            {
                                lines.Add( null );
                            }
                            lines[ curLine ] = Pkg.DrawLine( lines[ curLine ], this.transform, prevPnt, pnt, radius, c1, 0 );
                            curLine++;
                            if( i == 1 )
                            {
                                if( curPnt == linePnts.Count )
                                {
                                    linePnts.Add( null );
                                }
                                linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, prevPnt, radius, c1, 10 );
                                curPnt++;
                            }

                            if( curPnt == linePnts.Count )
                            {
                                linePnts.Add( null );
                            }
                            linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, pnt, radius, c1, 10 );
                            curPnt++;
                        }
                        else
                        {
                            // Same legend advance as above, for the series that begins at pnt. A
                            // missing title leaves just the ", D1" or ", D2" suffix, since
                            // ElementAtOrDefault gives null and string concatenation treats null
                            // as empty.
                            if( y % 4 == 0 )
                            {
                                pos = new V3( ( axes.maxw.x - axes.minw.x ) * ( y / 4 + 1 ) / 4.0f + axes.minw.x - 2, this.SNProof.Axes.minw.y - 1.5f, -0.2f );
                                pos2 = pos + V3.XAxis * 1.0f;
                            }
                            else
                            {
                                pos.v.y -= 0.5f;
                                pos2.v.y -= 0.5f;
                            }
                            cVal = cVal + ( 1.0f / 14 );
                            c1 = LorriMex.RColor.PaletteColor( ERPalette.Rainbow, cVal, 1.0f );
                            if( curLine == lines.Count )
                            {
                                lines.Add( null );
                            }
                            lines[ curLine ] = Pkg.DrawLine( lines[ curLine ], this.transform, pos, pos2, radius, c1, 0 );
                            curLine++;

                            if( curPnt == linePnts.Count )
                            {
                                linePnts.Add( null );
                            }
                            linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, ( pos + pos2 ) / 2.0f, radius, c1, 10 );
                            curPnt++;

                            //Legend
                            legendTexts.Add( new RText3D( axes.gameObject, pos2 + V3.XAxis * 0.1f, titles.ElementAtOrDefault( t == 0 ? y : y - numLines ) + ( t == 0 ? ", D1" : ", D2" ), textSize, TextAnchor.MiddleLeft ) );
                            y++;

                            if( curPnt == linePnts.Count )
                            {
                                linePnts.Add( null );
                            }
                            // Marks the new series' first point; its segment to the following
                            // point is drawn on the next iteration in this colour.
                            linePnts[ curPnt ] = Pkg.DrawSphere( linePnts[ curPnt ], this.transform, pnt, radius, c1, 10 );
                            curPnt++;
                        }
                    }
                }
            }

            // The chart title sits centred 0.1 above the plot at three times the legend text size,
            // worded from Design.ProofTest.
            pos = new V3( ( axes.minw.x + axes.maxw.x ) / 2.0f, this.SNProof.Axes.maxw.y + 0.1f, -0.2f );
            legendTexts.Add( new RText3D( this.SNProof.Axes.gameObject, pos, ( this.SNProof.Design.ProofTest ? "Proof" : "Verification" ) + " Test - Creep vs. Time", textSize * 3, TextAnchor.MiddleCenter ) );

            // Pool slots this pass did not reach are destroyed from the end, so a redraw with
            // fewer segments or points leaves no stale objects behind.
            for( int j = lines.Count - 1; j >= curLine; j-- )
            {
                GameObject.Destroy( lines[ j ] );
                lines.RemoveAt( j );
            }
            
            for( int j = linePnts.Count - 1; j >= curPnt; j-- )
            {
                GameObject.Destroy( linePnts[ j ] );
                linePnts.RemoveAt( j );
            }
        }

        // Runs on every call: all texts, lines and spheres are shown when selected and hidden
        // otherwise.
        if( legendTexts != null )
            foreach( RText3D text in legendTexts )
            {
                if( text != null )
                    text.gameObject.Active( isSelected );
            }

        if( lines != null )
            foreach( GameObject line in lines )
            {
                if( line != null && line.gameObject != null )
                    line.gameObject.Active( isSelected );
            }

        if( linePnts != null )
            foreach( GameObject pnt in linePnts )
            {
                if( pnt != null && pnt.gameObject != null )
                    pnt.gameObject.Active( isSelected );
            }
    }
    
    /// <summary>
    /// Only while selected: maps the mouse onto the panel and shows the chart value under it in the
    /// status bar.
    /// </summary>
    public override void DrawGui2()
    {
        base.DrawGui2();
        bool selected = IsSelected();
        if( selected == false ) return;
        Event e = Pkg.currentEvent;
        if( e != null )
        {
            //Mouse Position
            Camera cam = Pkg.cameraPanelView.GetComponent<Camera>();
            Vector2 mp = e.mousePosition;
            // GUI event positions count y from the top and the camera counts from the bottom, so y
            // is flipped before the ray is built.
            mp.y = cam.pixelHeight - mp.y;
            Ray mr = cam.ScreenPointToRay( mp );
            RaycastHit hit;
            // The layer mask limits hits to colliders on the panel layer.
            bool isHit = Physics.Raycast( mr, out hit, Mathf.Infinity, 1 << RPackage.panelLayer );
            V2 mpv = isHit ? new V2( hit.point.x, hit.point.y ) : V2.Empty;
            RAxes a = this.SNProof.Axes;

            // Skipped while a GUI control holds the mouse (hotControl non-zero), so working a
            // control leaves the status alone.
            if( GUIUtility.hotControl == 0 && isHit )
            {
                // Only hits inside the world rectangle from minw to maxw are turned back into
                // chart values.
                if( mpv.Inside( a.minw.ToV2XY, a.maxw.ToV2XY ) )
                {
                    V2 mpVal = a.ToLocalXY( mpv );
                    // The reading in the current unit is followed by its other-system equivalent
                    // at 25.4 mm per inch; an SI reading of 12.7 mm adds 0.5 in.
                    string status = U.IsSI ? "" + mpVal.x + " min, " + mpVal.y + " mm, " + mpVal.y / 25.4f + " in" : "" + mpVal.x + " min, " + mpVal.y + " in, " + mpVal.y * 25.4f + " mm";
                    RBase.Status( status );
                }
                else
                {
                    // Outside the plot the status is cleared.
                    RBase.Status( "" );
                }
            }
        }
    }
    /// <summary>
    /// After the base conversion, the chart is redrawn so its axes and points pick up the new unit.
    /// </summary>
    public override void ConvertToSI()
    {
        base.ConvertToSI();
        CalcGraph();
    }
    /// <summary>
    /// Same redraw after converting to US units.
    /// </summary>
    public override void ConvertToUS()
    {
        base.ConvertToUS();
        CalcGraph();
    }
}
