/*
 * Holds a box as Min and Max corners, by default x in [-20, 20] and y and z in [-10, 10]. It
 * derives its center, extent and random samples from those corners, and hands points to V3's
 * min/max routines together with both corners by reference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriMex {
  public class RMinMax {
    public V3 Min = new V3(-20,-10,-10);
    public V3 Max = new V3(20,10,10);

    /// <summary>
    /// For the default box the center is (0, 0, 0) and the extent is (40, 20, 20).
    /// </summary>
    public V3 Center() => (Min+Max)/2;
    public V3 Extent() => Max-Min;
    public RMinMax Init() {
      V3.InitMinMax(out this.Min, out this.Max );
      return this;
    }

    public void ClampMinMax(V3 p) {
      p.ClampMinMax( ref this.Min, ref this.Max );
    }

    public void ClampMinMax(List<V3> ps) {
      foreach (V3 p in ps) {
        ClampMinMax( p );
      }
    }
    
    public void ClampMinMax(RMinMax m) {
      // Both corners of the other box go through the same routine as single points.
      m.Min.ClampMinMax( ref this.Min, ref this.Max );
      m.Max.ClampMinMax( ref this.Min, ref this.Max );
    }
    
    public V3 MoveInside(V3 p) {
      return p.SetMinMax(this.Min, this.Max);
    }

    /// <summary>
    /// Samples x and y independently inside the box and ignores z.
    /// </summary>
    public Vector2 RandomRP2d() => new Vector2( RRandom.Float( Min.x, Max.x), RRandom.Float( Min.y, Max.y) );
    public V3 GetInvNormal(float p) {
      return new V3 (
        RVector2Extensions.GetInvNormal(new Vector2(Min.x, Max.x), p),
        RVector2Extensions.GetInvNormal(new Vector2(Min.y, Max.y), p),
        RVector2Extensions.GetInvNormal(new Vector2(Min.z, Max.z), p)
      );
    }
    public bool AboutEquals(RMinMax minMax) {
      // A null box compares unequal instead of throwing.
      if (minMax==null)
        return false;
      else
        return minMax.Min.AboutEquals(this.Min) && minMax.Max.AboutEquals(this.Max);
    }
  }
}
