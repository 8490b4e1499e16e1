/*
 * Gathers device and graphics information into three single-item lists, Device, Graphics and
 * Supports. Each list has a getter that returns its first item, or null when the list or its items
 * are missing or empty. StartGui starts the location service and then calls RefreshInfo, which
 * asks each of the three child tabs to reload its values. RSystem_Device copies Unity SystemInfo
 * values into read-only entries once per refresh.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "System", ERAtt.Description, "System Information")]
public class RSystem : RTab {
  [RAtt(ERAtt.Name, "Device", ERAtt.Description, "Device System Information", ERAtt.CanAddItems, false)]
  public REntryList Device;
  public RSystem_Device device { get { return (Device == null || Device.Items == null || Device.Items.Count == 0) ? null : Device.Items[0] as RSystem_Device; } }

  [RAtt(ERAtt.Name, "Graphics", ERAtt.Description, "Graphics Device System Information", ERAtt.CanAddItems, false)]
  public REntryList Graphics;
  public RSystem_Graphics graphics { get { return (Graphics == null || Graphics.Items == null || Graphics.Items.Count == 0) ? null : Graphics.Items[0] as RSystem_Graphics; } }

  [RAtt(ERAtt.Name, "Supports", ERAtt.Description, "Graphics Device Support Information", ERAtt.CanAddItems, false)]
  public REntryList Supports;
  public RSystem_Supports supports { get { return (Supports == null || Supports.Items == null || Supports.Items.Count == 0) ? null : Supports.Items[0] as RSystem_Supports; } }

  /// <summary>
  /// Calls each child without a null test, so every one of the three lists must hold an item of the
  /// expected type.
  /// </summary>
  public void RefreshInfo() {
    device.RefreshInfo();
    graphics.RefreshInfo();
    supports.RefreshInfo();
  }

  public override void StartGui() {
    base.StartGui();
    // Starts the location service whose data RProximity reads.
    Input.location.Start();
    RefreshInfo();
  }
}

[Serializable]
[RAtt(ERAtt.Name, "Device", ERAtt.Description, "Device System Information")]
public class RSystem_Device : RTab {
  [RAtt(ERAtt.Name, "Model", ERAtt.Description, "Device Model", ERAtt.ReadOnly)]
  public REntryString deviceModel;
  [RAtt(ERAtt.Name, "Name", ERAtt.Description, "Device Name", ERAtt.ReadOnly)]
  public REntryString deviceName;
  [RAtt(ERAtt.Name, "D-Type", ERAtt.Description, "Device Type", ERAtt.ReadOnly)]
  public REntryString deviceType;
  [RAtt(ERAtt.Name, "OS", ERAtt.Description, "Operating System", ERAtt.ReadOnly)]
  public REntryString operatingSystem;
  [RAtt(ERAtt.Name, "Processors", ERAtt.Description, "Processor Count", ERAtt.ReadOnly)]
  public REntryInt processorCount;
  [RAtt(ERAtt.Name, "P-Type", ERAtt.Description, "Processor Type", ERAtt.ReadOnly)]
  public REntryString processorType;
  [RAtt(ERAtt.Name, "Mem", ERAtt.Description, "Device Memory Size", ERAtt.ReadOnly, ERAtt.Unit, "MB")]
  public REntryInt systemMemorySize;

  /// <summary>
  /// Values are read only when this method runs and stay unchanged until it is called again.
  /// systemMemorySize is in megabytes.
  /// </summary>
  public void RefreshInfo() {
    deviceModel.v = SystemInfo.deviceModel;
    deviceName.v = SystemInfo.deviceName;
    deviceType.v = SystemInfo.deviceType.ToString();
    operatingSystem.v = SystemInfo.operatingSystem;
    processorCount.v = SystemInfo.processorCount;
    processorType.v = SystemInfo.processorType;
    systemMemorySize.v = SystemInfo.systemMemorySize;
  }
}
