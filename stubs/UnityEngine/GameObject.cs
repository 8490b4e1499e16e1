// Stand-in for the Unity engine: GameObject (components, activation, Find, tags).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public sealed class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    internal bool activeSelfFlag = true;
    readonly Transform tr;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
      this.name = name;
      tr = (Transform)AttachRaw(typeof(Transform));
      Engine.gameObjects.Add(this);
    }
    public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

    public Transform transform { get { return tr; } }
    public GameObject gameObject { get { return this; } }
    public int layer;
    /// <summary>
    /// Any string can be assigned here, unlike Unity, which throws when the tag is not defined in
    /// the Tag Manager.
    /// </summary>
    public string tag = "Untagged";
    public bool activeSelf { get { return activeSelfFlag; } }
    public bool activeInHierarchy { get { return activeSelfFlag && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy); } }

    public void SetActive(bool value)
    {
      if (value == activeSelfFlag) return;
      Engine.ChangeActivation(tr, () => activeSelfFlag = value);
    }

    // Creates the component and links it, without messages or serializer fill.
    internal Component AttachRaw(Type t)
    {
      var c = (Component)Activator.CreateInstance(t, true);
      c.go = this;
      components.Add(c);
      if (c is MonoBehaviour mb) { Engine.behaviours.Add(mb); Engine.pendingStart.Add(mb); }
      return c;
    }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    public Component AddComponent(Type t)
    {
      if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed.");
      if (t == typeof(Transform)) return null;
      foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
        if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
      Component c = AttachRaw(t);
      if (t.Assembly != typeof(Object).Assembly) Cloner.Fill(c, 0);
      if (c is MonoBehaviour mb && activeInHierarchy) Engine.Activate(mb);
      return c;
    }

    public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
    public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
    public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

    // Depth first from this object; inactive objects only when asked for.
    void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
    {
      if (!includeInactive && !activeInHierarchy) return;
      foreach (Component c in components)
        if (!c.destroyed && type.IsInstanceOfType(c)) { list.Add(c); if (firstOnly) return; }
      foreach (Transform child in tr.children.ToArray())
      {
        child.go.CollectInChildren(type, includeInactive, list, firstOnly);
        if (firstOnly && list.Count > 0) return;
      }
    }
    public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
    public Component GetComponentInChildren(Type type, bool includeInactive)
    {
      var l = new List<Component>(); CollectInChildren(type, includeInactive, l, true); return l.FirstOrDefault();
    }
    public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
    public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
    public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
    public Component[] GetComponentsInChildren(Type type, bool includeInactive)
    {
      var l = new List<Component>(); CollectInChildren(type, includeInactive, l, false); return l.ToArray();
    }
    public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
    public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
    public Component GetComponentInParent(Type type)
    {
      for (Transform t = tr; t != null; t = t.parentT)
        if (t.gameObject.activeInHierarchy) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
      return null;
    }
    public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

    public static GameObject Find(string name)
    {
      if (name == null) return null;
      string[] parts = name.Split('/');
      bool rooted = name.StartsWith("/");
      var segs = parts.Where(p => p.Length > 0).ToArray();
      if (segs.Length == 0) return null;
      foreach (GameObject go in Engine.gameObjects.ToArray())
      {
        if (go.destroyed || !go.activeInHierarchy || go.name != segs[segs.Length - 1]) continue;
        Transform t = go.tr; bool ok = true;
        for (int i = segs.Length - 2; i >= 0 && ok; i--) { t = t.parentT; ok = t != null && t.gameObject.name == segs[i]; }
        if (ok && (!rooted || t.parentT == null)) return go;
      }
      return null;
    }
    public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
      // A tag that is not defined gives an empty array here (and null from FindWithTag), unlike
      // Unity, which throws.
      return Engine.gameObjects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public static GameObject CreatePrimitive(PrimitiveType type)
    {
      var go = new GameObject(type.ToString());
      go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
      go.AddComponent<MeshRenderer>().material = new Material((Shader)null) { name = "Default-Material" };   // as Unity gives a primitive
      // Every shape but Sphere gets a MeshCollider here; Unity gives a Cube a BoxCollider and a
      // Capsule or Cylinder a CapsuleCollider.
      if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>(); else go.AddComponent<MeshCollider>();
      return go;
    }

    internal override void DestroyNow() { Engine.DestroyGameObject(this); }
  }

  public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }
}
