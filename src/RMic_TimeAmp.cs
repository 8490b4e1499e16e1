using UnityEngine;
using LorriMex;
using System;

/// <summary>
/// Time-amplitude view of the recorded microphone samples (blue) and their envelope (red), drawn on
/// the shared signal plane set up by RMic_SignalBase.
/// </summary>
[System.Serializable]
[RAtt(ERAtt.Name, "Time-Amp", ERAtt.Description, "Time-Amplitude")]
public class RMic_TimeAmp : RMic_SignalBase
{
  public override void CalcAxis() {
    if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected()) return;

    // Time 0..duration in ms on x, amplitude -1..1 on y.
    Axes.minv = new V3(0, -1, -0.2f);
    Axes.maxv = new V3(box.duration * 1000, 1, -0.2f);
    Axes.xTitle = "Time"; Axes.xUnit = "ms";
    Axes.yTitle = "Amp"; Axes.yUnit = "mV";
    base.CalcAxis();
  }

  /// <summary>
  /// Each texture column shows the min to max of the samples it covers, mirrored as in the other
  /// microphone plots.
  /// </summary>
  protected override void DrawSignal() {
    float[] samples = Mic.samples;
    if (samples == null) return;
    base.DrawSignal();

    int n = samples.Length;
    float dn = n / (float)texW;
    for (int i = 1; i <= texW; i++) {
      int from = (int)((i - 1) * dn), to = (int)(i * dn);
      DrawBar(samples, from, to, i, Color.blue);
      if (Mic.envelope != null) DrawBar(Mic.envelope, from, to, i, Color.red);
    }
    tex.SetPixels32(pixels);
    tex.Apply();
    settings.SignalPlane.GetComponent<Renderer>().material.mainTexture = tex;
  }

  /// <summary>
  /// Maps the min and max of d[from..to] from -1..1 onto the rows of column texW - i.
  /// </summary>
  void DrawBar(float[] d, int from, int to, int i, Color32 c) {
    if (to >= d.Length) return;
    float min = d[to], max = d[to];
    for (int j = from; j < to; j++) d[j].SetMinMax(ref min, ref max);
    int h0 = ((min + 1) / 2 * texH).Floor(), h1 = ((max + 1) / 2 * texH).Floor();
    for (int j = h0; j <= h1; j++) {
      int k = texW - i + (texH - j) * texW;
      if (k >= 0 && k < texWH) pixels[k] = c;
    }
  }
}
