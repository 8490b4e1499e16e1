// Stand-in for the Unity engine: Transform (hierarchy and local/world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Transform : Component, IEnumerable
  {
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    Vector3 lp = Vector3.zero, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;

    public Vector3 localPosition { get { return lp; } set { lp = value; } }
    public Quaternion localRotation { get { return lr; } set { lr = value; } }
    public Vector3 localScale { get { return ls; } set { ls = value; } }
    public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
    public Vector3 position
    {
      get { return parentT == null ? lp : parentT.TransformPoint(lp); }
      set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
    }
    public Quaternion rotation
    {
      get { return parentT == null ? lr : parentT.rotation * lr; }
      set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
    }
    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    /// <summary>
    /// Scale is multiplied component by component up the chain, ignoring rotation; Unity's
    /// lossyScale comes from the world matrix, so a child turned 90° about z under a parent scaled
    /// (2,1,1) gives (2,1,1) here but about (1,2,1) in Unity.
    /// </summary>
    public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
    public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

    public Vector3 TransformPoint(Vector3 p)
    {
      Vector3 v = lp + lr * Vector3.Scale(ls, p);
      return parentT == null ? v : parentT.TransformPoint(v);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
      if (parentT != null) p = parentT.InverseTransformPoint(p);
      Vector3 v = Quaternion.Inverse(lr) * (p - lp);
      return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
    }
    static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
    public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

    public Transform parent { get { return parentT; } set { SetParent(value, true); } }
    public void SetParent(Transform p) { SetParent(p, true); }
    public void SetParent(Transform p, bool worldPositionStays)
    {
      if (p == parentT) return;
      for (Transform t = p; t != null; t = t.parentT)
        if (t == this) { Debug.LogError("Cannot make a transform a child of itself or of its children."); return; }
      Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
      Engine.ChangeActivation(this, () =>
      {
        if (parentT != null) parentT.children.Remove(this);
        parentT = p;
        if (p != null) p.children.Add(this);
      });
      if (worldPositionStays)
      {
        position = wp; rotation = wr;
        Vector3 ps = p == null ? Vector3.one : p.lossyScale;
        ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
      }
    }
    public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
    public int childCount { get { return children.Count; } }
    /// <summary>
    /// A bad index throws List's ArgumentOutOfRangeException here, where Unity throws a
    /// UnityException for a child out of bounds.
    /// </summary>
    public Transform GetChild(int index) { return children[index]; }
    public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null, true); }

    // Finds a direct child by name, or a descendant by a path such as "a/b".
    public Transform Find(string n)
    {
      Transform t = this;
      foreach (string part in n.Split('/'))
      {
        if (part.Length == 0) continue;
        Transform next = null;
        foreach (Transform c in t.children) if (c.go.name == part) { next = c; break; }
        if (next == null) return null;
        t = next;
      }
      return t;
    }
    public Transform FindChild(string n) { return Find(n); }

    public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }
  }
}
