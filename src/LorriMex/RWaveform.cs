/*
 * Turns a sampled signal into spectra, short-time spectra and envelopes, and applies
 * piecewise-linear gain curves in time, velocity and frequency. Every transform goes through Four1
 * and RealFt, which work in place on a packed float array. ft holds that packed spectrum between
 * calls, so Time2Ft or FreqPhase2Ft must run before Ft2Freq, Ft2Phase or Ft2Time, and the inverse
 * steps overwrite it. Freq and Phase hold per-bin amplitude and phase, and FreqPhase2Time rebuilds
 * Time from them; the filters edit Freq between those two steps. The filter methods leave Time as
 * given and write their result to FilteredTime, while ComputeEnvelopeMedian replaces Time with a
 * high-passed copy and keeps the input in RawTime.
 */
namespace LorriMex
{
	using System;
	using UnityEngine;

	public class RWaveform
	{
		/// <summary>
		/// Divided by each VFilter x in FreqFilter() to give the time at which that point's gain
		/// applies.
		/// </summary>
		public float RayLength = 1e-6f;
		/// <summary>
		/// Time-gain curve for FreqFilter(): x is seconds from the first sample and y the factor; x
		/// must ascend because the lookup index only moves forward.
		/// </summary>
		public V2[] TFilter;
		/// <summary>
		/// Velocity-gain curve for FreqFilter(); RayLength / x must grow from one point to the
		/// next, so x falls along the array.
		/// </summary>
		public V2[] VFilter;
		/// <summary>(Hz, fraction transmitted)</summary>
		public V2[] FFilter;
		/// <summary>
		/// Signal samples; its length is SampleN, and the reordering in Four1 assumes a
		/// power-of-two length, as Convolution checks.
		/// </summary>
		public float[] Time;
		public float TimeMaxAmp;
		public float[] FilteredTime;
		public float FilteredTimeMaxAmp;
		public float[] RawFreq;
		public float[] RawTime;
		public float[] IAmp;
		public float IAmpMax;
		public float[] Amp;
		/// <summary>
		/// Per-bin amplitude with SampleN / 2 entries; entry 0 mixes DC and Nyquist (see Ft2Freq).
		/// </summary>
		public float[] Freq;
		public float[] Phase;
		public float[] Envelope;
		public int SamplesPerSec;
		/// <summary>
		/// Packed spectrum from RealFt, as long as the signal it came from; the inverse steps turn
		/// it back into time samples in place.
		/// </summary>
		float[] ft;
		/// <summary>
		/// Scratch waveform reused for every window in Time2Ftt.
		/// </summary>
		RWaveform ftt;
		public int FttWidth = 64;
		/// <summary>
		/// Rows are samples; columns are the first FttWidth / 2 bins of the window centred on that
		/// sample.
		/// </summary>
		public float[,] FttAmp;
		public float FttAmpMax;
		public float[,] FttPhase;
		public float[] Correlation;

		public RWaveform() { }
		/// <summary>
		/// The SampleN setter allocates Time, so SetValuesTo runs on a fresh array; Freq and Phase
		/// get SampleN / 2 bins, the count Ft2Freq produces.
		/// </summary>
		public RWaveform (int sampleN, int samplesPerSec)
		{
			this.SampleN = sampleN;
			this.SamplesPerSec = samplesPerSec;
			Time.SetValuesTo (0);
			Freq = new float[SampleN / 2];
			Freq.SetValuesTo (0);
			Phase = new float[Freq.Length];
			Phase.SetValuesTo (0);
		}
		/// <summary>
		/// Reads Time's length, or 0 when Time is null. The setter allocates only when Time is null
		/// and otherwise does nothing, so it cannot resize an existing trace.
		/// </summary>
		public int SampleN
		{
			get
			{ 
				return Time == null ? 0 : Time.Length;
			}
			set
			{
				if (Time == null)
					Time = new float[value];
			}
		}

		/// <summary>
		/// In-place complex FFT over d, read as d.Length / 2 interleaved (real, imaginary) pairs;
		/// isign 1 is forward and -1 inverse, and neither scales. It first reorders the pairs into
		/// bit-reversed index order, then merges transforms of length 2, 4, ... in butterfly
		/// passes.
		/// </summary>
		static void Four1 (float[] d, int isign)
		{
			int nn = d.Length;
			int n, m;
			n = m = 1;
			int mmax;
			while (n < nn)
			{
				if (m > n)
				{
					d.Swap (n - 1, m - 1);
					d.Swap (n, m);
				}
				// Steps m to the next bit-reversed index by clearing leading ones from the top
				// half down.
				mmax = nn >> 1;
				while (mmax >= 2 && m > mmax)
				{
					m -= mmax;
					mmax >>= 1;
				}
				n += 2;
				m += mmax;
			}
			{
				int mmax2;
				mmax = 2;
				while (nn > mmax)
				{ 
					mmax2 = mmax << 1;
					// Each pass doubles mmax; theta is the angle step between twiddle factors for
					// sub-transforms of mmax / 2 complex points.
					float theta = isign * (2 * Mathf.PI / mmax);
					float wtemp = RMathExtensions.Sin (theta / 2);
					// wpr is cos(theta) - 1 and wpi is sin(theta), so the updates at the end of
					// the i loop rotate (wr, wi) by theta without a Sin or Cos call per step.
					float wpr = -2f * wtemp * wtemp;
					float wpi = RMathExtensions.Sin (theta);
					float wr = 1;
					float wi = 0;
					int i;
					for (i = 1; i < mmax; i += 2)
					{
						for (m = i; m <= nn; m += mmax2)
						{
							n = m + mmax;
							float tempr = wr * d[n - 1] - wi * d[n];
							float tempi = wr * d[n] + wi * d[n - 1];
							d[n - 1] = d[m - 1] - tempr;
							d[n] = d[m] - tempi;
							d[m - 1] += tempr;
							d[m] += tempi;
						}
						wtemp = wr;
						wr = wtemp * wpr - wi * wpi + wr;
						wi = wi * wpr + wtemp * wpi + wi;
					} 
					mmax = mmax2;
				}
			}
		}

		/// <summary>
		/// RE[0], RE[N/2]; RE[1實數], RE[1虛數];
		/// RE[2實數], RE[2虛數]; RE[3], RE[3]...
		/// </summary>
		static void RealFt (float[] data, int isign)
		{
			//data = input相當於 x[n]
			int i, i1, i2, i3, i4, N;
			// Forward runs Four1 on data as N complex points, then untangles the result into the
			// spectrum of data.Length real samples. Inverse does the same steps in reverse, and
			// its output comes out data.Length / 2 times the original, which Ft2Time divides away.
			float c1 = 0.5f, c2, h1r, h1i, h2r, h2i, wr, wi, theta, wpr, wpi, wtemp;
			N = data.Length / 2;
			theta = Mathf.PI / N;
			if (isign == 1)
			{
				c2 = -0.5f;
				Four1 (data, 1);
			} else
			{
				c2 = 0.5f;
				theta = -theta;
			}
			wtemp = RMathExtensions.Sin (theta / 2);
			wpr = -2.0f * wtemp * wtemp;
			wpi = RMathExtensions.Sin (theta);
			wr = 1.0f + wpr;
			wi = wpi;
			int np3 = 1 + N + N;
			for (i = 0; i <= N / 2 - 2; i++) //N=1時,迴圈不會進來
			{ 
				// Pairs bin k = i + 1 with bin N - k: for N = 4, i = 0 gives i1 = 2 and i3 = 3
				// (bin 1), and i4 = 6 and i2 = 7 (bin 3).
				i2 = 1 + (i4 = (np3 - (i3 = 1 + (i1 = i + i + 2))));
				h1r = c1 * (data[i1] + data[i4]);
				h1i = c1 * (data[i3] - data[i2]);
				h2r = -c2 * (data[i3] + data[i2]);
				h2i = c2 * (data[i1] - data[i4]);
				data[i1] = h1r + wr * h2r - wi * h2i;
				data[i3] = h1i + wr * h2i + wi * h2r;
				data[i4] = h1r - wr * h2r + wi * h2i;
				data[i2] = -h1i + wr * h2i + wi * h2r;
				wtemp = wr;
				wr = wtemp * wpr - wi * wpi + wr;
				wi = wi * wpr + wtemp * wpi + wi;
			}
			if (isign == 1)
			{
				// DC and Nyquist are the sum and difference of the two parts of complex bin 0,
				// which the loop does not touch.
				data[0] = (h1r = data[0]) + data[1]; 
				data[1] = h1r - data[1];
			} else
			{
				// In the inverse they are separated again and halved by c1 before the complex
				// inverse.
				data[0] = c1 * ((h1r = data[0]) + data[1]); 
				data[1] = c1 * (h1r - data[1]);
				Four1 (data, -1);
			}
		}				
			
		/// <summary>
		/// Transforms two equal-length real arrays with one complex FFT: d1 goes into the real
		/// parts and d2 into the imaginary parts of f1, which must be 2 * d1.Length long. Length
		/// mismatches are only reported through RBase.Write, and the method carries on.
		/// </summary>
		static void TwoFFT (float[] d1, float[] d2, float[] f1, float[] f2)
		{
			// performs two FFTs
			// complex FFT of two real data vectors d1, d2 to find the Fourier transform of the data

			int n1 = d1.Length;
			int n2 = d2.Length;

			if (n1 != n2)
				RBase.Write ("Input data arrays length not equal");

			if (f1.Length != f2.Length || f1.Length != 2 * n1)
				RBase.Write ("Output data arrays length not equal");

			int nn2, j, n;
			int nn3 = 1 + (nn2 = n1 + n1);
			j = n = 0;
			while (n < n1)
			{                 // pack the two real arrays into one complex array
				f1[j] = d1[n];
				f1[j + 1] = d2[n];
				n++;
				j += 2;
			}

			Four1 (f1, 1);               // transform the complex array

			// The DC of d2 is the imaginary part of complex bin 0; for real input both DC
			// imaginary parts are zero.
			f2[0] = f1[1];
			f1[1] = f2[1] = 0.0f;
			n = 2;
			while (n <= n1)
			{                  // separate the two transform
				// Bin n and its mirror nn2 - n are split by the symmetry of real-input spectra:
				// the even real part and odd imaginary part go to f1, and the rest goes to f2.
				float rep = (f1[n] + f1[nn2 - n]) / 2f;
				float rem = (f1[n] - f1[nn2 - n]) / 2f;
				float aip = (f1[n + 1] + f1[nn3 - n]) / 2f;
				float aim = (f1[n + 1] - f1[nn3 - n]) / 2f;
				f1[n] = f1[nn2 - n] = rep;
				f1[nn3 - n] = -(f1[n + 1] = aim);
				f2[n] = f2[nn2 - n] = aip;
				f2[n + 1] = -(f2[nn3 - n] = rem);
				n += 2;
			}
		}

		/// <summary>
		/// Circular convolution of two equal, power-of-two-length real arrays, computed as the
		/// product of their spectra.
		/// </summary>
		public static void Convolve (float[] signal, float[] response, float[] convolution)
		{
			Convolution (signal, response, convolution, true);
		}

		public void Convolve (float[] response, float[] convolution)
		{
			Convolve (Time, response, convolution);
		}

		public static void DeConvolve (float[] signal, float[] response, float[] convolution)
		{
			Convolution (signal, response, convolution, false);
		}

		public void Deconvolve (float[] response, float[] convolution)
		{
			DeConvolve (Time, response, convolution);
		}

		/// <summary>
		/// Multiplies (forward) or divides (deconvolution) the packed spectra bin by bin, then
		/// inverse-transforms the result into convolution. Dividing by NN before the inverse
		/// cancels the N / 2 gain of the inverse RealFt, so the output is the plain circular sum.
		/// </summary>
		static void Convolution (float[] signal, float[] response, float[] convolution, bool forward)
		{
			int N = signal.Length;
			// Rejects N unless ln N / RMath.LN2 has a fractional part under 1e-6, that is, unless
			// N is a power of two, as the message says.
			if (RMathExtensions.Frac (RMathExtensions.Ln (N) / RMath.LN2) >= 1e-6f)
				throw new Exception ("Invalid Signal Length: Must be Power of Two");

			if (N != response.Length)
				throw new Exception ("Invalid Signal Length: Signal Lengths must match");

			convolution = convolution.SetLength (N);
			var f1= signal.Copy ();
			var f2 = response.Copy ();
			RealFt (f1, 1);
			RealFt (f2, 1);
			int NN = N / 2;
			for (int i = 0; i < N; i += 2)
			{
				float refl = f1[i]; 
				float imfl = f1[i + 1];
				float refr = f2[i];
				float imfr = f2[i + 1];
				if (forward)
				{
					convolution[i] = (refl * refr - imfl * imfr) / NN;
					convolution[i + 1] = (imfl * refr + refl * imfr) / NN;
				} else
				{
					float den = NN;
					float mag2 = refr * refr + imfr * imfr;
					// Bins where the response has squared magnitude at or below 1e-6 are set to
					// zero instead of divided, so near-empty response bins do not blow up the
					// result.
					if (mag2 <= 1e-6f)
						convolution[i] = convolution[i + 1] = 0;
					else
					{
						convolution[i] = (refl * refr + imfl * imfr) / mag2 / den;
						convolution[i + 1] = (imfl * refr - refl * imfr) / mag2 / den;
					}
				}
			}
			// Elements 0 and 1 are two separate real values (DC and Nyquist), not one complex
			// number, so the loop's complex result at i = 0 is replaced by two real products.
			if (forward)
			{
				convolution[0] = f1[0] * f2[0] / NN;
				convolution[1] = f1[1] * f2[1] / NN;
			} else
			{
				convolution[0] = f2[0] * f2[0] <= 1e-6f ? 0 : f1[0] / f2[0] / NN;
				convolution[1] = f2[1] * f2[1] <= 1e-6f ? 0 : f1[1] / f2[1] / NN;
			}
			RealFt (convolution, -1);
		}

		/// <summary>
		/// Cross-correlation: rcvSignal's spectrum times the conjugate of srcSignal's spectrum (the
		/// negated imaginary part below), inverse-transformed; the peak index gives the circular
		/// lag between the two.
		/// </summary>
		public static void Correlate (float[] srcSignal, float[] rcvSignal, float[] correlation)
		{
			int N = rcvSignal.Length;
			if (RMathExtensions.Frac (RMathExtensions.Ln (N) / RMath.LN2) >= 1e-6f)
				throw new Exception ("Invalid Signal Length: Must be Power of Two");

			if (N != srcSignal.Length)
				throw new Exception ("Invalid Signal Length: Signal Lengths must match");

			correlation = correlation.SetLength (N);
			var f1= rcvSignal.Copy ();
			var f2 = srcSignal.Copy ();
			RealFt (f1, 1);
			RealFt (f2, 1);
			int NN = N / 2;
			for (int i = 0; i < N; i += 2)
			{
				float rerr = f1[i]; 
				float imrr = f1[i + 1];
				float resig = f2[i];
				float imsig = -f2[i + 1];
				correlation[i] = (rerr * resig - imrr * imsig) / NN;
				correlation[i + 1] = (rerr * imsig + imrr * resig) / NN;
			}
			correlation[0] = f1[0] * f2[0] / NN;
			correlation[1] = f1[1] * f2[1] / NN;
			RealFt (correlation, -1);
		}

		/// <summary>
		/// Time is passed as the source signal and the argument as the received one.
		/// </summary>
		public void Correlate (float[] signal, float[] correlation)
		{
			Correlate (Time, signal, correlation);
		}

		/// <summary>
		/// Phase of each bin of the packed spectrum of signal; as in Ft2Phase, index 0 is the atan2
		/// of the Nyquist and DC values.
		/// </summary>
		public static void FtPhase (float[] signal, float[] phase)
		{
			float[] ft = signal.Copy ();
			RealFt (ft, 1);
			int N = ft.Length / 2;
			phase = phase.SetLength (N);
			int n, m;
			n = m = 0;
			while (n < N)
			{
				phase[n] = (ft[m] == 0 && ft[m + 1] == 0 ? 0 : Mathf.Atan2 (ft[m + 1], ft[m]));
				n++;
				m += 2;
			}
		}

		/// <summary>
		/// w.Time is a copy of the caller's array, so the high-pass that ComputeEnvelopeMedian
		/// writes back through Time2FreqPhase and FreqPhase2Time leaves the input signal as it was.
		/// </summary>
		public static float[] GetEnvelopeMedian (float[] signal, int fttWidth)
		{
			var w = new RWaveform ();
			w.Time = signal.Copy ();
			w.ComputeEnvelopeMedian (fttWidth);
			return w.IAmp;
		}

		public static float[] GetEnvelope (float[] signal, int fttWidth)
		{
			var w = new RWaveform ();
			w.Time = signal.Copy ();
			// The setter does nothing here because Time is already assigned, so SampleN already
			// reads signal.Length.
			w.SampleN = signal.Length;
			w.ComputeEnvelope (fttWidth);
			return w.IAmp;
		}
			
		/// <summary>
		/// Same computation as Ft2Freq, written to Amp instead of Freq.
		/// </summary>
		public void Ft2Amp ()
		{
			if (ft == null)
				throw new Exception ("RWaveform:Ft2Freq() Ft is null");
			int i, j;
			int N = ft.Length / 2;
			Amp = Amp.SetLength (N);
			i = j = 0;
			while (i < N)
			{
				Amp[i] = RMathExtensions.Dist (ft[j], ft[j + 1]) / N;
				i++;
				j += 2;
			}
			Amp[0] /= 2;
		}

		/// <summary>
		/// 由頻率域振幅轉換成頻率 振幅
		/// </summary>
		public void Ft2Freq ()
		{
			if (ft == null)
				throw new Exception ("RWaveform:Ft2Freq() Ft is null");
			int i, j;
			int N = ft.Length / 2;
			Freq = Freq.SetLength (N);
			i = j = 0;
			while (i < N)
			{
				// Divides |bin| by N = ft.Length / 2, so a cosine of amplitude A at bin k reads A.
				// Element 0 is sqrt(DC² + Nyquist²) and is halved below, so a constant reads its
				// own value: 8 samples of 3 give DC 24, and 24 / 4 / 2 = 3.
				Freq[i] = RMathExtensions.Dist (ft[j], ft[j + 1]) / N;
				i++;
				j += 2;
			}
			Freq[0] /= 2;
		}

		/// <summary>
		/// 由頻率域振幅(data)取出相位轉換成 [相位]
		/// </summary>
		public void Ft2Phase ()
		{
			if (ft == null)
				throw new Exception ("RWaveform:Ft2Phase() Ft is null");
			int i, j;
			int N = ft.Length / 2;
			Phase = Phase.SetLength (N);
			i = j = 0;
			while (i < N)
			{
				// Bin 0 gets atan2(Nyquist, DC), which FreqPhase2Ft turns back into both values;
				// an all-zero bin gets phase 0 instead of Atan2(0, 0).
				Phase[i] = (ft[j] == 0 && ft[j + 1] == 0 ? 0 : Mathf.Atan2 (ft[j + 1], ft[j]));
				i++;
				j += 2;
			}
		}

		public void Time2Ft ()
		{
			if (Time == null)
				throw new Exception ("RWaveform:Time2Ft() Time trace is null");
			// Copy, so the in-place RealFt leaves Time unchanged.
			ft = Time.Copy ();
			RealFt (ft, 1);
		}

		public void FilteredTime2Ft ()
		{
			if (FilteredTime == null)
				throw new Exception ("RWaveform:Time2Ft() FilteredTime trace is null");
			ft = FilteredTime.Copy ();
			RealFt (ft, 1);
		}

		/// <summary>
		/// Inverse-transforms ft in place, so ft holds time samples afterwards and must be rebuilt
		/// by Time2Ft or FreqPhase2Ft before another Ft2 call; dividing by NN undoes the N / 2 gain
		/// of the inverse.
		/// </summary>
		public void Ft2Time ()
		{
			if (ft == null)
				throw new Exception ("RWaveform:Ft2Phase() Ft is null");
			int i;
			int N = ft.Length;
			Time = Time.SetLength (N);
			int NN = N / 2;
			RealFt (ft, -1);
			for (i = 0; i < N; i++)
				Time[i] = ft[i] / NN;
		}

		public void Ft2FilteredTime ()
		{
			if (ft == null)
				throw new Exception ("RWaveform:Ft2Phase() Ft is null");
			int i;
			int N = ft.Length;
			FilteredTime = FilteredTime.SetLength (N);
			int NN = N / 2;
			RealFt (ft, -1);
			for (i = 0; i < N; i++)
				FilteredTime[i] = ft[i] / NN;
		}

		public void Time2Freq ()
		{
			Time2Ft ();
			Ft2Freq ();
		}

		public void Time2FreqPhase ()
		{
			Time2Ft ();
			Ft2Freq ();
			Ft2Phase ();
		}

		public void FilteredTime2FreqPhase ()
		{
			FilteredTime2Ft ();
			Ft2Freq ();
			Ft2Phase ();
		}

		public void FreqPhase2Time ()
		{
			FreqPhase2Ft ();
			Ft2Time ();
		}

		public void FreqPhase2FilteredTime ()
		{
			FreqPhase2Ft ();
			Ft2FilteredTime ();
		}

		/// <summary>
		/// Undoes Ft2Freq and Ft2Phase: amplitude times N, doubled for bin 0, then split into the
		/// cos and sin of the phase. Because bin 0 sits at angle atan2(Nyquist, DC), that split
		/// puts DC back in ft[0] and Nyquist in ft[1].
		/// </summary>
		public void FreqPhase2Ft ()
		{
			if (Freq == null || Phase == null)
				throw new Exception ("RWaveform:FreqPhase2Ft() freq and/or phase is null");
			int i, j;
			int N = Freq.Length;
			ft = ft.SetLength (N * 2);
			i = j = 0;
			while (i < N)
			{ 
				float f = Freq[i] * N;
				if (i == 0)
					f *= 2;
				float p = Phase[i];
				ft[j] = f * RMathExtensions.Cos (p);
				ft[j + 1] = f * RMathExtensions.Sin (p);
				i++;
				j += 2;
			}
		}

		/// <summary>
		/// Envelope from each sample and its forward difference; the last sample copies the one
		/// before, so SampleN must be at least 2.
		/// </summary>
		public void ComputeEnvelope ()
		{
			IAmp = Time.Copy ();
			// IAmp[j + 1] is read before it is overwritten, so each step still sees original
			// samples.
			for (int j = 0; j < SampleN - 1; j++)
				IAmp[j] = RMathExtensions.Sqrt (SampleN / 16f * RMathExtensions.Sqr (IAmp[j + 1] - IAmp[j]) + RMathExtensions.Sqr (IAmp[j]));
			IAmp[SampleN - 1] = IAmp[SampleN - 2];
		}

		/// <summary>
		/// Root-sum-of-squares of each sample's short-time bin amplitudes; FttWidth is stored
		/// because Time2Ftt and Ftt2IAmp both read it.
		/// </summary>
		public void ComputeEnvelope (int fttWidth)
		{
			FttWidth = fttWidth;
			Time2Ftt ();
			Ftt2IAmp ();
		}

		public void ComputeFilteredEnvelope (int fttWidth)
		{
			FttWidth = fttWidth;
			FilteredTime2Ftt ();
			Ftt2IAmp ();
		}

		public void ComputeEnvelopeMedian (int fttWidth)
		{
			FttWidth = fttWidth;
			RawTime = Time.Copy ();
			Time2FreqPhase ();
			// Bin i is i * SamplesPerSec / SampleN Hz, so zeroing bins 0 through 2 * SampleN /
			// FttWidth removes everything up to bin 2 of an FttWidth window; for 1024 samples and
			// width 64 that is bins 0 to 32.
			int n = SampleN / FttWidth * 2;
			for (int i = 0; i <= n; i++)
				Freq[i] = 0;
			FreqPhase2Time ();
			FilteredTime = Time.Copy ();
			Time2Ftt ();
			Ftt2IAmpMedian ();
		}

		/// <summary>
		/// Short-time spectrum: for each sample i, a window of FttWidth samples starting w2 before
		/// i, wrapping past either end, is weighted by a triangle and transformed by ftt. For width
		/// 4 and i = 0 it reads samples SampleN - 2, SampleN - 1, 0 and 1 with weights 0, 0.5, 1
		/// and 0.5.
		/// </summary>
		public void Time2Ftt (float[] time)
		{
			int w2 = FttWidth / 2;
			if (ftt == null || ftt.SampleN != FttWidth)
				ftt = new RWaveform ();
			// The SampleN setter only allocates when Time is null, so ftt is rebuilt whenever
			// FttWidth no longer matches its window length.
			ftt.SampleN = FttWidth;
			FttAmp = FttAmp.SetSize (SampleN, w2);
			FttPhase = FttPhase.SetSize (SampleN, w2);
			for (int i = 0; i < SampleN; i++)
			{
				for (int j = 0; j < FttWidth; j++)
				{
					int k = (i + j - w2 + SampleN) % SampleN;
					ftt.Time[j] = time[k] * (1 - Mathf.Abs (2f * j / FttWidth - 1));
				}
				// Only the first w2 bins are stored; ftt.Freq has exactly w2 entries.
				ftt.Time2FreqPhase ();
				for (int j = 0; j < w2; j++)
				{
					FttAmp[i, j] = ftt.Freq[j];
					FttPhase[i, j] = ftt.Phase[j];
				}
			}
		}

		public void Time2Ftt ()
		{
			Time2Ftt (Time);
		}

		public void FilteredTime2Ftt ()
		{
			Time2Ftt (FilteredTime);
		}

		public void Ftt2IAmp ()
		{
			int i, j;
			int w2 = FttWidth / 2;
			IAmp = IAmp.SetLength (SampleN);
			for (i = 0; i < SampleN; i++)
			{
				j = 0;
				float e = 0f;
				while (j < w2)
				{
					e += RMathExtensions.Sqr (FttAmp[i, j]);
					j++;
				}
				IAmp[i] = RMathExtensions.Sqrt (e);
			}
		}

		/// <summary>
		/// For each sample, the median of its w2 short-time bin amplitudes times w2; sample is
		/// refilled for each row.
		/// </summary>
		public void Ftt2IAmpMedian ()
		{
			int i, j;
			int w2 = FttWidth / 2;
			var sample = new float[w2];
			IAmp = IAmp.SetLength (SampleN);
			for (i = 0; i < SampleN; i++)
			{ 
				for (j = 0; j < w2; j++)
					sample [j] = FttAmp [i, j];
				IAmp[i] = sample.Median () * w2;
			}
		}

		/// <summary>
		/// Scales each bin's amplitude by a gain from filter, a list of (Hz, gain) points in
		/// ascending Hz: the first gain applies below the first point, the last gain above the last
		/// point, and linear interpolation between them. With (0, 0), (100, 1) and 1024 samples at
		/// 1000 per second, bin 51 sits at about 49.8 Hz and gets gain 0.498.
		/// </summary>
		public void FreqFilter (V2[] filter, int samplesPerSec)
		{
			if (filter == null || filter.Length == 0)
				return;
			SampleN = Time.Length;
			var t = Time.Copy ();
			Time2FreqPhase ();
			for (int i = 0; i < Freq.Length; i++)
			{ 
				float f = i / ((float)SampleN / samplesPerSec); 
				for (int j = 0; j < filter.Length; j++)
				{
					if ((j == 0 && f <= filter [j].x) || (j == filter.Length - 1 && f >= filter [j].x))
					{
						Freq [i] *= filter [j].y; 
						break;
					}
					if (j < filter.Length - 1 && f < filter [j + 1].x)
					{
						Freq [i] *= (f - filter [j].x) * (filter [j + 1].y - filter [j].y) / (filter [j + 1].x - filter [j].x) + filter [j].y; 
						break;
					}
				}
			}
			FreqPhase2Time ();
			// Puts the saved copy back, so Time is the input again and FilteredTime holds the
			// result.
			float[] swap = Time;
			Time = t;
			FilteredTime = swap;
		}

		/// <summary>
		/// Filters a copy of signal; the SampleN assignment does nothing because Time is already
		/// set.
		/// </summary>
		public static float[] FreqFilter (float[] signal, V2[] filter, int samplesPerSec)
		{
			var w = new RWaveform ();
			w.Time = signal.Copy ();
			w.SampleN = signal.Length;
			w.SamplesPerSec = samplesPerSec;
			w.FreqFilter (filter, samplesPerSec);
			return w.FilteredTime;
		}

		/// <summary>
		/// The time and velocity gains are applied both before and after the frequency gain. Where
		/// VFilter is set, samples that fall outside its curve are zeroed. A null FFilter applies
		/// no frequency gain. Time is restored afterwards, and the result goes to FilteredTime.
		/// </summary>
		public void FreqFilter ()
		{
			int i = 0;
			var t = Time.Copy ();
			if (TFilter != null && TFilter.Length > 0)
			{
				i = 0;
				for (int j = 0; j < Time.Length; j++)
				{ 
					float f = (float)j / SamplesPerSec;
					// i only moves forward, since f grows with j, and stops on the first point
					// later than f; samples before the first point or after the last keep their
					// value. With (0, 1), (1, 2) at 100 samples per second, sample 50 (0.5 s) gets
					// gain 1.5.
					while (i < TFilter.Length && TFilter [i].x <= f)
						i++;
					if (i > 0 && i < TFilter.Length)
						Time [j] *= (f - TFilter [i - 1].x) * (TFilter [i].y - TFilter [i - 1].y) / (TFilter [i].x - TFilter [i - 1].x) + TFilter [i - 1].y;
				}
			}
			if (VFilter != null && VFilter.Length > 0)
			{
				i = 0;
				for (int j = 0; j < Time.Length; j++)
				{ 
					float f = (float)j / SamplesPerSec;
					// A VFilter point applies at time RayLength / x, so this forward scan needs
					// those times to ascend.
					while (i < VFilter.Length && RayLength / VFilter [i].x <= f)
						i++;
					if (i > 0 && i < VFilter.Length)
						Time [j] *= (f - RayLength / VFilter [i - 1].x) * (VFilter [i].y - VFilter [i - 1].y) / (RayLength / VFilter [i].x - RayLength / VFilter [i - 1].x) + VFilter [i - 1].y;
					else
						Time [j] = 0;
				}
			}
			/////Time域 做振幅調整結束
			/////開始做頻率域調整
			Time2FreqPhase ();
			// Keeps the amplitudes from before the frequency gain.
			RawFreq = new float[Freq.Length];
			i = 0;
			for (int j = 0; j < Freq.Length; j++)
			{ 
				float f = (float)j * SamplesPerSec / SampleN;
				RawFreq [j] = Freq [j];
				// The same forward scan over FFilter in Hz; bins outside its range keep their
				// amplitude.
				while (FFilter != null && i < FFilter.Length && FFilter [i].x <= f)
					i++;
				if (i > 0 && i < FFilter.Length)
					Freq [j] *= (f - FFilter [i - 1].x) * (FFilter [i].y - FFilter [i - 1].y) / (FFilter [i].x - FFilter [i - 1].x) + FFilter [i - 1].y;
			}
			// Writes the frequency-filtered signal into Time, which the second gain pass then
			// edits.
			FreqPhase2Time ();
			/////開始做第二次Time域 做振幅調整
			if (TFilter != null && TFilter.Length > 0)
			{
				i = 0;
				for (int j = 0; j < Time.Length; j++)
				{ 
					float f = (float)j / SamplesPerSec;
					while (i < TFilter.Length && TFilter [i].x <= f)
						i++;
					if (i > 0 && i < TFilter.Length)
						Time [j] *= (f - TFilter [i - 1].x) * (TFilter [i].y - TFilter [i - 1].y) / (TFilter [i].x - TFilter [i - 1].x) + TFilter [i - 1].y;
				}
			}
			if (VFilter != null && VFilter.Length > 0)
			{
				i = 0;
				for (int j = 0; j < Time.Length; j++)
				{ 
					float f = (float)j / SamplesPerSec;
					while (i < VFilter.Length && RayLength / VFilter [i].x <= f)
						i++;
					if (i > 0 && i < VFilter.Length)
						Time [j] *= (f - RayLength / VFilter [i - 1].x) * (VFilter [i].y - VFilter [i - 1].y) / (RayLength / VFilter [i].x - RayLength / VFilter [i - 1].x) + VFilter [i - 1].y;
					else
						Time [j] = 0;
				}
			}
			float[] swap = Time;
			Time = t;
			FilteredTime = swap;
		}

		/// <summary>
		/// Filters a copy of Time into FilteredTime; Time itself is untouched, but Freq, Phase and
		/// ft change when fFilter is given. Each curve is a flat array x0, y0, x1, y1, ... with
		/// ascending x, and every time is offset by delay. Below the first x the gain is y0, above
		/// the last x it is the last y, and between them it is interpolated.
		/// </summary>
		public void TimeFreqVelFilter (float[] tFilter, float delay, float[] fFilter, float[] vFilter, float rayLength)
		{
			if (Time == null || Time.Length == 0)
				throw new Exception ("Time == null || Time.Length == 0");
			FilteredTime = Time.Copy ();
			int i;
			if (tFilter != null && tFilter.Length > 0)
			{ 
				i = 0;
				for (int j = 0; j < FilteredTime.Length; j++)
				{
					float f = (float)j / SamplesPerSec + delay;
					if (f <= tFilter [0])
					{
						FilteredTime [j] *= tFilter [1];
						continue;
					}
					if (f >= tFilter [tFilter.Length - 2])
					{
						FilteredTime [j] *= tFilter [tFilter.Length - 1];
						continue;
					}
					// Stops with i on the first x above f, so interpolation uses the pairs at i -
					// 2 and i.
					while (i < tFilter.Length && tFilter [i] <= f)
						i += 2;
					FilteredTime [j] *= (f - tFilter [i - 2]) * (tFilter [i + 1] - tFilter [i - 1]) / (tFilter [i] - tFilter [i - 2]) + tFilter [i - 1];
				}
			}
			if (vFilter != null && vFilter.Length > 0 && rayLength > 0)
			{ 
				// v = rayLength / f falls as j grows, so this pass scans pairs downward from the
				// last one and interpolates between i and i + 2; samples at or before time 0 get
				// no velocity gain.
				i = vFilter.Length - 2;
				for (int j = 0; j < FilteredTime.Length; j++)
				{
					float f = (float)j / SamplesPerSec + delay;
					if (f > 0)
					{
						float v = rayLength / f;
						if (v <= vFilter [0])
						{
							FilteredTime [j] *= vFilter [1];
							continue;
						}
						if (v >= vFilter [vFilter.Length - 2])
						{
							FilteredTime [j] *= vFilter [vFilter.Length - 1];
							continue;
						}
						while (i > 0 && vFilter [i] >= v)
							i -= 2;
						FilteredTime [j] *= (v - vFilter [i]) * (vFilter [i + 3] - vFilter [i + 1]) / (vFilter [i + 2] - vFilter [i]) + vFilter [i + 1];
					}
				}
			}
			if (fFilter != null && fFilter.Length > 0)
			{
				// The frequency gain reads FilteredTime, so it already includes the first time and
				// velocity gains; the result goes back to FilteredTime.
				FilteredTime2FreqPhase ();
				i = 0;
				for (int j = 0; j < Freq.Length; j++)
				{ 
					float f = (float)j * SamplesPerSec / SampleN;
					if (f <= fFilter [0])
					{
						Freq [j] *= fFilter [1];
						continue;
					}
					if (f >= fFilter [fFilter.Length - 2])
					{
						Freq [j] *= fFilter [fFilter.Length - 1];
						continue;
					}
					while (i < fFilter.Length && fFilter [i] <= f)
						i += 2;
					Freq [j] *= (f - fFilter [i - 2]) * (fFilter [i + 1] - fFilter [i - 1]) / (fFilter [i] - fFilter [i - 2]) + fFilter [i - 1];
				}
				FreqPhase2FilteredTime ();
			}
			if (tFilter != null && tFilter.Length > 0)
			{ 
				i = 0;
				for (int j = 0; j < FilteredTime.Length; j++)
				{
					float f = (float)j / SamplesPerSec + delay;
					if (f <= tFilter [0])
					{
						FilteredTime [j] *= tFilter [1];
						continue;
					}
					if (f >= tFilter [tFilter.Length - 2])
					{
						FilteredTime [j] *= tFilter [tFilter.Length - 1];
						continue;
					}
					while (i < tFilter.Length && tFilter [i] <= f)
						i += 2;
					FilteredTime [j] *= (f - tFilter [i - 2]) * (tFilter [i + 1] - tFilter [i - 1]) / (tFilter [i] - tFilter [i - 2]) + tFilter [i - 1];
				}
			}
			if (vFilter != null && vFilter.Length > 0 && rayLength > 0)
			{ 
				i = 0;
				for (int j = 0; j < FilteredTime.Length; j++)
				{ 
					float f = (float)j / SamplesPerSec + delay;
					if (f > 0)
					{
						float v = rayLength / f;
						if (v <= vFilter [0])
						{
							FilteredTime [j] *= vFilter [1];
							continue;
						}
						if (v >= vFilter [vFilter.Length - 2])
						{
							FilteredTime [j] *= vFilter [vFilter.Length - 1];
							continue;
						}
						while (i < vFilter.Length && vFilter [i] <= v)
							i += 2;
						FilteredTime [j] *= (v - vFilter [i - 2]) * (vFilter [i + 1] - vFilter [i - 1]) / (vFilter [i] - vFilter [i - 2]) + vFilter [i - 1];
					}
				}
			}
		}

		/// <summary>
		/// A fresh instance has TFilter, VFilter and FFilter all null, so this returns signal
		/// passed through the forward and inverse transforms with no gain.
		/// </summary>
		public static float[] FreqFilter (float[] signal, int smpPerSec)
		{
			var w = new RWaveform ();
			w.Time = signal.Copy ();
			w.SamplesPerSec = smpPerSec;
			w.FreqFilter ();
			return w.FilteredTime;
		}
	}
}
