/*
 * A list of V3i points with bounds, tolerant lookups, a z-profile query and element-by-element
 * subtraction. Max and Min return V3i.zero for an empty list, and Extent is their difference.
 */
using System;
using System.Collections.Generic;
using LorriMex;

namespace LorriMex {

public class V3is : List<V3i> {

public V3is() {
}

/// <summary>
/// Folds ClampMax over every item, starting from the first.
/// </summary>
public V3i Max {
	get {
		if (Count == 0) { 
			return V3i.zero; 
		}
		V3i max_ = this[0];
		foreach (V3i v in this) {
			max_ = max_.ClampMax(v); 
		} 
		return max_;
	}   
}

public V3i Min {
	get { 
		if (Count == 0) { 
			return V3i.zero; 
		} 
		V3i min_ = this[0];
		foreach (V3i v in this) {
			min_ = min_.ClampMin(v); 
		} 
		return min_;
	}   
}

public V3i Extent() { 
	return Max - Min; 
}

/// <summary>
/// Uses AboutEquals rather than exact equality, and returns whether the point was added.
/// </summary>
public bool AddIfUnique(V3i a) { 
	foreach (V3i v in this) { 
		if (v.AboutEquals(a)) {
			return false; 
		}
	}
	Add(a);
	return true; 
}

public bool AboutContains(V3i p) { 
	foreach (V3i a in this) {
		if (a.AboutEquals(p)) {
			return true; 
		}
	}
	return false; 
}

/// <summary>
/// Treats the list as a polyline and linearly interpolates z on every segment whose x range spans
/// x, keeping the highest result; vertical segments contribute their higher end. Points (0,_,0) and
/// (2,_,4) give z = 2 at x = 1, and no spanning segment leaves NegativeInfinity.
/// </summary>
public float GetHighestZ(float x) {
	var highestZ = float.NegativeInfinity;
	for (int i = 0; i < Count - 1; i++) {
		if (this[i].v.x >= x && this[i + 1].v.x <= x || 
				this[i].v.x <= x && this[i + 1].v.x >= x) {
			if (this[i].v.x == this[i + 1].v.x) {
				RMath.SetMax(ref highestZ, Math.Max(this[i].v.z, this[i + 1].v.z));
			}
			else {
				RMath.SetMax(ref highestZ, this[i].v.z + (x - this[i].v.x) * (this[i + 1].v.z - this[i].v.z) / (this[i + 1].v.x - this[i].v.x));
			}
		}
	}
	return highestZ;
}

public RMinMax GetMinMax() {
    var minMax = new RMinMax();
    minMax.Init();
    foreach (var point in this) {
        ((V3)point).ClampMinMax(ref minMax.Min, ref minMax.Max);
    }
    return minMax;
}

/// <summary>
/// Subtracts index by index and throws when the counts differ.
/// </summary>
public static V3is operator -(V3is a, V3is b) {
    if (a.Count != b.Count)
        throw new Exception("Cannot subtract RP3is of different lengths");
    var result = new V3is();
    for (int i = 0; i < a.Count; i++)
        result.Add(a[i] - b[i]);
    return result;
}

} // end class
} // end namespace
