/*
 * Tunes simulated annealing itself: an outer RAnneal searches over starting temperature, cooling
 * factor and iteration count, and each point it tries runs a full inner RAnneal on the user's
 * function with those settings. The inner run's best score, plus a small penalty for longer runs,
 * becomes the outer objective, so cheaper settings win ties. Whenever that combined score
 * improves, the inner run's best parameter values are copied out. When the outer search finishes,
 * its best point is stored as the chosen temperature, cooling factor and iteration count.
 */
using System;

namespace LorriMex
{
	public class RAnnealIterationSearch : IRAnneal {
    protected DRAnneal annealSearchIterationDelegate;
    protected DRAnneal annealSearchDelegate;
    float[] minTempDtempIter, maxTempDtempIter, actualTempDtempIter;
    float[] minVals, maxVals, bestVals;
    int iterations;
    float temperature;
    float temperatureChange;

    float bestTemperature;
    float bestTemperatureChange;
    int bestIterationCount;
    
    /// <summary>
    /// Two separate instances are needed because each RAnneal keeps its own simplex and best point;
    /// the inner one is reused for every outer evaluation, and each of its Search calls resets its
    /// simplex and best score.
    /// </summary>
    RAnneal annealIteration = new RAnneal();
    RAnneal anneal = new RAnneal();

    float bestScore = float.PositiveInfinity; // (bestScore = anneal score + iteration count / max iteration count)
		
		public RAnnealIterationSearch() {
			annealSearchIterationDelegate = AnnealSearchIteration;
    }
    public float[] BestVals { // user functions
      get {
        return bestVals;
      }
    }
    
    public float BestScore {
      get {
        return bestScore;
      }
    }
    public void Search(float[] minVals, float[] maxVals, int iterations, float temperature, float temperatureChange, DRAnneal annealSearchDelegate) {
			this.minVals = minVals;
			this.maxVals = maxVals;
			this.iterations = iterations;
			this.temperature = temperature;
			this.temperatureChange = temperatureChange;
			this.annealSearchDelegate = annealSearchDelegate;
			bestVals = bestVals.SetLength(minVals.Length);

			// Search bounds, in order: temperature 0.01 to 10000, cooling factor 0.10 to 0.9999,
			// and iteration count 10 to 500.
			minTempDtempIter = new float[] {0.01f, 0.10f, 10};
			maxTempDtempIter = new float[] {10000, 0.9999f, 500};
			actualTempDtempIter = actualTempDtempIter.SetLength(3);
			
			// Reset so that a score from an earlier Search cannot block bestVals from being
			// updated.
			bestScore = float.PositiveInfinity;
			annealIteration.Search(minTempDtempIter, maxTempDtempIter, 500, 100, 0.98f, annealSearchIterationDelegate);
			BestTemperature = annealIteration.BestVals[0];
			BestTemperatureChange = annealIteration.BestVals[1];
			BestIterationCount = RMath.Floor(annealIteration.BestVals[2]);
    }
    public void Search(float[] minVals, float[] maxVals, int iterations, float temperature, float temperatureChange, DRAnneal annealSearchDelegate, BoolDelegate cancel) {
			this.minVals = minVals;
			this.maxVals = maxVals;
			this.iterations = iterations;
			this.temperature = temperature;
			this.temperatureChange = temperatureChange;
			this.annealSearchDelegate = annealSearchDelegate;

			bestVals = bestVals.SetLength(minVals.Length);

			minTempDtempIter = new float[] {0.01f, 0.10f, 10};
			maxTempDtempIter = new float[] {10000, 0.9999f, 500};
			actualTempDtempIter = actualTempDtempIter.SetLength(3);
			
			bestScore = float.PositiveInfinity;
			// Only the outer search checks cancel; each inner run started from
			// AnnealSearchIteration completes all of its iterations.
			annealIteration.Search(minTempDtempIter, maxTempDtempIter, 500, 100, 0.98f, annealSearchIterationDelegate, cancel);
			BestTemperature = annealIteration.BestVals[0];
			BestTemperatureChange = annealIteration.BestVals[1];
			BestIterationCount = RMath.Floor(annealIteration.BestVals[2]);
    }

    // From here down are my filthy auxiliaries
    protected float AnnealSearchIteration(float[] actualTempDtempIter) {
      float aTemperature = actualTempDtempIter[0];
      float aTemperatureChange = actualTempDtempIter[1];
      int aIterationCount = RMath.Round(actualTempDtempIter[2]);
      
      anneal.Search(minVals, maxVals, aIterationCount, aTemperature, aTemperatureChange, annealSearchDelegate);
			// The penalty is the iteration count divided by 500, so a run of 250 iterations adds
			// 0.5 to the inner best score.
			float annealScore = anneal.BestScore + aIterationCount / maxTempDtempIter[2];

			if (annealScore < bestScore) {
        bestScore = annealScore;
        // Copied element by element because RAnneal.BestVals returns its internal array, which the
        // next inner search overwrites.
        for(int i = 0; i < bestVals.Length; i++) bestVals[i] = anneal.BestVals[i];
			}
    	return annealScore;
    }
    public float BestTemperature {
      get {
        return bestTemperature;
      }
      set {
        bestTemperature = value;
      }
    }
    public float BestTemperatureChange {
      get {
        return bestTemperatureChange;
      }
      set {
        bestTemperatureChange = value;
      }
    }
    public int BestIterationCount {
      get {
        return bestIterationCount;
      }
      set {
        bestIterationCount = value;
      }
    }
    public void WriteResults() {
      // Prints the most recent inner run, which need not be the run whose values are held in
      // bestVals.
      anneal.WriteResults();
      Console.WriteLine("BestIterationCount = " + BestIterationCount + ", BestTemperature = " + BestTemperature + ", BestTemperatureChange = " + BestTemperatureChange);
    }
	}
}
