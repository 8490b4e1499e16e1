/*
 * An integer 3D vector stored in a UnityEngine.Vector3, so its components are floats that the
 * constructors and the x, y, z accessors round to whole numbers. Arithmetic with another V3i or an
 * int returns a V3i, while mixing in a float returns the float vector V3. Static iterators walk
 * integer boxes, clamped neighbourhoods and from-to-by ranges, and MoveNext advances an index in
 * place like an odometer. A set of column accessors exposes the three components as int columns
 * addressed by index 0 to 2.
 */
using System;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriMex {
  public struct V3i {
    /// <summary>
    /// Holds the components. Int constructors and rounded float constructors keep whole values
    /// here, but the Color constructor and direct writes to v can leave fractions, which the
    /// accessors round on read.
    /// </summary>
    public Vector3 v;
    public V3i(int x, int y, int z) {
      this.v.x = x;
      this.v.y = y;
      this.v.z = z;
    }
    /// <summary>
    /// Each float goes through RMath.Round rather than an int cast, so fractional inputs are
    /// rounded, not truncated.
    /// </summary>
    public V3i(float x, float y, float z) {
      this.v.x = RMath.Round(x);
      this.v.y = RMath.Round(y);
      this.v.z = RMath.Round(z);
    }
    public V3i(int val) {
      this.v.x = this.v.y = this.v.z = val;
    }
    public V3i(float val) {
      this.v.x = this.v.y = this.v.z = val.Round();
    }
    public V3i(string x, string y, string z) {
      this.v.x = LorriMexExtensions.ToInt(x);
      this.v.y = LorriMexExtensions.ToInt(y);
      this.v.z = LorriMexExtensions.ToInt(z);
    }
    public V3i(Color color) {
      this.v.x = color.r;
      this.v.y = color.g;
      this.v.z = color.b;
    }

    public static readonly V3i zero = new V3i(0);
    public static readonly V3i XAxis = new V3i(1, 0, 0);
    public static readonly V3i YAxis = new V3i(0, 1, 0);
    public static readonly V3i ZAxis = new V3i(0, 0, 1);
    /// <summary>
    /// Marks an unset value with int.MaxValue in every component; IsEmpty compares only x against
    /// it.
    /// </summary>
    public static readonly V3i Empty = new V3i(int.MaxValue);

    /// <summary>
    /// From Start, one MoveNext call with max.z above zero gives (0,0,0), because z is incremented
    /// first.
    /// </summary>
    public static V3i Start = new V3i(0, 0, -1);

    /// <summary>
    /// Reads round the stored float; writes store the int as it is.
    /// </summary>
    public int x {
      get { return v.x.Round(); }
      set { v.x = value; }
    }
    public int y {
      get { return v.y.Round(); }
      set { v.y = value; }
    }
    public int z {
      get { return v.z.Round(); }
      set { v.z = value; }
    }
    public V3i SwapXY() {
      return new V3i(v.y, v.x, v.z);
    }
    /// <summary>
    /// These members present the vector as three int columns, index 0 to 2 for x, y and z, so code
    /// can read and write the components by column number.
    /// </summary>
    public Type GetType(int index) {
      return typeof(int);
    }
    public FieldInfo GetField(int index) {
      // Picks the Vector3 field named by the index-th letter of "xyz", so index 0 gives field x;
      // an index outside 0..2 makes Substring throw.
      return typeof(Vector3).GetField("xyz".Substring(index, 1));
    }
    public object GetValue(int index) {
      return this[index];
    }
    public string GetValueString(RAtt att, int index) {
      return ((int)GetValue(index)).ToString(att.Format);
    }
    public int GetColumnCount() {
      return 3;
    }
    public string GetMaxUnit(RAtt att) {
      // Each pass reads the same att.Unit, so the result is att.Unit, or an empty string when that
      // unit is empty.
      string maxUnit = string.Empty;
      for (int i = 0; i < GetColumnCount(); i++) {
        string unit = att.Unit;
        if (unit.Length > maxUnit.Length) maxUnit = unit;
      }
      return maxUnit;
    }
    /// <summary>
    /// Stores the converted value in this struct and returns it boxed. Because V3i is a value type,
    /// a caller working on a copy keeps the change only through the returned object.
    /// </summary>
    public object SetValue(int index, object val) {
      this[index] = LorriMexExtensions.ToInt(val);
      return this;
    }
    /// <summary>
    /// Goes through Vector3's indexer, so only 0, 1 and 2 are valid; reads round the stored float.
    /// </summary>
    public int this[int i] {
      get { return v[i].Round(); }
      set { v[i] = value; }
    }
    public bool IsEmpty() {
      return v.x == Empty.v.x;
    }
    public bool IsNotEmpty() { return !IsEmpty(); }
    public Color ToColor() {
      return new Color(v.x, v.y, v.z);
    }

    #region V3 functions modified for int
    /// <summary>
    /// The *sc forms take the sine and cosine already computed, so one pair can be reused for many
    /// points.
    /// </summary>
    public V3i RotateX(float radians) {
      return RotateXsc(Mathf.Sin(radians), Mathf.Cos(radians));
    }
    /// <summary>
    /// temp keeps the old y because y is overwritten before z is computed from it. The int cast
    /// truncates toward zero: rotating (0,1,0) by 90 degrees gives y = (int)(cos*1) = 0 and z =
    /// (int)(1*1) = 1, so (0,0,1).
    /// </summary>
    public V3i RotateXsc(float sx, float cx) {
      V3i newPoint = this;
      float temp = newPoint.v.y;
      newPoint.v.y = (int)(cx * newPoint.v.y - sx * newPoint.v.z);
      newPoint.v.z = (int)(sx * temp + cx * newPoint.v.z);
      return newPoint;
    }
    public V3i RotateY(float radians) {
      return RotateYsc(Mathf.Sin(radians), Mathf.Cos(radians));
    }
    public V3i RotateYsc(float sy, float cy) {
      V3i newPoint = this;
      float temp = newPoint.v.x;
      newPoint.v.x = (int)(cy * newPoint.v.x - sy * newPoint.v.z);
      newPoint.v.z = (int)(sy * temp + cy * newPoint.v.z);
      return newPoint;
    }
    public V3i RotateZ(float radians) {
      return RotateZsc(Mathf.Sin(radians), Mathf.Cos(radians));
    }
    /// <summary>
    /// Same pattern in the XY plane, leaving z untouched.
    /// </summary>
    public V3i RotateZsc(float sz, float cz) {
      V3i newPoint = this;
      float temp = newPoint.v.x;
      newPoint.v.x = (int)(cz * newPoint.v.x - sz * newPoint.v.y);
      newPoint.v.y = (int)(sz * temp + cz * newPoint.v.y);
      return newPoint;
    }
    public V3i RotateXDeg(float deg) {
      return RotateX(deg.ToRadians());
    }
    public V3i RotateYDeg(float deg) {
      return RotateY(deg.ToRadians());
    }
    public V3i RotateZDeg(float deg) {
      return RotateZ(deg.ToRadians());
    }
    public V3i Abs() {
      return new V3i(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }
    public int Max() {
      return Mathf.Max(v.x, v.y, v.z).Round();
    }

    /// <summary>
    /// Cross Product
    /// </summary>
    public V3i Cross(V3i a) {
      // Component products are computed in float, and the float constructor rounds each result.
      return new V3i(
        v.y * a.v.z - a.v.y * v.z,
        v.z * a.v.x - a.v.z * v.x,
        v.x * a.v.y - a.v.x * v.y);
    }
    /// <summary>
    /// Divides by the truncated integer length through the float division operator, then floors
    /// back to V3i. The small lower bound on the divisor keeps a zero vector from dividing by zero.
    /// For (0,0,7), Mag is 7 and the result is (0,0,1).
    /// </summary>
    public V3i Normalize { get { return (this / Mathf.Max(Mag, 0.0000000001f)).Floor(); } }
    public int Mag {
      get {
        // A squared length below the threshold gives 0; otherwise the square root is truncated, so
        // (1,1,1), with Mag2 of 3, has a Mag of 1.
        float mag2 = Mag2;
        return mag2 < 0.000000000000000000000000000001 ? 0 : (int)Math.Sqrt(mag2);
      }
    }
    public int Mag2 { get { return Dot(this); } }

    /// <summary>
   /// dot product
   /// </summary>
    public int Dot(V3i a) { return (v.x * a.x + v.y * a.y + v.z * a.z).Round(); }
    /// <summary>
    /// Subtracts a from b and from this point, crosses the two edge vectors and normalizes the
    /// result, giving the integer normal of triangle a, b, this.
    /// </summary>
    public V3i NormalCrossProduct(V3i a, V3i b) {
      return (b.Minus(a)).Cross(Minus(a)).Normalize;
    }
    public V3i Sqrt { get { return new V3i(Mathf.Sqrt(v.x), Mathf.Sqrt(v.y), Mathf.Sqrt(v.z)); } }
    /// <summary>
    /// Measured on the stored floats and returned as a float.
    /// </summary>
    public float Distance(V3i p) { return RMath.Distance(v.x - p.v.x, v.y - p.v.y, v.z - p.v.z); }
    public bool IsZero { get { return v.x == 0 && v.y == 0 && v.z == 0; } }
    public override string ToString() {
      return new StringBuilder().Append(v.x).Append(", ").Append(v.y).Append(", ").Append(v.z).ToString();
    }
    public string ToString(string separator) {
      return v.x.ToString().Append(separator, v.y, separator, v.z);
    }
    public string ToTabString() {
      return ToString("\t");
    }
    /// <summary>
    /// These compare the stored floats directly with whole numbers; Equals(V3i) reads the other
    /// vector through its rounding accessors.
    /// </summary>
    public bool Equals(int x, int y, int z) { return v.x == x && v.y == y && v.z == z; }
    public bool Equals(int x) { return Equals(x, x, x); }
    public bool Equals(V3i p) { return Equals(p.x, p.y, p.z); }
    public override bool Equals(object p) {
      if (p is V3i) return Equals((V3i)p);
      return false;
    }

    /// <summary>
    /// Hashes the comma-separated text form of the stored components.
    /// </summary>
    public override int GetHashCode() {
      return ToString().GetHashCode();
    }

    /// <summary>
    /// The Any* tests are true when at least one component passes, unlike the relational operators,
    /// which need all three.
    /// </summary>
    public bool AnyAbove(V3i b) { return v.x > b.v.x || v.y > b.v.y || v.z > b.v.z; }
    public bool AnyAbove(float b) { return v.x > b || v.y > b || v.z > b; }
    public bool AnyBelow(float b) { return v.x < b || v.y < b || v.z < b; }
    public bool AboutEquals(V3i a) { return AboutEquals(a, 0.000001f); }
    public bool AboutEquals(V3i a, float eps) {
      // Checks exact equality first, then checks each component within eps through
      // RMath.AboutEqual.
      return this == a || RMath.AboutEqual(v.x, a.v.x, eps) && RMath.AboutEqual(v.y, a.v.y, eps) && RMath.AboutEqual(v.z, a.v.z, eps);
    }

    public V3i Plus(V3i p) { return new V3i(v.x + p.v.x, v.y + p.v.y, v.z + p.v.z); }
    public V3i Minus(V3i p) { return new V3i(v.x - p.v.x, v.y - p.v.y, v.z - p.v.z); }
    public V3i Times(V3i p) { return new V3i(v.x * p.v.x, v.y * p.v.y, v.z * p.v.z); }
    public V3 Times(float val) { return new V3(v.x * val, v.y * val, v.z * val); }
    public V3i Times(int val) { return new V3i(v.x * val, v.y * val, v.z * val); }
    /// <summary>
    /// A zero divisor component yields 0 in that slot instead of throwing. The float quotient is
    /// rounded by the float constructor, not truncated.
    /// </summary>
    public V3i Divide(V3i p) {
      return new V3i(p.v.x == 0 ? 0 : v.x / p.v.x, p.v.y == 0 ? 0 : v.y / p.v.y, p.v.z == 0 ? 0 : v.z / p.v.z);
    }
    public V3 Divide(float val) {
      return val == 0 ? V3.zero : new V3(v.x / val, v.y / val, v.z / val);
    }
    /// <summary>
    /// Dividing by zero returns the zero vector; otherwise the float quotients are rounded.
    /// </summary>
    public V3i Divide(int val) {
      return val == 0 ? zero : new V3i(v.x / val, v.y / val, v.z / val);
    }

    /// <summary>
    /// Orders by z, then y, then x, whereas CompareTo orders by x first.
    /// </summary>
    public int CompareToZYX(V3i p) {
      return v.z < p.v.z ? -1 : v.z > p.v.z ? 1 : v.y < p.v.y ? -1 : v.y > p.v.y ? 1 : v.x < p.v.x ? -1 : v.x > p.v.x ? 1 : 0;
    }
    /// <summary>
    /// An int product of the rounded components; in an unchecked context it wraps on overflow.
    /// </summary>
    public int Product {
      get {
        return x * y * z;
      }
    }
    /// <summary>
    /// ClampMin keeps the smaller of a and each component, capping the vector from above. ClampMax
    /// keeps the larger, raising each component to at least a.
    /// </summary>
    public V3i ClampMin(int a) {
      return new V3i(Math.Min(a, v.x), Math.Min(a, v.y), Math.Min(a, v.z));
    }
    public V3i ClampMax(int a) {
      return new V3i(Math.Max(a, v.x), Math.Max(a, v.y), Math.Max(a, v.z));
    }
    public V3i ClampMin(V3i a) {
      return new V3i(Math.Min(a.v.x, v.x), Math.Min(a.v.y, v.y), Math.Min(a.v.z, v.z));
    }
    public V3i ClampMax(V3i a) {
      return new V3i(Math.Max(a.v.x, v.x), Math.Max(a.v.y, v.y), Math.Max(a.v.z, v.z));
    }
    /// <summary>
    /// Advances this index in place with z changing fastest, wrapping z and then y back to 0. It
    /// returns false once x reaches max.x, and leaves x at max.x. From (0,1,1) with max (2,2,2), z
    /// and y both wrap, and the call gives (1,0,0) and true.
    /// </summary>
    public bool MoveNext(V3i max) {
      if (++v.z >= max.v.z) {
        v.z = 0;
        if (++v.y >= max.v.y) {
          v.y = 0;
          if (++v.x >= max.v.x) return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Reads x as the first value, y as the last value and the magnitude of z as the step, at least
    /// 1. It counts down when x is not below y. For example, (10,4,3) yields 10, 7 and 4.
    /// </summary>
    public static IEnumerable IterateFromToBy(V3i fromToBy) {
      int v1 = fromToBy.x;
      int v2 = fromToBy.y;
      int dv = Mathf.Max(Mathf.Abs(fromToBy.z), 1);
      if (v1 < v2) {
        for (int v = v1; v <= v2; v += dv) yield return v;
      } else {
        for (int v = v1; v >= v2; v -= dv) yield return v;
      }
      yield break;
    }
    /// <summary>
    /// Number of values IterateFromToBy yields: for (10,4,3) it is 6/3+1 = 3, and for (10,5,3) it
    /// is 5/3+1 = 2.
    /// </summary>
    public int IterateFromToByN { get { return Mathf.Abs(y - x) / Mathf.Max(Mathf.Abs(z), 1) + 1; } }
    /// <summary>
    /// Walks the half-open box from start up to, but not including, end, with x outermost and z
    /// changing fastest. The box is empty if any end component is not above start.
    /// </summary>
    public static IEnumerable Iterate(V3i start, V3i end) {
      for (int x = start.x; x < end.x; x++) {
        for (int y = start.y; y < end.y; y++) {
          for (int z = start.z; z < end.z; z++) {
            yield return new V3i(x, y, z);
          }
        }
      }
      yield break;
    }
    /// <summary>
    /// Includes end on every axis; each by component must be positive for the loops to end.
    /// </summary>
    public static IEnumerable IterateBy(V3i start, V3i end, V3i by) {
      for (int x = start.x; x <= end.v.x; x += by.x) {
        for (int y = start.y; y <= end.v.y; y += by.y) {
          for (int z = start.z; z <= end.v.z; z += by.z) {
            yield return new V3i(x, y, z);
          }
        }
      }
      yield break;
    }
    public static IEnumerable IterateBy(int start, int end, int by) {
      for (int x = start; x <= end; x += by) {
        for (int y = start; y <= end; y += by) {
          for (int z = start; z <= end; z += by) {
            yield return new V3i(x, y, z);
          }
        }
      }
      yield break;
    }
    /// <summary>
    /// Unlike the other Iterate overloads, z is outermost here and x changes fastest.
    /// </summary>
    public static IEnumerable Iterate(V3i end) {
      for (int z = 0; z < end.v.z; z++) {
        for (int y = 0; y < end.v.y; y++) {
          for (int x = 0; x < end.v.x; x++) {
            yield return new V3i(x, y, z);
          }
        }
      }
      yield break;
    }
    public static IEnumerable Iterate(int start, int end) {
      for (int x = start; x < end; x++) {
        for (int y = start; y < end; y++) {
          for (int z = start; z < end; z++) {
            yield return new V3i(x, y, z);
          }
        }
      }
      yield break;
    }
    public static IEnumerable Iterate(int end) {
      for (int x = 0; x < end; x++) {
        for (int y = 0; y < end; y++) {
          for (int z = 0; z < end; z++) {
            yield return new V3i(x, y, z);
          }
        }
      }
      yield break;
    }
    public static IEnumerable Iterate(int x, int y, int z) {
      for (int i = 0; i < x; i++) {
        for (int j = 0; j < y; j++) {
          for (int k = 0; k < z; k++) {
            yield return new V3i(i, j, k);
          }
        }
      }
      yield break;
    }
    /// <summary>
    /// Covers the box of cells within radius of index, clamped below by ClampMax(0) and above by
    /// ClampMin(size), with an exclusive upper end. For index (0,5,9), size (10,10,10) and radius
    /// 1, the box runs from (0,4,8) up to (2,7,10) exclusive.
    /// </summary>
    public static IEnumerable Iterate(V3i index, V3i size, int radius) {
      return Iterate((index - radius).ClampMax(0), (index + radius + 1).ClampMin(size));
    }
    public static IEnumerable Iterate(V3i index, V3i size, int previous, int next) {
      return Iterate((index - previous).ClampMax(0), (index + next + 1).ClampMin(size));
    }
    /// <summary>
    /// The upper end is index + radius and exclusive, so the box stops one cell short on the high
    /// side compared with Iterate.
    /// </summary>
    public static IEnumerable IterateCorner(V3i index, V3i size, int radius) {
      return Iterate((index - radius).ClampMax(0), (index + radius).ClampMin(size));
    }
    public static IEnumerable IterateHalf(V3i index, V3i size) {
      return IterateHalf(index, size, 1);
    }
    /// <summary>
    /// Yields only the cells after index in x, then y, then z order inside the clamped box, leaving
    /// index itself out: first higher z on the same row, then higher y at the same x, then every
    /// higher x. Running it from every cell therefore visits each pair of cells within radius of
    /// each other exactly once. The upper bound is clamped to size - 1 because these loops are
    /// inclusive.
    /// </summary>
    public static IEnumerable IterateHalf(V3i index, V3i size, int radius) {
      V3i min = (index - radius).ClampMax(0);
      V3i max = (index + radius).ClampMin(size - 1);

      for (int z = index.z + 1; z <= max.z; z++) { yield return new V3i(index.x, index.y, z); }
      for (int y = index.y + 1; y <= max.y; y++) {
        for (int z = min.z; z <= max.z; z++) { yield return new V3i(index.x, y, z); }
      }
      for (int x = index.x + 1; x <= max.x; x++) {
        for (int y = min.y; y <= max.y; y++) {
          for (int z = min.z; z <= max.z; z++) { yield return new V3i(x, y, z); }
        }
      }
      yield break;
    }
    /// <summary>
    /// Orders by x, then y, then z; any object that is not a V3i sorts before this one.
    /// </summary>
    public int CompareTo(object obj) {
      if (obj is V3i) {
        V3i p = (V3i)obj;
        return v.x < p.v.x ? -1 : v.x > p.v.x ? 1 : v.y < p.v.y ? -1 : v.y > p.v.y ? 1 : v.z < p.v.z ? -1 : v.z > p.v.z ? 1 : 0;
      }
      return 1;
    }

    /// <summary>
    /// Returns the average of the components
    /// </summary>
    public float Average() { return (v.x + v.y + v.z) / 3; }
    public V2i ToV2iXY { get { return new V2i(v.x, v.y); } }
    public V2i ToV2iXZ { get { return new V2i(v.x, v.z); } }
    public V2i ToV2iYZ { get { return new V2i(v.y, v.z); } }

    #endregion
    #region Operators

    /// <summary>
    /// The relational operators hold only when all three components satisfy them, so two vectors
    /// can be neither &lt; nor &gt;= each other.
    /// </summary>
    public static bool operator ==(V3i a, V3i b) { return a.Equals(b); }
    public static bool operator !=(V3i a, V3i b) { return !(a == b); }
    public static bool operator <(V3i a, V3i b) { return a.v.x < b.v.x && a.v.y < b.v.y && a.v.z < b.v.z; }
    public static bool operator >(V3i a, V3i b) { return a.v.x > b.v.x && a.v.y > b.v.y && a.v.z > b.v.z; }
    public static bool operator <=(V3i a, V3i b) { return a.v.x <= b.v.x && a.v.y <= b.v.y && a.v.z <= b.v.z; }
    public static bool operator >=(V3i a, V3i b) { return a.v.x >= b.v.x && a.v.y >= b.v.y && a.v.z >= b.v.z; }
    public static V3i operator +(V3i a, V3i b) { return new V3i(a.v.x + b.v.x, a.v.y + b.v.y, a.v.z + b.v.z); }
    public static V3i operator +(V3i a, int b) { return new V3i(a.v.x + b, a.v.y + b, a.v.z + b); }
    public static V3i operator +(int a, V3i b) { return b + a; }
    /// <summary>
    /// Adding or subtracting a float gives a float V3 without rounding.
    /// </summary>
    public static V3 operator +(V3i a, float b) { return new V3(a.v.x + b, a.v.y + b, a.v.z + b); }
    public static V3 operator +(float a, V3i b) { return b + a; }
    public static V3i operator -(V3i a) { return new V3i(-a.v.x, -a.v.y, -a.v.z); }
    public static V3i operator -(V3i a, V3i b) { return new V3i(a.v.x - b.v.x, a.v.y - b.v.y, a.v.z - b.v.z); }
    public static V3i operator -(V3i a, int b) { return new V3i(a.v.x - b, a.v.y - b, a.v.z - b); }
    public static V3i operator -(int a, V3i b) { return new V3i(a - b.v.x, a - b.v.y, a - b.v.z); }
    public static V3 operator -(V3i a, float b) { return new V3(a.v.x - b, a.v.y - b, a.v.z - b); }
    public static V3 operator -(float a, V3i b) { return new V3(a - b.v.x, a - b.v.y, a - b.v.z); }
    public static V3i operator *(V3i a, V3i b) { return new V3i(a.v.x * b.v.x, a.v.y * b.v.y, a.v.z * b.v.z); }
    public static V3i operator *(V3i a, int b) { return new V3i(a.v.x * b, a.v.y * b, a.v.z * b); }
    public static V3i operator *(int a, V3i b) { return b * a; }
    public static V3 operator *(V3i a, float b) { return new V3(a.v.x * b, a.v.y * b, a.v.z * b); }
    public static V3 operator *(float a, V3i b) { return b * a; }
    public static V3i operator /(V3i a, V3i b) {
      return new V3i(b.v.x == 0 ? 0 : a.v.x / b.v.x, b.v.y == 0 ? 0 : a.v.y / b.v.y, b.v.z == 0 ? 0 : a.v.z / b.v.z);
    }
    public static V3 operator /(V3i a, float b) {
      return b == 0 ? V3.zero : new V3(a.v.x / b, a.v.y / b, a.v.z / b);
    }
    public static V3 operator /(float a, V3i b) {
      return new V3(b.v.x == 0 ? 0 : a / b.v.x, b.v.y == 0 ? 0 : a / b.v.y, b.v.z == 0 ? 0 : a / b.v.z);
    }
    /// <summary>
    /// Powers from -3 to 3 use products. Negative powers go through the float reciprocal operator,
    /// where a zero component gives 0, and are then rounded back. Any other power applies RMath.Pow
    /// to each component, and the float constructor rounds the results.
    /// </summary>
    public static V3i operator ^(V3i a, int b) {
      switch (b) {
      case -3: return (1 / (a * a * a)).Round;
      case -2: return (1 / (a * a)).Round;
      case -1: return (1 / a).Round;
      case 0: return new V3i(1);
      case 1: return a;
      case 2: return a * a;
      case 3: return a * a * a;
      default: return new V3i(RMath.Pow(a.v.x, b), RMath.Pow(a.v.y, b), RMath.Pow(a.v.z, b));
      }
    }
    /// <summary>
    /// Whole-valued exponents go to the int overload, and 0.5 and -0.5 use the component square
    /// roots. Any other exponent applies RMath.Pow to each component.
    /// </summary>
    public static V3i operator ^(V3i a, float b) {
      if (RMath.Frac(b) == 0) return a ^ RMath.Round(b);
      if (b == -0.5) return a.Sqrt / a;
      if (b == 0.5f) return a.Sqrt;
      return new V3i(RMath.Pow(a.v.x, b), RMath.Pow(a.v.y, b), RMath.Pow(a.v.z, b));
    }
    /// <summary>
    /// Rounds each float component of the V3.
    /// </summary>
    public static explicit operator V3i(V3 p) { return new V3i(RMath.Round(p.v.x), RMath.Round(p.v.y), RMath.Round(p.v.z)); }
    #endregion
  }
}
