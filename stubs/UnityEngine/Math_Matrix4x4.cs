// Stand-in for the Unity engine: Matrix4x4 (column-vector convention, [row, column] indexers) as in Unity.
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Matrix4x4 : IEquatable<Matrix4x4>
  {
    public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
    public float this[int row, int column] { get { return this[row + column * 4]; } set { this[row + column * 4] = value; } }
    public float this[int index]
    {
      get
      {
        switch (index)
        {
          case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30; case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
          case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32; case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
          default: throw new IndexOutOfRangeException("Invalid matrix index!");
        }
      }
      set
      {
        switch (index)
        {
          case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
          case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
          case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
          case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
          default: throw new IndexOutOfRangeException("Invalid matrix index!");
        }
      }
    }
    public static Matrix4x4 zero => new Matrix4x4();
    public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
    {
      float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f, xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
      float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2, wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
      return new Matrix4x4 {
        m00 = (1f - (yy + zz)) * s.x, m10 = (xy + wz) * s.x, m20 = (xz - wy) * s.x,
        m01 = (xy - wz) * s.y, m11 = (1f - (xx + zz)) * s.y, m21 = (yz + wx) * s.y,
        m02 = (xz + wy) * s.z, m12 = (yz - wx) * s.z, m22 = (1f - (xx + yy)) * s.z,
        m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f };
    }
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
    {
      Matrix4x4 r = new Matrix4x4();
      for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
          r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
      return r;
    }
    public Vector3 MultiplyPoint(Vector3 p)
    {
      Vector3 r = MultiplyPoint3x4(p);
      float w = 1f / (m30 * p.x + m31 * p.y + m32 * p.z + m33);
      return new Vector3(r.x * w, r.y * w, r.z * w);
    }
    public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
    public Vector3 MultiplyVector(Vector3 v) => new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
    public Matrix4x4 transpose { get { Matrix4x4 r = new Matrix4x4(); for (int i = 0; i < 16; i++) r[i % 4, i / 4] = this[i / 4, i % 4]; return r; } }
    public Matrix4x4 inverse
    {
      get
      {
        // Gauss-Jordan elimination in double with partial pivoting; a singular matrix gives zero, as in Unity.
        double[,] a = new double[4, 8];
        for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, i + 4] = 1; }
        for (int c = 0; c < 4; c++)
        {
          int p = c;
          for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) p = i;
          if (Math.Abs(a[p, c]) < 1e-30) return zero;
          for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
          double d = a[c, c];
          for (int j = 0; j < 8; j++) a[c, j] /= d;
          for (int i = 0; i < 4; i++)
            if (i != c && a[i, c] != 0) { double f = a[i, c]; for (int j = 0; j < 8; j++) a[i, j] -= f * a[c, j]; }
        }
        Matrix4x4 r = new Matrix4x4();
        for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[i, j] = (float)a[i, j + 4];
        return r;
      }
    }
    /// <summary>
    /// The 16 elements must match exactly here, whereas Unity's == compares the four columns as
    /// Vector4 values and accepts columns whose squared difference is below about 1e-10.
    /// </summary>
    public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
    public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);
    public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
    /// <summary>
    /// The elements are compared with !=, so a NaN element makes two otherwise identical matrices
    /// unequal; Unity's Equals compares the columns with Vector4.Equals, which counts a NaN as
    /// equal to a NaN.
    /// </summary>
    public bool Equals(Matrix4x4 o) { for (int i = 0; i < 16; i++) if (this[i] != o[i]) return false; return true; }
    public override int GetHashCode() { int h = 0; for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode(); return h; }
    public override string ToString()
    {
      var sb = new System.Text.StringBuilder();
      for (int i = 0; i < 4; i++) sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[i, 0], this[i, 1], this[i, 2], this[i, 3]));
      return sb.ToString();
    }
  }
}
