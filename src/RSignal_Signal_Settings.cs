/*
 * Holds the signal parameters and generates the signal, keeping SmpN, sample rate, sample interval
 * and duration consistent in ValueChanged. Generate fills the parent's timeIQ with a cosine or a
 * chirp, starts a spread-signal coroutine, or starts microphone recording. For the cosine and
 * chirp cases, CalcFt then transforms the samples, stores amplitude and phase for each bin,
 * rebuilds the three plot tabs' sample lists and redraws. StartGui separately prepares a streamed
 * clip of a reversed chirp, which Play sends to the AudioSource.
 */
using System;
using System.IO.Ports;
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Signal",
	  ERAtt.Description,	"Signal tab")]
public partial class RSignal_Signal_Settings : RTab
{
	[RAtt(ERAtt.Name, 	"SmpN",
		  ERAtt.Description,	"Number of samples in signal",
		  ERAtt.Val, 32,
		  ERAtt.MinMax, 2, 1024,
		  ERAtt.Slider)]
	public REntryInt SmpN;

	[RAtt(ERAtt.Name, 	"Smp/s",
		  ERAtt.Description,	"Number of samples per second",
		  ERAtt.Val, 1000,
		  ERAtt.Format, "0",
		  ERAtt.Unit, "Hz")]	  
	public REntryFloat SmpPerSec;

	[RAtt(ERAtt.Name, 	"Smp Interval",
		  ERAtt.Description,	"Sample interval, milli-seconds per sample",
		  ERAtt.Val, 1.024f,
		  ERAtt.Format, "0.000",
		  ERAtt.Unit, "ms")]	  
	public REntryFloat SmpInterval;

	[RAtt(ERAtt.Name, 	"Duration",
		  ERAtt.Description,	"Signal duration",
		  ERAtt.Val, 1.024f,
		  ERAtt.Format, "0.000",
		  ERAtt.Unit, "s")]	  
	public REntryFloat Duration;

    public float frequency = 440f;

	[RAtt(ERAtt.Name, 	"Signal",
		  ERAtt.Description,	"Signal Type",
		  ERAtt.Val, "Spread",
		  ERAtt.DropDownListItems, "GetSignalTypes")]
    [HideInInspector]
	public REntryDropDownList SignalType;

	[RAtt(ERAtt.Name, 	"Amp",
		  ERAtt.Description,	"Amplitude of chirp signal",
		  ERAtt.Format, "0.000",
		  ERAtt.ShowIf, "ShowChirpAmp", true)]
	public REntryFloat ChirpAmp;

	int updateN = 0;

	/// <summary>
	/// These walk up from the parent settings tab to the top signal tab; each yields null outside
	/// that hierarchy.
	/// </summary>
	RSignal_Signal Signal { get { return ParentTab as RSignal_Signal; } }
	RSignal rSignal { get { return Signal == null ? null : Signal.ParentTab as RSignal; } }
	RSignal_TimeAmp TimeAmp { get { return rSignal == null ? null : rSignal.TimeAmp; } }
	RSignal_FreqAmp FreqAmp { get { return rSignal == null ? null : rSignal.FreqAmp; } }
	RSignal_FreqPhase FreqPhase { get { return rSignal == null ? null : rSignal.FreqPhase; } }
	RSignal_FreqTime FreqTime { get { return rSignal == null ? null : rSignal.FreqTime; } }

	public override void UpdateGui()
	{
		base.UpdateGui();

		// Parameters are recomputed whenever the time-amplitude list is empty, and otherwise only
		// on the first update, which updateN counts.
		if (TimeAmp != null && TimeAmp.Samples != null && TimeAmp.Samples.Length == 0)
		{
			// regenerate times from SmpPerSec
			ValueChanged(SmpN);
		}
		else if(updateN == 0)
		{
			ValueChanged(SmpN);
			updateN ++;
		}
	}

	V2[] ft, ft2, best_ft;
	int freq0, freq1, nn;
	float freqShift;
	public string[] GetSignalTypes()
	{
		return new string[] {
    	"Cos|Cosine wave", 
    	"Chirp|Swept Frequency", 
    	"Spread|Spread Frequency", 
    	"Mic|Record from microphone"};
	}

	public bool ShowChirpAmp
	{
		get
		{
			return SignalType.Is("Chirp");
		}
	}

	public float[] Chirp(int sampleN, float divider = 1)
	{
		float[] v = new float[sampleN];
		for (int i = 0; i < sampleN; i++)
		{
			// The phase is 2π · (i/4/divider) · (i/N), which grows with i squared, so the
			// frequency rises along the array. For N 32, i 16 and divider 1, the phase is 4π.
			v[i] = (((i / 4f) / divider) * ((float)i / (float)sampleN) * 2 * RMath.PI).Sin();
		}

		return v;
	}

	public void Generate()
	{
		int sampleN = (int)SmpN;

		rSignal.timeIQ = rSignal.timeIQ.SetLength(sampleN);
		switch (SignalType.vStr)
		{
			case "Cos":
				// create a cos signal
				for (int i = 0; i < sampleN; i++)
				{
					// cos(2πi/N - π/2) equals sin(2πi/N), which is one full period starting at 0.
					rSignal.timeIQ[i] = new V2( ((2*RMath.PI) * i / (int)SmpN - (RMath.PI/2)).Cos(), 0);
				}

				CalcFt(); 
				break;
			case "Chirp":
				float[] chirp = Chirp(sampleN);
				for (int i = 0; i < sampleN; i++)
				{
					rSignal.timeIQ[i] = new V2(chirp[i] * (float)ChirpAmp, 0);
				}

				CalcFt(); 
				break;
			case "Spread":
				StartCoroutine(Spread_Coroutine());
				break;
			case "Mic":
				// Records 3 seconds at 44100 Hz from the default device without looping; no
				// transform follows in this case.
				GetComponent<AudioSource>().clip = Microphone.Start(null, false, 3, 44100);
				break;
		}
	}

	void CalcFt()
	{
		int sampleN = (int)SmpN;
		int sampleN2 = sampleN / 2;
		
		ft = rSignal.timeIQ.Copy();	
		ft.FFT();

		// Only the first SmpN/2 bins are kept, and each complex bin is divided by SmpN/2 and then
		// converted to amplitude and phase in degrees.
		rSignal.freqAmpPhase = new V2[sampleN2];
		for (int i = 0; i < sampleN2; i++)
		{
			rSignal.freqAmpPhase[i] = (ft[i] / sampleN2).ToAmpPhaseDeg();
		}

		// create time-amp samples
		TimeAmp.Samples.Items.Clear();
		for (int i = 0; i < (int)SmpN; i++)
		{
			var rec = TimeAmp.Samples.AppendNewRowItem(Signal) as RSignal_TimeAmp_Sample;
			// Time is given in ms: at 1000 samples per second, sample 5 lies at 5 ms.
			rec.Time.w = i / (float)SmpPerSec * 1000;
			rec.Amp.w = rSignal.timeIQ[i].x;
		}

		// create freq-amp for first half
		FreqAmp.Samples.Items.Clear();
		for (int i = 0; i < sampleN2; i++)
		{
			var rec = FreqAmp.Samples.AppendNewRowItem(Signal) as RSignal_FreqAmp_Sample;
			// Bins are 1/Duration apart, so with a Duration of 0.032 s, bin 1 is at 31.25 Hz.
			rec.Freq.w = i / (float)Duration;
			rec.Amp.w = rSignal.freqAmpPhase[i].x;
		}

		// create freq-phase for first half
		FreqPhase.Samples.Items.Clear();
		for (int i = 0; i < sampleN2; i++)
		{
			var rec = FreqPhase.Samples.AppendNewRowItem(Signal) as RSignal_FreqPhase_Sample;
			rec.Freq.w = i / (float)Duration;
			rec.PhaseSin.w = rSignal.freqAmpPhase[i].y;
		}

		rSignal.CalcAxis();	
		if (IsSelected())
			rSignal.ResetView();
	}

	bool accept(float cost, float t)
	{
		// A negative cost, meaning an improvement, is always accepted. A worse step is accepted
		// with probability exp(-cost/t), which is about 0.37 for cost 1 at t 1.
		return cost < 0 || RRandom.Float() < (-cost / t).Exp();
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (entry == SmpN && Signal != null)
		{
			// SmpN passes through RoundPow2, and then interval and duration follow from the rate;
			// 32 samples at 1000 per second give 1 ms and 0.032 s.
			SmpN.v = SmpN.v.RoundPow2();
			SmpInterval.w = 1000/(float)SmpPerSec;
			Duration.w = (int)SmpN/(float)SmpPerSec;
		}
		else if (entry == SmpPerSec)
		{
			SmpInterval.w = 1000/(float)SmpPerSec;
			Duration.w = (int)SmpN/(float)SmpPerSec;
		}
		else if (entry == SmpInterval)
		{
			SmpPerSec.w = 1000/(float)SmpInterval;
			Duration.w = (int)SmpN/(float)SmpPerSec;
		}
		else if (entry == Duration)	
		{
			// Editing Duration keeps SmpN and changes the rate: 32 samples over 0.064 s give 500
			// samples per second and a 2 ms interval.
			SmpPerSec.w = (int)SmpN/(float)Duration;
			SmpInterval.w = 1000/(float)SmpPerSec;
		}

		if (Signal != null)
			Signal.CalcAxis();

		base.ValueChanged(entry, prevVal, save);
	}
    public override void StartGui()
    {
    	base.StartGui();
    	// 4410 samples at the clip's 44100 Hz last 0.1 s, and divider 8 makes the chirp's phase
    	// grow eight times slower.
    	chirpSignal = Chirp(4410, 8).Reverse();

        //Initialize the samples
        AudioClip myClip = AudioClip.Create("MySinoid", chirpSignal.Length, 1, 44100, false, true, OnAudioRead, OnAudioSetPosition);

        //Get the sample rate
        sampleRate = AudioSettings.outputSampleRate;
        GetComponent<AudioSource>().clip = myClip;
    }
            
    public int position = 0;
    public int sampleRate = 0;
    private float[] chirpSignal;


    /// <summary>
    /// OnAudioRead must fill the whole buffer, and position advances across calls. The blocks
    /// asked for need not end with the clip's 4410 samples, so reads wrap at the chirp's end.
    /// </summary>
    void OnAudioRead(float[] data)
    {
        for(int i = 0; i < data.Length; ++i)
        {
            data[i] = chirpSignal[position++ % chirpSignal.Length];
        }
    }

    void OnAudioSetPosition(int newPosition)
    {
        //Set the position of the sound to play around in the sound wave
        position = newPosition;
    }

    [RAtt(ERAtt.Name, "Generate", 
    	  ERAtt.Description, "Generate signal")]
    public REntryMethod Method_Generate;
    [RAtt(ERAtt.Name, "Play", 
    	  ERAtt.Description, "Play sound")]
    public REntryMethod Method_Play;
    public void Play()
    {
        // Plays whichever clip is assigned: the chirp from StartGui, or the microphone clip after
        // Generate has run with Mic.
        GetComponent<AudioSource>().Play();
    }   
}
