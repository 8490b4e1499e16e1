/*
 * Shows live gyroscope readings. StartGui enables Unity's gyroscope only when the device supports
 * one, and that flag guards every later use of gyro. While the tab is selected, DrawGui2 copies
 * attitude, gravity, rotation rates, update interval and user acceleration into read-only entries,
 * and sums the rates over time into two rotation totals. ResetGyro zeroes those totals, and
 * ValueChanged pushes an edited update interval back to the device.
 */
using UnityEngine;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Gyro", ERAtt.Description, "Gyro Sensor")]
public class RGyro : RTab
{
        /// <summary>
        /// Set in StartGui; gyro is only assigned when this is true, so every gyro access sits
        /// behind it.
        /// </summary>
        bool supportsGyro;
        Gyroscope gyro;
  [RAtt(ERAtt.Name, "att", ERAtt.Description, "Gyro attitude", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.00", ERAtt.ReadOnly)]
public  REntryV3 attitude;  // + Gyro attitude - does not include gravity, or user accelleration
  [RAtt(ERAtt.Name, "down", ERAtt.Description, "Gyro gravity", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.00", ERAtt.ReadOnly)]
public  REntryV3 gravity;  // + Gyro gravity
  [RAtt(ERAtt.Name, "{D}rot", ERAtt.Description, "Gyro Rotation Rate", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.0", ERAtt.ReadOnly)]
public  REntryV3 rotationRate;  // + Gyro Rotation Rate in X-axis(pitch), Y-axis(yaw), Z-axis(roll) [+0 to +-360deg/sec]
  [RAtt(ERAtt.Name, "{D}rot_2^", ERAtt.Description, "Gyro Rotation Rate Unbiased", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.0", ERAtt.ReadOnly)]
public  REntryV3 rotationRateUnbiased;  // + Gyro Rotation Rate in X (pitch), Y (yaw), Z (roll) without bias correction[+0 to 360]
  [RAtt(ERAtt.Name, "rot", ERAtt.Description, "Gyro Rotation", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.0", ERAtt.ReadOnly)]
public  REntryV3 rotation;
  [RAtt(ERAtt.Name, "rot_2^", ERAtt.Description, "Gyro Rotation Unbiased", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.0", ERAtt.ReadOnly)]
public  REntryV3 rotation2;
  [RAtt(ERAtt.Name, "{D}T", ERAtt.Description, "Gyro Update Interval", 
                   ERAtt.Unit, "sec", ERAtt.Format, "0.000000", 
                   ERAtt.Slider, ERAtt.MinMax, 0, 1, ERAtt.Val, .1f)]
  public REntryFloat updateInterval; // + Gyro Update Interval [+0 to +1sec]
  [RAtt(ERAtt.Name, "acc", ERAtt.Description, "Gyro User Acceleration", ERAtt.Unit, "deg", 
                   ERAtt.Format, "0.0", ERAtt.ReadOnly)]
public  REntryV3 userAcceleration;
  [RAtt(ERAtt.Name, "Reset", ERAtt.Description, "Reset Gyro Sensor")]
  public REntryMethod Method_ResetGyro;

  //- Const

  public RGyro()
  {
  }

  /// <summary>
  /// Toggles the sensor off and back on around zeroing the two summed rotations; does nothing on
  /// devices without a gyroscope.
  /// </summary>
  public void ResetGyro()
  {
    if(supportsGyro)
    {
      gyro.enabled = false;
      rotation.v = V3.zero;
      rotation2.v = V3.zero;
      gyro.enabled = true;
    }
  }

  #region Custom Design

    public override void StartGui()
    {
      base.StartGui();
      
      if(supportsGyro = SystemInfo.supportsGyroscope)
      {
        gyro = Input.gyro;
        gyro.enabled = true;
      }
    }

  public override void DrawGui2()
  {
    base.DrawGui2();
    if(IsNotSelected())
    {
      return;
    }

    if(supportsGyro)
    {
      attitude.v = gyro.attitude.eulerAngles;
      // Gravity is scaled by 180 for display under the entry's deg unit.
      gravity.v = (V3)gyro.gravity * 180;
      rotationRate.v = gyro.rotationRate;
      rotationRateUnbiased.v = gyro.rotationRateUnbiased;
      // Rotation rate is scaled by the frame time before it is added, so the sum does not depend on
      // the frame rate.
      rotation.v += (V3)(gyro.rotationRate * Time.deltaTime);
      // Same frame-time scaling for the unbiased rate, kept as a separate running total.
      rotation2.v += (V3)(gyro.rotationRateUnbiased * Time.deltaTime);
      // The interval is read back from the device on every draw, so the slider shows what the
      // gyroscope actually accepted.
      updateInterval.v = gyro.updateInterval;
      userAcceleration.v = gyro.userAcceleration;
    }
  }

    /// <summary>
    /// Only an edit of updateInterval on a device with a gyroscope reaches the sensor; the old and
    /// new values are logged before the write.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
      base.ValueChanged(entry, prevVal, save);
      
      if(supportsGyro) if(entry == updateInterval)
      {
        RBase.Write("gyro.updateInterval = ", gyro.updateInterval, ", updateInterval = ", updateInterval);
        gyro.updateInterval = updateInterval;
      }
    }

  #endregion Custom Design
}
