/*
 * Builds and queries a row of vertical slice lines across a slope, and declares serializable
 * soil-layer tab types. One Init lays out bare slices at a given spacing. The other samples
 * surface and soil elevations from two maps at roughly ten slices per unit. The lookup methods
 * then turn an x coordinate back into a slice or segment index using x0, x1 and dx, so an Init
 * must run before any lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using QPL;
using LorriMex;

/// <summary>
/// Slices are added in increasing x, and the index lookups assume x0, x1 and dx still describe the
/// current contents.
/// </summary>
public class RSliceLines : List<RSliceLine>
{
    public V2s topPnts;
    public float x0, x1;
    public RMap surfaceMap;
    RMap soilMap;

    public V2[] surfacePs;
    /// <summary>
    /// dx is the slice spacing set by either Init; minY is the floor used to size each slice's
    /// min_Fs array.
    /// </summary>
    public float dx = 0.1f, bottomY = -2, topY = 2, minY = -4;

    public RSliceLines()
    {
    }

    public void Init(float minX, float maxX, float sliceDX)
    {
        x0 = minX;
        x1 = maxX;
        dx = sliceDX;

        Clear();

        // The bound maxX + dx keeps a slice at maxX itself; e.g. 0 to 1 with spacing 0.5 gives
        // slices at 0, 0.5 and 1.0.
        for (float x = minX; x < maxX + dx; x += dx)
        {
            Add(new RSliceLine { x = x });
        }
    }

    public void Init(RMap surfaceMap, RMap soilMap, float minX, float maxX)
    {
        this.surfaceMap = surfaceMap;
        this.soilMap = soilMap;
        x0 = minX;
        x1 = maxX;

        // Spacing is chosen so the span splits into whole steps of about 0.1: minX 0, maxX 2.34
        // gives nPnts 23 and dx of about 0.1017.
        int nPnts = ((maxX - minX) * 10).Round();
        dx = (maxX - minX) / nPnts;

        Clear();

        // A zero span gives 0/0, which is NaN, so this check leaves the list empty.
        if (dx > 0)
        {
            for (float x = minX; x <= maxX; x += dx)
            {
                Add(GetSliceLine(x));
            }
        }
    }

    public float GetSurfaceElevation(float x)
    {
        return surfacePs == null || surfacePs.Length == 0 ? 0 : surfacePs.GetY(x);
    }

    /// <summary>
    /// Both maps are queried with input (x, 0), and their first output is taken as the elevation.
    /// </summary>
    public float GetSurfaceY(float x) { return surfaceMap.SetInput(new[] { x, 0 }).Outputs[0]; }
    
    public float GetSoilY(float x) { return soilMap.SetInput(new[] { x, 0 }).Outputs[0]; }

    public RSliceLine GetSliceLine(float sliceX)
    {
        RSliceLine sliceLine = new RSliceLine();
        float surfaceY = GetSurfaceY(sliceX), soilY = GetSoilY(sliceX);
        sliceLine.Top = new V2(sliceX, surfaceY);
        sliceLine.SoilElevations = new float[] { surfaceY, soilY };
        sliceLine.SliceSoilElevations = new float[] { surfaceY, soilY };
        // min_Fs gets one cell per dx step from minY up to the surface, each preset to 5; e.g.
        // surfaceY 2, minY -4, dx 0.1 gives 60 cells.
        int iC = ((surfaceY - minY) / dx).Round();
        sliceLine.min_Fs = new float[iC];
        sliceLine.min_Fs.SetValuesTo(5f);
        return sliceLine;
    }

    public RSliceLine GetSliceLineAt(float sliceX)
    {
        int i = GetSliceLineIndex(sliceX);

        // Out-of-range positions return null instead of throwing.
        return i >= 0 && i < Count ? this[i] : null;
    }

    public int GetSliceLineIndex(float sliceX)
    {
        // Counts whole dx steps from the first slice's top x, so first + 0.25 with dx 0.1 maps to
        // 2. An empty list yields 0, which GetSliceLineAt then rejects.
        return Count == 0 ? Count : ((sliceX - this[0].Top.x) / dx).Floor();
    }

    public int GetSegmentIndex(GameObject o)
    {
        return GetSegmentIndex(o.transform.localPosition.x);
    }

    public int GetSegmentIndex(float x)
    {
        // Maps x linearly from x0..x1 onto indices 0..n-1 and passes the result through
        // RMath.Clamp with bounds 0 and n-1; e.g. x0 0, x1 10, 11 slices and x 4.7 gives (int)4.7
        // = 4.
        int n = Count, i = RMath.Clamp(0, (int)((x - x0) / (x1 - x0) * (n - 1)), n - 1);
        return i;
    }
}

/// <summary>
/// Soil layer point
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Point", ERAtt.Description, "Soil Layer Point")]
public class RSoilLayerPoint : RTab
{

}

/// <summary>
/// List of soil layer points
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Points", ERAtt.Description, "Soil Layer Points")]
public class RSoilLayerPoints : RTab
{
}

/// <summary>
/// A soil layer
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Soil Layer", ERAtt.Description, "Soil Layer Parameters")]
public class RSoilLayer : RTab
{
    [RAtt(ERAtt.Name, "Material", ERAtt.Description, "Soil Layer Material")]
    public REntryLink MaterialLink;

    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "Q_u", ERAtt.Description, "Ultimate Pullout", 
        ERAtt.Unit, "lbf/ft", ERAtt.Format, "0")]
    public REntryFloat Qu;

    [RAtt(ERAtt.Name, "Points", ERAtt.Description, "Soil Layer Points",
        ERAtt.CanAddItems, false)]
    public REntryList PointsList; // of RSoilLayerPoints

    /// <summary>
    /// The as cast makes this null when the linked entry is not an RMaterial.
    /// </summary>
    public RMaterial Material { get { return MaterialLink.Link as RMaterial; } }

    /// <summary>
    /// The as cast returns null for an item of another type; an out-of-range i throws from the list
    /// indexer.
    /// </summary>
    public RSoilLayerPoints Soil(int i) { return PointsList.Items[i] as RSoilLayerPoints; } 

}

/// <summary>
/// List of soil layers
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Soil Layers", ERAtt.Description, "List of Soil Layers")]
public class RSoilLayers : RTab
{
}
