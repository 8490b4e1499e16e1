// Stand-in for the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine
{
  public class Component : Object
  {
    internal GameObject go;
    public GameObject gameObject { get { return go; } }
    public Transform transform { get { return go == null ? null : go.transform; } }
    public override string name { get { return go == null ? base.name : go.name; } set { if (go == null) base.name = value; else go.name = value; } }

    public Component GetComponent(Type type) { return go.GetComponent(type); }
    public T GetComponent<T>() { return go.GetComponent<T>(); }
    public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
    public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
    public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return go.GetComponentsInChildren(t, includeInactive); }

    internal override void DestroyNow() { Engine.DestroyComponent(this); }
  }

  public class Behaviour : Component
  {
    internal bool enabledFlag = true;
    public bool enabled
    {
      get { return enabledFlag; }
      set
      {
        if (value == enabledFlag) return;
        enabledFlag = value;
        if (this is MonoBehaviour mb && !destroyed && mb.awoken && go != null && go.activeInHierarchy)
          Engine.SendMessage(mb, value ? "OnEnable" : "OnDisable");
      }
    }
    public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
  }
}
