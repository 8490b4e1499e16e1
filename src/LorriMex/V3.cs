using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace LorriMex {

// ----------------------------------------------------------------------------------------------------------
// V3 3D Geometry Class.  
// ----------------------------------------------------------------------------------------------------------
public struct V3 : IComparable {

	// ----------------------------------------------------------------
	// ----------------------------- CORE -----------------------------
	// ----------------------------------------------------------------
	
	// 3D value type class holding x,y,z components of vector or location coordinate
	public Vector3 v;

	// 3D value constructor from 3 seperate values for v.x, v.y and v.z
	public V3(Color c) { v.x = c.r; v.y = c.g; v.z = c.b; }
	public V3(float x, float y, float z) { v.x = x; v.y = y; v.z = z; }
	public V3(string x, string y, string z) { v.x = x.ToFloat(); v.y = y.ToFloat(); v.z = z.ToFloat(); }
	/// <summary>
	/// Needs at least three comma-separated parts or the indexing throws; extra parts are ignored.
	/// </summary>
	public V3(string s) { string[] a = s.Split(","); v.x = a[0].ToFloat(); v.y = a[1].ToFloat(); v.z = a[2].ToFloat(); }
	
	// Same value for all components
	public V3(float val) { v.x = v.y = v.z = val; }
	
	public static readonly V3 zero  = new V3(0.0f, 0.0f, 0.0f);
	public static readonly V3 up    = new V3(0.0f, 1.0f, 0.0f);
	public static readonly V3 down  = new V3(0.0f,-1.0f, 0.0f);
	public static readonly V3 front = new V3(0.0f, 0.0f, 1.0f);
	public static readonly V3 back  = new V3(0.0f, 0.0f,-1.0f);
	public static readonly V3 left  = new V3(-1.0f,0.0f, 0.0f);
	public static readonly V3 right = new V3( 1.0f,0.0f, 0.0f);
	
	public static readonly V3 XAxis = new V3(1.0f, 0.0f, 0.0f);
	public static readonly V3 YAxis = new V3(0.0f, 1.0f, 0.0f);
	public static readonly V3 ZAxis = new V3(0.0f, 0.0f, 1.0f);
	
	public static readonly V3 Identity = new V3(1.0f);
	/// <summary>
	/// x starts at +infinity as a running minimum and y at −infinity as a running maximum, so the
	/// first sample replaces both; z is the step.
	/// </summary>
	public static readonly V3 InitMinMaxStep = new V3(float.PositiveInfinity, float.NegativeInfinity, 1.0f);
	
	public float x { get { return v.x; } set { v.x = value; } }
	public float y { get { return v.y; } set { v.y = value; } }
	public float z { get { return v.z; } set { v.z = value; } }
	
	// ----------------------------------------------------------------
	// --------------------------- ATTRIBUTABLE -----------------------
	// ----------------------------------------------------------------
	
	public Type GetType(int index) {
		return typeof(float);
	}
	
	public FieldInfo GetField(int index) {
		return typeof(Vector3).GetField("xyz".Substring(index, 1));
	}
	
	public object GetValue(int index) {
		return this[index];
	}
	
	public int GetColumnCount() {
		return 3;
	}
	
	public string GetValueString(RAtt att, int index) {
		return ((float)GetValue(index)).ToString(att.Format);
	}
	
	public string GetMaxUnit(RAtt att) {
		string text = string.Empty;

		for (int i=0; i<GetColumnCount(); i++) {
			string s = att.Unit;
			if (s.Length > text.Length) text = s;
		}
		return text;
	}
	
	public object SetValue(int index, object val) {
		this[index] = val.ToFloat();
		return this;
	}
	
	// ----------------------------------------------------------------
	// -------------------------- ALGEBRAIC OPERATORS -----------------------------
	// ----------------------------------------------------------------

	// Invalid in float point algebra
	public static V3 Empty { get { return new V3(float.NaN); } }

	/// <summary>
	/// Only x is tested. Empty never equals Empty through == because NaN compares unequal, so use
	/// IsEmpty.
	/// </summary>
	public bool IsEmpty { get { return float.IsNaN (v.x); } }
	public bool IsNotEmpty { get { return !float.IsNaN (v.x); } }

	// ----------------------------------------------------------------
	// -------------------------- GEOMETRIC OPERATORS -----------------------------
	// ----------------------------------------------------------------
	
	// 2Ds
	public V2 ToV2XY { get { return new V2 (v.x, v.y); } }
	public V2 ToV2XZ { get { return new V2 (v.x, v.z); } }
	public V2 ToV2YZ { get { return new V2 (v.y, v.z); } }
	public V2 ToV2(int maxAxis) { return new V2(this[(maxAxis+1)%3], this[(maxAxis+2)%3]); }
	
	// Rotation
	// -----------------------------------------------------------------
	
	// Rotation about vector 'axis' by 'theta'
	public V3 RotateDeg(float thetaDeg, V3 axis) { return Rotate (RMath.ToRadians(thetaDeg), axis); }
	public V3 Rotate(float theta, V3 axis)       { return Rotate (Mathf.Cos(theta), Mathf.Sin(theta), axis); }
	public V3 Rotate(float cos_theta, float sin_theta, V3 axis) {

		// Rodrigues' rotation formula; it is a pure rotation only when axis has unit length, and
		// axis is not normalized here.
		V3 rotatedPoint =
			// rotated amount
			cos_theta * this
			// remaining unrotated
			+ (1.0f - cos_theta) * axis.Dot(this) * axis
			// smooth rotated transition
			+ sin_theta * axis.Cross(this);
		return rotatedPoint;
	}
	
	// Rotation about x-axis
	public V3 RotateX(float radians)        { return RotateXsc (Mathf.Sin(radians), Mathf.Cos(radians));  }
	/// <summary>
	/// t keeps the old y because y is overwritten before z is computed from it; the Y and Z
	/// variants do the same with x.
	/// </summary>
	public V3 RotateXsc(float sx, float cx) { V3 a = this; float t = a.v.y; a.v.y = cx*a.v.y - sx*a.v.z; a.v.z = sx*t + cx*a.v.z;  return a;  }
		
	// Rotation about y-axis
	public V3 RotateY(float radians)        { return RotateYsc (Mathf.Sin(radians), Mathf.Cos(radians));  }
	public V3 RotateYsc(float sy, float cy) { V3 a = this; float t = a.v.x; a.v.x = cy * a.v.x - sy * a.v.z; a.v.z = sy * t + cy * a.v.z;  return a;  }
	
	// Rotation about z-axis
	public V3 RotateZ(float radians)        { return RotateZsc (Mathf.Sin(radians), Mathf.Cos(radians));  }
	public V3 RotateZsc(float sz, float cz) { V3 a = this; float t = a.v.x; a.v.x = cz * a.v.x - sz * a.v.y; a.v.y = sz * t + cz * a.v.y;  return a;  }
	
	// Rotation about x/y/z axis
	public V3 RotateXDeg(float deg)            { return RotateX(RMath.ToRadians(deg)); }
	public V3 RotateYDeg(float deg)            { return RotateY(RMath.ToRadians(deg)); }
	public V3 RotateZDeg(float deg)            { return RotateZ(RMath.ToRadians(deg)); }
	public V3 RotateZXZDeg(V3 deg)             { return RotateZDeg( deg.v.x).RotateXDeg( deg.v.y).RotateZDeg( deg.v.z);  }
	public V3 RotateAxisDeg(V3 axis1, float rot1, V3 axis2, float rot2, V3 axis3, float rot3) { return RotateDeg(rot1, axis1).RotateDeg(rot2, axis2).RotateDeg(rot3, axis3); }
	public V3 UnRotateAxisDeg(V3 axis1, float rot1, V3 axis2, float rot2, V3 axis3, float rot3) { return RotateDeg(-rot3, axis3).RotateDeg(-rot2, axis2).RotateDeg(-rot1, axis1); }
	
	public float Max { get { return Math.Max (v.x, Math.Max (v.y, v.z)); }  }
	public float Min { get { return Math.Min (v.x, Math.Min (v.y, v.z)); }  }
	public float Avg { get { return (v.x + v.y + v.z)/3.0f; }  }
	public float Sum { get { return (v.x + v.y + v.z); }  }
	
	public V3 Abs    { get { return new V3(v.x.Abs (), v.y.Abs (), v.z.Abs ());}  }
	
	// Cross product
	public V3 Cross(V3 a) { return new V3(v.y*a.v.z - a.v.y*v.z, v.z*a.v.x - a.v.z*v.x, v.x*a.v.y - a.v.x*v.y);  }
	
	/// <summary>
	/// The floor of 1e-10 avoids dividing by zero, so a zero vector normalizes to zero instead of
	/// NaN.
	/// </summary>
	public V3 Normalize { get { return Divide(Mathf.Max(Mag, 1e-10f)); } }

	// Magnitude
	public float Mag { get { float val = Mag2; return (val<1e-30)? 0.0f : (float)Math.Sqrt(val); } }
	public float Norm { get { return Mag; } }	//synonym

	public float Mag2 { get { return Dot (this); } }

	// Dot product
	public float Dot(V3 a) { return (v.x * a.v.x + v.y * a.v.y + v.z * a.v.z);  }
	// Angle between two vectors
	public float DotAngleRad(V3 a) { 
		// A zero-length vector on either side gives 0/0, and the result is NaN.
		return Mathf.Acos(Dot(a) / (Mag * a.Mag)); // 'a' and 'this' do not need to be unit vectors
	}
	public float DotAngleDeg(V3 a) { return RMath.RoundToDegrees(DotAngleRad(a)); }
	
	// Compute the normal from three points
	public V3 NormalCrossProduct(V3 a, V3 b) { return (b.Minus(a)).Cross(this.Minus(a)).Normalize; }
		
	// Squared
	public V3 Sqr { 
		get { return new V3(RMath.Sqr(v.x), RMath.Sqr(v.y), RMath.Sqr(v.z)); }
	}
	// Square root
	public V3 Sqrt { get { return new V3( Mathf.Sqrt (v.x), Mathf.Sqrt (v.y), Mathf.Sqrt (v.z));  }  }

	public V3 Sign { get { return new V3( Math.Sign (v.x), Math.Sign (v.y), Math.Sign (v.z));  }  }
	
	// Scalar distance (aka RMath.Pytagorian Theorm)
	public float Distance(V3 p) { return RMath.Distance(v.x-p.v.x, v.y-p.v.y, v.z-p.v.z); }
	public float Distance2(V3 p) { return RMath.Distance2(v.x-p.v.x, v.y-p.v.y, v.z-p.v.z); }
	
	public float XYDistance(V3 p) { return RMath.Distance(v.x-p.v.x, v.y-p.v.y); }
	public float XYDistance2(V3 p) { return RMath.Distance2(v.x-p.v.x, v.y-p.v.y, 0); }
	public float XZDistance(V3 p) { return RMath.Distance(v.x-p.v.x, v.z-p.v.z); }
	public float XZDistance2(V3 p) { return RMath.Distance2(v.x-p.v.x, 0, v.z-p.v.z); }
	
	// Equality
	// Note: only the base V3 class should contain Equal() methods, 
	//       all other vector classes should just convert to a V3 first (e.g. V3i.ToV3.IsZero())
	
	// Checks if vector is the zero vector 
	public bool IsZero() { return (v.x == 0 && v.y == 0 && v.z == 0); }
	public bool IsNotZero() { return !IsZero(); }
	
	public string ToString(string format) { return ToString(format, ", "); }
	public string ToTabString(string format) { return ToString(format, "\t"); }
	public string ToSpaceString(string format) { return ToString(format, " "); }
	
	public string ToSpaceString() { return ToSeparatorString(" "); }
	public string ToSeparatorString(string separator) { return v.x + separator +v.y + separator +v.z; }
	
	public string ToString(string format, string separator) { 
		return v.x.ToString(format) + separator + v.y.ToString(format) + separator + v.z.ToString(format);  
	}
	public override string ToString() { return ToString("0.000"); }

	public string TabText {
		get { return v.x +"\t"+ v.y +"\t"+ v.z; }
		set { RTextStream ts = new RTextStream(); ts.Text = value; v.x = (float)ts; v.y = (float)ts; v.z = (float)ts; }
	}

	public bool Equals(float x, float y, float z) { return (v.x == x && v.y == y && v.z == z); }
	public bool Equals(float x) { return Equals (x, x, x); }
	public bool Equals(V3 p) { return Equals (p.v.x, p.v.y, p.v.z); }
	public bool NotEquals(V3 p) { return !Equals (p); }
	public override bool Equals(object p) { return (p is V3)? Equals((V3)p) : false; }
	/// <summary>
	/// Hashes the "0.000" text. Values equal under Equals give the same text, while values that
	/// round to the same text share a hash.
	/// </summary>
	public override int GetHashCode() { return ToString().GetHashCode(); }
	
	public bool NotAboutEquals(V3 a) { return !AboutEquals(a, 1e-06f); }
	public bool AboutEquals(V3 a) { return AboutEquals(a, 1e-06f); }
	public bool AboutEquals(V3 a, float eps) { return this == a || (
		RMath.AboutEqual(v.x, a.v.x, eps) && 
		RMath.AboutEqual(v.y, a.v.y, eps) && 
		RMath.AboutEqual(v.z, a.v.z, eps) 
	); }
	public bool AboutEqual() { return RMath.AboutEqual(v.x, v.y, 1e-06f) && RMath.AboutEqual(v.x, v.z, 1e-06f); }

	// Simple algebra
	public V3 Plus(V3 p) { return new V3(v.x + p.v.x, v.y + p.v.y, v.z + p.v.z);  }
	public V3 Minus(V3 p) { return new V3(v.x - p.v.x, v.y - p.v.y, v.z - p.v.z);  }
	public V3 Times(V3 p) { return new V3(v.x * p.v.x, v.y * p.v.y, v.z * p.v.z);  }
	public V3 Times(float val) { return new V3(v.x * val, v.y * val, v.z * val); }
	public V3 Divide(V3 p) { return new V3(p.v.x == 0 ? 0 : v.x / p.v.x, p.v.y == 0 ? 0 : v.y / p.v.y, p.v.z == 0 ? 0 : v.z / p.v.z);  }
	/// <summary>
	/// Zero yields the zero vector rather than infinities.
	/// </summary>
	public V3 Divide(float val) { return val == 0 ? zero : new V3(v.x / val, v.y / val, v.z / val); }
	
	// Similarly valued signed sized rounding functions
	
	// Round
	public V3i Round { get { return new V3i (v.x, v.y, v.z); } }

	// Round to the nearest multiple of range
	public V3 RoundToDouble(float range) { return (range == 0)? (V3)Round : (this / range).Round * range; }
	public V3 RoundDown(float range) { return (range == 0)? (V3)Round : (this / range).Floor() * range; }

	// Floor
	public V3i Floor() { return new V3i (RMath.Floor (v.x), RMath.Floor (v.y), RMath.Floor (v.z)); }
	public V3i Floor(int nearest) { return new V3i (RMath.Floor (v.x, nearest), RMath.Floor (v.y, nearest), RMath.Floor (v.z, nearest)); }
	public V3i Floor(int nearestX, int nearestY, int nearestZ) { return new V3i (RMath.Floor (v.x, nearestX), RMath.Floor (v.y, nearestY), RMath.Floor (v.z, nearestZ));  }
	
	// Ceil
	public V3i Ceil { get { return new V3i (RMath.Ceil (v.x), RMath.Ceil (v.y), RMath.Ceil (v.z)); } }

	// Move next in a volumetric block defined by a start and end range,
	// stepping z first, then y, then x.
	public bool MoveNext(V3 min, V3 max, float d) {
			
		float epsilon = min.v.x * 1e-07f;
		if (epsilon == 0) epsilon = float.Epsilon;
		if (this == min) {
			// Advance in x to next x value
			v.x += epsilon;
			return true;
		}
		
		// move along a lattice row
		v.z += d;
		
		if (v.z > max.v.z) { 
			// Advance in y to next row number
			
			v.z = min.v.z; // go back to the first column
			v.y += d; 
			
			if (v.y > max.v.y) { 
				// Advance in x to next segment number
				
				v.y = min.v.y; // go back to the first row
				v.x += d;
				
				if (v.x > max.v.x) {
					return false; // that's the end
				}
			}
		}
		return true; // still going
	}
	
	// Clamp
	public V3 Clamp(V3 min, V3 max) { return new V3(v.x.Clamp(min.x, max.x), v.y.Clamp(min.y, max.y), v.z.Clamp(min.z, max.z));  }
	public V3 Clamp(float min, float max) { return new V3(v.x.Clamp(min, max), v.y.Clamp(min, max), v.z.Clamp(min, max));  }

	public V3 ClampMin(float a) { return new V3(Math.Min (a, v.x), Math.Min (a, v.y), Math.Min (a, v.z)); }
	public V3 ClampMax(float a) { return new V3(Math.Max (a, v.x), Math.Max (a, v.y), Math.Max (a, v.z)); }
	public V3 ClampMin(V3 a) { return new V3(Math.Min (a.v.x, v.x), Math.Min (a.v.y, v.y), Math.Min (a.v.z, v.z)); }
	public V3 ClampMax(V3 a) { return new V3(Math.Max (a.v.x, v.x), Math.Max (a.v.y, v.y), Math.Max (a.v.z, v.z)); }
	public V3 ClampMinXZ(V3 a) { return new V3(Math.Min(a.v.x, v.x), v.y, Math.Min(a.v.z, v.z)); }
	public V3 ClampMaxXZ(V3 a) { return new V3(Math.Max(a.v.x, v.x), v.y, Math.Max(a.v.z, v.z)); }
	public V3 ClampMinXY(V3 a) { return new V3(Math.Min(a.v.x, v.x), Math.Min(a.v.y, v.y), v.z); }
	public V3 ClampMaxXY(V3 a) { return new V3(Math.Max(a.v.x, v.x), Math.Max(a.v.y, v.y), v.z); }
	
	/// <summary>
	/// Maps val to 0..1 measured from the smaller of x and y, whichever is stored first; an empty
	/// range returns 0. Example: x = 2, y = 6, val = 3 gives 0.25.
	/// </summary>
	public float GetNormal(float val) { return (v.x < v.y)? (val - v.x) / (v.y - v.x) : (v.x > v.y)? (val - v.y) / (v.x - v.y) : 0; }
	/// <summary>
	/// Keeps the stored order and has no guard, so x == y divides by zero.
	/// </summary>
	public float getNormal(float val) { return (val - v.x) / (v.y - v.x); } 
	
	// NormalRound .. "repeats" normalized sequence (e.g. x.1f, 0.2f, 0.3f, 0.4f, x.1f, ...)
	public float GetNormalR(float val) { return getNormal(GetInvNormalR(getNormal(val))); }
	public float GetInvNormalR(float val) { return ((val * (v.y - v.x) + v.x) / v.z).Round() * v.z; }
	
	// ClampMinMax
	public V3 ClampMinMax(float a) { return new V3(Math.Min (a, v.x), Math.Max (a, v.y), v.z);  }
	public V3 ClampMinMax(float min, float max) { return ClampMax(min).ClampMin(max); }

	// Lerp
	public V3 Lerp(V3 v, float t) { return (v - this) * t + this; }
	public V3 Lerp(V3 v, V3 t) { return (v - this) * t + this; }

	// PutInside(min, max) .. clamp to inside values rather than same side values
	public V3 PutInside(V3 min, V3 max) { return ClampMin(max).ClampMax(min); }
	
	public static void InitMinMax(ref V3 minMaxStep) { minMaxStep.v.x = float.PositiveInfinity; minMaxStep.v.y = float.NegativeInfinity; }
	public static void InitMinMax(out V3 min, out V3 max) { min = new V3(float.PositiveInfinity); max = new V3(float.NegativeInfinity); }

	public static V3 InitMin { get { return new V3(float.PositiveInfinity); } }
	public static V3 InitMax { get { return new V3(float.NegativeInfinity); } }
	
	/// <summary>
	/// Used as a bounding-box update: min takes the componentwise smaller value and max the larger,
	/// so both start best from InitMin and InitMax.
	/// </summary>
	public void ClampMinMax (ref V3 min, ref V3 max) { min = min.ClampMin(this); max = max.ClampMax(this); }
	public void ClampMinMax(ref Vector3 min, ref Vector3 max) { min = min.ClampMin(v); max = max.ClampMax(v); }
	public void ClampMinMaxDirect(float val) { RMath.SetMin (ref v.x, val); RMath.SetMax (ref v.y, val); }
	public static void ClampMinMax(ref V3 minMaxStep, float v) { RMath.SetMin (ref minMaxStep.v.x, v); RMath.SetMax (ref minMaxStep.v.y, v); }
	
	public float this[int i] { get { return v[i]; } set { v[i] = value; } }
	
	public float Product { get { return (v.x * v.y * v.z); } }

	// An arbitrary starting position, and a slope.
	// Find the closest point that lies on the line
	public V3 PointOnLineNearestPoint(V3 p1, V3 p2) {
		V3 dP = p2 - p1;
		V3 normal = dP;
		float normalD = -Dot(dP); 
		V3 v0 = p1;
		// This reduces to t = (this − p1)·dP / |dP|², the projection onto the infinite line. It is
		// not clamped to the segment, and p1 == p2 gives 0/0.
		float t = -((normalD+v0.Dot(normal)) / dP.Dot(normal));
		return v0 + dP*t;
	}
	
	// Find the squared distance from 'this' to the line segment p1-p2
	// (shortest distance of all points that lie on the segment)
	public float LineSegDist2(V3 p1, V3 p2) {
		
		// Determine length of line segment squared
		float p1p2_l2 = p1.Distance2(p2);

		// Determine length of 'this'
		float p1p_l2 = Distance2(p1);

		if (p1p2_l2 == 0) return p1p_l2; // done
		
		// Law of cosines
		
		float p1p2_l = Mathf.Sqrt(p1p2_l2);
		float p2p_l2 = Distance2(p2);
		
		// projection of the point onto the segment, measured from p1
		float t = (p1p2_l2 + p1p_l2 - p2p_l2) / (p1p2_l + p1p2_l);

		// Done
		if (t <= 0) return p1p_l2; 
		if (t >= p1p2_l) return p2p_l2; 
		// t*t ≤ p1p_l2 in exact arithmetic, so Abs only guards against a tiny negative from
		// rounding. Example: p1 = (0,0,0), p2 = (4,0,0), this = (1,3,0): L² = 16, a² = 10, b² =
		// 18, t = (16 + 10 − 18) / 8 = 1, result 10 − 1 = 9.
		return Math.Abs(p1p_l2 - t*t);
	}
	
	public float XYLineSegDist2(V3 p1, V3 p2) {
		
		// Determine length of line segment squared
		float p1p2_l2 = p1.XYDistance2(p2);

		// Determine length of 'this'
		float p1p_l2 = XYDistance2(p1);

		if (p1p2_l2 == 0) return p1p_l2; // done
		
		// Law of cosines
		
		float p1p2_l = Mathf.Sqrt(p1p2_l2);
		float p2p_l2 = XYDistance2(p2);
		
		// projection of the point onto the segment, measured from p1
		float t = (p1p2_l2 + p1p_l2 - p2p_l2) / (p1p2_l + p1p2_l);

		// Done
		if (t <= 0) return p1p_l2; 
		if (t >= p1p2_l) return p2p_l2; 
		return Math.Abs(p1p_l2 - t*t);
	}
	
	public float LineSegDist(V3 p1, V3 p2) {
		return RMath.Sqrt(LineSegDist2(p1,p2));
	}

	// Returns the squared distance to the nearest point on the segment, and that point.
	public float LineSegDist2(V3 p1, V3 p2, out V3 nearestPoint) {

		if(p2 == p1) nearestPoint=p1;
		else {
			V3 v = p2 - p1;
			float mag2 = v.Mag2;
			v = v.Normalize;
			float t = v.Dot (this - p1);
			// v is unit length here, so t is the projection length and t*t < mag2 tests whether it
			// falls before p2.
			nearestPoint = t<0? p1 : t*t < mag2? p1 + t * v : p2;
		}
		return Distance2(nearestPoint);
	}
	
	// returns intersection position shared in the x and y values
	// intersection height is the projected height at position p1 or p2 respectively
	// (the intersect z value is not included in the new intersection height) 
	// if none exists, returns V3.Empty.
	public static V3 LineSegmentIntersectionHeight(V3 p1, V3 p2, V3 q1, V3 q2, float p1h, float p2h, out float ph) {

		// extract desired from given vectors
		float x1 = p1.v.x;
		float y1 = p1.v.y;
		float x2 = p2.v.x;
		float y2 = p2.v.y;
		float x3 = q1.v.x;
		float y3 = q1.v.y;
		float x4 = q2.v.x;
		float y4 = q2.v.y;

		// d is the 2D cross product of the two directions; only x and y are used, and z is handled
		// after the crossing is found.
		float d  = (y4-y3)*(x2-x1) - (x4-x3)*(y2-y1);
		// ph is assigned before any early return so the out value is always set, 0 on a miss.
		ph = 0;

		// If d is zero, lines are parallel or the same
		if (d == 0) return V3.Empty;

		// q is the parameter along p1→p2 and is what places x, y, p1's depth and ph. p is the
		// parameter along q1→q2 and only places q1's depth.
		float numberQ = (x4-x3)*(y1-y3) - (y4-y3)*(x1-x3);
		float q = numberQ / d;
		
		// Bounds are inclusive, so segments that only touch at an endpoint still intersect.
		// Parallel or collinear overlapping segments return Empty at the d == 0 test.
		if (q<0 || q>1) return V3.Empty;
		
		float numberP = (x2-x1)*(y1-y3) - (y2-y1)*(x1-x3);
		float p = numberP / d;

		if (p<0 || p>1) return V3.Empty;
		
		float x = x1 + q*(x2-x1);
		float y = y1 + q*(y2-y1);
		
		float p1z = p1.v.z;
		float p2z = p2.v.z;
		float p1z_intersection = p1z + q*(p2z-p1z);
		
		// ph is an optional height of position p value multiplied by q 
		ph = p1h + q*(p2h-p1h);
		
		float q1z = q1.v.z;
		float q2z = q2.v.z;
		float q1z_intersection = q1z + p*(q2z-q1z);
		
		// The returned z is the q segment's depth minus the p segment's depth at the crossing, so
		// its sign tells which segment lies higher there.
		float depthIntersection = q1z_intersection - p1z_intersection;
		return new V3(x, y, depthIntersection);
	}
	
	public bool Inside(V3 min, V3 max) {
		return (v.x>min.v.x && v.x<max.v.x && v.y>min.v.y && v.y<max.v.y && v.z>min.v.z && v.z<max.v.z);
	}
	public bool InsideXY(V3 min, V3 max) {
		return (v.x>min.v.x && v.x<max.v.x && v.y>min.v.y && v.y<max.v.y);
	}
	public bool InsideXZ(V3 min, V3 max) {
		return (v.x>min.v.x && v.x<max.v.x && v.z>min.v.z && v.z<max.v.z);
	}
	public bool InsideYZ(V3 min, V3 max) {
		return (v.y>min.v.y && v.y<max.v.y && v.z>min.v.z && v.z<max.v.z);
	}
	
	public bool Outside(V3 min, V3 max) {
		return (v.x<min.v.x || v.x>max.v.x || v.y<min.v.y || v.y>max.v.y || v.z<min.v.z || v.z>max.v.z);
	}
	public bool OutsideXY(V3 min, V3 max) {
		return (v.x<min.v.x || v.x>max.v.x || v.y<min.v.y || v.y>max.v.y);
	}
	public bool OutsideXZ(V3 min, V3 max) {
		return (v.x<min.v.x || v.x>max.v.x || v.z<min.v.z || v.z>max.v.z);
	}
	public bool OutsideYZ(V3 min, V3 max) {
		return (v.y<min.v.y || v.y>max.v.y || v.z<min.v.z || v.z>max.v.z);
	}
	
	// Determine if val lies within the From, To bounds.
	// use the sign to identify direction, not the value order
	public bool FromToByInside(float val) {
		// A negative z means x is the upper bound and y the lower. Both ends are inclusive.
		return v.z < 0 ? val <= v.x && val >= v.y : val >= v.x && val <= v.y;
	}

	/// <summary>
	/// x varies fastest, then y, then z. The half-step tolerance keeps the last value near max
	/// despite accumulated float error. Example: min 0, max 1, step 0.5 gives 0, 0.5, 1 on each
	/// axis, 27 points. step must be positive or the loop never ends.
	/// </summary>
	public static IEnumerable IterateXYZ(V3 min, V3 max, float step) {
		V3 p = min;
		float halfStep = step / 2;

		while (p.v.z <= max.v.z + halfStep) {
			p = new V3(p.v.x, min.v.y, p.v.z);
			while (p.v.y <= max.v.y + halfStep) {
				p = new V3(min.v.x, p.v.y, p.v.z);
				
				while (p.v.x <= max.v.x + halfStep) {
					yield return p;
					p.v.x += step;
				}
				p.v.y += step;
			}
			p.v.z += step;
		}
	}
		
	/// <summary>
	/// x is from, y is to, z is the step. The step's sign is ignored and the direction comes from
	/// the order of x and y. Example: (0,1,0.25) yields 0, 0.25, 0.5, 0.75, 1; (1,0,0.25) yields
	/// the same values descending. A zero step never ends.
	/// </summary>
	public static IEnumerable IterateFromToBy(V3 fromToBy) {
		float v1 = fromToBy.v.x;
		float v2 = fromToBy.v.y;
		float dv = Math.Abs(fromToBy.v.z);
		
		if (v1<v2) {

			// Half a step of slack lets the endpoint through despite rounding in the repeated
			// additions.
			v2 += .5f * dv;
			for (float v=v1; v<=v2; v+=dv) yield return v;

		} else {

			v2 -= .5f * dv;
			for (float v=v1; v>=v2; v-=dv) yield return v;
		}
	}

	public static IEnumerable IterateFromToBy(V3 pFrom, V3 pTo, float d) {
		d = Math.Abs (d);
		V3 dP = (pTo - pFrom).Normalize * d;
		// Steps keep the fixed length d, so the last point can miss pTo by up to half a step.
		// Example: distance 10, d = 3 gives n = 3 and points at 0, 3, 6, 9. When pFrom == pTo,
		// Normalize yields zero and only pFrom is returned.
		int n = RMath.Round(pTo.Distance (pFrom) / d);

		V3 p = pFrom;
		for (int i=0; i<=n; i++, p += dP) {
			yield return p; // lock step, with complete step d, until reached target.
		}
	}
	
	public int MaxAxis { get { 
		float x = Math.Abs (v.x);
		float y = Math.Abs (v.y);
		float z = Math.Abs (v.z);
		// Ties go to the later axis: equal |x| and |y| checks y against z, and all equal returns
		// 2.
		return (x > y)? ((x > z)? 0 : 2) : ((y > z)? 1 : 2);
	} }

	// You only need to know the two axes to put on a texture, the third just puts it flat
	public V2i TextureAxes { get { switch (MaxAxis) {
		case 0 : return new V2i(1, 2);
		case 1 : return new V2i(0, 2);
		default: return new V2i(0, 1);
	} } }

	/// <summary>
	/// Projects onto the two axes other than the normal's dominant one, the plane most nearly
	/// facing the normal.
	/// </summary>
	public V2 TextureCoords(V3 normal) { V2i axes = normal.TextureAxes; return new V2(this[axes.x], this[axes.y]); }
	
	/// <summary>
	/// Lexicographic order on x, then y, then z. Anything that is not a V3, null included, sorts
	/// after.
	/// </summary>
	public int CompareTo(object obj) {
		if (obj is V3) {
			V3 p = (V3)obj;
			return v.x < p.v.x ? -1 : v.x > p.v.x ? 1 : v.y < p.v.y ? -1 : v.y > p.v.y ? 1 : v.z < p.v.z ? -1 : v.z > p.v.z ? 1 : 0;
		}
		return 1;
	}
	
	public V3 SwapXZ() { return new V3(v.z, v.y, v.x); }
	public V3 SwapXY() { return new V3(v.y, v.x, v.z); }
	public V3 SwapYZ() { return new V3(v.x, v.z, v.y); }
	
	public V3 GetDepthLocation(V3 p1, float depth) { // project depth 
		// Returns the point at distance depth from this toward p1, or Empty when depth lies
		// outside 0..distance. Example: this = (0,0,0), p1 = (10,0,0), depth 4 gives (4,0,0).
		V3 nan = Empty;
		
		// not possible outside of the line segment
		if (depth < 0) return nan;

		float d = Distance(p1);
		
		// not possible outside of the line segment 
		if (depth > d) return nan;

		// avoid division by zero
		if (d == 0) return this;
		
		// return a point at ratio depth / d along the segment (ratio = [0,1])
		return (p1 - this) * (depth / d) + this;
	}
	
	public V3 SetMinMax (V3 Min, V3 Max) {
		V3 p = this;
		RMath.SetMax (ref p.v.x, Min.v.x); RMath.SetMax (ref p.v.y, Min.v.y); RMath.SetMax (ref p.v.z, Min.v.z);
		RMath.SetMin (ref p.v.x, Max.v.x); RMath.SetMin (ref p.v.y, Max.v.y); RMath.SetMin (ref p.v.z, Max.v.z);
		return p;
	}
	
	// Get the average of the three values
	public float Average () { return (v.x + v.y + v.z)/3.0f; }

	// Swap values
	public static void Swap(ref V3 p1, ref V3 p2) { V3 t = p1; p1 = p2; p2 = t; }

	public static bool IsRayTriangleIntersection(V3 p0, V3 p1, V3 t0, V3 t1, V3 t2, out V3 p) {
		ERIntersect r = RayTriangleIntersection (p0, p1, t0, t1, t2, out p);
		// Hits beyond p1 are accepted as well, so p0→p1 acts as an open-ended forward ray here.
		// InPlane, Degenerate and hits behind p0 still count as misses.
		return r == ERIntersect.Intersects || r == ERIntersect.SegmentDoesNotIntersect; //override, allow out side the segment (the ray portion)
	}

	// Determine if the ray from p0 through p1 hits the triangle t0, t1, t2.
	// Returns p, the ray point where it intersects.
	public static ERIntersect RayTriangleIntersection(V3 p0, V3 p1, V3 t0, V3 t1, V3 t2, out V3 p) {
		// p stays Empty for degenerate, parallel and behind-the-start cases. A Disjoint result
		// found after the plane test leaves p at the plane hit, not Empty.
		p = V3.Empty;
		V3 u = t1 - t0;
		V3 v = t2 - t0;
		V3 n = u.Cross (v);		// triangle normal

		// degenerate triangle
		if (n.IsZero()) return ERIntersect.Degenerate;  

		V3 dir = p1 - p0;		// ray direction vector
		V3 w0 = p0 - t0;
		float a = -n.Dot(w0);  
		// b near zero (below 1e-6 in magnitude) means the ray runs parallel to the plane. InPlane
		// is reported only when a is exactly zero.
		float b = n.Dot(dir);
		
		// ray is parallel to triangle plane
		if (Math.Abs(b) < 1e-06f) { return a==0 ? ERIntersect.InPlane : ERIntersect.Disjoint; }  
		
		// get intersect point of ray with triangle plane
		float r = a / b;
		
		// ray points away from triangle
		if (r < 0.0f) return ERIntersect.Disjoint;	

		// r is the parameter along p0→p1: r = 0 at p0, r = 1 at p1, and r > 1 is past p1, reported
		// below as SegmentDoesNotIntersect.
		p = p0 + r * dir; 		// intersect point of ray and plane

		// is P inside T ...?
		float uu = (u.x * u.x + u.y * u.y + u.z * u.z);
		float uv = u.Dot(v);
		float vv = v.Dot(v);
		V3 w = p - t0;
		float wu = w.Dot(u);
		float wv = w.Dot(v);
		// s and t are the weights of u and v that rebuild w. The point is inside when s ≥ 0, t ≥ 0
		// and s + t ≤ 1, so edges and corners count as hits.
		float D = uv * uv - uu * vv;

		// Parametric: get and test parametric coords
		float s = (uv * wv - vv * wu) / D;
		if (s < 0.0 || s > 1.0) return ERIntersect.Disjoint;
		float t = (uv * wu - uu * wv) / D;
		if (t < 0.0 || (s + t) > 1.0) return ERIntersect.Disjoint; 
		
		// ray intersects triangle
		return r > 1 ? ERIntersect.SegmentDoesNotIntersect : ERIntersect.Intersects;
	}
	
	/// <summary>
	/// Swaps y and z and negates the old y, e.g. (1,2,3) → (1,3,−2).
	/// </summary>
	public V3 dUnity() { return new V3(x, z, -y); }

	public static implicit operator Vector3(V3 p) { return p.v; }
	public static implicit operator V3(Vector3 p) { return new V3 { v = p }; }
	/// <summary>
	/// Color32 channels are bytes, so this gives 0–255 values, while the V3(Color) constructor
	/// keeps Color's own channel values.
	/// </summary>
	public static implicit operator V3(Color32 p) { return new V3 { v = new Vector3(p.r, p.g, p.b) }; }
	
	public static bool operator ==(V3 a, V3 b) { return a.Equals(b); }
	public static bool operator !=(V3 a, V3 b) { return !(a == b); }

	/// <summary>
	/// These require every component to pass, so a &lt; b and a &gt; b can both be false; use
	/// CompareTo for a total order.
	/// </summary>
	public static bool operator < (V3 a, V3 b) { return a.v.x < b.v.x && a.v.y < b.v.y && a.v.z < b.v.z;  }
	public static bool operator > (V3 a, V3 b) { return a.v.x > b.v.x && a.v.y > b.v.y && a.v.z > b.v.z;  }
	public static bool operator <=(V3 a, V3 b) { return a.v.x <= b.v.x && a.v.y <= b.v.y && a.v.z <= b.v.z;  }
	public static bool operator >=(V3 a, V3 b) { return a.v.x >= b.v.x && a.v.y >= b.v.y && a.v.z >= b.v.z;  }
	
	public static V3 operator + (V3 a, V3 b) { return new V3(a.v.x + b.v.x, a.v.y + b.v.y, a.v.z + b.v.z);  }
	public static V3 operator + (V3 a, Color32 b) { return new V3(a.v.x + b.r, a.v.y + b.g, a.v.z + b.b);  }
	public static V3 operator + (V3 a, Vector3 b) { return new V3(a.v.x + b.x, a.v.y + b.y, a.v.z + b.z);  }
	public static V3 operator + (Vector3 a, V3 b) { return new V3(a.x + b.v.x, a.y + b.v.y, a.z + b.v.z);  }
	public static V3 operator + (V3 a, V3i b) { return new V3(a.v.x + b.v.x, a.v.y + b.v.y, a.v.z + b.v.z);  }
	public static V3 operator + (V3i a, V3 b) { return b + a; }
	public static V3 operator + (V3 a, float b) { return new V3(a.v.x + b, a.v.y + b, a.v.z + b);  }
	public static V3 operator + (float a, V3 b) { return b + a; }
	
	public static V3 operator -(V3 a) { return new V3(-a.v.x, -a.v.y, -a.v.z); }
	public static V3 operator -(V3 a, V3 b) { return new V3(a.v.x - b.v.x, a.v.y - b.v.y, a.v.z - b.v.z); }
	public static V3 operator -(V3 a, Vector3 b) { return new V3(a.v.x - b.x, a.v.y - b.y, a.v.z - b.z); }
	public static V3 operator -(Vector3 a, V3 b) { return new V3(a.x - b.v.x, a.y - b.v.y, a.z - b.v.z); }
	public static V3 operator -(V3 a, float b) { return new V3(a.v.x - b, a.v.y - b, a.v.z - b); }
	public static V3 operator -(float a, V3 b) { return new V3(a - b.v.x, a - b.v.y, a - b.v.z);  }
	
	public static V3 operator *(V3 a, V3 b) { return new V3(a.v.x * b.v.x, a.v.y * b.v.y, a.v.z * b.v.z); }
	public static V3 operator *(V3 a, V3i b) { return new V3(a.v.x * b.v.x, a.v.y * b.v.y, a.v.z * b.v.z);  }
	public static V3 operator *(V3i a, V3 b) { return b * a; }
	public static V3 operator *(V3 a, float b) { return new V3(a.v.x * b, a.v.y * b, a.v.z * b);  }
	public static V3 operator *(float a, V3 b) { return b * a; }
	
	/// <summary>
	/// A zero component in the divisor gives 0 for that component, never infinity or NaN. The float
	/// divisor version returns zero for 0.
	/// </summary>
	public static V3 operator /(V3 a, V3 b) { return new V3(b.v.x == 0 ? 0 : a.v.x / b.v.x, b.v.y == 0 ? 0 : a.v.y / b.v.y, b.v.z == 0 ? 0 : a.v.z / b.v.z); }
	public static V3 operator /(V3 a, V3i b) { return new V3(b.v.x == 0 ? 0 : a.v.x / b.v.x, b.v.y == 0 ? 0 : a.v.y / b.v.y, b.v.z == 0 ? 0 : a.v.z / b.v.z);  }
	public static V3 operator /(V3i a, V3 b) { return new V3(b.v.x == 0 ? 0 : a.v.x / b.v.x, b.v.y == 0 ? 0 : a.v.y / b.v.y, b.v.z == 0 ? 0 : a.v.z / b.v.z);  }
	public static V3 operator /(V3 a, float b) { return b==0? zero : new V3(a.v.x / b, a.v.y / b, a.v.z / b); }
	public static V3 operator /(float a, V3 b) { return new V3(b.v.x == 0 ? 0 : a / b.v.x, b.v.y == 0 ? 0 : a / b.v.y, b.v.z == 0 ? 0 : a / b.v.z);  }
	
	public static V3 operator ^(V3 a, int b) {
		switch (b) {
			case -3: return  1.0f / (a*a*a);
			case -2: return  1.0f / (a*a);
			case -1: return  1.0f / a;
			case 0: return  new V3 (1.0f);
			case 1: return  a;
			case 2: return  a * a;
			case 3: return  a * a * a;
			default: return new V3(RMath.Pow(a.v.x, b), RMath.Pow(a.v.y, b), RMath.Pow(a.v.z, b));
		}
	}
	
	public static V3 operator ^(V3 a, float b) {
		// Whole-number exponents go through the integer switch, so 2.0f takes the a*a path.
		if (RMath.Frac (b) == 0) return a ^ RMath.Round (b);
		// sqrt(a)/a equals a^-0.5, e.g. 4 → 2/4 = 0.5. The division operator turns zero components
		// into 0 instead of infinity.
		if (b == -0.5) return a.Sqrt / a;
		if (b == 0.5) return a.Sqrt;
		return new V3(RMath.Pow(a.v.x, b), RMath.Pow(a.v.y, b), RMath.Pow(a.v.z, b));
	}
	
	public static explicit operator V3(V3i p) { return new V3(p.v.x, p.v.y, p.v.z); }
	public static explicit operator V3(Color p) { return new V3(p.r, p.g, p.b); }
	public static explicit operator Color(V3 p) { return new Color (p.v.x, p.v.y, p.v.z);  }
}
}
