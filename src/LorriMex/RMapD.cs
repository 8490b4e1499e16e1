/*
 * Interpolates a function from sample points. Each stored point owns a space with planes, a query
 * weights every space's output by its U, and the result is the normalized weighted average, with
 * derivatives taken by the quotient rule. SetInput picks the query point. WithOutput then stores
 * it through AddMapDSpace, which merges near-duplicates. Outputs and Derivatives recompute on
 * every read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriMex {
public class RMapD {
  public RMapDPoints MapDPoints = new RMapDPoints();
  public RMapDPoint MapDPoint = new RMapDPoint();
  public RMapDSpaces MapDSpaces = new RMapDSpaces();

  /// <summary>
  /// A point whose X lies within Distance2 1e-6 of an existing space is not added: its outputs are
  /// averaged into that space's point instead, and false tells WithOutput not to store it.
  /// </summary>
  public bool AddMapDSpace(RMapDPoint example) {
    var newMapDSpace = new RMapDSpace {
      MapDPoint = example };
    var X = example.X;
    
    foreach (RMapDSpace mapSpace in MapDSpaces) {
      if (mapSpace.MapDPoint.X.Distance2(X) < 1e-6f) {
        mapSpace.MapDPoint.Y.ForEach((y, i) =>
          mapSpace.MapDPoint.Y[i] = (mapSpace.MapDPoint.Y[i] + example.Y[i])/2 );
        return false;
      }
    }
    
    // Clears cached plane results so GetComputedOutput re-evaluates against the new X.
    MapDSpaces.ForEach(s => s.Planes.ForEach(p => p.isComputed = false));

    var movedPlanes = new List<RMapDPlane>();
    foreach (RMapDSpace mapSpace in MapDSpaces) {
      mapSpace.GetComputedOutput(X);
      // Only spaces giving the new point positive weight lose their planes with T strictly inside
      // (0, 1), or back planes with 1-T there. Each such space is then linked to the new space.
      if (mapSpace.U > 0) {
        for ( int i = mapSpace.Planes.Count-1; i >= 0; i-- ) {
          var plane = mapSpace.Planes[i];
          if (0 < plane.T && plane.T < 1) {
            movedPlanes.Add( plane );
            mapSpace.Planes.RemoveAt(i);
          }
        }
        
        for ( int i = mapSpace.BackPlanes.Count-1; i >= 0; i-- ) {
          var plane = mapSpace.BackPlanes[i];
          if (0 < 1-plane.T && 1-plane.T < 1) {
            movedPlanes.Add( plane );
            mapSpace.BackPlanes.RemoveAt(i);
          }
        }
        
        newMapDSpace.AddMapDPlane(mapSpace);
      }
    }
    // This will recreate some planes
    foreach (RMapDPlane plane in movedPlanes) {
      RMapDSpace mapSpace0 = plane.Point0.Space;
      RMapDPoint mapPoint = plane.Point1;
      // A removed plane comes back only if its first space still passes GetOutput at the second
      // point's X.
      if (mapSpace0.GetOutput(mapPoint.X))
        mapSpace0.AddMapDPlane(mapPoint.Space);
    }
    
    MapDSpaces.Add(newMapDSpace);
    
    return true;
  }
  
  double[] W; // Temporary work at CalcOutput
  double V;
  /// <summary>
  /// Needs at least one stored point, because it reads MapDPoints[0]. Example: two qualifying
  /// spaces with U 1 and 3 and outputs 10 and 20 give W = 70 and V = 4, so the output is 17.5.
  /// </summary>
  public double[] CalcOutput() {
    int n = MapDPoints[0].Y.Length;
    MapDPoint.Y = MapDPoint.Y.Resize(n);
    W = W.SetLength(n);
    W.SetValuesTo(0);
    V = 0;
    MapDSpaces.ForEach((mapSpace) => {
      mapSpace.Planes.ForEach(p => p.isComputed = false);
    });

    foreach (RMapDSpace mapSpace in MapDSpaces) {
      if (mapSpace.GetComputedOutput(MapDPoint.X)) {
        V += mapSpace.U;
        mapSpace.MapDPoint.Y.ForEach((y, i) => {
          W[i] += y *mapSpace.U;
        });
      }
    }
    // If the total weight is 0 the division is skipped, and Y keeps no weighted values.
    if (V != 0) {
      W.ForEach((w,i) => MapDPoint.Y[i] = w/V);
    }
    return MapDPoint.Y;
  }
  
  public bool IsBuilt { get { return MapDPoints.Count > 0; } }
  public RMapD SetInputWithOutput(V3 p) {
    return SetInput(p.x, p.y).WithOutput(p.z);
  }
  public RMapD SetInput(params double[] inputs) {
    // A fresh point is created so earlier points already stored in MapDPoints stay unchanged.
    MapDPoint = new RMapDPoint { X=inputs.Copy() };
    return this;
  }
  public RMapD WithOutput(params double[] outputs) {
    MapDPoint.Y = outputs.Copy();
    // The point is added to MapDPoints only when AddMapDSpace did not merge it.
    if (AddMapDSpace(MapDPoint)) {
      MapDPoints.Add(MapDPoint);
    }
    return this;
  }
  public RMapD WithIndexOutput(int i, int n) {
    var outputs = new double[n];
    // Builds a one-hot output; for example, i = 2 and n = 4 gives [0, 0, 1, 0].
    outputs[i] = 1;
    return WithOutput(outputs);
  }
  
  double[] SumBdU;
  double SumdU;
  double[,] DY;
  /// <summary>
  /// Reuses W and V from CalcOutput and forms (sum dU*y - W*sum dU/V)/V for each input i. The
  /// result is an m by n array with one row per output; all entries are 0 when V is 0.
  /// </summary>
  protected double[,] CalcDerivative() {
    double dU;
    CalcOutput();
    var n = MapDPoint.X.Length;
    var m = MapDPoint.Y.Length;
    SumBdU = SumBdU.SetLength(m);
    DY = DY.SetSize(m, n);
    for (int i=0; i < n; i++) {
      SumBdU.SetValuesTo(0);
      SumdU = 0;
      
      MapDSpaces.ForEach(mapSpace => {
        SumdU += dU = mapSpace.GetDerivative(i);
        mapSpace.MapDPoint.Y.ForEach((y,j) => {
          SumBdU[j] += dU * y;
        });
      });
      
      double invV = V != 0 ? 1 / V : 0;
      double V_SumdU = invV * SumdU;
      SumBdU.ForEach((x, j) => {
        DY[j,i] = invV * (x - W[j]*V_SumdU);
      });
    }
    
    return DY;
  }
  
  public double[] Outputs    { get { return CalcOutput(); } }
  public int OutputIndex()    { return CalcOutput().IndexOfMax(); }
  public double[,] Derivatives { get { return CalcDerivative(); } }
  
  public double GetOutputZ(V3 p) {
    return SetInput(p.x, p.y).Outputs[0];
  }
  
  public void SetMapDPoint(params V2[] ps) {
    foreach (V2 p in ps) {
      this.SetInput(p.x).WithOutput(p.y);
    }
  }
  
} 
}
