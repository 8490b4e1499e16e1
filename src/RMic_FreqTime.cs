/*
 * Draws the microphone samples over time. Selecting the tab shows the axes and runs CalcAxis,
 * which sets a fixed world rectangle, a time range of 0 to duration in ms and a value range of -1
 * to 1, then paints Mic.samples as min/max columns into a new texture on the shared signal plane.
 * While selected, DrawGui2 shows the axis coordinates under the mouse in the status line.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Freq-Time", ERAtt.Description, "Frequency-Time")]
public class RMic_FreqTime : RTab
{
  public RMic_FreqTime()
  {
  }
  public RMic Mic
  {
    get
    {
      return ParentTab as RMic;
    }
  }

  public RMic_Settings settings
  {
    get{ return Mic.Settings; }
  }

  public RMic_Settings_Box box
  {
    get{ return settings.box; }
  }

  #region IRBase

  public override void SelectionChanged(bool selected)
  {
    if(selected)
    {
      Axes.gameObject.Active(selected);
      CalcAxis();
    }
    base.SelectionChanged(selected);
  }

  #endregion IRBase

  #region Plot

  public override void CalcAxis()
  {
    if(isLoading || RPackage.IsLoading || (RPackage.InStart) || IsNotSelected())
    {
      return;
    }

    Axes.minw = new V3(-21, -11, -.2f);
    Axes.maxw = new V3(24, 0, -.2f);
    Axes.minv = new V3(0, -1, -.2f);
    // The time axis is duration × 1000 ms; a duration of 0.1 gives 100.
    Axes.maxv = new V3(box.duration * 1000, 1, -.2f);
    Axes.minv2 = Axes.maxv2 = V3.zero;

    Axes.xTitle = "Time";
    Axes.yTitle = "Freq";
    Axes.xUnit = "ms";
    Axes.yUnit = "Hz";
    Axes.xTitle2 = Axes.yTitle2 = null;
    Axes.Calc_XYAxis(this);

    DrawSignal();
  }

  Texture2D signalTex;
  void DrawSignal()
  {
    GameObject plane = settings.SignalPlane;
    // Nothing is drawn until the parent has filled samples.
    float[] samples = Mic.samples;
    if(samples == null)
    {
      return;
    }
    Texture t = plane.GetComponent<Renderer>().material.mainTexture;
    plane.transform.localScale = new V3(Axes.maxw.x - Axes.minw.x, 10, Axes.maxw.y - Axes.minw.y) / 10;
    plane.transform.position = (Axes.maxw + Axes.minw) / 2;

    Vector3 s = plane.transform.localScale;
    int W = 1000;
    // With the fixed 45 by 11 rectangle, the plane scale is (4.5, 1, 1.1), so H = 1000 × 1.1 / 4.5
    // ≈ 244.
    int H = (W * (s.z / s.x)).Round();  // restore original ratio
    // The previous texture is destroyed first, so redraws do not keep old textures allocated.
    if (signalTex != null) UnityEngine.Object.Destroy(signalTex);
    Texture2D t2D = signalTex = new Texture2D(W, H, TextureFormat.ARGB32, false);

    int count = W * H;
    Color32[] colors = new Color32[count];
    float min, max;
    int n = samples.Length;
    // dn is samples per pixel column; 4410 samples over 1000 columns gives 4.41.
    float dn = n / (float)W;
    for(int i = 1; i < count; i++)  // loop for W
    {
      int i2 = (int)((i - 1) * dn);
      // Column i covers samples i2 up to j; once j reaches the sample count, later columns stay
      // empty.
      int j = (int)(i * dn);
      if(j < n)
      {
        min = max = samples[j];
        for(int ii = i2; ii < j; ii++)
        {
          samples[ii].SetMinMax(ref min, ref max);
        }
        // Samples in -1..1 map to rows through (v + 1) / 2; -1 gives row 0, 0 gives 122 and 1
        // gives 244 when H is 244.
        int y = (((min + 1) / 2) * H).Floor(), maxY = (((max + 1) / 2) * H).Floor();
        for(int yy = y; yy <= maxY; yy++)  // loop for H
        {
          int index = W - i + (H - yy) * W;  // flip for first row, then each W
          if(index < count)
          {
            colors[index] = Color.blue;
          }
        }
      }
    }
    t2D.SetPixels32(colors);
    t2D.Apply();
    plane.GetComponent<Renderer>().material.mainTexture = t2D;
  }

  #endregion Plot

  #region Custom Design

  /// <summary>
  /// Reports plot coordinates under the mouse the same way as the frequency-amplitude view.
  /// </summary>
  public override void DrawGui2()
  {
    base.DrawGui2();
    if(!IsSelected())
    {
      return;
    }

    Event e = Pkg.currentEvent;
    if(e != null)
    {
      Camera mc = Pkg.mainCamera.GetComponent<Camera>();
      Vector2 mp = e.mousePosition;
      // GUI mouse y starts at the top, so it is flipped into screen space before the ray is built.
      mp.y = mc.pixelHeight - mp.y;
      Ray mr = mc.ScreenPointToRay(mp);
      RaycastHit hit;
      bool isHit = Physics.Raycast(mr, out hit, float.PositiveInfinity, 1 << RPackage.panelLayer);
      V2 pp = isHit ? new V2(hit.point.x, hit.point.y) : V2.Empty;
      // The status changes only while no GUI control is active and the ray hits the panel layer.
      if((GUIUtility.hotControl == 0) && isHit)
      {
        RBase.Status(pp.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY) ? 
                     Axes.ToLocalXY(pp).ToString() : string.Empty);
      }
    }
  }
  #endregion Custom Design
}
