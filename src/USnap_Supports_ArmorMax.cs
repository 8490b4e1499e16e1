/*
 * Defines a slope facing support: it draws the facing line between two ground positions and rows
 * of anchors down that line in a 2D panel, lets a selected support be edited by dragging spheres,
 * and builds matching 3D planes, plates, nuts and nail lines. CalcSegments samples the ground
 * surface between the two positions into wallPs. DrawGui2 and Draw3DSupport then place anchor rows
 * along that polyline using C_d, S_V, L and delta from the first Nails entry. Dragging a sphere
 * writes back into the wall or nail values and calls CalcTForces, which rebuilds wallPs before the
 * base force calculation. A companion construction tab holds the construction number and sequence
 * and passes number changes on to the shared supports settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;

/// <summary>
/// Support whose facing, construction and anchor data live in three fixed entry lists, each read
/// through its first item only.
/// </summary>
[RAtt(ERAtt.Name, "ArmorMax", ERAtt.Description, "ArmorMax support specification")]
[System.Serializable]
public class USnap_ArmorMax : USnap_WallBase
{
    [RAtt(ERAtt.Name, "Facing", ERAtt.Description, "ArmorMax facing slope support", ERAtt.CanAddItems, false)]
    public REntryList Facing;

    [RAtt(ERAtt.Name, "Construction", ERAtt.Description, "Construction specification", ERAtt.CanAddItems, false)]
    public REntryList Construction;

    [RAtt(ERAtt.Name, "Anchors", ERAtt.Description, "Anchor sizes and locations", ERAtt.CanAddItems, false)]
    public REntryList Nails;

    /// <summary>
    /// Draggable handles: the two facing ends, the first and second anchor heads, and the first
    /// anchor tail. They are created lazily by DrawGui2 and reused on later draws.
    /// </summary>
    private GameObject sphereX0         = null;
    private GameObject sphereX1         = null;
    private GameObject sphereNailHead   = null;
    private GameObject sphereNailHead2  = null;
    private GameObject sphereNailTail   = null;

    /// <summary>
    /// Handle and line thickness, recomputed on every DrawGui2 from the panel text height: 1% of it
    /// when selected, 0.5% otherwise.
    /// </summary>
    float r = 0.25f;

    /// <summary>
    /// Offset from the pointer hit to the grabbed handle, fixed at pick time so the handle keeps
    /// its place under the pointer instead of jumping to it.
    /// </summary>
    private V2 clickP = default(V2);
    /// <summary>
    /// Handle currently being dragged, or null when nothing is grabbed.
    /// </summary>
    private GameObject Point = null;

    /// <summary>
    /// Pickable handles, filled once on the first full draw and used for hover highlighting.
    /// </summary>
    private List<GameObject> points = new List<GameObject>();
    /// <summary>
    /// Ground surface line objects, reused by index and trimmed by CalcSegments.
    /// </summary>
    private List<GameObject> surfaceLines = new List<GameObject>();

    /// <summary>
    /// Ground polyline along the facing, rebuilt by CalcSegments and read for every anchor depth
    /// position.
    /// </summary>
    public V2[] wallPs = null;

    public GameObject ArmorMax_Plane = null;
    /// <summary>
    /// 3D facing planes, one per wallPs segment, reused and trimmed by Draw3DSupport.
    /// </summary>
    List<GameObject> planes = new List<GameObject>();

    public GameObject bearingPlate = null;
    public Texture2D texture_ArmorMax = null;
    public float badAnchorAngleMax = 0f; // DEM mat (USnap_Levee_DEM_Mat2D): anchors this near square to the bank line are refused, degrees; 0: none
    
    /// <summary>
    /// 3D objects per anchor. Each entry holds the bearing plate at index 0, the nail line at index
    /// 1 and the nut at index 2.
    /// </summary>
    List<GameObjects> nailObjs = new List<GameObjects>();

    public USnap_ArmorMax()
    {
    }

    /// <summary>
    /// First Facing item as a segment, or null when the list is empty or the item is of another
    /// type.
    /// </summary>
    public USnap_ArmorMax_Segment wall
    {
        get
        {
            return Facing.Length == 0 ? null : Facing.Items[0] as USnap_ArmorMax_Segment;
        }
    }
    /// <summary>
    /// First Construction item, or null when the list is empty or the item is of another type.
    /// </summary>
    public USnap_ArmorMax_Construction construction
    {
        get
        {
            return Construction.Length == 0 ? null : Construction[0] as USnap_ArmorMax_Construction;
        }
    }
    /// <summary>
    /// Reads 0 when no construction item exists. Setting the value writes it into the construction
    /// entry and recalculates forces, and does nothing without a construction item.
    /// </summary>
    public override int constructionNumber
    {
        get
        {
            return construction == null ? 0 : (int)construction.ConstructionNumber;
        }
        set
        {
            if (construction != null)
            {
                construction.ConstructionNumber.v = value;
                CalcTForces();
            }
        }
    }
    /// <summary>
    /// First Nails item, or null when the list is empty or the item is not a USnap_Nails.
    /// </summary>
    public override USnap_Nails nails
    {
        get
        {
            return Nails.Length == 0 ? null : Nails[0] as USnap_Nails;
        }
    }

    /// <summary>
    /// Destroys the 2D handles and surface lines this support created, then nulls the handle fields
    /// so the next draw creates them again.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        foreach (GameObject point in points)
        {
            if (point != null && point.gameObject != null)
                Destroy(point.gameObject);
        }
        foreach (GameObject point in surfaceLines)
        {
            if (point != null && point.gameObject != null)
                Destroy(point.gameObject);
        }

        if (sphereNailHead != null)
            Destroy(sphereNailHead);
        sphereNailHead = null;

        if (sphereNailHead2 != null)
            Destroy(sphereNailHead2);
        sphereNailHead2 = null;

        if (sphereX0 != null)
            Destroy(sphereX0);
        sphereX0 = null;

        if (sphereX1 != null)
            Destroy(sphereX1);
        sphereX1 = null;
        
        if (sphereNailTail != null)
            Destroy(sphereNailTail);
        sphereNailTail = null;
    }

    /// <summary>
    /// Clears drawn objects before the base load so that nothing from an earlier load is left on
    /// screen. It then relabels the nail spacing entries and applies the shared construction
    /// number, which also triggers CalcTForces.
    /// </summary>
    public override void Load()
    {
        OnDestroy();
        base.Load();

        if (nails != null)
        {
            nails.S_V.Description = "Nail Spacing along slope gradient";
            nails.C_d.Description = "Distance along slope gradient from top of facing to top nail";
        }

        constructionNumber = (int)LSnap.Supports.Settings.ConstructionNumber;
    }

    public bool LeftMouse()
    {
        return RBase.mouseButton == 0;
    }

    /// <summary>
    /// Facing end at the horizontal position X.w.y, lifted to the ground surface there. This is
    /// also the end wallPs starts from after CalcSegments reverses it.
    /// </summary>
    public override V2 WallTop
    {
        get
        {
            return new V2(wall.X.w.y, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.y));
        }
    }
    /// <summary>
    /// Facing end at X.w.x, lifted to the ground surface there.
    /// </summary>
    public override V2 WallBase
    {
        get
        {
            return new V2(wall.X.w.x, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.x));
        }
    }
    /// <summary>
    /// Redraws the 2D view each GUI pass, in this order: end handles, anchor rows with their force
    /// lines, handle visibility, then mouse editing, which runs only while the support is selected.
    /// </summary>
    public override void DrawGui2()
    {
        base.DrawGui2();
        bool isSelected = IsSelected();

        if (Slope == null)
            return;

        if (construction == null || construction.ConstructionSequence == null)
            return;

        if (LSnap.SliceLines.Count == 0)
            return;

        // An empty sequence is treated as starting at stage 1, so cons[0] always exists for the
        // stage check below.
        int[] cons = construction.ConstructionSequence.v.ToInts();
        if (cons.Length == 0) cons = new int[] { 1 };

        r = (isSelected ? 0.01f : 0.005f)*RTab.Pkg.panelTextHeight;
        
        sphereX0 = RTab.Pkg.DrawSphere(sphereX0, transform, new V3(wall.X.w.x, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.x), 0), r, Color.magenta, 10);
        sphereX1 = RTab.Pkg.DrawSphere(sphereX1, transform, new V3(wall.X.w.y, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.y), 0), r, Color.magenta, 10);

        // Builds the polyline on demand; if it is still empty, for example with no slice lines
        // inside the facing bounds, nothing else can be placed.
        if (wallPs == null || wallPs.Length == 0)
        {
            CalcTForces();
            if (wallPs == null || wallPs.Length == 0)
                return;
        }

        // Anchor vector from head to tail, of length L, rotated by minus delta degrees. Example: L
        // 6 and delta 0 give (6, 0); a positive delta tilts the tail downward under this sign
        // convention.
        V2 v = (V2.XAxis * (float)nails.L).RotateDeg(-(float)nails.delta);
        V2 d = wallPs.GetDepthLocation((float)nails.C_d);

        int nailNum = 0;
        float maxDepth = wallPs.GetMaxDepth();
        int totalNails = 0;
        float xy = (float)nails.C_d;
        // Counts nail rows down the facing: first at C_d, then every S_V, while depth stays below
        // the facing's maximum. Example: C_d 1, S_V 1.5, max depth 5 gives rows at 1, 2.5 and 4,
        // so 3 nails. A zero or negative S_V gives only the first row.
        while(xy < maxDepth && (totalNails == 0 || (float)nails.S_V > 0))
        {
            totalNails++;
            xy += (float)nails.S_V;
        }

        // Before the first stage of the sequence is reached, no anchors are drawn. Example:
        // construction number 1 with a sequence starting at 2 gives 0 rows.
        if ((int)construction.ConstructionNumber < cons[0])
            totalNails = 0;

        // Row k has its head at depth C_d + k·S_V along wallPs and its tail at head + v. The first
        // row feeds the head and tail handles, and the second row feeds the second head handle.
        for (int k = 0; k < totalNails; k++)
        {
            float z = (float)nails.C_d + k * (float)nails.S_V;
            V2 pG = wallPs.GetDepthLocation(z);
            V2 pF = pG + v;
            if (nailNum == 0)
            {
                sphereNailHead = RTab.Pkg.DrawSphere(sphereNailHead, transform, pG.ToV3XY, r, Color.magenta, 10);
                sphereNailTail = RTab.Pkg.DrawSphere(sphereNailTail, transform, pF.ToV3XY, r, Color.magenta, 10);
            }
            else if(nailNum == 1)
            {
                sphereNailHead2 = RTab.Pkg.DrawSphere(sphereNailHead2, transform, pG.ToV3XY, r, Color.magenta, 10);
            }

            // NailList grows one row at a time because nailNum rises by exactly one each pass, so
            // nail(nailNum) always exists afterwards.
            if (nailNum == nails.NailList.Length)
                nails.NailList.AppendNewRowItem(nails);
            USnap_Nails_Nail nail = nails.nail(nailNum);

            nail.isInstalled = nailNum < totalNails;
            Color c = nail.isInstalled ? Color.black : Color.gray;
            nail.nailLine = RTab.Pkg.DrawLine(nail.nailLine, transform, pG.ToV3XY, pF.ToV3XY, r, c, 0);
            // A typed value moves the anchor here, after its forces were taken from the old place.
            bool moved = nail.StartPoint.w != pG || nail.EndPoint.w != pF;
            nail.StartPoint.w = pG;
            nail.EndPoint.w = pF;
            nail.delta.w = (float)nails.delta;
            nail.L.w = (float)nails.L;
            // Vertical drop from the facing top elevation down to this anchor head.
            nail.C_dH.w = WallTop.y - pG.y;

            c = nail.isInstalled ? Color.blue : Color.gray;
            // Force points are recomputed only when missing or when the head or tail moved, so an
            // unchanged anchor keeps its cached result.
            if (nail.tForcePnts == null || moved)
                nail.CalcTForces();

            if (nail.tForcePnts != null)
            {
                // One force line per consecutive pair of force points, reusing earlier objects.
                // Example: 4 points give 3 lines, and any lines past index 2 are destroyed and
                // cropped away.
                for (int i = 0; i < nail.tForcePnts.Length - 1; i++)
                {
                    if (nail.tForceLines.Count == i)
                        nail.tForceLines.Add(null);

                    nail.tForceLines[i] = RTab.Pkg.DrawLine(nail.tForceLines[i], transform, nail.tForcePnts[i].ToV3XY, nail.tForcePnts[i + 1].ToV3XY, r / 2, c, 0);
                }
                for (int i = nail.tForcePnts.Length - 1; i < nail.tForceLines.Count; i++)
                {
                    Destroy(nail.tForceLines[i]);
                }
                nail.tForceLines.CropLength(nail.tForcePnts.Length - 1);
            }

            nailNum++;
        }

        // Removes nail rows beyond those drawn this pass, calling OnDestroy first so their drawn
        // objects go with them.
        for (int k = nails.NailList.Length - 1; k >= nailNum; k--)
        {
            nails.nail(k).OnDestroy();
            nails.NailList.DeleteItem(k);
        }

        // The handle list is filled once, in a fixed order, from the five handles just drawn;
        // force calculation then runs again with them in place.
        if (points.Count == 0)
        {
            points.Add(sphereX0);
            points.Add(sphereX1);
            points.Add(sphereNailHead);
            points.Add(sphereNailHead2);
            points.Add(sphereNailTail);
            CalcTForces();
        }
        foreach (GameObject point in points)
            point.Active(isSelected);
        foreach (GameObject surfaceLine in surfaceLines)
            surfaceLine.Active(isSelected);
        sphereNailHead.Active(isSelected);
        sphereNailHead2.Active(isSelected);
        sphereX0.Active(isSelected);
        sphereX1.Active(isSelected);
        sphereNailTail.Active(isSelected);

        if (!isSelected)
            return;

        // Mouse editing. While the left button is held with no other IMGUI control owning the
        // mouse, the grabbed handle follows the pointer. Otherwise the grab is dropped and
        // hovering only highlights.
        var ev = RTab.Pkg.currentEvent;
        if (ev != null)
        {
            Camera cam = RTab.Pkg.cameraPanelView.GetComponent<Camera>();
            Vector2 posF = ev.mousePosition;
            // GUI event positions count y from the top, while ScreenPointToRay expects pixels
            // counted from the bottom, so y is flipped.
            posF.y = cam.pixelHeight - posF.y;
            Ray ray = cam.ScreenPointToRay(posF);
            RaycastHit hit;

            if (GUIUtility.hotControl == 0 && LeftMouse())
            {
                // Hit on the panel layer, which gives the pointer position in the panel plane;
                // without it the grab is released.
                bool mouseOver = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << RPackage.panelLayer);
                if (mouseOver)
                {
                    V2 p = mouseOver ? new V2(hit.point.x, hit.point.y) : V2.Empty;
                    if (Point)
                    {
                        // Moves the handle to the pointer plus the stored grab offset. The value
                        // tied to that handle is then derived from its new position.
                        Point.transform.localPosition = (p + clickP).ToV3XY;
                        if (Point == sphereX0)
                        {
                            // The left end handle only changes X.w.x, so the facing stays tied to
                            // the ground surface line.
                            wall.X.w = new V2(Point.transform.localPosition.x, wall.X.w.y);
                        }
                        else if (Point == sphereX1)
                        {
                            wall.X.w = new V2(wall.X.w.x, Point.transform.localPosition.x);
                        }
                        else if (Point == sphereNailHead)
                        {
                            // Top anchor depth becomes the straight distance from the top end
                            // handle to the dragged head.
                            nails.C_d.w = sphereX1.transform.localPosition.Distance(sphereNailHead.transform.localPosition);
                            Point.transform.localPosition = d.ToV3XY;
                        }
                        else if (Point == sphereNailHead2)
                        {
                            // Row spacing becomes the distance between the first and second anchor
                            // heads.
                            nails.S_V.w = sphereNailHead.transform.localPosition.Distance(Point.transform.localPosition);
                        }
                        else if (Point == sphereNailTail)
                        {
                            // Length and angle are taken from the head-to-tail vector. The y
                            // negation matches the minus sign used when v is built from delta.
                            V2 v1 = Point.transform.localPosition.ToV2XY() - sphereNailHead.transform.localPosition.ToV2XY();
                            nails.L.w = v1.Mag;
                            nails.delta.w = RMath.ATanDeg(-v1.y, v1.x);
                            ValueChanged(nails.delta);
                        }

                        // Every drag step rebuilds wallPs and the forces, so the next draw places
                        // anchors from the new values.
                        CalcTForces();
                    }
                    else
                    {
                        // 1024 equals 1 << 10, which matches the 10 passed when the handles are
                        // drawn. The hit handle is grabbed, colored magenta, and its offset from
                        // the pointer is recorded.
                        bool isPoint = Physics.Raycast(ray, out hit, Mathf.Infinity, 1024);
                        if (isPoint)
                        {
                            if (Point)
                            {
                                Point.GetComponent<Renderer>().material.color = Color.yellow;
                            }

                            Point = hit.collider.gameObject;
                            Point.GetComponent<Renderer>().material.color = Color.magenta;
                            clickP = Point.transform.localPosition.ToV2XY() - p;
                        }
                        else
                        {
                            if (Point)
                            {
                                Point.GetComponent<Renderer>().material.color = Color.yellow;
                            }
                            Point = null;
                            RBase.Status(string.Empty);
                        }
                    }
                }
                else
                {
                    if (Point)
                    {
                        Point.GetComponent<Renderer>().material.color = Color.yellow;
                    }
                    Point = null;
                    RBase.Status(string.Empty);
                }
            }
            else
            {
                // Not dragging: every handle returns to yellow, any grab is cleared, and only the
                // handle under the pointer is highlighted in magenta.
                for (int i = 0; i < points.Count; i++)
                {
                    if (points[i] != null && points[i].GetComponent<Renderer>() != null && points[i].GetComponent<Renderer>().material != null)
                        points[i].GetComponent<Renderer>().material.color = Color.yellow;
                }
                Point = null;
                bool isPoint = Physics.Raycast(ray, out hit, Mathf.Infinity, 1024);
                if (isPoint)
                {
                    int i = points.IndexOf(hit.collider.gameObject);
                    if (i >= 0 && i < points.Count && points[i] != null && points[i].GetComponent<Renderer>() != null && points[i].GetComponent<Renderer>().material != null)
                        points[i].GetComponent<Renderer>().material.color = Color.magenta;
                }
                else
                {
                    Point = null;
                    RBase.Status(string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Builds wallPs from slice line pairs, tested left to right. A pair straddling X.w.x
    /// contributes the ground point at X.w.x; a pair straddling X.w.y contributes the ground point
    /// at X.w.y; a pair lying fully between them contributes the top of its left line. The first
    /// matching case wins. Each matched pair also draws or reuses one yellow surface line.
    /// </summary>
    public void CalcSegments()
    {
        if (LSnap == null || nails == null || wall == null)
            return;

        int count = 0;
        List<V2> ps = new List<V2>();
        // Comparisons are strict, so a slice line at exactly X.w.x or X.w.y does not count as
        // straddling that bound.
        for (int i = 1; i < LSnap.SliceLines.Count; i++)
        {
            RSliceLine a = LSnap.SliceLines[i - 1];
            RSliceLine b = LSnap.SliceLines[i];
            if (a.x < wall.X.w.x && b.x > wall.X.w.x)
            {
                V2 p = new V2(wall.X.w.x, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.x));
                ps.AppendToPolyline(p);
                if (count == surfaceLines.Count)
                    surfaceLines.Add(null);
                surfaceLines[count] = RTab.Pkg.DrawLine(surfaceLines[count], transform, p.ToV3XY, b.Top.ToV3XY, r, Color.yellow, 0);
                count++;
            }
            else if (a.x < wall.X.w.y && b.x > wall.X.w.y)
            {
                V2 p = new V2(wall.X.w.y, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.y));
                ps.AppendToPolyline(p);
                if (count == surfaceLines.Count)
                    surfaceLines.Add(null);
                surfaceLines[count] = RTab.Pkg.DrawLine(surfaceLines[count], transform, a.Top.ToV3XY, p.ToV3XY, r, Color.yellow, 0);
                count++;
            }
            else if (a.x > wall.X.w.x && b.x < wall.X.w.y)
            {
                ps.AppendToPolyline(a.Top);
                if (count == surfaceLines.Count)
                    surfaceLines.Add(null);
                surfaceLines[count] = RTab.Pkg.DrawLine(surfaceLines[count], transform, a.Top.ToV3XY, b.Top.ToV3XY, r, Color.yellow, 0);
                count++;
            }
        }

        // Remove extra lines in the wake of slope faces that go outside of ArmorMax bounds
        for (int i = surfaceLines.Count - 1; i >= count; i--)
        {
            Destroy(surfaceLines[i]);
            surfaceLines.RemoveAt(i);
        }

        // Reversal makes the array start at the X.w.y end, the end WallTop reports, and C_d and
        // S_V depths are measured along the array from there.
        ps.Reverse();
        ps.RemoveRedunantPoints();
        wallPs = ps.ToArray();
    }

    /// <summary>
    /// Order matters. Notifying the delta entry comes first, then CalcSegments rebuilds wallPs,
    /// then the base calculation runs on the fresh polyline.
    /// </summary>
    public override void CalcTForces()
    {
        if(nails != null)
            ValueChanged(nails.delta);
        CalcSegments();
        base.CalcTForces();
    }

    USnap_Scene Plot
    {
        get
        {
            return LSnap.Scene;
        }
    }

    /// <summary>
    /// Builds the 3D facing and anchors from wallPs and the nail values placed by DrawGui2, so
    /// wallPs must already be built. Objects are reused by index and extras are destroyed, so
    /// repeated calls do not pile up copies.
    /// </summary>
    public void Draw3DSupport()
    {
        for (int i = 1; i < wallPs.Length; i++)
        {
            V2 a     = wallPs[i - 1];
            V2 b     = wallPs[i];
            V3 an    = a.ToV3XY;
            V3 bn    = b.ToV3XY;

            // One textured plane per polyline segment, shifted by half the wall width in z and
            // slightly up in y. Example: a segment 5 long with width 2 gets scale (0.5, 1, 0.2)
            // and texture scale (25, 10).
            if (i - 1 == planes.Count)
                planes.Add(Instantiate(this.ArmorMax_Plane));
            GameObject plane = planes[i - 1];
            plane.transform.parent = wall.transform;
            plane.name = "ArmorMax Plane " + i;
            plane.Active(true);

            V3 oset = new V3(0, 0.1f, ((float)wall.Width) / 2.0f);

            LorriMexExtensions.TransformPlaneToLine(plane, bn + oset, an + oset);
            plane.transform.localScale = new V3(bn.Distance(an) / 10, 1, ((float)wall.Width) / 10);
            plane.GetComponent<Renderer>().material.mainTextureOffset = new V2(-an.x, 0.75f);
            plane.GetComponent<Renderer>().material.mainTextureScale = new V2(plane.transform.localScale.x, plane.transform.localScale.z) * 50;
        }

        // Keeps exactly wallPs.Length - 1 planes, destroying the rest from the end.
        for (int i = planes.Count - 1; i >= 0 && i >= wallPs.Length - 1; i--)
        {
            Destroy(planes[i]);
            planes.RemoveAt(i);
        }

        // Uses the same row count rule as DrawGui2, so row k here matches nail(k) there.
        if (nails != null)
        {
            V2 v = (V2.XAxis * (float)nails.L).RotateDeg(-(float)nails.delta);
            float maxDepth = wallPs.GetMaxDepth();
            int totalNails = 0;
            float xy = (float)nails.C_d;
            while(xy < maxDepth && (totalNails == 0 || (float)nails.S_V > 0))
            {
                totalNails++;
                xy += (float)nails.S_V;
            }

            int n = 0;
            int staggerNum = 0;
            for (int k = 0; k < totalNails; k++)
            {
                float z = (float)nails.C_d + k * (float)nails.S_V;
                V2 pA = wallPs.GetDepthLocation(z);
                V2 pB = pA + v;
                USnap_Nails_Nail nail = nails.nail(k);
                float sh = (float)nail.Nails.S_H;
                // Anchors repeat across the wall width every S_H. With IsOffset, odd rows shift by
                // half of S_H. Example: width 3 and S_H 1 give z offsets 0, 1, 2, and 0.5, 1.5,
                // 2.5 on offset rows. An S_H of zero or less places none.
                for (float x = 0; x < (float)wall.Width && sh > 0; x += sh)
                {
                    float stag = (bool)nails.IsOffset && staggerNum % 2 == 1 ? sh / 2 : 0;
                    V3 an = (nail.StartPoint.w.ToV3XY + (V3.ZAxis * (x + stag)) + (V3.YAxis * 0.1f));
                    V3 bn = (nail.EndPoint.w.ToV3XY + (V3.ZAxis * (x + stag)) + (V3.YAxis * 0.1f));

                    GameObject oBearingPlate;
                    GameObject oNut;
                    // New anchors get a plate, a null slot for the nail line that DrawLinePrefab
                    // fills, and a nut, all in that order; existing anchors reuse their plate and
                    // nut.
                    if (n == nailObjs.Count)
                    {
                        nailObjs.Add(new GameObjects());
                        oBearingPlate = Instantiate(bearingPlate);
                        oBearingPlate.transform.parent = wall.transform;
                        oBearingPlate.name = "Bearing Plate " + n;
                        nailObjs[n].Add(oBearingPlate);

                        nailObjs[n].Add(null); // for nail

                        oNut = Instantiate(RPackage.This.Nut);
                        oNut.transform.parent = wall.transform;
                        oNut.name = "Nut " + n;
                        nailObjs[n].Add(oNut);
                    }
                    else
                    {
                        oBearingPlate = nailObjs[n][0];
                        oNut = nailObjs[n][2];
                    }

                    // dir points from the tail to the head, so the plate and nut sit just outside
                    // the head. The plate is pushed out by half the plate vector's magnitude
                    // divided by 1000, or by nothing when no anchor is set.
                    V3 dir = (an - bn).Normalize;
                    V3 off = an + (dir * (wall.facingArmorMax.anchor == null ? 0f : wall.facingArmorMax.anchor.A_plate.w.Mag / 1000f / 2f));
                    oBearingPlate.transform.position = off;
                    oBearingPlate.transform.EulerAnglesInDegrees(0f, 0f, -(float)nail.delta + 90);

                    if (wall.facingArmorMax.anchor != null)
                    {
                        oBearingPlate.transform.localScale = new V3((float)wall.facingArmorMax.anchor.b_PL, (float)wall.facingArmorMax.anchor.b_d, (float)wall.facingArmorMax.anchor.b_PL) / 1000f;
                    }

                    float scale = 0.0254f;
                    oNut.transform.position = off + (dir * scale);
                    // The nut is rotated to the actual head-to-tail angle in 3D, while the plate
                    // uses the nail's stored delta.
                    float delta = RMath.ATanDeg(an.y - bn.y, an.x - bn.x) + 90;
                    oNut.transform.EulerAnglesInDegrees(0f, 0f, delta);
                    oNut.transform.localScale = new V3(scale, scale * 2, scale);


                    // Show the nail inside the surcharge
                    V3 st = an + (dir * 0.1f); // back up the surcharge a little

                    nailObjs[n][1] = RPackage.DrawLinePrefab(nailObjs[n][1], RPackage.This.SoilNail, "SoilNail " + n, wall.transform, bn, st, scale, Color.white, 0);

                    n++;
                }
                staggerNum++;
            }

            // Destroys all three objects of any anchor beyond the count placed this call.
            for (int k = nailObjs.Count - 1; k >= n; k--)
            {
                foreach (GameObject g in nailObjs[k])
                {
                    Destroy(g);
                }
                nailObjs.RemoveAt(k);
            }
        }
    }
}

/// <summary>
/// Construction tab of one support. It reaches the support, the supports tab and the snap tab
/// through parent links, and each step returns null when a link is missing.
/// </summary>
[RAtt(ERAtt.Name, "Construction", ERAtt.Description, "Wall construction specification")]
[System.Serializable]
public class USnap_ArmorMax_Construction : RTab
{
    /// <summary>
    /// Slider from 0 to 40 that chooses how far the construction sequence has advanced; anchors
    /// appear once it reaches the sequence's first value.
    /// </summary>
    [RAtt(ERAtt.Name, "Construction #",   ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences", ERAtt.MinMax, 0, 40, ERAtt.Val, 40, ERAtt.Slider)]
    public REntryInt ConstructionNumber;

    [RAtt(ERAtt.Name, "Con_seq^",         ERAtt.Description, "Construction (stage cut) sequence, ie. \"1-5\" or \"2,4-6\"", ERAtt.Val, "7", ERAtt.ReadOnly, "ShowConstructionSequence", false)]
    public REntryString ConstructionSequence;

    public USnap_ArmorMax_Construction()
    {
    }

    public USnap_Supports_Settings Walls
    {
        get
        {
            return Supports == null ? null : Supports.Settings;
        }
    }
    public USnap LSnap
    {
        get
        {
            return Supports == null ? null : Supports.ParentTab as USnap;
        }
    }
    public USnap_Supports Supports
    {
        get
        {
            return ArmorMax == null ? null : (ArmorMax.ParentTab as USnap_Supports);
        }
    }
    public USnap_ArmorMax ArmorMax
    {
        get
        {
            return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_ArmorMax;
        }
    }

    /// <summary>
    /// True only with a snap tab present and no entries in the shared settings' Options.
    /// </summary>
    public bool ShowConstructionSequence
    {
        get
        {
            return LSnap != null && Walls.Options.Length == 0;
        }
    }

    /// <summary>
    /// A saved sequence edit recalculates slice lines. A number edit, saved or not, is copied into
    /// the shared settings and announced there with the same save flag. The base handling runs last
    /// in both cases.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save && entry == ConstructionSequence)
        {
            if (LSnap != null)
                LSnap.CalcSliceLines(true);
        }
        else if (entry == ConstructionNumber)
        {
            if (LSnap != null)
            {
                Walls.ConstructionNumber.v = (int)ConstructionNumber;
                Walls.ValueChanged(Walls.ConstructionNumber, null, save);
            }
        }

        base.ValueChanged(entry, prevVal, save);
    }
}
