/*
 * Holds the recording options, duration and delay, as drop-down entries whose items come from the
 * methods named in their attributes. The duration and delay properties parse the selected value
 * string as a float. Any value change makes the parent RMic_Settings recompute its axes and
 * redraw. CalcFt runs an FFT on Mic.timeIQ and writes the amplitude and phase of the first 512
 * bins into Mic.freqAmpPhase. The parent chain, from box to RMic_Settings to RMic, is reached
 * through ParentTab casts that give null when the chain does not match.
 */
using LorriMex;
using System;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Signal", ERAtt.Description, "Signal tab")]
public class RMic_Settings_Box : RTab
{
  [RAtt(ERAtt.Name, "Duration, s", ERAtt.Description, "Signal Duration in seconds", ERAtt.Val, "1", ERAtt.DropDownListItems, "GetDurationVals", ERAtt.Unit, "s")]
  [HideInInspector]
  public REntryDropDownList Duration;
  // It NEEDS to be a function with a string[] signature! Not arraydec itself, it's a case!
  public string[] GetDurationVals() { return new string[] { "1|1 second", "2|2 seconds", "3|3 seconds", "4|4 seconds", }; }
  public float duration { get { return Duration.GetVString().ToFloat(); } }
  /// <summary>
  /// Sample count at 44100 Hz: a 2 s duration gives 88200.
  /// </summary>
  public int SmpN { get { return (int)(44100f * duration); } }

  [RAtt(ERAtt.Name, "Delay, s", ERAtt.Description, "Signal Delay in seconds", ERAtt.Val, "1", ERAtt.DropDownListItems, "GetDelayVals", ERAtt.Unit, "s")]
  [HideInInspector]
  public REntryDropDownList Delay;
  // It NEEDS to be a function with a string[] signature! Not arraydec itself, it's a case!
  public string[] GetDelayVals() { return new string[] { "0|start immediately", "1|start after 1 second", "2|start after 2 seconds", "3|start after 3 seconds", "4|start after 4 seconds", }; }
  public float delay { get { return Delay.GetVString().ToFloat(); } }

  private V2[] ft, ft2, best_ft;
  int freq0, freq1, nn;
  float freqShift;

  public int position;
  public int sampleRate;
  float[] chirpSignal;
  public float frequency = 440f;

  RMic_Settings Settings { get { return ParentTab as RMic_Settings; } }
  RMic Mic { get { return Settings == null ? null : Settings.ParentTab as RMic; } }
  RMic_TimeAmp TimeAmp { get { return Mic == null ? null : Mic.TimeAmp; } }
  RMic_FreqAmp FreqAmp { get { return Mic == null ? null : Mic.FreqAmp; } }
  RMic_FreqPhase FreqPhase { get { return Mic == null ? null : Mic.FreqPhase; } }
  RMic_FreqTime FreqTime { get { return Mic == null ? null : Mic.FreqTime; } }

  /// <summary>
  /// Runs FFT on ft, then stores each of the first n = 512 bins, divided by n and converted by
  /// ToAmpPhaseDeg, in Mic.freqAmpPhase. It then recomputes the Mic axes and resets the view only
  /// while this tab is selected.
  /// </summary>
  void CalcFt() {
    int smplN = 1024;
    int n = smplN / 2;
    ft = Mic.timeIQ.Copy();
    ft.FFT();
    Mic.freqAmpPhase = new V2[n];
    for (int i = 0; i < n; i++)
      Mic.freqAmpPhase[i] = (ft[i] / n).ToAmpPhaseDeg();
    Mic.CalcAxis();
    if (IsSelected())
      Mic.ResetView();
  }

  /// <summary>
  /// A negative cost is always accepted. Otherwise RRandom.Float() is compared with exp(-cost/t):
  /// cost 1 at t 1 gives about 0.37.
  /// </summary>
  bool accept(float cost, float t) { return cost < 0 || RRandom.Float() < (-cost / t).Exp(); }

  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
    // Settings is null when this box does not sit under an RMic_Settings, and then only the base
    // handler runs.
    if (Settings != null) Settings.CalcAxis();
    base.ValueChanged(entry, prevVal, save);
  }
}
