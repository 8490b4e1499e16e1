// Stand-in for the Unity engine: Quaternion with Unity's conventions (Euler order ZXY, degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Quaternion : IEquatable<Quaternion>
  {
    public const float kEpsilon = 0.000001f;
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public float this[int i]
    {
      get { switch (i) { case 0: return x; case 1: return y; case 2: return z; case 3: return w; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
      set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
    }
    public void Set(float newX, float newY, float newZ, float newW) { x = newX; y = newY; z = newZ; w = newW; }
    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
    public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
      l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y, l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
      l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x, l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
    public static Vector3 operator *(Quaternion q, Vector3 p)
    {
      float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f, xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
      float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2, wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
      return new Vector3((1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
        (xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z,
        (xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z);
    }
    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 1f - kEpsilon;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static float Angle(Quaternion a, Quaternion b)
    {
      float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
      return d > 1f - kEpsilon ? 0f : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg;
    }
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static Quaternion Normalize(Quaternion q)
    {
      float m = (float)Math.Sqrt(Dot(q, q));
      return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }
    public void Normalize() { this = Normalize(this); }
    public Quaternion normalized => Normalize(this);
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      float m = axis.magnitude;
      if (m < 1e-6f) return identity;
      float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h) / m;
      return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
    }
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    public Vector3 eulerAngles
    {
      get
      {
        Quaternion q = Normalize(this);
        float m12 = 2f * (q.y * q.z - q.w * q.x), m02 = 2f * (q.x * q.z + q.w * q.y), m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
        float m10 = 2f * (q.x * q.y + q.w * q.z), m11 = 1f - 2f * (q.x * q.x + q.z * q.z), m00 = 1f - 2f * (q.y * q.y + q.z * q.z), m20 = 2f * (q.x * q.z - q.w * q.y);
        double ex = Math.Asin(Math.Max(-1f, Math.Min(1f, -m12))), ey, ez;
        if (Math.Abs(m12) < 0.99999f) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
        else { ey = Math.Atan2(-m20, m00); ez = 0; }
        return new Vector3(MakePositive((float)(ex * (180 / Math.PI))), MakePositive((float)(ey * (180 / Math.PI))), MakePositive((float)(ez * (180 / Math.PI))));
      }
      set { this = Euler(value); }
    }
    static float MakePositive(float a)
    {
      const float negativeFlip = -0.0001f * Mathf.Rad2Deg, positiveFlip = 360f + negativeFlip;
      return a < negativeFlip ? a + 360f : a > positiveFlip ? a - 360f : a;
    }
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
      Vector3 f = forward.normalized;
      // A zero forward vector silently gives identity here, whereas Unity also returns identity
      // but logs "Look rotation viewing vector is zero".
      if (f.sqrMagnitude == 0f) return identity;
      Vector3 r = Vector3.Cross(upwards, f);
      if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
      r.Normalize();
      Vector3 u = Vector3.Cross(f, r);
      return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
    }
    internal static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
    {
      float t = m00 + m11 + m22, s; Quaternion q;
      if (t > 0f) { s = (float)Math.Sqrt(t + 1f) * 2f; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
      else if (m00 > m11 && m00 > m22) { s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
      else if (m11 > m22) { s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
      else { s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
      return Normalize(q);
    }
    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
      Vector3 a = fromDirection.normalized, b = toDirection.normalized;
      float d = Vector3.Dot(a, b);
      if (d > 1f - kEpsilon) return identity;
      if (d < -1f + kEpsilon)
      {
        Vector3 o = Math.Abs(a.x) <= Math.Abs(a.y) && Math.Abs(a.x) <= Math.Abs(a.z) ? Vector3.right : Math.Abs(a.y) <= Math.Abs(a.z) ? Vector3.up : Vector3.forward;
        Vector3 ax = Vector3.Cross(a, o).normalized;
        return new Quaternion(ax.x, ax.y, ax.z, 0f);
      }
      Vector3 c = Vector3.Cross(a, b);
      return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
    }
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
    {
      if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
      return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
    }
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
    {
      float d = Dot(a, b);
      if (d < 0f) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
      if (d >= 0.95f) return LerpUnclamped(a, b, t);
      float ang = (float)Math.Acos(d), s = 1f / (float)Math.Sin(ang), s1 = (float)Math.Sin(ang * (1f - t)) * s, s2 = (float)Math.Sin(ang * t) * s;
      return new Quaternion(a.x * s1 + b.x * s2, a.y * s1 + b.y * s2, a.z * s1 + b.z * s2, a.w * s1 + b.w * s2);
    }
    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
      float ang = Angle(from, to);
      return ang == 0f ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / ang));
    }
    public override bool Equals(object other) => other is Quaternion q && Equals(q);
    /// <summary>
    /// The components are compared with ==, so a quaternion holding NaN is never equal to itself
    /// here, unlike Unity, which uses float.Equals per component and counts a NaN as equal to a
    /// NaN.
    /// </summary>
    public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
    public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
    public override string ToString() => ToString("F1");
    public string ToString(string format) => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", x.ToString(format, CultureInfo.InvariantCulture), y.ToString(format, CultureInfo.InvariantCulture), z.ToString(format, CultureInfo.InvariantCulture), w.ToString(format, CultureInfo.InvariantCulture));
  }
}
