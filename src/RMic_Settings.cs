/*
 * Records microphone audio after a countdown, derives a spectrum and an envelope that it stores on
 * the parent RMic, and paints waveform, envelope and spectrum into one texture on SignalPlane.
 * Collect starts a coroutine that renames the Collect button at each stage and yields a frame so
 * the new label is drawn before the next step runs. CalcAxis sets the axis world box and value
 * ranges and then calls DrawSignal, which sizes the plane and texture from Axes.minw and
 * Axes.maxw. DrawGui2 raycasts the mouse onto the panel layer and shows the axis coordinates under
 * it in the status line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorriMex;
using System;

[Serializable]
[RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Signal Tab")]
public class RMic_Settings : RTab
{
  [HideInInspector]
  [RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Signal settings", ERAtt.CanAddItems, false)]
  public REntryList Box;

  [RAtt(ERAtt.Name, "Collect", ERAtt.Description, "Collect microphone data")]
  [HideInInspector]
  public REntryMethod Method_Collect;

  [RAtt(ERAtt.Name, "Play", ERAtt.Description, "Play microphone data")]
  [HideInInspector]
  public REntryMethod Method_Play;

  public GameObject SignalPlane;

  float maxFreqAmp = 1f;

  /// <summary>
  /// Returns the first item of the Box list, or null when the list is empty.
  /// </summary>
  public RMic_Settings_Box box { get { return Box.Length == 0 ? null : Box.Items[0] as RMic_Settings_Box; } }
  public void Collect() { StartCoroutine(Collect_Coroutine()); }
  public void Play() { GetComponent<AudioSource>().Play(); }
  IEnumerator Collect_Coroutine() {
    // Countdown of one second per step, with the remaining seconds in the label: a delay of 3
    // shows "Delay 3", then "Delay 2", then "Delay 1".
    int delay = box.delay.Round();
    for (int i = 0; i < delay; i++) {
      Method_Collect.Name = "Delay " + (delay - i);
      yield return new WaitForSeconds(1);
    }

    Method_Collect.Name = "Record";
    // Lets one frame pass so the "Record" label is drawn before recording starts.
    yield return null;

    int duration = box.duration.Round();
    // n is the sample count for the clip at 44100 Hz: 2 s gives 88200. Microphone.Start with a
    // null device uses the default microphone, does not loop, and records for duration seconds.
    int n = 44100 * duration;
    GetComponent<AudioSource>().clip = Microphone.Start(null, false, duration, 44100);
    Mic.samples = Mic.samples.SetLength(n);
    // Waits the full clip length before GetData reads the recorded samples into Mic.samples.
    yield return new WaitForSeconds(duration);

    Method_Collect.Name = "Loading";
    yield return null;
    GetComponent<AudioSource>().clip.GetData(Mic.samples, 0);

    // ft has length smpN. The samples fill its start and any slots past n stay zero before realft
    // runs.
    int smpN = n.CeilPow2();
    Mic.ft = new float[smpN];
    for (int i = 0; i < Mic.samples.Length; i++)
      Mic.ft[i] = Mic.samples[i];
    Mic.ft.realft(1);

    // Each consecutive pair ft[2i], ft[2i+1] is taken as real and imaginary parts, and ft_amp[i]
    // is their magnitude sqrt(re² + im²).
    Mic.ft_amp = new float[smpN / 2];
    for (int i = 0; i < smpN / 2; i++)
      Mic.ft_amp[i] = (Mic.ft[i * 2 + 0].Sqr() + Mic.ft[i * 2 + 1].Sqr()).Sqrt();


    // For each of the first n samples, envelope[i] is the mean of the first wN/2 = 16 columns of
    // row i of ftt. Entries from n up to smpN stay zero.
    int wN = 32;
    Mic.ftt = Mic.samples.GetFtt(wN);
    Mic.envelope = new float[smpN];
    for (int i = 0; i < n; i++) {
      for (int j = 0; j < wN / 2; j++)
        Mic.envelope[i] += Mic.ftt[i, j];
      Mic.envelope[i] /= wN / 2;
    }

    // DrawSignal divides spectrum heights by this, so the largest bin reaches the full texture
    // height.
    maxFreqAmp = Mic.ft_amp.Max();

    Method_Collect.Name = "Drawing";
    yield return null;

    DrawSignal();

    Method_Collect.Name = "Collect";
  }
  /// <summary>
  /// Holds the last texture so a redraw can destroy it before creating the next one.
  /// </summary>
  Texture2D signalTex;
  void DrawSignal() {
    // Nothing is drawn until a recording has filled samples and ft.
    if (Mic.samples == null || Mic.ft == null) return;

    var pTex = SignalPlane.GetComponent<Renderer>().material.mainTexture;
    // The plane is scaled to one tenth of the axis world extent, because Unity's plane mesh is 10
    // units wide, and is centred in the axis box.
    SignalPlane.transform.localScale = new V3(Axes.maxw.x - Axes.minw.x, 10, Axes.maxw.y - Axes.minw.y) / 10;
    SignalPlane.transform.position = (Axes.maxw + Axes.minw) / 2;
    var scale = SignalPlane.transform.localScale;

    int texW = 1000;
    // texH keeps the plane's aspect ratio. With the CalcAxis box, scale.x is 4.5 and scale.z is
    // 1.1, so texH = round(1000 * 1.1 / 4.5) = 244.
    int texH = (texW * scale.z / scale.x).Round();
    if (signalTex != null) UnityEngine.Object.Destroy(signalTex);
    var tex = signalTex = new Texture2D(texW, texH, TextureFormat.ARGB32, false);
    int n = texW * texH;
    Color32[] pixels = new Color32[n];

    float from, to;

    // Signal
    int l = Mic.samples.Length;
    // Samples per pixel column: 88200 samples over 1000 columns gives 88.2.
    float waveK = l / (float)texW;
    float freqK = Mic.ft_amp.Length / (float)Mic.samples.Length * box.duration * box.duration;
    for (int i = 1; i <= texW; i++) {
      // Column i covers samples pFrom..pTo, and the min and max over that range give the vertical
      // span drawn.
      int pFrom = (int)((i - 1) * waveK);
      int pTo = (int)(i * waveK);

      // draw sample
      if (pTo < l) {
        from = to = Mic.samples[pTo]; // N.B. First pixel!
        for (int j = pFrom; j < pTo; j++)
          Mic.samples[j].SetMinMax(ref from, ref to);
        // Maps a value in -1..1 to a row in 0..texH: -1 gives 0, 0 gives texH/2 and 1 gives texH.
        int h0 = ((from + 1) / 2 * texH).Floor();
        int h1 = ((to + 1) / 2 * texH).Floor();
        for (int j = h0; j <= h1; j++) {
          // Both axes are flipped: column i goes to x = texW - i, so i = 1 lands at x = 999, and
          // row j goes to y = texH - j. Row 0 gives y = texH, which is past the buffer and is
          // skipped by the k < n test.
          int k = texW - i + (texH - j) * texW;
          if (k < n) pixels[k] = Color.blue;
        }

        from = to = Mic.envelope[pTo];
        for (int j = pFrom; j < pTo; j++)
          Mic.envelope[j].SetMinMax(ref from, ref to);
        h0 = ((from + 1) / 2 * texH).Floor();
        h1 = ((to + 1) / 2 * texH).Floor();
        for (int j = h0; j <= h1; j++) {
          int k = texW - i + (texH - j) * texW;
          if (k >= 0 && k < n) pixels[k] = Color.red;
        }
      }

      // draw Freq
      pFrom = (int)((i - 1) * freqK);
      pTo = (int)(i * freqK);
      // Spectrum columns are drawn only while their bin index falls inside ft_amp. Heights run
      // from 0 at zero amplitude to texH at maxFreqAmp.
      if (pTo >= 0 && pTo < Mic.ft_amp.Length) {
        from = to = Mic.ft_amp[pTo]; // N.B. First pixel!
        for (int j = pFrom; j < pTo; j++)
          Mic.ft_amp[j].SetMinMax(ref from, ref to);
        int h0 = (from / maxFreqAmp * texH).Floor();
        int h1 = (to / maxFreqAmp * texH).Floor();
        for (int j = h0; j <= h1; j++) {
          int t = texW - i + (texH - j) * texW;
          if (t >= 0 && t < n) pixels[t] = Color.green;
        }
      }
    }

    // Pixels not set keep the default Color32, which is transparent black.
    tex.SetPixels32(pixels);
    tex.Apply();
    SignalPlane.GetComponent<Renderer>().material.mainTexture = tex;
  }

  /// <summary>
  /// The base call runs whether or not the tab was selected.
  /// </summary>
  public override void SelectionChanged(bool selected) {
    if (selected) {
      Axes.gameObject.Active(selected);
      CalcAxis();
    }
    base.SelectionChanged(selected);
  }

  public RMic Mic { get { return ParentTab as RMic; } }
  public override void CalcAxis() {
    // Skipped while loading, during package start, or when this tab is not selected.
    if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected()) return;

    Axes.minw = new V3(-21, -11, -0.2f);
    Axes.maxw = new V3(24, 0, -0.2f);
    Axes.minv = new V3(0, -1, -0.2f);
    // The x value range is the clip length in milliseconds, so a duration of 2 gives 0..2000, and
    // the y range is -1..1.
    Axes.maxv = new V3(box.duration * 1000, 1, -0.2f);
    Axes.minv2 = Axes.maxv2 = V3.zero;
    Axes.xTitle = "Time, ms    Freq, Hz";
    Axes.yTitle = "Amp"; Axes.xUnit = string.Empty; Axes.yUnit = "mV";
    Axes.xTitle2 = Axes.yTitle2 = null;
    Axes.Calc_XYAxis(this);
    DrawSignal();
  }
  public override void DrawGui2() {
    base.DrawGui2();
    if (!IsSelected()) return;

    Event e = RTab.Pkg.currentEvent;
    if (e != null) {
      var camera = RTab.Pkg.mainCamera.GetComponent<Camera>();
      // GUI mouse coordinates have a top-left origin, so y is flipped to the bottom-left screen
      // origin before building the ray.
      var pos = e.mousePosition; pos.y = camera.pixelHeight - pos.y;
      var ray = camera.ScreenPointToRay(pos);
      RaycastHit hit;
      bool bHit = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer);
      V2 v = bHit ? new V2(hit.point.x, hit.point.y) : V2.Empty;
      // Updates the status only when no GUI control is active. It clears the status when the hit
      // lies outside the axis world box.
      if (GUIUtility.hotControl == 0 && bHit) RBase.Status(v.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY) ? Axes.ToLocalXY(v).ToString() : string.Empty);
    }
  }
}
