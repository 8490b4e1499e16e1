/*
 * A 2D float vector that wraps a Unity Vector2 and adds math on top of it. It covers arithmetic,
 * complex-number operations, rotation, range helpers that read x as a lower bound and y as an
 * upper bound, and segment and line geometry. It also exposes a two-column table interface. NaN in
 * x marks an empty result, which the geometry helpers return when there is no hit. Division
 * helpers map a zero divisor to zero instead of infinity, and equality is exact component
 * comparison. Implicit conversions let a V2 be passed wherever a Unity Vector2 is expected, and
 * the reverse.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace LorriMex {
    // use cus vector for access 
    public struct V2 {
        /// <summary>
        /// Every member reads and writes through this wrapped Vector2. The implicit conversions
        /// near the end hand it straight to Unity and take it back.
        /// </summary>
        public Vector2 v;

        public V2( float x, float y ) {
            v.x = x;
            v.y = y;
        }

        public V2( float val ) {
            v.x = v.y = val;
        }

        public V2( string x, string y ) {
            // Each string is parsed with the ToFloat extension, so parsing rules and failures come
            // from that extension.
            v.x = x.ToFloat();
            v.y = y.ToFloat();
        }

        public static readonly V2 zero = new V2( 0, 0 );
        public static readonly V2 XAxis = new V2( 1, 0 );
        public static readonly V2 YAxis = new V2( 0, 1 );
        /// <summary>
        /// A range seed with x at +infinity and y at -infinity. Any real value passed through
        /// SetMinMax replaces both bounds, so x collects a minimum and y a maximum.
        /// </summary>
        public static readonly V2 MinMax = new V2( float.PositiveInfinity, float.NegativeInfinity );

        public float x {
            get { return v.x; }
            set { v.x = value; }
        }

        public float y {
            get { return v.y; }
            set { v.y = value; }
        }

        #region RTable

        public Type GetType( int index ) {
            // Both columns are floats, so the index is not consulted.
            return typeof( float );
        }

        public FieldInfo GetField( int index ) {
            // Index 0 maps to the Vector2 field x and index 1 to y. Any other index throws
            // IndexOutOfRangeException from the inline array.
            return typeof( Vector2 ).GetField( new[] { "x", "y" }[ index ] );
        }

        public object GetValue( int index ) {
            return this[ index ];
        }

        public string GetValueString( RAtt att, int index ) {
            return ((float) GetValue( index )).ToString( att.Format );
        }

        public int GetColumnCount() {
            return 2;
        }

        public string GetMaxUnit( RAtt att ) {
            var s = string.Empty;
            for ( var i = 0; i < GetColumnCount(); i++ ) {
                var d = att.Unit;
                if ( d.Length > s.Length ) {
                    s = d;
                }
            }
            return s;
        }

        public object SetValue( int index, object val ) {
            // V2 is a struct, so the change lands in this copy. Callers must keep the returned
            // boxed value to see the update.
            this[ index ] = val.ToFloat();
            return this;
        }

        #endregion

        public V2 GetMin( V2 p ) {
            return new V2( Math.Min( v.x, p.v.x ), Math.Min( v.y, p.v.y ) );
        }

        public V2 GetMax( V2 p ) {
            return new V2( Math.Max( v.x, p.v.x ), Math.Max( v.y, p.v.y ) );
        }

        public V3 ToV3XZ {
            // Places y on the Z axis so the 2D point lies in the XZ plane with height 0.
            get { return new V3( v.x, 0, v.y ); }
        }

        public V3 ToV3XY {
            get { return new V3( v.x, v.y, 0 ); }
        }

        public static V2 Empty {
            // Both components are NaN. Because NaN never compares equal, Empty == Empty is false,
            // so callers must test IsEmpty or IsNotEmpty instead.
            get { return new V2( float.NaN ); }
        }

        public bool IsEmpty {
            // Only x is checked, so a value with a real x and a NaN y counts as not empty.
            get { return float.IsNaN( v.x ); }
        }

        public bool IsNotEmpty {
            get { return !float.IsNaN( v.x ); }
        }

        public float this[ int i ] {
            // Forwards to Unity's Vector2 indexer, which accepts only 0 (x) and 1 (y).
            get { return v[ i ]; }
            set { v[ i ] = value; }
        }

        public V2 Abs {
            get { return new V2( v.x.Abs(), v.y.Abs() ); }
        }

        public float ATanDeg() {
            return ATan().ToDeg();
        }

        public float ATan() {
            return Mathf.Atan2( y, x );
        }

        public V2 ToAmpPhaseDeg() {
            var amp = Mag;
            // Returns (magnitude, phase in degrees). When the magnitude is about zero the phase is
            // forced to 0, because the angle of a near-zero vector is only noise.
            return new V2(amp, amp.AboutEqual(0) ? 0 : ATanDeg() );
        }

        public V2 ToAmpPhase() {
            var amp = Mag;
            return new V2(amp, amp.AboutEqual(0) ? 0 : ATan() );
        }

        public V2 ToIQDeg() {
            // The inverse of ToAmpPhaseDeg: x is read as amplitude and y as phase in degrees. The
            // vector (amp, 0) is rotated by that phase. Example: (2, 90) gives about (0, 2).
            var v = new V2( this.v.x, 0 );
            return v.RotateDeg( this.v.y );
        }

        public V2 ToIQ() {
            var v = new V2( this.v.x, 0 );
            return v.Rotate( this.v.y );
        }

        public V2 Rotate( float radians ) {
            return RotateSC( Mathf.Sin( radians ), Mathf.Cos( radians ) );
        }

        /// <summary>
        /// Rotates counter-clockwise using a precomputed sine and cosine, so callers that already
        /// have them skip the trig calls. The old x is saved in xx because v.v.x is overwritten
        /// before y is computed. Example: (1, 0) with sz=1, cz=0 becomes (0, 1).
        /// </summary>
        public V2 RotateSC( float sz, float cz ) {
            var v = this;
            var xx = v.v.x;
            v.v.x = cz * v.v.x - sz * v.v.y;
            v.v.y = sz * xx + cz * v.v.y;
            return v;
        }

        public V2 RotateDeg( float deg ) {
            return Rotate( deg.ToRadians() );
        }

        public V2 Normalize {
            // The magnitude is floored at 1e-10, so the zero vector stays (0, 0) instead of
            // dividing by zero.
            get { return Divide( Mathf.Max( Mag, 1e-010f ) ); }
        }

        public float SumXY {
            get { return v.x + v.y; }
        }

        public float Mag {
            get {
                var d = Mag2;
                // Squared lengths below 1e-30 are reported as exactly 0. This is what ToAmpPhase
                // and Normalize rely on for degenerate vectors.
                return d < 1e-30 ? 0 : (float) Math.Sqrt( d );
            }
        }

        public float Mag2 {
            get { return Dot( this ); }
        }

        public float Dot( V2 a ) {
            return v.x * a.v.x + v.y * a.v.y;
        }

        public float Cross( V2 a ) {
            // The z part of the 3D cross product. It is positive when a lies counter-clockwise
            // from this vector, and 0 when they are parallel.
            return v.x * a.v.y - a.v.x * v.y;
        }

        public V2 IDotCross( V2 a ) {
            return new V2( v.x * a.v.x - v.y * a.v.y, v.x * a.v.y + a.v.x * v.y );
        }

        public V2 ComplexMultiply( V2 a ) {
            // Multiplies (x + iy)(a.x + i a.y). IDotCross above computes the same expression.
            return new V2( v.x * a.v.x - v.y * a.v.y, v.x * a.v.y + a.v.x * v.y );
        }

        public V2 ComplexDivide( V2 m ) {
            var nr = v.x;
            var ni = v.y;
            var dr = m.v.x;
            var di = m.v.y;

            // Divides with ratio scaling. The ratio r of the smaller to the larger divisor part
            // stays within [-1, 1], which avoids forming dr² + di² directly. A zero divisor
            // returns zero. Example: (1, 0) / (0, 1) takes the else branch with r = 0, d = 1,
            // giving (0, -1), that is 1/i = -i.
            if ( Math.Abs( dr ) >= Math.Abs( di ) ) {
                if ( dr == 0 ) {
                    return zero;
                }

                var r = di / dr;
                var d = dr + di * r;
                return new V2( nr + ni * r, ni - nr * r ) / d;
            }
            else {
                var r = dr / di;
                var d = dr * r + di;
                return new V2( nr * r + ni, ni * r - nr ) / d;
            }
        }

        public V2 Sqrt {
            // Component-wise square root. Mathf.Sqrt returns NaN for a negative component.
            get { return new V2( Mathf.Sqrt( v.x ), Mathf.Sqrt( v.y ) ); }
        }

        public V2 Sqr {
            get { return new V2( v.x.Sqr(), v.y.Sqr() ); }
        }

        public float Distance( V2 p ) {
            return (v.x - p.v.x).Distance( v.y - p.v.y );
        }

        public bool IsZero() {
            return v.x == 0 && v.y == 0;
        }

        public bool IsNotZero() {
            return !IsZero();
        }

        // ReSharper disable InconsistentNaming
        public string ToString( string format ) {
            return v.x.ToString( format ).Append( "," ) + v.y.ToString( format );
        }

        public string ToTabString( string format ) {
            return ToString( format, "\t" );
        }

        public string ToString( string format, string separator ) {
            return v.x.ToString( format ) + separator + v.y.ToString( format );
        }

        public string ToString_Short( string format, string separator ) {
            // Collapses to a single number when both components are exactly equal, for example "5"
            // instead of "5~5".
            if ( v.x == v.y ) {
                return v.x.ToString( format );
            }
            return v.x.ToString( format ) + separator + v.y.ToString( format );
        }

        public override string ToString() {
            return ToString( "0.000" );
        }

        public bool Equals( float x, float y ) {
            return v.x == x && v.y == y;
        }

        public bool Equals( float x ) {
            return Equals( x, x );
        }

        public bool Equals( V2 p ) {
            return Equals( p.v.x, p.v.y );
        }

        public override bool Equals( object p ) {
            return p is V2 && Equals( (V2) p );
        }

        public override int GetHashCode() {
            // Hashes the "0.000" text, so values that are Equals always share a hash. Values that
            // differ only past three decimals share one too.
            return ToString().GetHashCode();
        }

        public bool AboutEquals( V2 a ) {
            return AboutEquals( a, 1e-06f );
        }

        public bool AboutEquals( V2 a, float eps ) {
            // The exact == check comes first, so identical infinities count as about equal even
            // though their difference is not finite.
            return this == a || ( v.x.AboutEqual( a.v.x, eps ) && v.y.AboutEqual( a.v.y, eps ) );
        }

        public V2 Plus( V2 p ) {
            return new V2( v.x + p.v.x, v.y + p.v.y );
        }

        public V2 Minus( V2 p ) {
            return new V2( v.x - p.v.x, v.y - p.v.y );
        }

        public V2 Times( V2 p ) {
            return new V2( v.x * p.v.x, v.y * p.v.y );
        }

        public V2 Times( float val ) {
            return new V2( v.x * val, v.y * val );
        }

        public V2 Divide( V2 p ) {
            // A zero divisor component gives 0 in that component, not infinity or NaN.
            return new V2( p.v.x == 0 ? 0 : v.x / p.v.x, p.v.y == 0 ? 0 : v.y / p.v.y );
        }

        public V2 Divide( float val ) {
            return val == 0 ? zero : new V2( v.x / val, v.y / val );
        }

        public V2 Frac {
            get { return new V2( v.x.Frac(), v.y.Frac() ); }
        }

        public V2i Round {
            get { return new V2i( v.x.Round(), v.y.Round() ); }
        }

        public V2i Floor {
            get { return new V2i( v.x.Floor(), v.y.Floor() ); }
        }

        public V2i Ceil() {
            return new V2i( v.x.Ceil(), v.y.Ceil() );
        }

        public V2 Ceil( float nearestX, float nearestY ) {
            return new V2( v.x.Ceil( nearestX ), v.y.Ceil( nearestY ) );
        }

        /// <summary>
        /// Steps through a grid from min to max with step d, advancing y first and then x; it
        /// returns false once x passes max.x. While the value equals min, only x is nudged by min.x
        /// * 1e-7 (or by float.Epsilon when that is zero) and y is not stepped.
        /// </summary>
        public bool MoveNext( V2 min, V2 max, float d ) {
            var f = min.v.x * 1e-07f;
            if ( f == 0 ) {
                f = float.Epsilon;
            }
            if ( this == min ) {
                v.x += f;
                return true;
            }

            // Overshooting max.y resets y to min.y and steps x. The last y visited in each column
            // is therefore the largest min.y + k·d that does not exceed max.y.
            v.y += d;

            if ( v.y > max.v.y ) {
                v.y = min.v.y;
                v.x += d;
                if ( v.x > max.v.x ) {
                    return false;
                }
            }
            return true;
        }

        public V2 ClampMin( float a ) {
            // Takes the smaller value per axis, so the result never exceeds a. Example: (3,
            // 7).ClampMin(5) gives (3, 5).
            return new V2( Math.Min( a, v.x ), Math.Min( a, v.y ) );
        }

        public V2 ClampMax( float a ) {
            // Takes the larger value per axis, so the result is never below a. Example: (3,
            // 7).ClampMax(5) gives (5, 7).
            return new V2( Math.Max( a, v.x ), Math.Max( a, v.y ) );
        }

        public V2 ClampMin( V2 a ) {
            return new V2( Math.Min( a.v.x, v.x ), Math.Min( a.v.y, v.y ) );
        }

        public V2 ClampMax( V2 a ) {
            return new V2( Math.Max( a.v.x, v.x ), Math.Max( a.v.y, v.y ) );
        }

        public V2 ClampMax( float x, float y ) {
            return new V2( Math.Max( x, v.x ), Math.Max( y, v.y ) );
        }

        public V2 ClampMin( float x, float y ) {
            return new V2( Math.Min( x, v.x ), Math.Min( y, v.y ) );
        }

        public V2 ClampMinMax( float a ) {
            // Reads the value as a (min, max) range and widens it to include a. Example: (2,
            // 5).ClampMinMax(7) gives (2, 7).
            return new V2( Math.Min( a, v.x ), Math.Max( a, v.y ) );
        }

        public V2 Clamp( float min, float max ) {
            return new V2( v.x.Clamp( min, max ), v.y.Clamp( min, max ) );
        }

        public V2 Clamp( V2 min, V2 max ) {
            return new V2( v.x.Clamp( min.x, max.x ), v.y.Clamp( min.y, max.y ) );
        }

        public V2 SetMinMax( V2 p ) {
            // Works on a copy, lowering the x bound with p.x and raising the y bound with p.y.
            // Starting from MinMax, the first call adopts p's components.
            var r = this;
            RMath.SetMin( ref r.v.x, p.v.x );
            RMath.SetMax( ref r.v.y, p.v.y );
            return r;
        }

        public float GetNormal( float val ) {
            // Maps val into the fraction of the range from x to y. Example: range (10, 20) and val
            // 15 gives 0.5. When x equals y the float division yields infinity or NaN.
            return (val - v.x) / (v.y - v.x);
        }

        public float GetInvNormal( float val ) {
            return val * (v.y - v.x) + v.x;
        }

        public V2 Lerp( V2 v2, float v ) {
            var v1 = this;
            // The parameter v here is the blend factor, not the field. A factor of 0 returns this
            // vector and 1 returns v2.
            return (v2 - v1) * v + v1;
        }

        public float Extent() {
            return v.y - v.x;
        }

        public float Middle {
            get { return (v.x + v.y) / 2; }
        }

        public bool Inside( float val ) {
            // Both bounds are strict, so an endpoint is not inside.
            return val > v.x && val < v.y;
        }

        public bool Inside( V2 min, V2 max ) {
            return v.x > min.v.x && v.x < max.v.x && v.y > min.v.y && v.y < max.v.y;
        }

        public bool InsideX( V2 min, V2 max ) {
            return v.x > min.v.x && v.x < max.v.x;
        }

        public bool InsideY( V2 min, V2 max ) {
            return v.y > min.v.y && v.y < max.v.y;
        }

        public bool Outside( V2 min, V2 max ) {
            // Also strict. A point lying exactly on a boundary is neither Inside nor Outside.
            return v.x < min.v.x || v.x > max.v.x || v.y < min.v.y || v.y > max.v.y;
        }

        public bool OutsideX( V2 min, V2 max ) {
            return v.x < min.v.x || v.x > max.v.x;
        }

        public bool OutsideY( V2 min, V2 max ) {
            return v.y < min.v.y || v.y > max.v.y;
        }

        public float Distance2( V2 p ) {
            return (v.x - p.v.x).Distance2( v.y - p.v.y );
        }

        public V2 ComplexConjugate() {
            return new V2( x, -y );
        }

        public V2 NegX {
            get { return new V2( -x, y ); }
        }

        public V2 NegY {
            get { return new V2( x, -y ); }
        }

        public float LineSegDist2( V2 p1, V2 p2 ) {
            var l2 = p1.Distance2( p2 );
            var d2 = Distance2( p1 );
            if ( l2 == 0 ) {
                return d2;
            }

            var l = Mathf.Sqrt( l2 );
            var d22 = Distance2( p2 );
            // By the law of cosines on squared distances, t is how far the point's projection lies
            // along the segment from p1. Beyond either end, the nearer endpoint's squared distance
            // is returned. Example: p1 (0,0), p2 (4,0), point (1,3) gives l2 = 16, d2 = 10, d22 =
            // 18, t = 1.
            var t = (l2 + d2 - d22) / (l + l);
            if ( t <= 0 ) {
                return d2;
            }

            if ( t >= l ) {
                return d22;
            }
            // By Pythagoras the perpendicular squared distance is d2 − t². In the example this is
            // 10 − 1 = 9, a distance of 3. Abs absorbs small negative rounding.
            return Math.Abs( d2 - t * t );
        }

        public float LineSegDist( V2 p1, V2 p2 ) {
            return LineSegDist2( p1, p2 ).Sqrt();
        }

        public float LineSegDist2( V2 p1, V2 p2, out V2 nearestPoint ) {
            if ( p2 == p1 ) {
                nearestPoint = p1;
            }
            else {
                var segmentVector = p2 - p1;
                var l2 = segmentVector.Mag2;
                segmentVector = segmentVector.Normalize;
                // The signed distance along the unit direction from p1 to the point's projection.
                var projection = segmentVector.Dot( this - p1 );
                if ( projection < 0 ) {
                    nearestPoint = p1;
                }
                else if ( projection * projection < l2 ) {
                    nearestPoint = p1 + projection * segmentVector;
                }
                else {
                    nearestPoint = p2;
                }
            }
            return Distance2( nearestPoint );
        }

        public float LineSegDist( V2 p1, V2 p2, out V2 nearestPoint ) {
            return LineSegDist2( p1, p2, out nearestPoint ).Sqrt();
        }

        public static V2 CircleLineIntersection( V2 c, float r, V2 a, V2 b ) {
            var p = (b - a).Normalize;
            // aprime is the foot of the perpendicular from the centre c onto line ab, and f is the
            // squared distance from c to that line.
            var aprime = (c - a).Dot( p ) * p + a;
            var f = (c - aprime).Mag2;
            var rr = r * r;
            if ( rr < f ) {
                return Empty;
            }

            // g is half the chord length. The two candidate hits lie g before and g after aprime
            // along the a→b direction.
            var g = (rr - f).Sqrt();
            var ab = (a - b).Mag2;
            var i = aprime - g * p;
            // A candidate counts only if it is no farther than |ab| from both a and b. The hit
            // nearer a is tested first. Example: c (0,0), r = 1, a (−2,0), b (2,0) returns (−1,
            // 0).
            if ( (a - i).Mag2 <= ab && (b - i).Mag2 <= ab ) {
                return i;
            }
            i = aprime + g * p;
            if ( (a - i).Mag2 <= ab && (b - i).Mag2 <= ab ) {
                return i;
            }
            return Empty;
        }

        public V2 SwapXY() {
            return new V2( v.y, v.x );
        }

        public V2 Perpendicular() {
            // Rotates 90° counter-clockwise, for example (1, 0) becomes (0, 1).
            return new V2( -v.y, v.x );
        }

        public static void ExplicitLine( V2 p1, V2 p2, out V2 pU, out V2 pV ) {
            pU = p1;
            pV = (p2 - p1).Normalize;
        }

        public static void ImplicitLine( V2 p1, V2 p2, out V2 lN, out float lc ) {
            V2 pU, pV;
            ExplicitLine( p1, p2, out pU, out pV );
            ExplicitToImplicit( pU, pV, out lN, out lc );
        }

        public static void ExplicitToImplicit( V2 pU, V2 pV, out V2 pN, out float pc ) {
            pN = pV.Perpendicular();
            // With the normal N perpendicular to the direction, points p on the line satisfy N·p +
            // c = 0.
            pc = -pN.Dot( pU );
        }

        public static V2 Intersection( V2 p1, V2 p2, V2 p3, V2 p4, bool debug = false ) {
            V2 pU, pV;
            ExplicitLine( p1, p2, out pU, out pV );
            V2 lN;
            float lc;
            ImplicitLine( p3, p4, out lN, out lc );
            // d is zero when the first line's direction is perpendicular to the second line's
            // normal, that is, when the lines are parallel.
            var d = lN.Dot( pV );
            if ( d == 0 ) {
                return Empty;
            }

            // Substituting pU + v·pV into N·p + c = 0 gives v, the distance along the unit
            // direction from p1.
            var v = -(lc + lN.Dot( pU )) / d;
            // Only the p1–p2 span is enforced. The second line is used as an infinite line, so a
            // hit outside p3–p4 is still returned.
            if ( v < 0 || v > p1.Distance( p2 ) ) {
                return Empty;
            }

            var res = pU + v * pV;

            return res;
        }

        public float Random() {
            return RRandom.Float( v.x, v.y );
        }

        public V2 PointOnLineNearestPoint( V2 p1, V2 p2 ) {
            var pV = (p2 - p1);
            var lN = pV;
            // Builds the line through this point perpendicular to p1→p2. Solving for it gives res
            // = (this − p1)·pV / |pV|², the projection parameter on the infinite line (not clamped
            // to the segment). When p1 equals p2 the division is 0/0.
            var lc = -Dot( pV );
            var pU = p1;

            var res = -((lc + pU.Dot( lN )) / pV.Dot( lN ));
            var r = pU + pV * res;
            return r;
        }

        public V2 Sum( params V2[] ps ) {
            var res = this;
            foreach ( var p in ps ) {
                res += p;
            }
            return res;
        }

        public V2 Avg( params V2[] ps ) {
            var res = Sum( ps );
            // Sum counts this vector as well as every element of ps, hence the + 1.
            return res / (float) (ps.Length + 1);
        }

        public static implicit operator Vector2( V2 p ) {
            return p.v;
        }

        public static implicit operator V2( Vector2 p ) {
            return new V2 { v = p };
        }

        public static bool operator ==( V2 a, V2 b ) {
            // Exact comparison. Because NaN never equals itself, Empty values are never ==.
            return a.Equals( b );
        }

        public static bool operator !=( V2 a, V2 b ) {
            return !( a == b );
        }

        public static bool operator <( V2 a, V2 b ) {
            // All the ordering operators require both axes to agree. Example: for (1, 3) and (2,
            // 2), both < and >= are false.
            return a.v.x < b.v.x && a.v.y < b.v.y;
        }

        public static bool operator >( V2 a, V2 b ) {
            return a.v.x > b.v.x && a.v.y > b.v.y;
        }

        public static bool operator <=( V2 a, V2 b ) {
            return a.v.x <= b.v.x && a.v.y <= b.v.y;
        }

        public static bool operator >=( V2 a, V2 b ) {
            return a.v.x >= b.v.x && a.v.y >= b.v.y;
        }

        public static V2 operator +( V2 a, V2 b ) {
            return new V2( a.v.x + b.v.x, a.v.y + b.v.y );
        }

        public static V2 operator +( V2 a, V2i b ) {
            return new V2( a.v.x + b.v.x, a.v.y + b.v.y );
        }

        public static V2 operator +( V2 a, float b ) {
            return new V2( a.v.x + b, a.v.y + b );
        }

        public static V2 operator +( float a, V2 b ) {
            return b + a;
        }

        public static V2 operator -( V2 a ) {
            return new V2( -a.v.x, -a.v.y );
        }

        public static V2 operator -( V2 a, V2 b ) {
            return new V2( a.v.x - b.v.x, a.v.y - b.v.y );
        }

        public static V2 operator -( V2 a, V2i b ) {
            return new V2( a.v.x - b.v.x, a.v.y - b.v.y );
        }

        public static V2 operator -( V2i a, V2 b ) {
            return new V2( a.v.x - b.v.x, a.v.y - b.v.y );
        }

        public static V2 operator -( V2 a, float b ) {
            return new V2( a.v.x - b, a.v.y - b );
        }

        public static V2 operator -( float a, V2 b ) {
            return new V2( a - b.v.x, a - b.v.y );
        }

        public static V2 operator *( V2 a, V2 b ) {
            return new V2( a.v.x * b.v.x, a.v.y * b.v.y );
        }

        public static V2 operator *( V2 a, V2i b ) {
            return new V2( a.v.x * b.v.x, a.v.y * b.v.y );
        }

        public static V2 operator *( V2i a, V2 b ) {
            return new V2( a.v.x * b.v.x, a.v.y * b.v.y );
        }

        public static V2 operator *( V2 a, float b ) {
            return new V2( a.v.x * b, a.v.y * b );
        }

        public static V2 operator *( float a, V2 b ) {
            return b * a;
        }

        public static V2 operator /( V2 a, V2 b ) {
            // As with Divide, a zero divisor component yields 0 for that component.
            return new V2( b.v.x == 0 ? 0 : a.v.x / b.v.x, b.v.y == 0 ? 0 : a.v.y / b.v.y );
        }

        public static V2 operator /( V2 a, V2i b ) {
            return new V2( b.v.x == 0 ? 0 : a.v.x / b.v.x, b.v.y == 0 ? 0 : a.v.y / b.v.y );
        }

        public static V2 operator /( V2 a, float b ) {
            return b == 0 ? zero : new V2( a.v.x / b, a.v.y / b );
        }

        public static V2 operator /( float a, V2 b ) {
            return new V2( b.v.x == 0 ? 0 : a / b.v.x, b.v.y == 0 ? 0 : a / b.v.y );
        }

        public static V2 operator ^( V2 a, int b ) {
            switch ( b ) {
            case -3:
                // Negative powers go through float / V2, so a zero component stays 0 instead of
                // becoming infinity. Other exponents outside −3…3 use RMath.Pow per component.
                return 1 / (a * a * a);
            case -2:
                return 1 / (a * a);
            case -1:
                return 1 / a;
            case 0:
                return new V2( 1 );
            case 1:
                return a;
            case 2:
                return a * a;
            case 3:
                return a * a * a;
            default:
                return new V2( RMath.Pow( a.v.x, b ), RMath.Pow( a.v.y, b ) );
            }
        }

        public static V2 operator ^( V2 a, float b ) {
            if ( b.Frac() == 0 ) {
                // Whole-number exponents are handed to the int operator and its multiplication
                // shortcuts.
                return a ^ b.Round();
            }
            if ( b == -0.5 ) {
                // a^−0.5 is computed as √a / a. A zero component gives 0 through V2 division.
                return a.Sqrt / a;
            }
            if ( b == 0.5 ) {
                return a.Sqrt;
            }
            return new V2( RMath.Pow( a.v.x, b ), RMath.Pow( a.v.y, b ) );
        }

        // ReSharper restore InconsistentNaming
    }
}
