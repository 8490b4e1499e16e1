// Stand-in for the Unity engine: GUI, GUILayout, GUILayoutUtility, GUIUtility. Nothing is drawn: each control
// takes a control ID by its order in the pass, reacts to Event.current like Unity's and is recorded (GUIRecorder).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
  // One-pass layout: vertical groups stack rows, horizontal groups advance x; sizes from options or CalcSize.
  internal class LayoutGroup
  {
    /// <summary>
    /// Elements are always spaced by a fixed 4 px gap here, while Unity takes the spacing between
    /// elements from their styles' margins.
    /// </summary>
    public bool horiz, scroll; public float x, y, cx, cy, w, h, availW = -1, fixW = -1, fixH = -1, pad; public bool any;
    public int id; public Rect view, oldClip; public Vector2 pos; public GUIControlRecord rec;
    public Rect Place(float rw, float rh)
    {
      Rect r;
      if (horiz) { float px = cx + (any ? 4 : 0); r = new Rect(px, y, rw, rh); cx = px + rw; w = cx - x; h = Math.Max(h, rh); }
      else { float py = cy + (any ? 4 : 0); r = new Rect(x, py, rw, rh); cy = py + rh; h = cy - y; w = Math.Max(w, rw); }
      any = true; return r;
    }
    public Vector2 Next => horiz ? new Vector2(cx + (any ? 4 : 0), y) : new Vector2(x, cy + (any ? 4 : 0));
  }

  public static class GUIUtility
  {
    public static int hotControl { get; set; }
    public static int keyboardControl { get; set; }
    /// <summary>
    /// Only an in-memory string in this stub, unlike Unity, where systemCopyBuffer is public and
    /// reads and writes the operating system clipboard.
    /// </summary>
    internal static string systemCopyBuffer { get; set; } = string.Empty;
    static readonly Dictionary<(Type, int), object> states = new Dictionary<(Type, int), object>();
    public static object GetStateObject(Type t, int controlID)
    {
      if (!states.TryGetValue((t, controlID), out object o)) states[(t, controlID)] = o = Activator.CreateInstance(t);
      return o;
    }
  }

  public static class GUILayoutUtility
  {
    internal static readonly Rect dummy = new Rect(0, 0, 1, 1);
    internal static Rect last = dummy;
    public static Rect GetLastRect() => last;
  }

  public static class GUI
  {
    static GUISkin defaultSkin, current;
    public static GUISkin skin
    {
      get { return current ?? (current = defaultSkin ?? (defaultSkin = new GUISkin())); }
      set { current = value; }
    }
    public static Color color = Color.white;
    public static bool changed;
    public static string tooltip = string.Empty;
    internal static string nextName, pendingFocus;
    internal static Dictionary<int, string> names = new Dictionary<int, string>(), lastNames = new Dictionary<int, string>();
    internal static int lastId;
    internal static Rect clip;

    public static void SetNextControlName(string name) { nextName = name; }
    public static void FocusControl(string name)
    {
      pendingFocus = null;
      if (string.IsNullOrEmpty(name)) { GUIUtility.keyboardControl = 0; return; }
      foreach (var kv in names) if (kv.Value == name) { GUIUtility.keyboardControl = kv.Key; return; }
      pendingFocus = name;
    }
    public static string GetNameOfFocusedControl()
    {
      int k = GUIUtility.keyboardControl;
      return k != 0 && (names.TryGetValue(k, out string n) || lastNames.TryGetValue(k, out n)) ? n : string.Empty;
    }

    internal static int NewId()
    {
      int id = ++lastId;
      if (nextName != null) { names[id] = nextName; if (nextName == pendingFocus) { GUIUtility.keyboardControl = id; pendingFocus = null; } nextName = null; }
      return id;
    }
    static Event E => Event.master;
    internal static bool Hit(Rect r) { Vector2 p = E.mousePosition; return r.Contains(p) && clip.Contains(p); }
    static void Tip(Rect r, string tip) { if (!string.IsNullOrEmpty(tip) && E.type != EventType.Layout && Hit(r)) tooltip = tip; }
    static GUIContent C(string s) => new GUIContent(s);

    // Unity's button logic: MouseDown in the rect takes hotControl, MouseUp over it is the click.
    static bool DoClick(int id, Rect r)
    {
      if (E.type == EventType.MouseDown && Hit(r)) { GUIUtility.hotControl = id; E.Use(); }
      else if (E.type == EventType.MouseUp && GUIUtility.hotControl == id)
      {
        GUIUtility.hotControl = 0; E.Use();
        if (Hit(r)) { changed = true; return true; }
      }
      return false;
    }

    public static void Label(Rect position, string text) { DoLabel(position, C(text)); }
    public static void Label(Rect position, Texture image) { DoLabel(position, new GUIContent(image)); }
    public static void Label(Rect position, GUIContent content) { DoLabel(position, content); }
    /// <summary>
    /// The style argument is ignored and the label is only recorded, while Unity draws the label
    /// with that style.
    /// </summary>
    public static void Label(Rect position, GUIContent content, GUIStyle style) { DoLabel(position, content); }
    internal static void DoLabel(Rect r, GUIContent c, string kind = "Label")
    {
      Tip(r, c.tooltip);
      GUIRecorder.Add(kind, c, null, r, 0);
    }

    public static bool Button(Rect position, string text) => DoButton(position, C(text));
    public static bool Button(Rect position, GUIContent content) => DoButton(position, content);
    internal static bool DoButton(Rect r, GUIContent c)
    {
      int id = NewId(); Tip(r, c.tooltip);
      bool b = DoClick(id, r);
      GUIRecorder.Add("Button", c, null, r, id);
      return b;
    }

    internal static bool DoToggle(Rect r, bool v, GUIContent c)
    {
      int id = NewId(); Tip(r, c.tooltip);
      if (DoClick(id, r)) v = !v;
      GUIRecorder.Add("Toggle", c, v ? "x" : " ", r, id);
      return v;
    }

    public static string TextField(Rect position, string text) => DoText(position, text, false, '\0', "TextField");
    internal static string DoText(Rect r, string text, bool multiline, char mask, string kind)
    {
      int id = NewId(); text = text ?? string.Empty;
      var ed = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), id);
      ed.text = text;
      Event e = E;
      if (e.type == EventType.MouseDown && Hit(r)) { GUIUtility.keyboardControl = id; GUIUtility.hotControl = id; e.Use(); }
      else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
      else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
      {
        // Typed characters are appended to the end of the text and Backspace drops its last
        // character, with no cursor, selection or arrow-key handling, whereas Unity's text editing
        // inserts and deletes at the cursor.
        if (GUIRecorder.typeTarget == id) { ed.text = GUIRecorder.typeText ?? string.Empty; e.Use(); }
        else if (e.keyCode == KeyCode.Backspace) { if (ed.text.Length > 0) ed.text = ed.text.Substring(0, ed.text.Length - 1); e.Use(); }
        else if (e.keyCode == KeyCode.Tab || e.character == '\t' || (e.character == '\n' && !multiline)) { }
        else { if (e.character != '\0') ed.text += e.character; e.Use(); }
      }
      if (ed.text != text) changed = true;
      GUIRecorder.Add(kind, C(string.Empty), mask != '\0' ? new string(mask, ed.text.Length) : ed.text, r, id);
      return ed.text;
    }

    internal static float DoSlider(Rect r, float v, float lo, float hi, bool vertical, string kind, float size = 0)
    {
      int id = NewId(); Event e = E;
      float max = hi - size;
      Func<float> at = () => {
        float t = vertical ? (e.mousePosition.y - r.y) / Math.Max(1f, r.height) : (e.mousePosition.x - r.x) / Math.Max(1f, r.width);
        return Mathf.Clamp(lo + t * (hi - lo), Math.Min(lo, max), Math.Max(lo, max));
      };
      if (e.type == EventType.MouseDown && Hit(r)) { GUIUtility.hotControl = id; v = at(); changed = true; e.Use(); }
      else if (e.type == EventType.MouseDrag && GUIUtility.hotControl == id)
      {
        v = GUIRecorder.slideTarget == id ? Mathf.Clamp(GUIRecorder.slideValue, Math.Min(lo, max), Math.Max(lo, max)) : at();
        changed = true; e.Use();
      }
      else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id) { GUIUtility.hotControl = 0; e.Use(); }
      GUIRecorder.Add(kind, C(string.Empty), v.ToString("0.####", CultureInfo.InvariantCulture), r, id);
      return v;
    }
    public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue)
      => DoSlider(position, value, topValue, bottomValue, true, "VerticalScrollbar", size);

    /// <summary>
    /// The style argument is ignored in this stub, while Unity draws each cell of the grid with it.
    /// </summary>
    public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style) => DoGrid(position, selected, contents, xCount);
    internal static Rect Cell(Rect r, int i, int n, int xCount)
    {
      xCount = Math.Max(1, xCount); int rows = Math.Max(1, (n + xCount - 1) / xCount);
      float w = r.width / xCount, h = r.height / rows;
      return new Rect(r.x + (i % xCount) * w, r.y + (i / xCount) * h, w, h);
    }
    internal static int DoGrid(Rect r, int selected, GUIContent[] items, int xCount)
    {
      int id = NewId(), n = items?.Length ?? 0, under = -1;
      for (int i = 0; i < n; i++) if (Hit(Cell(r, i, n, xCount))) { under = i; break; }
      if (under >= 0) Tip(r, items[under].tooltip);
      if (E.type == EventType.MouseDown && under >= 0) { GUIUtility.hotControl = id; E.Use(); }
      else if (E.type == EventType.MouseUp && GUIUtility.hotControl == id)
      {
        GUIUtility.hotControl = 0; E.Use(); changed = true;
        if (under >= 0) selected = under;
      }
      var rec = GUIRecorder.Add("SelectionGrid", C(string.Empty), selected.ToString(CultureInfo.InvariantCulture), r, id);
      if (rec != null) { rec.Items = new string[n]; for (int i = 0; i < n; i++) rec.Items[i] = items[i].text; rec.Columns = Math.Max(1, xCount); }
      return selected;
    }
  }

  public static class GUILayout
  {
    public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.T.Width, width);
    public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.T.Height, height);

    internal static Stack<LayoutGroup> groups = new Stack<LayoutGroup>();
    static bool Layout => Event.master.type == EventType.Layout;
    static void Opt(GUILayoutOption[] o, ref float w, ref float h)
    {
      if (o == null) return;
      foreach (var op in o) if (op != null) { if (op.type == GUILayoutOption.T.Width) w = op.value; else h = op.value; }
    }
    static Rect LRect(Vector2 size, bool stretch, GUILayoutOption[] o)
    {
      float w = -1, h = -1; Opt(o, ref w, ref h);
      LayoutGroup g = groups.Peek();
      // Only a vertical group with a known width stretches a control to that width, and in a
      // horizontal group each control keeps its own size, whereas Unity shares the leftover width
      // among stretching controls.
      if (w < 0) w = stretch && !g.horiz && g.availW > 0 ? g.availW : size.x;
      if (h < 0) h = size.y;
      Rect r = g.Place(w, h);
      GUILayoutUtility.last = Layout ? GUILayoutUtility.dummy : r;
      return r;
    }
    static Vector2 Sz(GUIContent c, GUIStyle s, float minH = 22) { Vector2 v = s.CalcSize(c); v.y = Math.Max(v.y, minH); return v; }

    public static void Label(string text, params GUILayoutOption[] options) => Label(new GUIContent(text), GUI.skin.label, options);
    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Label(new GUIContent(text), style, options);
    public static void Label(GUIContent content, params GUILayoutOption[] options) => Label(content, GUI.skin.label, options);
    public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
      => GUI.DoLabel(LRect(Sz(content, style, 20), true, options), content);

    public static bool Button(string text, params GUILayoutOption[] options) => Button(new GUIContent(text), GUI.skin.button, options);
    public static bool Button(GUIContent content, params GUILayoutOption[] options) => Button(content, GUI.skin.button, options);
    public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
      => GUI.DoButton(LRect(Sz(content, style), true, options), content);

    public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => Toggle(value, new GUIContent(text), GUI.skin.toggle, options);
    public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
      => GUI.DoToggle(LRect(Sz(content, style), false, options), value, content);

    public static string TextField(string text, params GUILayoutOption[] options)
      => GUI.DoText(LRect(Sz(new GUIContent(text), GUI.skin.textField), true, options), text, false, '\0', "TextField");
    public static string TextArea(string text, params GUILayoutOption[] options)
      => GUI.DoText(LRect(Sz(new GUIContent(text), GUI.skin.textArea), true, options), text, true, '\0', "TextArea");
    public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options)
      => GUI.DoText(LRect(Sz(new GUIContent(new string(maskChar, (password ?? string.Empty).Length)), GUI.skin.textField), true, options), password, false, maskChar, "PasswordField");

    public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
      => GUI.DoSlider(LRect(new Vector2(100, 22), true, options), value, leftValue, rightValue, false, "HorizontalSlider");

    public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options)
    {
      int n = contents?.Length ?? 0; xCount = Math.Max(1, xCount);
      float cw = 0; for (int i = 0; i < n; i++) cw = Math.Max(cw, GUI.skin.button.CalcSize(contents[i]).x);
      return GUI.DoGrid(LRect(new Vector2(cw * Math.Min(n, xCount), 22 * Math.Max(1, (n + xCount - 1) / xCount)), true, options), selected, contents, xCount);
    }

    public static void BeginHorizontal(params GUILayoutOption[] options) => Begin(true, null, options);
    public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => Begin(true, style, options);
    public static void BeginVertical(params GUILayoutOption[] options) => Begin(false, null, options);
    public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => Begin(false, style, options);
    public static void EndHorizontal() => End();
    public static void EndVertical() => End();
    static void Begin(bool horiz, GUIStyle style, GUILayoutOption[] o)
    {
      LayoutGroup p = groups.Peek(); Vector2 s = p.Next;
      // Only the style's left padding is read and applied on all four sides, and no background is
      // drawn, while Unity uses each side's padding and draws the group with the style.
      float pad = style != null ? style.padding.left : 0, w = -1, h = -1; Opt(o, ref w, ref h);
      var g = new LayoutGroup { horiz = horiz, x = s.x + pad, y = s.y + pad, pad = pad, fixW = w, fixH = h };
      g.cx = g.x; g.cy = g.y;
      float avail = w > 0 ? w : p.availW > 0 ? (p.horiz ? p.x + p.availW - s.x : p.availW) : -1;
      g.availW = avail > 0 ? avail - 2 * pad : -1;
      groups.Push(g);
    }
    static void End()
    {
      if (groups.Count <= 1) return;
      LayoutGroup g = groups.Pop(), p = groups.Peek();
      float w = g.fixW > 0 ? g.fixW : !p.horiz && g.availW > 0 ? g.availW + 2 * g.pad : g.w + 2 * g.pad;
      float h = g.fixH > 0 ? g.fixH : g.h + 2 * g.pad;
      Rect r = p.Place(w, h);
      GUILayoutUtility.last = Layout ? GUILayoutUtility.dummy : r;
    }

    public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
    {
      int id = GUI.NewId();
      if (GUIRecorder.scrollSet.TryGetValue(id, out Vector2 np)) { scrollPosition = np; GUIRecorder.scrollSet.Remove(id); }
      LayoutGroup p = groups.Peek();
      float w = -1, h = -1; Opt(options, ref w, ref h);
      // The alwaysShowHorizontal and alwaysShowVertical flags are ignored and no scrollbar is
      // drawn, unlike Unity's scroll view.
      if (w < 0) w = p.availW > 0 && !p.horiz ? p.availW : 200;
      if (h < 0) h = 200;
      Rect view = p.Place(w, h);
      var g = new LayoutGroup { x = view.x - scrollPosition.x, y = view.y - scrollPosition.y, availW = w, scroll = true, id = id, view = view, pos = scrollPosition, oldClip = GUI.clip };
      g.cx = g.x; g.cy = g.y;
      g.rec = GUIRecorder.Add("ScrollView", new GUIContent(), null, view, id);
      GUI.clip = Rect.MinMaxRect(Math.Max(GUI.clip.xMin, view.xMin), Math.Max(GUI.clip.yMin, view.yMin), Math.Min(GUI.clip.xMax, view.xMax), Math.Min(GUI.clip.yMax, view.yMax));
      groups.Push(g);
      return scrollPosition;
    }
    public static void EndScrollView()
    {
      if (groups.Count <= 1 || !groups.Peek().scroll) return;
      LayoutGroup g = groups.Pop(); Event e = Event.master;
      GUI.clip = g.oldClip;
      float maxY = Math.Max(0, g.h - g.view.height), maxX = Math.Max(0, g.w - g.view.width);
      if (e.type == EventType.ScrollWheel && GUI.Hit(g.view))
      {
        GUIRecorder.scrollSet[g.id] = new Vector2(Mathf.Clamp(g.pos.x + e.delta.x, 0, maxX), Mathf.Clamp(g.pos.y + e.delta.y, 0, maxY));
        e.Use();
      }
      if (g.rec != null) g.rec.Value = string.Format(CultureInfo.InvariantCulture, "{0:0}/{1:0}", g.pos.y, maxY);
      GUILayoutUtility.last = Layout ? GUILayoutUtility.dummy : g.view;
    }
  }
}
