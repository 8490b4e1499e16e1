using System;

namespace LorriMex
{
	/* Purpose: Routine to use simulated annealing search alogorithm
	 *  with the simplex algorithm to find the minimum of a function
	 *  having multidimensional input data.
	 */
	public class RAnneal : IRAnneal {
    protected DRAnneal annealDelegate; // user defined function
    protected DRAnnealL annealNormalDelegate;
    private float ftol = 1e-3f; /* roundoff limit */
    private float[] pb, y, psum, ptry;  // multidimensional arrays
    private float[][] p;
    private float yb = 1e30f; // current best solution
    private float yhi;
    private float tt;
    private int ndim;
    private int ihi;
    
    private float[] minVals, maxVals, vals;
    private int parameterCount;
		
		public RAnneal() {
			annealNormalDelegate = AnnealNormalFunction;
    }
    
    /// <summary>
    /// Maps a point in the unit cube onto the caller's ranges and scores it. Any coordinate outside
    /// [0,1] scores +infinity, so the simplex can never settle outside the bounds.
    /// </summary>
    private float AnnealNormalFunction(float[] nVals) {
      foreach(float val in nVals) if (val < 0 || val > 1) return float.PositiveInfinity;
      // Worked example: nVals[i]=0.25 with min 10 and max 50 gives 0.25*40+10 = 20.
      for(int i = 0; i < nVals.Length; i++) vals[i] = nVals[i] * (maxVals[i] - minVals[i]) + minVals[i];
      return annealDelegate(vals);
    }
    int ParameterCount {
      get {
        return parameterCount;
      }
      // Every assignment, even with an unchanged count, resets the simplex and the best score, so
      // each Search starts fresh.
      set {
        if (parameterCount != value) { // set arrays for multi dimensional data
          parameterCount = value;
          ndim = value;
          p = p.SetSize(ndim+1, ndim);
          y = y.SetLength(ndim + 1);
          psum = psum.SetLength(ndim);
          ptry = ptry.SetLength(ndim);
          pb = pb.SetLength(ndim);
          vals = vals.SetLength(ndim);
        }
        for(int i = 0; i < ndim + 1; i++) {
          float[] pRow = p[i];
          // Row 0 is the origin and row i sits at the unit vector e(i-1). For ndim=2 that gives
          // (0,0), (1,0), (0,1).
          for (int j = 0; j < ndim; j++) pRow[j] = i-1 == j ? 1.0f : 0.0f; // simplex starting points to begin
        }
        yb = float.PositiveInfinity;
      }
    }

    void GetPSum() {
      int i, j;
      float sum;
      for (j = 0; j < ndim; j++) {
        sum = 0.0f;
        for (i = 0; i <= ndim; i++) sum += p[i][j];
        psum[j] = sum;
      }
    }

    float Amotsa(float fac) {      
      // minimization subroutine
      // finds a new point by being able to climb a hill when computing downhill min
    	float fac1, fac2, valueOld, valueNew;
      float[] pRow;
      int j;
      // Extrapolates the highest vertex through the centroid of the others. fac=-1 reflects it, 2
      // expands, 0.5 contracts.
      fac1 = (1.0f - fac) / ndim;
      fac2 = fac1 - fac;
      pRow = p[ihi];
      for (j = 0; j < ndim; j++) ptry[j] = psum[j] * fac1 - pRow[j] * fac2;
      valueOld = annealNormalDelegate(ptry); // evaluate new function for an acceptable new point
      // Records the best point before the thermal noise is added, so BestScore is the true
      // unperturbed score.
      if (valueOld <= yb) {
        for (j = 0; j < ndim; j++) pb[j] = ptry[j];
        yb = valueOld;
      }
        // Ln of a uniform value in (0,1) is negative and tt is negative, so this adds a positive
        // random amount. The trial point is judged worse than it is, the opposite of the sign used
        // for the stored vertices.
        valueNew = valueOld - tt * RMathExtensions.Ln(RRandom.Float());
        if (valueNew < yhi) {
          // The vertex stores the unperturbed score, while yhi keeps the perturbed one for the
          // next comparison in this step.
          y[ihi] = valueOld;
          yhi = valueNew;
          for (j = 0; j < ndim; j++) {
            psum[j] += ptry[j] - pRow[j];
            pRow[j] = ptry[j];
          }
        }
    	return valueNew;
    }

    
    int Amebsa(float temperature) {      
    	int i, j, k, mpts = ndim + 1, returnValue = 1;
      
      float value, ysave, yhi1, yhi2, ylo, ynhi, rtol;
      // tt is the negated temperature, so each tt*Ln(rand) term is a positive fluctuation that
      // grows with temperature.
      tt = -temperature;
      GetPSum();
      for(;;) {
      	j = 0; ihi = 1; // determines which point is the highest (by calculation later)  by default
      	// Each vertex score gets fresh noise every pass. This noise is what lets uphill moves be
      	// accepted.
      	ynhi = ylo = y[0] + tt * RMathExtensions.Ln(RRandom.Float()); // assign data point for search

      	yhi = y[1] + tt * RMathExtensions.Ln(RRandom.Float());
      	if (ylo > yhi) { // ensure yhi is the largest
					ihi = 0; j = 1; ynhi = yhi; yhi = ylo; ylo = ynhi;
      	}
      	for(i = 2; i < mpts; i++) {

					yhi2 = y[i] + tt * RMathExtensions.Ln(RRandom.Float());
					if (yhi2 <= ylo) { // get lowest
						j = i; ylo = yhi2;
					}
					if (yhi2 > yhi) {
						ynhi = yhi; ihi = i; yhi = yhi2;
					} else if (yhi2 > ynhi) ynhi = yhi2;
				}
				// Relative spread between the best and worst perturbed scores. For example, 10 and
				// 10.004 give 2*0.004/20.004 ≈ 4e-4, which is below ftol, so the pass exits.
				rtol = 2.0f * RMathExtensions.Abs(yhi - ylo) / (RMathExtensions.Abs(yhi) + RMathExtensions.Abs(ylo));

      	// returnValue starts at 1 and falls by 2 per move, so it is negative after the first move.
      	// In practice this limits each call to roughly one simplex step.
      	if (rtol < ftol || returnValue < 0) { /* rtol small, normal exit but swap top rows for future */
					// Moves the lowest vertex into row 0 so the next call begins from it.
					ysave = y[0]; y[0] = y[j]; y[j] = ysave;
					float[] pRow1 = p[0];
          float[] pRow2 = p[j];
					for(i = 0; i < ndim; i++) { // swap arrays
						ysave = pRow1[i];
            pRow1[i] = pRow2[i];
            pRow2[i] = ysave;
					}
					break;
				}
				returnValue -= 2;
				value = Amotsa(-1.0f); /* reflect point */
				if (value <= ylo) { // instead of averaging the endpointing), reflect across centre
					value = Amotsa(2.0f); /* try reflecting, keep it going */
        } else if (value >= ynhi) {
					yhi1 = yhi;
					value = Amotsa(0.5f);
					if (value >= yhi1) { // if all fails shrink simplex, pull all in a little
						for(i = 0; i < mpts; i++) {
							if (i != j) {
                float[] pRow1 = p[i];
                float[] pRow2 = p[j];
								// Pulls every other vertex halfway toward the lowest vertex j.
								// psum briefly holds that single point so it can be scored, then
								// GetPSum rebuilds the real sums.
								for(k = 0; k < ndim; k++) pRow1[k] = psum[k] = 0.5f * (pRow1[k] + pRow2[k]);
								y[i] = annealNormalDelegate(psum);
							}
						}
						returnValue -= ndim;
						GetPSum();
					}
        } else returnValue++; /* remove least consistent, point in hill or valley found */
      }      
      return returnValue;
    }
		
    public virtual void Search(float[] minVals, float[] maxVals, int iterations, float temperature, float temperatureChange, DRAnneal annealDelegate) {
      // Must run first, because it sizes the arrays that the following lines index.
      ParameterCount = minVals.Length;
      this.minVals = minVals;
      this.maxVals = maxVals;
			this.annealDelegate = annealDelegate;
			// Scores the initial simplex before any annealing step can compare vertices.
			for(int i = 0; i < ndim + 1; i++) y[i] = annealNormalDelegate(p[i]);
			for(int i = 0; i < iterations; i++) {
        Amebsa(temperature); // Here,s where the fun happens!
        temperature *= temperatureChange;
      }
    }
		
    public virtual void Search(float[] minVals, float[] maxVals, int iterations, float temperature, float temperatureChange, DRAnneal annealDelegate, BoolDelegate cancel) {
      ParameterCount = minVals.Length;
      this.minVals = minVals;
      this.maxVals = maxVals;
			this.annealDelegate = annealDelegate;
			for(int i = 0; i < ndim + 1; i++) y[i] = annealNormalDelegate(p[i]);
			for(int i = 0; i < iterations; i++) {
        Amebsa(temperature); // Here,s where the fun happens!
        temperature *= temperatureChange;
        // Clamps to zero once the geometric cooling has made the noise negligible.
        if (temperature < 1e-6f) temperature = 0f;
        if (cancel()) break;
      }
    }

    
    public virtual float[] BestVals {
      get {
        for(int i = 0; i < pb.Length; i++) vals[i] = pb[i] * (maxVals[i] - minVals[i]) + minVals[i];
        return vals;
      }
    }
    
    public virtual float BestScore {
      get {
        return yb;
      }
    }
    
    public virtual void WriteResults() {
      Console.Write("BestScore = " + BestScore + ", BestVals = ");
      for(int i = 0; i < BestVals.Length; i++) {
        Console.Write(BestVals[i]);
        if (i < BestVals.Length - 1) Console.Write(", ");
      }
      Console.WriteLine();
    }
	}
}
