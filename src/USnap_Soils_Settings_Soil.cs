/*
 * Holds one soil layer: its entered weight and strength values, the values derived from them, and
 * the mesh that draws the layer in the slope view. ValueChanged keeps TanPhi, Delta and the
 * bearing capacity factors in step with Phi. It also sets the pullout factor from the chosen
 * texture and, on a saved edit, has the parent USnap recalculate its slice lines. CalcSoilMesh
 * reads the layer elevations stored in those slice lines, so it needs them to have been calculated
 * first. When child points exist, the indexer and GetY read the layer's boundary back by linear
 * interpolation.
 */
using UnityEngine;
using System.Drawing.Printing;
using LorriMex;
using System;

[System.Serializable]
[RAtt(ERAtt.Name, "Soil",
ERAtt.Description, "Soil specifications")]
public class USnap_Soils_Settings_Soil : RTab
{
    [RAtt(ERAtt.Name, "Name",
    ERAtt.Description, "Name of soil")]
    public REntryString SoilName;
    [RAtt(ERAtt.Name, "Texture",
    ERAtt.Description, "Soil/rock Type")]
    public REntryTexture SoilTexture;
    [RAtt(ERAtt.Name, "Color",
    ERAtt.Description, "Soil color",
    ERAtt.Val, "white")]
    public REntryColor SoilColor;
    [RAtt(ERAtt.Name, "{g}'_s^",
    ERAtt.Description, "Effective unit weight of soil",
    ERAtt.Unit, "kN/m^3",
    ERAtt.Format, "0.#",
     ERAtt.ValUS, 120)]
    public REntryFloat GammaS;
    [RAtt(ERAtt.Name, "{f}'",
    ERAtt.Description, "Effective soil friction angle / angle of internal friction",
    ERAtt.Unit, "^o",
    ERAtt.Format, "0.#",
    ERAtt.Val, 33)]
    public REntryFloat Phi;
    /// <summary>
    /// Read-only on screen; ValueChanged writes it as two thirds of Phi, so Phi = 33 gives 22.
    /// </summary>
    [RAtt(ERAtt.Name, "{d}_s^",
    ERAtt.Description, "Wall-soil interface friction angle, {d} = 2/3{f}",
    ERAtt.Unit, "^o",
    ERAtt.Format, "0.#",
    ERAtt.ReadOnly)]
    public REntryFloat Delta;
    [RAtt(ERAtt.Name, "c'",
    ERAtt.Description, "Effective cohesion of soil",
    ERAtt.Unit, "kPa",
    ERAtt.Format, "0.0##",
    ERAtt.Val, 0)]
    public REntryFloat cohesion;
    [RAtt(ERAtt.Name, "q_u^",
    ERAtt.Description, "Ultimate bond strength",
    ERAtt.Unit, "kPa  ",
    ERAtt.Format, "0.0",
    ERAtt.ValUS, 14.5f)]
    public REntryFloat qu;
    [RAtt(ERAtt.Name, "q_ug^",
    ERAtt.Description, "Ultimate bond strength, ungrouted",
    ERAtt.Unit, "kPa  ",
    ERAtt.Format, "0.0",
    ERAtt.ValUS, 14.5f,
    ERAtt.ShowIf, "Show_qug", true)]
    public REntryFloat qug;
    [RAtt(ERAtt.Name, "N_c^",
    ERAtt.Description, "N_c^ bearing capacity factor",
    ERAtt.Format, "0.0",
    ERAtt.Val, 42.2f)]
    public REntryFloat Nc;
    [RAtt(ERAtt.Name, "N_q^",
    ERAtt.Description, "N_q^ bearing capacity factor",
    ERAtt.Format, "0.0",
    ERAtt.Val, 29.4f)]
    public REntryFloat Nq;
    [RAtt(ERAtt.Name, "N_{g}^",
    ERAtt.Description, "N_{g}^ bearing capacity factor",
    ERAtt.Format, "0.0",
    ERAtt.Val, 41.1f)]
    public REntryFloat Ngamma;
    /// <summary>
    /// Shown only when the project is not ASD; ValueChanged fills it from the project's pullout
    /// settings when the texture or colour is saved.
    /// </summary>
    [RAtt(ERAtt.Name, "{f}_PO^",
    ERAtt.Description, "Structural resistance factor for nail pullout",
    ERAtt.Format, "0.00",
    ERAtt.ShowIf, "isASD", false)]
    public REntryFloat Phi_PO;

    public Material SoilMaterial;
    Mesh SoilMeshProp = null;
    GameObject SoilMeshObj = null;

    /// <summary>
    /// Tangent of Phi in degrees; it is kept here so CalcBearingCapacityFactors and other readers
    /// need not recompute it, and it is refreshed on every Phi change and on Load.
    /// </summary>
    [HideInInspector]
    public float TanPhi;
    /// <summary>
    /// Lookup from Phi in degrees to Kpg for the Terzaghi branch; it is built the first time it is
    /// needed and then reused.
    /// </summary>
    RMap KpgMap;

    [HideInInspector]
    [RAtt(ERAtt.ShowIf, "showChildPoints", true)]
    public USnap_Soil_Points childPoints;

    /// <summary>
    /// Walks three levels up from the list that holds this soil; it yields null as soon as any link
    /// is missing or the top tab is not a USnap.
    /// </summary>
    public USnap LSnap
    {
        get
        {
            return ParentEntryList == null ? null : ParentEntryList.parentTab == null ? null : ParentEntryList.parentTab.ParentTab == null ? null : ParentEntryList.parentTab.ParentTab.ParentTab as USnap;
        }
    }
    public USnap_Slope ExistingSlope
    {
        get
        {
            return LSnap.Slope;
        }
    }
    public USnap_Soils Soils
    {
        get
        {
            return LSnap == null ? null : LSnap.Soils;
        }
    }
    public bool Show_qug
    {
        get
        { return RPackage.This.Package == ERPackage.LSnap || RPackage.This.Package == ERPackage.USnap; }
    }

    public bool isASD
    {
        get
        { return Pkg.Project.Settings.isASD; }
    }
    /// <summary>
    /// A new layer gets its name from the soils settings' ID generator, but only when the soils tab
    /// can be reached.
    /// </summary>
    public override void NewItem(REntryList list)
    {
        base.NewItem(list);
        if (Soils != null)
        {
            SoilName.v = Soils.Settings.GetNewID();
        }
    }
    /// <summary>
    /// Releases the mesh, its GameObject and the per-layer material, which CalcSoilMesh creates and
    /// this layer owns.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (SoilMesh != null)
        {
            Destroy(SoilMesh);
            SoilMesh = null;
        }
        if (SoilMeshObj != null)
        {
            Destroy(SoilMeshObj);
            SoilMeshObj = null;
        }
        if (SoilPalette != null)
        {
            Destroy(SoilPalette);
            SoilPalette = null;
        }
    }
    public Mesh SoilMesh
    {
        get { return SoilMeshProp; }
        set { SoilMeshProp = value; }
    }
    Material _SoilPalette;
    public Material SoilPalette
    {
        get { return _SoilPalette; }
        set { _SoilPalette = value; }
    }
    /// <summary>
    /// Averages GetInvNormal of unit weight, friction angle and cohesion into one value, which
    /// GetColor uses as the position on the WhiteRainbow palette.
    /// </summary>
    public float GetPaletteValue()
    {
        return RMathExtensions.Average(GammaS.GetInvNormal(), Phi.GetInvNormal(), cohesion.GetInvNormal());

    }

    public Color GetColor()
    {
        return RColor.PaletteColor(ERPalette.WhiteRainbow, GetPaletteValue(), 1);
    }

    /// <summary>
    /// Rebuilds the layer's band mesh from the slice lines. It does nothing while any elevation on
    /// the first slice line is still infinite.
    /// </summary>
    public void CalcSoilMesh()
    {
        if (LSnap == null) return;
        RSliceLines sls = LSnap.SliceLines;
        for (int i = 0; i < sls[0].SoilElevations.Length; i++)
            if (float.IsInfinity(sls[0].SoilElevations[i])) return;
        if (SoilMesh != null)
        {
            // DestroyImmediate frees the old objects at once, before their replacements are
            // created, whereas Unity's Destroy waits until the end of the frame.
            DestroyImmediate(SoilMesh);
            SoilMesh = null;
        }
        if (SoilMeshObj != null)
        {
            DestroyImmediate(SoilMeshObj);
            SoilMeshObj = null;
        }
        if (SoilPalette != null)
        {
            DestroyImmediate(SoilPalette);
        }
        // Each layer gets its own copy of the shared palette material, so its texture and colour
        // do not change other layers.
        SoilPalette = new Material(LSnap.palette);
        if (SoilTexture.v >= 0 && SoilTexture.v < SoilTexture.textures.Count)
        {
            SoilPalette.mainTexture = SoilTexture.textures[SoilTexture.v];
        }
        Mesh sm = null;
        SoilMeshObj = LSnap.CreateSliceMesh(ref sm, SoilPalette, (string)SoilName + " Mesh", Soils.transform,
        sls.Count);
        SoilMesh = sm;

        if (SoilMesh != null)
        {
            Vector3[] vs = SoilMesh.vertices;
            Vector2[] uvs = SoilMesh.uv;
            Vector3[] normals = SoilMesh.normals;
            float dz = -0.01f;
            // The chosen colour is applied with its alpha forced to 0.5, so the layer stays half
            // transparent.
            SoilPalette.color = SoilColor;
            SoilPalette.color = new Color(SoilPalette.color.r, SoilPalette.color.g, SoilPalette.color.b, 0.5f);
            int index = 0;
            // The layer's position in the settings list picks which SoilElevations entry is its
            // top; if the layer is not found, it falls back to 0.
            for (int i = 0; i < Soils.Settings.Soils.Length; i++)
                if (Soils.Settings.Soils[i] == this)
                {
                    index = i;
                    break;
                }
            // Each slice line adds two vertices: the even one at the layer's bottom (the next
            // layer's top, or bottomY for the last layer) and the odd one at its top, both clamped
            // to bottomY and set at z = -0.01.
            for (int i = 0; i < vs.Length / 2 - 1; i++)
            {
                RSliceLine sj = sls[i];
                V2 p0 = new V2(sj.x, sj.SoilElevations[index]), p1 = p0;
                if (index < Soils.Settings.Soils.Length - 1)
                {
                    p1.y = sj.SoilElevations[index + 1];
                }
                else
                {
                    p1.y = sls.bottomY;
                }
                if (p0.y < sls.bottomY) p0.y = sls.bottomY;
                if (p1.y < sls.bottomY) p1.y = sls.bottomY;
                vs[i * 2] = new V3(p1.x, p1.y, dz);
                vs[i * 2 + 1] = new V3(p0.x, p0.y, dz);
                // UVs are the world position scaled by 0.1, so a point at (20, 5) maps to (2, 0.5)
                // and the texture repeats every 10 units.
                float uvRatio = 0.1f;
                uvs[i * 2] = p1 * uvRatio;
                uvs[i * 2 + 1] = p0 * uvRatio;
                normals[i * 2] = new V3(0, 0, -1);
                normals[i * 2 + 1] = new V3(0, 0, -1);
            }
            SoilMesh.vertices = vs;
            SoilMesh.uv = uvs;
            SoilMesh.normals = normals;
            SoilMesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Drops the old mesh before base.Load, so the layer is redrawn from the loaded values; TanPhi
    /// is recalculated from the loaded Phi.
    /// </summary>
    public override void Load()
    {
        if (SoilMesh != null)
        {
            Destroy(SoilMesh);
            SoilMesh = null;
        }
        if (SoilMeshObj != null)
        {
            Destroy(SoilMeshObj);
            SoilMeshObj = null;
        }
        base.Load();
        TanPhi = Phi.w.TanDeg();
    }
    /// <summary>
    /// Running ValueChanged(Phi) after loading from a stream recalculates TanPhi, Delta and the
    /// bearing capacity factors without saving.
    /// </summary>
    public override void Load(RLoadStream b)
    {
        base.Load(b);
        ValueChanged(Phi);
    }

    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        // Nothing is updated, not even the base handler, until the layer sits under a USnap.
        if (LSnap == null) return;
        if (entry == SoilName)
        {
            if (Soils != null)
            {
                Soils.ResetTabMenu();
            }
        }
        else if (entry == Phi)
        {
            TanPhi = Phi.w.TanDeg();
            Delta.w = (float)Phi * 2 / 3;
        }
        // A saved texture or colour change sets Phi_PO from the texture's name; names other than
        // the four listed leave it as it was. Every other change recalculates the bearing capacity
        // factors instead.
        if (save && (entry == SoilTexture || entry == SoilColor))
        {
            string s = SoilTexture.GetVString();
            switch (s)
            {
                case "sand":
                    Phi_PO.w = Pkg.Project.Settings.pullout.Phi_PO_sand;
                    break;
                case "clay":
                    Phi_PO.w = Pkg.Project.Settings.pullout.Phi_PO_clay;
                    break;
                case "weathered_rock":
                    Phi_PO.w = Pkg.Project.Settings.pullout.Phi_PO_rock;
                    break;
                case "all":
                    Phi_PO.w = Pkg.Project.Settings.pullout.Phi_PO_all;
                    break;
            }
        }
        else CalcBearingCapacityFactors();
        // The slice lines hold the layers' weights, so a saved change recalculates them.
        if (save) LSnap.RecalcSliceLines();


        base.ValueChanged(entry, prevVal, save);
    }

    public bool showChildPoints
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Derives Nq, Nc and Ngamma from Phi. When CalcBearingCapacity is set, Phi = 30 gives Nq ≈
    /// 18.4, Nc ≈ 30.1 and Ngamma ≈ 22.4. If Terzaghi is also set, its branch runs afterwards and
    /// overwrites those values.
    /// </summary>
    public void CalcBearingCapacityFactors()
    {
        // TanPhi is refreshed first because both branches below read it.
        TanPhi = Phi.w.TanDeg();
        if (Soils.Settings.CalcBearingCapacity)
        {
            Nq.w = (45 + Phi / 2).TanDeg().Sqr() * (Mathf.PI * TanPhi).Exp();
            // At Phi = 0 TanPhi is 0, so Nc takes its limiting value π + 2 ≈ 5.14.
            Nc.w = TanPhi == 0 ? Mathf.PI + 2 : ((float)Nq - 1) / TanPhi;
            Ngamma.w = 2 * ((float)Nq + 1) * TanPhi;
        }
        if (Soils.Settings.Terzaghi)
        {
            // At Phi = 0, lnA and TanPhi are both 0, so Nq = 1 / (2 · cos²45°) = 1 and Ngamma
            // becomes 0.
            float lnA = (3f * Mathf.PI / 4f - Phi.w.ToRad() / 2) * TanPhi;
            Nq.w = lnA.Exp().Sqr() / (2 * (45 + Phi / 2).CosDeg().Sqr());
            // At Phi = 0 Terzaghi's Nc takes its limiting value 1.5π + 1 ≈ 5.71.
            Nc.w = TanPhi == 0 ? 1.5f * Mathf.PI + 1 : ((float)Nq - 1) / TanPhi;
            if (KpgMap == null)
            {
                KpgMap = new RMap();
                KpgMap.SetInput(0).WithOutput(10.8f);
                KpgMap.SetInput(5).WithOutput(12.2f);
                KpgMap.SetInput(10).WithOutput(14.7f);
                KpgMap.SetInput(15).WithOutput(18.6f);
                KpgMap.SetInput(20).WithOutput(25f);
                KpgMap.SetInput(25).WithOutput(35f);
                KpgMap.SetInput(30).WithOutput(52f);
                KpgMap.SetInput(35).WithOutput(82f);
                KpgMap.SetInput(40).WithOutput(141f);
                KpgMap.SetInput(45).WithOutput(298f);
                KpgMap.SetInput(50).WithOutput(800f);
            }
            float Kpg = KpgMap.SetInput((float)Phi).Outputs[0];
            Ngamma.w = TanPhi / 2 * (Kpg / (Phi.w.CosDeg().Sqr()) - 1);

        }
        else if (Soils.Settings.Meyerhof)
        {
        }
        else if (Soils.Settings.Hansen)
        {
        }
        else if (Soils.Settings.Vesic)
        {
        }

    }
    /// <summary>
    /// Casts the child point at index i; it returns null when there are no child points.
    /// </summary>
    USnap_Soil_Point Point(int i)
    {
        return childPoints == null ? null : (USnap_Soil_Point)childPoints.Points[i];
    }
    /// <summary>
    /// The getter returns V2.Empty when there are no child points; the setter needs child points to
    /// exist.
    /// </summary>
    public V2 this[int i]
    {
        get
        {
            return childPoints == null ? V2.Empty : ((IV2)childPoints.Points[i]).V2;
        }
        set
        {
            ((IV2)childPoints.Points[i]).V2 = value;
        }
    }
    public float GetY(float x)
    {
        int segmentI;
        return GetY(x, out segmentI);
    }
    /// <summary>
    /// Interpolates y linearly between child points ordered by x, and reports the segment used.
    /// With points (0,0), (10,5), (20,5): x = 4 gives 2 in segment 0; x = 25 is extended along the
    /// last segment to 5; x = -5 is extended along the first to -2.5. No points give negative
    /// infinity, and a single point gives its y for any x.
    /// </summary>
    public float GetY(float x, out int segmentI)
    {
        segmentI = 0;
        if (childPoints == null || childPoints.Points.Length == 0)
            return float.NegativeInfinity;
        float y = 0;

        int s = childPoints.Points.Length;
        if (s == 0) return float.NegativeInfinity;
        V2 p0 = this[0];
        if (s == 1)
            return p0.y;
        V2 p1 = this[s - 1];
        while (segmentI < s - 1)
        {
            p1 = this[segmentI + 1];
            if (x < p1.x || segmentI == s - 2)
            {
                y = (x - p0.x) / (p1.x - p0.x) * (p1.y - p0.y) + p0.y;
                break;
            }
            p0 = p1;
            ++segmentI;
        }
        return y;
    }
}
