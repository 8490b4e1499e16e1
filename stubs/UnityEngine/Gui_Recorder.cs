// Stand-in for the Unity engine: the player's view of the IMGUI. Runs OnGUI once per event like Unity (Layout, the
// frame's input event and Layout again, Repaint), keeps the controls of the Repaint pass as the screen and turns the
// player's commands into input events: one event per frame (a click: move the mouse there, MouseDown, MouseUp).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
  public sealed class GUIControlRecord
  {
    public string Kind, Text, Tooltip, Value, Caption;   // Caption: text of the labels drawn over an empty-text control
    public Rect Rect, Clip; public int Id; public bool Visible, HasImage; public string[] Items; public int Columns;
    internal bool Merged;
    public bool Interactive => Id != 0 && Kind != "ScrollView";
    public string Shown => Caption ?? Text;
  }

  public static class GUIRecorder
  {
    sealed class Pending { public EventType type; public Vector2 pos; public int button, target; public KeyCode key; public char ch; public EventModifiers mods; public string text; public float value; public Vector2 delta; }
    static readonly Queue<Pending> queue = new Queue<Pending>();
    static Pending cur;
    internal static int typeTarget, slideTarget; internal static string typeText; internal static float slideValue;
    internal static readonly Dictionary<int, Vector2> scrollSet = new Dictionary<int, Vector2>();
    static List<GUIControlRecord> recording, controls = new List<GUIControlRecord>();

    public static IReadOnlyList<GUIControlRecord> Controls => controls;
    public static string Clipboard { get { return GUIUtility.systemCopyBuffer; } set { GUIUtility.systemCopyBuffer = value ?? string.Empty; } }
    /// <summary>True while queued input has not yet been delivered to a frame.</summary>
    public static bool InputPending => cur != null || queue.Count > 0;

#pragma warning disable CA2255
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init() { Engine.OnGUIRunner = RunOnGUI; }

    internal static GUIControlRecord Add(string kind, GUIContent c, string value, Rect r, int id)
    {
      if (recording == null) return null;
      var rec = new GUIControlRecord { Kind = kind, Text = c.text ?? string.Empty, Tooltip = c.tooltip ?? string.Empty, HasImage = c.image != null,
        Value = value, Rect = r, Clip = GUI.clip, Id = id, Visible = r.width > 0 && r.height > 0 && r.Overlaps(GUI.clip) };
      recording.Add(rec);
      return rec;
    }

    public static void RunOnGUI(Action drawAll)
    {
      try
      {
        // As in Unity, the Layout pass before an input event carries that event's key, mouse and modifiers.
        if (cur != null && cur.type != EventType.Repaint) { Pass(drawAll, EventType.Layout, cur, false); Pass(drawAll, cur.type, cur, false); }
        Pass(drawAll, EventType.Layout, null, false);
        Pass(drawAll, EventType.Repaint, null, true);
      }
      finally
      {
        Input.EndFrame();
        cur = queue.Count > 0 ? queue.Dequeue() : null;
        Apply(cur);
      }
    }

    static void Pass(Action drawAll, EventType t, Pending p, bool record)
    {
      Event e = Event.master;
      e.type = t; e.mousePosition = Input.guiMouse; e.button = p?.button ?? 0; e.keyCode = p?.key ?? KeyCode.None;
      e.character = p?.ch ?? '\0'; e.modifiers = Input.mods; e.delta = p?.delta ?? Vector2.zero;
      typeTarget = slideTarget = 0;
      if (p != null && p.type == EventType.KeyDown && p.target != 0) { typeTarget = p.target; typeText = p.text; GUIUtility.keyboardControl = p.target; }
      if (p != null && p.type == EventType.MouseDrag) { slideTarget = p.target; slideValue = p.value; GUIUtility.hotControl = p.target; }
      GUI.skin = null; GUI.changed = false; GUI.tooltip = string.Empty; GUI.lastId = 0; GUI.nextName = null;
      GUI.lastNames = GUI.names; GUI.names = new Dictionary<int, string>();
      GUI.clip = new Rect(0, 0, Screen.width, Screen.height);
      GUILayout.groups.Clear(); GUILayout.groups.Push(new LayoutGroup { availW = Screen.width });
      GUILayoutUtility.last = GUILayoutUtility.dummy;
      recording = record ? new List<GUIControlRecord>() : null;
      Event.inGUI = true;
      try { drawAll(); }
      finally
      {
        Event.inGUI = false;
        if (slideTarget != 0 && GUIUtility.hotControl == slideTarget) GUIUtility.hotControl = 0;
        typeTarget = slideTarget = 0;
        if (record) { controls = recording; recording = null; Merge(controls); }
      }
    }

    static void Apply(Pending p)
    {
      if (p == null) return;
      Input.mods = p.mods;
      switch (p.type)
      {
        case EventType.Repaint: Input.guiMouse = p.pos; break;   // the mouse moves there (no event pass)
        case EventType.MouseDown: Input.guiMouse = p.pos; Input.Mouse(p.button, true); break;
        case EventType.MouseUp: Input.guiMouse = p.pos; Input.Mouse(p.button, false); break;
        case EventType.KeyDown: if (p.key != KeyCode.None) Input.Key(p.key); break;
        case EventType.ScrollWheel: Input.guiMouse = p.pos; Input.scroll = -p.delta.y / 100f; break;
      }
    }
    static void Enqueue(Pending p)
    {
      queue.Enqueue(p);
      if (cur == null) { cur = queue.Dequeue(); Apply(cur); }
    }

    static bool Blank(string s) => string.IsNullOrWhiteSpace(s);
    static bool Match(string a, string b) => !Blank(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    static bool IsText(GUIControlRecord r) => r.Kind == "TextField" || r.Kind == "TextArea" || r.Kind == "PasswordField";

    // An empty-text control takes as its caption the labels drawn right after it over its rect (RSymbolText runs).
    static void Merge(List<GUIControlRecord> list)
    {
      for (int i = 0; i < list.Count; i++)
      {
        GUIControlRecord r = list[i];
        if (r.Merged || !Blank(r.Text) || !(r.Kind == "Label" || r.Kind == "Button" || r.Kind == "Toggle")) continue;
        var sb = new StringBuilder();
        for (int j = i + 1; j < list.Count; j++)
        {
          GUIControlRecord q = list[j];
          if (q.Id != 0) break;
          if (q.Merged) continue;
          if (!r.Rect.Overlaps(q.Rect)) break;
          q.Merged = true; sb.Append(q.Text);
        }
        if (sb.Length > 0) r.Caption = sb.ToString();
      }
    }

    static string Esc(string s) => (s ?? string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n");
    /// <summary>The last frame's visible controls, one per line, in draw order.</summary>
    public static string ScreenText()
    {
      var sb = new StringBuilder();
      foreach (GUIControlRecord r in controls)
      {
        if (!r.Visible || r.Merged) continue;
        string t = Esc(r.Shown), line;
        switch (r.Kind)
        {
          case "Label": if (Blank(t)) continue; line = "[Label] " + t; break;
          case "Button": line = "[Button] " + t; break;
          case "Toggle": line = "[Toggle " + r.Value + "] " + t; break;
          case "SelectionGrid":
            int sel = int.Parse(r.Value, CultureInfo.InvariantCulture);
            line = "[SelectionGrid] " + string.Join(" | ", r.Items.Select((s, k) => k == sel ? "[" + Esc(s) + "]" : Esc(s))); break;
          default: line = "[" + r.Kind + "] " + Esc(r.Value); break;
        }
        sb.Append(line.TrimEnd()).Append('\n');
      }
      return sb.ToString();
    }

    static Vector2 Centre(Rect r, Rect clip)
    {
      Rect v = Rect.MinMaxRect(Math.Max(r.xMin, clip.xMin), Math.Max(r.yMin, clip.yMin), Math.Min(r.xMax, clip.xMax), Math.Min(r.yMax, clip.yMax));
      return v.width > 0 && v.height > 0 ? v.center : r.center;
    }
    static int Find(string text, int occurrence, out Vector2 point)
    {
      point = Vector2.zero;
      if (text.Length > 1 && text[0] == '#' && int.TryParse(text.Substring(1), out int line) && line > 0)   // #N: the N-th line of ScreenText
      {
        int j = Enumerable.Range(0, controls.Count).Where(n => controls[n].Visible && !controls[n].Merged
          && !(controls[n].Kind == "Label" && Blank(Esc(controls[n].Shown)))).Skip(line - 1).DefaultIfEmpty(-1).First();
        if (j >= 0) point = Centre(controls[j].Rect, controls[j].Clip);
        return j;
      }
      for (int i = 0, k = 0; i < controls.Count; i++)
      {
        GUIControlRecord r = controls[i];
        if (!r.Visible || r.Merged) continue;
        if (r.Kind == "SelectionGrid")
        {
          for (int n = 0; n < r.Items.Length; n++)
            if (Match(r.Items[n], text) && k++ == occurrence) { point = Centre(GUI.Cell(r.Rect, n, r.Items.Length, r.Columns), r.Clip); return i; }
        }
        else if (Match(r.Shown, text) && k++ == occurrence) { point = Centre(r.Rect, r.Clip); return i; }
      }
      return -1;
    }

    /// <summary>Clicks the control showing text (its own text, the caption drawn over it or a grid item); a plain
    /// label passes the click to the control under it, else to the next control in its row. Takes three frames:
    /// the mouse moves there, MouseDown, MouseUp (the control acts on MouseUp, as in Unity).</summary>
    public static bool Click(string text, int occurrence = 0, EventModifiers modifiers = EventModifiers.None)
    {
      int i = Find(text, occurrence, out Vector2 p);
      if (i < 0) return false;
      GUIControlRecord r = controls[i];
      if (!r.Interactive && !controls.Any(c => c.Visible && c.Interactive && c.Rect.Contains(p) && c.Clip.Contains(p)))
      {
        GUIControlRecord n = controls.Skip(i + 1).FirstOrDefault(c => c.Visible && c.Interactive && c.Rect.yMin < r.Rect.yMax && c.Rect.yMax > r.Rect.yMin);
        if (n != null) p = Centre(n.Rect, n.Clip);
      }
      Enqueue(new Pending { type = EventType.Repaint, pos = p, mods = modifiers });
      Enqueue(new Pending { type = EventType.MouseDown, pos = p, mods = modifiers });
      Enqueue(new Pending { type = EventType.MouseUp, pos = p, mods = modifiers });
      return true;
    }

    /// <summary>A mouse drag with the left button between two GUI points: the mouse moves to from, MouseDown, steps moves, MouseUp.</summary>
    public static void MouseDrag(Vector2 from, Vector2 to, int steps = 5)
    {
      Enqueue(new Pending { type = EventType.Repaint, pos = from });
      Enqueue(new Pending { type = EventType.MouseDown, pos = from });
      for (int i = 1; i <= steps; i++) Enqueue(new Pending { type = EventType.Repaint, pos = Vector2.Lerp(from, to, i / (float)steps) });
      Enqueue(new Pending { type = EventType.MouseUp, pos = to });
    }

    static GUIControlRecord After(string label, Func<GUIControlRecord, bool> kind)
    {
      int i = controls.FindIndex(r => r.Visible && !r.Merged && Match(r.Shown, label));
      return i < 0 ? null : controls.Skip(i + 1).FirstOrDefault(r => r.Visible && kind(r));
    }
    static bool Type(GUIControlRecord f, string value)
    {
      if (f == null) return false;
      value = value ?? string.Empty;
      Enqueue(new Pending { type = EventType.KeyDown, target = f.Id, text = value, ch = value.Length > 0 ? value[value.Length - 1] : '\0' });
      return true;
    }
    /// <summary>Types value into the first text field after the control showing label (it takes keyboard focus).</summary>
    public static bool TypeAfter(string label, string value) => Type(After(label, IsText), value);
    /// <summary>Types value into the index-th visible text field of the screen (from 0).</summary>
    public static bool TypeInto(int index, string value) => Type(controls.Where(r => r.Visible && IsText(r)).ElementAtOrDefault(index), value);
    /// <summary>Drags the first slider or scrollbar after the control showing label to value.</summary>
    public static bool SetSlider(string label, float value)
    {
      GUIControlRecord s = After(label, r => r.Kind == "HorizontalSlider" || r.Kind == "VerticalScrollbar");
      if (s == null) return false;
      Enqueue(new Pending { type = EventType.MouseDrag, target = s.Id, value = value });
      return true;
    }
    /// <summary>A key press: Input.GetKeyDown/GetKey that frame (GetKeyUp the next) and a KeyDown event.</summary>
    public static void PressKey(KeyCode key, EventModifiers modifiers = EventModifiers.None)
    {
      char ch = '\0';
      if ((modifiers & (EventModifiers.Control | EventModifiers.Alt | EventModifiers.Command)) == 0)
      {
        bool shift = (modifiers & EventModifiers.Shift) != 0;
        if (key >= KeyCode.A && key <= KeyCode.Z) ch = (char)(shift ? key - 32 : key);
        else if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 || key == KeyCode.Space || key == KeyCode.Period) ch = (char)key;
        else if (key == KeyCode.Return) ch = '\n';
        else if (key == KeyCode.Tab) ch = '\t';
        else if (key == KeyCode.KeypadMinus) ch = '-';
        else if (key == KeyCode.KeypadPlus) ch = '+';
      }
      Enqueue(new Pending { type = EventType.KeyDown, key = key, ch = ch, mods = modifiers });
    }
    /// <summary>Turns the mouse wheel over the first visible scroll view: pixels &gt; 0 scrolls its content up.</summary>
    public static bool Scroll(float pixels)
    {
      GUIControlRecord v = controls.FirstOrDefault(r => r.Visible && r.Kind == "ScrollView");
      if (v == null) return false;
      Enqueue(new Pending { type = EventType.ScrollWheel, pos = Centre(v.Rect, v.Clip), delta = new Vector2(0, pixels) });
      return true;
    }
  }
}
