/*
 * Fits an RMap from stored design examples, mapping normalised input parameters to normalised
 * outputs, with total cost always in the last output slot. It then searches that map by annealing
 * over the unit cube of inputs. BuildModel sets each desired and actual entry's min/max from the
 * input ranges and the example values, and Search, Anneal and the optimum variants depend on those
 * ranges and on map being built first. Anneal scores closeness to the desired values.
 * OptimumAnneal only penalises outputs that fall short. Learn_Coroutine sweeps the desired cost
 * upward until the predicted FS outputs meet their targets, builds a real example for that design,
 * appends it and measures how far the prediction missed.
 */
using System.Collections;
using System.Collections.Generic;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Model", ERAtt.Description, "Interactive model")]
public class USnap_SnWall_Design_Model : RTab {
	[RAtt(ERAtt.Name, "Plot", ERAtt.Description, "Model parameters included in plot", ERAtt.CanAddItems, false, ERAtt.ShowIf, "ShowPlot", true)]											public REntryList Plot;
	[RAtt(ERAtt.Name, "Match", ERAtt.Description, "Search parameters", ERAtt.CanAddItems, false)]																										public REntryList ParameterImportance;
	[RAtt(ERAtt.Name, "Desired", ERAtt.Description, "Desired parameter settings", ERAtt.CanAddItems, false)]																							public REntryList DesiredParameters;
	[RAtt(ERAtt.Name, "Model", ERAtt.Description, "Model parameter settings", ERAtt.CanAddItems, false)]																								public REntryList ActualParameters;
	[RAtt(ERAtt.Name, "Annealing", ERAtt.Description, "Annealing search parameter settings", ERAtt.CanAddItems, false, ERAtt.ShowIf, "ShowAnnealing", true)]									public REntryList AnnealingParameters;
	[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Model actions", ERAtt.CanAddItems, false, ERAtt.HideHeaders)]																						public REntryList Actions;
	
	/// <summary>
	/// BuildModel does its work only while this is false; RebuildModel clears it to force a refit.
	/// </summary>
	public bool isModelBuilt								= false;
	/// <summary>
	/// Output vectors fed to it have one slot per active output plus a final total-cost slot, and
	/// every reader indexes results[m] for cost.
	/// </summary>
	public RMap map;
	RAnnealIterationSearch annealIterationSearch;
	/// <summary>
	/// Set for the duration of Learn_Coroutine; Search returns immediately while it is true, though
	/// Learn itself uses SearchForOptimum.
	/// </summary>
	bool inLearn;
	RAnneal anneal = new RAnneal();

	/// <summary>
	/// With no search tab the model always shows; otherwise visibility follows
	/// search.snap.Show_SnapVars, and the value passed to the setter does not affect the getter.
	/// </summary>
	public override bool CanShow { get { return search == null ? true : search.snap.Show_SnapVars; } set { base.CanShow = value; } } 
	
	public USnap_SnWall_Design design { get { return ParentTab as USnap_SnWall_Design; } }
	public USnap_SnWall_Design_Search search { get { return design == null ? null : design.Search; } }
	public USnap_SnWall_Design_Search_Examples examples { get { return design == null ? null : design.Examples; } }
	public bool ShowPlot { get { return false; } }
	public USnap_SnWall_Design_Model_Plot plot { get { return Plot == null || Plot.Items == null || Plot.Items.Count == 0 ? null : Plot.Items[0] as USnap_SnWall_Design_Model_Plot; } }
	public USnap_SnWall_Design_Model_ParametersImportance parameterImportance { get { return ParameterImportance == null ? null : ParameterImportance.Items[0] as USnap_SnWall_Design_Model_ParametersImportance; } }
	public USnap_SnWall_Design_Model_ParametersDesired desiredParameters { get { return DesiredParameters == null ? null : DesiredParameters.Items[0] as USnap_SnWall_Design_Model_ParametersDesired; } }
	public USnap_SnWall_Design_Model_ParametersActual actualParameters { get { return ActualParameters == null ? null : ActualParameters.Items[0] as USnap_SnWall_Design_Model_ParametersActual; } }
	public bool ShowAnnealing { get { return false; } }
	public USnap_SnWall_Design_Model_ParametersAnnealing annealingParameters { get { return AnnealingParameters == null ? null : AnnealingParameters.Items[0] as USnap_SnWall_Design_Model_ParametersAnnealing; } }
	public USnap_SnWall_Design_Model_Actions actions { get { return Actions == null || Actions.Items == null || Actions.Items.Count == 0 ? null : Actions.Items[0] as USnap_SnWall_Design_Model_Actions; } }
    /// <summary>
    /// Looks the entry up by entry.AfterLast("."); the cast throws if the found entry is not an
    /// REntryFloat.
    /// </summary>
    public REntryFloat GetParameterEntry(RTab parameters, string entry) { return (REntryFloat)parameters.GetEntry(entry.AfterLast(".")); }
    public REntryFloat GetDesiredParameterEntry(string entry) { return GetParameterEntry(desiredParameters, entry); }
    public REntryFloat GetActualParameterEntry(string entry) { return GetParameterEntry(actualParameters, entry); }
    public REntryBool GetParameterImportanceEntry(string entry) { return (REntryBool)parameterImportance.GetEntry(entry.AfterLast(".")); }

    public override void SelectionChanged(bool selected)
    {
    	base.SelectionChanged(selected);
    	// Building is deferred while the package loads or the start GUI runs, so selecting the tab
    	// then does nothing.
    	if(selected && !Pkg.isLoading && !Pkg.InStartGui)
	    	BuildModel();
    }
    public void RebuildModel() { isModelBuilt = false; BuildModel(); }
    public void BuildModel()
    {
    	if(Pkg.InStartGui || Pkg.isLoading || isLoading || InStartGui)
    		return;
    	if(!isModelBuilt)
    	{
    		search.CalcEntries();
    		map = new RMap();
    		//inputs' min/max output
    		foreach(var entry in search.activeInputEntries)
    		{
    			REntryV3 range = search.GetRangeEntry(entry);
    			REntryFloat inputEntry = search.GetInputEntry(entry);
    			REntryFloat desired		= GetDesiredParameterEntry(entry);
    			REntryFloat actual		= GetActualParameterEntry(entry);
    			// Range x/y become min/max and are swapped if reversed; a zero-width range such as
    			// (5,5) becomes 5..6, so normalising against it never divides by a zero span.
    			desired.min = range.w.x;
    			desired.max = range.w.y;
    			if(desired.min > desired.max)
    			{
    				var tmp = desired.min;
    				desired.min = desired.max;
    				desired.max = tmp;
    			}
    			else if(desired.min == desired.max)
    				desired.max = desired.min + 1;
    			actual.min = desired.min;
    			actual.max = desired.max;
    		}
    		foreach(var entry in search.activeOutputEntries)
    		{
    			REntryFloat desired		= GetDesiredParameterEntry(entry);
    			// Seeding min with MaxValue and max with MinValue lets the first example's value
    			// set both bounds. With no examples they stay inverted, and the equal-bounds check
    			// below does not fire.
    			desired.min = float.MaxValue;
    			desired.max = float.MinValue;
    		}
    		desiredParameters.TotalCost.min			= float.MaxValue;
    		desiredParameters.TotalCost.max			= float.MinValue;
    		
    		int inputN	= search.activeInputEntries.Length;
    		int outputN	= search.activeOutputEntries.Length;
    		for(int i=0;i<examples.Examples.Length;++i)
    		{
    			USnap_SnWall_Design_Search_Example example = examples.example(i);
    			//read outputs
    			for(int j=0;j<outputN;++j)
    			{
    				float value						= ((REntryFloat)example.GetEntry(search.activeOutputEntries[j].AfterLast("."))).w;
    				REntryFloat desired				= GetDesiredParameterEntry(search.activeOutputEntries[j]);
    				value.SetMin(ref desired.min);
    				value.SetMax(ref desired.max);
    			}
    			example.TotalCost.w.SetMin(ref desiredParameters.TotalCost.min);
    			example.TotalCost.w.SetMax(ref desiredParameters.TotalCost.max);
    			// Copied on every pass, so after the loop the actual cost bounds equal the desired
    			// ones; this happens before the widening below, which is why both are checked.
    			actualParameters.TotalCost.min	= desiredParameters.TotalCost.min;
    			actualParameters.TotalCost.max	= desiredParameters.TotalCost.max;
    		}
    		
			for(int j=0;j<outputN;++j)
    		{
    			REntryFloat range				= GetDesiredParameterEntry(search.activeOutputEntries[j]);
    			REntryFloat result				= GetActualParameterEntry(search.activeOutputEntries[j]);
    			// All examples sharing one output value, e.g. 3, gives 3..4 for both desired and
    			// actual.
    			if(range.min == range.max)	 range.max = range.min + 1;
    			result.min = range.min;
    			result.max = range.max;
    		}
    		{
				REntryFloat range				= desiredParameters.TotalCost;
    			if(range.min == range.max)	 range.max = range.min + 1;
    			REntryFloat result				= actualParameters.TotalCost;
    			if(result.min == result.max)	 result.max = result.min + 1;
			}
    		
    		// Second pass, run only after every range is final: each raw value is written into its
    		// actual entry and read back as wNorm, so the map learns in normalised space.
    		for(int i=0;i<examples.Examples.Length;++i)
    		{
    			USnap_SnWall_Design_Search_Example example = examples.example(i);
    			//read inputs
    			List<float> inputs = new List<float>();
    			for(int j=0;j<inputN;++j)
    			{
	    			float val							= ((REntryFloat)example.GetEntry(search.activeInputEntries[j].AfterLast("."))).w;
	    			REntryFloat input					= GetActualParameterEntry(search.activeInputEntries[j]);
	    			input.w = val;
	    			inputs.Add(input.wNorm);
    			}
    			map.SetInput(inputs.ToArray());
    			//read outputs
    			List<float> outputs = new List<float>();
    			for(int j=0;j<outputN;++j)
    			{
	    			float val							= ((REntryFloat)example.GetEntry(search.activeOutputEntries[j].AfterLast("."))).w;
	    			REntryFloat result					= GetActualParameterEntry(search.activeOutputEntries[j]);
	    			result.w = val;
	    			outputs.Add(result.wNorm);
    			}
    			actualParameters.totalCost = example.totalCost;
    			outputs.Add(actualParameters.TotalCost.wNorm);
    			map.WithOutput(outputs.ToArray());
    		}
    		// Called once after all points are added; the map is only marked built after this.
    		map.RFinalize();
    		isModelBuilt = true;
    	}
    }
    /// <summary>
    /// Alternative fit that normalises inputs with the given range entries (indexed in
    /// activeInputEntries order) but feeds raw output and cost values. It does not touch
    /// isModelBuilt or any entry bounds.
    /// </summary>
    public void BuildMap(REntryV3[] inputEntries)
    {
    	map = new RMap();
    	int inputN	= search.activeInputEntries.Length;
    	int outputN	= search.activeOutputEntries.Length;
    	for(int i=0;i<examples.Examples.Length;++i)
    	{
    		var example = examples.example(i);
    		//read inputs
    		List<float> inputs = new List<float>();
    		for(int j=0;j<inputN;++j)
    		{
    			var val		= ((REntryFloat)example.GetEntry(search.activeInputEntries[j].AfterLast("."))).w;
    			inputs.Add(inputEntries[j].w.GetNormalR(val));
    		}
    		map.SetInput(inputs.ToArray());
    		//read outputs
    		List<float> outputs = new List<float>();
    		for(int j=0;j<outputN;++j)
    		{
    			var val		= ((REntryFloat)example.GetEntry(search.activeOutputEntries[j].AfterLast("."))).w;
    			outputs.Add(val);
    		}
    		outputs.Add(example.TotalCost.w);
    		map.WithOutput(outputs.ToArray());
    	}
    	map.RFinalize();
    }
    /// <summary>
    /// Anneals over [0,1] for each input using the stored iteration count, T and dT with Anneal as
    /// the cost. It writes the best point into the actual inputs, then evaluates the map once more
    /// so the actual outputs and cost match that point, because Anneal's last call need not have
    /// been the best.
    /// </summary>
    public void Search()
    {
    	if(inLearn)
    		return;
    	anneal = new RAnneal();
    	int n = search.activeInputEntries.Length;
    	float[] x0 = new float[n];
    	float[] x1 = new float[n];
    	for(int i=0;i<n;++i)
    	{
    		x0[i] = 0;
    		x1[i] = 1;
    	}
    	int Iterations	= (int)annealingParameters.Iterations;
    	float T			= (float)annealingParameters.T;
    	float dT		= (float)annealingParameters.dT;
    	anneal.Search(x0, x1, Iterations, T, dT, Anneal);
    	int index=0;
    	List<float> inputs = new List<float>();
    	foreach(var entry in search.activeInputEntries)
    	{
    		var input					= GetActualParameterEntry(entry);
    		input.wNorm = anneal.BestVals[index];
    		inputs.Add(input.wNorm);
    		++index;
    	}
    	map.SetInput(inputs.ToArray());
    	var results = map.Outputs;
    	int m = search.activeOutputEntries.Length;
    	for(int j=0;j<m;++j)
    	{
    		var result					= GetActualParameterEntry(search.activeOutputEntries[j]);
    		result.wNorm = results[j];
    	}
    	actualParameters.TotalCost.wNorm = results[m];
    }
    /// <summary>
    /// Tunes the annealer once with fixed settings (10000 iterations, T 1, dT 0.9) and stores the
    /// best temperature, cooling step and iteration count for Search and SearchForOptimum to use.
    /// </summary>
    public void InitSearch()
    {
    	annealIterationSearch = new RAnnealIterationSearch();
    	int n = search.activeInputEntries.Length;
    	float[] x0 = new float[n];
    	float[] x1 = new float[n];
    	for(int i=0;i<n;++i)
    	{
    		x0[i] = 0;
    		x1[i] = 1;
    	}
    	int Iterations	= 10000;
    	float T			= 1;
    	float dT		= .9f;
    	annealIterationSearch.Search(x0, x1, Iterations, T, dT, Anneal);
		annealingParameters.T.w	= annealIterationSearch.BestTemperature;
		annealingParameters.dT.w	= annealIterationSearch.BestTemperatureChange;
		annealingParameters.Iterations.v = annealIterationSearch.BestIterationCount;
    }
    /// <summary>
    /// Sums k times the squared normalised gap between desired and actual for each input, output
    /// and the cost, counting only entries marked important. Example: desired 0.3, actual 0.5 gives
    /// 0.04 × 100000 = 4000. Each call overwrites the actual entries with the trial point.
    /// </summary>
    public float Anneal(float[] x)
    {
    	int i = 0;
    	float sum	= 0;
    	float k		= 100000;
    	List<float> inputs = new List<float>();
    	foreach(var entry in search.activeInputEntries)
    	{
    		var desired					= GetDesiredParameterEntry(entry);
    		var actual					= GetActualParameterEntry(entry);
    		// Unticked parameters get weight 0, so they cannot affect the score.
    		int w						= GetParameterImportanceEntry(entry).v ? 1 : 0;
    		actual.wNorm				= x[i];
    		inputs.Add(actual.wNorm);

			// Inputs, like outputs and cost below, compare normalised values.
    		sum += (desired.wNorm - actual.wNorm).Sqr() * k * w;
    		++i;
    	}
    	map.SetInput(inputs.ToArray());
    	float[] results = map.Outputs;
    	
    	int m = search.activeOutputEntries.Length;
    	for(int j=0;j<m;++j)
    	{
    		var desired					= GetDesiredParameterEntry(search.activeOutputEntries[j]);
    		var actual					= GetActualParameterEntry(search.activeOutputEntries[j]);
    		int w						= GetParameterImportanceEntry(search.activeOutputEntries[j]).v ? 1 : 0;
    		actual.wNorm					= results[j];
    		sum += (desired.wNorm - actual.wNorm).Sqr() * k * w;
    	}
    	{
			var desired					= desiredParameters.TotalCost;
			var actual					= actualParameters.TotalCost;
			int w						= parameterImportance.TotalCost.v ? 1 : 0;
			actual.wNorm				= results[m];
			sum += (desired.wNorm - actual.wNorm).Sqr() * k * w;
    	}
    	return sum;
    }
    /// <summary>
    /// Distance between the model's prediction and the freshly built example in normalised units;
    /// stays 1 until a Learn run finishes.
    /// </summary>
    public float learnScore = 1;
    public IEnumerator Learn_Coroutine()
    {
    	RebuildModel();
		inLearn = true;
    	// Only outputs whose names start with "FS" are kept important, each targeting its range
    	// value plus 0.01. With total cost also important, the search balances cost against those
    	// targets.
    	foreach(var entry in search.activeOutputEntries)
    	{
    		var import = GetParameterImportanceEntry(entry);
    		import.v = false;
   			if(entry.StartsWith("FS"))
   			{	   				
   				REntryFloat range			= (REntryFloat)search.ranges.GetEntry(entry);
   				var desired					= GetDesiredParameterEntry(entry);
    			desired.w = range.w + .01f;
    			import.v = true;
   			}
    	}
    	parameterImportance.TotalCost.v = true;
    	float cost = 0;
    	// Tries desired normalised cost 0, 0.05, 0.10 and so on, stopping at the first level where
    	// every FS output lands no more than 0.01 below target. If none qualifies, the loop ends
    	// once cost passes 1 and the last search's values remain.
    	while(cost <= 1)
    	{
    		desiredParameters.TotalCost.wNorm = cost;
    		SearchForOptimum();
   			bool ok = true;
   			foreach(var entry in search.activeOutputEntries)
   			{
   				if(entry.StartsWith("FS"))
	   			{	   				
	   				var desired					= GetDesiredParameterEntry(entry);
	    			var actual					= GetActualParameterEntry(entry);
	   				// Since desired is the range value plus 0.01, a range of 1.5 gives 1.51 and an
	   				// actual of 1.50 or more passes.
	   				if(actual.w < desired.w - .01f)
	   				{
	   					ok = false;
	   					break;
	   				}
	   			}
   			}
   			if(ok)
   				break;
   			cost += .05f;
   		}
   		int inputN	= search.activeInputEntries.Length;
    	int outputN	= search.activeOutputEntries.Length;
   		// Inputs are taken in real units (w, not wNorm); Y has one extra slot because the cost is
   		// read from Y[outputN].
   		RMapPoint example = new RMapPoint();
   		example.X = new float[inputN];
   		example.Y = new float[outputN + 1];
   		for(int i=0;i<inputN;++i)
   		{
			string entry = search.activeInputEntries[i];
			var actual = GetActualParameterEntry(entry);
   			example.X[i] = actual.w;
   		}
   		// Waits for the example build to finish; the outputs and cost are read from example.Y
   		// afterwards.
   		yield return StartCoroutine(search.actions.BuildExample_Coroutine(example));
   		// The new row joins the examples, but the model only fits it after isModelBuilt is cleared
   		// again.
   		USnap_SnWall_Design_Search_Example  actualExample = examples.Examples.AppendNewRowItem(examples, true) as USnap_SnWall_Design_Search_Example;
   		for(int i=0;i<inputN;++i)
   		{
   			actualExample.GetEntryFloat(search.activeInputEntries[i]).w = example.X[i];
   		}
   		for(int i=0;i<outputN;++i)
   		{
   			actualExample.GetEntryFloat(search.activeOutputEntries[i]).w = example.Y[i];
   		}
   		actualExample.totalCost = example.Y[outputN];
   		// Each computed value is normalised with the actual entry's bounds and compared with the
   		// predicted wNorm. Example: bounds 0..10, computed 6 gives 0.6, and against a prediction
   		// of 0.5 that adds 0.01. The squares are summed and rooted.
   		learnScore = 0;
   		for(int i=0;i<outputN;++i)
   		{
   			string entry = search.activeOutputEntries[i];
   			var range = GetActualParameterEntry(entry);
   			learnScore += ((actualExample.GetEntryFloat(entry).w - range.min)/(range.max - range.min) - range.wNorm).Sqr();
   		}
   		var range_ = actualParameters.TotalCost;
   		learnScore += ((actualExample.TotalCost.w - range_.min)/(range_.max - range_.min) - range_.wNorm).Sqr();
   		learnScore = learnScore.Sqrt();

		inLearn = false;
    }
    /// <summary>
    /// Same flow as Search, but with the one-sided OptimumAnneal cost and no inLearn check.
    /// </summary>
    public void SearchForOptimum()
    {
    	anneal = new RAnneal();
    	int n = search.activeInputEntries.Length;
    	float[] x0 = new float[n];
    	float[] x1 = new float[n];
    	for(int i=0;i<n;++i)
    	{
    		x0[i] = 0;
    		x1[i] = 1;
    	}
    	int Iterations	= (int)annealingParameters.Iterations;
    	float T			= (float)annealingParameters.T;
    	float dT		= (float)annealingParameters.dT;
    	anneal.Search(x0, x1, Iterations, T, dT, OptimumAnneal);
    	int index=0;
    	List<float> inputs = new List<float>();
    	foreach(var entry in search.activeInputEntries)
    	{
    		var input					= GetActualParameterEntry(entry);
    		input.wNorm = anneal.BestVals[index];
    		inputs.Add(input.wNorm);
    		++index;
    	}
    	map.SetInput(inputs.ToArray());
    	var results = map.Outputs;
    	int m = search.activeOutputEntries.Length;
    	for(int j=0;j<m;++j)
    	{
    		var result					= GetActualParameterEntry(search.activeOutputEntries[j]);
    		result.wNorm = results[j];
    	}
    	actualParameters.TotalCost.wNorm = results[m];
    }
    /// <summary>
    /// Inputs carry no penalty. An important output adds k times its squared gap only when it falls
    /// below its desired value, so exceeding a target is free; the cost term is two-sided. Example:
    /// desired 0.6 with actual 0.7 adds nothing, while actual 0.5 adds 0.01 × 100000 = 1000.
    /// </summary>
    public float OptimumAnneal(float[] x)
    {
    	int i	= 0;
    	float sum	= 0;
    	float k		= 100000;
    	List<float> inputs = new List<float>();
    	foreach(var entry in search.activeInputEntries)
    	{
    		var actual					= GetActualParameterEntry(entry);
    		actual.wNorm				= x[i];
    		inputs.Add(actual.wNorm);
    		++i;
    	}
    	map.SetInput(inputs.ToArray());
    	float[] results = map.Outputs;
    	
    	int m = search.activeOutputEntries.Length;
    	for(int j=0;j<m;++j)
    	{
    		var desired					= GetDesiredParameterEntry(search.activeOutputEntries[j]);
    		var actual					= GetActualParameterEntry(search.activeOutputEntries[j]);
    		int w						= GetParameterImportanceEntry(search.activeOutputEntries[j]).v ? 1 : 0;
    		actual.wNorm				= results[j];
    		if(actual.wNorm < desired.wNorm)
	    		sum += (desired.wNorm - actual.wNorm).Sqr() * k * w;
    	}
    	{
			var desired					= desiredParameters.TotalCost;
			var actual					= actualParameters.TotalCost;
			int w						= parameterImportance.TotalCost.v ? 1 : 0;
			actual.wNorm				= results[m];
			sum += (desired.wNorm - actual.wNorm).Sqr() * k * w;
    	}
    	return sum;
    }	
}
