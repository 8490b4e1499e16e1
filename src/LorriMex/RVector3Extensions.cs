/*
 * Extension helpers for Vector3 and for the V2, V3 and V3i types: bounding-box tests, distances to
 * points and line segments, ray–triangle intersection, aggregates over vector sequences, parsers
 * from text or boxed values, and lattice iterators. Distance helpers reduce coordinate differences
 * to RMath.Distance or RMath.Distance2, and the segment routines build on the squared form. Min,
 * Max and Extent seed with infinities from InitMin and InitMax and then widen componentwise with
 * ClampMin and ClampMax, the same pair that ClampMinMax uses for incremental bounds. The dimension
 * parsers split text on 'x' and hand each axis to GetFloatRange, which lives with the Vector2
 * helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorriMex
{
  public static class RVector3Extensions
  {
    public static bool Inside(this Vector3 v, Vector3 min, Vector3 max)
    {
      // Bounds are exclusive, so a point lying exactly on a face is not Inside. Because Outside is
      // also strict, such a point is neither Inside nor Outside.
      return (v.x > min.x && v.x < max.x && v.y > min.y && v.y < max.y && v.z > min.z && v.z < max.z);
    }

    public static bool InsideXY(this Vector3 v, Vector3 min, Vector3 max)
    {
      return (v.x > min.x && v.x < max.x && v.y > min.y && v.y < max.y);
    }

    public static bool InsideXZ(this Vector3 v, Vector3 min, Vector3 max)
    {
      // Unlike the other Inside tests, this one is inclusive, so a point on an edge is InsideXZ
      // and also not OutsideXZ.
      return (v.x >= min.x && v.x <= max.x && v.z >= min.z && v.z <= max.z);
    }
    public static bool InsideYZ(this Vector3 v, Vector3 min, Vector3 max)
    {
      return (v.y > min.y && v.y < max.y && v.z > min.z && v.z < max.z);
    }
    public static bool Outside(this Vector3 v, Vector3 min, Vector3 max)
    {
      return (v.x < min.x || v.x > max.x || v.y < min.y || v.y > max.y || v.z < min.z || v.z > max.z);
    }

    public static bool OutsideXY(this Vector3 v, Vector3 min, Vector3 max)
    {
      return (v.x < min.x || v.x > max.x || v.y < min.y || v.y > max.y);
    }

    public static bool OutsideXZ(this Vector3 v, Vector3 min, Vector3 max)
    {
      return (v.x < min.x || v.x > max.x || v.z < min.z || v.z > max.z);
    }
    public static bool OutsideYZ(this Vector3 v, Vector3 min, Vector3 max)
    {
      return (v.y < min.y || v.y > max.y || v.z < min.z || v.z > max.z);
    }

    public static Vector3 Round(this Vector3 a)
    {
      return new Vector3(RMathExtensions.Round(a.x), RMathExtensions.Round(a.y), RMathExtensions.Round(a.z));
    }
    public static int MaxAxis(this Vector3 a)
    {
      float ax = Mathf.Abs(a.x);
      float ay = Mathf.Abs(a.y);
      float az = Mathf.Abs(a.z);
      // Returns the index (0=x, 1=y, 2=z) of the largest absolute component. Ties go to the later
      // axis: (3,-3,1) gives 1, and (1,2,2) gives 2.
      return ax > ay ? (ax > az ? 0 : 2) : (ay > az ? 1 : 2);
    }
    public static float Distance(this Vector3 a, Vector3 b)
    {
      return RMath.Distance(a.x - b.x, a.y - b.y, a.z - b.z);
    }
    public static float Distance2(this Vector3 a, Vector3 b)
    {
      return RMath.Distance2(a.x - b.x, a.y - b.y, a.z - b.z);
    }
    public static float XYDistance(this Vector3 a, Vector3 p)
    {
      return RMath.Distance(a.x - p.x, a.y - p.y);
    }
    public static float XYDistance2(this Vector3 a, Vector3 p)
    {
      // The z difference is passed as zero, so only the x and y offsets count.
      return RMath.Distance2(a.x - p.x, a.y - p.y, 0);
    }
    public static float XZDistance(this Vector3 a, Vector3 p)
    {
      return RMath.Distance(a.x - p.x, a.z - p.z);
    }
    public static float XZDistance2(this Vector3 a, Vector3 p)
    {
      return RMath.Distance2(a.x - p.x, 0, a.z - p.z);
    }

    public static float LineSegDist(this Vector3 a, Vector3 p1, Vector3 p2)
    {
      return Mathf.Sqrt(a.LineSegDist2(p1, p2));
    }
    public static float LineSegDist2(this Vector3 v, Vector3 p1, Vector3 p2)
    {
      // Uses the law of cosines instead of a projection. t is the distance from p1 along the
      // segment to the foot of the perpendicular, t = (l² + |v-p1|² - |v-p2|²) / 2l.
      float l2 = p1.Distance2(p2);
      float p2d = v.Distance2(p1);
      // A zero-length segment degenerates to the squared distance to p1.
      if (l2 == 0) return p2d;
      float l = l2.Sqrt();

      float p2p1 = v.Distance2(p2);
      float t = ((l2 + p2d - p2p1) / (l + l));

      // A foot before p1 or beyond p2 means the nearest point is that endpoint, so that endpoint's
      // squared distance is returned.
      if (t <= 0) return p2d;
      if (t >= l) return p2p1;
      // Pythagoras gives the squared perpendicular distance, and Abs keeps rounding from turning a
      // near-zero result negative. For p1=(0,0,0), p2=(4,0,0), v=(1,2,0): l2=16, p2d=5, p2p1=13,
      // t=(16+5-13)/8=1, result 5-1=4.
      return Mathf.Abs(p2d - t * t);
    }
    public static float LineSegDist2(this Vector3 v, Vector3 p1, Vector3 p2, out Vector3 nearestPoint)
    {
      if (p2 == p1)
      {
        nearestPoint = p1;
        return v.Distance2(nearestPoint);
      }

      Vector3 v21 = p2 - p1;
      float l2 = v21.Mag2();
      v21 = v21.normalized;
      // After normalising, t is the signed length of the projection of v-p1 onto the segment
      // direction.
      float t = v21.Dot(v - p1);

      // Here t is non-negative, so comparing t² with the squared length avoids a square root: t
      // beyond the segment length clamps to p2.
      nearestPoint = t < 0 ? p1 : ((t * t < l2) ? p1 + t * v21 : p2);
      return v.Distance2(nearestPoint);
    }

    public static float XYLineSegDist2(this Vector3 v, Vector3 p1, Vector3 p2)
    {
      float l2 = p1.XYDistance2(p2);
      float p2d = v.XYDistance2(p1);
      if (l2 == 0) return p2d;
      float l = l2.Sqrt();
      float p2p1 = v.XYDistance2(p2);
      // Same law-of-cosines method as LineSegDist2, using only the x and y offsets.
      float t = ((l2 + p2d - p2p1) / (l + l));
      if (t <= 0) return p2d;
      if (t >= l) return p2p1;
      return Mathf.Abs(p2d - t * t);
    }

    public static bool IsZero(this Vector3 v)
    {
      return (0 == v.x && 0 == v.y && 0 == v.z);
    }
    public static bool IsNotZero(this Vector3 v)
    {
      return (0 != v.x || 0 != v.y || 0 != v.z);
    }
    /// <summary>
    /// Treats p0→p1 as a segment parameterised by d, where d=0 is p0 and d=1 is p1. p stays the
    /// all-NaN vector unless the plane hit point is computed.
    /// </summary>
    public static ERIntersect RayTriangleIntersection(Vector3 p0, Vector3 p1, Vector3 t0, Vector3 t1, Vector3 t2, out Vector3 p)
    {
      p = Vector3.zero.Empty();

      // get triangle edge vectors and plane normal
      Vector3 u = t1 - t0;
      Vector3 v = t2 - t0;
      Vector3 n = u.Cross(v);          // cross product

      // A zero normal means the triangle's edges are parallel or zero-length, so no plane is
      // defined.
      if (n.IsZero()) return ERIntersect.Degenerate;

      Vector3 dir = p1 - p0;                  // ray direction vector
      Vector3 w0 = p0 - t0;
      float a = -n.Dot(w0);
      float b = n.Dot(dir);
      // The threshold is absolute, so it depends on the lengths of the triangle edges and of the
      // ray.
      if (Mathf.Abs(b) < .000001f)
      { // ray is  parallel to triangle plane
        // a is zero only when p0 lies exactly on the plane.
        if (a == 0)
          return ERIntersect.Overlap;  // ray lies in triangle plane
        else
          return ERIntersect.Disjoint;                 // ray disjoint from plane
      }

      // get intersect point of ray with triangle plane
      float d = a / b;
      // A hit behind p0 is rejected; by then p is still the NaN vector.
      if (d < 0.0)
        return ERIntersect.Disjoint;
      // From here on p holds the plane hit, even when the later tests return Disjoint because the
      // hit falls outside the triangle.
      p = p0 + d * dir;           // intersect point of ray and plane

      // is p inside t?
      float uu = u.Dot(u);
      float uv = u.Dot(v);
      float vv = v.Dot(v);
      Vector3 w = p - t0;
      float wu = w.Dot(u);
      float wv = w.Dot(v);
      // D is the negated Gram determinant of the edges and is nonzero here because the normal was
      // nonzero.
      float D = uv * uv - uu * vv;

      // get and test parametric coords
      float s = (uv * wv - vv * wu) / D;
      // s and t are the barycentric weights of p along edges u and v; the point is inside when
      // both are non-negative and their sum is at most one.
      if (s < 0.0 || s > 1.0)         // p is outside T
        return ERIntersect.Disjoint;
      float t = (uv * wu - uu * wv) / D;
      if (t < 0.0 || (s + t) > 1.0)  // p is outside T
        return ERIntersect.Disjoint;

      // A hit past p1 is still reported, as Extended, so callers can tell a segment hit from a hit
      // on the longer ray.
      return (d > 1.0f ? ERIntersect.Extended : ERIntersect.Intersect);
    }

    //
    // Sum, Average, Max for a set of vectors
    //
    public static Vector3 Sum(this IEnumerable<Vector3> array)
    {
      Vector3 sum = Vector3.zero;
      foreach (Vector3 v in array)
        sum += v;
      return sum;
    }
    public static Vector3 Average(this IEnumerable<Vector3> array)
    {
      // Count and Sum each enumerate the sequence, so a lazily built sequence is evaluated up to
      // three times. An empty sequence returns zero instead of dividing by zero.
      if (array.Count() == 0) return Vector3.zero;
      return array.Sum() / (float)array.Count();
    }
    public static Vector3 Max(this IEnumerable<Vector3> array)
    {
      if (array.Count() == 0) return Vector3.zero;
      // Seeding with negative infinity lets the first vector replace every component. An empty
      // sequence returns zero rather than infinities.
      Vector3 max = Vector3.zero.InitMax();
      foreach (Vector3 v in array)
        max = max.ClampMax(v);
      return max;
    }
    public static Vector3 Min(this IEnumerable<Vector3> array)
    {
      if (array.Count() == 0) return Vector3.zero;
      Vector3 min = Vector3.zero.InitMin();
      foreach (Vector3 v in array)
        min = min.ClampMin(v);
      return min;
    }

    /// <summary>
    /// Positive infinity is the seed for a running minimum, so any real value replaces it; InitMax
    /// is the reverse.
    /// </summary>
    public static Vector3 InitMin(this Vector3 v)
    {
      return v.Set(float.PositiveInfinity);
    }

    public static Vector3 InitMax(this Vector3 v)
    {
      return v.Set(float.NegativeInfinity);
    }
    public static Vector3 Extent(this IEnumerable<Vector3> array)
    {
      // A componentwise size of the bounding box; an empty sequence gives zero minus zero.
      return array.Max() - array.Min();
    }
    public static bool IsEmpty(this Vector3 v)
    {
      return float.IsNaN(v.x);
    }
    public static Vector3 Empty(this Vector3 v)
    {
      return new Vector3(float.NaN, float.NaN, float.NaN);
    }
    /// <summary>
    /// Widens min and max to include v, typically starting from InitMin and InitMax and repeated
    /// once per point.
    /// </summary>
    public static void ClampMinMax(this Vector3 v, ref Vector3 min, ref Vector3 max)
    {
      min = min.ClampMin(v);
      max = max.ClampMax(v);
    }

    public static Vector3 ClampMin(this Vector3 a, Vector3 b)
    {
      return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
    }

    public static Vector3 ClampMax(this Vector3 a, Vector3 b)
    {
      return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
    }

    public static bool AboutEquals(this Vector3 v, Vector3 a, float eps)
    {
      // The exact equality test runs first, so identical vectors skip the per-axis tolerance
      // comparisons.
      return (v == a || (RMath.AboutEqual(v.x, a.x, eps) && RMath.AboutEqual(v.y, a.y, eps) && RMath.AboutEqual(v.z, a.z, eps)));
    }

    public static bool AboutEquals(this Vector3 v, Vector3 a)
    {
      return v.AboutEquals(a, .000001f);
    }
    public static Vector3 ToVector3(this object o)
    {
      if (o is string)
      {
        string s = (string)o;
        s = s.ToLower();
        // Same separator rule as ToVector2: comma first, otherwise 'x'.
        string c = s.Contains(",") ? "," : "x";
        if (s.Contains(c))
        {
          string sx = RStringExtensions.Before(s, c);
          string sr = RStringExtensions.After(s, c);
          if (sr.Contains(c))
          {
            string sz = RStringExtensions.After(sr, c);
            sr = RStringExtensions.Before(sr, c);
            return new Vector3(sx.ToFloat(), sr.ToFloat(), sz.ToFloat());
          }
          else
          {
            // With two values the first fills both x and y and the second becomes z, so "2x5"
            // gives (2,2,5).
            float v = sx.ToFloat();
            return new Vector3(v, v, sr.ToFloat());
          }
        }
        else
        {
          return Vector3.zero.Set(s.ToFloat());
        }
      }
      if (o is Vector3)
        return (Vector3)o;
      return Vector3.zero;
    }

    public static V2 ToV2XY(this Vector3 v)
    {
      return new V2(v.x, v.y);
    }

    public static V2 ToV2XZ(this Vector3 v)
    {
      return new V2(v.x, v.z);
    }


    public static V3 ToV3(this object o)
    {
      if (o is string)
      {
        string s = (string)o;
        s = s.ToLower();
        // Unlike ToVector3, only a comma separates values here.
        string c = ",";
        if (s.Contains(c))
        {
          string sx = RStringExtensions.Before(s, c);
          string sr = RStringExtensions.After(s, c);
          if (sr.Contains(c))
          {
            string sz = RStringExtensions.After(sr, c);
            sr = RStringExtensions.Before(sr, c);
            return new V3(sx.ToFloat(), sr.ToFloat(), sz.ToFloat());
          }
          else
          {
            float v = sx.ToFloat();
            return new V3(v, v, sr.ToFloat());
          }
        }
        return new V3(s.ToFloat());
      }
      if (o is V3) return (V3)o;
      // Boxed numbers of these three types are widened to all three components; any other object
      // gives zero.
      if (o is float) return new V3((float)o);
      if (o is double) return new V3((float)((double)o));
      if (o is int) return new V3((float)((int)o));
      return V3.zero;
    }

    public static V3i ToV3i(this object o)
    {
      if (o is string)
      {
        string s = (string)o;
        s = s.ToLower();
        string c = ",";
        if (s.Contains(c))
        {
          string sx = RStringExtensions.Before(s, c);
          string sr = RStringExtensions.After(s, c);
          if (sr.Contains(c))
          {
            string sz = RStringExtensions.After(sr, c);
            sr = RStringExtensions.Before(sr, c);
            // The parsed floats are passed to the V3i constructor as they are.
            return new V3i(sx.ToFloat(), sr.ToFloat(), sz.ToFloat());
          }
          else
          {
            float v = sx.ToFloat();
            return new V3i(v, v, sr.ToFloat());
          }
        }
        return new V3i(s.ToFloat());
      }
      if (o is V3i) return (V3i)o;
      if (o is float) return new V3i((float)o);
      if (o is double) return new V3i((float)((double)o));
      if (o is int) return new V3i((float)((int)o));
      return V3i.zero;
    }

    public static Vector3 Set(this Vector3 p, string sx, string sy, string sz)
    {
      p.x = System.Convert.ToSingle(sx);
      p.y = System.Convert.ToSingle(sy);
      p.z = System.Convert.ToSingle(sz);
      return p;
    }


    public static Vector3 Set(this Vector3 p, float v)
    {
      p.x = p.y = p.z = v;
      return p;
    }

    public static IEnumerable IterateFromToBy(this Vector3 fromToBy)
    {
      float v1 = fromToBy.x;
      float v2 = fromToBy.y;
      float dv = Mathf.Abs(fromToBy.z);
      if (v1 < v2)
      {
        // Half a step of slack lets the end value survive float drift, so (0,1,0.25) yields 0,
        // 0.25, 0.5, 0.75, 1. The sign of the step is ignored, and direction comes from comparing
        // from with to.
        v2 += 0.5f * dv;
        for (float v = v1; v <= v2; v += dv)
          yield return v;
      }
      else
      {
        // Equal from and to take this branch and yield the start value once.
        v2 -= 0.5f * dv;
        for (float v = v1; v >= v2; v -= dv)
          yield return v;
      }
    }
    public static IEnumerable IterateXYZ(this Vector3 min, Vector3 max, float step)
    {
      Vector3 p = min;
      float halfStep = step / 2;
      // x varies fastest and z slowest, and half-step slack includes the max bound. Values are
      // yielded boxed through the non-generic IEnumerable: min (0,0,0), max (1,1,1) and step 1
      // give 8 points.
      for (; p.z <= max.z + halfStep; p.z += step)
        for (p = new Vector3(p.x, min.y, p.z); p.y <= max.y + halfStep; p.y += step)
          for (p = new Vector3(min.x, p.y, p.z); p.x <= max.x + halfStep; p.x += step)
          {
            yield return p;
          }
    }

    public static IEnumerable IterateXYZ(this V3 min, V3 max, float step)
    {
      V3 p = min;
      float halfStep = step / 2;
      for (; p.z <= max.z + halfStep; p.z += step)
        for (p = new V3(p.x, min.y, p.z); p.y <= max.y + halfStep; p.y += step)
          for (p = new V3(min.x, p.y, p.z); p.x <= max.x + halfStep; p.x += step)
          {
            yield return p;
          }
    }


    /// <summary>
    /// Rounds both corners and yields integer points in the half-open box [start, end), so the list
    /// is empty when any end component is not above its start.
    /// </summary>
    public static IEnumerable Iterate(this Vector3 start, Vector3 end)
    {
      int x1 = RMathExtensions.Round(start.x);
      int x2 = RMathExtensions.Round(end.x);
      int y1 = RMathExtensions.Round(start.y);
      int y2 = RMathExtensions.Round(end.y);
      int z1 = RMathExtensions.Round(start.z);
      int z2 = RMathExtensions.Round(end.z);

      for (int i = x1; i < x2; i++)
        for (int y = y1; y < y2; y++)
          for (int z = z1; z < z2; z++)
          {
            yield return new Vector3(i, y, z);
          }
    }

    public static Vector3 Floor(this Vector3 v)
    {
      return new Vector3(RMathExtensions.Floor(v.x), RMathExtensions.Floor(v.y), RMathExtensions.Floor(v.z));
    }

    public static Vector3 Plus(this Vector3 v, float x)
    {
      return v + Vector3.zero.Set(x);
    }

    public static Vector3 Minus(this Vector3 v, float x)
    {
      return v - Vector3.zero.Set(x);
    }

    public static Vector3 Times(this Vector3 a, Vector3 b)
    {
      return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
    /// <summary>
    /// a is passed by reference, so the caller's vector is multiplied in place.
    /// </summary>
    public static void TimesEqual(ref this Vector3 a, Vector3 b)
    {
      a.x *= b.x;
      a.y *= b.y;
      a.z *= b.z;
    }

    public static Vector3 Divide(this Vector3 a, Vector3 b)
    {
      // A zero divisor component yields zero for that axis instead of infinity or NaN.
      return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public static Vector3 Divide(this Vector3 a, float b)
    {
      if (b == 0) return new Vector3();
      return new Vector3(a.x / b, a.y / b, a.z / b);
    }

    public static float Product(this Vector3 a)
    {
      return a.x * a.y * a.z;
    }

    public static float Dot(this Vector3 a, Vector3 b)
    {
      return (a.x * b.x + a.y * b.y + a.z * b.z);
    }

    public static float Mag2(this Vector3 a)
    {
      return a.Dot(a);
    }

    public static float Mag(this Vector3 a)
    {
      float m2 = a.Mag2();
      // Squared lengths below 1e-30 count as zero, which avoids a square root of a denormal.
      return (m2 < 1e-30f) ? 0 : m2.Sqrt();
    }

    public static Vector3 NormalizeV(this Vector3 a)
    {
      // The divisor's lower bound makes a zero vector return zero rather than NaN.
      return a.Divide(Mathf.Max(a.Mag(), 0.0000000001f));
    }

    public static Vector3 Rotate(this Vector3 a, float angle, Vector3 axis)
    {
      // Quaternion.AngleAxis takes the angle in degrees.
      return (Quaternion.AngleAxis(angle, axis) * a);
    }

    public static Vector3 Cross(this Vector3 a, Vector3 b)
    {
      return Vector3.Cross(a, b);
    }

    //
    // Same as clamping v between [Min, Max] componentwise.
    //
    public static Vector3 SetMinMax(this Vector3 v, Vector3 Min, Vector3 Max)
    {
      RMath.SetMax(ref v.x, Min.x);
      RMath.SetMax(ref v.y, Min.y);
      RMath.SetMax(ref v.z, Min.z);
      RMath.SetMin(ref v.x, Max.x);
      RMath.SetMin(ref v.y, Max.y);
      RMath.SetMin(ref v.z, Max.z);
      return v;
    }

    public static RMinMax GetMinMaxRange(this string s)
    {
      // Each axis of the string may itself be a range: "2-4x1x3" gives Min (2,1,3) and Max
      // (4,1,3).
      return new RMinMax()
      {
        Min = s.GetMinDimensionV3(),
        Max = s.GetMaxDimensionV3()
      };
    }
    public static V3 GetMinDimensionV3(this string s)
    {
      // Null text gives a zero minimum, whereas GetMaxDimensionV3 returns V3.Empty for null.
      if (s == null) return V3.zero;
      s = s.ToLower();
      if (s.Contains("x"))
      {
        string first = RStringExtensions.Before(s, "x");
        string rest = RStringExtensions.After(s, "x");
        if (rest.Contains("x"))
        {
          string third = RStringExtensions.After(rest, "x");
          rest = RStringExtensions.Before(rest, "x");
          return new V3(first.GetFloatRange().x, rest.GetFloatRange().x, third.GetFloatRange().x);
        }
        float v = first.GetFloatRange().x;
        // With two parts the first covers x and y: "2x5-6" gives Min (2,2,5), and
        // GetMaxDimensionV3 gives (2,2,6).
        return new V3(v, v, rest.GetFloatRange().x);
      }
      float w = s.GetFloatRange().x;
      return new V3(w, w, w);
    }
    public static V3 GetMaxDimensionV3(this string s)
    {
      if (s == null) return V3.Empty;
      s = s.ToLower();
      if (s.Contains("x"))
      {
        string first = RStringExtensions.Before(s, "x");
        string rest = RStringExtensions.After(s, "x");
        if (rest.Contains("x"))
        {
          string third = RStringExtensions.After(rest, "x");
          rest = RStringExtensions.Before(rest, "x");
          return new V3(first.GetFloatRange().y, rest.GetFloatRange().y, third.GetFloatRange().y);
        }
        float v = first.GetFloatRange().y;
        return new V3(v, v, rest.GetFloatRange().y);
      }
      // A single part applies its upper bound to all three axes.
      return new V3(s.GetFloatRange().y);
    }

    public static string ToTabString(this V3 p, string format)
    {
      return p.ToString(format, "\t");
    }
    public static string ToString(this V3 p, string format, string separator)
    {
      return RStringExtensions.Append(p.x.ToString(format), separator, p.y.ToString(format), separator, p.z.ToString(format));
    }
    public static float Product(this V3 a)
    {
      return a.x * a.y * a.z;
    }
    /// <summary>
    /// The integer overload multiplies ints, so large dimensions can exceed the int range.
    /// </summary>
    public static int Product(this V3i a)
    {
      return a.x * a.y * a.z;
    }

  }
}
