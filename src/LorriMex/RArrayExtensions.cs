/*
 * Extension methods on arrays for joining into a string, swapping, resizing, reversing, copying,
 * filling, wrapped 2D indexing, min/max search, indexed enumeration, squared distance and median.
 * The sizing helpers hand back either the array they were given or a new one, so callers must
 * assign the result back, as in a = a.SetLength( n ). SetMin and SetMax update a ref bound and
 * report whether it moved. IndexOfMin and IndexOfMax use them through the indexed ForEach.
 */
using System;
using System.Linq;
using System.Text;

namespace LorriMex {
	public static class RArrayExtensions {
	
		//
		// TO STRING
		//
		public static string ToStr<T>( this T[] a ) {
			// Appends each non-null element's ToString with no separator and skips nulls, so { 1,
			// null, "ab" } gives "1ab".
			var s = new StringBuilder();
			for ( int i=0; i<a.Length; i++ )
				if ( a[i] != null ) s.Append( a[i].ToString() );
			return s.ToString();
		}

		//
		// SWAP
		//
		public static void Swap<T>( this T[] a, int i, int j ) { var t = a[i]; a[i] = a[j]; a[j] = t; }

		//
		// RESIZING
		//
		public static T[] Resize<T>( this T[] a, int len ) {
			// Unlike SetLength, Resize keeps contents: it returns the same instance when the
			// length already matches, and otherwise copies the first RMath.Min( t.Length, len )
			// elements, leaving the rest at default( T ).
			if ( a == null ) return new T[len];
			if ( a.Length != len ) {
				var t = a;
				a    = new T[len];
				Array.Copy( t, a, RMath.Min( t.Length, len ) );
			}
			return a;
		}

		/// <summary>
		/// Throws the contents away whenever the length differs, so use it for scratch buffers that
		/// are refilled anyway; w=4, h=3 asks for 12 elements.
		/// </summary>
		public static T[] SetLength<T>( this T[] a, int w, int h ) {
			var l = w*h;
			if ( a == null || a.Length != l ) return new T[l];
			return a;
		}

		public static T[] SetLength<T>( this T[] a, int len ) {
			if ( a == null || a.Length != len ) return new T[len];
			return a;
		}

		public static T[,] SetLength<T>( this T[,] a, int n, int m ) {
			if ( a == null || a.GetLength( 0 ) != n || a.GetLength( 1 ) != m ) return new T[n,m];
			return a;
		}

		public static T[][] SetLength<T>( this T[][] a, int n, int m ) {
			var ok = a != null && a.Length == n;
			// The loop has an empty body: the condition stops at the first row whose length is not
			// m, and ok keeps the result of the last row it checked; any mismatch rebuilds every
			// row.
			for ( int i=0; ok && i<n; ok = a[i].Length == m, i++ );
			if ( !ok ) { 
				a = new T[n][];
				for ( int i=0; i<n; i++ ) a[i] = new T[m];
			}
			return a;
		}

		//
		// REVERSE
		//
		public static T[] Reverse<T>( this T[] a ) { 
			var n   = a.Length ; 
			var val = new T[n];
			for ( int i=0; i<n; i++ ) val[n-i-1] = a[i];
			return val;
		}

		//
		// COPY
		//
		public static T[] Copy<T>( this T[] a ) { if ( a != null ) a = a.Clone() as T[]; return a; }

		//
		// SET VALUES
		//
		public static void SetValuesTo<T>( this T[] a, T x ) { a.ForEach( (v,i) => a[i] = x ); }
		/// <summary>
		/// Wraps col and row once, so col=-1 with w=5 reads column 4; the index is row-major, col +
		/// row*w, and values below -w still come out negative after %.
		/// </summary>
		public static T    I2<T>( this T[]   a, int col, int row, int w, int h         ) { col = (col+w)%w; row = (row+h)%h; return a[col + row*w]; }
		public static void I2<T>( this T[]   a, int col, int row, int w, int h, T v ) { col = (col+w)%w; row = (row+h)%h; a[col + row*w] = v; }
		public static void SetValuesTo<T>( this T[,] a, T x ) { int w = a.GetLength( 0 ), h = a.GetLength( 1 ); for ( int i=0; i<w; i++ ) for ( int j=0; j<h; j++ ) a[i,j] = x; }

		//
		// SET SIZE
		//
		public static T[,] SetSize<T>( this T[,] a, int w, int h ) { if ( a == null || a.GetLength( 0 ) != w || a.GetLength( 1 ) != h ) a = new T[w,h]; return a; }
		/// <summary>
		/// Unlike the jagged SetLength, this keeps rows that already have length h and only
		/// replaces null or wrong-length rows; for a jagged array GetLength( 0 ) equals Length.
		/// </summary>
		public static T[][] SetSize<T>( this T[][] a, int w, int h ) {
			if ( a == null || a.GetLength( 0 ) != w ) a = new T[w][];
			for ( int i=0; i<w; i++ ) if ( a[i] == null || a[i].Length != h ) a[i] = new T[h];
			return a;
		}

		//
		// SET MIN MAX
		//
		public static bool SetMin<T>( this T a, ref T min ) where T : IComparable<T> { if ( a.CompareTo( min ) < 0 ) { min = a; return true; } return false; }
		public static bool SetMax<T>( this T a, ref T max ) where T : IComparable<T> { if ( a.CompareTo( max ) > 0 ) { max = a; return true; } return false; }
		/// <summary>
		/// Two independent checks, so a single value can move both bounds, such as the first value
		/// after min=+inf and max=-inf.
		/// </summary>
		public static void SetMinMax<T>( this T a, ref T min, ref T max ) where T : IComparable<T> { if ( a.CompareTo( min ) < 0 ) min = a; if ( a.CompareTo( max ) > 0 ) max = a; }

		//
		// MIN MAX
		//
		public static int IndexOfMin<T>( this T[] a ) where T : IComparable<T> { T minV; return a.IndexOfMin( out minV ); }
		/// <summary>
		/// SetMin only replaces on strictly smaller values, so ties keep the first index; an empty
		/// array throws IndexOutOfRangeException at a[0].
		/// </summary>
		public static int IndexOfMin<T>( this T[] a, out T minV ) where T : IComparable<T> {
			int minI = 0;
			T   minT = a[0];
			a.ForEach( (b,i) => { minI = b.SetMin( ref minT ) ? i : minI; } );
			minV = minT;
			return minI;
		}

		public static int IndexOfMax<T>( this T[] a ) where T : IComparable<T> { T maxV; return IndexOfMax( a, out maxV ); }
		public static int IndexOfMax<T>( this T[] a, out T maxV ) where T : IComparable<T> {
			int maxI = 0;
			T maxT = a[0];
			a.ForEach( (b,i) => { maxI = b.SetMax( ref maxT ) ? i : maxI; } );
			maxV = maxT;
			return maxI;
		}

		//
		// FOREACH
		//
		public static void ForEach<T>( this System.Collections.Generic.IEnumerable<T> enumeration, Action<T> action ) {
			foreach ( var element in enumeration ) {
				action( element );
			}
		}

		/// <summary>
		/// Passes a running zero-based index with each element and returns how many elements were
		/// visited.
		/// </summary>
		public static int ForEach<T>( this System.Collections.Generic.IEnumerable<T> list, Action<T,int> action ) {
			if ( action == null ) throw new ArgumentNullException( "action" );
			int i = 0;
			foreach ( var element in list ) action( element, i++ );
			return i;
		}

		//
		// DISTANCE
		//
		public static float Distance ( this float[] a, float[] b ) { return RMathExtensions.Sqrt( Distance2( a, b ) ); }
		/// <summary>
		/// Walks a and indexes b in step: extra elements of b are ignored, and a b shorter than a
		/// throws. { 1, 2 } and { 4, 6 } give 9+16 = 25.
		/// </summary>
		public static float Distance2( this float[] a, float[] b ) { return a.Select( (p,i) => (p-b[i]).Sqr() ).Sum(); }
		public static double Distance2( this double[] a, double[] b ) { return a.Select( (p,i) => (p-b[i]).Sqr() ).Sum(); }
 
		//
		// MEDIAN
		//
		public static float Median( this float[] a ) {
			// Even counts average the two middle values: { 4, 1, 3, 2 } sorts to 1,2,3,4 with
			// midi=2, giving (3+2)/2 = 2.5. An empty array throws ArgumentOutOfRangeException from
			// ElementAt.
			var o = a.OrderBy( v => v );
			var count = a.Length;
			int midi = count / 2;
			return count % 2 == 0 ? ( o.ElementAt( midi ) + o.ElementAt( midi-1 ) ) / 2 : o.ElementAt( midi );
		}
	}
}
