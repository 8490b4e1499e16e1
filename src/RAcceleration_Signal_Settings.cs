/*
 * Holds the sampling parameters for a signal: sample count, rate, interval and duration.
 * ValueChanged keeps the three timing values consistent whenever one of them changes. Generate
 * writes a test signal into the parent RSignal's timeIQ. For Cos and Chirp it then calls CalcFt,
 * which transforms a copy and keeps the lower half of the bins as amplitude and phase. CalcFt then
 * rebuilds the time-amplitude, frequency-amplitude and frequency-phase tables and recomputes the
 * parent's axes. UpdateGui forces a SmpN change on the first update, and again whenever the time
 * table is empty.
 */
using System;
using LorriMex;
using RPkg;
using UnityEngine;

[RAtt(ERAtt.Name, "Signal",
ERAtt.Description, "Signal tab"
)]
[Serializable]
public partial class RAcceleration_Signal_Settings : RTab
{
	[RAtt(ERAtt.Name, "SmpN",
	ERAtt.Description, "Number of samples in signal",
	ERAtt.Val, 32,
	ERAtt.MinMax, 2, 1024,
	ERAtt.Slider
	)]
	public REntryInt SmpN;

	[RAtt(ERAtt.Name, "Smp/s",
	ERAtt.Description, "Number of samples per second",
	ERAtt.Val, 1000,
	ERAtt.Format, "0",
	ERAtt.Unit, "Hz"
	)]
	public REntryFloat SmpPerSec;

	[RAtt(ERAtt.Name, "Smp Interval",
	ERAtt.Description, "Sample interval, milli-seconds per sample",
	ERAtt.Val, 1.024f,
	ERAtt.Format, "0.000",
	ERAtt.Unit, "ms"
	)]
	public REntryFloat SmpInterval;

	[RAtt(ERAtt.Name, "Duration",
	ERAtt.Description, "Signal duration",
	ERAtt.Val, 1.024f,
	ERAtt.Format, "0.000",
	ERAtt.Unit, "s"
	)]
	public REntryFloat Duration;

	/// <summary>
	/// Set to 1 after the first forced recalculation, so the else branch in UpdateGui fires only
	/// once.
	/// </summary>
	int updateN;

	[HideInInspector]
	[RAtt(ERAtt.Name, "Signal",
	ERAtt.Description, "Signal Type",
	ERAtt.Val, "Spread",
	ERAtt.DropDownListItems, "GetSignalTypes"
	)]
	public REntryDropDownList SignalType;

	[RAtt(ERAtt.Name, "Amp",
	ERAtt.Description, "Amplitude of chirp signal",
	ERAtt.Format, "0.000",
	ERAtt.ShowIf, "ShowChirpAmp", true
	)]
	public REntryFloat ChirpAmp;

	[RAtt(ERAtt.Name, "Generate",
	ERAtt.Description, "Generate signal"
	)]
	public REntryMethod Method_Generate;
	V2[] ft;
	V2[] ft2;
	V2[] best_ft;

	int freq0;
	int freq1;
	int nn;
	float freqShift;

	// parameters
	public int position;
	public int sampleRate;

	private float[] chirpSignal;

	[RAtt(ERAtt.Name, "Play",
	ERAtt.Description, "Play sound"
	)]
	public REntryMethod Method_Play;

	public float frequency = 440f;

	RSignal rSignal
	{
		get
		{
			return ParentTab as RSignal;
		}
	}

	RSignal_Signal Signal
	{
		get
		{
			return rSignal == null ? null : rSignal.Signal;
		}
	}

	RSignal_TimeAmp TimeAmp
	{
		get
		{
			return rSignal == null ? null : rSignal.TimeAmp;
		}
	}

	RSignal_FreqAmp FreqAmp
	{
		get
		{
			return rSignal == null ? null : rSignal.FreqAmp;
		}
	}

	RSignal_FreqPhase FreqPhase
	{
		get
		{
			return rSignal == null ? null : rSignal.FreqPhase;
		}
	}

	RSignal_FreqTime FreqTime
	{
		get
		{
			return rSignal == null ? null : rSignal.FreqTime;
		}
	}

	public override void UpdateGui() 
	{
		base.UpdateGui();

		// This branch repeats every update while the time-amplitude table exists but is empty.
		if (TimeAmp != null && TimeAmp.Samples != null && TimeAmp.Samples.Length == 0) 
		{
			ValueChanged(SmpN);
		}
		else if (updateN == 0) 
		{
			ValueChanged(SmpN);
			updateN ++;
		}
	}

	public string[] GetSignalTypes()
	{
		return new string[] { "Cos|Cosine wave", "Chirp|Swept Frequency", "Spread|Spread Frequency", "Mic|Record from microphone" };
	}

	public bool ShowChirpAmp { get {return SignalType.Is("Chirp"); } }

	/// <summary>
	/// The phase grows with n squared, so the frequency rises linearly along the buffer. For N=32
	/// and n=16, the phase is 16/4*0.5*2π = 4π.
	/// </summary>
	public float[] Chirp(int sampleN, float divider = 1)
	{
		float[] s = new float[sampleN];
		for (int n = 0; n < sampleN; n ++)
		{
			s[n] = (n / 4f / divider * ((float) n / sampleN) * 2 * Mathf.PI).Sin();
		}
		return s;
	}

	public void Generate()
	{
		int N = (int) SmpN;
		// The buffer is resized to N before any branch writes to it. Spread and Mic do not fill it
		// here.
		rSignal.timeIQ = rSignal.timeIQ.SetLength(N);
		switch (SignalType.vStr)
		{
		case "Cos":
			for (int n = 0; n < N; n ++)
			{
				// Shifting the cosine by -π/2 gives one sine period across the buffer. For N=4,
				// sample 1 is cos(0) = 1.
				rSignal.timeIQ[n] = new V2((2 * Mathf.PI * n / (int) SmpN - Mathf.PI / 2).Cos(), 0);
			}
			CalcFt();
			break;
		case "Chirp":
			float[] s = Chirp(N);
			for (int n = 0; n < N; n ++)
			{
				rSignal.timeIQ[n] = new V2(s[n] * ChirpAmp, 0);
			}
			CalcFt();
			break;
		case "Spread":
			StartCoroutine(Spread_Coroutine());
			break;
		case "Mic":
			// Records up to 3 seconds from the default microphone at 44100 Hz, without looping.
			// Play plays this clip.
			Pkg.GetComponent<AudioSource>().clip = Microphone.Start(null, false, 3, 44100);
			break;
		}
	} // Generate
	
	private void CalcFt()
	{
		int N = (int) SmpN;
		int n_freqs = N / 2;
		// The transform runs on a copy, so timeIQ keeps the time samples that the tables below
		// read.
		ft = rSignal.timeIQ.Copy();
		ft.FFT();
		rSignal.freqAmpPhase = new V2[n_freqs];
		for (int f = 0; f < n_freqs; f ++)      // /2 so that freqAmpPhase has correct amplitude
		{
			rSignal.freqAmpPhase[f] = (ft[f] / n_freqs).ToAmpPhaseDeg();
		}
		
		TimeAmp.Samples.Items.Clear();
		for (int n = 0; n < (int) SmpN; n ++)
		{
			RSignal_TimeAmp_Sample s = TimeAmp.Samples.AppendNewRowItem(Signal, true) as RSignal_TimeAmp_Sample;
			// Time is in milliseconds. At 1000 samples per second, sample n sits at n ms.
			s.Time.w = n / (float) SmpPerSec * 1000;
			s.Amp.w = rSignal.timeIQ[n].x;
		}
		
		FreqAmp.Samples.Items.Clear();
		for (int f = 0; f < n_freqs; f ++)
		{
			RSignal_FreqAmp_Sample s = FreqAmp.Samples.AppendNewRowItem(Signal, true) as RSignal_FreqAmp_Sample;
			// Bin spacing is 1/Duration Hz. With 32 samples at 1000 Hz, Duration is 0.032 s, so
			// bin 1 is 31.25 Hz.
			s.Freq.w = f / (float) Duration;
			s.Amp.w = rSignal.freqAmpPhase[f].x;
		}
		
		FreqPhase.Samples.Items.Clear();
		for (int f = 0; f < n_freqs; f ++)
		{
			RSignal_FreqPhase_Sample s = FreqPhase.Samples.AppendNewRowItem(Signal, true) as RSignal_FreqPhase_Sample;
			s.Freq.w = f / (float) Duration;
			s.PhaseSin.w = rSignal.freqAmpPhase[f].y;
		}
		
		rSignal.CalcAxis();
		// Axes are always recalculated, but the view is reset only when this tab is selected.
		if (IsSelected())
		{
			rSignal.ResetView();
		}
	} // CalcFt

	bool accept(float cost, float t)
	{
		// Any negative cost is accepted. Otherwise acceptance has probability exp(-cost/t), so
		// cost 1 at t 1 passes about 37% of the time.
		return cost < 0 || RRandom.Float() < (-cost / t).Exp();
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// SmpN is normalized only when a Signal exists. Without one, the SmpN change skips every
		// branch.
		if (entry == SmpN && Signal != null)
		{
			SmpN.v = SmpN.v.RoundPow2();
			SmpInterval.w = 1000 / SmpPerSec;
			// For example, 32 samples at 1000 Hz give a 1 ms interval and a 0.032 s duration.
			Duration.w = (int) SmpN / SmpPerSec;
		}
		else if (entry == SmpPerSec)
		{
			SmpInterval.w = 1000 / SmpPerSec;
			Duration.w = (int) SmpN / SmpPerSec;
		}
		else if (entry == SmpInterval)
		{
			SmpPerSec.w = 1000 / SmpInterval;
			Duration.w = (int) SmpN / SmpPerSec;
		}
		else if (entry == Duration)
		{
			// Duration drives the rate. 32 samples over 0.064 s give 500 Hz and a 2 ms interval.
			SmpPerSec.w = (int) SmpN / Duration;
			SmpInterval.w = 1000 / SmpPerSec;
		}
		if (Signal != null)
		{
			Signal.CalcAxis();
		}
		base.ValueChanged(entry, prevVal, save);
	}

	public override void StartGui()
	{
		base.StartGui();
	}

	public void Play() 
	{
		Pkg.GetComponent<AudioSource>().Play();
	}
} // class RAcceleration_Signal_Settings
