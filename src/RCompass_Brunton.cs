/*
 * Drives a Brunton-style compass display. StartGui turns on Unity's compass and gyroscope only
 * where the device reports support, and records that support in flags. While the tab is selected,
 * each DrawGui2 call turns the needle to a smoothed heading, and turns the gravity pointer and
 * moves the bubble from smoothed gravity. SelectionChanged shows or hides the four display
 * objects, so all four must be assigned before selection changes.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Compass", ERAtt.NameChinese, "指南針",
                 ERAtt.Description, "Digital Compass", ERAtt.DescriptionChinese, "指南針")]
public class RCompass_Brunton : RTab
{
  //- Compass

  [RAtt(ERAtt.Name, "{q}")]
public  REntryInt inclinationAngle;  // + Inclination Angle
        /// <summary>
        /// Set in StartGui; when false, DrawGui2 simulates a rotating heading instead of reading
        /// the compass.
        /// </summary>
        bool supportsCompass;
        Compass compass;
  public GameObject compass_Background, compass_Needle, 
                    compass_Gravity, compass_Bubble;
  /// <summary>
  /// Weight of the running averages: each draw keeps 19/20 of the old value and adds 1/20 of the
  /// new one.
  /// </summary>
  int avgN = 20;
  V2 heading = V2.zero;

  //- Gyro

        bool supportsGyro;
        Gyroscope gyro;
        /// <summary>
        /// Simulated heading in degrees, held in 0..360 and stepped down by 0.5 per draw when no
        /// compass is present.
        /// </summary>
        float theta;
        float trueHeading;
  V3 gravity = V3.zero;

  //- Const

  public RCompass_Brunton()
  {
  }

  //- Base

  public override void StartGui()
  {
    Pkg = RPackage.This;
    Pkg.Chinese = true;
    Pkg.English = true;
    base.StartGui();

    compass = Input.compass;
    if(supportsCompass = SystemInfo.supportsLocationService)
    {
      compass.enabled = true;
    }

    if(supportsGyro = SystemInfo.supportsGyroscope)
    {
      gyro = Input.gyro;
      gyro.enabled = true;
    }
  }

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);
      
    compass_Background.Active(selected);
    compass_Needle.Active(selected);
    compass_Gravity.Active(selected);
    compass_Bubble.Active(selected);
  }

  public override void DrawGui2()
  {
    base.DrawGui2();
    if(IsNotSelected())
    {
      return;
    }

    if(supportsCompass)
    {
      // The device heading is mirrored, so a reading of 90 becomes 270.
      trueHeading = 360 - compass.trueHeading;
    }
    else
    {
      theta -= .5f;
      if(theta < 0)
      {
        theta += 360;
      }
      if(theta >= 360)
      {
        theta -= 360;
      }

      trueHeading = theta;
    }

    // filter

    heading = (heading * (avgN - 1) + new V2(1, trueHeading).ToIQDeg()) / avgN;
    // The line above averages the heading as an amplitude-1 vector in I/Q form rather than as an
    // angle, so a jump from 359 to 1 does not drag the mean through 180; the phase of the averaged
    // vector becomes the new heading.
    trueHeading = heading.ToAmpPhaseDeg().y;  

    // The phase read back can be negative; -10 is lifted to 350.
    if(trueHeading < 0)
    {
      trueHeading += 360;
    }

    // compass

    compass_Needle.transform.localEulerAngles = new V3(0, trueHeading, 0);
    compass_Needle.transform.localScale = new V3(0.08f, 1, 0.4527867f);

    // Gyro - bubble level

    if(supportsGyro)
    {
      gravity = (gravity * (avgN - 1) + gyro.gravity) / avgN;
      // This local theta hides the field, so the simulated heading is left untouched; the +180
      // turns the pointer to the side opposite the arctangent of gravity x over y.
      float theta = gravity.x.ATanDeg(gravity.y) + 180;
      compass_Gravity.transform.parent.localEulerAngles = new V3(0, theta, 0);
      compass_Gravity.transform.localScale = new V3(0.07f, 1, 0.2256441f);

      V2 p = new V2(gravity.x, gravity.y);
      p = p.ToAmpPhase();
      // The tilt magnitude is capped at 0.25 and scaled by 8, so the bubble moves at most 2 units
      // from centre while keeping its direction.
      p.x = p.x.Clamp(0, 0.25f) * 8;
      p = p.ToIQ();

      compass_Bubble.transform.localPosition = new V3(p.x, 0.3f, p.y);

      // The rounded angle is moved from 0..360 into -180..180 and then negated; 200 becomes -160,
      // then 160.
      inclinationAngle.v = theta.Round();
      if(inclinationAngle > 180)
      {
        inclinationAngle.v -= 360;
      }
      inclinationAngle.v *= -1;
    }
  }
}
