/*
 * Speaker test tab. Frequency and Duration are editable entries, and the Test method entry builds
 * a mono sine clip from them and plays it on this object.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Spk", ERAtt.Description, "Speaker")]
public class RSpk : RTab
{
  [RAtt(ERAtt.Name, "Freq", ERAtt.Description, "Test tone frequency", ERAtt.Val, 440f, ERAtt.Format, "0", ERAtt.Unit, "Hz")]
  public REntryFloat Frequency;

  [RAtt(ERAtt.Name, "Duration", ERAtt.Description, "Test tone duration", ERAtt.Val, 1f, ERAtt.MinMax, 0.1f, 10f, ERAtt.Format, "0.0", ERAtt.Unit, "s")]
  public REntryFloat Duration;

  [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Play test tone on speaker")]
  public REntryMethod Method_Test;

  /// <summary>
  /// Plays a sine tone sampled at 44100 Hz through this tab's AudioSource, which is added when
  /// the object has none.
  /// </summary>
  public void Test() {
    // Sample count at 44100 per second, so 0.1 s gives 4410; a zero count returns before any clip
    // is made.
    int n = (int)(44100f * (float)Duration);
    if (n <= 0) return;
    float[] tone = new float[n];
    // Sine value for sample i; frequencies above 22050 Hz alias, since they exceed half the sample
    // rate.
    for (int i = 0; i < n; i++) tone[i] = (2 * Mathf.PI * (float)Frequency * i / 44100f).Sin();
    // One channel and not streamed, so SetData fills the whole clip at once.
    AudioClip clip = AudioClip.Create("Tone", n, 1, 44100, false);
    clip.SetData(tone, 0);
    AudioSource source = GetComponent<AudioSource>();
    // The added AudioSource stays on the object, so later tests swap its clip and restart
    // playback.
    if (source == null) source = gameObject.AddComponent<AudioSource>();
    source.clip = clip;
    source.Play();
  }
}
