/*
 * Estimates steel quantities, steel cost and labor for an ArmorMax wall from the parent wall's
 * geometry, facing layers and nail list. ComputeMaterialQuantities writes dimensions, nail counts,
 * and steel volumes and weights into the Breakdown entries. It then calls ComputeCosts, which
 * prices those values and fills the labor figures in Settings. The two passes share data only
 * through those entries.
 */
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Settings", ERAtt.Description, "Settings for armormax support system")]
[Serializable]
public class USnap_ArmorMax_Cost : RTab
{
    public USnap_ArmorMax_Cost()
    {
    }

    //Tabs

    public USnap_ArmorMax_Cost_Settings Settings;

    public USnap_ArmorMax_Cost_Breakdown Breakdown;


    //Access

    public USnap_SnWall SnWall => ParentTab as USnap_SnWall;

    /// <summary>
    /// Shown in the packages that offer ArmorMax (USnap_Supports_Settings.GetWallTypes).
    /// </summary>
    public override bool CanShow
    {
        get => Pkg.Package == ERPackage.SNAP3 || Pkg.Package == ERPackage.USnap || Pkg.Package == ERPackage.ArmorMax_Design_Tool;
        set => base.CanShow = value;
    }

    /// <summary>
    /// Recomputed each time the tab is shown, so the breakdown follows the wall as it is now.
    /// </summary>
    public override void SelectionChanged(bool selected)
    {
        // Runs only when the tab is selected and the wall has at least one nail, because the
        // quantity pass indexes the nail list and reads the wall without null checks.
        base.SelectionChanged(selected);
        if (selected && SnWall != null && SnWall.nails != null && SnWall.nails.NailList.Length > 0)
            Compute();
    }


    /// <summary>
    /// Shortcuts into the result and settings sections. Their accessors return null for a missing
    /// or empty list, and reading through a null section throws.
    /// </summary>
    private REntryFloat WallHeight => Breakdown.wall.WallHeight;

    private REntryFloat WallThickness => Breakdown.wall.WallThickness;

    private REntryFloat WallWidth => Breakdown.wall.WallWidth;

    private REntryFloat TotalWallVolumeFt3 => Breakdown.wall.TotalWallVolumeFt3;

    private REntryFloat WallArea => Breakdown.wall.WallArea;

    private REntryInt NailRows => Breakdown.anchors.NailRows;

    private REntryInt NailColumns => Breakdown.anchors.NailColumns;

    private REntryInt NailCount => Breakdown.anchors.NailCount;

    private REntryFloat TotalNailLength => Breakdown.anchors.TotalNailLength;

    private REntryFloat TotalNailVolume => Breakdown.anchors.TotalNailVolume;

    private REntryFloat TotalNailWeight => Breakdown.anchors.TotalNailWeight;

    private REntryFloat MeshWireVolume => Breakdown.mesh.MeshWireVolume;

    private REntryFloat MeshWireWeight => Breakdown.mesh.MeshWireWeight;

    private REntryFloat MeshWireLength => Breakdown.mesh.MeshWireLength;

    private REntryFloat TotalPlateVolume => Breakdown.plates.TotalPlateVolume;

    private REntryFloat TotalPlateWeight => Breakdown.plates.TotalPlateWeight;

    private REntryFloat StudVolume => Breakdown.plates.TotalStudVolume;

    private REntryFloat StudWeight => Breakdown.plates.TotalStudWeight;

    private REntryFloat FacingSteelVolume => Breakdown.wall.FacingSteelVolume;

    private REntryFloat FacingSteelWeight => Breakdown.wall.FacingSteelWeight;

    private REntryFloat SteelCost => Settings.materials.Steel_Cost;


    //Compute

    public void Compute()
    {
        ComputeMaterialQuantities();
    }

    /// <summary>
    /// Prices whatever quantities the entries hold, so calling it alone reuses the results of the
    /// last quantity pass.
    /// </summary>
    public void ComputeCosts()
    {
        Breakdown.wall.TotalWallSteelCost.w = (float)FacingSteelWeight * (float)SteelCost;
        Breakdown.wall.TotalFacingCost.w = (float)Breakdown.wall.TotalWallSteelCost;
        // Zero height or width makes this a float division by zero, which gives infinity or NaN
        // rather than an exception. The per-nail cost behaves the same way when there are 0 nails.
        float wallArea = (float)WallHeight * (float)WallWidth;
        Breakdown.wall.TotalCostFt2.w = (float)Breakdown.wall.TotalFacingCost / wallArea;

        Breakdown.anchors.TotalNailSteelCost.w = (float)TotalNailWeight * (float)SteelCost;
        Breakdown.anchors.NailCost_per_nail.w = (float)Breakdown.anchors.TotalNailSteelCost / (int)NailCount;

        Breakdown.mesh.MeshWireCost.w = (float)MeshWireWeight * (float)SteelCost;

        Breakdown.plates.PlateCost.w = (float)TotalPlateWeight * (float)SteelCost;
        Breakdown.plates.StudCost.w = (float)StudWeight * (float)SteelCost;

        Breakdown.totals.SteelVolume.w = (float)FacingSteelVolume + (float)TotalNailVolume + (float)MeshWireVolume + (float)TotalPlateVolume + (float)StudVolume;
        // Uses the same 8000 factor as the part weights; for example, 0.05 m^3 gives 400 kg.
        Breakdown.totals.SteelWeight.w = (float)Breakdown.totals.SteelVolume * 8000f;
        Breakdown.totals.TotalSteelCost.w = (float)Breakdown.totals.SteelWeight * (float)SteelCost;
        Breakdown.totals.TotalCost.w = (float)Breakdown.totals.TotalSteelCost;

        // One hourly rate prices facing, anchor and pin time, and each section's LaborCost entry
        // is overwritten with its time times this rate. For example, 24 nails at 0.5 hr each give
        // 12 hr, which at 100 an hour costs 1200.
        float laborCost = Settings.materials.Labor_Cost.w;

        Settings.facing.TotalTime.w = (float)Settings.facing.Time * wallArea;
        Settings.facing.LaborCost.w = (float)Settings.facing.TotalTime * laborCost;

        Settings.anchor.TotalTime.w = (float)Settings.anchor.Time * (int)NailCount;
        Settings.anchor.LaborCost.w = (float)Settings.anchor.TotalTime * laborCost;

        Settings.pin.TotalTime.w = (float)Settings.pin.Time * (int)NailCount;
        Settings.pin.LaborCost.w = (float)Settings.pin.TotalTime * laborCost;

        Settings.materials.TotalTime.w = (float)Settings.facing.TotalTime + (float)Settings.anchor.TotalTime + (float)Settings.pin.TotalTime;
        Settings.materials.TotalLaborCost.w = (float)Settings.materials.TotalTime * laborCost;
        Settings.materials.TotalMaterialCost.w = (float)Breakdown.totals.TotalCost;
        Settings.materials.TotalCost.w = (float)Settings.materials.TotalLaborCost + (float)Settings.materials.TotalMaterialCost;
    }

    /// <summary>
    /// Requires SnWall with a wall and a nail list. It derives every quantity and ends by calling
    /// ComputeCosts, which reads the weights written here.
    /// </summary>
    public void ComputeMaterialQuantities()
    {
        // Height adds the top-to-base distance to the magnitude of the normalized top-minus-base
        // direction scaled by Embedment. With a unit direction, a 6 m distance and Embedment 0.5
        // give 6.5.
        WallHeight.w = ((SnWall.WallTop - SnWall.WallBase).Normalize * (float)SnWall.wall.Embedment).Mag + SnWall.WallTop.Distance(SnWall.WallBase);

        // A cast-in-place wall uses its own shotcrete layer when it has one and otherwise falls
        // back to the wall's shotcrete layer.
        USnap_Facing_sc facingSc = SnWall.IsCIP && SnWall.wall.cip.sc != null ? SnWall.wall.cip.sc : SnWall.wall.sc;
        // The cast-in-place layer counts only once the last nail row is installed; an empty
        // NailList gives no cast-in-place layer.
        USnap_Facing_cip facingCip = SnWall.nails != null && SnWall.nails.NailList.Length > 0 && SnWall.nails.nail(SnWall.nails.NailList.Length - 1).isInstalled ? SnWall.wall.cip : null;

        // Layer values are divided by 1000 and summed, so 150 and 200 give 0.35, and an absent
        // layer adds 0.
        float scThickness = facingSc != null ? (float)facingSc.shotcrete.hc_sc / 1000f : 0f;
        float cipThickness = facingCip != null ? (float)facingCip.concrete.hc_cip / 1000f : 0f;

        WallThickness.w = scThickness + cipThickness;
        WallWidth.w = (float)SnWall.wall.Width;
        TotalWallVolumeFt3.w = (float)WallThickness * (float)WallHeight * (float)WallWidth;
        WallArea.w = (float)WallHeight * (float)WallWidth;

        NailRows.v = SnWall.nails.NailList.Length;
        // Columns are the whole number of S_H spacings that fit the width. For example, width 10
        // and S_H 1.5 give 6.67, which floors to 6, and 4 rows then make 24 nails.
        NailColumns.v = RMathExtensions.Floor((float)WallWidth / (float)SnWall.nails.S_H);
        NailCount.v = (int)NailRows * (int)NailColumns;

        int steelDensity = 8000;

        // Zeroed first because the loop adds with +=, and the entries still hold values from the
        // previous run.
        TotalNailLength.w = 0f;
        TotalNailVolume.w = 0f;
        for (int i = 0; i < SnWall.nails.NailList.Length; i++)
        {
            USnap_Nails_Nail nail = SnWall.nails.nail(i);
            TotalNailLength.w += (float)nail.L * (int)NailColumns;
            // Each row adds one nail of its length per column. For example, BarArea 500 becomes
            // 0.0005, and times length 6 and 6 columns gives 0.018.
            TotalNailVolume.w += nail.bar.BarArea() / 1e6f * (float)nail.L * (int)NailColumns;
        }
        TotalNailWeight.w = (float)TotalNailVolume * steelDensity;

        // Cleared so that a layer absent on this run leaves no old mesh, plate volume or stud
        // values behind.
        MeshWireVolume.w = 0f;
        MeshWireLength.w = 0f;
        TotalPlateVolume.w = 0f;
        StudVolume.w = 0f;
        StudWeight.w = 0f;

        if (facingSc != null)
        {
            if (facingSc.HasMesh)
            {
                float scWireArea = (float)facingSc.mesh.A_wire / 1e6f;
                // The first term counts the S_hw spacings that fit the height and gives each wire
                // the wall's width; the second does the same with S_vw across the width. For
                // example, height 6.5 and S_hw 200 give Floor(32.5) = 32 wires of width 10, or
                // 320. A spacing of 0 or less skips its term and avoids the division.
                if ((float)facingSc.mesh.S_hw > 0f)
                    MeshWireLength.w += RMathExtensions.Floor((float)WallHeight / ((float)facingSc.mesh.S_hw / 1000f)) * (float)WallWidth;
                if ((float)facingSc.mesh.S_vw > 0f)
                    MeshWireLength.w += RMathExtensions.Floor((float)WallWidth / ((float)facingSc.mesh.S_vw / 1000f)) * (float)WallHeight;
                MeshWireVolume.w += (float)MeshWireLength * scWireArea;
            }

            // Each nail gets one plate whose volume is one dimension over 1000 times the square of
            // another over 1000. For example, 20 and 200 give 0.02 × 0.04 = 0.0008, and 24 nails
            // give 0.0192 m^3.
            TotalPlateVolume.w = (float)facingSc.plate.b_d / 1000f * RMathExtensions.Sqr((float)facingSc.plate.b_PL / 1000f) * (int)NailCount;
            TotalPlateWeight.w = (float)TotalPlateVolume * steelDensity;
        }

        if (SnWall.IsCIP && facingCip != null)
        {
            if (facingCip.HasMesh)
            {
                float cipWireArea = (float)facingCip.mesh.A_wire / 1e6f;
                // The length before this layer is kept so that only the cast-in-place wire length
                // is multiplied by this layer's wire area. MeshWireLength still ends as the
                // combined length of both layers.
                float previousWireLength = (float)MeshWireLength;
                if ((float)facingCip.mesh.S_hw > 0f)
                    MeshWireLength.w += RMathExtensions.Floor((float)WallHeight / ((float)facingCip.mesh.S_hw / 1000f)) * (float)WallWidth;
                if ((float)facingCip.mesh.S_vw > 0f)
                    MeshWireLength.w += RMathExtensions.Floor((float)WallWidth / ((float)facingCip.mesh.S_vw / 1000f)) * (float)WallHeight;
                MeshWireVolume.w += ((float)MeshWireLength - previousWireLength) * cipWireArea;
            }

            if (facingCip.HasStuds)
            {
                // Each stud is the sum of two cylinders, each π d²/4 times its own length. The sum
                // is then multiplied by N_H studs per nail and by the nail count.
                StudVolume.w = RMathExtensions.Sqr((float)facingCip.stud.dhs_stud / 1000f) * (float)Math.PI / 4f * (float)facingCip.stud.Lh_stud / 1000f
                    + RMathExtensions.Sqr((float)facingCip.stud.dh_stud / 1000f) * (float)Math.PI / 4f * (float)facingCip.stud.th_stud / 1000f;
                StudVolume.w *= (int)facingCip.stud.N_H * (int)NailCount;
                StudWeight.w = (float)StudVolume * steelDensity;
            }
        }

        MeshWireWeight.w = (float)MeshWireVolume * steelDensity;
        // Facing steel counts mesh and plates only; stud steel is priced separately in
        // ComputeCosts.
        FacingSteelVolume.w = (float)MeshWireVolume + (float)TotalPlateVolume;
        FacingSteelWeight.w = (float)FacingSteelVolume * steelDensity;

        ComputeCosts();
    }
}

/// <summary>
/// Holds the read-only result sections, each stored as the first item of a list that does not allow
/// adding items.
/// </summary>
[RAtt(ERAtt.Name, "Breakdown", ERAtt.Description, "Wall breakdown")]
[Serializable]
public class USnap_ArmorMax_Cost_Breakdown : RTab
{
    public USnap_ArmorMax_Cost_Breakdown()
    {
    }

    //Tabs

    [RAtt(ERAtt.Name, "Totals", ERAtt.Description, "Breakdown total cost and time", ERAtt.CanAddItems, false)]
    public REntryList Totals;

    [RAtt(ERAtt.Name, "Anchors", ERAtt.Description, "Breakdown for anchors", ERAtt.CanAddItems, false)]
    public REntryList Anchors;

    [RAtt(ERAtt.Name, "Pins", ERAtt.Description, "Breakdown for pins", ERAtt.CanAddItems, false)]
    public REntryList Pins;

    [RAtt(ERAtt.Name, "Plates/Studs", ERAtt.Description, "Breakdown for plates and studs", ERAtt.CanAddItems, false)]
    public REntryList Plates;

    [RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Breakdown for wall", ERAtt.CanAddItems, false)]
    public REntryList Wall;

    [RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "Breakdown for mesh", ERAtt.CanAddItems, false)]
    public REntryList Mesh;


    //Access

    public USnap_ArmorMax_Cost Design => ParentTab as USnap_ArmorMax_Cost;


    /// <summary>
    /// Returns null when the list is missing or empty, or when its first item is another type,
    /// since the as cast yields null.
    /// </summary>
    public USnap_ArmorMax_Cost_Breakdown_Totals totals => Totals == null || Totals.Items == null || Totals.Items.Count == 0 ? null : Totals.Items[0] as USnap_ArmorMax_Cost_Breakdown_Totals;

    public USnap_ArmorMax_Cost_Breakdown_Anchors anchors => Anchors == null || Anchors.Items == null || Anchors.Items.Count == 0 ? null : Anchors.Items[0] as USnap_ArmorMax_Cost_Breakdown_Anchors;

    public USnap_ArmorMax_Cost_Breakdown_Pins pins => Pins == null || Pins.Items == null || Pins.Items.Count == 0 ? null : Pins.Items[0] as USnap_ArmorMax_Cost_Breakdown_Pins;

    public USnap_ArmorMax_Cost_Breakdown_Plates plates => Plates == null || Plates.Items == null || Plates.Items.Count == 0 ? null : Plates.Items[0] as USnap_ArmorMax_Cost_Breakdown_Plates;

    public USnap_ArmorMax_Cost_Breakdown_Wall wall => Wall == null || Wall.Items == null || Wall.Items.Count == 0 ? null : Wall.Items[0] as USnap_ArmorMax_Cost_Breakdown_Wall;

    public USnap_ArmorMax_Cost_Breakdown_Mesh mesh => Mesh == null || Mesh.Items == null || Mesh.Items.Count == 0 ? null : Mesh.Items[0] as USnap_ArmorMax_Cost_Breakdown_Mesh;

}
