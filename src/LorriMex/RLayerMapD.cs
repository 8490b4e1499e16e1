/*
 * Stacks several height surfaces, each an RMapD that maps (x, y) to z, and keeps objects for the
 * regions between them in returnObjs, which is expected to hold one more entry than MapDs. Build
 * or LayerBuild fills both lists from a mixed argument sequence. GetOutputAt and GetSurfaceZ then
 * evaluate every surface at a point's x and y.
 */
using System;
using System.Collections.Generic;

namespace LorriMex {

public class RLayerMapD {
  public RMapDs MapDs = new RMapDs();
  bool shouldBePoint;
  List<object> returnObjs = new List<object>();
  public RLayerMapD() {
  }
  public RLayerMapD(params object[] items) {
    Build(items);
  }

  /// <summary>
  /// Expects object, object, V3..., then object, V3... repeating. After the second object, each
  /// further object sets shouldBePoint, so the next V3 opens a new map and later V3s add points to
  /// it.
  /// </summary>
  public RLayerMapD Build(params object[] items) {
    foreach (object item in items) {
      if (item is V3) {
        if (shouldBePoint)
          MapDs.Add(new RMapD());
        if (MapDs.Count == 0)
          throw new ArgumentException("Expected an object instead of the V3 "+item);
        MapDs[MapDs.Count-1].SetInputWithOutput((V3)item);
        shouldBePoint = false;
      } else {
        if (shouldBePoint)
          throw new ArgumentException("Expected V3 instead of "+item);
        returnObjs.Add(item);
        if (returnObjs.Count > 1)
          shouldBePoint = true;
      }
    }
    return this;
  }
  
  public RLayerMapD LayerBuild(params object[] items) {
    for (var i=0; i < items.Length; i++) {
      var item = items[i];
      if (item is V3) {
        if (MapDs.Count == 0 && returnObjs.Count == 0)
          returnObjs.Add(null);
        MapDs.Add( new RMapD() );
        // Each unbroken run of V3 items fills one new map. A run at the very start gets a leading
        // null object, and a run at the very end gets a trailing one.
        for (;i < items.Length && items[i] is V3; ++i) {
          MapDs[MapDs.Count-1].SetInputWithOutput( (V3)items[i] );
        }
        if (i == items.Length)
          returnObjs.Add(null);
        // Steps back because the inner loop already moved past the run, and the for statement will
        // increment again.
        i--;
        
      } else {
        returnObjs.Add(item);
      }
        
    }
    return this;
  }

  public object GetOutputAt(V3 p) {
    var i = MapDs.Count-1;
    for (; i >= 0; i--) {
      var Z = MapDs[i].SetInput(p.x, p.y).Outputs[0];
      if (Z >= p.z) {
        break;
      }
    }
    // With no surface at or above p, i ends at -1 and returnObjs[0] is returned. If the
    // top-indexed map qualifies, returnObjs[Count] is returned.
    i++;
    if (i >= returnObjs.Count) {
      throw new ArgumentException("RLayerMapD not built correctly -- needs an object for the last element");
    }
    return returnObjs[i];
  }

  public double GetSurfaceZ(V3 p, out object output) {
    output = null;
    // With no maps the loop never runs and negative infinity is returned.
    double Z = double.NegativeInfinity;
    for (var i = MapDs.Count-1; i >= 0; i--) {
      if (MapDs[i].SetInput(p.x, p.y).Outputs[0].SetMax(ref Z)) {
        output = returnObjs[i+1];
      }
    }
    return Z;
  }
}
}
