/*
 * Shows device location service data in read-only entries. StartGui records whether the device
 * supports location and caches Input.location. On each GUI pass while the tab is selected,
 * DrawGui2 copies the service's enabled flag, its status and the last fix's position and accuracy
 * into the entries. It also shows how long ago that fix was taken. The service itself is started
 * in RSystem.StartGui, and Reset stops and restarts it.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Proximity", ERAtt.Description, "Proximity Sensor")]
public class RProximity : RTab
{
  [RAtt(ERAtt.Name, "Enabled", ERAtt.Description, "Specifies whether location service is enabled in user settings", ERAtt.ReadOnly)]
  public REntryBool isEnabledByUser;

  [RAtt(ERAtt.Name, "Status", ERAtt.Description, "location service status", ERAtt.ReadOnly)]
  public REntryString locationServiceStatus;

  [RAtt(ERAtt.Name, "Altitude", ERAtt.Description, "Altitude", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
  public REntryFloat altitude;

  [RAtt(ERAtt.Name, "{D}V", ERAtt.Description, "Vertical Accuracy", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
  public REntryFloat verticalAccuracy;

  [RAtt(ERAtt.Name, "latitude", ERAtt.Description, "latitude", ERAtt.Unit, "deg", ERAtt.Format, "0.000000", ERAtt.ReadOnly)]
  public REntryFloat latitude;

  [RAtt(ERAtt.Name, "longitude", ERAtt.Description, "longitude", ERAtt.Unit, "deg", ERAtt.Format, "0.000000", ERAtt.ReadOnly)]
  public REntryFloat longitude;

  [RAtt(ERAtt.Name, "{D}H", ERAtt.Description, "Horizontal Accuracy", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
  public REntryFloat horizontalAccuracy;

  [RAtt(ERAtt.Name, "time", ERAtt.Description, "Timestamp when the heading was last time updated", ERAtt.ReadOnly)]
  public REntryString timestamp;

  bool supportsLocationService;
  LocationService loc;

  [RAtt(ERAtt.Name, "Reset", ERAtt.Description, "Reset Location Service")]
  public REntryMethod Method_Reset;
  /// <summary>
  /// Does nothing on devices without location support, because loc is then never assigned.
  /// </summary>
  public void Reset() {
    if (supportsLocationService) {
      Input.location.Stop();
      loc.Start();
    }
  }

  public override void StartGui() {
    base.StartGui();
    // The assignment stores the support flag and tests it in one step, so loc is set only when
    // location is supported.
    if (supportsLocationService = SystemInfo.supportsLocationService) {
      loc = Input.location;
    }
  }

  public override void DrawGui2() {
    base.DrawGui2();

    // Entries are refreshed only while this tab is selected.
    if (IsNotSelected()) return;

    if (supportsLocationService) {
      isEnabledByUser.v = loc.isEnabledByUser;
      locationServiceStatus.v = loc.status.ToString();
      altitude.v = loc.lastData.altitude;
      verticalAccuracy.v = loc.lastData.verticalAccuracy;
      latitude.v = loc.lastData.latitude;
      longitude.v = loc.lastData.longitude;
      horizontalAccuracy.v = loc.lastData.horizontalAccuracy;
      DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
      // lastData.timestamp is seconds since the Unix epoch. Multiplying by 1e7 gives 100 ns ticks,
      // so 1.5 s becomes 15,000,000 ticks, which are then added to the epoch's ticks.
      DateTime gpsTime = new System.DateTime((long)(loc.lastData.timestamp * 1e7) + epochStart.Ticks);
      DateTime systemTime = System.DateTime.UtcNow;
      // The difference is the time elapsed since the last fix, measured against the current UTC
      // clock.
      TimeSpan difference = systemTime - gpsTime;
      timestamp.v = difference.ToString(false);
    }
  }
}
