/*
 * Graphics information tab. Each entry is read-only and is filled from Unity's SystemInfo only
 * when RefreshInfo runs, so the values stay as they were until it is called again.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Graphics", ERAtt.Description, "Graphics Device System Information")]
public class RSystem_Graphics : RTab {
  /// <summary>
  /// Device name as the graphics driver reports it.
  /// </summary>
  [RAtt(ERAtt.Name, "Name", ERAtt.Description, "Graphics Device Name", ERAtt.ReadOnly)]
  public REntryString graphicsDeviceName;
  [RAtt(ERAtt.Name, "Vendor", ERAtt.Description, "Graphics Device Vendor", ERAtt.ReadOnly)]
  public REntryString graphicsDeviceVendor;
  [RAtt(ERAtt.Name, "Version", ERAtt.Description, "Graphics API Version", ERAtt.ReadOnly)]
  public REntryString graphicsDeviceVersion;
  /// <summary>
  /// Whole megabytes, as SystemInfo.graphicsMemorySize gives.
  /// </summary>
  [RAtt(ERAtt.Name, "Mem", ERAtt.Description, "Graphics Memory Size", ERAtt.ReadOnly, ERAtt.Unit, "MB")]
  public REntryInt graphicsMemorySize;
  /// <summary>
  /// Unity's shader capability level, such as 50 for shader model 5.0.
  /// </summary>
  [RAtt(ERAtt.Name, "Shader", ERAtt.Description, "Graphics Shader Level", ERAtt.ReadOnly)]
  public REntryInt graphicsShaderLevel;
  /// <summary>
  /// Largest texture width or height, in pixels, that the device accepts.
  /// </summary>
  [RAtt(ERAtt.Name, "Max Tex", ERAtt.Description, "Maximum Texture Size", ERAtt.ReadOnly)]
  public REntryInt maxTextureSize;

  /// <summary>
  /// A one-time snapshot of SystemInfo, as RSystem_Device takes; memory is in MB.
  /// </summary>
  public void RefreshInfo() {
    graphicsDeviceName.v = SystemInfo.graphicsDeviceName;
    graphicsDeviceVendor.v = SystemInfo.graphicsDeviceVendor;
    graphicsDeviceVersion.v = SystemInfo.graphicsDeviceVersion;
    graphicsMemorySize.v = SystemInfo.graphicsMemorySize;
    graphicsShaderLevel.v = SystemInfo.graphicsShaderLevel;
    maxTextureSize.v = SystemInfo.maxTextureSize;
  }
}
