// Stand-in for the Unity engine: UnityEngine.Object (identity, null-on-destroy, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class Object
  {
    static int lastId;
    int instanceId = System.Threading.Interlocked.Increment(ref lastId);
    internal bool destroyed, destroyPending;
    string objName = "";

    public virtual string name { get { return objName; } set { objName = value; } }
    public int GetInstanceID() { return instanceId; }
    public override int GetHashCode() { return instanceId; }
    public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
    public override string ToString() { return name + " (" + GetType().FullName + ")"; }

    static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
    public static bool operator ==(Object x, Object y)
    {
      if ((object)y == null) return IsNull(x);
      if ((object)x == null) return y.destroyed;
      return ReferenceEquals(x, y);
    }
    public static bool operator !=(Object x, Object y) { return !(x == y); }
    public static implicit operator bool(Object o) { return !IsNull(o); }

    // Destroy takes effect after the current phase of the frame (Engine.ProcessDestroys).
    public static void Destroy(Object obj) { Destroy(obj, 0f); }
    public static void Destroy(Object obj, float t)
    {
      if (IsNull(obj) || obj.destroyPending) return;
      if (obj is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
      obj.destroyPending = true;
      Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
    }
    public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
    internal virtual void DestroyNow() { destroyed = true; }

    public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
    public static Object[] FindObjectsOfType(Type type)
    {
      var list = new List<Object>();
      foreach (GameObject go in Engine.gameObjects.ToArray())
      {
        if (go.destroyed || !go.activeInHierarchy) continue;
        if (type.IsInstanceOfType(go)) list.Add(go);
        foreach (Component c in go.components)
          if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
      }
      return list.ToArray();
    }

    public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, default(Vector3), default(Quaternion), true); }
    public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion), false); }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation, true); }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation, true); }
    public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
    public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

    // Clone of a non-GameObject asset (Material, Mesh, Texture2D...): a copy with its own identity and arrays.
    internal virtual Object CloneAsset()
    {
      var copy = (Object)MemberwiseClone();
      FreshIdentity(copy);
      copy.name = name + "(Clone)";
      return copy;
    }
    internal static void FreshIdentity(Object o) { o.instanceId = System.Threading.Interlocked.Increment(ref lastId); o.destroyed = o.destroyPending = false; }
  }
}
