// Stand-in for the Unity engine: Screen, SystemInfo and WebCamTexture. Readings are plain state the player sets
// (Screen.SetResolution, Screen.currentResolution, SystemInfo's setters, WebCamTexture.devices); Handheld counts vibrations.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
  public struct Resolution { public int width, height; }
  public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
  public enum DeviceType { Unknown, Handheld, Console, Desktop }

  public static class Screen
  {
    public static int width { get; private set; } = 1280;
    public static int height { get; private set; } = 800;
    public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080 };
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    /// <summary>
    /// The new size takes effect at once and fullscreen is ignored; Unity applies the switch only
    /// when the current frame ends.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
  }

  public static class SystemInfo
  {
    public static string deviceModel { get; set; } = "PC";
    public static string deviceName { get; set; } = Environment.MachineName;
    public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
    public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
    public static int processorCount { get; set; } = Environment.ProcessorCount;
    public static string processorType { get; set; } = RuntimeInformation.ProcessArchitecture.ToString();
    public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
    public static bool supportsAccelerometer { get; set; }
    public static bool supportsGyroscope { get; set; }
    public static bool supportsLocationService { get; set; }
    public static bool supportsVibration { get; set; }
    public static bool supportsAudio { get; set; } = true;
    public static bool supportsShadows { get; set; }
    public static bool supportsRenderTextures { get; set; }
    public static string graphicsDeviceName { get; set; } = "Null Device";
    public static string graphicsDeviceVendor { get; set; } = string.Empty;
    public static string graphicsDeviceVersion { get; set; } = "NULL 1.0 [1.0]";
    public static int graphicsMemorySize { get; set; }
    public static int graphicsShaderLevel { get; set; }
    public static int maxTextureSize { get; set; } = 16384;
  }

  public static class Handheld
  {
    /// <summary>How many times the device has vibrated (the player may show it).</summary>
    public static int Vibrations { get; private set; }
    public static void Vibrate() { Vibrations++; }
  }

  public struct WebCamDevice
  {
    public WebCamDevice(string name, bool isFrontFacing) { this.name = name; this.isFrontFacing = isFrontFacing; }
    public string name { get; }
    public bool isFrontFacing { get; }
  }

  // No camera image: while playing it reports a new (blank) frame each frame.
  public class WebCamTexture : Texture
  {
    public static WebCamDevice[] devices { get; set; } = new WebCamDevice[0];
    public string deviceName { get; set; }
    public bool isPlaying { get; private set; }
    public bool didUpdateThisFrame => isPlaying;
    public WebCamTexture(string deviceName) { this.deviceName = deviceName; }
    public void Play() { isPlaying = true; }
    /// <summary>
    /// 640 by 480 once playing, whatever the device, where Unity reports the camera's real size.
    /// </summary>
    public override int width => isPlaying ? 640 : 16;
    public override int height => isPlaying ? 480 : 16;
    public void Stop() { isPlaying = false; }
    public Color[] GetPixels() => new Color[Math.Max(0, width * height)];
  }
}
