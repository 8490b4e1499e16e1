/*
 * Static helpers: constants, compare-and-update, rounding, powers, angle conversions, a three-way
 * clamp and variadic min and max, mostly forwarding to Math, Mathf or extension methods.
 */
using System;
using System.Linq;
using UnityEngine;

namespace LorriMex
{
    /// <summary>
    /// Static maths helpers. Angles named Deg are in degrees; Clamp takes the bound and value in
    /// either order (min, v, max) or (v, min, max), as it returns the middle of the three.
    /// </summary>
    public static class RMath
    {
        public const float PI = 3.14159265f;
        /// <summary>
        /// Double precision; ToRadians below uses the float PI / 180 instead.
        /// </summary>
        public const double deg2Rad = Math.PI / 180;
        public const float LN2 = 0.6931472f;
        public const float Sqrt3 = 1.7320508f;
        public const float Sqrt2o3 = 0.8164966f;
        /// <summary>
        /// The first 64 primes.
        /// </summary>
        public static readonly int[] Prime = {
            2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101,
            103, 107, 109, 113, 127, 131, 137, 139, 149, 151, 157, 163, 167, 173, 179, 181, 191, 193, 197, 199,
            211, 223, 227, 229, 233, 239, 241, 251, 257, 263, 269, 271, 277, 281, 283, 293, 307, 311 };

        /// <summary>
        /// Raises max to v when v is larger and tells whether it did.
        /// </summary>
        public static bool SetMax<T>(ref T max, T v) where T : IComparable<T>
        {
            // Strict comparison: an equal v returns false and leaves max as it was.
            if (v.CompareTo(max) <= 0) return false;
            max = v;
            return true;
        }
        public static bool SetMin<T>(ref T min, T v) where T : IComparable<T>
        {
            // As SetMax, an equal v leaves min unchanged and returns false.
            if (v.CompareTo(min) >= 0) return false;
            min = v;
            return true;
        }

        public static int Round(float a) { return a.Round(); }
        /// <summary>
        /// Midpoint values go to the even integer, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int Round(double a) { return (int)Math.Round(a, MidpointRounding.ToEven); }
        public static int Floor(float a) { return a.Floor(); }
        public static int Floor(float a, int nearest) { return a.Floor(nearest); }
        public static int Ceil(float a) { return a.Ceil(); }
        public static float Frac(float a) { return a.Frac(); }

        public static float Pow(float a, int b) { return a.Pow(b); }
        public static float Pow(float a, float b) { return a.Pow(b); }
        /// <summary>
        /// int multiplication wraps in an unchecked context, so 50000 squared does not give
        /// 2500000000.
        /// </summary>
        public static int Sqr(int a) { return a * a; }
        public static float Sqr(float a) { return a * a; }
        public static double Sqr(double a) { return a * a; }
        public static float Cube(float a) { return a * a * a; }
        public static float Sqrt(float a) { return a.Sqrt(); }
        public static double Sqrt(double a) { return a.Sqrt(); }
        public static float Ln(float a) { return Mathf.Log(a); }
        /// <summary>
        /// int.MinValue comes back unchanged, since its negation does not fit in an int.
        /// </summary>
        public static int Abs(int a) { return a < 0 ? -a : a; }
        public static float Abs(float a) { return Math.Abs(a); }

        public static bool AboutEqual(float a, float b) { return a.AboutEqual(b); }
        public static bool AboutEqual(float a, float b, float eps) { return a.AboutEqual(b, eps); }

        /// <summary>
        /// Takes component differences, not points, and returns the Euclidean length.
        /// </summary>
        public static float Distance(float dx, float dy) { return Mathf.Sqrt(dx * dx + dy * dy); }
        public static float Distance(float dx, float dy, float dz) { return Mathf.Sqrt(dx * dx + dy * dy + dz * dz); }
        /// <summary>
        /// Squared length without the square root, which is enough for comparing distances.
        /// </summary>
        public static float Distance2(float dx, float dy) { return dx * dx + dy * dy; }
        public static float Distance2(float dx, float dy, float dz) { return dx * dx + dy * dy + dz * dz; }

        public static float ToRadians(float degrees) { return degrees * (PI / 180); }
        public static float ToDegrees(float radians) { return radians * (180 / PI); }
        /// <summary>
        /// Mathf.Round sends a value ending in .5 to the even integer.
        /// </summary>
        public static float RoundToDegrees(float radians) { return Mathf.Round(ToDegrees(radians)); }
        public static float SinDeg(float d) { return Mathf.Sin(ToRadians(d)); }
        public static float CosDeg(float d) { return Mathf.Cos(ToRadians(d)); }
        public static float TanDeg(float d) { return Mathf.Tan(ToRadians(d)); }
        public static float ATanDeg(float v) { return ToDegrees(Mathf.Atan(v)); }
        /// <summary>
        /// Atan2 uses the signs of both y and x, so the result covers -180 to 180 degrees, while
        /// ATanDeg(v) covers only -90 to 90.
        /// </summary>
        public static float ATanDeg(float y, float x) { return ToDegrees(Mathf.Atan2(y, x)); }
        public static float Atan2F(float y, float x) { return Mathf.Atan2(y, x); }

        /// <summary>
        /// Trace for (0, 15, 10): min(0,15) is 0, max(0,15) is 15, min(15,10) is 10, and max(0,10)
        /// gives 10; for (5, 0, 10) it gives 5.
        /// </summary>
        public static int Clamp(int a, int b, int c) { return Math.Max(Math.Min(a, b), Math.Min(Math.Max(a, b), c)); }
        public static float Clamp(float a, float b, float c) { return Math.Max(Math.Min(a, b), Math.Min(Math.Max(a, b), c)); }

        /// <summary>
        /// With no arguments vs is an empty array, and LINQ Min or Max throws
        /// InvalidOperationException.
        /// </summary>
        public static int Min(params int[] vs) { return vs.Min(); }
        public static float Min(params float[] vs) { return vs.Min(); }
        public static int Max(params int[] vs) { return vs.Max(); }
        public static float Max(params float[] vs) { return vs.Max(); }
    }
}
