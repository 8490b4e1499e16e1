/*
 * Axis setup for the frequency-phase view. Selecting the tab shows the axes and runs CalcAxis,
 * which skips the work while loading or not selected. Otherwise CalcAxis sets the same world
 * rectangle as the other microphone views, a frequency range of 0 to duration times 500 and a
 * phase range from -180 up to 1; it draws no signal texture.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Freq/Phase", ERAtt.Description, "change in Frequency-Phase")]
public class RMic_FreqPhase : RTab
{
  public RMic_FreqPhase()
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
    Axes.minv = new V3(0, -180, -.2f);
    Axes.maxv = new V3(box.duration * 1000 / 2, 1, -.2f);
    Axes.minv2 = Axes.maxv2 = V3.zero;

        Axes.xTitle = "Freq";
        Axes.yTitle = "{d}Phase";
        Axes.xUnit = "Hz";
        Axes.yUnit = "^o";
        Axes.xTitle2 = Axes.yTitle2 = null;
    Axes.Calc_XYAxis(this);
  }

  #endregion Plot

}
