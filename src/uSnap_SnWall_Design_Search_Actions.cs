/*
 * Runs a search for a cheaper wall design that still meets factor-of-safety targets, using Unity
 * coroutines on this tab. LoadExample_Coroutine writes one point's inputs into the live design,
 * reruns the Bishop analyses and cost, and fills the point's results. Every real evaluation goes
 * through that coroutine, and BuildExample_Coroutine also appends the point to SearchExamples.
 * Search_Coroutine first evaluates the original, the corner points and some random points, and
 * picks the best of them. It then alternates between searching a model map for a predicted optimum
 * and evaluating that optimum for real, saving better designs as the snap. The Search button
 * toggles between starting and cancelling, and cancelling clears a shared Pkg flag that the
 * coroutines check after each wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LorriMex;

using System;
using System.Linq;

using Random = LorriMex.RRandom;

[System.Serializable]
[RAtt( ERAtt.Name, "Actions",
    ERAtt.Description, "Design search actions"
)]
public class USnap_SnWall_Design_Search_Actions : RTab
{
	#region Design Search Actions        

    [RAtt( ERAtt.Name, "Save Original",
        ERAtt.Description, "Use current settings as original design"
    )]
	public REntryMethod Method_SaveOriginal;

    [RAtt( ERAtt.Name, "Search",
        ERAtt.Description, "Search for enhanced design"
    )]
	public REntryMethod Method_Search;

	/// <summary>
	/// Every point evaluated during the current search, in evaluation order, with the original
	/// design added first; GetExampleDist measures how new a point is against this list.
	/// </summary>
	public RMapPoints SearchExamples = new RMapPoints();

	/// <summary>
	/// Threshold in normalised input space below which two points count as the same design; with
	/// two inputs each differing by 0.003, the distance is about 0.0042, so the point is treated as
	/// a duplicate.
	/// </summary>
	private float             minDistEps = 0.005f;
	
	#region Subscripts

	/// <summary>
	/// Each accessor in this chain returns null when the link before it is null, so a caller can
	/// test the end of the chain.
	/// </summary>
	public USnap_SnWall_Design_Search search { get { return ParentTab as USnap_SnWall_Design_Search; } }
	public USnap_SnWall_Design_Search_Examples examples { get { return design == null ? null : design.Examples; } }
	public USnap_SnWall_Design_Search_Options options { get { return search == null ? null : search.options; } }
	public USnap_SnWall_Design_Search_Ranges ranges { get { return search == null ? null : search.ranges; } }
	public USnap_SnWall_Design_Search_Original original { get { return search == null ? null : search.original; } }
	public USnap_SnWall_Design design { get { return search == null ? null : search.design; } }
	public USnap_SnWall SnWall { get { return design == null ? null : design.SnWall; } }
	public USnap LSnap { get { return SnWall == null ? null : SnWall.LSnap; } }
    /// <summary>
    /// Walls and Bishop have no null guard and need LSnap to be set.
    /// </summary>
    public USnap_Supports_Settings Walls   { get { return LSnap.Supports.Settings; } }
    public USnap_Bishop             Bishop { get { return LSnap.Bishop; } }

    #endregion

    #region Save Original

    /// <summary>
    /// Read by name through the ShowIf attribute on Method_LoadOriginal; it is false when there is
    /// no parent search or snap variables are hidden.
    /// </summary>
    public bool ShowOriginal { get { return search == null ? false : search.ShowOriginal && search.snap.Show_SnapVars; } }

    public void SaveOriginal() 
    {
        // The coroutine runs on the parent search tab, so StopAllCoroutines on this tab does not
        // halt it.
        search.StartCoroutine(search.SaveOriginalVals_Coroutine());
    }

    #endregion

    #region Search

    /// <summary>
    /// The button name selects the action: "Search" starts a run, and any other name, set to
    /// "Cancel" by Search_Coroutine, cancels.
    /// </summary>
    public void Search()
    {
        if (Method_Search.Name == "Search")
        {
            // With snap variables hidden, the camera panel stays off for the whole run; both the
            // cancel path and the end of Search_Coroutine turn it back on.
            if (!search.snap.Show_SnapVars)
            {
                Pkg.enable_cameraPanelView = false;
                Pkg.cameraPanelView.Active(false);
            }
            StartCoroutine(Search_Coroutine());
        }
        else
        {
            Method_Search.Name = "Search";
            Method_Search.Description = Method_Search.OriginalDescription;
            Pkg.isRunningSupportDesignSearch = false;
            // Stops every coroutine started on this tab, including nested evaluations, so the live
            // design may hold partial values; reloading the snap or original below replaces them.
            StopAllCoroutines();

            if (search.snap.Show_SnapVars)
            {
                LoadSnap();
            }
            else
            {
                LoadOriginal();
            }

            Pkg.enable_cameraPanelView = true;
            Pkg.cameraPanelView.Active(true);
        }
    }

    /// <summary>
    /// The point is appended only after it has been evaluated, so SearchExamples holds only points
    /// whose Y has been filled.
    /// </summary>
    public IEnumerator BuildExample_Coroutine(RMapPoint ex)
    {
        yield return StartCoroutine(LoadExample_Coroutine(ex));
        
        SearchExamples.Add(ex);
    }
	
	/// <summary>
	/// Writes ex.X into the live input entries in activeInputEntries order and refreshes the wall
	/// at its final construction stage. It then fills ex.Y with the enabled results (static,
	/// seismic, interior) followed by cost, so Y needs one slot per enabled option plus one.
	/// </summary>
	public IEnumerator LoadExample_Coroutine(RMapPoint ex)
	{
		int inputN = search.activeInputEntries.Length;
		int outputN = search.activeOutputEntries.Length;

		#region Poke Values
		
		for (int i = 0; i < inputN; i++)
			
			{
				string entry = search.activeInputEntries[i];
                REntryFloat inputEntry = search.GetInputEntry(entry);
				inputEntry.w = ex.X[i];

                // When fan nails are on and fanning out and this input is the fan delta entry, the
                // nails tab's ValueChanged is called for it explicitly.
                if (SnWall.TabNails.FanNails && SnWall.TabNails.FanNailsOut && inputEntry == SnWall.TabNails.nails.deltaFan)
                {
                    SnWall.TabNails.nails.ValueChanged(inputEntry, null, false);
                }
			}
			
			int outputI = 0;

		#endregion
            
            #region Analyze
            
			#region Max Cut Number
			
				// cutN ends as the largest last cut value over the active walls that have cuts, or
				// 0 if there are none; it bounds the stage range of the interior check.
				int cutN = 0;
				
				foreach ( RTab tab in LSnap.Supports.tabs )
					if ( tab is USnap_SnWall )
					{
						USnap_SnWall snWall = tab as USnap_SnWall;
						
						if ( snWall.isWallActive && snWall.cuts.Length > 0 )
							RMath.SetMax(ref cutN, snWall.cuts[snWall.cuts.Length - 1]);
					}
				
			#endregion
			
			#region Show Final Construction
	        
	        // Jumps to the last construction stage and refreshes the wall, slice lines, spheres
	        // and drawing so the analyses below see the finished wall; the yield gives the scene
	        // one frame to update.
	        Walls.ConstructionNumber.v = Walls.ConstructionNumber.max;
            Walls.ValueChanged(Walls.ConstructionNumber, null,true);
	        SnWall.wall.ValueChanged(SnWall.wall.H, null, false);
	        SnWall.Calc();
            LSnap.RecalcSliceLines();
			SnWall.BuildSpheres();
	        SnWall.Draw2DWall();
			
			yield return null;
			
			#endregion
			
			#region Static Factor of Safety
			
            // Each analysis is triggered by setting UseSeismics through ValueChanged, then waits
            // for the end of the frame and polls IsCalculating until Bishop finishes before
            // reading circle_fs.
            if (options.FS_static)
            {
                Bishop.UseSeismics.v = false;
                Bishop.ValueChanged(Bishop.UseSeismics, null, true);
                yield return new WaitForEndOfFrame();
                while(Bishop.IsCalculating) yield return null;
                
                ex.Y[outputI] = SnWall.circle_fs;
                outputI++;
            }

            #endregion

            #region Dynamic Factor of Safety

            if (options.FS_seis)
            {
                Bishop.UseSeismics.v = true;
                Bishop.ValueChanged(Bishop.UseSeismics, null, true);
                yield return new WaitForEndOfFrame();
                while(Bishop.IsCalculating) yield return null;
                ex.Y[outputI] = SnWall.circle_fs;
                outputI++;
                // Seismics is switched off again so the design is left in static mode.
                Bishop.UseSeismics.v = false;
                Bishop.ValueChanged(Bishop.UseSeismics, null, true);
            }
            
            #endregion
            
            #region Interior Factor of Safety
			
			if (options.FS_cut)
            {
                float minFsCut = 10;
                // FS_cut is true inside this branch, so cutI starts at 1 and the loop covers
                // stages 1 to cutN+1. For example, cutN = 3 gives four Bishop runs; the stored
                // value is the smallest factor of safety among them, and never above the starting
                // 10.
                int cutI = options.FS_cut ? 1 : cutN + 1;
                while ( cutI <= cutN + 1 )
                {
                    Walls.ConstructionNumber.v = cutI;
                    Walls.ValueChanged(Walls.ConstructionNumber, null, true);
                    Bishop.UseSeismics.v = false;
                    Bishop.ValueChanged(Bishop.UseSeismics, null, true);
                    yield return new WaitForEndOfFrame();
                    while(Bishop.IsCalculating) yield return null;
                    
                    RMath.SetMin(ref minFsCut, SnWall.circle_fs);
                    cutI++;
                }
                
				ex.Y[outputI] = minFsCut;
				outputI++;
			}

            #endregion

            #region Cost

            // Cost takes the slot after the enabled results; callers read it from Y[outputN].
            design.Cost.total.Calc();
			ex.Y[outputI] = design.Cost.total.totalCost;
			outputI++;
			
			#endregion
			
			#endregion
    }
    
    /// <summary>
    /// Builds a corner of the input box from the named range entries: input k at its upper bound
    /// and all others at their lower bounds, or the reverse when invert is set. A k equal to inputN
    /// gives the all-lower corner, or the all-upper corner when inverted.
    /// </summary>
    private IEnumerator BuildExample_Coroutine(int k, bool invert)
    {
        int inputN = search.activeInputEntries.Length;
        int outputN = search.activeOutputEntries.Length;

        RMapPoint ex = new RMapPoint();
        ex.X = new float[inputN];
        ex.Y = new float[outputN + 1];

        for (int i = 0; i < inputN; i++)
        {
            string entry = search.activeInputEntries[i];
            if (invert) 
                ex.X[i] = i == k ? search.GetRangeEntry(entry).w.x : search.GetRangeEntry(entry).w.y;
            else 
                ex.X[i] = i == k ? search.GetRangeEntry(entry).w.y : search.GetRangeEntry(entry).w.x;
        }

        yield return StartCoroutine(BuildExample_Coroutine(ex));
    }
    
    /// <summary>
    /// Same corner construction, but it takes the bounds directly from the given range entries;
    /// Search_Coroutine uses this form.
    /// </summary>
    private IEnumerator BuildExample_Coroutine(REntryV3[] inputEntries, int k, bool invert)
    {
        int inputN = inputEntries.Length;
        int outputN = search.activeOutputEntries.Length;

        RMapPoint ex = new RMapPoint();
        ex.X = new float[inputN];
        ex.Y = new float[outputN + 1];

        for (int i = 0; i < inputN; i++)
        {
            REntryV3 entry = inputEntries[i];
            if (invert)
                ex.X[i] = i == k ? entry.w.x : entry.w.y;
            else
                ex.X[i] = i == k ? entry.w.y : entry.w.x;
        }

        yield return StartCoroutine(BuildExample_Coroutine(ex));
    }

    /// <summary>
    /// Returns the smallest Euclidean distance, in normalised input space, from ex to any point in
    /// SearchExamples, or float.MaxValue when the list is empty. The scan stops once a distance
    /// below minDistEps is found, so a result under the threshold is not necessarily the true
    /// minimum.
    /// </summary>
    private float GetExampleDist(RMapPoint ex, REntryV3[] inputEntries)
    {
        int searchExampleCount = SearchExamples.Count;

        float anyInputN = inputEntries.Length;
        float anyDistMin = float.MaxValue;
        for (int exampleI = 0; anyDistMin >= minDistEps && exampleI < searchExampleCount; exampleI++)
        {
            RMapPoint searchEx = SearchExamples[exampleI];

            float distSqr = 0;
            for (int inputI = 0; inputI < anyInputN; inputI++)
            {
                REntryV3 entry = inputEntries[inputI];

                float entryVal     = searchEx.X[inputI];
                // Both values go through the same normalise, map back and normalise sequence, so
                // they are compared on one scale.
                float entryNormVal = entry.w.GetNormalR(entry.w.GetInvNormalR(entry.w.GetNormalR(entryVal)));

                float thisVal = ex.X[inputI];
                float thisNormVal = entry.w.GetNormalR(entry.w.GetInvNormalR(entry.w.GetNormalR(thisVal)));

                distSqr += (thisNormVal - entryNormVal).Sqr();
            }
            float dist = distSqr.Sqrt();

            dist.SetMin(ref anyDistMin);
        }

        return anyDistMin;
    }

    /// <summary>
    /// Copies a point into the snap entries and takes Y[outputN] as total cost. For example, an
    /// original cost of 100000 and a snap cost of 80000 give savings of 20000 and a SavingsPercent
    /// of 20.
    /// </summary>
    private void SaveSnap(RMapPoint ex, REntryV3[] inputEntries)
    {
        int inputN = search.activeInputEntries.Length;
        int outputN = search.activeOutputEntries.Length;

        for (int i = 0; i < inputN; i++)
        {
            string entry = search.activeInputEntries[i];
            search.GetSnapEntry(entry).w = ex.X[i];
        }

        for (int i = 0; i < outputN; i++)
        {
            search.GetSnapEntry(search.activeOutputEntries[i]).w = ex.Y[i];
        }

        search.snap.totalCost   = ex.Y[outputN];
        search.snap.savings     = search.original.totalCost - search.snap.totalCost;
        search.snap.SavingsPercent.w   = (1f - search.snap.totalCost / search.original.totalCost) * 100f;

        // Elapsed search time is shown in one unit: 90 seconds becomes "1 minute", 150 seconds
        // becomes "2 minutes", and anything up to 2 seconds shows as "1 second".
        TimeSpan span = DateTime.Now - startTime;

        if (span.TotalMinutes > 2) search.snap.SnapTime.v = ((float)span.TotalMinutes).Floor() + " minutes";
        else if (span.TotalMinutes > 1) search.snap.SnapTime.v = "1 minute";
        else if (span.TotalSeconds > 2) search.snap.SnapTime.v = ((float)span.TotalSeconds).Floor() + " seconds";
        else search.snap.SnapTime.v = "1 second";

        search.snap.SnapExampleN.w = examples.Examples.Length;
        // Estimates how many points a full grid search would need by multiplying range width
        // divided by step z over all inputs; two inputs spanning 0 to 10 with step 1 give 100.
        float exampleMult = 1;
        foreach (REntryV3 entry in inputEntries)
            exampleMult *= (entry.w.y - entry.w.x) / entry.w.z;
        search.snap.TotalExampleN.w = exampleMult;

        // TotalTime scales the average time per example up to that grid size: 20 examples in 10
        // minutes is 0.5 minutes each, and times 100 that gives "50 minutes".
        float exampleDays  = ((float)span.TotalDays) / ((float)search.snap.SnapExampleN) * exampleMult;
        float exampleYears = exampleDays / 365.25f;
        float exampleHours   = ((float)span.TotalHours  )/ ((float)search.snap.SnapExampleN) * exampleMult;
        float exampleMinutes = ((float)span.TotalMinutes)/ ((float)search.snap.SnapExampleN) * exampleMult;
        float exampleSeconds = ((float)span.TotalSeconds)/ ((float)search.snap.SnapExampleN) * exampleMult;

        if      (exampleYears > 2) search.snap.TotalTime.v = exampleYears.Floor() + " years";
        else if (exampleYears > 1) search.snap.TotalTime.v = "1 year";
        else if (exampleDays > 2) search.snap.TotalTime.v = exampleDays.Floor() + " days";
        else if (exampleDays > 1) search.snap.TotalTime.v = "1 day";
        else if (exampleHours > 2) search.snap.TotalTime.v = exampleHours.Floor() + " hrs";
        else if (exampleHours > 1) search.snap.TotalTime.v = "1 hour";
        else if (exampleMinutes > 2) search.snap.TotalTime.v = exampleMinutes.Floor() + " minutes";
        else if (exampleMinutes > 1) search.snap.TotalTime.v = "1 minute";
        else if (exampleSeconds > 2) search.snap.TotalTime.v = exampleSeconds.Floor() + " seconds";
        else search.snap.TotalTime.v = "1 second";
    }

    /// <summary>
    /// startTime marks the start of the search. wallTime adds up time spent in real evaluations,
    /// and thinkTime adds up the time between them; both are only written to the log at the end.
    /// </summary>
    DateTime startTime;
    TimeSpan thinkTime;
    TimeSpan wallTime;

    /// <summary>
    /// Runs in three stages: collect observations at the original, corner and random points; pick
    /// the best; then repeat model-search days until the model's optimum is already sampled on the
    /// last day.
    /// </summary>
    public IEnumerator Search_Coroutine()
    {
        Pkg.isRunningSupportDesignSearch = true;
        startTime = DateTime.Now;
        thinkTime = new TimeSpan(0);
        wallTime  = new TimeSpan(0);
        DateTime wallStartTime = DateTime.Now;

        // Search reads this name to choose between starting and cancelling; the saved description
        // is restored when the run ends.
        Method_Search.Name = "Cancel";
        Method_Search.OriginalDescription = Method_Search.Description;

        #region Collect Original

        // The original is loaded once and then marked as loaded, so later searches skip this step.
        if (!original.IsOriginalLoaded.v)
        {
            Method_Search.Description = "Loading original design";
            yield return null;

            yield return StartCoroutine(LoadOriginal_Coroutine());

            original.IsOriginalLoaded.v = true;
        }

        #endregion

        #region Collect Observations

        Method_Search.Description = "Collecting observations";
        yield return null;
        
        // The flag is checked after each wait because Search may have cancelled during that frame.
        if (!Pkg.isRunningSupportDesignSearch)
            yield break;
        
		SearchExamples.Clear();
        int inputN = search.activeInputEntries.Length;
        int outputN = search.activeOutputEntries.Length;

        // An output entry's float value acts as the minimum required result: any result below it
        // counts as a shortfall when scoring.
        REntryV3[] inputEntries = new REntryV3[inputN];
        for (var i = 0; i < inputN; i++)
            inputEntries[i] = search.GetRangeEntry(search.activeInputEntries[i]);
        
        REntryFloat[] outputEntries = new REntryFloat[outputN];
        for (var i = 0; i < outputN; i++)
            outputEntries[i] = (REntryFloat)search.ranges.GetEntry(search.activeOutputEntries[i]);
        
        #region Orthogonal Experiments

        // The range of k picks distinct corner pairs. With 3 inputs, k runs 0 to 3 and the 8
        // points are all corners. With 2 inputs, k runs 1 to 2, because the k=0 pair would repeat
        // k=1 inverted. With 1 input, only k=0 runs, giving both ends.
        int k1 = inputN == 2 ? 1 : 0;
        int k2 = inputN + (inputN == 1 ? 0 : 1);

        int orthogonalObservationN = (k2 - k1) * 2;

        #endregion

        #region Random Experiments

        // There are as many random points as corner points, plus the original: 3 inputs give 8 + 8
        // + 1 = 17 observations.
        int randomObservationN = orthogonalObservationN;

        #endregion

        #region Observations

        int observationN =  orthogonalObservationN + randomObservationN + 1;

        RMapPoint ex;

        #region Original

        ex = new RMapPoint();
        ex.X = new float[inputN];
        ex.Y = new float[outputN + 1];

        for (int i = 0; i < inputN; i++)
        {
            ex.X[i] = search.GetOriginalEntry(search.activeInputEntries[i]);
        }

        // Progress uses the integer percent of completed observations: with 4 of 17 done it shows
        // "5 of 17, 23%".
        Method_Search.Description = "Collecting original observation: " + (SearchExamples.Count + 1) + " of " + observationN + ", " + (SearchExamples.Count*100/observationN) + "%";
        yield return StartCoroutine(BuildExample_Coroutine(ex));

        #endregion

        #region Orthogonal

        for (int k = k1; k < k2; k++)
        {
            Method_Search.Description = "Collecting orthogonal observation: " + (SearchExamples.Count + 1) + " of " + observationN + ", " + (SearchExamples.Count*100/observationN) + "%";
            yield return StartCoroutine(BuildExample_Coroutine(inputEntries, k, false)); 

            if (!Pkg.isRunningSupportDesignSearch)
                yield break;

            Method_Search.Description = "Collecting orthogonal observation: " + (SearchExamples.Count + 1) + " of " + observationN + ", " + (SearchExamples.Count*100/observationN) + "%";
            yield return StartCoroutine(BuildExample_Coroutine(inputEntries, k, true));

            if (!Pkg.isRunningSupportDesignSearch)
                yield break;
        }
        
        #endregion

        #region Random

        for (var i = 0; i < randomObservationN; i++)
        {
            ex = new RMapPoint();
            ex.X = new float[inputN];
            ex.Y = new float[outputN + 1];

            for (int j = 0; j < inputN; j++)
            {
                REntryV3 entryI = inputEntries[j];
                // A uniform draw in [0,1] is mapped into the input's range by GetInvNormalR.
                ex.X[j] = entryI.w.GetInvNormalR(Random.Float(0,1));
            }

            Method_Search.Description = "Collecting random observation: " + (SearchExamples.Count + 1) + " of " + observationN + ", " + (SearchExamples.Count*100/observationN) + "%";
            
            yield return StartCoroutine(BuildExample_Coroutine(ex));

            if (!Pkg.isRunningSupportDesignSearch)
                yield break;
        }

        #endregion

        #endregion

        #endregion

        #region Revert Examples

		// dayN limits the number of model-search rounds; the SNAP_2013 package at Standard upgrade
		// gets a single round.
		int dayI = 1;
		int dayN = orthogonalObservationN;

        if (Pkg.Package  == ERPackage.SNAP_2013 &&
            Pkg.Upgrade == ERUpgrade.Standard)
		    dayN = 1;

        // Rebuilds the visible examples table from SearchExamples with one row per point; cost is
        // stored apart from the output columns.
        examples.Examples.Items.Clear();
        for (var exampleI = 0; exampleI < SearchExamples.Count; exampleI++)
        {
            RMapPoint exK = SearchExamples[exampleI];
            USnap_SnWall_Design_Search_Example example = examples.Examples.AppendNewRowItem(examples, true) as USnap_SnWall_Design_Search_Example;
            
            for (int inputI = 0; inputI < inputN; inputI++)
            {
                example.GetEntryFloat(search.activeInputEntries[inputI]).w = exK.X[inputI];
            }
            for (int outputI = 0; outputI < outputN; outputI++)
            {
                example.GetEntryFloat(search.activeOutputEntries[outputI]).w = exK.Y[outputI];
            }
            example.totalCost = exK.Y[outputN];
            if (!Pkg.isRunningSupportDesignSearch)
                yield break;
        }
                    
        #endregion

        wallTime += DateTime.Now - wallStartTime;
        
        #region Identify Best Observation

        // bestK defaults to the last example, which is used if no example improves both minima.
        int bestK = SearchExamples.Count - 1;

        float minScore    = float.MaxValue;
        float score = 0;
        float minCost = float.MaxValue;

        bool fsOk = false;

        #region Identify best example

        for (var k = 0; k < SearchExamples.Count; k++)
        {
            RMapPoint exK = SearchExamples[k];

            // score is the total shortfall below the targets. A zero score means this example
            // meets every target, which switches on feasible mode and ends this pass.
            score = 0;
            for (int outputI = 0; outputI < outputN; outputI++)
                if (outputEntries[outputI] > exK.Y[outputI])
                    score += outputEntries[outputI] - exK.Y[outputI];

            if (score == 0)
            {
                fsOk = true;
                break;
            }
            
            // Cost is added unscaled, so it dominates: a shortfall of 0.2 with a cost of 50000
            // scores 50000.2.
            score += exK.Y[outputN];

            // Both minima are updated only when the score and the cost both improve.
            if (score < minScore && exK.Y[outputN] < minCost)
            {
                minScore = score;
                minCost = exK.Y[outputN];
                bestK = k;
            }
            
            if (!Pkg.isRunningSupportDesignSearch)
                yield break;
        }

        #endregion

        #region Identify best example (high fs)

        // In feasible mode the cheapest example that meets every target wins, since score and cost
        // hold the same value here.
        if (fsOk)
        {
            minScore = float.MaxValue;
            minCost  = float.MaxValue;

            for (var k = 0; k < SearchExamples.Count; k++)
            {
                RMapPoint exK = SearchExamples[k];

                bool exOk = true;
                for (int outputI = 0; outputI < outputN; outputI++)
                    if (outputEntries[outputI] > exK.Y[outputI])
                    {
                        exOk = false;
                        break;
                    }

                score = exK.Y[outputN];

                if (exOk && score.SetMin(ref minScore) && exK.Y[outputN].SetMin(ref minCost))
                    bestK = k;

                if (!Pkg.isRunningSupportDesignSearch)
                    yield break;
            }
        }

        // The chosen point becomes both the first snap and the centre of the model search.
        RMapPoint bestMapPoint = new RMapPoint(SearchExamples[bestK]);

        #endregion

        #endregion

        #region Search Sleep / Think Cycle

        #region Save Snap

        SaveSnap(bestMapPoint, inputEntries);
        // snapScore ranks the saved snap as cost divided by one million plus the target shortfall.
        // A cost of 250000 with no shortfall scores 0.25, and a shortfall of 0.1 outweighs 100000
        // of cost.
        float snapScore = bestMapPoint.Y[outputN] / 1000000f;
        for (int outputI = 0; outputI < outputN; outputI++)
            if (bestMapPoint.Y[outputI] < outputEntries[outputI])
                snapScore += outputEntries[outputI] - bestMapPoint.Y[outputI];
		
        #endregion

        System.DateTime thinkStartTime = System.DateTime.Now;
        bool done = false;
        float[] inputs = new float[inputN];

        while (!done)
        {
            #region Think

            // The hypothesis number counts the examples added after the initial observations.
            Method_Search.Description = "Testing hyphosis " + (SearchExamples.Count - observationN + 1) + ", day " + dayI + " of " + dayN;
            yield return null;

            minScore = float.MaxValue;

            design.Model.BuildMap(inputEntries);
            RMap map = design.Model.map;

            // Random local search on the map, with no yield, so a whole round runs within one
            // frame. Each step moves every normalised input of the best point by up to ±radius,
            // clamped to [0,1]. Radius shrinks by 0.999 per step, so starting from 1 it takes
            // about 6900 steps without improvement to drop below 0.001.
            float radius = 1;
            while (radius > 0.001f)
            {
                #region Input

                for ( int i = 0; i < inputN; i++ )
                {
                    REntryV3 inputEntryI = inputEntries[i];
                    inputs[i] = inputEntryI.w.getNormal(inputEntryI.w.GetInvNormalR((inputEntryI.w.getNormal(bestMapPoint.X[i]) + Random.Float(-radius, radius)).Clamp(0,1)));
                }

                #endregion

				map.SetInput(inputs);
				float[] outputs = map.Outputs;

                #region Input Compliance

                bool keepMapPoint = true;
                score = 0;

                // In feasible mode, candidates predicted to miss any target are rejected;
                // otherwise the predicted shortfall is added to the score.
                if (fsOk)
                {
	                for ( int i = 0; i < outputN; i++ )
	                {
	                    if (outputs[i] < outputEntries[i])
	                    {
	                        keepMapPoint = false;
	                        break;
	                    }
	                }
                }
                else
                {
	                for ( int i = 0; i < outputN; i++ )
	                {
	                    REntryFloat outputEntryI = outputEntries[i];

	                    float outputVal = outputs[i];
	                    if (outputVal < outputEntryI) score += outputEntryI - outputVal;
	                }
                }

                // Predicted cost is added unscaled here, unlike in snapScore, which divides cost
                // by one million.
                score += outputs[outputN];

                #endregion

                // An improvement moves the centre to the candidate and doubles the radius, capped
                // at 1, to widen the search around the new point.
                if (keepMapPoint && score.SetMin(ref minScore))
                {
                    #region Keep and Re-Center

                    for ( int i = 0; i < inputN; i++ ) bestMapPoint.X[i] = inputEntries[i].w.GetInvNormalR(inputs[i]);
	                for ( int i = 0; i < outputN + 1; i++ ) bestMapPoint.Y[i] = outputs[i];
                    radius = (radius * 2).Min(1);

                    #endregion
                }

                if (!Pkg.isRunningSupportDesignSearch)
                    yield break;
                
                radius *= 0.999f;
			}

            #endregion
			
			// If the model's optimum lies within minDistEps of an evaluated point, the model has
			// nothing new to test and the day ends; otherwise the optimum is evaluated for real.
			float minDist = GetExampleDist(bestMapPoint, inputEntries);
			
			if (minDist < minDistEps)
			{
                // On the last day the search finishes; on earlier days one random point is
                // evaluated to give the model fresh data, and the search restarts from it.
                if (dayI == dayN)
                    done = true;
                else
				{
					#region Sleep, create random observation

					minScore = float.MaxValue;
					ex = new RMapPoint();
					ex.X = new float[inputN];
					ex.Y = new float[outputN + 1];
					for (int i = 0; i < inputN; i++)
                        ex.X[i] = inputEntries[i].w.GetInvNormalR(Random.Float(0,1));

                    Method_Search.Description = "Sleeping, complete day " + dayI + " of " + dayN;
					// A random point too close to an existing example is skipped, but the day
					// still advances.
					if (GetExampleDist(ex, inputEntries) > minDistEps)
                    {
                        // The clocks are restarted around the evaluation so its duration goes to
                        // wallTime rather than thinkTime.
                        thinkTime += DateTime.Now - thinkStartTime;
                        wallStartTime = DateTime.Now;
	                    yield return StartCoroutine(BuildExample_Coroutine(ex)); 
                        thinkStartTime = DateTime.Now;
                        wallTime += DateTime.Now - wallStartTime;

						bestMapPoint = new RMapPoint(ex);
                    }

                    if (!Pkg.isRunningSupportDesignSearch)
                        yield break;

					#endregion
				}

				dayI++;
			}
			else
			{
                #region Save Example

                // Only the inputs are copied; Y is filled by the real evaluation, so the predicted
                // outputs are discarded.
                ex = new RMapPoint();
                ex.X = new float[inputN];
                ex.Y = new float[outputN + 1];

				for (int i = 0; i < inputN; i++ )
                    ex.X[i] = bestMapPoint.X[i];
            
				if (GetExampleDist(ex, inputEntries) > minDistEps)
                {
                    thinkTime += DateTime.Now - thinkStartTime;
                    wallStartTime = DateTime.Now;
					yield return StartCoroutine(search.actions.BuildExample_Coroutine(ex));
                    thinkStartTime = DateTime.Now;
                    wallTime += DateTime.Now - wallStartTime;
  
					USnap_SnWall_Design_Search_Example example = examples.Examples.AppendNewRowItem(examples, true) as USnap_SnWall_Design_Search_Example;

	                for (int inputI = 0; inputI < inputN; inputI++)
	                {
	                    example.GetEntryFloat(search.activeInputEntries[inputI]).w = ex.X[inputI];
	                }
	                for (int outputI = 0; outputI < outputN; outputI++)
	                {
	                    example.GetEntryFloat(search.activeOutputEntries[outputI]).w = ex.Y[outputI];
	                }
	                example.totalCost = ex.Y[outputN];

                    #region Save Snap

                        // Scores the real result on the same scale as snapScore: the shortfall
                        // plus cost divided by one million.
                        score = 0;
                        bool keep = true;
                        if (fsOk)
                        {
                            for (int outputI = 0; outputI < outputN; outputI++)
                                if (ex.Y[outputI] < outputEntries[outputI])
                                {
                                    keep = false;
                                    break;
                                }
                        }
                        else
                        {
                            for (int outputI = 0; outputI < outputN; outputI++)
                            {
                                REntryFloat entry = outputEntries[outputI];
                                float yI = ex.Y[outputI];
                                if (yI < entry) score += entry - yI;
                            }
                        }
                        score += ex.Y[outputN] / 1000000f;
                        
						minScore = score;
                        // The snapshot is replaced only by a design that meets every target when
                        // in feasible mode and has a lower score. In infeasible mode, the score
                        // weighs target shortfall first and real cost second.
                        if (keep && score < snapScore)
                        {
                            SaveSnap(ex, inputEntries);
                            snapScore = score;
                        }

                    #endregion
                }

                #endregion
			}
        }

        #endregion

        // Logs the wall, think and total times, then restores the button and flag and loads the
        // snap or original, matching the cancel path in Search.
        TimeSpan span = DateTime.Now - startTime;
        thinkTime += DateTime.Now - thinkStartTime;

        RBase.W("wallTime = ", wallTime.ToLongString(), ", thinkTime = ", thinkTime.ToLongString(), ", totalTime = ", span.ToLongString());

        Method_Search.Name = "Search";
        Method_Search.Description = Method_Search.OriginalDescription;
        Pkg.isRunningSupportDesignSearch = false;

        if (search.snap.Show_SnapVars)
        {
            LoadSnap();
        }
        else
        {
            LoadOriginal();
        }

        Pkg.enable_cameraPanelView = true;
        Pkg.cameraPanelView.Active(true);
    }

    #endregion

    #region Load Original

    [RAtt( ERAtt.Name, "Load Original",
        ERAtt.Description, "Reload original design into current settings",
        ERAtt.ShowIf, "ShowOriginal", true
    )]
	public REntryMethod Method_LoadOriginal;

    public void LoadOriginal()
    {
        StartCoroutine(LoadOriginal_Coroutine());
    }

    /// <summary>
    /// Rebuilds a point from the stored original inputs and passes it through
    /// LoadExample_Coroutine, which also reruns the analyses; the filled Y is discarded.
    /// </summary>
    private IEnumerator LoadOriginal_Coroutine()
    {
        int inputN = search.activeInputEntries.Length;
        int outputN = search.activeOutputEntries.Length;

        RMapPoint ex = new RMapPoint();
        ex.X = new float[inputN];
        ex.Y = new float[outputN + 1];

        for (int i = 0; i < inputN; i++)
        {
            ex.X[i] = search.GetOriginalEntry(search.activeInputEntries[i]);
        }

        yield return StartCoroutine(LoadExample_Coroutine(ex));

    }

    #endregion

    #region Load Snap

    [RAtt( ERAtt.Name, "Load Snap",
        ERAtt.Description, "Load Snap design",
        ERAtt.ShowIf, "ShowSnap", true
    )]
	public REntryMethod Method_LoadSnap;

    public bool ShowSnap { get { return search == null ? false : search.ShowSnap && search.snap.Show_SnapVars; } }
    
    /// <summary>
    /// Works like LoadOriginal but reads the snap entries; the coroutine is started without
    /// waiting, so the design updates over the next frames.
    /// </summary>
    public void LoadSnap()
    {
        int inputN = search.activeInputEntries.Length;
        int outputN = search.activeOutputEntries.Length;

        RMapPoint ex = new RMapPoint();
        ex.X = new float[inputN];
        ex.Y = new float[outputN + 1];

        for (int i = 0; i < inputN; i++)
        {
            ex.X[i] = search.GetSnapEntry(search.activeInputEntries[i]);
        }

        StartCoroutine(LoadExample_Coroutine(ex));
    }
    #endregion

    #endregion
}
