/*
 * Device capability tab. Each read-only flag is copied from Unity's SystemInfo when RefreshInfo
 * runs, so the flags show the state at that call rather than live values.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Supports", ERAtt.Description, "Device Support Information")]
public class RSystem_Supports : RTab {
  /// <summary>
  /// Hardware capability only; reading the sensor goes through Unity's Input.
  /// </summary>
  [RAtt(ERAtt.Name, "Acc", ERAtt.Description, "Supports Accelerometer", ERAtt.ReadOnly)]
  public REntryBool supportsAccelerometer;
  [RAtt(ERAtt.Name, "Gyro", ERAtt.Description, "Supports Gyroscope", ERAtt.ReadOnly)]
  public REntryBool supportsGyroscope;
  /// <summary>
  /// Tells whether the device can report location, not whether the user has enabled the service.
  /// </summary>
  [RAtt(ERAtt.Name, "Location", ERAtt.Description, "Supports Location Service", ERAtt.ReadOnly)]
  public REntryBool supportsLocationService;
  /// <summary>
  /// True when the device can give haptic feedback, which RVibrate's Test relies on.
  /// </summary>
  [RAtt(ERAtt.Name, "Vibrate", ERAtt.Description, "Supports Vibration", ERAtt.ReadOnly)]
  public REntryBool supportsVibration;
  /// <summary>
  /// True when an audio output device is present, as RSpk needs.
  /// </summary>
  [RAtt(ERAtt.Name, "Audio", ERAtt.Description, "Supports Audio", ERAtt.ReadOnly)]
  public REntryBool supportsAudio;
  [RAtt(ERAtt.Name, "Shadows", ERAtt.Description, "Supports Shadows", ERAtt.ReadOnly)]
  public REntryBool supportsShadows;
  /// <summary>
  /// Copied as given; nothing in this tab uses it.
  /// </summary>
  [RAtt(ERAtt.Name, "Render Tex", ERAtt.Description, "Supports Render Textures", ERAtt.ReadOnly)]
  public REntryBool supportsRenderTextures;

  /// <summary>
  /// A one-time snapshot of SystemInfo, as RSystem_Device takes.
  /// </summary>
  public void RefreshInfo() {
    supportsAccelerometer.v = SystemInfo.supportsAccelerometer;
    supportsGyroscope.v = SystemInfo.supportsGyroscope;
    supportsLocationService.v = SystemInfo.supportsLocationService;
    supportsVibration.v = SystemInfo.supportsVibration;
    supportsAudio.v = SystemInfo.supportsAudio;
    supportsShadows.v = SystemInfo.supportsShadows;
    supportsRenderTextures.v = SystemInfo.supportsRenderTextures;
  }
}
