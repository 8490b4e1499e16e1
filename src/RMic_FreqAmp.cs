/*
 * Draws the microphone spectrum as amplitude against frequency. Selecting the tab shows the axes
 * and runs CalcAxis, which sets a fixed world rectangle and value ranges from the Settings box
 * duration, then paints Mic.ft_amp into a new texture on the shared signal plane. Changing
 * Normalize with save redraws the plot. While selected, DrawGui2 shows the axis coordinates under
 * the mouse in the status line.
 */
using UnityEngine;
using LorriMex;
using System;
using System.Linq;

[System.Serializable]
[RAtt(ERAtt.Name, "Freq-Amp", ERAtt.Description, "Frequency-Amplitude")]
public class RMic_FreqAmp : RTab
{
  [RAtt(ERAtt.Name, "Normalize", ERAtt.Description, "Normalize amplitude", ERAtt.Val, true)]
  public REntryBool Normalize;  // + Normalize Amplitude

  public RMic_FreqAmp()
  {
  }

  /// <summary>
  /// Returns null when the parent tab is not an RMic, and then settings and box throw on access.
  /// </summary>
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

  /// <summary>
  /// Axes are shown and recalculated before the base handling, and only on selection.
  /// </summary>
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
    // Skips all axis and texture work while the package or tab is loading or starting, or when the
    // tab is not selected.
    if(isLoading || RPackage.IsLoading || (RPackage.InStart) || IsNotSelected())
    {
      return;
    }

    Axes.minw = new V3(-21, -11, -.2f);
    Axes.maxw = new V3(24, 0, -.2f);
    Axes.minv = new V3(0, 0, -.2f);
    // The frequency axis runs from 0 to duration times 500; a duration of 0.1 gives 50.
    Axes.maxv = new V3(box.duration * 1000 / 2, 1, -.2f);
    Axes.minv2 = Axes.maxv2 = V3.zero;

        Axes.xTitle = "Freq";
        Axes.yTitle = "Amp";
        Axes.xUnit = "Hz";
        Axes.yUnit = "mV";
        Axes.xTitle2 = Axes.yTitle2 = null;
    Axes.Calc_XYAxis(this);

    DrawSignalFt();
  }

  Texture2D signalTex;
  void DrawSignalFt()
  {
    float[] samples = Mic.samples;
    if(samples == null)
    { 
      return;
    }

    GameObject plane = settings.SignalPlane;
    Texture t = plane.GetComponent<Renderer>().material.mainTexture;
    // The plane is sized to a tenth of the axis rectangle and centred on it; with the fixed
    // rectangle of 45 by 11 the scale is (4.5, 1, 1.1).
    plane.transform.localScale = (new V3(Axes.maxw.x - Axes.minw.x, 10, Axes.maxw.y - Axes.minw.y) / 10.0f);
    plane.transform.position = ((Axes.maxw + Axes.minw) / 2);

    Vector3 s = plane.transform.localScale;
    int W = 1000;
    // With that scale, H = 1000 × 1.1 / 4.5 ≈ 244 pixels.
    int H = (W * (s.z / s.x)).Round();  // restore original ratio
    // The texture from the previous call is destroyed first, so repeated redraws do not keep old
    // textures allocated.
    if (signalTex != null) UnityEngine.Object.Destroy(signalTex);
    Texture2D t2D = signalTex = new Texture2D(W, H, TextureFormat.ARGB32, false);

    int count = W * H;
    Color32[] colors = new Color32[count];
    float min, max;
    int n = samples.Length;
        // dn is the number of ft_amp entries that fall into one pixel column.
        float dn = Mic.ft_amp.Length / (float)samples.Length * box.duration * box.duration / 2;
        float max2 = 1;
        // With Normalize on, amplitudes are divided by the largest one, so the peak reaches full
        // height; otherwise raw values are used.
        if(Normalize)
        {
          max2 = Mic.ft_amp.Max();
        }
    // i runs up to W × H, but only columns whose source index j lies inside ft_amp are drawn.
    for(int i = 1; i < count; i++)
    {
      int i2 = (int)((i - 1) * dn);
      int j = (int)(i * dn);
      if(j < Mic.ft_amp.Length)
      {
        // Each column covers ft_amp from i2 up to j; its minimum and maximum set the vertical span
        // that is painted.
        min = max = Mic.ft_amp[j];
        for(int ii = i2; ii < j; ii++)
        {
          Mic.ft_amp[ii].SetMinMax(ref min, ref max);
        }
        min /= max2;
        max /= max2;

        int y = (min * H).Floor(), maxY = (max * H).Floor();   
        for(int yy = y; yy <= maxY; yy++)
        {
          // Columns are counted from the right edge and rows from H - yy; the bounds check drops
          // any index outside the pixel buffer.
          int index = W - i + (H - yy) * W;
          if((index >= 0) && (index < count))
          {
            colors[index] = Color.green;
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
  /// Only a saved change of Normalize redraws, and it does so before the base handling.
  /// </summary>
  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
  {
    if(entry == Normalize) if(save)
    {
      CalcAxis();
    }
    base.ValueChanged(entry, prevVal, save);
  }

  public override void DrawGui2()
  {
    base.DrawGui2();
    if(!IsSelected())
    {
      return;
    }

    // Unity GUI mouse positions start at the top left, so y is flipped before the ray is cast;
    // only the panel layer is hit, and the status updates only while no GUI control is active.
    Event e = Pkg.currentEvent;
    if(e != null)
    {
      Camera mc = Pkg.mainCamera.GetComponent<Camera>();
      Vector2 mp = e.mousePosition;
      mp.y = mc.pixelHeight - mp.y;
      Ray mr = mc.ScreenPointToRay(mp);
      RaycastHit hit;
      bool isHit = Physics.Raycast(mr, out hit, float.PositiveInfinity, 1 << RPackage.panelLayer);
      V2 pp = isHit ? new V2(hit.point.x, hit.point.y) : V2.Empty;
      if((GUIUtility.hotControl == 0) && isHit)
      {
        // Shows local axis coordinates inside the plot rectangle and clears the status outside it.
        RBase.Status(pp.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY) ? 
                     Axes.ToLocalXY(pp).ToString() : string.Empty);
      }
    }
  }
  #endregion Custom Design
}
