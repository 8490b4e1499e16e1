/*
 * Maps points in a box to a packed lattice addressed by one flat index. Points are d apart, rows
 * shift half a step in x by row and layer parity, and odd layers shift a further rh in y, so
 * neighbours form triangles and tetrahedra. SetMinMaxResolution must run first: it picks the
 * dimension from which extents reach the resolution and derives the step vector p and the counts
 * ni, nj and nk. IndexAt and IndexToPosition convert between points and indices, GetLinkIndexes
 * lists up to twelve neighbours, and GetNearestIndex and GetIndexNear combine them. The neighbour
 * queries share one LinkIndexes array, so each call overwrites the last result.
 */
using System.Collections.Generic;
using LorriMex;
using UnityEngine;

public class RTetra<RTetraElement> : List<RTetraElement> {
    protected ERMtDimension Dimension;
    public static float Sqrt3 = RMath.Sqrt3;
    public static float Sqrt23 = RMath.Sqrt2o3;
    /// <summary>
    /// d is the spacing between neighbouring lattice points and r is half of it. rh = r·√3/3 is the
    /// y offset of odd layers, the centre of a triangle of side d.
    /// </summary>
    public float d;
    public float r;
    public float rh;
    public V3 p;
    public V3 dAxis;
    /// <summary>
    /// Point counts per axis; the products are the plane and volume sizes used to split a flat
    /// index into i, j and k.
    /// </summary>
    public int ni;
    public int nj;
    public int nk;
    public int nij;
    public int nik;
    public int njk;
    public int nijk;
    public V3i Size;
    public int ElementN;
    protected RMinMax MinMax = new RMinMax() { Min = V3.zero, Max = new V3(10) };
    public V3 Min { get { return MinMax.Min; } set { MinMax.Min = value; } }
    public V3 Max { get { return MinMax.Max; } set { MinMax.Max = value; } }
    public V3 Extent() { return MinMax.Extent(); }
    public float Resolution = 1f;
    /// <summary>
    /// Result buffer for the neighbour queries: slots 0-5 hold higher-index neighbours, 6-11
    /// lower-index ones, and -1 marks an absent one.
    /// </summary>
    protected int[] LinkIndexes = new int[12];
    /// <summary>
    /// Inverses of 2x2 matrices built from d, r and the row height for the right-leaning and
    /// left-leaning directions. They are set only for the planar dimensions and are used by
    /// GetTriangleAt.
    /// </summary>
    M2 rM = M2.Empty;
    M2 lM = M2.Empty;

    public RTetra() {
        LinkIndexes.SetValuesTo(-1);
    }

    public void SetMinMaxResolution(V3 min, V3 max, float resolution) {
        MinMax.Min = min;
        MinMax.Max = max;

        Resolution = resolution;
        d = Resolution;
        r = d / 2;
        rh = r * Sqrt3 / 3;
        // Example: resolution 2 gives d=2, r=1, rh≈0.577 and step p = (2, 1.732, 1.633), the
        // column, row and layer spacing.
        p = new V3(d, Sqrt3 * r, Sqrt23 * d);

        SetDimension();
        // Lattice points per axis, counting both ends: a 0..10 box with p.x=2 gives floor(5)+1 = 6
        // columns.
        Size = ((Max - Min) / p).Floor() + 1;
        // Planar cases drop the unused axis to a count of 1. YZ moves the y and z counts into x
        // and y, so ni counts along y there. Line cases keep Size and set dAxis, the one-step
        // vector along their axis.
        switch(Dimension) {
            case ERMtDimension.DimXY:
                Size = new V3i(Size.x, Size.y, 1);
                rM = new M2(new float[] { d, 0, r, p.y }).Inverse();
                lM = new M2(new float[] { d, 0, -r, p.y }).Inverse();
                break;

            case ERMtDimension.DimYZ:
            Size = new V3i(Size.y, Size.z, 1);
            rM = new M2(new float[] { d, 0, r, p.y }).Inverse();
            lM = new M2(new float[] { d, 0, -r, p.y }).Inverse();
            break;

            case ERMtDimension.DimXZ:
                Size = new V3i(Size.x, 1, Size.z);
                rM = new M2(new float[] { d, 0, r, p.y }).Inverse();
                lM = new M2(new float[] { d, 0, -r, p.y }).Inverse();
                break;

            case ERMtDimension.DimX:
                dAxis = d * V3.right;
                break;

            case ERMtDimension.DimY:
                dAxis = d * V3.up;
                break;

            case ERMtDimension.DimZ:
                dAxis = d * V3.ZAxis;
                break;
        }

        ni = Size.x;
        nj = Size.y;
        nk = Size.z;
        nij = ni * nj;
        nik = ni * nk;
        njk = nj * nk;
        nijk = nij * nk;
        ElementN = Size.Product();
    }

    /// <summary>
    /// Takes the cell IndexAt picks and keeps it if it lies within half the resolution, compared
    /// squared. Otherwise it scans that cell's neighbours and returns the first within that
    /// tolerance, or else the closest seen, which can be the start cell.
    /// </summary>
    public int GetNearestIndex(V3 p) {
        int index = IndexAt(p);
        V3 position = IndexToPosition(index);
        float dist = position.Distance2(p);
        int nearestIndex = index;
        float normalError = (Resolution / 2f).Sqr();
        if (dist <= normalError) {
            return index;
        }

        int[] linkIndexes = GetLinkIndexes(index);
        foreach (int _index in linkIndexes) {
            if (_index >= 0) {
                V3 position1 = IndexToPosition(_index);
                float dist1 = position1.Distance2(p);
                if (dist1 <= normalError) {
                    return _index;
                }
                if (RMath.SetMin(ref dist, dist1)) {
                    nearestIndex = _index;
                }
            }
        }
        return nearestIndex;
    }

    /// <summary>
    /// Splits index = i + ni·(j + nj·k): with ni=4 and nj=3, index 17 gives k=1, j=1, i=1.
    /// </summary>
    public int[] GetLinkIndexes(int index) {
        LinkIndexes.SetValuesTo(-1);

        int k = index / nij;
        int kk = index % nij;
        int j = kk / ni;
        int i = kk % ni;
        bool jEven = (j % 2 == 0);
        bool kEven = (k % 2 == 0);
        // Here jkEven is true when row and layer parity match, the opposite of the flag in IndexAt
        // and IndexToPosition, so true means this row has no x shift.
        bool jkEven = !(jEven ^ kEven);

        GetForwardLinkIndexes(index, k, j, i, jEven, kEven, jkEven);
        GetBackLinkIndexes(index, k, j, i, jEven, kEven, jkEven);
        return LinkIndexes;
    }

    /// <summary>
    /// Same split, but only the forward slots 0-5 are filled; the rest stay -1.
    /// </summary>
    public int[] GetForwardLinkIndexes(int index) {
        LinkIndexes.SetValuesTo(-1);

        int k = index / nij;
        int kk = index % nij;
        int j = kk / ni;
        int i = kk % ni;
        bool jEven = (j % 2 == 0);
        bool kEven = (k % 2 == 0);
        bool jkEven = !(jEven ^ kEven);

        GetForwardLinkIndexes(index, k, j, i, jEven, kEven, jkEven);
        return LinkIndexes;
    }

    /// <summary>
    /// Same split, but only the backward slots 6-11 are filled.
    /// </summary>
    public int[] GetBackLinkIndexes(int index) {
        LinkIndexes.SetValuesTo(-1);

        int k = index / nij;
        int kk = index % nij;
        int j = kk / ni;
        int i = kk % ni;
        bool jEven = (j % 2 == 0);
        bool kEven = (k % 2 == 0);
        bool jkEven = !(jEven ^ kEven);

        GetBackLinkIndexes(index, k, j, i, jEven, kEven, jkEven);
        return LinkIndexes;
    }

    /// <summary>
    /// An unshifted row's next row is shifted right by r, so that row's points i and i-1 straddle
    /// this one; for a shifted row they are i and i+1. A slot is written only when the neighbour
    /// lies inside the grid.
    /// </summary>
    void GetForwardLinkIndexes(int index, int k, int j, int i, bool jEven, bool kEven, bool jkEven) {
        // forward
        if (i < ni - 1) {
            LinkIndexes[0] = index + 1;
        }
        if (j < nj - 1) {
            if (jkEven) {
                LinkIndexes[1] = index + ni;
                if (i > 0) {
                    LinkIndexes[2] = index + ni - 1;
                }
            } else {
                if (i < ni - 1) {
                    LinkIndexes[1] = index + ni + 1;
                }
                LinkIndexes[2] = index + ni;
            }
        }
        // Three neighbours in layer k+1 go into slots 3-5. Whether they sit one column left or
        // right and one row up or down follows the parities of k and j, matching the rh and r
        // shifts in IndexToPosition.
        if (k < nk - 1) {
            if (kEven) {
                if (jEven) {
                    LinkIndexes[3] = index + nij;
                    if (i > 0) {
                        LinkIndexes[4] = index + nij - 1;
                    }
                    if (j > 0) {
                        LinkIndexes[5] = index + nij - ni;
                    }
                } else {
                    if (i < ni - 1) {
                        LinkIndexes[3] = index + nij + 1;
                    }
                    LinkIndexes[4] = index + nij;
                    if (j > 0) {
                        LinkIndexes[5] = index + nij - ni;
                    }
                }
            } else {
                if (j < nj - 1) {
                    LinkIndexes[3] = index + nij + ni;
                }
                if (jEven) {
                    LinkIndexes[4] = index + nij;
                    if (i < ni - 1) {
                        LinkIndexes[5] = index + nij + 1;
                    }
                } else {
                    if (i > 0) {
                        LinkIndexes[4] = index + nij - 1;
                    }
                    LinkIndexes[5] = index + nij;
                }
            }
        }
    }
    /// <summary>
    /// Mirrors the forward pass toward the previous column, row and layer, writing slots 6-11; edge
    /// cells leave their missing slots at -1.
    /// </summary>
    void GetBackLinkIndexes(int index, int k, int j, int i, bool jEven, bool kEven, bool jkEven) {
        // backward
        if (i > 0) {
            LinkIndexes[6] = index - 1;
        }
        if (j > 0) {
            if (jkEven) {
                if (i > 0) {
                    LinkIndexes[7] = index - ni - 1;
                }
                LinkIndexes[8] = index - ni;
            } else {
                LinkIndexes[7] = index - ni;
                if (i < ni - 1) {
                    LinkIndexes[8] = index - ni + 1;
                }
            }
        }
        if (k > 0) {
            if (kEven) {
                if (jEven) {
                    LinkIndexes[9] = index - nij;
                    if (i > 0) {
                        LinkIndexes[10] = index - nij - 1;
                    }
                    if (j > 0) {
                        LinkIndexes[11] = index - nij - ni;
                    }
                } else {
                    if (i < ni - 1 && j < nj - 1) {
                        LinkIndexes[9] = index - nij + 1;
                    }
                    LinkIndexes[10] = index - nij;
                    if (j > 0) {
                        LinkIndexes[11] = index - nij - ni;
                    }
                }
            } else {
                if (j < nj - 1) {
                    LinkIndexes[9] = index - nij + ni;
                }
                if (jEven) {
                    LinkIndexes[10] = index - nij;
                    if (i < ni - 1) {
                        LinkIndexes[11] = index - nij + 1;
                    }
                } else {
                    if (j > 0 && i > 0) {
                        LinkIndexes[10] = index - nij - 1;
                    }
                    LinkIndexes[11] = index - nij;
                }
            }
        }
    }

    /// <summary>
    /// Rounds the point to the nearest lattice position per axis and clamps into the grid, so a
    /// point outside the box maps to an edge cell.
    /// </summary>
    public int IndexAt(V3 pnt) {
        switch(Dimension) {
            case ERMtDimension.DimXYZ: {
                int k = ((pnt.z - Min.z) / p.z).Round().Clamp(0, nk - 1);
                int j = ((pnt.y - Min.y) / p.y).Round().Clamp(0, nj - 1);
                bool jEven = (j % 2 == 0);
                bool kEven = (k % 2 == 0);
                bool jkEven = jEven ^ kEven;
                // Row and layer parities from a first rounding fix the x shift r; the row is then
                // recomputed after removing the odd layer's rh offset.
                int i = ((pnt.x - Min.x - (jkEven ? r : 0)) / p.x).Round().Clamp(0, ni - 1);
                j = ((pnt.y - Min.y - (kEven ? 0 : rh)) / p.y).Round().Clamp(0, nj - 1);
                int index = i + ni * (j + k * nj);
                return index;
            }
            case ERMtDimension.DimYZ: {
                // Size was remapped for YZ, so Size.x counts along y and Size.y along z; z uses
                // row height p.y and y uses the column step p.x.
                int k = ((pnt.z - Min.z) / p.y).Round().Clamp(0, Size.y - 1);
                bool kEven = (k % 2 == 0);
                int j = ((pnt.y - Min.y - (kEven ? 0 : r)) / p.x).Round().Clamp(0, Size.x - 1);
                int index = j + k * ni;
                return index;
            }
            case ERMtDimension.DimXZ: {
                int k = ((pnt.z - Min.z) / p.y).Round().Clamp(0, Size.z - 1);
                bool kEven = (k % 2 == 0);
                // Odd rows are shifted by r, which is removed before rounding to a column.
                int i = ((pnt.x - Min.x - (kEven ? 0 : r)) / p.x).Round().Clamp(0, Size.x - 1);
                int index = i + k * ni;
                return index;
            }
            case ERMtDimension.DimXY: {
                int j = ((pnt.y - Min.y) / p.y).Round().Clamp(0, Size.y - 1);
                bool jEven = (j % 2 == 0);
                int i = ((pnt.x - Min.x - (jEven ? 0 : r)) / p.x).Floor().Clamp(0, Size.x - 1);
                int index = i + j * ni;
                return index;
            }
            case ERMtDimension.Dim0: return 0;

            case ERMtDimension.DimX:
            case ERMtDimension.DimY:
            case ERMtDimension.DimZ: {
                int index = (int)Dimension / 2;
                // For DimX, DimY and DimZ, half the enum value gives the axis number 0, 1 or 2.
                return ((pnt - Min) / d).Round[index].Clamp(0, Size[index] - 1);
            }
        }
        return 0;
    }

    /// <summary>
    /// Planar lookup by column i and row j in the first layer.
    /// </summary>
    public V3 this[int i, int j] { get { return IndexToPosition(j * ni + i); } }

    /// <summary>
    /// Inverse of IndexAt: indices scale by p, differing row and layer parity adds r in x, and odd
    /// layers add rh in y. Example with d=2, Min zero, ni=4 and nj=3: index 17 is i=j=k=1, the
    /// parities match, giving (2, 2.309, 1.633).
    /// </summary>
    public V3 IndexToPosition(int index) {
        switch(Dimension) {
            case ERMtDimension.DimXYZ: {
                int k = index / nij;
                int kk = index % nij;
                int j = kk / ni;
                int i = kk % ni;
                bool jEven = (j % 2 == 0);
                bool kEven = (k % 2 == 0);
                bool jkEven = jEven ^ kEven;
                V3 v3 = Min + new V3(i * p.x + (jkEven ? r : 0), j * p.y + (kEven ? 0 : rh), k * p.z);
                return v3;
            }
            case ERMtDimension.DimXZ: {
                int i = index % ni;
                int k = index / ni;
                bool kEven = (k % 2 == 0);
                V3 v3 = Min + new V3(i * p.x + (kEven ? 0 : r), 0, k * p.y);
                return v3;
            }
            case ERMtDimension.DimYZ: {
                int j = index % ni;
                int k = index / ni;
                bool kEven = (k % 2 == 0);
                V3 v3 = Min + new V3(0, j * p.x + (kEven ? 0 : r), k * p.y);
                return v3;
            }
            case ERMtDimension.DimXY: {
                int i = index % ni;
                int j = index / ni;
                bool jEven = (j % 2 == 0);
                V3 v3 = Min + new V3(i * p.x + (jEven ? 0 : r), j * p.y, 0);
                return v3;
            }
            case ERMtDimension.Dim0: return V3.Empty;

            case ERMtDimension.DimX:
            case ERMtDimension.DimY:
            case ERMtDimension.DimZ: {
                // Each index moves one step of dAxis, length d, along the line's axis.
                return Min + index * dAxis;
            }
        }
        return V3.Empty;
    }

    /// <summary>
    /// Bit mask of the axes whose extent reaches the resolution, with x=1, y=2 and z=4; for
    /// example, extent (10, 0, 5) at resolution 1 gives 5.
    /// </summary>
    public void SetDimension() {
        V3 extent = Max - Min;
        Dimension = (ERMtDimension)((extent.x >= Resolution ? 1 : 0) + (extent.y >= Resolution ? 2 : 0) + (extent.z >= Resolution ? 4 : 0));
    }

    /// <summary>
    /// Projects the point onto the active plane and returns the three indices of the lattice
    /// triangle containing it, or V3i.Empty outside the box. The row J comes from flooring the
    /// height. Inside the row, the offset times rM and lM counts steps along the two slanted
    /// directions, and those counts pick an upward or downward triangle.
    /// </summary>
    public V3i GetTriangleAt(V3 Pnt) {
        V3i tri = V3i.Empty;
        V2i size;
        V2 pnt, min, max;
        switch(Dimension) {
            case ERMtDimension.DimXY:
                size = Size.ToV2iXY;
                pnt = Pnt.ToV2XY;
                min = Min.ToV2XY;
                max = Max.ToV2XY;
                break;
            case ERMtDimension.DimXZ:
                size = Size.ToV2iXZ;
                pnt = Pnt.ToV2XZ;
                min = Min.ToV2XZ;
                max = Max.ToV2XZ;
                break;
            default:
                size = Dimension == ERMtDimension.DimYZ ? Size.ToV2iXY : Size.ToV2iYZ;
                pnt = Pnt.ToV2YZ;
                min = Min.ToV2YZ;
                max = Max.ToV2YZ;
                break;
        }
        if (pnt.Outside(min, max)) { return tri; }
        V2 v = new V2(pnt.x - min.x, pnt.y - min.y);
        float j = v.y / p.y;
        int J = j.Floor();
        bool jEven = J.IsEven();
        if (jEven) {
            v.y -= J * p.y;
            V2 r = v * rM;
            V2 l = v * lM;
            int iR = r.x.Floor();
            int iL = l.x.Floor();

            // Adding J·size.x moves the corner indices into row J.
            tri = new V3i(iR + size.x, iR + 1, iL) + J * size.x;
            if (tri.y == tri.z) {
                tri.y += size.x;
                tri = tri.SwapXY();
                if (tri.x % size.x == 0 && tri.y % size.x == size.x - 1) { tri = V3i.Empty; }
            } else if (tri.y % size.x == 0 && tri.y % size.x == size.x - 1) { tri = V3i.Empty; }
        } else {
            v.y -= J * p.y;
            // Odd rows start r further right, so that shift is removed before counting.
            v.x -= r;
            V2 rv = v * rM;
            V2 lv = v * lM;
            int iR = rv.x.Floor();
            int iL = lv.x.Floor();

            tri = new V3i(iL, iL + size.x + 1, iR + 1) + J * size.x;
            if (tri.y == tri.x) {
                tri.y += size.x;
                tri = tri.SwapXY();
                if (tri.x % size.x == 0 && tri.y % size.x == size.x - 1) { tri = V3i.Empty; }
            } else if (tri.y % size.x == 0 && tri.x % size.x == size.x - 1) { tri = V3i.Empty; }
        }
        return tri;
    }

    /// <summary>
    /// Checks the three corners of the triangle under the point. The first corner within r,
    /// compared as r², is returned at once; otherwise the closest corner is returned.
    /// </summary>
    public int GetIndexNear(V3 pnt) {
        int index = 0;
        float err = r * r;
        float min = float.PositiveInfinity;
        V3i triangle = GetTriangleAt(pnt);
        for (int i = 0; i < 3; i++) {
            V3 p = IndexToPosition(triangle[i]);
            float dist = p.Distance2(pnt);
            if (dist <= err) {
                return triangle[i];
            } else if (RMath.SetMin(ref min, dist)) {
                index = triangle[i];
            }
        }
        return index;
    }
}
