/*
 * Numeric extension methods built on Unity's Mathf and System.Math: range tests, variadic min/max,
 * bilinear sampling and mirroring of float[,] grids, rounding to multiples, trigonometry in
 * degrees, clamping, tolerant equality, exponent shortcuts and sentinel "empty" values. Both
 * Interpolate overloads first map a position into grid index space, then use the same four-corner
 * blend. The grid methods treat dimension 0 as x and dimension 1 as y.
 */
using System;
using System.Linq;
using UnityEngine;

namespace LorriMex {
	public static class RMathExtensions {

		//
		// RANGE
		//
		public static bool InRange( this int a, int min, int max ) { return a >= min && !( a > max ); }

		//
		// MIN
		//
		public static int Min( this int a, params int[] vs ) { return Mathf.Min( a, vs.Min() ); }
		/// <summary>
		/// vs.Min() throws InvalidOperationException on an empty params list, so at least one value
		/// after a is needed; the same holds for every variadic Max.
		/// </summary>
		public static float Min( this float a, params float[] vs ) { return Mathf.Min( a, vs.Min() ); }

		//
		// MAX
		//
		public static int Max( this int a, params int[] vs ) { return Mathf.Max( a, vs.Max() ); }
		public static float Max( this float a, params float[] vs ) { return Mathf.Max( a, vs.Max() ); }
		public static double Max( this double a, params double[] vs ) { return Math.Max( a, vs.Max() ); }

		//
		// MIN-MAX, INTERPOLATION
		//
		public static float Min( this float[,] vs ) {
			// Starts at +Infinity so any finite cell replaces it, and an empty grid returns
			// +Infinity; Max mirrors this with -Infinity.
			float min = Mathf.Infinity;
			foreach ( var v in vs ) v.SetMin( ref min );
			return min;
		}
		public static float Max( this float[,] vs ) {
			float max = -Mathf.Infinity;
			foreach ( var v in vs ) v.SetMax( ref max );
			return max;
		}

		public static float V( this float[,] vs, V2i i ) { return vs[i.x, i.y]; }

		/// <summary>
		/// Bilinear sample of grid vs at index i of an iN grid; i=(2,2), iN=(5,5), n=(4,4) gives
		/// p=(1.5,1.5). Scaling by n-1 maps the last index exactly onto the last cell.
		/// </summary>
		public static float Interpolate( this float[,] vs, V2i i, V2i iN ) {
			var n = new V2i( vs.GetLength( 0 ), vs.GetLength( 1 ) );
			var p = (V2)i / (iN - 1) * (n - 1);
			var f = p.Frac;
			// Each corner index is limited with Min( n - 1 ), so sampling on the last row or
			// column repeats that edge; in the summary's example p=(1.5,1.5) gives p0=(1,1) and
			// p3=(2,2).
			var p0 = p.Floor.Min( n - 1 );
			var p1 = ( p0 + V2i.XAxis ).Min( n - 1 );
			var p2 = ( p0 + V2i.YAxis ).Min( n - 1 );
			var p3 = ( p0 + 1 ).Min( n - 1 );
			// http://devmag.org.za/2011/04/05/bicubic-texture-filtering-in-glsl/
			float v0 = vs.V( p0 );
			float v1 = vs.V( p1 );
			float v2 = vs.V( p2 );
			float v3 = vs.V( p3 );
			// Blends along x on the lower and upper rows, then along y: with corners 0,2,4,6 and
			// f=(0.5,0.5), mixX01=1, mixX23=5, result 3.
			float mixX01 = ( v1 - v0 )*f.x + v0;
			float mixX23 = ( v3 - v2 )*f.x + v2;
			return ( mixX23 - mixX01 )*f.y + mixX01;
		}

		public static void Swap( this float[,] a, int i1, int j1, int i2, int j2 ) {
			float t = a[i1, j1];
			a[i1, j1] = a[i2, j2];
			a[i2, j2] = t;
		}

		public static void MirrorX( this float[,] a ) {
			// Swaps column i with column n.x-i-1 for i below n.x/2, so width 5 swaps 0 with 4 and
			// 1 with 3, and an odd middle column stays put; MirrorY does the same across dimension
			// 1.
			var n = new V2i( a.GetLength( 0 ), a.GetLength( 1 ) );
			var _n = n/2;
			for ( int j=0; j<n.y; ++j )
				for ( int i=0; i<_n.x; ++i )
					a.Swap( i, j, n.x-i-1, j );
		}

		public static void MirrorY( this float[,] a ) {
			var n = new V2i( a.GetLength( 0 ), a.GetLength( 1 ) );
			var _n = n/2;
			for ( int j=0; j<_n.y; ++j )
				for ( int i=0; i<n.x; ++i )
					a.Swap( i, j, i, n.y-j-1 );
		}

		/// <summary>
		/// Doing both flips reverses both axes, which is a 180-degree turn of the grid.
		/// </summary>
		public static void Mirror( this float[,] a ) { a.MirrorX(); a.MirrorY(); }

		public static float Interpolate( this float[,] vs, V2 p, V2 p0, V2 p1, bool debug=false ) {
			var n = new V2i( vs.GetLength( 0 ), vs.GetLength( 1 ) );
			// Maps p from the box [p0,p1] onto indices 0..n-1: with p0=(0,0), p1=(10,10) and
			// n=(3,3), p=(2.5,2.5) becomes (0.5,0.5), blending cells (0,0),(1,0),(0,1),(1,1) half
			// each.
			p = (p - p0) / (p1 - p0) * (n-1);
			var f = p.Frac;
			var v0 = p.Floor.Min( n - 1 );
			var v1 = (v0 + V2i.XAxis).Min( n - 1 );
			var v2 = (v0 + V2i.YAxis).Min( n - 1 );
			var v3 = (v0 + 1).Min( n - 1 );
			if ( debug ) RBase.W( new { p }, new { v0 }, new { v1 }, new { v2 }, new { v3 } );
			// http://devmag.org.za/2011/04/05/bicubic-texture-filtering-in-glsl/
			float f0 = vs.V( v0 );
			float f1 = vs.V( v1 );
			float f2 = vs.V( v2 );
			float f3 = vs.V( v3 );
			float fx01 = (f1 - f0)*f.x + f0;
			float fx23 = (f3 - f2)*f.x + f2;
			return (fx23 - fx01)*f.y + fx01;
		}

		//
		// BASIC FUNCTIONAL
		//
		public static int      Sqr( this int   a ) { return a*a; }
		public static float    Sqr( this float a ) { return a*a; }
		public static double   Sqr( this double a ) { return a*a; }
		/// <summary>
		/// Hypotenuse length, not a difference: 3 and 4 give 5.
		/// </summary>
		public static float    Dist( this float a, float b ) { return (a*a+b*b).Sqrt(); }
		public static float    Exp( this float a ) { return Mathf.Exp( a ); }
		public static float    Abs( this float a ) { return Mathf.Abs( a ); }
		public static int      Abs( this int   a ) { return Mathf.Abs( a ); }
		public static float    Cube( this float a ) { return a*a*a; }
		/// <summary>
		/// Returns 0 for zero or negative input instead of NaN, and the double and int overloads do
		/// the same.
		/// </summary>
		public static float    Sqrt( this float a ) { return a <= 0 ? 0 : Mathf.Sqrt( a ); }
		public static double   Sqrt( this double a ) { return a <= 0 ? 0 : Math.Sqrt( a ); }
		public static float    Sqrt( this int a ) { return a <= 0 ? 0 : Mathf.Sqrt( a ); }
		public static int      Round( this double a ) { return RMath.Round( a ); }
		public static int      Round( this float a ) { return Mathf.RoundToInt( a ); }
		/// <summary>
		/// Rounds to the nearest multiple: 17 with nearest 5 is RoundToInt( 3.4 )*5 = 15. A nearest
		/// of 0 falls back to plain rounding instead of dividing by zero.
		/// </summary>
		public static int      Round( this float a, int nearest ) { return nearest == 0 ? Mathf.RoundToInt( a ) : Mathf.RoundToInt( a / nearest ) * nearest; }
		/// <summary>
		/// 0.37 to the nearest 0.25 is Round( 1.48 ) = 1, times 0.25 = 0.25.
		/// </summary>
		public static float    Round( this float a, float nearest ) { return nearest == 0 ? a.Round() : (a / nearest).Round() * nearest; }
		/// <summary>
		/// Goes through the int Round and then widens, so results are limited to the int range.
		/// </summary>
		public static long     RoundL( this float a ) { return a.Round(); }
		public static int      Ceil( this float a ) { return Mathf.CeilToInt( a ); }
		public static int      ceil( this double a ) { return (int)Math.Ceiling( a ); }
		/// <summary>
		/// Rounds up to a multiple: 17 with nearest 5 is CeilToInt( 3.4 )*5 = 20.
		/// </summary>
		public static int      Ceil( this float a, int nearest ) { return nearest == 0 ? Mathf.CeilToInt( a ) : Mathf.CeilToInt( a / nearest ) * nearest; }
		public static float    Ceil( this float a, float nearest ) { return nearest == 0 ? a.Ceil() : (a / nearest).Ceil() * nearest; }
		public static int      Floor( this float a ) { return Mathf.FloorToInt( a ); }
		/// <summary>
		/// Floors toward negative infinity: -3 with nearest 5 is FloorToInt( -0.6 )*5 = -5.
		/// </summary>
		public static int      Floor( this float a, int nearest ) { return Mathf.FloorToInt( a / nearest ) * nearest; }
		public static long     FloorL( this double a ) { return (long)Math.Floor( a ); }
		/// <summary>
		/// Subtracts the floor, so negative inputs give a positive fraction: -1.25 gives 0.75.
		/// </summary>
		public static float    Frac( this float a ) { return a - Mathf.FloorToInt( a ); }

		public static float ToDeg( this float radians ) { return radians * Mathf.Rad2Deg; }
		public static float ToRad( this float degrees ) { return degrees * Mathf.Deg2Rad; }
		public static double toRad( this double degrees ) { return degrees * RMath.deg2Rad; }
		/// <summary>
		/// Sets the rotation relative to the parent, not the world rotation.
		/// </summary>
		public static void EulerAnglesInDegrees( this Transform t, float x, float y, float z ) { t.localRotation = Quaternion.Euler( x, y, z ); }

		//
		// TRIGONOMETRIC
		//
		public static float Lerp( this float v1, float v2, float v ) { return (v2-v1)*v + v1; }

		public static void SinCos( this float angle, out float s, out float c ) { s = Mathf.Sin( angle ); c = Mathf.Cos( angle ); }

		// sin
		public static float  Sin( this float angle ) { return Mathf.Sin( angle ); }
		public static double sin( this double angle ) { return Math.Sin( angle ); }
		public static double cosh( this double angle ) { return Math.Cosh( angle ); }
		public static double sinh( this double angle ) { return Math.Sinh( angle ); }
		public static double asin( this double angle ) { return Math.Asin( angle ); }
		public static double acos( this double angle ) { return Math.Acos( angle ); }
		public static double atan( this double angle ) { return Math.Atan( angle ); }
		public static float  ASin( this float angle ) { return Mathf.Asin( angle ); }
		public static float  SinDeg( this float angle ) { return ( (angle).ToRad() ).Sin(); }
		/// <summary>
		/// Returns the square of the sine: 30 degrees gives 0.25.
		/// </summary>
		public static float  Sin2Deg( this float angle ) { return ( (angle).ToRad() ).Sin().Sqr(); }
		/// <summary>
		/// Takes a sine ratio and returns degrees: 0.5 gives 30.
		/// </summary>
		public static float  ASinDeg( this float d ) { return d.ASin().ToDeg(); }

		// cos
		public static float  Cos( this float angle ) { return Mathf.Cos( angle ); }
		public static double cos( this double angle ) { return Math.Cos( angle ); }
		public static float  ACos( this float angle ) { return Mathf.Acos( angle ); }
		public static float  CosDeg( this float angle ) { return ( angle.ToRad() ).Cos(); }
		public static double cosDeg( this double angle ) { return ( angle.toRad() ).cos(); }
		public static float  ACosDeg( this float d ) { return d.ACos().ToDeg(); }

		// tan
		public static float  Tan( this float angle ) { return Mathf.Tan( angle ); }
		public static float  ATan( this float angle ) { return Mathf.Atan( angle ); }
		public static float  TanDeg( this float angle ) { return ( angle.ToRad() ).Tan(); }
		public static float  ATanDeg( this float d ) { return d.ATan().ToDeg(); }

		//
		// NUMERIC
		//
		public static int    Clamp( this int   val, int   min, int   max ) { return val < min ? min : val > max ? max : val; }
		/// <summary>
		/// The min test comes first, so when min &gt; max every value below min returns min.
		/// </summary>
		public static uint   Clamp( this uint  val, uint  min, uint  max ) { return val < min ? min : val > max ? max : val; }
		public static float  Clamp( this float val, float min, float max ) { return val < min ? min : val > max ? max : val; }
		public static double Clamp( this double val, double min, double max ) { return val < min ? min : val > max ? max : val; }

		/// <summary>
		/// True if any listed value is within 1e-6 of a; an empty list gives false.
		/// </summary>
		public static bool AboutEqualsOneValue( this float a, params float[] vs ) { foreach ( var b in vs ) if ( a.AboutEqual( b ) ) return true; return false; }
		public static bool AboutEqual( this float a, float b ) { return a.AboutEqual( b, 1e-6f ); }
		/// <summary>
		/// Uses an absolute, strict bound, so a difference of exactly eps does not count as equal,
		/// whatever the size of a and b.
		/// </summary>
		public static bool AboutEqual( this float a, float b, float eps ) { return Mathf.Abs( a-b ) < eps; }

		/// <summary>
		/// Exponents from -3 to 3 are multiplied out directly; a zero base with a negative exponent
		/// returns positive infinity rather than dividing by zero.
		/// </summary>
		public static double Pow( this double a, int b ) { 
			switch ( b ) { 
				case -3	 : return (a==0 ? Mathf.Infinity : 1/( a*a*a )); 
				case -2	 : return (a==0 ? Mathf.Infinity : 1/( a*a )); 
				case -1	 : return (a==0 ? Mathf.Infinity : 1/ a); 
				case 0   : return 1; 
				case 1   : return a; 
				case 2	 : return a*a; 
				case 3	 : return a*a*a; 
				default	 : return Math.Pow( a, b ); 
			}
		}
		public static float Pow( this float a, int b ) { 
			switch ( b ) { 
				case -3	 : return (a==0 ? Mathf.Infinity : 1/( a*a*a )); 
				case -2	 : return (a==0 ? Mathf.Infinity : 1/( a*a )); 
				case -1	 : return (a==0 ? Mathf.Infinity : 1/ a); 
				case 0   : return 1; 
				case 1   : return a; 
				case 2	 : return a*a; 
				case 3	 : return a*a*a; 
				default	 : return Mathf.Pow( a, b ); 
			}
		}
		/// <summary>
		/// An integral float exponent goes through the int switch, so (-2)^3.0 yields -8 by direct
		/// multiplication.
		/// </summary>
		public static float Pow( this float a, float b ) { 
			// (-2)^0.5
			if ( b.Frac() == 0 ) return a.Pow( b.Round() );
			if ( a < 0 ) return b > 0 ? -Mathf.Pow( -a, b ) : -1/Mathf.Pow( -a, -b );
			// a^-0.5 is computed as sqrt(a)/a: 4 gives 2/4 = 0.5.
			if ( b == -.5f ) return a.Sqrt() / a;
			if ( b ==  .5f ) return a.Sqrt();
			return Mathf.Pow( a, b ); 
		}

		public static float Ln( this float v ) { return Mathf.Log( v ); }
		public static float Ln( this int v ) { return Mathf.Log( v ); }
		public static float Log10( this float v ) { return Mathf.Log10( v ); }

		public static bool IsPowerOf2( this float v ) { return v > 0 && ( v.Ln()/RMath.LN2 ).Frac() < 1e-6f; } 
		/// <summary>
		/// Rounds the exponent RMath.Ln( v )/RMath.LN2 to the nearest integer and raises 2 to it;
		/// CeilPow2 rounds that exponent up instead.
		/// </summary>
		public static int  RoundPow2( this int   v ) { return Mathf.RoundToInt( Mathf.Pow( 2, Mathf.RoundToInt( RMath.Ln( v )/RMath.LN2 ) ) ); }
		public static int  CeilPow2( this int    v ) { return Mathf.RoundToInt( Mathf.Pow( 2, Mathf.CeilToInt( RMath.Ln( v )/RMath.LN2 ) ) ); }
		public static int  Pow10( this int       v ) { return Mathf.RoundToInt( Mathf.Pow( 10, v ) ); }
		public static float Pow10( this float    v ) { return Mathf.Pow( 10, v ); }
		/// <summary>
		/// A C# int shift uses only the low five bits of the count, so Pow2( 32 ) returns 1.
		/// </summary>
		public static int  Pow2( this int        v ) { return 1<<v; }
		public static float Pow2( this float     v ) { return Mathf.Pow( 2, v ); }
		
		public static float Sign( this float v ) { return Mathf.Sign( v ); }

		public static bool IsEven( this int      i ) { return i % 2 == 0; }
		/// <summary>
		/// Tests != 0 rather than == 1 because -3 % 2 is -1 in C#.
		/// </summary>
		public static bool IsOdd( this int       i ) { return i % 2 != 0; }

		// empty values
		public static bool     IsEmpty( this float    v ) { return float.IsNaN( v ); }
		public static bool     IsEmpty( this double   v ) { return double.IsNaN( v ); }
		public static bool     IsNotEmpty( this float  v ) { return !float.IsNaN( v ); }
		public static bool     IsNotEmpty( this double v ) { return !double.IsNaN( v ); }
		/// <summary>
		/// NaN marks an empty float. Since NaN never equals itself, test with IsEmpty and not with
		/// ==.
		/// </summary>
		public static float    Empty( this float v ) { return float.NaN; }

		/// <summary>
		/// MaxValue is the empty marker for uint and int, and MinValue for DateTime, so a real
		/// MaxValue or MinValue reads as empty.
		/// </summary>
		public static bool     IsEmpty( this uint     v ) { return v == uint.MaxValue; }
		public static uint     Empty( this uint    v ) { return uint.MaxValue; }
		public static bool     IsEmpty( this int     v ) { return v == int.MaxValue; }
		public static int      Empty( this int     v ) { return int.MaxValue; }
		public static bool     IsEmpty( this DateTime v ) { return v == DateTime.MinValue; }
		public static DateTime Empty( this DateTime v ) { return DateTime.MinValue; }

		// range
		public static bool NotOutside( this int v, int min, int max ) { return v >= min && !( v > max ); }
		/// <summary>
		/// Excludes both ends, unlike NotOutside and InRange: 5 with range 0..5 is not Inside but
		/// is NotOutside.
		/// </summary>
		public static bool Inside( this int v, int min, int max ) { return v > min && v < max; }

		// average
		public static float Average( this float v, params float[] a ) { return a.Count() == 0 ? v : (v + a.Sum()) / ( a.Length + 1 ); }

		// is NegativeInfinity
		public static bool IsNegativeInfinity( this float v ) { return float.IsNegativeInfinity( v ); }
	}
}
