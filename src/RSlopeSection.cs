/*
 * Defines the slope section module, its sub-tabs for the existing slope, soil layers and ground
 * water, and the point-list item types behind them. Editing a point propagates angle, length or
 * position changes along the chain of later items, then calls the owning tab's BuildSpheres. For
 * the existing slope, that call also regenerates the cross-section mesh. BuildSlopeSection samples
 * the surface and each soil layer every 1 unit from -50 to 50 and stacks one vertex per boundary
 * in each column. It then joins adjacent columns with two triangles per band. The mesh is created
 * only after ActivateGameObjects has found Ground_Plane with a material.
 */
using System;
using System.Collections.Generic;
using QPL;
using LorriMex;
using UnityEngine;

/// <summary>
/// Set up the slope section sub-module
/// </summary>
[System.Serializable]
[RAtt(ERAtt.Name, "SlopeSection", ERAtt.Description, "Slope Section Module")]
public class Module_SlopeSection : RTab
{
    // A list of your sub module tabs:
    public Module_SlopeSection_ExistingSlope ExistingSlope;
    public Module_SlopeSection_SoilLayers SoilLayers;
    public Module_SlopeSection_GroundWater GroundWater;
    /// <summary>
    /// Created on first build and reused, so later rebuilds overwrite its arrays.
    /// </summary>
    public RShape slopeSection;

    public GameObject MainCamera, SlopeSection_Plane, SlopeSection_Plane_2, Ground_Plane, Ground_Plane_2;
    
    // return what module type I am
    public override ERModule ModuleType { get { return ERModule.SlopeSection; } }

    public override void StartGui()
    {
        base.StartGui();

        // Mesh building and muting the character's audio happen only when this module is the
        // selected one.
        if (IsSelected())
        {
            BuildSlopeSection();

            if (RTab.Pkg.characterController != null)
            {
                RTab.Pkg.characterController.GetComponent<AudioSource>().enabled = false;
            }
        }
    }

    public void BuildSlopeSection()
    {
        if (slopeSection == null)
        {
            slopeSection = new RShape();
        }

        // Fixed extent: nSeg = ceil(100 / 1) = 100 columns, starting at x = -50.
        V2 min = new V2(-50, 0), max = new V2(50, 50);
        float dx = 1;
        int nSeg = ((max.x - min.x) / dx).Ceil();

        // Each column writes SoilLayers.Length + 1 vertices, and the triangle indexing below
        // relies on that column stride.
        slopeSection.vertices = new Vector3[nSeg * (1 + SoilLayers.Length) * 3];
        float x = min.x;
        int i = 0;

        for (int iSeg = 0; iSeg < nSeg; iSeg++)
        {
            float ySurface = ExistingSlope.GetY(x);
            // The bottom vertex sits at min.y, which is 0, unless the surface dips lower.
            float y = Mathf.Min(ySurface, min.y);
            float z = -0.2f;
            slopeSection.vertices[i++] = new Vector3(x, y, z);

            for (int iSoil = SoilLayers.Length - 1; iSoil >= 1; iSoil--)
            {
                // Each boundary is clamped between the one below it and the surface, so heights
                // never decrease up the column; with bottom 0 and surface 10, a layer at 12
                // becomes 10 and one at -3 becomes 0.
                slopeSection.vertices[i++] = new Vector3(x, y = Mathf.Min(ySurface, Mathf.Max(y, SoilLayers[iSoil].GetY(x))), z);
            }

            slopeSection.vertices[i++] = new Vector3(x, ySurface, z);

            x += dx;
        }

        slopeSection.uv = new Vector2[slopeSection.vertices.Length];
        // uvRatioFix stretches u by the width-to-height ratio (100 / 50 = 2), so the texture has
        // the same scale on both axes; a vertex at (50, 50) maps to u 0.2, v 0.1.
        float uvRatioFix = (max.x - min.x) / (max.y - min.y);
        float uvScale = 0.1f;

        for (int iSeg = 0; iSeg < slopeSection.vertices.Length; iSeg++)
        {
            slopeSection.uv[iSeg] = new Vector2(
                ((slopeSection.vertices[iSeg].x - min.x) / (max.x - min.x) * uvRatioFix) * uvScale,
                ((slopeSection.vertices[iSeg].y - min.y) / (max.y - min.y)) * uvScale);
        }

        // There are nSeg - 1 gaps between columns, each holding Length bands of two triangles with
        // three indices each.
        slopeSection.triangles = new int[(nSeg - 1) * SoilLayers.Length * 6];
        int j = 0;

        for (int iSeg = 0; iSeg < nSeg - 1; iSeg++)
        {
            for (int iSoil = 0; iSoil < SoilLayers.Length; iSoil++)
            {
                // With two layers the stride is 3, so column 1, band 0 gives iPnt1 3 and iPnt2 6,
                // and the triangles (3, 6, 7) and (3, 7, 4).
                int iPnt1 = (iSeg * (SoilLayers.Length + 1)) + iSoil;
                int iPnt2 = iPnt1 + SoilLayers.Length + 1;

                slopeSection.triangles[j++] = iPnt1;
                slopeSection.triangles[j++] = iPnt2;
                slopeSection.triangles[j++] = iPnt2 + 1;
                
                slopeSection.triangles[j++] = iPnt1;
                slopeSection.triangles[j++] = iPnt2 + 1;
                slopeSection.triangles[j++] = iPnt1 + 1;
            }
        }

        // Without this material the arrays are still filled but no mesh is created.
        if (Ground_Plane != null && Ground_Plane.GetComponent<Renderer>() != null && Ground_Plane.GetComponent<Renderer>().material != null)
        {
            slopeSection.CreateMesh(transform, Ground_Plane.GetComponent<Renderer>().material);
        }
    }

    /// <summary>
    /// (Re)activate the game-objects associated with this module
    /// </summary>
    protected override void ActivateGameObjects()
    {
        base.ActivateGameObjects();
        // Camera and character are switched on before the scene objects are looked up by name. The
        // Active calls at the end need Ground_Plane and Ground_Plane_2 to have been found here.
        Pkg.mainCamera.Active(true);
        Pkg.characterController.Active(true);

        FindGameObject(ref MainCamera, "Main Camera");
        FindGameObject(ref SlopeSection_Plane, "SlopeSection_Plane");
        FindGameObject(ref SlopeSection_Plane_2, "SlopeSection_Plane_2");
        FindGameObject(ref Ground_Plane, "Ground_Plane");
        FindGameObject(ref Ground_Plane_2, "Ground_Plane_2");

        Ground_Plane.Active(true);
        Ground_Plane_2.Active(true);
    }
}

/// <summary>
/// Existing Slope
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Slope", ERAtt.Description, "Existing Slope")]
public class Module_SlopeSection_ExistingSlope : Module_Packet_Base_V2
{

    [RAtt(ERAtt.Name, "q_s^ Scale", ERAtt.Description, "Vertical scale for displaying surcharge load",
    ERAtt.MinMax, 1, 100, ERAtt.Val, 20, ERAtt.Slider, ERAtt.Format, "##0")]
    public REntryFloat qsScale;

    List<UnityEngine.GameObject> Arrow2s;

    public override void StartGui()
    {
        base.StartGui();

        Points.Description = "Existing Slope Points";

        BuildSurchargeArrows();
    }

    public Module_SlopeSection SlopeSection { get { return ParentTab as Module_SlopeSection; } }

    /// <summary>
    /// Overridden so that every sphere rebuild of the surface points also regenerates the parent's
    /// cross-section mesh.
    /// </summary>
    public override void BuildSpheres()
    {
        base.BuildSpheres();

        BuildSurchargeArrows();

        SlopeSection.BuildSlopeSection();
    }

    void BuildSurchargeArrows()
    {
    }


}

/// <summary>
/// Base class for Existing Slope item
/// </summary>
[Serializable]
public class Module_SlopeSection_ExistingSlope_Item : RTab, IV2
{
    [RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates", ERAtt.Unit, "ft", ERAtt.Format, "0.0")]
    public REntryV2 XY;

    [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Angle in degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0", ERAtt.MinMax, -90, 90, ERAtt.Slider)]
    public REntryFloat Angle;

    [RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Horizontal length of segment", ERAtt.Unit, "ft", ERAtt.Format, "0.0")]
    public REntryFloat HLen;

    [RAtt(ERAtt.Name, "L", ERAtt.Description, "Length of segment", ERAtt.Unit, "ft", ERAtt.Format, "0.0")]
    public REntryFloat Len;

    [RAtt(ERAtt.Name, "q_s", ERAtt.Description, "Surcharge load on slope segment, in horizontal and vertical components, as a linearly interpolated range (0x0~100)",
    ERAtt.Unit, "psf", ERAtt.Format, "0")]
    public REntryV2Range qs;

    /// <summary>
    /// Set while this item's own edit is being propagated, so a nested ValueChanged on the same
    /// item returns at once.
    /// </summary>
    bool InValueChanged;

    public REntryV2 EntryV2 { get { return XY; } }
    public V2 V2 { get { return EntryV2.v; } set { EntryV2.v = value; } }
    public GameObject sphere { get; set; }
    /// <summary>
    /// Null when the parent is not a Module_SlopeSection, and OnListChange then skips notifying the
    /// existing-slope tab.
    /// </summary>
    public Module_SlopeSection SlopeSection { get { return ParentTab as Module_SlopeSection; } }
    public Module_SlopeSection_ExistingSlope ExistingSlope { get { return SlopeSection.ExistingSlope; } }

    public override void OnListChange()
    {
        base.OnListChange();
        UpdateSphere();
        
        if (SlopeSection != null)
        {
            ExistingSlope.OnListChange();
        }
    }

    public void UpdateSphere()
    {
        // The sphere is redrawn at XY.w: magenta when its row is selected, yellow otherwise.
        sphere = Pkg.DrawSphere(sphere, transform, new V3(XY.w.x, XY.w.y, 0), 0.2f, RowSelected ? Color.magenta : Color.yellow, 10);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (sphere != null) { Destroy(sphere); }
    }

    public override void ValueChanged(REntry entry, object prevVal, bool save)
    {
        if (ParentEntryList == null) { return; }

        System.Collections.Generic.List<RTab> items = ParentEntryList.Items;
        int i = items.IndexOf(this);
        // Items missing from the parent list are ignored.
        if (i < 0 || i >= items.Count) { return; }
        if (InValueChanged) { return; }
        InValueChanged = true;

        // An XY edit starts one item back and re-derives angle, length and horizontal length for
        // each segment from there to the end. The values come from the difference vector to the
        // next point; e.g. (0,0) then (3,4) gives HLen 3.
        if (entry == XY)
        {
            for (int j = Math.Max(0, i - 1); j < items.Count-1; j++)
            {
                Module_SlopeSection_ExistingSlope_Item item0 = (Module_SlopeSection_ExistingSlope_Item)items[j];
                Module_SlopeSection_ExistingSlope_Item item1 = (Module_SlopeSection_ExistingSlope_Item)items[j+1];

                V2 subv = item1.XY.v - item0.XY.v;
                V2 ap = subv.ToAmpPhase();
                item0.Angle.v = ap.y.ToDeg();
                item0.Len.v = ap.x;
                item0.HLen.v = subv.x;
                item0.OnListChange();
                // The last item starts no segment, so its angle and lengths are zeroed.
                if (j == items.Count - 2)
                {
                    item1.Angle.v = 0;
                    item1.Len.v = 0;
                    item1.HLen.v = 0;
                    item1.OnListChange();
                }
            }
        }
        else
        {
            // For any other entry, positions are rebuilt forward. Each item's dependent length is
            // re-derived first, then the next point is placed at this point plus the polar pair
            // (Len, Angle) converted by ToIQ.
            for (int j = i; j < items.Count - 1; j++)
            {
                Module_SlopeSection_ExistingSlope_Item item0 = (Module_SlopeSection_ExistingSlope_Item)items[j];
                Module_SlopeSection_ExistingSlope_Item item1 = (Module_SlopeSection_ExistingSlope_Item)items[j + 1];

                if (entry == HLen || entry == Angle)
                {
                    // HLen 4 at 60 degrees gives Len 4 / 0.5 = 8.
                    item0.Len.v = item0.HLen.v / item0.Angle.v.CosDeg();
                    item0.OnListChange();
                }
                else if (entry == Len)
                {
                    // Len 10 at 60 degrees gives HLen 10 * 0.5 = 5.
                    item0.HLen.v = item0.Len.v * item0.Angle.v.CosDeg();
                    item0.OnListChange();
                }

                V2 subv = new V2(item0.Len.v, item0.Angle.v.ToRad());
                V2 xy = subv.ToIQ();
                item1.XY.v = item0.XY.v + xy;
                item1.OnListChange();
            }
        }

        if (ParentEntryList != null && ParentEntryList.parentTab != null)
        {
            ((Module_SlopeSection_ExistingSlope)ParentEntryList.parentTab).BuildSpheres();
        }

        ParentEntryList.parentTab.RebuildGui = true;
        RebuildGui = true;
        base.ValueChanged(entry, prevVal, save);
        InValueChanged = false;
    }

    bool IV2.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}

/// <summary>
/// Existing ground-water conditions
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Ground Water", ERAtt.Description, "Existing Ground Water condition")]
public class Module_SlopeSection_GroundWater : Module_Packet_Base_V2
{
    public override void StartGui()
    {
        base.StartGui();

        Points.Description = "Existing Groundwater Points";
    }
    public Module_SlopeSection SlopeSection { get { return ParentTab as Module_SlopeSection; } }
}

/// <summary>
/// Base class for Ground Water item
/// </summary>
[Serializable]
public class Module_SlopeSection_GroundWater_Item : RTab
{
    [RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates", ERAtt.Unit, "ft", ERAtt.Format, "0.0")]
    public REntryV2 XY;

    [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Angle in degrees from horizontal", ERAtt.Unit, "^o", ERAtt.Format, "0", ERAtt.MinMax, -90, 90, ERAtt.Slider)]
    public REntryFloat Angle;

    [RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Horizontal length of segment", ERAtt.Unit, "ft", ERAtt.Format, "0.0")]
    public REntryFloat HLen;

    [RAtt(ERAtt.Name, "L", ERAtt.Description, "Length of segment", ERAtt.Unit, "ft", ERAtt.Format, "0.0")]
    public REntryFloat Len;
        

    /// <summary>
    /// Every created ground-water marker is put on this shared layer index.
    /// </summary>
    public static int sphereLayer = 9;

    public GameObject sphere { get; set; }
    
    public override void OnListChange()
    {
        base.OnListChange();
        UpdateSphere();
    }

    public void UpdateSphere()
    {
        if (sphere == null)
        {
            // Spheres are created lazily, and only for real rows inside a list, never for the
            // list's RowItem.
            if (ParentEntryList != null && this != ParentEntryList.RowItem)
            {
                sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                sphere.layer = sphereLayer;
            }
        }
        if (sphere != null)
        {
            sphere.transform.position = new Vector3(XY.v.x, XY.v.y, 0);
            // Selected rows show magenta, others yellow.
            sphere.GetComponent<Renderer>().material.color = RowSelected ? Color.magenta : Color.yellow;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (sphere != null) { Destroy(sphere); }
    }

    bool InValueChanged;

    public override void ValueChanged(REntry entry, object prevVal, bool save)
    {
        if (ParentEntryList == null) { return; }

        System.Collections.Generic.List<RTab> items = ParentEntryList.Items;
        int i = items.IndexOf(this);
        if (i < 0 || i >= items.Count) { return; }
        if (InValueChanged) { return; }
        InValueChanged = true;

        // Same neighbour propagation as the existing-slope item: an XY edit re-derives segment
        // values from one item back onward.
        if (entry == XY)
        {
            for (int j = Math.Max(0, i - 1); j < items.Count - 1; j++)
            {
                Module_SlopeSection_GroundWater_Item item0 = (Module_SlopeSection_GroundWater_Item)items[j];
                Module_SlopeSection_GroundWater_Item item1 = (Module_SlopeSection_GroundWater_Item)items[j + 1];

                V2 subv = item1.XY.v - item0.XY.v;
                V2 ap = subv.ToAmpPhase();
                item0.Angle.v = ap.y.ToDeg();
                item0.Len.v = ap.x;
                item0.HLen.v = subv.x;
                item0.OnListChange();
                if (j == items.Count - 2)
                {
                    item1.Angle.v = 0;
                    item1.Len.v = 0;
                    item1.HLen.v = 0;
                    item1.OnListChange();
                }
            }
        }
        else
        {
            // Length or angle edits re-place every later point from the segment values.
            for (int j = i; j < items.Count - 1; j++)
            {
                Module_SlopeSection_GroundWater_Item item0 = (Module_SlopeSection_GroundWater_Item)items[j];
                Module_SlopeSection_GroundWater_Item item1 = (Module_SlopeSection_GroundWater_Item)items[j + 1];

                if (entry == HLen || entry == Angle)
                {
                    item0.Len.v = item0.HLen.v / item0.Angle.v.CosDeg();
                    item0.OnListChange();
                }
                else if (entry == Len)
                {
                    item0.HLen.v = item0.Len.v * item0.Angle.v.CosDeg();
                    item0.OnListChange();
                }

                V2 subv = new V2(item0.Len.v, item0.Angle.v.ToRad());
                V2 xy = subv.ToIQ();
                item1.XY.v = item0.XY.v + xy;
                item1.OnListChange();
            }
        }

        if (ParentEntryList != null && ParentEntryList.parentTab != null)
        {
            ((Module_SlopeSection_GroundWater)ParentEntryList.parentTab).BuildSpheres();
        }

        ParentEntryList.parentTab.RebuildGui = true;
        RebuildGui = true;
        base.ValueChanged(entry, prevVal, save);
        InValueChanged = false;
    }
}

/// <summary>
/// Soil layers
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Soil Layers", ERAtt.Description, "Subsurface specification")]
public class Module_SlopeSection_SoilLayers : Module_Packet_Base_V2
{
    public int Length { get { return Points.Length; } }
    /// <summary>
    /// The as cast yields null for any entry that is not a Module_SlopeSection_SoilLayerPoints.
    /// </summary>
    public Module_SlopeSection_SoilLayerPoints this[int i] { get { return Points[i] as Module_SlopeSection_SoilLayerPoints; } }

    public override void StartGui()
    {
        base.StartGui();
        
        Points.Name = "Soil Layers";
        Points.Description = "Subsurface lithology points";

        // Each layer's BuildSpheres is overridden empty, so this pass creates no markers.
        foreach (Module_SlopeSection_SoilLayerPoints item in Points.Items)
        {
            item.BuildSpheres();
        }
    }

    public Module_SlopeSection SlopeSection { get { return ParentTab as Module_SlopeSection; } }

    public override void UpdateGui()
    {
        if (Points == null || Points.Items == null) { return; }

        base.UpdateGui();

        // Only the first layer whose point list is expanded, while this tab is selected, shows its
        // spheres; every other layer's spheres are hidden.
        bool isActive = false, first = false;

        foreach (Module_SlopeSection_SoilLayerPoints item in Points.Items)
        {
            if (!first && item.Points.showList && IsSelected())
            {
                isActive = first = true;
            }
            else { isActive = false; }

            foreach (IV2 item2 in item.Points.Items)
            {
                item2.sphere.Active(isActive);
            }
        } 

        // Child layers refresh their GUI only while this tab is selected.
        if (!IsSelected()) { return; }

        foreach (RTab item in Points.Items)
        {
            item.UpdateGui();
        }
    }

    /// <summary>
    /// Overridden empty so list changes here do not run the base handling.
    /// </summary>
    public override void OnListChange()
    {
    }
}

/// <summary>
/// Soil layer
/// </summary>
[Serializable]
public class Module_SlopeSection_SoilLayerPoint : RTab, IV2
{
    [RAtt(ERAtt.Name, "XY", ERAtt.Description, "Horizontal X and Y coordinates", ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Val, "1, 1")]
    public REntryV2 XY;

    /// <summary>
    /// Climbs two levels: from the owning layer's tab to that tab's parent.
    /// </summary>
    public Module_SlopeSection SlopeSection { get { return ParentEntryList.parentTab.ParentTab as Module_SlopeSection; } }
    public Module_SlopeSection_SoilLayers SoilLayers { get { return SlopeSection != null ? SlopeSection.SoilLayers : null; } }

    public REntryV2 EntryV2 { get { return XY; } }
    public V2 V2 { get { return EntryV2.v; } set { EntryV2.v = value; } }
    public GameObject sphere { get; set; }

    public override void OnListChange()
    {
        base.OnListChange();
        UpdateSphere();
    }

    public void UpdateSphere()
    {
        
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (sphere != null) { Destroy(sphere); }
    }

    bool IV2.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}

/// <summary>
/// Points making up a soil layer
/// </summary>
[Serializable]
public class Module_SlopeSection_SoilLayerPoints : Module_Packet_Base_V2, IV2
{
    [RAtt(ERAtt.Name, "Material", ERAtt.Description, "Soil layer material")]
    public REntryLink Material;

    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "Q_u", ERAtt.Description, "Ultimate Pullout",
        ERAtt.Unit, "lbf/ft", ERAtt.Format, "0")]
    public REntryFloat Qu;


    RShape slopeSection;

    /// <summary>
    /// A layer has no coordinate of its own: EntryV2 is null, and V2 reads as zero and ignores
    /// writes.
    /// </summary>
    public REntryV2 EntryV2 { get { return null; } }
    public V2 V2 { get { return V2.zero; } set { } }
    public GameObject sphere { get; set; }
    public void UpdateSphere() { }
    public override void BuildSpheres() { }

    public override bool IsSelected()
    {
        // With no parent the layer counts as selected. Otherwise the parent must be selected, the
        // owning tab must be the parent's selected tab, and this layer's list must be expanded.
        return ParentTab == null ? true : ParentTab.IsSelected() && ParentEntryList.parentTab.tabIndex == ParentTab.selectedTabI && Points.showList;
    }

    public override void StartGui()
    {
        base.StartGui();

        Points.Description = "Soil layer points";
    }

    public Module_SlopeSection SlopeSection { get { return ParentEntryList.parentTab.ParentTab as Module_SlopeSection; } }
    public Module_SlopeSection_SoilLayers SoilLayers { get { return SlopeSection != null ? SlopeSection.SoilLayers : null; } }

    public override void UpdateGui()
    {
        // The base GUI update runs only while the owning tab is selected and the point list is
        // expanded.
        if (ParentEntryList.parentTab.IsSelected() && Points.showList)
        {
            base.UpdateGui();

        }
    }

    public void BuildSlopeSection()
    {

    }

    bool IV2.RowSelected { get { return RowSelected; } set { RowSelected = value; } }
}
