/*
 * Stores an ordered list of 2D points and reads it as a piecewise-linear curve. GetY returns the
 * first or last point's y for any x outside their x range. Otherwise it walks consecutive pairs,
 * interpolates in the segment that holds x and reports that segment's index.
 */
using UnityEngine;
using LorriMex;

public class Module_Packet_Base_V2 : RTab {

    [RAtt(ERAtt.Name, "Points", ERAtt.Description, "Points")]
    public REntryList Points;

    public Module_Packet_Base_V2() { }

    public virtual void BuildSpheres() { }

    public V2 this[int i] {
        get { return (Points.Items[i] as IV2).V2; }
        set {
            (Points.Items[i] as IV2).V2 = value;
        }
    }

    public float GetY(float x) {
        int i;
        return GetY(x, out i);
    }

    public float GetY(float x, out int segmentI) {
        float y = 0;
        int n = Points.Length;
        segmentI = 0;
        if (n == 0) { return float.NegativeInfinity; }
        V2 p0 = this[0];
        if (n == 1) { return p0.y; }
        V2 pN = this[n - 1];
        if (x <= p0.x) { return p0.y; } else if (x >= pN.x) { segmentI = n - 1; return pN.y; }
        while (segmentI < n - 1) {
            pN = this[segmentI + 1];
            // Example: points (0,0) and (10,20) with x=5 give 5/10·20+0 = 10.
            if (p0.x <= x && x < pN.x) { return (x - p0.x) / (pN.x - p0.x) * (pN.y - p0.y) + p0.y; }
            p0 = pN;
            ++segmentI;
        }
        return y;
    }
}
