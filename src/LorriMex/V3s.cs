/*
 * A list of V3 points used as an open polyline for depth, x-lookup and distance queries, and as a
 * closed polygon for normal, area, convexity, triangulation and ray tests. Depth means arc length
 * measured from the first point along consecutive segments. Triangulate fills the Triangles field
 * as a flat list in which each run of three points is one triangle. Most queries return V3.zero or
 * 0 on an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorriMex {
  public class V3s : List<V3> {
    /// <summary>
    /// Flat triangle list written by Triangulate; it stays null until Triangulate runs.
    /// </summary>
    public V3s Triangles;
    public V3s() {
    }
    /// <summary>
    /// Adds each point of poly; the source's Triangles list is not carried over.
    /// </summary>
    public V3s(V3s poly) {
      foreach (V3 v in poly) {
        this.Add(v);
      }
    }
    public V3s(params V3[] pnts) {
      foreach (V3 p in pnts) {
        this.Add(p);
      }
    }
    public V3 GetDepthLocation(float depth) {
      int lineIndex;
      return GetDepthLocation(depth, out lineIndex);
    }
    /// <summary>
    /// Walks the segments, subtracting each length from depth until the remaining depth falls
    /// inside one, then interpolates along that segment; index is the segment's start. For (0,0,0),
    /// (10,0,0), (10,5,0) and depth 12, the first segment uses 10, leaving 2 on the second, so the
    /// result is (10,2,0) with index 1. Depth past the end gives the last point and index count -
    /// 1.
    /// </summary>
    public V3 GetDepthLocation(float depth, out int index) {
      index = 0;
      int count = this.Count;

      if (count == 0) return V3.zero;
      if (count == 1) return this[0];

      float magSoFar = this[index].Distance(this[index + 1]);
      while (index < count-1) {
        magSoFar = this[index].Distance(this[index + 1]);
        if (depth < magSoFar)
          break;
        depth -= magSoFar;
        index++;
      }
      V3 location;
      if (magSoFar > 0 && index < count-1) {
        location = (this[index + 1] - this[index]) * (depth / magSoFar) + this[index];
      } else {
        index = count - 1;
        location = this[index];
      }
      return location;
    }
    /// <summary>
    /// Total arc length, the largest depth GetDepthLocation interpolates before it falls back to
    /// the last point.
    /// </summary>
    public float GetMaxDepth() {
      float depth = 0;
      for (int i = 1; i < this.Count; ++i) {
        depth += this[i].Distance(this[i - 1]);
      }
      return depth;
    }
    public V3 GetXLocation(float x) {
      int lineIndex;
      return GetXLocation(x, out lineIndex);
    }
    /// <summary>
    /// Expects x to increase along the points. It finds the first segment whose end x exceeds x and
    /// interpolates by x. With point x values 0, 4 and 10 and x = 7, segment 1 is chosen with a
    /// ratio of (7-4)/6 = 0.5. An x beyond the last point, or a chosen segment whose x does not
    /// increase, gives the last point.
    /// </summary>
    public V3 GetXLocation(float x, out int index) {
      index = 0;
      int count = this.Count;

      if (count == 0) return V3.zero;
      if (count == 1) return this[0];

      float magSoFarx = this[index + 1].v.x;
      while (index < count-1) {
        magSoFarx = this[index + 1].v.x;
        if (x < magSoFarx)
          break;
        index++;
      }

      float deltax = index < count-1 ? this[index + 1].v.x - this[index].v.x : 0;

      V3 location;
      if (deltax > 0 && index < count-1) {
        location = (this[index + 1] - this[index]) * ((x - this[index].v.x) / deltax) + this[index];
      } else {
        index = count - 1;
        location = this[index];
      }
      return location;
    }
    /// <summary>
    /// Folds V3.ClampMax over all points, starting from the first point.
    /// </summary>
    public V3 Max {
      get {
        if (Count == 0) return V3.zero;

        V3 result = this[0];
        foreach (V3 v in this) {
          result = result.ClampMax(v);
        }

        return result;
      }
    }
    public V3 Min {
      get {
        if (Count == 0) return V3.zero;

        V3 result = this[0];
        foreach (V3 v in this) {
          result = result.ClampMin(v);
        }

        return result;
      }
    }
    public V3 Extent() {
      return Max - Min;
    }
    /// <summary>
    /// Compares points with AboutEquals at its default tolerance, so near-duplicates are rejected
    /// as well as exact ones.
    /// </summary>
    public bool AddIfUnique(V3 a) {
      foreach (V3 p in this) {
        if (p.AboutEquals(a)) return false;
      }
      this.Add(a);
      return true;
    }
    /// <summary>
    /// Keeps the smallest squared distance to the first point and to each segment, taking one
    /// square root at the end; a single point gives the distance to that point.
    /// </summary>
    public float Distance(V3 p) {
      if (Count == 0) return 0;

      float distance2 = p.Distance2(this[0]);
      for (int i = 1; i < Count; i++) {
        distance2 = Math.Min(distance2, p.LineSegDist2(this[i - 1], this[i]));
      }
      if (distance2 == 0) return 0;
      return RMath.Sqrt(distance2);
    }
    public float Distance(V3 p, out V3 nearestPoint) {
      nearestPoint = p;
      if (Count == 0) return 0;

      nearestPoint = this[0];
      float distance2 = p.Distance2(this[0]);
      V3 temp;
      for (int i = 1; i < Count; i++) {
        if (RMath.SetMin(ref distance2, p.LineSegDist2(this[i - 1], this[i], out temp))) {
          nearestPoint = temp;
        }
      }
      if (distance2 == 0) return 0;
      return RMath.Sqrt(distance2);
    }
    /// <summary>
    /// Also reports the start index of the segment holding the nearest point and that point's depth
    /// along the polyline. magsofar is added after the test, so it holds the length up to the
    /// current segment's start when depth is set.
    /// </summary>
    public float Distance(V3 p, out V3 nearestPoint, out int index, out float depth) {
      nearestPoint = p;
      index = 0;
      depth = 0;
      if (Count == 0) return 0;

      nearestPoint = this[0];
      float distance2 = p.Distance2(this[0]);
      V3 temp;
      float magsofar = 0;
      for (int i = 1; i < Count; i++) {
        if (RMath.SetMin(ref distance2, p.LineSegDist2(this[i - 1], this[i], out temp))) {
          nearestPoint = temp;
          index = i - 1;
          depth = magsofar + temp.Distance(this[index]);
        }
        magsofar += this[i-1].Distance(this[i]);
      }
      return RMathExtensions.Sqrt(distance2);
    }
    public float XYDistance(V3 p) {
      if (Count == 0) return 0;

      float distance2 = p.XYDistance2(this[0]);
      for (int i = 1; i < Count; i++) {
        distance2 = Math.Min(distance2, p.XYLineSegDist2(this[i - 1], this[i]));
      }
      if (distance2 == 0) return 0;
      return RMath.Sqrt(distance2);
    }
    /// <summary>
    /// i runs up to Count, so the wrap i % Count adds the closing segment from the last point back
    /// to the first.
    /// </summary>
    public float XYClosedDistance(V3 p) {
      if (Count == 0) return 0;

      float distance2 = p.XYDistance2(this[0]);
      for (int i = 1; i <= Count; i++) {
        distance2 = Math.Min(distance2, p.XYLineSegDist2(this[i - 1], this[i % Count]));
      }
      if (distance2 == 0) return 0;
      return RMath.Sqrt(distance2);
    }
    public bool AboutContains(V3 p) {
      foreach (V3 pnt in this) {
        if (pnt.AboutEquals(p)) return true;
      }
      return false;
    }
    /// <summary>
    /// Matches exactly through V3.Equals; AboutContains is the form that allows a tolerance.
    /// </summary>
    public bool Contains(V3 p) {
      return IndexOf(p) >= 0;
    }
    public int IndexOf(V3 p) {
      for (int i = 0; i < Count; i++) {
        if (this[i].Equals(p))
          return i;
      }
      return -1;
    }
    /// <summary>
    /// For each segment whose x range contains x, interpolates z linearly, or takes the higher end
    /// for a vertical segment, and keeps the maximum. Returns negative infinity when no segment
    /// spans x. Segment (0,0,0) to (10,0,20) at x = 5 gives 10.
    /// </summary>
    public float GetHighestZ(float x) {
      float z = float.NegativeInfinity;
      int numPnts = Count;

      for (int i = 0; i < numPnts-1; i++) {
        // do we cross x?
        if (this[i].v.x >= x && this[i + 1].v.x <= x ||
            this[i].v.x <= x && this[i + 1].v.x >= x) {
          // this x is on the line that crosses the x axis at pnt[i] and pnt[i+1]
          // is the line vertical
          if (this[i].v.x == this[i + 1].v.x) {
            RMath.SetMax(ref z, Math.Max(this[i].v.z, this[i + 1].v.z));
          } else {
            RMath.SetMax(ref z, this[i].v.z + ((x - this[i].v.x) * (this[i + 1].v.z - this[i].v.z)) / (this[i + 1].v.x - this[i].v.x));
          }
        }
      }
      return z;
    }
    public RMinMax GetMinMax() {
      RMinMax result = new RMinMax();
      result.Init();
      foreach (V3 pnt in this) {
        pnt.ClampMinMax(ref result.Min, ref result.Max);
      }
      return result;
    }
    public int MaxAxis() {
      return Extent().MaxAxis;
    }
    /// <summary>
    /// At each vertex, sums the cross product of the edge to the next point with the edge to the
    /// previous point, wrapping at both ends, then normalizes. A counterclockwise square in the XY
    /// plane gives (0,0,1).
    /// </summary>
    public V3 Normal() {
      V3 result = V3.zero;
      for (int i = 0; i < this.Count; i++) {
        result += (this[(i + 1) % this.Count] - this[i]).Cross(this[(i + this.Count - 1) % this.Count] - this[i]);
      }
      result = result.Normalize;
      return result;
    }
    public float Area() {
      return Area(Normal());
    }
    /// <summary>
    /// Approximation: really only true if all points are within a plane that is normal to the vector passed in
    /// if the points close in on themselves, the agreate area will diminish. The area of simple convex polygons
    /// is computed exactly.
    /// </summary>
    /// <param name="normal">An estimate of the normal of the plane of the polygon</param>
    /// <returns>The area</returns>
    public float Area(V3 normal) {
      V3 sum = V3.zero;
      for (int i = 0; i < this.Count; i++) {
        // Sums the cross products of consecutive points, including last to first. For the square
        // (0,0,0), (1,0,0), (1,1,0), (0,1,0) the sum is (0,0,2), which gives an area of 1 against
        // the normal (0,0,1).
        sum += this[i].Cross(this[(i + 1) % this.Count]);
      }
      return normal.Dot(sum) / 2;
    }
    /// <summary>
    /// Shoelace sum on two components chosen from normal.MaxAxis. Each term is one component of a
    /// vertex times the difference of the other component between the next and previous vertex. The
    /// total is divided by twice the normal's component at normal.MaxAxis.
    /// </summary>
    public float FastArea(V3 normal) {
      float result = 0;
      int maxAxis = normal.MaxAxis + 2;
      int v1 = 1;
      int v2 = 2;
      int v3 = 0;
      for (int i = 1; i <= this.Count; ++i) {
        result += this[v1 % this.Count][maxAxis - 1] * (this[v2 % this.Count][maxAxis] - this[v3][maxAxis]);
        ++v1;
        ++v2;
        ++v3;
      }
      result /= 2 * normal[maxAxis - 2];
      return result;
    }
    public bool IsConcaveVertex(int i) {
      return IsConcaveVertex(i, Normal());
    }
    public bool IsConcaveVertex(int i, V3 normal) {
      return !IsConvexVertex(i, normal);
    }
    public bool IsConvexVertex(int i) {
      return IsConvexVertex(i, Normal());
    }
    /// <summary>
    /// Convex here means the triangle previous-this-next has no negative area against normal: it
    /// turns the same way as the polygon, or goes straight on. i wraps at both ends.
    /// </summary>
    public bool IsConvexVertex(int i, V3 normal) {
      return new V3s(this[(i + Count - 1) % Count], this[i], this[(i + 1) % Count]).Area(normal) >= 0;
    }
    /// <summary>
    /// Ear clipping: repeatedly sweeps the remaining points from the end. For each vertex that is
    /// convex against the whole polygon's normal, it appends the previous point, that vertex and
    /// the next point to Triangles and removes the vertex, until fewer than three points remain. A
    /// triangle is copied as it is, and fewer than three points leave Triangles empty.
    /// </summary>
    public void Triangulate() {
      Triangles = new V3s();

      if (Count < 3) return;
      if (Count == 3) {
        foreach (V3 p in this) {
          Triangles.Add(p);
        }
        return;
      }

      V3s points = new V3s(this);
      V3 normal = Normal();
      while (points.Count >= 3) {
        for (int i = points.Count - 1; i >= 0; i--) {
          if (points.Count < 3) break;
          if (points.IsConvexVertex(i, normal)) {
            for (int j = i - 1; j <= i + 1; j++) {
              Triangles.Add(points[(j + points.Count) % points.Count]);
            }
            points.RemoveAt(i);
          }
        }
      }
    }
    public bool RayIntersection(V3 p0, V3 p1) {
      V3 p;
      return RayIntersection(p0, p1, out p);
    }
    /// <summary>
    /// Fans triangles from point 0 through each consecutive pair and stops at the first one where
    /// V3.RayTriangleIntersection reports Intersects or SegmentDoesNotIntersect; p then holds that
    /// triangle's result. With fewer than three points no test runs and p stays V3.Empty.
    /// </summary>
    public bool RayIntersection(V3 p0, V3 p1, out V3 p) {
      p = V3.Empty;
      for (int i = 1; i < Count - 1; i++) {
        ERIntersect intersect = V3.RayTriangleIntersection(p0, p1, this[0], this[i], this[i + 1], out p);
        switch (intersect) {
        case ERIntersect.Intersects:
        case ERIntersect.SegmentDoesNotIntersect:
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Subtracts point by point; lists of different lengths throw.
    /// </summary>
    public static V3s operator -(V3s a, V3s b) {
      if (a.Count != b.Count) throw new Exception("Cannot subtract RP3ds of different lengths");
      V3s result = new V3s();
      for (int i = 0; i < a.Count; i++) {
        result.Add(a[i] - b[i]);
      }
      return result;
    }
  }
}
