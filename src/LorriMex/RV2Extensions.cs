/*
 * Signal and geometry helpers for the V2/V3 vector types: polyline building and trimming, grid
 * iterators, parsing objects into V2, radix-2 FFTs (complex V2[] and interleaved real float/double
 * arrays), FFT-based correlation, convolution and deconvolution, sliding-window spectra and
 * envelopes, and arc-length or axis lookup along point lists. The public spectral methods all end
 * in Four1 or four1, which expect power-of-two lengths. Envelope and spectrogram methods keep
 * triangular windows and scratch buffers in public static fields. Those fields are reused by every
 * call, so one call's window can be replaced by the next call that uses a different length.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace LorriMex
{
	using UnityEngine;
	using LorriMex.Parser;

	public static class RV2Extensions
	{
		/// <summary>
		/// Triangular window for the double-precision GetEnvelope, cached until wN changes.
		/// </summary>
		public static double[] window;
		/// <summary>
		/// Scratch buffer, wN long, that holds one windowed, transformed slice at a time.
		/// </summary>
		public static double[] timeWindow;
		/// <summary>
		/// Transformed envelope of a single impulse, N long. The double GetEnvelope divides by it
		/// to undo the window's own response.
		/// </summary>
		public static double[] window_fft;
		/// <summary>
		/// Float counterparts of window and timeWindow, filled by AllocateWindowf.
		/// </summary>
		public static float[] windowf;
		public static float[] timeWindowf;
		#region addition
		/// <summary>
		/// If the step from the last point to p matches the previous step, the last point is moved
		/// to p instead of adding a point. Starting from (0,0),(1,0), appending (2,0) gives
		/// (0,0),(2,0). Appending (3,0) next adds a point, because the step (1,0) no longer equals
		/// (2,0). Lists with fewer than two points always grow.
		/// </summary>
		public static void AppendToPolyline(this List<V2> a, V2 p)
		{
			int count = a.Count;
			if (count <= 1 || !(p - a[count - 1]).AboutEquals(a[count - 1] - a[count - 2]))
				a.Add(p);
			else
				a[count - 1] = p;
		}

		/// <summary>
		/// Walks from the end backwards, so a removal never shifts points not yet visited. A point
		/// is dropped when the unit directions into and out of it agree within 0.01. The first and
		/// last points are always kept.
		/// </summary>
		public static void RemoveRedunantPoints(this List<V2> a)
		{
			for (int i = a.Count - 2; i >= 1; i--)
			{
				V2 v1 = a[i - 1];
				V2 v2 = a[i];
				V2 v3 = a[i + 1];
				V2 d2 = v2 - v1;
				V2 n2 = d2.Normalize;
				if (n2.AboutEquals((v3 - v2).Normalize,0.01f))
					a.RemoveAt(i);
			}
		}
		#endregion

		#region iterator
		/// <summary>
		/// Yields boxed V2 points row by row, x fastest. The half-step slack keeps accumulated
		/// float error from losing the last column or row. Step 1 from (0,0) to (2,2) yields nine
		/// points.
		/// </summary>
		public static IEnumerable IterateXY(this float step, V2 min, V2 max)
		{
			V2 p = min;
			float halfStep = step / 2;
			while (p.y <= max.y + halfStep)
			{
				p = new V2(min.x, p.y);
				while (p.x <= max.x + halfStep)
				{
					yield return p;
					p.x += step;
				}
				p.y += step;
			}
		}
		/// <summary>
		/// Like Iterate2, but z is never reset, so it counts every yield and equals y * max.x + x.
		/// </summary>
		public static IEnumerable Iterate3(this V2i max)
		{
			V3i p = V3i.zero;
			while (p.y < max.y)
			{
				p.x = 0;
				while (p.x < max.x)
				{
					yield return p;
					p.x++;
					p.z++;
				}
				p.y++;
			}
		}

		/// <summary>
		/// Row-major walk over the half-open range [0,max.x) × [0,max.y). Nothing is yielded if
		/// either bound is zero or negative.
		/// </summary>
		public static IEnumerable Iterate2(this V2i max)
		{
			V2i p = V2i.zero;
			while (p.y < max.y)
			{
				p.x = 0;
				while (p.x < max.x)
				{
					yield return p;
					p.x++;
				}
				p.y++;
			}
		}
		#endregion

		#region parse
		
		/// <summary>
		/// Null, an empty string and unknown types become V2.zero.
		/// </summary>
		public static V2 ToV2(this object o)
		{
			if (o == null)
				return V2.zero;
			else if (o is string)
			{
				string s = (string)o;
				if (s.IsEmpty())
					return V2.zero;
				s = s.ToLower();
				// A comma takes precedence over "~". "3,4" gives (3,4), and "5" goes to the
				// one-argument V2 constructor.
				string delimiter = s.Contains(",") ? "," : "~";
				if (s.Contains(delimiter))
				{
					string x = s.Before(delimiter);
					string y = s.After(delimiter);
					return new V2(x.ToFloat(), y.ToFloat());
				}
				else
				{
					return new V2(s.ToFloat());
				}
			}
			else if (o is V2)
				return (V2)o;
			else if (o is float)
				return new V2((float)o);
			else if (o is int)
				return new V2((int)o);
			else if (o is double)
				return new V2((float)(double)o);
			else
				return V2.zero;
		}
		#endregion
		/// <summary>
		/// Strings are split on "," and each piece goes to ToV2 alone, so "1,2" gives two entries,
		/// V2(1) and V2(2), not the point (1,2). Null adds one V2.zero.
		/// </summary>
		public static V2s ToV2s(this object o)
		{
			V2s v2s = new V2s();
			if (o is string)
			{
				string s = (string)o;
				s = s.ToLower();

				string[] ss = s.Split(",");
				foreach (string s1 in ss)
				{
					v2s.Add(ToV2(s1));
				}
			}
			else if (o is V2s)
			{
				foreach (V2 v2 in (V2s)o)
					v2s.Add(v2);
			}
			else if (o is V2)
				v2s.Add((V2)o);
			else if (o is float)
				v2s.Add(new V2((float)o));
			else if (o is int)
				v2s.Add(new V2((int)o));
			else if (o is double)
				v2s.Add(new V2((float)(double)o));
			else
				v2s.Add(V2.zero);

			return v2s;
		}

		/// <summary>
		/// Complex spectrogram. Row i holds the first w/2 FFT bins of a w-sample, triangle-weighted
		/// slice centred on sample i. The slice wraps around the ends of a.
		/// </summary>
		public static V2[,] GetFTT(this V2[] a, int w)
		{
			int wN = w / 2;
			int N = a.Length;
			V2[,] ftt = new V2[N, wN];
			V2[] data = new V2[w];
			for (int i = 0; i < N; i++)
			{
				for (int j = 0; j < w; j++)
				{
					int index = ((i + j - wN) + N) % N;
					data[j] = a[index] * (1f - ((float)(j + j) / (float)w - 1f).Abs());
				}
				data.FFT();
				for (int j = 0; j < wN; j++)
					ftt[i, j] = data[j];
			}
			return ftt;
		}
		/// <summary>
		/// Sums bin amplitudes per position as in GetFTT. The result is then passed through
		/// Deconvolution by a twice, and negative x parts are clamped to zero.
		/// </summary>
		public static float[] GetEnvelope(this V2[] a, int wN)
		{
			int wm = wN / 2;
			int N = a.Length;
			float[] env = new float[N];
			V2[] data = new V2[wN];
			for (int i = 0; i < N; i++)
			{
				for (int j = 0; j < wN; j++)
				{
					int index = ((i + j - wm) + N) % N;
					data[j] = a[index]*(1f-((float)(j + j) / (float)wN - 1f).Abs());
				}
				data.FFT();
				for (int j = 0; j < wm; j++)
					env[i] += data[j].ToAmpPhase().x;
			}
			V2[] tmp = new V2[a.Length];
			for (int i = 0; i < a.Length; i++)
			{
				tmp[i] = new V2(env[i],0f);
			}
			V2[] tmp2 = new V2[a.Length];
			tmp.Deconvolution(a, tmp2);
			V2[] tmp3 = new V2[a.Length];
			tmp2.Deconvolution(a, tmp3);
			for (int i = 0; i < a.Length; i++)
			{
				env[i] = RMathExtensions.Max(tmp3[i].x, 0f);
			}

			return env;
		}

		/// <summary>
		/// The window cache is rebuilt when wN or N differs from the previous call.
		/// </summary>
		public static double[] GetEnvelope(this double[] d, int wN)
		{
			int wm = wN / 2;
			int N = d.Length;
			double[] env = new double[N];
			if (window==null || window.Length!=wN || window_fft == null || window_fft.Length != N)
			{
				timeWindow = new double[wN];
				window = new double[wN];
				for (int i = 0; i < wN; i++)
				{
					// Triangle peaking at the centre: for wN = 4 the weights are 0, 0.5, 1, 0.5.
					window[i] = 1f - ((float)(i + i) / (float)wN - 1f).Abs();
				}
				double[] incident = new double[N];
				// Running the envelope over a unit impulse gives the window's own response.
				// Dividing by the impulse's spectrum shifts that response back by wm before it is
				// stored as window_fft.
				incident[wm] = 1;
				for (int i = 0; i < N; i++)
				{
					int j = 0;
					// The slice starts wm samples before i and wraps. For i = 0, wm = 2, N = 8 it
					// starts at index 6.
					int index = ((i - wm) + N) % N;
					while (j < wN)
					{
						timeWindow[j] = incident[index] * window[j];
						j++;
						index = ((index + 1) + N) % N;
					}
					timeWindow.realft(1);
					env[i] = 0;
					int rj = 0;
					int rindex = 0;
					// After realft, entries 2k and 2k+1 hold bin k. Bin 0 packs the zero-frequency
					// and top-frequency real terms.
					while (rj < wm)
					{
						env[i] += RMathExtensions.Sqrt(timeWindow[rindex].Sqr() + timeWindow[rindex + 1].Sqr());
						rj++;
						rindex += 2;
					}
				}
				incident.realft(1);
				env.convlv(incident, -1);

				window_fft = env.Copy();
				window_fft.realft(1);
			}

			for (int i = 0; i < N; i++)
			{
				int j = 0;
				int index = ((i - wm) + N) % N;
				while (j < wN)
				{
					timeWindow[j] = d[index] * window[j];
					j++;
					index = ((index + 1) + N) % N;
				}
				timeWindow.realft(1);
				env[i] = 0;
				int rj = 0;
				int rindex = 0;
				while (rj < wm)
				{
					env[i] += RMathExtensions.Sqrt(timeWindow[rindex].Sqr() + timeWindow[rindex + 1].Sqr());
					rj++;
					rindex += 2;
				}
			}
			// Divides out the cached impulse response, so the result is corrected for the window
			// shape and length.
			env.convlv(window_fft, -1);

			return env;
		}
		/// <summary>
		/// Same sliding magnitude sum as the double version, without the impulse correction. env
		/// starts at zero, so += gives a plain sum.
		/// </summary>
		public static float[] GetEnvelope(this float[] d, int wN)
		{
			int wm = wN / 2;
			int N = d.Length;
			float[] env = new float[N];
			AllocateWindowf(wN);

			for (int i = 0; i < N; i++)
			{
				int j = 0;
				int index = ((i - wm) + N) % N;
				while (j < wN)
				{
					timeWindowf[j] = d[index] * windowf[j];
					j++;
					index = ((index + 1) + N) % N;
				}
				timeWindowf.realft(1);
				// Clears the packed top-frequency term, so bin 0 contributes only the magnitude of
				// the zero-frequency term.
				timeWindowf[1] = 0;
				int rj = 0;
				int rindex = 0;
				while (rj < wm)
				{
					env[i] += RMathExtensions.Sqrt(timeWindowf[rindex].Sqr() + timeWindowf[rindex + 1].Sqr());
					rj++;
					rindex += 2;
				}
			}
			return env;
		}
		/// <summary>
		/// Magnitude spectrogram: row i holds the wm bin magnitudes of the slice centred on i.
		/// </summary>
		public static float[,] GetFtt(this float[] d, int wN)
		{
			int wm = wN / 2;
			int N = d.Length;
			float[,] ftt = new float[N, wm];
			AllocateWindowf(wN);
			for (int i = 0; i < N; i++)
			{
				int j = 0;
				int index = ((i - wm) + N) % N;
				while (j < wN)
				{
					timeWindowf[j] = d[index] * windowf[j];
					j++;
					index = ((index + 1) + N) % N;
				}
				timeWindowf.realft(1);
				timeWindowf[1] = 0;
				int rj = 0;
				int rindex = 0;
				while (rj < wm)
				{
					ftt[i, rj] += RMathExtensions.Sqrt(timeWindowf[rindex].Sqr() + timeWindowf[rindex + 1].Sqr());
					rj++;
					rindex += 2;
				}
			}
			return ftt;
		}
		/// <summary>
		/// Rebuilds the float window and scratch buffer only when the length changes.
		/// </summary>
		private static void AllocateWindowf(int wN)
		{
			if (windowf == null || windowf.Length != wN)
			{
				timeWindowf = new float[wN];
				windowf = new float[wN];
				for (int i = 0; i < wN; i++)
				{
					windowf[i] = 1f - ((float)(i + i) / (float)wN - 1f).Abs();
				}
			}
		}
		/// <summary>
		/// Returns the forward transform and leaves a untouched.
		/// </summary>
		public static V2[] GetFFT(this V2[] a)
		{
			V2[] dat = a.Copy();
			dat.FFT();
			return dat;
		}
		public static void FFT(this V2[] v2s)
		{
			v2s.Four1(1);
		}

		/// <summary>
		/// The inverse reads only the lower half of ft. Entries above N/2 are rebuilt from it, and
		/// ft is overwritten.
		/// </summary>
		public static void IFFT(this V2[] ft)
		{
			int N = ft.Length;

			//------ make conjugate mirror image
			int N2 = N / 2;

			const float pi = Mathf.PI;
			const float pi2 = pi*2;
			V2 minus = new V2(1, -1);

			for (int j = 1; j < N2; j++)
			{
				ft[N - j] = ft[j] * minus;
			}
			//------

			//------	frequency domain to time domain conversion
			float ta, tb1, tb2, tb3, tc;
			// The middle bin is rebuilt from its neighbours. Its .x is the mean of their
			// ToAmpPhase .x values. Its .y averages two linear extrapolations of .y, first brought
			// within pi of each other by adding or removing 2π.
			ta = ((ft[N2 - 1].ToAmpPhase().x + ft[N2 + 1].ToAmpPhase().x) / 2);
			tb1 = (2 * ft[N2 - 1].ToAmpPhase().y - ft[N2 - 2].ToAmpPhase().y);
			tb2 = (2 * ft[N2 + 1].ToAmpPhase().y - ft[N2 + 2].ToAmpPhase().y);
			tb3 = pi2;
			while (tb1 - tb2 > pi)
			{
				tb1 -= tb3;
			}
			while (tb1 - tb2 < -pi)
			{
				tb1 += tb3;
			}
			tc = ((tb1 + tb2) / 2);

			ft[N2] = (new V2(ta, tc)).ToIQ();
			//------

			//------	analog-inverse Fourier transform	
			ft.Four1(-1);
		}

		/// <summary>
		/// Multiplies each bin by its own NegY and transforms back. ans must be at least as long as
		/// data1.
		/// </summary>
		public static void AutoCorrelation(this V2[] data1, V2[] ans)
		{
			int n = data1.Length;
			data1.CopyValuesTo(ans);
			ans.FFT();
			for (int i = 0; i < n; i++)
				ans[i] = ans[i].ComplexMultiply(ans[i].NegY);
			ans.IFFT();
		}
		public static V2[] AutoCorrelation(this V2[] data1)
		{
			V2[] ans = data1.Copy();
			data1.AutoCorrelation(ans);
			return ans;
		}

		/// <summary>
		/// Same as AutoCorrelation, but each bin of data1 is multiplied by the NegY of data2's bin.
		/// data2 is copied, so neither input changes.
		/// </summary>
		public static void Correlation(this V2[] data1, V2[] data2, V2[] ans)
		{
			int n = data1.Length;
			V2[] tmp = data2.Copy();
			data1.CopyValuesTo(ans);
			tmp.FFT();
			ans.FFT();
			for (int i = 0; i < n; i++)
				ans[i] = ans[i].ComplexMultiply(tmp[i].NegY);
			ans.IFFT();
		}
		public static V2[] Correlation(this V2[] data1, V2[] data2)
		{
			V2[] ans = data1.Copy();
			data1.Correlation(data2, ans);
			return ans;
		}

		/// <summary>
		/// Zero-pads both inputs to the CeilPow2 length as real parts. The returned array has that
		/// padded length, but only the first sLen entries are filled.
		/// </summary>
		public static float[] Correlation(this float[] s, float[] r)
		{
			int sLen = s.Length;
			int rLen = r.Length;
			int len = RMathExtensions.CeilPow2(RMathExtensions.Max(sLen, rLen));
			V2[] sLong = new V2[len];
			V2[] rLong = new V2[len];


			for (int i = 0; i < sLen; i++)
				sLong[i].v.x = s[i];
			for (int i = 0; i < rLen; i++)
				rLong[i].v.x = r[i];

			V2[] rs = sLong.Correlation(rLong);
			float[] final = new float[len];
			for (int i = 0; i < sLen; i++)
				final[i] = rs[i].v.x;
			return final;
		}

		/// <summary>
		/// Circular convolution by bin-wise complex product. s, r and sr should share one
		/// power-of-two length.
		/// </summary>
		public static void Convolution(this V2[] s, V2[] r, V2[] sr)
		{
			int n = s.Length;
			V2[] tmp = r.Copy();
			s.CopyValuesTo(sr);
			tmp.FFT();
			sr.FFT();
			for (int i = 0; i < n; i++)
				sr[i] = sr[i].ComplexMultiply(tmp[i]);
			sr.IFFT();
		}
		public static V2[] Convolution(this V2[] s, V2[] r)
		{
			V2[] sr = s.Copy();
			s.Convolution(r, sr);
			return sr;
		}
		/// <summary>
		/// r is treated as a centred kernel: r[0] is lag 0, r[1..r2] are positive lags, and
		/// r[rLen-i] is placed at rLong[len-i] as lag -i. For rLen = 3, rLong[1] = r[1] and
		/// rLong[len-1] = r[2]. Padding to at least sLen + r2 + 1 means wrapped-around terms only
		/// read the zero padding.
		/// </summary>
		public static float[] Convolution(this float[] s, float[] r)
		{
			int sLen = s.Length;
			int rLen = r.Length;
			int r2 = rLen / 2;
			int len = RMathExtensions.CeilPow2(sLen + r2 + 1);
			int len2 = len / 2;
			V2[] sLong = new V2[len];
			V2[] rLong = new V2[len];


			for (int i = 0; i < sLen; i++)
				sLong[i].v.x = s[i];
			rLong[0].v.x = r[0];
			for (int i = 1; i <= r2; i++)
			{
				rLong[i].v.x = r[i];
				rLong[len - i].v.x = r[rLen - i];
			}

			V2[] rs = sLong.Convolution(rLong);
			float[] final = new float[sLen];
			for (int i = 0; i < sLen; i++)
				final[i] = rs[i].v.x;
			return final;
		}
		/// <summary>
		/// Bin-wise complex division of s's spectrum by r's, then an inverse transform.
		/// </summary>
		public static void Deconvolution(this V2[] s, V2[] r, V2[] ans)
		{
			int n = s.Length;
			V2[] tmp = r.Copy();
			s.CopyValuesTo(ans);
			tmp.FFT();
			ans.FFT();
			for (int i = 0; i < n; i++)
				ans[i] = ans[i].ComplexDivide(tmp[i]);
			ans.IFFT();
		}
		public static V2[] Deconvolution(this V2[] s, V2[] r)
		{
			V2[] ans = s.Copy();
			s.Deconvolution(r, ans);
			return ans;
		}
		/// <summary>
		/// Same padding and centred-kernel layout as the float Convolution, with division in place
		/// of the product.
		/// </summary>
		public static float[] Deconvolution(this float[] s, float[] r)
		{
			int sLen = s.Length;
			int rLen = r.Length;
			int r2 = rLen / 2;
			int len = RMathExtensions.CeilPow2(sLen + r2 + 1);
			int len2 = len / 2;
			V2[] sLong = new V2[len];
			V2[] rLong = new V2[len];


			for (int i = 0; i < sLen; i++)
				sLong[i].v.x = s[i];
			rLong[0].v.x = r[0];
			for (int i = 1; i <= r2; i++)
			{
				rLong[i].v.x = r[i];
				rLong[len - i].v.x = r[rLen - i];
			}

			V2[] rs = sLong.Deconvolution(rLong);
			float[] final = new float[sLen];
			for (int i = 0; i < sLen; i++)
				final[i] = rs[i].v.x;
			return final;
		}
		/// <summary>
		/// Copies src.Length entries, so dest must be at least that long.
		/// </summary>
		public static void CopyValuesTo(this V2[] src, V2[] dest)
		{
			for (int i = 0; i < src.Length; i++)
				dest[i] = src[i];
		}
		public static V2[] Copy(this V2[] v2s)
		{
			int N = v2s.Length;
			V2[] dat = new V2[N];
			for (int i = 0; i < N; i++)
				dat[i] = v2s[i];
			return dat;
		}
		private static void Swap(this V2[] v2s, int i, int j)
		{
			V2 tmp = v2s[i];
			v2s[i] = v2s[j];
			v2s[j] = tmp;
		}
		/// <summary>
		/// Works on packed realft spectra. Pairs from index 2 are multiplied by the conjugate of
		/// tmp. Entries 0 and 1 are real and scaled separately. Dividing by n/2 undoes the scale of
		/// the forward-and-inverse realft pair.
		/// </summary>
		public static void correl(this float[] data1, float[] data2, float[] ans)
		{
			int no2, n = data1.Length;
			float[] tmp = new float[n];
			for (int i = 0; i < n; i++)
			{
				ans[i] = data1[i];
				tmp[i] = data2[i];
			}
			ans.realft(1);
			tmp.realft(1);
			no2 = n >> 1;
			for (int i = 2; i < n; i = i + 2)
			{
				float tempr = ans[i];
				ans[i] = (ans[i] * tmp[i] + ans[i + 1] * tmp[i + 1]) / no2;
				ans[i + 1] = (ans[i + 1] * tmp[i] - tempr * tmp[i + 1]) / no2;
			}
			ans[0] *= tmp[0] / no2;
			ans[1] *= tmp[1] / no2;
			ans.realft(-1);
		}
		/// <summary>
		/// r must already hold a realft-packed spectrum of length n. isign 1 multiplies the
		/// spectra, and any other value divides them. A zero bin in r gives zero output instead of
		/// a division by zero.
		/// </summary>
		public static void convlv(this double[] d, double[] r, int isign)
		{
			int m, i;
			int n = d.Length;
			int nM = r.Length;

			d.realft(1);
			double fac;
			m = n >> 1;
			if (isign == 1)
			{
				i = 2;
				while (i < n)
				{
					double t2 = d[i];
					d[i] = (d[i] * r[i] - d[i + 1] * r[i + 1]) / m;
					d[i + 1] = (d[i + 1] * r[i] + t2 * r[i + 1]) / m;
					i += 2;
				}
				d[0] *= r[0] / m;
				d[1] *= r[1] / m;
			}
			else
			{
				i = 2;
				while (i < n)
				{
					// Dividing by a complex number is done as multiplying by its conjugate and
					// dividing by its squared magnitude, here also scaled by m.
					if ((fac = r[i].Sqr() + r[i + 1].Sqr()) == 0)
					{
						d[i] = d[i + 1] = 0;
					}
					else
					{
						fac /= m;
						double t2 = d[i];
						d[i] = (d[i] * r[i] + d[i + 1] * r[i + 1]) / fac;
						d[i + 1] = (d[i + 1] * r[i] - t2 * r[i + 1]) / fac;
					}
					i += 2;
				}
				if (r[0] == 0 || r[1] == 0)
				{
					d[0] = d[1] = 0;
				}
				else
				{
					d[0] /= r[0] * m;
					d[1] /= r[1] * m;
				}
			}
			d.realft(-1);
		}
		/// <summary>
		/// Transforms 2n real samples by treating them as n complex values. After the complex FFT,
		/// it separates the two interleaved halves using a recurrence for the twiddle factors. The
		/// forward result keeps the zero-frequency term in d[0] and the top-frequency term in d[1].
		/// </summary>
		public static void realft(this double[] d, int isign)
		{
			int i, i1, i2, i3, i4, n2p1;
			int n = d.Length / 2;
			double c1 = 0.5, c2, h1r, h1i, h2r, h2i;
			double wr, wi, wpr, wpi, wtemp, theta;

			theta = Mathf.PI / n;
			if (isign == 1)
			{
				c2 = -0.5;
				d.four1(1);
			}
			else
			{
				c2 = 0.5;
				theta = -theta;
			}
			wtemp = RMathExtensions.sin(theta / 2d);
			// wpr = cosθ − 1, written as −2sin²(θ/2) to keep precision for small θ. wr and wi then
			// step the rotation without calling cos each time.
			wr = 1d + (wpr = -2d * wtemp * wtemp);
			wi = wpi = RMathExtensions.sin(theta);
			n2p1 = n + n + 1;
			// Only n/2 − 1 pairs are processed. Each pass fixes bin i+1 together with its mirror
			// bin.
			int last = n / 2 - 2;
			for (i = 0; i <= last; i++)
			{
				i4 = 1 + (i3 = n2p1 - (i2 = 1 + (i1 = i + i + 2)));
				h1r = c1 * (d[i1] + d[i3]);
				h1i = c1 * (d[i2] - d[i4]);
				h2r = -c2 * (d[i2] + d[i4]);
				h2i = c2 * (d[i1] - d[i3]);
				double wih2i = wi * h2i;
				double wih2r = wi * h2r;
				double wrh2r = wr * h2r;
				double wrh2i = wr * h2i;
				d[i1] = h1r + wrh2r - wih2i;
				d[i2] = h1i + wrh2i + wih2r;
				d[i3] = h1r - wrh2r + wih2i;
				d[i4] = -h1i + wrh2i + wih2r;
				wr = (wtemp = wr) * wpr - wi * wpi + wr;
				wi = wi * wpr + wtemp * wpi + wi;
			}
			if (isign == 1)
			{
				d[0] = (h1r = d[0]) + d[1];
				d[1] = h1r - d[1];
			}
			else
			{
				d[0] = c1 * ((h1r = d[0]) + d[1]);
				d[1] = c1 * (h1r - d[1]);
				d.four1(-1);
			}
		}

		/// <summary>
		/// Float version: the d[0]/d[1] combination runs for both directions, and the inverse then
		/// halves them before calling four1.
		/// </summary>
		public static void realft(this float[] d, int isign)
		{
			int i, i1, i2, i3, i4, n2p1;
			int n = d.Length / 2;
			float c1 = 0.5f, c2, h1r, h1i, h2r, h2i;
			float wr, wi, wpr, wpi, wtemp, theta;

			theta = Mathf.PI / n;
			if (isign == 1)
			{
				c2 = -0.5f;
				d.four1(1);
			}
			else
			{
				c2 = 0.5f;
				theta = -theta;
			}
			wtemp = RMathExtensions.Sin(theta / 2f);
			wr = 1f + (wpr = -2f * wtemp * wtemp);
			wi = wpi = RMathExtensions.Sin(theta);
			n2p1 = n + n + 1;
			int last = n / 2 - 2;
			for (i = 0; i <= last; i++)
			{
				i4 = 1 + (i3 = n2p1 - (i2 = 1 + (i1 = i + i + 2)));
				h1r = c1 * (d[i1] + d[i3]);
				h1i = c1 * (d[i2] - d[i4]);
				h2r = -c2 * (d[i2] + d[i4]);
				h2i = c2 * (d[i1] - d[i3]);
				float wih2i = wi * h2i;
				float wih2r = wi * h2r;
				float wrh2r = wr * h2r;
				float wrh2i = wr * h2i;
				d[i1] = h1r + wrh2r - wih2i;
				d[i2] = h1i + wrh2i + wih2r;
				d[i3] = h1r - wrh2r + wih2i;
				d[i4] = -h1i + wrh2i + wih2r;
				wr = (wtemp = wr) * wpr - wi * wpi + wr;
				wi = wi * wpr + wtemp * wpi + wi;
			}
			d[0] = (h1r = d[0]) + d[1];
			d[1] = h1r - d[1];
			if (isign == -1)
			{
				d[0] *= c1;
				d[1] *= c1;
				d.four1(-1);
			}
		}

		/// <summary>
		/// In-place complex FFT on interleaved real/imaginary pairs. The index arithmetic uses
		/// 1-based positions, so j and m point at real parts as j−1 and m−1.
		/// </summary>
		private static void four1(this double[] d, int isign)
		{
			int n = d.Length;
			int j, m, mmax, istep;
			double tempr, tempi;
			double wtemp, wr, wpr, wpi, wi, theta;

			j = m = 1;
			// Bit-reversal reorder of the complex pairs, so the butterfly stages below can run in
			// place.
			while (j < n)
			{
				if (m > j)
				{
					d.Swap(j - 1, m - 1);
					d.Swap(j, m);
				}
				mmax = n >> 1;
				while (mmax >= 2 && m > mmax)
				{
					m -= mmax;
					mmax >>= 1;
				}

				j += 2;
				m += mmax;
			}

			// Each stage doubles the butterfly span until it covers the whole array.
			mmax = 2;
			while (n > mmax)
			{
				istep = mmax << 1;
				theta = isign * (2f * Math.PI / (double)mmax);
				wtemp = RMathExtensions.sin(0.5 * theta);
				wpr = -2.0 * wtemp * wtemp;
				wpi = RMathExtensions.sin(theta);
				wr = 1.0;
				wi = 0.0;
				m = 1;
				while (m < mmax)
				{
					j = m;
					while (j <= n)
					{
						int i = j + mmax;
						tempr = wr * d[i - 1] - wi * d[i];
						tempi = wr * d[i] + wi * d[i - 1];
						d[i - 1] = d[j - 1] - tempr;
						d[i] = d[j] - tempi;
						d[j - 1] += tempr;
						d[j] += tempi;
						j += istep;
					}
					wtemp = wr;
					wr = wr * wpr - wi * wpi + wr;
					wi = wi * wpr + wtemp * wpi + wi;
					m += 2;
				}
				mmax = istep;
			}
		}

		private static void four1(this float[] d, int isign)
		{
			int n = d.Length;
			int j, m, mmax, istep;
			float tempr, tempi;
			float wtemp, wr, wpr, wpi, wi, theta;

			j = m = 1;
			while (j < n)
			{
				if (m > j)
				{
					d.Swap(j - 1, m - 1);
					d.Swap(j, m);
				}
				mmax = n >> 1;
				while (mmax >= 2 && m > mmax)
				{
					m -= mmax;
					mmax >>= 1;
				}

				j += 2;
				m += mmax;
			}

			mmax = 2;
			while (n > mmax)
			{
				istep = mmax << 1;
				theta = isign * (2f * Mathf.PI / (float)mmax);
				wtemp = RMathExtensions.Sin(0.5f * theta);
				wpr = -2f * wtemp * wtemp;
				wpi = RMathExtensions.Sin(theta);
				wr = 1f;
				wi = 0f;
				m = 1;
				while (m < mmax)
				{
					j = m;
					while (j <= n)
					{
						int i = j + mmax;
						tempr = wr * d[i - 1] - wi * d[i];
						tempi = wr * d[i] + wi * d[i - 1];
						d[i - 1] = d[j - 1] - tempr;
						d[i] = d[j] - tempi;
						d[j - 1] += tempr;
						d[j] += tempi;
						j += istep;
					}
					wtemp = wr;
					wr = wr * wpr - wi * wpi + wr;
					wi = wi * wpr + wtemp * wpi + wi;
					m += 2;
				}
				mmax = istep;
			}
		}

		/// <summary>
		/// In-place radix-2 transform. iSign −1 gives the inverse and divides by N.
		/// </summary>
		private static void Four1(this V2[] v2s, int iSign) //fast Fourier transform
		{
			int N = v2s.Length;

			//------ bit-reversal
			int i, j;
			i = j = 0;
			while (i < N)
			{
				if (j > i)
				{
					v2s.Swap(i, j);
				}
				int m = N >> 1;
				while (m >= 1 && j >= m)
				{
					j -= m;
					m >>= 1;
				}
				i++;
				j += m;
			}
			//-------

			//------ butterfly operation
			int L;
			for (L = 1; N > L; L = L << 1)
			{
				int Lstep = (L << 1);
				V2 w, wp, wtmp;
				float theta = iSign * 2f * Mathf.PI / Lstep;
				// wp = (cosθ − 1, sinθ). Adding w·wp to w rotates w by θ for each m.
				wp = new V2(-2f * ((float)Math.Sin(0.5 * theta)).Sqr(), Mathf.Sin(theta));
				w = V2.XAxis;
				for (int m = 0; m < L; m++)
				{
					for (i = m; i < N; i = i + Lstep)
					{
						j = i + L;
						wtmp = w.ComplexMultiply(v2s[j]);
						v2s[j] = v2s[i] - wtmp;
						v2s[i] = v2s[i] + wtmp;
					}
					w = w + w.ComplexMultiply(wp);
				}
			}
			//------

			if (iSign == -1)
			{
				for (i = 0; i < N; i++)
				{
					v2s[i] /= (float)N;
				}
			}
		}

		/// <summary>
		/// Piecewise-linear interpolation through points ordered by x. Below the first point it
		/// extends the first segment, and past the end the last segment. For (0,0),(2,4): x = 1
		/// gives 2, and x = 3 gives 6.
		/// </summary>
		public static float GetY(this V2[] v2s, float x)
		{
			if (v2s == null)
				return 0;
			int N = v2s.Length;
			if (N == 0)
				return 0;

			V2 p = v2s[0];
			if (N == 1)
				return p.v.y;
			for (int i = 0; i < N - 1; i++)
			{
				V2 q = v2s[i + 1];
				if (x < q.v.x || i == N - 2)
				{
					return ((x - p.v.x) / (q.v.x - p.v.x)) * (q.v.y - p.v.y) + p.v.y;
				}
				else
				{
					p = q;
				}
			}
			return 0;
		}

		public static V2 GetDepthLocation(this V2[] a, float depth)
		{
			int i;
			return a.GetDepthLocation(depth,out i);
		}
		/// <summary>
		/// Walks along the polyline by arc length. For (0,0),(3,0),(3,4) with depth 5, the first
		/// segment uses up 3, and the remaining 2 of the 4-long second segment gives (3,2) with
		/// index 1. A depth past the total length returns the last point with index count−1.
		/// </summary>
		public static V2 GetDepthLocation(this V2[] a, float depth, out int index)
		{
			index = 0;
			int count = a.Length;
			if (count == 0)
				return V2.zero;
			if (count == 1)
			{
				return a[0];
			}
			float d = a[index].Distance(a[index + 1]);
			while (index < count - 1)
			{
				d = a[index].Distance(a[index + 1]);
				if (depth < d)
					break;
				depth -= d;
				index++;
			}
			V2 p;
			if (d > 0 && index < count - 1)
			{
				p = ((a[index + 1] - a[index]) * (depth / d) + a[index]);
			}
			else
			{
				index = count - 1;
				p = a[index];
			}
			return p;
		}

		/// <summary>
		/// Total polyline length, zero for fewer than two points.
		/// </summary>
		public static float GetMaxDepth(this V2[] a)
		{
			float depth = 0;
			for (int i = 1; i < a.Length; i++)
			{
				depth += a[i].Distance(a[i - 1]);
			}
			return depth;
		}

		public static V3 GetDepthLocation(this V3[] a, float depth)
		{
			int i;
			return a.GetDepthLocation(depth, out i);
		}
		/// <summary>
		/// Same walk as the V2 overload, for V3 points.
		/// </summary>
		public static V3 GetDepthLocation(this V3[] a, float depth, out int index)
		{
			index = 0;
			int count = a.Length;
			if (count == 0)
				return V3.zero;
			if (count == 1)
			{
				return a[0];
			}
			float d = a[index].Distance(a[index + 1]);
			while (index < count - 1)
			{
				d = a[index].Distance(a[index + 1]);
				if (depth < d)
					break;
				depth -= d;
				index++;
			}
			V3 p;
			if (d > 0 && index < count - 1)
			{
				p = ((a[index + 1] - a[index]) * (depth / d) + a[index]);
			}
			else
			{
				index = count - 1;
				p = a[index];
			}
			return p;
		}

		public static float GetMaxDepth(this V3[] a)
		{
			float depth = 0;
			for (int i = 1; i < a.Length; i++)
			{
				depth += a[i].Distance(a[i - 1]);
			}
			return depth;
		}

		public static V2 GetXLocation(this V2[] a, float x)
		{
			int i;
			return a.GetXLocation(x, out i);
		}
		public static V2 GetXLocation(this V2[] a, float x, out int index)
		{
			return a.GetXYLocation(x,0,out index);
		}
		public static V2 GetYLocation(this V2[] a, float y)
		{
			int i;
			return a.GetYLocation(y, out i);
		}
		public static V2 GetYLocation(this V2[] a, float y, out int index)
		{
			return a.GetXYLocation(y,1,out index);
		}
		/// <summary>
		/// axis selects the x (0) or y (1) component. Direction is decided from the first two
		/// points only. The walk stops at the first later point past xy, then interpolates the
		/// whole point linearly along that segment. For (0,0),(2,4) with axis 0 and xy 1, the
		/// result is (1,2). A value beyond the end returns the last point with index count−1.
		/// </summary>
		public static V2 GetXYLocation(this V2[] a, float xy,int axis, out int index)
		{
			index = 0;
			int count = a.Length;
			if (count == 0)
				return V2.zero;
			if (count == 1)
			{
				return a[0];
			}
			bool ascending = true;
			if (a[0][axis] > a[1][axis])
				ascending = false;

			float xyi = a[index + 1][axis];
			while (index < count - 1)
			{
				xyi = a[index + 1][axis];
				if (ascending && xy < xyi)
					break;
				if (!ascending && xy > xyi)
					break;
				index++;
			}
			V2 p;
			if (index < 0)
			{
				index = 0;
				p = a[0];
			}
			else if (index >= count - 1)
			{
				index = count - 1;
				p = a[index];
			}
			else
			{
				float delta = a[index + 1][axis] - a[index][axis];
				if (ascending && delta > 0 && index < count - 1)
				{
					p = ((a[index + 1] - a[index]) * ((xy - a[index][axis]) / delta) + a[index]);
				}
				else if (!ascending && delta < 0 && index < count - 1)
				{
					p = ((a[index + 1] - a[index]) * ((xy - a[index][axis]) / delta) + a[index]);
				}
				else
				{
					index = count-1;
					p = a[index];
				}
			}
			return p;
		}

	}
}
