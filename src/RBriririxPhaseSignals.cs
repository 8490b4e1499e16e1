/*
 * Preallocates a nested store of 2D samples indexed by survey, transmitter, receiver, frequency,
 * phase step and sample. Each level's constructor builds the next, so the whole tree exists after
 * one RBriririxSignals call. Transmitter and receiver counts are both trN, so every ordered pair,
 * including a unit with itself, gets a slot. The total is the product: 1 survey, 2 TRs, 5
 * frequencies, 450 phases and 10 samples give 1*2*2*5*450*10 = 90,000 Vector2 values.
 */
using System.Collections.Generic;
using UnityEngine;

public class RBriririxPhaseSignals
{
    /// <summary>
    /// These constructors fill only the arrays; positions, time and frequency stay at their
    /// defaults until set elsewhere.
    /// </summary>
    public Vector3 TxLoc;
    public Vector3 RxLoc;
    public float PhaseTime;
    public Vector2[] Samples;

    public RBriririxPhaseSignals(int smpN)
    {
        Samples = new Vector2[smpN];
        for (int smp = 0; smp < smpN; smp++)
        {
            Samples[smp] = Vector2.zero;
        }
    }
}

public class RBriririxFreqSignals
{
    public float Freq;
    public RBriririxPhaseSignals[] PhaseSignals;

    public RBriririxFreqSignals(int phaseN, int smpN)
    {
        PhaseSignals = new RBriririxPhaseSignals[phaseN];
        for (int phase = 0; phase < phaseN; phase++)
        {
            PhaseSignals[phase] = new RBriririxPhaseSignals(smpN);
        }
    }
}

public class RBriririxRxSignals
{
    public RBriririxFreqSignals[] FreqSignals;

    public RBriririxRxSignals(int freqN, int phaseN, int smpN)
    {
        FreqSignals = new RBriririxFreqSignals[freqN];
        for (int freq = 0; freq < freqN; freq++)
        {
            FreqSignals[freq] = new RBriririxFreqSignals(phaseN, smpN);
        }
    }
}

public class RBriririxTxSignals
{
    public RBriririxRxSignals[] RxSignals;
    public RBriririxTxSignals(int trN, int freqN, int phaseN, int smpN)
    {
        RxSignals = new RBriririxRxSignals[trN];
        for (int tr = 0; tr < trN; tr++)
        {
            RxSignals[tr] = new RBriririxRxSignals(freqN, phaseN, smpN);
        }
    }
}

public class RBriririxSurveySignals
{
    public RBriririxTxSignals[] TxSignals;

    public RBriririxSurveySignals(int trN, int freqN, int phaseN, int smpN)
    {
        TxSignals = new RBriririxTxSignals[trN];
        for (int tr = 0; tr < trN; tr++)
        {
            // trN is passed again as the receiver count.
            TxSignals[tr] = new RBriririxTxSignals(trN, freqN, phaseN, smpN);
        }
    }
}

public class RBriririxSignals : List<RBriririxSurveySignals>
{
    public RBriririxSignals(int surveyN, int trN, int freqN, int phaseN, int smpN)
    {
        base.Clear();
        for (int survey = 0; survey < surveyN; survey++)
        {
            Add(new RBriririxSurveySignals(trN, freqN, phaseN, smpN));
        }
    }
}
