using System;

namespace LorriMex
{
    /// <summary>
    /// 2x2 matrix stored row by row as m = { m00, m01, m10, m11 }. A V2 is a row vector, so
    /// v * M = (x*m00 + y*m10, x*m01 + y*m11), and the rows are the images of the axes.
    /// </summary>
    public struct M2
    {
        public float[] m;

        public M2(float[] m)
        {
            this.m = new float[4];
            Array.Copy(m, this.m, 4);
        }

        public static M2 Empty { get { return new M2(new[] { float.NaN, float.NaN, float.NaN, float.NaN }); } }

        public float Determinant { get { return m[0] * m[3] - m[1] * m[2]; } }

        /// <summary>
        /// A singular matrix gives infinite or NaN entries.
        /// </summary>
        public M2 Inverse()
        {
            float d = Determinant;
            return new M2(new[] { m[3] / d, -m[1] / d, -m[2] / d, m[0] / d });
        }

        public static V2 operator *(V2 v, M2 a)
        {
            return new V2(v.x * a.m[0] + v.y * a.m[2], v.x * a.m[1] + v.y * a.m[3]);
        }

        public string ToString(string format)
        {
            return "[" + m[0].ToString(format) + ", " + m[1].ToString(format) + "; " + m[2].ToString(format) + ", " + m[3].ToString(format) + "]";
        }
        public override string ToString() { return ToString("0.000"); }
    }

    /// <summary>
    /// 3x3 matrix stored row by row.
    /// </summary>
    public struct M3
    {
        public float[] m;

        public M3(float[] m)
        {
            this.m = new float[9];
            Array.Copy(m, this.m, 9);
        }

        public string ToString(string format)
        {
            string s = "[";
            for (int i = 0; i < 9; i++)
                s += m[i].ToString(format) + (i == 8 ? "]" : i % 3 == 2 ? "; " : ", ");
            return s;
        }
        public override string ToString() { return ToString("0.000"); }
    }
}
