/*
 * Shows live digital compass readings for the Data tab. StartGui enables Unity's compass only when
 * location services are supported. While the tab is selected, DrawGui2 fills the read-only entries
 * from the device, or, with no compass, simulates a true heading that turns by half a degree per
 * draw and a magnetic heading offset from it. The true heading is then smoothed and drives the
 * needle object; SelectionChanged shows or hides the four display objects.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Data", ERAtt.Description, "Data for digital compass")]
public class RCompass_Data : RTab
{
  bool supportsCompass;
  Compass compass;
  public GameObject compass_Background, compass_Wheel, compass_WheelCylinder, compass_Needle;
  /// <summary>
  /// Status, raw vector and time are written only when a compass is supported; without one, only
  /// the two headings change.
  /// </summary>
  [RAtt(ERAtt.Name, "Status", ERAtt.Description, "Location Status", ERAtt.ReadOnly)]
  public REntryString locationStatus;  // + Location Status
  [RAtt(ERAtt.Name, "M N", ERAtt.Description, "Magnetic North, heading relative to the magnetic North Pole",
                   ERAtt.Unit, "deg", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
  public REntryFloat magneticHeading;  // + Magnetic North, heading relative to the magnetic North Pole [+0deg to +360deg]
  [RAtt(ERAtt.Name, "T N", ERAtt.Description, "True North, heading relative to the geographic North Pole",
                   ERAtt.Unit, "deg", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
  public REntryFloat trueHeading;  // + True North, heading relative to the geographic North Pole [+0deg to +360deg]
  [RAtt(ERAtt.Name, "Raw", ERAtt.Description, "The raw geomagnetic data measured in microteslas",
                   ERAtt.Unit, "{m}tesla", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
  public REntryV3 rawVector;  // + The raw geomagnetic data measured in microteslas.
  [RAtt(ERAtt.Name, "time", ERAtt.Description, "Timestamp when the heading was last time updated", ERAtt.ReadOnly)]
  public REntryString timestamp;  // + Timestamp when the heading was last time updated.

  /// <summary>
  /// Simulated heading in degrees, kept within 0..360.
  /// </summary>
  float theta;
  int avgN = 20;
  V2 heading = V2.zero;

  public RCompass_Data()
  {
  }

  public override void StartGui()
  {
    base.StartGui();
    compass = Input.compass;
    if(supportsCompass = SystemInfo.supportsLocationService)
    {
      compass.enabled = true;
    }
  }

  public override void SelectionChanged(bool selected)
  {
    base.SelectionChanged(selected);
      
    compass_Background.Active(selected);
    compass_Needle.Active(selected);
    compass_Wheel.Active(selected);
    compass_WheelCylinder.Active(selected);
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
      locationStatus.v = Input.location.status.ToString();
      // Both headings are mirrored as 360 minus the reading, so 90 is shown as 270.
      magneticHeading.v = 360 - compass.magneticHeading;
      trueHeading.v = 360 - compass.trueHeading;
      rawVector.v = compass.rawVector;

      // compass.timestamp is in seconds since 1970 UTC; multiplying by 10,000,000 gives .NET
      // ticks, and adding the epoch ticks gives a DateTime, so the entry shows how long ago the
      // last heading update was.
      DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      DateTime timestamp = new System.DateTime((long)(compass.timestamp * 10000000) + epochStart.Ticks);
      TimeSpan timeDiff = DateTime.UtcNow - timestamp;
      this.timestamp.v = timeDiff.ToString();
    }
    else
    {
      // Without a compass the true heading counts down by 0.5 per draw and wraps back to below
      // 360.
      theta -= .5f;
      if(theta < 0)
      {
        theta += 360;
      }
      if(theta >= 360)
      {
        theta -= 360;
      }

      trueHeading.v = theta;
      // The simulated magnetic heading sits 12 degrees below true and wraps; a true heading of 5
      // gives -7, shown as 353.
      magneticHeading.v = trueHeading - 12;
      if(magneticHeading < 0)
      {
        magneticHeading.v += 360;
      }
    }

    // filter

    heading = (heading * (avgN - 1) + new V2(1, trueHeading).ToIQDeg()) / avgN;
    // The line above averages the heading as an amplitude-1 vector in I/Q form, so the wrap at
    // 0/360 does not pull the mean through 180; only the true heading is smoothed, not the
    // magnetic one.
    trueHeading.v = heading.ToAmpPhaseDeg().y;  

    if(trueHeading < 0)
    {
      trueHeading.v += 360;
    }

    // The needle follows the smoothed true heading; a heading of 0 gives an x angle of 90.
    compass_Needle.transform.localEulerAngles = new V3(-trueHeading + 90, 270, 90);
  }
}
