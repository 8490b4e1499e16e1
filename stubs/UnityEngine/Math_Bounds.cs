// Stand-in for the Unity engine: Bounds (axis-aligned box) with Unity's semantics.
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Bounds : IEquatable<Bounds>
  {
    Vector3 m_Center, m_Extents;
    public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
    public Vector3 center { get { return m_Center; } set { m_Center = value; } }
    public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
    public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
    public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
    public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }
    public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
    public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
    public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
    public void Expand(float amount) { amount *= 0.5f; m_Extents += new Vector3(amount, amount, amount); }
    public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }
    public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
    public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
    public static bool operator ==(Bounds l, Bounds r) => l.center == r.center && l.extents == r.extents;
    public static bool operator !=(Bounds l, Bounds r) => !(l == r);
    public override bool Equals(object other) => other is Bounds b && Equals(b);
    public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
    public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
  }
}
