// Stand-in for the Unity engine: Input and the sensors. Keys and mouse come from GUIRecorder's commands; every
// other reading (touches, axes, buttons, acceleration, compass, gyro, location) is plain state the player sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
  public struct Touch { public Vector2 position, deltaPosition; public TouchPhase phase; }
  public struct AccelerationEvent { public Vector3 acceleration; public float deltaTime; }
  public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
  public struct LocationInfo { public float latitude, longitude, altitude, horizontalAccuracy, verticalAccuracy; public double timestamp; }

  public class Compass
  {
    public bool enabled { get; set; }
    public float trueHeading { get; set; }
    public float magneticHeading { get; set; }
    public Vector3 rawVector { get; set; }
    public double timestamp { get; set; }
  }

  public class Gyroscope
  {
    public bool enabled { get; set; }
    public float updateInterval { get; set; } = 0.1f;
    public Quaternion attitude { get; set; } = Quaternion.identity;
    public Vector3 gravity { get; set; }
    public Vector3 rotationRate { get; set; }
    public Vector3 rotationRateUnbiased { get; set; }
    public Vector3 userAcceleration { get; set; }
  }

  public class LocationService
  {
    public bool isEnabledByUser { get; set; }
    public LocationServiceStatus status { get; set; }
    public LocationInfo lastData { get; set; }
    /// <summary>
    /// Goes straight to Running when enabled by the user, skipping the Initializing status that
    /// Unity passes through first.
    /// </summary>
    public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Stopped; }
    public void Stop() { status = LocationServiceStatus.Stopped; }
  }

  public static class Input
  {
    internal static Vector2 guiMouse = new Vector2(-1, -1);   // GUI coordinates: y down from the top
    internal static EventModifiers mods;
    internal static float scroll;
    static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
    static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

    public static Vector3 mousePosition => new Vector3(guiMouse.x, Screen.height - guiMouse.y, 0);
    public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
    public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
    public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && up[button];

    static bool Mod(KeyCode k) =>
      (k == KeyCode.LeftShift || k == KeyCode.RightShift) && (mods & EventModifiers.Shift) != 0 ||
      (k == KeyCode.LeftControl || k == KeyCode.RightControl) && (mods & EventModifiers.Control) != 0 ||
      (k == KeyCode.LeftAlt || k == KeyCode.RightAlt) && (mods & EventModifiers.Alt) != 0;
    public static bool GetKey(KeyCode key) => keysHeld.Contains(key) || Held.Contains(key) || Mod(key);
    /// <summary>Keys the player holds down over the frames until it releases them.</summary>
    public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

    /// <summary>Axis and button readings set by the player ("Mouse ScrollWheel" also follows GUIRecorder.Scroll).</summary>
    public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
    public static readonly HashSet<string> Buttons = new HashSet<string>();
    /// <summary>
    /// An axis or button name that is not defined gives 0 or false here, unlike Unity, which throws
    /// an ArgumentException for names missing from the Input Manager.
    /// </summary>
    public static float GetAxis(string axisName) => (Axes.TryGetValue(axisName, out float v) ? v : 0f) + (axisName == "Mouse ScrollWheel" ? scroll : 0f);
    public static bool GetButton(string buttonName) => Buttons.Contains(buttonName);

    public static Touch[] touches { get; set; } = new Touch[0];
    public static int touchCount => touches.Length;
    public static Touch GetTouch(int index) => touches[index];

    public static AccelerationEvent[] accelerationEvents { get; set; } = new AccelerationEvent[0];
    public static int accelerationEventCount => accelerationEvents.Length;
    public static Compass compass { get; } = new Compass();
    public static Gyroscope gyro { get; } = new Gyroscope();
    public static LocationService location { get; } = new LocationService();

    internal static void Mouse(int b, bool press) { if (press) { down[b] = held[b] = true; } else { up[b] = true; held[b] = false; } }
    internal static void Key(KeyCode k) { keysDown.Add(k); keysHeld.Add(k); }
    internal static void EndFrame()
    {
      Array.Clear(down, 0, 3); Array.Clear(up, 0, 3);
      // Every key held this frame reads as released on the next frame, so a key from a command is
      // down for one frame and up on the next; Unity reports up only when the key is actually
      // released.
      keysUp = keysHeld; keysHeld = new HashSet<KeyCode>(); keysDown.Clear();
      mods = EventModifiers.None; scroll = 0;
    }
  }
}
