/*
 * A mutable list of V2 points that serves two purposes: as a complex sample buffer and as a
 * polyline or sampled curve. FFT and IFFT run an in-place radix-2 transform, treating x as the
 * real part and y as the imaginary part. The remaining members query the list as a polyline: the
 * nearest distance, a point at an arc length, interpolation along an axis, the highest y at an x,
 * and bounds. They build on V2's segment distance and interpolation helpers. GetMaxX and GetMinX
 * may reverse the list in place, so element order can change after those calls. The operators and
 * Clamp return new lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorriMex {
    public class V2s : List< V2 > {
        public V2s() {
        }

        public V2s( params V2[] ps ) {
            foreach ( var p in ps ) {
                Add( p );
            }
        }

        public V2s( params float[] ps ) {
            // Consumes the values in (x, y) pairs. An odd count makes ps[i + 1] throw
            // IndexOutOfRangeException.
            for ( var i = 0; i < ps.Length; i += 2 ) {
                Add( new V2( ps[ i ], ps[ i + 1 ] ) );
            }
        }

        public void FFT() {
            Four1( 1 );
        }

        public void IFFT() {
            Four1( -1 );
        }

        public void Swap( int i, int j ) {
            var t = this[ i ];
            this[ i ] = this[ j ];
            this[ j ] = t;
        }

        /// <summary>
        /// iSign is the sign of the exponent: 1 is forward and −1 is inverse. The reordering and
        /// butterflies assume Count is a power of two.
        /// </summary>
        private void Four1( int iSign ) {
            int xN = Count, i, j;
            i = j = 0;
            // This loop puts the elements in bit-reversed index order, swapping each pair once
            // when j > i. For 8 elements it swaps 1↔4 and 3↔6.
            while ( i < xN ) {
                if ( j > i ) {
                    Swap( i, j );
                }
                int m;

                m = xN >> 1;
                while ( m >= 1 && j >= m ) {
                    j -= m;
                    m >>= 1;
                }

                i += 1;
                j += m;
            }

            {
                int n, mmax;
                mmax = 1;
                // Butterfly passes over growing sub-transform sizes. mmax is half the current
                // size.
                while ( xN > mmax ) {
                    n = mmax << 1;
                    var wTemp = iSign * 2 * Mathf.PI / n;
                    // wPpr equals (cos θ − 1, sin θ). The update wP += wP·wPpr therefore rotates
                    // wP by θ each step, without calling sin or cos for every twiddle factor.
                    var wPpr = new V2( -2.0f * (Mathf.Sin( wTemp / 2.0f ).Sqr()), Mathf.Sin( wTemp ) );
                    var wP = V2.XAxis;
                    for ( int ii = 0; ii < mmax; ii++ ) {
                        for ( int jj = ii; jj < xN; jj += n ) {
                            // Butterfly: with temp = wP·x[j], x[j] becomes x[jj] − temp and x[jj]
                            // becomes x[jj] + temp.
                            j = jj + mmax;
                            var temp = wP.ComplexMultiply( this[ j ] );
                            this[ j ] = this[ jj ] - temp;
                            this[ jj ] += temp;
                        }
                        wP += wP.ComplexMultiply( wPpr );
                    }

                    mmax = n;
                }
            }

            if ( iSign == -1 ) {
                // The inverse transform is scaled by 1/N, so IFFT after FFT returns the original
                // samples.
                for ( i = 0; i < xN; i++ ) {
                    this[ i ] /= xN;
                }
            }
        }

        public float Distance( V2 p ) {
            if ( Count == 0 ) {
                return 0;
            }

            // The first point is included so a one-point list reports its distance to that point.
            // Each later point adds its segment's squared distance, and the smallest is kept.
            var d2 = p.Distance2( this[ 0 ] );
            for ( var i = 1; i < Count; i++ ) {
                d2 = Math.Min( d2, p.LineSegDist2( this[ i - 1 ], this[ i ] ) );
            }
            if ( d2 == 0 ) {
                return 0;
            }

            return d2.Sqrt();
        }

        public V2 GetDepthLocation( float depth ) {
            int i;
            return GetDepthLocation( depth, out i );
        }

        /// <summary>
        /// Walks along the polyline by arc length. Example: with points (0,0), (3,0), (3,4) and
        /// depth 5, the first segment uses 3 of it, and the remaining 2 falls halfway along the
        /// second segment, giving (3, 2).
        /// </summary>
        public V2 GetDepthLocation( float depth, out int index ) {
            index = 0;
            var n = Count;
            if ( n == 0 ) {
                return V2.zero;
            }
            if ( n == 1 ) {
                return this[ 0 ];
            }
            var f = this[ index ].Distance( this[ index + 1 ] );
            while ( index < n - 1 ) {
                f = this[ index ].Distance( this[ index + 1 ] );
                if ( depth < f ) {
                    break;
                }
                depth -= f;
                index++;
            }
            V2 res;
            // A depth beyond the total length, or a zero-length final segment, returns the last
            // point with index n − 1. A negative depth extrapolates backwards along the first
            // segment.
            if ( f > 0 && index < n - 1 ) {
                res = (this[ index + 1 ] - this[ index ]) * ( depth / f ) + this[ index ];
            }
            else {
                index = n - 1;
                res = this[ Count - 1 ];
            }
            return res;
        }

        public float GetMaxDepth() {
            float depth = 0;
            for ( var i = 1; i < Count; i++ ) {
                depth += this[ i ].Distance( this[ i - 1 ] );
            }
            return depth;
        }

        public V2 GetXLocation( float x ) {
            int i;
            return GetXLocation( x, out i );
        }

        public V2 GetXLocation( float x, out int index ) {
            return GetXYLocation( x, 0, out index );
        }

        public V2 GetYLocation( float y ) {
            int i;
            return GetYLocation( y, out i );
        }

        public V2 GetYLocation( float y, out int index ) {
            return GetXYLocation( y, 1, out index );
        }

        /// <summary>
        /// axis 0 interpolates on x and axis 1 on y. The first two points decide whether the curve
        /// rises or falls along that axis. Example: with x values 0, 2, 4 and xy = 3, the search
        /// stops at index 1 and returns the midpoint of the second segment.
        /// </summary>
        public V2 GetXYLocation( float xy, int axis, out int index ) {
            index = 0;
            var n = Count;
            if ( n == 0 ) {
                return V2.zero;
            }
            if ( n == 1 ) {
                return this[ 0 ];
            }
            var ascending = this[ 0 ][ axis ] <= this[ 1 ][ axis ];
            var f = this[ index + 1 ][ axis ];
            while ( index < n - 1 ) {
                f = this[ index + 1 ][ axis ];
                if ( ascending && xy < f ) {
                    break;
                }
                if ( !ascending && xy > f ) {
                    break;
                }
                index++;
            }
            V2 res;
            if ( index < 0 ) {
                index = 0;
                res = this[ 0 ];
            }
            else if ( index >= Count - 1 ) {
                index = n - 1;
                res = this[ Count - 1 ];
            }
            else {
                var fDiff = this[ index + 1 ][ axis ] - this[ index ][ axis ];
                // The fraction is taken only when the segment runs in the detected direction. A
                // value beyond the last point, or a segment running against that direction,
                // returns the last point with index n − 1. A value before the first point
                // extrapolates from the first segment.
                if ( ( ascending && fDiff > 0 && index < n - 1 ) || ( !ascending && fDiff < 0 && index < n - 1 ) ) {
                    res = (this[ index + 1 ] - this[ index ]) * ((xy - this[ index ][ axis ]) / fDiff) + this[ index ];
                }
                else {
                    index = n - 1;
                    res = this[ Count - 1 ];
                }
            }
            return res;
        }

        public V2 Max {
            // The bounding corner is built per axis, so x and y may come from different points. An
            // empty list gives zero.
            get {
                if ( Count == 0 ) {
                    return V2.zero;
                }
                var r = this[ 0 ];
                foreach ( var t in this ) {
                    r = r.ClampMax( t );
				}
                return r;
            }
        }

        public V2 Min {
            get {
                if ( Count == 0 ) {
                    return V2.zero;
                }
                var r = this[ 0 ];
                foreach ( var t in this ) {
                    r = r.ClampMin( t );
				}
                return r;
            }
        }

        /// <summary>
        /// Scans every segment that spans x in either direction and interpolates y on it, feeding
        /// each candidate to RMath.SetMax on res. A vertical segment contributes its higher end.
        /// When no segment spans x, NegativeInfinity is returned.
        /// </summary>
        public float GetHighestY( float x ) {
            float res = float.NegativeInfinity;
            for ( var i = 0; i < Count - 1; i++ ) {
                if ( this[ i ].v.x >= x && this[ i + 1 ].v.x <= x || this[ i ].v.x <= x && this[ i + 1 ].v.x >= x ) {
                    if ( this[ i ].v.x == this[ i + 1 ].v.x ) {
                        RMath.SetMax( ref res, Math.Max( this[ i ].v.y, this[ i + 1 ].v.y ) );
                    }
                    else {
                        RMath.SetMax( ref res, this[ i ].v.y + (x - this[ i ].v.x) * (this[ i + 1 ].v.y - this[ i ].v.y) / (this[ i + 1 ].v.x - this[ i ].v.x) );
                    }
                }
            }
            return res;
        }

        public RMinMax GetMinMax() {
            var mm = new RMinMax();
            // An empty or one-point list has no extent, so a fixed box from (−10, −2) to (10, 8)
            // is used, shifted by the point when there is one.
            if ( Count == 0 ) {
                mm = new RMinMax {
                    Min = new V3 { x = -10, y = -2, z = 0 },
                    Max = new V3 { x = 10, y = 8, z = 0 }
                };
            } else if ( Count == 1 ) {
                mm = new RMinMax {
                    Min = this[ 0 ].ToV3XY + new V3 { x = -10, y = -2, z = 0 },
                    Max = this[ 0 ].ToV3XY + new V3 { x = 10, y = 8, z = 0 }
                };
            }
            else {
                mm.Init();
                foreach ( var t in this ) {
                    var v = t.ToV3XY;
                    v.ClampMinMax( ref mm.Min, ref mm.Max );
                }
            }
            return mm;
        }

        /// <summary>
        /// Expects points ordered by increasing x. Beyond the last point, the last segment is
        /// extrapolated. Example: for (0,0), (2,4), (4,0) and x = 3, the second segment gives 2.
        /// Equal x on a chosen segment divides by zero.
        /// </summary>
        public float GetY( float x ) {
            if ( Count == 0 ) {
                return 0;
            }
            var s = this[ 0 ];
            if ( Count == 1 ) {
                return s.v.y;
            }

            for ( var i = 0; i < Count - 1; i++ ) {
                var n = this[ i + 1 ];
                if ( x < n.v.x || i == Count - 2 ) {
                    return (x - s.v.x) / (n.v.x - s.v.x) * (n.v.y - s.v.y) + s.v.y;
                }
                s = n;
            }

            return 0;
        }

        public float GetMaxX( float y ) {
            int i;
            return GetMaxX( y, out i );
        }

        public float GetMaxX( float y, out int index ) {
            var r = 0.0f;
            index = 0;
            if ( Count == 0 ) {
                return float.NegativeInfinity;
            }
            var e = this[ 0 ];
            if ( Count == 1 ) {
                return e.v.x;
            }
            var s = this[ Count - 1 ];
            // Reorders the list in place so that x increases from start to end. This change
            // persists for every later caller.
            if ( s.v.x < e.v.x ) {
                Reverse();
                e = this[ 0 ];
                s = this[ Count - 1 ];
            }
            // A y outside the range of the first and last points clamps to the matching end point.
            if ( y <= e.v.y ) {
                index = 0;
                return e.v.x;
            }
            if ( y >= s.v.y ) {
                index = Count - 1;
                return s.v.x;
            }
            // Scans segments from the end backwards, so the crossing nearest the end wins.
            // Example: for (0,0), (1,2), (2,0), (3,2) and y = 1 the result is 2.5, while GetMinX
            // returns 0.5.
            for ( var i = Count - 2; i >= 0; i-- ) {
                index = i;
                e = this[ i ];
                if ( e.v.y <= y && y < s.v.y || e.v.y >= y && y > s.v.y ) {
                    return (y - e.v.y) / (s.v.y - e.v.y) * (s.v.x - e.v.x) + e.v.x;
                }
                s = e;
            }
            // Reached only when no segment brackets y. In that case the result is 0 and index is
            // 0.
            return r;
        }

        public float GetMinX( float y ) {
            int i;
            return GetMinX( y, out i );
        }

        public float GetMinX( float y, out int index ) {
            var r = 0.0f;
            index = 0;
            if ( Count == 0 ) {
                return float.PositiveInfinity;
            }
            var e = this[ 0 ];
            if ( Count == 1 ) {
                return e.v.x;
            }
            var s = this[ Count - 1 ];
            if ( s.v.x < e.v.x ) {
                Reverse();
                e = this[ 0 ];
                s = this[ Count - 1 ];
            }
            if ( y <= e.v.y ) {
                index = 0;
                return e.v.x;
            }
            if ( y >= s.v.y ) {
                index = Count - 1;
                return s.v.x;
            }
            // Scans forward, so the first crossing from the start wins. index is the end of that
            // segment.
            for ( var i = 1; i < Count; i++ ) {
                index = i;
                s = this[ i ];
                if ( e.v.y <= y && y < s.v.y || e.v.y >= y && y > s.v.y ) {
                    return (y - e.v.y) / (s.v.y - e.v.y) * (s.v.x - e.v.x) + e.v.x;
				}
                e = s;
            }
            return r;
        }

        public V2 Sum() {
            var r = V2.zero;
            foreach ( var t in this ) {
                r += t;
			}
            return r;
        }

        public V2 Average() {
            // Uses V2 / float division, so the empty-list guard is what prevents dividing by a
            // zero count.
            return Count == 0 ? V2.zero : Sum() / Count;
        }

        public V2s Clamp( float min, float max ) {
            var r = new V2s();
            foreach ( var t in this ) {
                r.Add( t.Clamp( min, max ) );
            }
            return r;
        }

        // ReSharper disable InconsistentNaming
        public string ToString( string format ) {
            var r = Count == 0 ? string.Empty : this[ 0 ].ToString( format );
            for ( var i = 1; i < Count; i++ ) {
                r = r.Append( "," + this[ i ].ToString( format, "~" ) );
            }
            return r;
        }

        public string ToString_Short( string format ) {
            // Elements are joined by commas and components by "~". A point whose components are
            // equal prints as a single number.
            var r = Count == 0 ? string.Empty : this[ 0 ].ToString_Short( format, "~" );
            for ( var i = 1; i < Count; i++ ) {
                r = r.Append( "," + this[ i ].ToString_Short( format, "~" ) );
            }
            return r;
        }
        // ReSharper restore InconsistentNaming

        public static V2s operator /( V2s a, float b ) {
            // Builds a new list and leaves a unchanged. Dividing by 0 turns every point into zero,
            // following V2's division rule.
            var r = new V2s();
            foreach ( var t in a ) {
                r.Add( t / b );
            }
            return r;
        }

        public static V2s operator *( V2s a, float b ) {
            var r = new V2s();
            foreach ( var t in a ) {
                r.Add( t * b );
            }
            return r;
        }
    }
}
