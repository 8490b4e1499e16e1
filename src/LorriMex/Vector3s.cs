/*
 * Polyline and polygon helpers on a list of Vector3: locating points by path length or by x,
 * bounds, point-to-polyline distances, polygon normal and area, ear removal into Triangles, and
 * ray tests over a triangle fan. The polygon methods wrap from the last point to the first, and
 * the path methods do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorriMex {
public class Vector3s : List<Vector3> { 
/// <summary>
/// Filled by Triangulate, with each triangle stored as three consecutive points.
/// </summary>
public Vector3s Triangles;

public Vector3s() {
}
public Vector3s(Vector3s poly) {
	foreach (var item in poly) {
		Add(item);
	}
}
public Vector3s(params Vector3[] pnts) {
	foreach (var item in pnts) {
		Add(item);
	}
}

#region Get
public Vector3 NewItem { get { return Vector3.zero; } }

public Vector3 GetDepthLocation(float depth) {
	int index;
	return GetDepthLocation(depth, out index);
}

/// <summary>
/// Walks the segments, subtracting their lengths until depth falls inside one. For
/// (0,0,0),(3,0,0),(3,4,0), depth 5 gives (3,2,0) with index 1; a depth past the end returns the
/// last point with index Count - 1.
/// </summary>
public Vector3 GetDepthLocation(float depth, out int index) {
	index = 0;
	int count = Count;
	float dist = 0;
	
	if (count == 0) {
		return(Vector3.zero);
	}else if (count == 1) { 
		return(this[0]);
	}
	
	Vector3 retVal;
	dist = RVector3Extensions.Distance(this[index], this[index + 1]); 
	while (index < count - 1) {
		dist = RVector3Extensions.Distance(this[index], this[index + 1]);
		if (depth < dist) {
			break;
		}
		depth -= dist;
		index++;
	};
	
	if (dist > 0 && index < count - 1) {
		retVal = (this[index + 1] - this[index]) * (depth/dist) + this[index];
	} else {
		index = count - 1;
		retVal = this[count - 1];	
	}
	return(retVal);
}

public float GetMaxDepth() {
	float depth = 0;
	for (int i = 1; i < Count; i++) {
		depth += RVector3Extensions.Distance(this[i], this[i - 1]);
	}
	return depth;
}

public Vector3 GetXLocation(float x) {
	int index;
	return GetXLocation(x, out index);
}

/// <summary>
/// Expects x to increase along the list and stops at the first segment whose end x is greater than
/// x. For (0,0,0),(2,0,2),(4,0,2), x = 1 gives (1,0,1) with index 0.
/// </summary>
public Vector3 GetXLocation(float x, out int index) {
	index = 0;
	int count = Count;
	float diff = 0;
	
	if (count == 0) {
		return(Vector3.zero);
	}else if (count == 1) { 
		return(this[0]);
	}
	
	Vector3 retVal;
	diff = this[index + 1].x; 
	while (index < count - 1) {
		diff = this[index + 1].x;
		if (x < diff) {
			break;
		}
		index++;
	};
	
	// diff is 0 once the walk reaches the end or meets a repeated x, and both cases return the
	// last point.
	diff = index < count - 1 ? this[index + 1].x - this[index].x : 0;
	if (diff > 0 && index < count - 1) {
		retVal = (this[index + 1] - this[index]) * ((x - this[index].x) / diff) + this[index];
	} else {
		index = count - 1;
		retVal = this[count - 1];	
	}
	return(retVal);
}

public Vector3 Max {
	get {
		if (Count == 0) {
			return Vector3.zero;
		}
		Vector3 max_ = this[0];
		foreach (var v in this)	{
			max_ = max_.ClampMax(v);
		}
		return max_;
	}
	
}

public Vector3 Min {
	get {
		if (Count == 0) {
			return Vector3.zero;
		}
		Vector3 min_ = this[0];
		foreach (var v in this) {
			min_ = min_.ClampMin(v);
		}
		return min_;	
	}
	
}

public Vector3 Extent() { 
	return Max - Min; 
}

public bool AddIfUnique(Vector3 a) { 
	foreach (var v in this) { 
		if (v.AboutEquals(a)) {
			return false;
		}
	}
	Add(a);
	return true;
}

/// <summary>
/// Keeps the smallest squared distance to the first point or any segment and takes the square root
/// once at the end; an empty list gives 0.
/// </summary>
public float Distance(Vector3 p) { 
	if (Count == 0) {
		return 0; 
	}
	float shortest = p.Distance2(this[0]);
	for (int i = 1; i < Count; i++) {
		shortest = Math.Min(shortest, p.LineSegDist2(this[i - 1], this[i]));
	}
	if (shortest == 0) {
		return 0;
	}
	return RMath.Sqrt(shortest);
}

public float Distance(Vector3 p, out Vector3 nearestPoint) { 
	float shortest2;
	Vector3 tempPoint;
	nearestPoint = p;
	if (Count == 0) {
		return 0; 
	}
	shortest2 = p.Distance2(this[0]);
	nearestPoint = this[0];
	for (int i = 1; i < Count; i++) {
		// nearestPoint is replaced whenever SetMin returns true for a segment; an empty list
		// leaves it equal to p.
		if (RMath.SetMin(ref shortest2, p.LineSegDist2(this[i - 1], this[i], out tempPoint))) {
			nearestPoint = tempPoint;
		}
	}
	if (shortest2 == 0) {
		return 0;
	}
	return RMath.Sqrt(shortest2);
}

public float XYDistance(Vector3 p) { 
	if (Count == 0) {
		return 0; 
	}
	float shortest = p.XYDistance2(this[0]);
	for (int i = 1; i < Count; i++) {
		shortest = Math.Min(shortest, p.XYLineSegDist2(this[i - 1], this[i]));
	}
	if (shortest == 0) {
		return 0;
	}
	return RMath.Sqrt(shortest);
}

public float XYClosedDistance (Vector3 p) { 
	if (Count == 0) {
		return 0; 
	}
	float shortest = p.XYDistance2(this[0]);
	// Running i up to Count adds the closing segment from the last point back to the first.
	for (int i = 1; i <= Count; i++) {
		shortest = Math.Min(shortest, p.XYLineSegDist2(this[i - 1], this[i % Count]));
	}
	if (shortest == 0) {
		return 0;
	}
	return RMath.Sqrt(shortest);
}

public bool AboutContains(Vector3 p) { 
	foreach (var v in this) {
		if (v.AboutEquals(p)) {
			return true; 
		}
	}
	return false; 
}

/// <summary>
/// Exact Equals, unlike the tolerance used by AboutContains.
/// </summary>
public bool Contains (Vector3 p) {
	return IndexOf(p) >= 0;
}

public int IndexOf (Vector3 p) {
	for (var i = 0; i < Count; i++) {
		if (this[i].Equals(p)) {
			return i;
		}
	}
	return -1;
}

public float GetHighestZ(float x) {
	var highestZ = float.NegativeInfinity;
	for (int i = 0; i < Count - 1; i++) {
		if (this[i].x >= x && this[i + 1].x <= x || 
				this[i].x <= x && this[i + 1].x >= x) {
			if (this[i].x == this[i + 1].x) {
				RMath.SetMax(ref highestZ, Math.Max(this[i].z, this[i + 1].z));
			}
			else {
				RMath.SetMax(ref highestZ, this[i].z + (x - this[i].x) * (this[i + 1].z - this[i].z) / (this[i + 1].x - this[i].x));
			}
		}
	}
	return highestZ;
}

public int MaxAxis() { 
	return Extent().MaxAxis(); 
}

/// <summary>
/// Sums, at every vertex, the cross product of the next edge with the previous one; a
/// counter-clockwise square in the XY plane gives +Z.
/// </summary>
public Vector3 Normal() { 
	var norm = Vector3.zero; 
	for (var i = 0; i < Count; i++) {
		norm += (this[(i + 1) % Count] - this[i]).Cross(this[(i + Count - 1) % Count] - this[i]);
	}
	norm = norm.NormalizeV();
	return norm;
}

public float Area() { 
	return Area(Normal()); 
}

/// <summary>
/// Half of the normal dotted with the summed vertex cross products. A counter-clockwise unit square
/// with a +Z normal sums to 2, giving 1, and the opposite winding gives -1.
/// </summary>
public float Area(Vector3 normal) { 
	var n = Vector3.zero;
	for (var i = 0; i < Count; i++) {
		n += this[i].Cross(this[(i + 1) % Count]);
	}
	return normal.Dot(n) / 2.0f;
}

public float FastArea(Vector3 normal) { 
	float area = 0; 
	int ma, i, j, k; 
	ma = normal.MaxAxis() + 2;
	for (i = 1, j = 2, k = 0; i <= Count; i++, j++, k++) { 
		area += this[i % Count][ma-1] * (this[j % Count][ma] - this[k][ma]);
	}
	area /= 2 * normal[ma-2]; 
	return area;
}

public bool IsConcaveVertex(int i) { 
	return IsConcaveVertex(i, Normal()); 
}

public bool IsConcaveVertex(int i, Vector3 normal) { 
	return !IsConvexVertex(i, normal); 
}

public bool IsConvexVertex(int i) { 
	return IsConvexVertex(i, Normal()); 
}

/// <summary>
/// Judged by the sign of the triangle's area against the normal: not negative, as the polygon turns.
/// Neighbours are not wrapped, so i must lie between 1 and Count - 2.
/// </summary>
public bool IsConvexVertex(int i, Vector3 normal) { 
	return new Vector3s(this[i - 1], this[i], this[i + 1]).Area(normal) >= 0;
}
#endregion

#region Triangulate
/// <summary>
/// Fewer than 3 points give no triangles, and exactly 3 are copied as they are. Otherwise convex
/// interior vertices are removed from a copy one at a time, each adding the triangle it forms with
/// its neighbours.
/// </summary>
public void Triangulate() { 
	Triangles = new Vector3s();
	if (Count < 3) {
		return; 
	}
	if (Count == 3) {
		foreach (var p in this) {
			Triangles.Add(p);
		}
		return;
	}
	var poly = new Vector3s(this);
	var n = Normal();
	while (poly.Count >= 3) {
		// Scanning downward means that removing vertex i leaves the lower indices still to be
		// visited unchanged; the ends are never tested, since IsConvexVertex does not wrap.
		for (int i = poly.Count - 2; i >= 1 && poly.Count >= 3; i--) {
			if (poly.IsConvexVertex(i, n)) {
				for (int j = i - 1; j <= i + 1; j++) {
					Triangles.Add(poly[j]);
				}
				poly.RemoveAt(i);
			}
		}
	}
}
#endregion

public bool RayIntersection(Vector3 p0, Vector3 p1) { 
	Vector3 p;
	return RayIntersection(p0, p1, out p); 
}

/// <summary>
/// Tests the fan of triangles (0, i, i + 1) in turn and returns true on the first Intersects or
/// SegmentDoesNotIntersect result; p holds the last value written by the test.
/// </summary>
public bool RayIntersection(Vector3 p0, Vector3 p1, out Vector3 p) {
	p = RVector3Extensions.Empty(default(Vector3));
	for (int i = 1; i < Count - 1; i++) {
		switch (RVector3Extensions.RayTriangleIntersection(p0, p1, this[0], this[i], this[i + 1], out p)) {
			case ERIntersect.Intersects:
			case ERIntersect.SegmentDoesNotIntersect:
				return true;
			default:
				break;
		}
	}
	return false;
}

/// <summary>
/// Subtracts index by index and throws when the counts differ.
/// </summary>
public static Vector3s operator -(Vector3s a, Vector3s b) {
	if (a.Count != b.Count)
		throw new Exception("Cannot subtract Vector3s of different lengths");
	var result = new Vector3s();
	for (int i = 0; i < a.Count; i++)
		result.Add(a[i] - b[i]);
	return result;
}
} // end class
}
