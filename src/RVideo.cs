/*
 * Camera video tab. Test toggles a WebCamTexture on the first camera, and DrawGui2 copies its
 * playing state and device name into read-only entries.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "Video", ERAtt.Description, "Camera video")]
public class RVideo : RTab
{
  [RAtt(ERAtt.Name, "Camera", ERAtt.Description, "Name of the camera playing video", ERAtt.ReadOnly)]
  public REntryString deviceName;

  [RAtt(ERAtt.Name, "Playing", ERAtt.Description, "Camera video is playing", ERAtt.ReadOnly)]
  public REntryBool isPlaying;

  [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Start or stop camera video")]
  public REntryMethod Method_Test;

  /// <summary>
  /// Non-null exactly while video has been started and not yet stopped, which is what Test toggles
  /// on.
  /// </summary>
  WebCamTexture webCamTexture;

  /// <summary>
  /// Starts video from the first camera, or stops and releases it when it is running. With no
  /// camera nothing starts.
  /// </summary>
  public void Test() {
    if (webCamTexture != null) {
      webCamTexture.Stop();
      // Stop ends capture; Destroy then frees the texture object, and clearing the field lets the
      // next Test start again.
      Destroy(webCamTexture);
      webCamTexture = null;
    }
    else if (WebCamTexture.devices.Length > 0) {
      // The first entry of WebCamTexture.devices is used; no choice of camera is offered.
      webCamTexture = new WebCamTexture(WebCamTexture.devices[0].name);
      webCamTexture.Play();
    }
  }

  public override void DrawGui2() {
    base.DrawGui2();
    if (IsNotSelected()) return;
    // Refreshed only while the tab is selected, so the entries can lag until it is shown again.
    isPlaying.v = webCamTexture != null && webCamTexture.isPlaying;
    deviceName.v = webCamTexture == null ? string.Empty : webCamTexture.deviceName;
  }
}
