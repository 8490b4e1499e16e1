// Stand-in for the Unity engine: the serializer's part in AddComponent (filling fields) and Instantiate (cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // Type.IsSerializable / FieldInfo.IsNotSerialized: the [Serializable] / [NonSerialized] marks Unity reads

namespace UnityEngine
{
  internal static class Cloner
  {
    /// <summary>
    /// Unity's serializer stops nesting custom serializable classes at a depth of 10. This stub
    /// stops at 7, so deeper class fields stay null and are not copied.
    /// </summary>
    const int DepthLimit = 7;
    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

    // A class or struct of the project marked [Serializable] (not an engine object, delegate or system type).
    static bool IsSerializableCustom(Type t)
    {
      return t.IsSerializable && !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsAbstract && !t.IsInterface
        && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
        && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
    }
    static Type ElementType(Type t)
    {
      if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
      return null;
    }
    static bool IsSerializableType(Type t, bool allowCollection = true)
    {
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
      if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || t.IsSerializable;
      Type e = ElementType(t);
      if (e != null) return allowCollection && IsSerializableType(e, false);
      return IsSerializableCustom(t);
    }
    // Fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
    static FieldInfo[] Fields(Type type)
    {
      if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
      var list = new List<FieldInfo>();
      for (Type t = type; t != null && t != typeof(object) && !(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType))
            list.Add(f);
      return fieldCache[type] = list.ToArray();
    }
    static object New(Type t) { return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t); }

    // The value the serializer gives a field holding null (Unity never leaves these null).
    static object DefaultFor(Type t, int depth)
    {
      if (t == typeof(string)) return "";
      if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
      if (ElementType(t) != null) return Activator.CreateInstance(t);
      if (IsSerializableCustom(t) && !t.IsValueType && depth < DepthLimit) { object o = New(t); Fill(o, depth + 1); return o; }
      return null;
    }

    // As for a new component: null serializable fields get new values, recursively.
    internal static void Fill(object obj, int depth)
    {
      foreach (FieldInfo f in Fields(obj.GetType()))
      {
        object v = f.GetValue(obj);
        if (v == null) f.SetValue(obj, DefaultFor(f.FieldType, depth));
        else if (IsSerializableCustom(f.FieldType) && depth < DepthLimit)
        {
          Fill(v, depth + 1);
          if (f.FieldType.IsValueType) f.SetValue(obj, v);
        }
      }
    }

    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
      foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
    }
    static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
    {
      if (v == null) return DefaultFor(declared, depth);
      if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
      // The value's runtime type is used here, so a derived instance in a field declared as its
      // base class is copied as the derived type. Unity's default serializer works from the
      // declared field type and would give back the base type.
      Type t = v.GetType();
      if (t.IsPrimitive || t.IsEnum || v is string) return v;
      Type e = ElementType(t);
      if (t.IsArray && e != null)
      {
        var src = (Array)v; Array a = Array.CreateInstance(e, src.Length);
        for (int i = 0; i < src.Length; i++) a.SetValue(CopyValue(src.GetValue(i), e, map, depth), i);
        return a;
      }
      if (e != null)
      {
        var list = (IList)Activator.CreateInstance(t);
        foreach (object x in (IList)v) list.Add(CopyValue(x, e, map, depth));
        return list;
      }
      if (!IsSerializableCustom(t)) return v;
      if (depth >= DepthLimit) return t.IsValueType ? v : null;
      object copy = t.IsValueType ? v : New(t);
      CopyFields(v, copy, map, depth + 1);
      return copy;
    }

    static void Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
    {
      var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
      go.activeSelfFlag = src.activeSelfFlag;
      map[src] = go; map[src.transform] = go.transform;
      Transform t = go.transform, st = src.transform;
      t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
      if (parent != null) { t.parentT = parent; parent.children.Add(t); }
      foreach (Component c in src.components.ToArray())
      {
        if (c is Transform || c.destroyed) continue;
        Component cc = go.AttachRaw(c.GetType());
        map[c] = cc; pairs.Add(new KeyValuePair<Component, Component>(c, cc));
      }
      foreach (Transform child in st.children.ToArray()) Build(child.go, t, map, pairs);
    }

    // Engine components keep their data (shared assets stay shared); fields marked [NonSerialized] are per-instance.
    static void CopyEngineComponent(Component src, Component dst, Dictionary<Object, Object> map)
    {
      for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (f.IsNotSerialized || f.IsInitOnly) continue;
          object v = f.GetValue(src);
          if (v is Object o && map.TryGetValue(o, out Object m)) v = m;
          else if (v is Array a) v = a.Clone();
          f.SetValue(dst, v);
        }
    }

    internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot, bool worldStays)
    {
      if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
      GameObject root = original as GameObject ?? (original as Component)?.gameObject;
      if (root == null) return original.CloneAsset();
      var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
      var pairs = new List<KeyValuePair<Component, Component>>();
      Build(root, null, map, pairs);
      var clone = (GameObject)map[root];
      clone.name = root.name + "(Clone)";
      foreach (var p in pairs)
      {
        if (p.Key is MonoBehaviour mb)
        {
          CopyFields(p.Key, p.Value, map, 0);
          ((MonoBehaviour)p.Value).enabledFlag = mb.enabledFlag;
        }
        else CopyEngineComponent(p.Key, p.Value, map);
      }
      Transform ct = clone.transform, rt = root.transform;
      if (parent != null && !setPose && !worldStays) ct.SetParent(parent, false);
      else
      {
        ct.localPosition = setPose ? pos : rt.position; ct.localRotation = setPose ? rot : rt.rotation;
        if (!setPose) ct.localScale = rt.lossyScale;
        if (parent != null) ct.SetParent(parent, true);
      }
      var all = new List<Transform>(); Collect(ct, all);
      foreach (Transform t in all)
        if (t.go.activeInHierarchy)
          foreach (MonoBehaviour b in t.go.components.OfType<MonoBehaviour>().ToArray()) if (!b.destroyed && !b.awoken) Engine.Activate(b);
      return map[original];
    }
    static void Collect(Transform t, List<Transform> l) { l.Add(t); foreach (Transform c in t.children) Collect(c, l); }
  }
}
