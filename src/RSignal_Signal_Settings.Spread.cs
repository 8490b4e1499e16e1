using System.Collections;
using UnityEngine;
using LorriMex;

/// <summary>
/// Spread frequency signal: every bin from freq0 to freq1 gets the same amplitude, so the energy is
/// spread evenly over the band, and the phases are chosen by simulated annealing so that the time
/// signal has the lowest crest factor (peak over rms).
/// </summary>
public partial class RSignal_Signal_Settings
{
	/// <summary>
	/// Crest factor of the real time signal of a spectrum; IFFT mirrors the lower half, so a copy is
	/// transformed.
	/// </summary>
	float CrestFactor(V2[] spectrum)
	{
		V2[] s = spectrum.Copy();
		s.IFFT();
		float peak = 0, sum = 0;
		for (int i = 0; i < s.Length; i++) { s[i].x.Abs().SetMax(ref peak); sum += s[i].x * s[i].x; }
		return sum > 0 ? peak / (sum / s.Length).Sqrt() : float.MaxValue;
	}

	/// <summary>
	/// Each temperature step tries 10 phase shifts per bin (Metropolis rule in accept), then shows
	/// the best signal so far, scaled to a peak of 1, and yields a frame. The phase shift shrinks and
	/// the temperature falls by 0.9 each step; a step that accepts nothing ends the search.
	/// </summary>
	IEnumerator Spread_Coroutine()
	{
		int sampleN = (int)SmpN;
		// IFFT rebuilds the Nyquist bin from bins N/2-2..N/2+2, so at least 8 samples are needed.
		if (sampleN < 8) yield break;
		freq0 = 1; freq1 = sampleN / 2 - 1; nn = freq1 - freq0 + 1;
		V2[] cur = new V2[sampleN];   // not ft, which CalcFt overwrites with the shown signal's transform
		for (int f = freq0; f <= freq1; f++) cur[f] = new V2(1, RRandom.Float() * 2 * RMath.PI).ToIQ();
		float cost = CrestFactor(cur), bestCost = cost, t = 0.05f;
		best_ft = cur.Copy();
		freqShift = RMath.PI;
		for (int step = 0; step < 100; step++)
		{
			int nsucc = 0;
			for (int k = 0; k < 10 * nn; k++)
			{
				int f = RRandom.Int(freq0, freq1);
				ft2 = cur.Copy();
				ft2[f] = new V2(1, cur[f].ToAmpPhase().y + (2 * RRandom.Float() - 1) * freqShift).ToIQ();
				float cost2 = CrestFactor(ft2);
				if (!accept(cost2 - cost, t)) continue;
				nsucc++; cur = ft2; cost = cost2;
				if (cost < bestCost) { bestCost = cost; best_ft = cur.Copy(); }
			}
			V2[] s = best_ft.Copy();
			s.IFFT();
			float peak = 0;
			for (int i = 0; i < sampleN; i++) s[i].x.Abs().SetMax(ref peak);
			rSignal.timeIQ = rSignal.timeIQ.SetLength(sampleN);
			for (int i = 0; i < sampleN; i++) rSignal.timeIQ[i] = new V2(peak > 0 ? s[i].x / peak : 0, 0);
			CalcFt();
			yield return null;
			t *= 0.9f; freqShift *= 0.95f;
			if (nsucc == 0) yield break;
		}
	}
}
