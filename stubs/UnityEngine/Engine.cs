// Stand-in for the Unity engine: the player loop (messages, coroutines, delayed Destroy, time).
// The player (stubs/UnityPlayer) drives it through Engine.Frame() and Engine.Quit().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
  public static class Engine
  {
    internal static readonly List<GameObject> gameObjects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
    internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

    // Runs the OnGUI pass: the IMGUI stand-in sets it to GUIRecorder.RunOnGUI; it calls drawAll once per GUI event.
    public static Action<Action> OnGUIRunner = drawAll => drawAll();
    public static bool QuitRequested;
    /// <summary>
    /// Each Frame sets Time.deltaTime to this and adds it to Time.time, so game time moves in fixed
    /// steps unrelated to the wall clock, unlike Unity, where deltaTime is the measured frame
    /// duration.
    /// </summary>
    public static float FrameTime = 1f / 30f;
    // Every error and exception logged through Debug (the player prints them).
    public static readonly List<string> Errors = new List<string>();
    static bool quitDone;

    public static void SetDataPath(string dataPath, string persistentDataPath = null)
    {
      Application.dataPathValue = dataPath.Replace('\\', '/');
      Application.persistentDataPathValue = (persistentDataPath ?? dataPath).Replace('\\', '/');
    }

    static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
    // A parameterless message method of any access level, declared on the type or a base class below MonoBehaviour.
    internal static MethodInfo FindMessage(Type type, string name)
    {
      if (messageCache.TryGetValue((type, name), out MethodInfo found)) return found;
      const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        found = t.GetMethod(name, bf, null, Type.EmptyTypes, null);
      return messageCache[(type, name)] = found;
    }
    internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
    {
      try { return m.Invoke(b, args); }
      catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, b); }
      catch (Exception e) { Debug.LogException(e, b); }
      return null;
    }
    internal static object SendMessage(MonoBehaviour b, string name)
    {
      MethodInfo m = FindMessage(b.GetType(), name);
      return m == null ? null : Invoke(b, m, null);
    }
    static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.go != null && b.go.activeInHierarchy; }

    // Called when a behaviour's GameObject becomes active in the hierarchy (or it is added to an active one).
    internal static void Activate(MonoBehaviour b)
    {
      if (!b.awoken) { b.awoken = true; SendMessage(b, "Awake"); }
      if (b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) SendMessage(b, "OnEnable");
    }
    static void Deactivate(MonoBehaviour b)
    {
      if (b.awoken && b.enabledFlag) SendMessage(b, "OnDisable");
      foreach (Coroutine c in coroutines.ToArray()) if (c.owner == b) c.Stop();
    }

    static void Subtree(Transform t, List<Transform> list) { list.Add(t); foreach (Transform c in t.children.ToArray()) Subtree(c, list); }
    // Applies a change that may switch the active state of t's subtree, then sends Awake/OnEnable/OnDisable.
    internal static void ChangeActivation(Transform t, Action change)
    {
      var list = new List<Transform>(); Subtree(t, list);
      bool[] before = list.Select(x => x.go.activeInHierarchy).ToArray();
      change();
      for (int i = 0; i < list.Count; i++)
      {
        bool now = list[i].go.activeInHierarchy;
        if (now == before[i] || list[i].go.destroyed) continue;
        foreach (MonoBehaviour b in list[i].go.components.OfType<MonoBehaviour>().ToArray())
        {
          if (b.destroyed || b.go.activeInHierarchy != now) continue;
          if (now) Activate(b); else Deactivate(b);
        }
      }
    }

    internal static void DestroyGameObject(GameObject go)
    {
      var list = new List<Transform>(); Subtree(go.transform, list);
      foreach (Transform t in list) t.go.destroyPending = true;
      foreach (Transform t in list)
        foreach (MonoBehaviour b in t.go.components.OfType<MonoBehaviour>().ToArray())
          if (!b.destroyed && t.go.activeInHierarchy) Deactivate(b);
      foreach (Transform t in list)
        foreach (Component c in t.go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
      Transform p = go.transform.parentT;
      if (p != null) { p.children.Remove(go.transform); go.transform.parentT = null; }
      foreach (Transform t in list) { t.destroyed = true; t.go.destroyed = true; gameObjects.Remove(t.go); }
    }
    internal static void DestroyComponent(Component c)
    {
      if (c.destroyed) return;
      if (c is MonoBehaviour b)
      {
        if (c.go.activeInHierarchy && !c.go.destroyPending) Deactivate(b);
        foreach (Coroutine co in coroutines.ToArray()) if (co.owner == b) co.Stop();
        if (b.awoken) SendMessage(b, "OnDestroy");
        behaviours.Remove(b); pendingStart.Remove(b);
      }
      c.destroyed = true;
      c.go.components.Remove(c);
    }
    static void ProcessDestroys()
    {
      foreach (var kv in pendingDestroy.ToArray())
      {
        if (kv.Value > Time.time) continue;
        pendingDestroy.Remove(kv);
        if (!kv.Key.destroyed) kv.Key.DestroyNow();
      }
    }

    static void RunStarts()
    {
      for (bool any = true; any;)
      {
        any = false;
        foreach (MonoBehaviour b in pendingStart.ToArray())
        {
          if (b.destroyed) { pendingStart.Remove(b); continue; }
          if (!b.awoken || !Live(b)) continue;
          pendingStart.Remove(b); b.started = true; any = true;
          if (SendMessage(b, "Start") is IEnumerator e) b.StartCoroutine(e);
        }
      }
    }
    static void SendAll(string message)
    {
      foreach (MonoBehaviour b in behaviours.ToArray())
        if (b.started && Live(b)) SendMessage(b, message);
    }
    static void StepCoroutines(bool endOfFrame)
    {
      int phaseStart = Coroutine.serial;
      foreach (Coroutine c in coroutines.ToArray())
        if (!c.done && c.Ready(endOfFrame, phaseStart)) c.Advance();
    }

    static float fixedTime;
    // One frame in Unity's order.
    public static void Frame()
    {
      Time.deltaTime = FrameTime;
      if (Time.frameCount > 0) Time.time += Time.deltaTime;
      Time.frameCount++;
      RunStarts(); ProcessDestroys();
      for (; fixedTime <= Time.time; fixedTime += Time.fixedDeltaTime) SendAll("FixedUpdate");
      ProcessDestroys();
      SendAll("Update");
      StepCoroutines(false);
      ProcessDestroys();
      SendAll("LateUpdate");
      ProcessDestroys();
      OnGUIRunner(() =>
      {
        foreach (MonoBehaviour b in behaviours.ToArray())
          if (b.started && Live(b) && FindMessage(b.GetType(), "OnGUI") != null) SendMessage(b, "OnGUI");
      });
      ProcessDestroys();
      StepCoroutines(true);
      ProcessDestroys();
    }

    // OnApplicationQuit on every active behaviour, then the scene is torn down (OnDisable, OnDestroy).
    public static void Quit()
    {
      if (quitDone) return;
      quitDone = true;
      foreach (MonoBehaviour b in behaviours.ToArray()) if (b.awoken && !b.destroyed && b.go.activeInHierarchy) SendMessage(b, "OnApplicationQuit");
      foreach (GameObject go in gameObjects.ToArray()) if (!go.destroyed && go.transform.parentT == null) go.DestroyNow();
    }
  }
}
