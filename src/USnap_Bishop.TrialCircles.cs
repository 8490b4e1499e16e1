using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;

/// <summary>
/// The trial-circle search of the Modified Bishop analysis, started by CalcPrepare.
/// </summary>
public partial class USnap_Bishop
{
    /// <summary>
    /// One accepted trial circle: centre, radius, the soil layer it is bound to and its factor of
    /// safety.
    /// </summary>
    struct RTrialCircle
    {
        public V2 center;
        public float r;
        public int soilLayerI;
        public float fs;
        public bool found;
    }

    // Raised by every new search, so a search left behind by CleanUp or a newer search stops.
    int calcId;
    // Lower factors of safety than this are rejected by CalcSafetyFactor; it also marks "no circle".
    const float noCircleFs = 10f;

    /// <summary>
    /// A coarse grid of centres over the slope (also the factor of safety colour plot), with radii
    /// from the nearest ground point out to the nearer end of the profile, then rounds that refine
    /// centre and radius around the overall minimum and each wall's minimum. SNAP_2013 Standard
    /// gets the coarse round only.
    /// </summary>
    IEnumerator Calc_Coroutine()
    {
        int id = ++calcId;
        IsCalculating = true;
        RSliceLines sls = SliceLines;
        if (sls == null || sls.Count < 3 || sls.topPnts == null)
        {
            IsCalculating = false;
            yield break;
        }

        List<USnap_WallBase> walls = LSnap.Walls_Active.ToList();
        int soilN = LSnap.Soils.Settings.Soils.Length;
        int layer0 = CheckSoilLayerFailures && soilN > 1 ? 0 : soilN - 1;

        float minTopY = sls.Min(a => a.Top.y);
        float height = Mathf.Max(sls.topY - minTopY, 1f);
        float extent = Mathf.Max(sls.x1 - sls.x0, height);
        float resolution = Mathf.Max((float)BishopResolution, 0.01f);
        float spacing = Mathf.Max(resolution, extent / 30f);
        // Centres run over the slice range, from the lowest ground point to one profile height
        // (at least two spacings, so the lattice keeps rows for the mesh) above the highest.
        V2 min = new V2(sls.x0, minTopY), max = new V2(sls.x1, sls.topY + Mathf.Max(height, 2f * spacing));

        RTrialCircle best = new RTrialCircle { fs = noCircleFs };
        RTrialCircle[] wallBest = new RTrialCircle[walls.Count];
        for (int k = 0; k < walls.Count; k++)
            wallBest[k].fs = noCircleFs;
        V2[] wallX = walls.Select(w => w.WallTop.IsEmpty || w.WallBase.IsEmpty ? V2.Empty : new V2(Mathf.Min(w.WallTop.x, w.WallBase.x), Mathf.Max(w.WallTop.x, w.WallBase.x))).ToArray();

        oldElements = Elements;
        Elements = new RElements();
        Elements.SetMinMaxResolution(min.ToV3XY - 0.01f * V3.ZAxis, max.ToV3XY - 0.001f * V3.ZAxis, spacing);
        for (int i = 0; i < Elements.ElementN; i++)
            AddNewElement(Elements.IndexToPosition(i));
        Elements.BuildMesh2D();
        startFs = 5f;

        System.Diagnostics.Stopwatch frame = System.Diagnostics.Stopwatch.StartNew();
        foreach (RTetraElement e in Elements)
        {
            V2 c = e.Ball.Location.ToV2XY;
            e.Ball.v = noCircleFs;
            V2 rs = GetRadiusRange(c);
            for (float r = rs.x + spacing; r <= rs.y; r += spacing)
                for (int layer = layer0; layer < soilN; layer++)
                    TryCircle(c, r, layer, ref best, wallBest, wallX, ref e.Ball.v);

            float uvx = Mathf.Clamp(1 - fsColorScale.w.GetNormal(e.Ball.v), 0.01f, 0.99f);
            Elements.uv[e.Index] = new Vector2(uvx, 0);

            // Gives the frame back every 30 ms; a newer search or CleanUp ends this one.
            if (frame.ElapsedMilliseconds > 30)
            {
                yield return null;
                if (id != calcId || !IsCalculating) yield break;
                frame.Restart();
            }
        }
        Elements_BuildMesh2D = true;

        // Refinement: each round halves the step and searches 5 x 5 centres and 5 radii around the
        // best circles found so far, down to the chosen resolution.
        bool oneRound = Pkg.Package == ERPackage.SNAP_2013 && Pkg.Upgrade == ERUpgrade.Standard;
        float unused = noCircleFs;
        for (float step = spacing / 2f; !oneRound && step >= resolution / 2f; step /= 2f)
        {
            List<RTrialCircle> targets = new List<RTrialCircle>();
            if (best.found) targets.Add(best);
            foreach (RTrialCircle t in wallBest)
                if (t.found) targets.Add(t);
            foreach (RTrialCircle t in targets)
            {
                for (int i = -2; i <= 2; i++)
                    for (int j = -2; j <= 2; j++)
                        for (int m = -2; m <= 2; m++)
                            TryCircle(t.center + new V2(i, j) * step, t.r + m * step, t.soilLayerI, ref best, wallBest, wallX, ref unused);
                yield return null;
                if (id != calcId || !IsCalculating) yield break;
            }
            if (step <= resolution) break;
        }

        // Results: the overall minimum for this tab, and each wall's own minimum with the nail
        // forces along its circle.
        Converge(ref best);
        for (int k = 0; k < wallBest.Length; k++)
            Converge(ref wallBest[k]);
        List<RLine> lines = best.found ? CircleLines(best, Color.red) : new List<RLine>();
        FoS.w = best.fs;
        fs_center.w = best.found ? best.center : V2.zero;
        fs_radius.w = best.found ? best.r : 0;
        Set_FoS_Checks();
        oldCircles.AddRange(circles);
        circles.Clear();
        circles.AddRange(lines);

        for (int k = 0; k < walls.Count; k++)
        {
            USnap_WallBase wall = walls[k];
            RTrialCircle t = wallBest[k];
            wall.oldCircles.AddRange(wall.circles);
            wall.circles.Clear();
            wall.circle_fs = t.fs;
            wall.circle_center = t.found ? t.center : V2.zero;
            wall.circle_radius = t.found ? t.r : 0;
            if (t.found)
            {
                wall.circles.AddRange(CircleLines(t, Color.blue));
                SetNailResults(wall);
                wall.Calc();   // the wall's checks that read the nails' slip-surface results
            }
        }

        fsMeshObj_BuildMesh2D = true;
        IsCalculating = false;
    }

    /// <summary>
    /// Evaluates one circle and keeps it as the overall minimum, as the minimum of every wall whose
    /// face range the sliding mass overlaps, and as the lowest value at its centre (plotMin).
    /// </summary>
    void TryCircle(V2 c, float r, int layer, ref RTrialCircle best, RTrialCircle[] wallBest, V2[] wallX, ref float plotMin)
    {
        float fs;
        int i0, i1;
        // Every trial starts from the same value: the damped iteration stops once a step is below
        // 0.03, so a seed far below a circle's factor (another circle's) would stop short of it.
        startFs = 5f;
        if (r <= 0 || !CalcSafetyFactor(c, r, layer, out fs, out i0, out i1))
            return;
        RTrialCircle t = new RTrialCircle { center = c, r = r, soilLayerI = layer, fs = fs, found = true };
        if (fs < plotMin) plotMin = fs;
        if (fs < best.fs) best = t;

        float xa = SliceLines[i0].Failure.x, xb = SliceLines[i1].Failure.x;
        for (int k = 0; k < wallBest.Length; k++)
            if (!wallX[k].IsEmpty && xa <= wallX[k].y && xb >= wallX[k].x && fs < wallBest[k].fs)
                wallBest[k] = t;
    }

    /// <summary>
    /// The search compares circles by a factor that the damped iteration leaves up to about 0.1
    /// high; a reported circle's iteration is carried on (one more step a call) until it settles.
    /// </summary>
    void Converge(ref RTrialCircle t)
    {
        int i0, i1;
        for (int k = 0; k < 200 && t.found; k++)
        {
            float fs;
            startFs = t.fs;
            if (!CalcSafetyFactor(t.center, t.r, t.soilLayerI, out fs, out i0, out i1))
                return;
            bool done = Mathf.Abs(fs - t.fs) < 1e-4f;
            t.fs = fs;
            if (done)
                return;
        }
    }

    /// <summary>
    /// Re-runs the circle, so the slice lines hold its failure points, and returns the arc with the
    /// two radii to its ends.
    /// </summary>
    List<RLine> CircleLines(RTrialCircle t, Color color)
    {
        List<RLine> lines = new List<RLine>();
        float fs;
        int low, high;
        if (!CalcSafetyFactor(t.center, t.r, t.soilLayerI, out fs, out low, out high))
            return lines;
        V3 c = new V3(t.center.x, t.center.y, -0.2f);
        for (int i = low; i < high; i++)
        {
            V2 a = SliceLines[i].SliceFailure, b = SliceLines[i + 1].SliceFailure;
            lines.Add(new RLine { p0 = new V3(a.x, a.y, -0.2f), p1 = new V3(b.x, b.y, -0.2f), r = lineRadius, color = color });
        }
        V2 s = SliceLines[low].SliceFailure, f = SliceLines[high].SliceFailure;
        lines.Add(new RLine { p0 = c, p1 = new V3(s.x, s.y, -0.2f), r = lineRadius / 2, color = color });
        // The last line starts at the centre: UpdateGui puts the factor of safety text there.
        lines.Add(new RLine { p0 = c, p1 = new V3(f.x, f.y, -0.2f), r = lineRadius / 2, color = color });
        return lines;
    }

    /// <summary>
    /// Copies the forces CalcSafetyFactor left on the wall's nails for its last circle into the
    /// nail entries; the failure mode is that of the T-force row nearest the slip surface.
    /// </summary>
    void SetNailResults(USnap_WallBase wall)
    {
        if (wall.nails == null)
            return;
        // CircleLines has just run the wall's circle, so the nail temporaries belong to it.
        foreach (USnap_Nails_Nail nail in wall.nails.NailList.Items)
        {
            nail.TForce.w = nail._tForce;
            nail.L_fail.w = nail._L_Fail;
            nail.S.w = nail._sForce;
            string mode = string.Empty;
            if (nail._L_Fail > 0)
            {
                float d = float.PositiveInfinity;
                foreach (USnap_Nails_Nail_TForce row in nail.TForces.Items)
                    if (RMath.SetMin(ref d, Mathf.Abs((float)row.NailDist - nail._L_Fail)))
                        mode = row.FailureMode.v;
            }
            nail.Failure.v = mode;
        }
    }
}
