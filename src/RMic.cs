/*
 * Parent microphone tab. It owns the five child views and the shared sample and spectrum arrays
 * that those views read. ResetView puts the character and camera rotator back at a fixed start
 * pose, and selection moves the camera and shows or hides the shared signal plane and axes.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Mic", ERAtt.Description, "Microphone")]
public class RMic : RTab
{
  public RMic_Settings Settings;  // + Settings
  public RMic_TimeAmp TimeAmp;  // + Time-Amplitude View
  public RMic_FreqAmp FreqAmp;  // + Frequency-Amplitude View
  public RMic_FreqPhase FreqPhase;  // + change in Frequency-Phase View
  public RMic_FreqTime FreqTime;  // + Frequency-Time View

  // plot

  public V2[] timeIQ, freqAmpPhase;
  /// <summary>
  /// samples is the buffer that the time and frequency views test for null before drawing; ft_amp
  /// holds the amplitudes plotted by the frequency view.
  /// </summary>
  public float[] time, ft, ft_amp, samples;
  public float[,] ftt;
  public float[] envelope;

  //- Const

  public RMic()
  {
  }

  public void ResetView()
  {
    // The character is moved to (-1, -6, -25) with no rotation, and tilt and spin are zeroed.
    Pkg.characterController.transform.position = new V3(-1, -6, -25);
    Pkg.characterController.transform.rotation = Quaternion.Euler(0f, 0, 0);
    RPackage.This.cameraRotator.Tilt = 0f;
    RPackage.This.cameraRotator.Spin = 0f;
    // UpdateCamera is called 100 times in a row after the tilt and spin are reset.
    for(int count = 0; count < 100; count++)
    {
      RPackage.This.cameraRotator.UpdateCamera();
    }
  }

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);
      
    if(selected)
    {
      // The camera moves only on selection, but the plane and axes below are hidden again on
      // deselection.
      Pkg.mainCamera.transform.position = new V3(0, 0, -30);
    }

    Settings.SignalPlane.Active(selected);
    Axes.gameObject.Active(selected);
  }
}
