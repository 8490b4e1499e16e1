// Stand-in for the Unity engine: IMGUI value types (GUIContent, GUIStyle, GUISkin, Event, KeyCode, TextEditor...).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }
  [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }
  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
  public enum KeyCode
  {
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Period = 46,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127, KeypadMinus = 269, KeypadPlus = 270, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    Insert = 277, Home, End, PageUp, PageDown, F11 = 292, F12 = 293,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
  }

  public class GUIContent
  {
    public string text; public Texture image; public string tooltip;
    public GUIContent() : this(string.Empty, null, string.Empty) { }
    public GUIContent(string text) : this(text, null, string.Empty) { }
    public GUIContent(Texture image) : this(string.Empty, image, string.Empty) { }
    public GUIContent(string text, string tooltip) : this(text, null, tooltip) { }
    public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? string.Empty; this.image = image; this.tooltip = tooltip ?? string.Empty; }
  }

  public class RectOffset
  {
    public int left, right, top, bottom;
    public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
  }

  public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }

  // Sizes are estimates (no fonts): about 0.54 * fontSize px per character, 1.25 * fontSize per line, plus padding.
  public class GUIStyle
  {
    public Font font; public int fontSize; public TextAnchor alignment; public bool wordWrap;
    public GUIStyleState normal = new GUIStyleState();
    public RectOffset margin = new RectOffset(4, 4, 4, 4);
    /// <summary>
    /// padding is internal here, while Unity's GUIStyle exposes it as a public member.
    /// </summary>
    internal RectOffset padding = new RectOffset(6, 6, 3, 3);
    public GUIStyle() { }
    internal GUIStyle(TextAnchor a, int padH, int padV) { alignment = a; padding = new RectOffset(padH, padH, padV, padV); }
    internal float Size => fontSize > 0 ? fontSize : 13;
    public Vector2 CalcSize(GUIContent content)
    {
      string[] lines = (content?.text ?? string.Empty).Split('\n');
      int n = 0; foreach (string l in lines) n = Math.Max(n, l.Length);
      float w = (float)Math.Ceiling(n * Size * 0.54f) + padding.left + padding.right;
      if (content?.image != null) w += 16;
      return new Vector2(w, lines.Length * (float)Math.Round(Size * 1.25f) + padding.top + padding.bottom);
    }
  }

  public class GUISkin : ScriptableObject
  {
    public GUIStyle box = new GUIStyle(TextAnchor.UpperCenter, 4, 4);
    public GUIStyle button = new GUIStyle(TextAnchor.MiddleCenter, 6, 3);
    public GUIStyle label = new GUIStyle(TextAnchor.UpperLeft, 2, 2);
    public GUIStyle textField = new GUIStyle(TextAnchor.UpperLeft, 3, 3);
    internal GUIStyle textArea = new GUIStyle(TextAnchor.UpperLeft, 3, 3) { wordWrap = true };
    internal GUIStyle toggle = new GUIStyle(TextAnchor.UpperLeft, 10, 3);
    internal GUIStyle slider = new GUIStyle(TextAnchor.UpperLeft, 3, 3);
  }

  public sealed class GUILayoutOption
  {
    internal enum T { Width, Height }
    internal readonly T type; internal readonly float value;
    internal GUILayoutOption(T type, float value) { this.type = type; this.value = value; }
  }

  // One shared event object, refilled for each pass as Unity does; Event.current is null outside OnGUI.
  public class Event
  {
    public EventType type; public KeyCode keyCode; public Vector2 mousePosition; public EventModifiers modifiers;
    /// <summary>
    /// character, button and delta are internal in this stub, while Unity's Event exposes them
    /// publicly.
    /// </summary>
    internal char character; internal int button; internal Vector2 delta;
    public bool shift => (modifiers & EventModifiers.Shift) != 0;
    public bool control => (modifiers & EventModifiers.Control) != 0;
    public bool alt => (modifiers & EventModifiers.Alt) != 0;
    /// <summary>
    /// On Layout and Repaint this silently does nothing, while Unity reports in the log that Use
    /// should not be called for those event types.
    /// </summary>
    public void Use() { if (type != EventType.Repaint && type != EventType.Layout) type = EventType.Used; }
    internal static Event master = new Event();
    internal static bool inGUI;
    public static Event current => inGUI ? master : null;
  }

  public class TextEditor
  {
    public string text = string.Empty; public int cursorIndex, selectIndex;
    public void SelectAll() { selectIndex = 0; cursorIndex = text?.Length ?? 0; }
  }
}
