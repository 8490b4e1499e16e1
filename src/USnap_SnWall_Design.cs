/*
 * Derives wall, nail, drillhole, mesh, plate, bar and stud quantities for one wall, writes them
 * into read-only breakdown tabs, then sums them into steel and concrete totals.
 * USnap_SnWall_Design reads geometry and facing settings from its parent wall tab. It picks a
 * shotcrete facing and an optional cast-in-place facing, and writes each result through proxy
 * properties into the first item of each Breakdown list. Compute runs ComputeMaterialQuantities,
 * which ends by calling ComputeCosts, so totals follow the quantities they sum. Selecting the
 * design tab syncs the tab index across active walls and reruns checks; the Cost tab recalculates
 * its total on selection, and a saved edit on a staging-cut entry recomputes the design.
 */
using System;
using LorriMex;
using UnityEngine;

/// <summary>
/// Design tab of a wall: owns the child tabs below and holds the quantity calculation that fills
/// the Breakdown tab from the parent wall's nails and facings.
/// </summary>
[RAtt(ERAtt.Name, "Design", ERAtt.Description, "Design wall")]
[Serializable]
public class USnap_SnWall_Design : RTab {
	/// <summary>
	/// Child tabs. Breakdown and each of its lists must hold an item before Compute runs, because
	/// every quantity proxy below dereferences Breakdown and the first item of one of its lists.
	/// </summary>
	public USnap_SnWall_Design_Cost Cost=null;
	public USnap_SnWall_Design_Breakdown Breakdown=null;
	public USnap_SnWall_Design_Search Search = null;
	public USnap_SnWall_Design_Search_Examples Examples = null;
	public USnap_SnWall_Design_Model Model=null;

	public USnap_SnWall_Design () {
	}
	/// <summary>
	/// Visibility depends only on the package check in the getter. The setter hands the value to
	/// the base class, but this getter never reads it back.
	/// </summary>
	public override bool CanShow {
		get {
			// SNAP3 always shows the tab. SNAP_2013 shows it only when the upgrade level cast to
			// int is at least 2.
			return Pkg.Package==ERPackage.SNAP3 || (Pkg.Package==ERPackage.SNAP_2013 && (int)Pkg.Upgrade>=2);
		}
		set {
			base.CanShow = value;
		}
	}

	public USnap_SnWall SnWall {
		get {
            return ParentTab as USnap_SnWall;
		}
	}

	/// <summary>
	/// Private proxies that forward to entries inside the Breakdown sub-tabs, so the calculation
	/// reads and writes those entries directly. Each sub-tab accessor returns null when its list is
	/// empty, and the proxy then fails on dereference.
	/// </summary>
	REntryFloat WallHeight {
		get {
			return Breakdown.wall.WallHeight;
		}
	}
	REntryFloat WallThickness {
		get {
			return Breakdown.wall.WallThickness;
		}
	}
	REntryFloat WallWidth {
		get {
			return Breakdown.wall.WallWidth;
		}
	}
	REntryFloat TotalWallVolumeFt3 {
		get {
			return Breakdown.wall.TotalWallVolumeFt3;
		}
	}
	REntryFloat WallArea {
		get {
			return Breakdown.wall.WallArea;
		}
	}
	REntryInt NailRows {
		get {
			return Breakdown.nails.NailRows;
		}
	}
	REntryInt NailColumns {
		get {
			return Breakdown.nails.NailColumns;
		}
	}
	REntryInt NailCount {
		get {
			return Breakdown.nails.NailCount;
		}
	}
	REntryFloat TotalNailLength {
		get {
			return Breakdown.nails.TotalNailLength;
		}
	}
	REntryFloat TotalNailVolume {
		get {
			return Breakdown.nails.TotalNailVolume;
		}
	}
	REntryFloat TotalNailWeight {
		get {
			return Breakdown.nails.TotalNailWeight;
		}
	}
	REntryFloat TotalDrillholeVolume {
		get {
			return Breakdown.drillholes.TotalDrillholeVolume;
		}
	}
	REntryFloat TotalDrillholeConcreteVolumeFt3 {
		get {
			return Breakdown.drillholes.TotalDrillholeConcreteVolumeFt3;
		}
	}
	REntryFloat MeshWireVolume {
		get {
			return Breakdown.mesh.MeshWireVolume;
		}
	}
	REntryFloat MeshWireWeight {
		get {
			return Breakdown.mesh.MeshWireWeight;
		}
	}
	REntryFloat MeshWireLength {
		get {
			return Breakdown.mesh.MeshWireLength;
		}
	}
	REntryFloat TotalPlateVolume {
		get {
			return Breakdown.plates.TotalPlateVolume;
		}
	}
	REntryFloat TotalPlateWeight {
		get {
			return Breakdown.plates.TotalPlateWeight;
		}
	}
	REntryFloat StudVolume {
		get {
			return Breakdown.plates.TotalStudVolume;
		}
	}
	REntryFloat StudWeight {
		get {
			return Breakdown.plates.TotalStudWeight;
		}
	}
	REntryFloat VerticalBarVolume {
		get {
			return Breakdown.vBars.VerticalBarVolume;
		}
	}
	REntryFloat VerticalBarWeight {
		get {
			return Breakdown.vBars.VerticalBarWeight;
		}
	}
	REntryFloat HBarVolume {
		get {
			return Breakdown.vBars.HBarVolume;
		}
	}
	REntryFloat HBarWeight {
		get {
			return Breakdown.vBars.HBarWeight;
		}
	}
	REntryFloat FacingSteelVolume {
		get {
			return Breakdown.wall.FacingSteelVolume;
		}
	}
	public REntryFloat FacingSteelWeight {
		get {
			return Breakdown.wall.FacingSteelWeight;
		}
	}
	public REntryFloat FacingConcreteVolume {
		get {
			return Breakdown.wall.FacingConcreteVolume;
		}
	}
	/// <summary>
	/// Single entry point for recalculation; totals are refreshed as the last step of
	/// ComputeMaterialQuantities.
	/// </summary>
	public void Compute() {
		ComputeMaterialQuantities ();
	}
	/// <summary>
	/// Sums entries already written by ComputeMaterialQuantities, so it gives stale totals if
	/// called before that method has run for the current inputs.
	/// </summary>
	public void ComputeCosts() {
		// Concrete total is the facing concrete plus the grout left in drillholes after
		// subtracting nail steel.
		Breakdown.totals.ConcreteVolume.w = (float)FacingConcreteVolume + (float)TotalDrillholeConcreteVolumeFt3;
		// Stud volume is added here rather than in FacingSteelVolume, so the steel total counts
		// studs exactly once.
		Breakdown.totals.SteelVolume.w = (float)FacingSteelVolume + (float)TotalNailVolume + (float)StudVolume;
		// Weight uses the same factor of 8000 per unit volume as steelUnitWt in
		// ComputeMaterialQuantities.
		Breakdown.totals.SteelWeight.w = (float)Breakdown.totals.SteelVolume * 8000f;
	}
	/// <summary>
	/// Fills every breakdown entry from the parent wall and then calls ComputeCosts. Sizes given in
	/// millimetres are divided by 1000 (lengths) or 1000000 (areas) before they are mixed with
	/// lengths in metres.
	/// </summary>
	public void ComputeMaterialQuantities() {
		// The first term scales the unit vector from base to top by the embedment and takes its
		// length, which is the embedment's magnitude. Example: top 6 from base and embedment 1.5
		// gives height 7.5.
		WallHeight.w = ((SnWall.WallTop - SnWall.WallBase).Normalize*(float)SnWall.wall.Embedment).Mag + SnWall.WallTop.Distance (SnWall.WallBase);
		// Uses the CIP facing's own shotcrete settings when the wall is CIP and those exist;
		// otherwise it uses the wall's shotcrete settings.
		USnap_Facing_sc sc = SnWall.IsCIP && SnWall.wall.cip.sc != null ? SnWall.wall.cip.sc : SnWall.wall.sc;
		// CIP facing counts only when there is at least one nail, the last nail in the list is
		// installed, and the wall has CIP settings; otherwise cip stays null and adds no thickness
		// or steel.
		USnap_Facing_cip cip = SnWall.nails != null && SnWall.nails.NailList.Length > 0 && SnWall.nails.nail(SnWall.nails.NailList.Length - 1).isInstalled && SnWall.wall.cip != null ? SnWall.wall.cip : null;
		// Layer thicknesses are converted from mm to m. Example: 100 mm shotcrete plus 200 mm CIP
		// gives WallThickness 0.3.
		float shTh = sc != null ? (float)sc.shotcrete.hc_sc/1000f : 0f;
		float ccTh = cip != null ? (float)cip.concrete.hc_cip/1000f : 0f;
		WallThickness.w = shTh + ccTh;
		WallWidth.w = (float)SnWall.wall.Width;
		TotalWallVolumeFt3.w = (float)WallThickness * (float)WallHeight *(float)WallWidth;
		WallArea.w = (float)WallHeight * (float)WallWidth;
		NailRows.v = SnWall.nails.NailList.Length;
		// Columns are whole nails fitting across the width at horizontal spacing S_H. Example:
		// width 10 and S_H 1.5 gives 6.67, floored to 6.
		NailColumns.v = RMathExtensions.Floor((float)WallWidth/(float)SnWall.nails.S_H);
		NailCount.v = (int)NailRows * (int)NailColumns;
		// Factor that turns every steel volume in this method into a weight.
		int steelUnitWt=8000;
		// Accumulators are zeroed first because the loop below adds with +=. Without the reset,
		// each recompute would add to the previous result.
		TotalNailLength.w = 0f;
		TotalNailVolume.w = 0f;
		TotalDrillholeVolume.w = 0f;
		TotalDrillholeConcreteVolumeFt3.w = 0f;
		// Each entry in NailList is one row; every row is repeated once per column.
		for (int i = 0; i < SnWall.nails.NailList.Length; i++) {
			USnap_Nails_Nail nail = SnWall.nails.nail (i);
			// Length is counted for every row, even one with no bar, while volumes below count
			// only rows that have a bar.
			TotalNailLength.w += (float)nail.L * (int)NailColumns;
            if (nail.bar != null)
            {
                // Bar area is converted from mm² to m², then multiplied by row length and column
                // count.
                TotalNailVolume.w += nail.bar.BarArea() / 1000000f * (float)nail.L * (int)NailColumns;
                // Hole cross-section comes from the diameter on SnWall.nails.bar, shared by all
                // rows, not from the row's own bar. Example: D 100 mm gives 0.1 m, so the area is
                // about 0.00785 m² per metre of nail.
                TotalDrillholeVolume.w += (((float)SnWall.nails.bar.D / 1000f).Sqr() * Mathf.PI / 4f) * (float)nail.L * (int)NailColumns;
            }
		}
		TotalNailWeight.w = (float)TotalNailVolume * steelUnitWt;
		// Grout volume is the hole volume minus the steel occupying it.
		TotalDrillholeConcreteVolumeFt3.w = (float)TotalDrillholeVolume - (float)TotalNailVolume;
		// Facing accumulators are reset for the same reason as the nail totals; the shotcrete and
		// CIP blocks both add into them.
		MeshWireVolume.w = 0f;
		MeshWireLength.w = 0f;
		TotalPlateVolume.w = 0f;
		VerticalBarVolume.w = 0f;
		VerticalBarWeight.w = 0f;
		HBarVolume.w = 0f;
		HBarWeight.w = 0f;
		StudVolume.w = 0f;
		StudWeight.w = 0f;
		// Shotcrete quantities are added only when a shotcrete facing was chosen above.
		if (sc != null) {
			if (sc.HasMesh) {
				float Aw = (float)sc.mesh.A_wire/1000000f;
					// Each wire direction counts only when its spacing is positive. The wire count
					// is floor(span / spacing in m) times the crossing dimension. Example: height
					// 7.5 with S_hw 200 mm gives 37 wires of width 10, which is 370 m.
					if (sc.mesh.S_hw>0) {
						MeshWireLength.w += RMathExtensions.Floor((float)WallHeight/((float)sc.mesh.S_hw/1000f))*(float)WallWidth;
					}
					if (sc.mesh.S_vw>0) {
						MeshWireLength.w += RMathExtensions.Floor((float)WallWidth/((float)sc.mesh.S_vw/1000f))*(float)WallHeight;
					}
				// Volume is the total wire length times the single wire's cross-section converted
				// to m².
				MeshWireVolume.w += (float)MeshWireLength * Aw;
			}
			// One plate per nail: thickness b_d times the square of side b_PL, both in m, times
			// NailCount.
			TotalPlateVolume.w = ((float)sc.plate.b_d/1000f) * ((float)sc.plate.b_PL/1000f).Sqr()*(int)NailCount;
			TotalPlateWeight.w = (float)TotalPlateVolume * steelUnitWt;
		if (sc.HasBars) {
			if (sc.bars.Has_V_Bars) {
                // Vertical bars: V_Bars bars of length Lc_vb per nail, each with a circular
                // section of diameter dB in mm, over all nails. Lc_vb is used without unit
                // conversion.
                VerticalBarVolume.w += (float)sc.bars.Lc_vb * ((float)sc.bars.dB / 1000f).Sqr() * Mathf.PI / 4f * (int)sc.bars.V_Bars * (int)NailCount;
				VerticalBarWeight.w = (float)VerticalBarVolume * steelUnitWt;
			}
			if (sc.bars.Has_H_Bars) {
				// Horizontal bars run the full wall width: H_Bars bars of diameter dW per nail
				// row.
				HBarVolume.w += (float)WallWidth * ((float)sc.bars.dW/1000f).Sqr()*Mathf.PI/4f * (int)sc.bars.H_Bars * (int)NailRows;
				HBarWeight.w = (float)HBarVolume * steelUnitWt;
			}
		}
		}
		// CIP quantities are added on top of the shotcrete ones, so both facings contribute to the
		// same mesh, bar and stud totals.
		if (SnWall.IsCIP && cip != null) {
			if (cip.HasMesh) {
				float Aw = (float)cip.mesh.A_wire/1000000f;
				// Length before the CIP mesh is saved so only the CIP's added wire length is
				// multiplied by the CIP wire area. MeshWireLength keeps the combined length of
				// both meshes.
				float prevWireLength = (float)MeshWireLength;
				if (cip.mesh.S_hw>0) {
					MeshWireLength.w += RMathExtensions.Floor((float)WallHeight/((float)cip.mesh.S_hw/1000f))*(float)WallWidth;
				}
				if (cip.mesh.S_vw>0) {
					MeshWireLength.w += RMathExtensions.Floor((float)WallWidth/((float)cip.mesh.S_vw/1000f))*(float)WallHeight;
				}
				MeshWireVolume.w += ((float)MeshWireLength - prevWireLength) * Aw;
			}
		if (cip.HasBars) {
			if (cip.bars.Has_V_Bars) {
                // Same formula as the shotcrete vertical bars, using the CIP bar settings, and
                // added to the same total.
                VerticalBarVolume.w += (float)cip.bars.Lc_vb * ((float)cip.bars.dB / 1000f).Sqr() * Mathf.PI / 4f * (int)cip.bars.V_Bars * (int)NailCount;
				VerticalBarWeight.w = (float)VerticalBarVolume * steelUnitWt;
			}
			if (cip.bars.Has_H_Bars) {
				HBarVolume.w += (float)WallWidth * ((float)cip.bars.dW/1000f).Sqr()*Mathf.PI/4f * (int)cip.bars.H_Bars * (int)NailRows;
				HBarWeight.w = (float)HBarVolume * steelUnitWt;
			}
		}
			// Studs exist only for CIP; the entry is assigned rather than accumulated because
			// nothing else writes it.
			if (cip.HasStuds) {
                // Volume of one stud: a shaft of diameter dhs_stud and length Lh_stud plus a head
                // of diameter dh_stud and thickness th_stud, all converted from mm.
                StudVolume.w = ((float)cip.stud.dhs_stud / 1000f).Sqr() * Mathf.PI / 4f * (float)cip.stud.Lh_stud/1000f+ ((float)cip.stud.dh_stud / 1000f).Sqr() * Mathf.PI / 4f * (float)cip.stud.th_stud/1000f;
				// Scaled by N_H studs per nail and by the number of nails.
				StudVolume.w *= (int)cip.stud.N_H * (int)NailCount;
				StudWeight.w = (float)StudVolume * steelUnitWt;
			}
		}
		MeshWireWeight.w = (float)MeshWireVolume * steelUnitWt;
		// Facing steel sums mesh, plates and bars only. Studs enter the steel total separately in
		// ComputeCosts.
		FacingSteelVolume.w = (float)MeshWireVolume + (float)TotalPlateVolume + (float)VerticalBarVolume + (float)HBarVolume;
		FacingSteelWeight.w = (float)FacingSteelVolume * steelUnitWt;
		// Facing concrete is the gross facing volume (thickness × height × width) minus the steel
		// inside it.
		FacingConcreteVolume.w = (float)TotalWallVolumeFt3 - (float)FacingSteelVolume;
		// Must stay last: ComputeCosts reads the entries written above.
		ComputeCosts ();
	}
	/// <summary>
	/// Walks up the tab tree from the wall to the supports tab and then to the root; each step
	/// yields null when a parent is missing or of another type.
	/// </summary>
	USnap_Supports Supports {
		get {
            return SnWall == null ? null : SnWall.ParentTab as USnap_Supports;
		}
	}
	USnap LSnap {
		get {
			return Supports == null ? null : Supports.ParentTab as USnap;
		}
	}
	public override void SelectionChanged (bool selected)
	{
		base.SelectionChanged (selected);
		// The index sync and checks run only on selection and only when the root tab is reachable.
		if (selected && LSnap != null) {
			foreach(USnap_SnWall s in LSnap.snWalls_Active) {
				// Every active wall is switched to the same sub-tab index, so moving between walls
				// keeps this tab selected.
				s.selectedTabI = tabIndex;
			}
            // Checks are recalculated whenever the design tab gains selection.
            SnWall.checks.CalcChecks();
		}
	}
}


/// <summary>
/// Container whose lists each hold one item; the lowercase accessors return that item typed, and
/// the Design tab writes all results through them.
/// </summary>
[RAtt(ERAtt.Name, "Breakdown", ERAtt.Description, "Wall breakdown")]
[Serializable]
public class USnap_SnWall_Design_Breakdown : RTab {
	[RAtt(ERAtt.Name, "Totals", ERAtt.Description, "Breakdown total cost and time", ERAtt.CanAddItems, false)]
	public REntryList Totals = null;
	[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Breakdown for nails", ERAtt.CanAddItems, false)]
	public REntryList Nails = null;
	[RAtt(ERAtt.Name, "Drillholes", ERAtt.Description, "Breakdown for drillholes", ERAtt.CanAddItems, false)]
	public REntryList Drillholes = null;
	[RAtt(ERAtt.Name, "Plates/Studs", ERAtt.Description, "Breakdown for plates and studs", ERAtt.CanAddItems, false)]
	public REntryList Plates = null;
	[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Breakdown for wall", ERAtt.CanAddItems, false)]
	public REntryList Wall = null;
	[RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "Breakdown for mesh", ERAtt.CanAddItems, false)]
	public REntryList Mesh = null;
	[RAtt(ERAtt.Name, "VBars/HBars", ERAtt.Description, "Breakdown for vertical and horizontal bars", ERAtt.CanAddItems, false)]
	public REntryList VBars = null;

	public USnap_SnWall_Design_Breakdown () {
	}
	public USnap_SnWall_Design Design {
		get {
			return ParentTab as USnap_SnWall_Design;
		}
	}

	public USnap_SnWall SnWall {
		get {
            return Design == null ? null : Design.SnWall;
		}
	}

	public USnap LSnap {
		get {
            return SnWall == null ? null : SnWall.LSnap;
		}
	}

	/// <summary>
	/// Returns null when the list is missing or empty, or when its first item is of another type
	/// (the as cast).
	/// </summary>
	public USnap_SnWall_Design_Breakdown_Totals totals {
		get {
			return Totals == null || Totals.Items == null || Totals.Items.Count == 0 ? null : Totals.Items [0] as USnap_SnWall_Design_Breakdown_Totals;
		}
	}
	public USnap_SnWall_Design_Breakdown_Nails nails {
		get {
			return Nails == null || Nails.Items == null || Nails.Items.Count == 0 ? null : Nails.Items [0] as USnap_SnWall_Design_Breakdown_Nails;
		}
	}
	public USnap_SnWall_Design_Breakdown_Drillholes drillholes {
		get {
			return Drillholes == null || Drillholes.Items == null || Drillholes.Items.Count == 0 ? null : Drillholes.Items [0] as USnap_SnWall_Design_Breakdown_Drillholes;
		}
	}
	public USnap_SnWall_Design_Breakdown_Plates plates {
		get {
			return Plates == null || Plates.Items == null || Plates.Items.Count == 0 ? null : Plates.Items [0] as USnap_SnWall_Design_Breakdown_Plates;
		}
	}
	public USnap_SnWall_Design_Breakdown_Wall wall {
		get {
			return Wall == null || Wall.Items == null || Wall.Items.Count == 0 ? null : Wall.Items [0] as USnap_SnWall_Design_Breakdown_Wall;
		}
	}
	public USnap_SnWall_Design_Breakdown_Mesh mesh {
		get {
			return Mesh == null || Mesh.Items == null || Mesh.Items.Count == 0 ? null : Mesh.Items [0] as USnap_SnWall_Design_Breakdown_Mesh;
		}
	}
	public USnap_SnWall_Design_Breakdown_VBars vBars {
		get {
			return VBars == null || VBars.Items == null || VBars.Items.Count == 0 ? null : VBars.Items [0] as USnap_SnWall_Design_Breakdown_VBars;
		}
	}
}

/// <summary>
/// Drillhole results; both entries are written by ComputeMaterialQuantities, the concrete one as
/// the hole volume minus nail steel.
/// </summary>
[RAtt(ERAtt.Name, "Drillholes", ERAtt.Description, "Cost breakdown for drillholes")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_Drillholes : RTab {
	[RAtt(ERAtt.Name, "Total Volume", ERAtt.Description, "Total drillhole volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalDrillholeVolume=null;
	[RAtt(ERAtt.Name, "Total Concrete Volume", ERAtt.Description, "Total drillhole concrete volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalDrillholeConcreteVolumeFt3=null;
	public USnap_SnWall_Design_Breakdown_Drillholes () {
	}
}

/// <summary>
/// Declares no entries; horizontal bar volume and weight are held on the VBars tab instead.
/// </summary>
[RAtt(ERAtt.Name, "HBars", ERAtt.Description, "Cost breakdown for horizontal bars")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_HBars : RTab {
	public USnap_SnWall_Design_Breakdown_HBars () {
	}
}
[RAtt(ERAtt.Name, "Mesh", ERAtt.Description, "Cost breakdown for mesh")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_Mesh : RTab {
	[RAtt(ERAtt.Name, "Length", ERAtt.Description, "Mesh wire length", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat MeshWireLength=null;
	[RAtt(ERAtt.Name, "Volume", ERAtt.Description, "Mesh wire volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat MeshWireVolume=null;
	[RAtt(ERAtt.Name, "Weight", ERAtt.Description, "Mesh wire weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat MeshWireWeight=null;
	public USnap_SnWall_Design_Breakdown_Mesh () {
	}
}
[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Cost breakdown for nails")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_Nails : RTab {
	[RAtt(ERAtt.Name, "Rows", ERAtt.Description, "Nail rows", ERAtt.ReadOnly)]
	public REntryInt NailRows=null;
	[RAtt(ERAtt.Name, "Columns", ERAtt.Description, "Nail columns", ERAtt.ReadOnly)]
	public REntryInt NailColumns=null;
	[RAtt(ERAtt.Name, "Count", ERAtt.Description, "Nail count", ERAtt.ReadOnly)]
	public REntryInt NailCount=null;
	[RAtt(ERAtt.Name, "Total Length", ERAtt.Description, "Total nail length", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalNailLength=null;
	[RAtt(ERAtt.Name, "Total Volume", ERAtt.Description, "Total nail volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalNailVolume=null;
	[RAtt(ERAtt.Name, "Total Weight", ERAtt.Description, "Total nail weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalNailWeight=null;
	public USnap_SnWall_Design_Breakdown_Nails () {
	}
}
[RAtt(ERAtt.Name, "Plates", ERAtt.Description, "Cost breakdown for plates")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_Plates : RTab {
	[RAtt(ERAtt.Name, "Plate Volume", ERAtt.Description, "Total plate volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalPlateVolume=null;
	[RAtt(ERAtt.Name, "Plate Weight", ERAtt.Description, "Total plate weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalPlateWeight=null;
	[RAtt(ERAtt.Name, "Stud Volume", ERAtt.Description, "Total stud volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalStudVolume=null;
	[RAtt(ERAtt.Name, "Stud Weight", ERAtt.Description, "Total stud weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalStudWeight=null;
	public USnap_SnWall_Design_Breakdown_Plates () {
	}
}
/// <summary>
/// Filled only by ComputeCosts from the other breakdown entries.
/// </summary>
[RAtt(ERAtt.Name, "Totals", ERAtt.Description, "Cost breakdown totals")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_Totals : RTab {
	[RAtt(ERAtt.Name, "Steel Volume", ERAtt.Description, "Steel volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat SteelVolume=null;
	[RAtt(ERAtt.Name, "Steel Weight", ERAtt.Description, "Steel weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat SteelWeight=null;
	[RAtt(ERAtt.Name, "Concrete Volume", ERAtt.Description, "Concrete volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat ConcreteVolume=null;
	public USnap_SnWall_Design_Breakdown_Totals () {
	}
}
[RAtt(ERAtt.Name, "VBars", ERAtt.Description, "Cost breakdown for vertical bars")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_VBars : RTab {
	[RAtt(ERAtt.Name, "VBar Volume", ERAtt.Description, "Vertical bar volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat VerticalBarVolume=null;
	[RAtt(ERAtt.Name, "VBar Weight", ERAtt.Description, "Vertical bar weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat VerticalBarWeight=null;
	[RAtt(ERAtt.Name, "HBar Volume", ERAtt.Description, "Horizontal bar volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat HBarVolume=null;
	[RAtt(ERAtt.Name, "HBar Weight", ERAtt.Description, "Horizontal bar weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat HBarWeight=null;
	public USnap_SnWall_Design_Breakdown_VBars () {
	}
}
/// <summary>
/// Gross wall geometry plus the facing steel and concrete derived from it. FacingConcreteVolume is
/// the gross volume minus FacingSteelVolume.
/// </summary>
[RAtt(ERAtt.Name, "Wall", ERAtt.Description, "Cost breakdown for wall")]
[Serializable]
public class USnap_SnWall_Design_Breakdown_Wall : RTab {
	[RAtt(ERAtt.Name, "Height", ERAtt.Description, "Wall height", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat WallHeight=null;
	[RAtt(ERAtt.Name, "Thickness", ERAtt.Description, "Wall thickness", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat WallThickness=null;
	[RAtt(ERAtt.Name, "Width", ERAtt.Description, "Wall width", ERAtt.Unit, "m", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat WallWidth=null;
	[RAtt(ERAtt.Name, "Area", ERAtt.Description, "Wall area", ERAtt.Unit, "m^2", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat WallArea=null;
	[RAtt(ERAtt.Name, "Total Volume", ERAtt.Description, "Total wall volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat TotalWallVolumeFt3=null;
	[RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Facing steel volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat FacingSteelVolume=null;
	[RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Facing steel weight", ERAtt.Unit, "kg", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat FacingSteelWeight=null;
	[RAtt(ERAtt.Name, "Concrete", ERAtt.Description, "Facing concrete volume", ERAtt.Unit, "m^3", ERAtt.ReadOnly, ERAtt.Format, "0.0")]
	public REntryFloat FacingConcreteVolume=null;
	public USnap_SnWall_Design_Breakdown_Wall () {
	}
}

/// <summary>
/// Cost tab of a design; its single Total item is recalculated whenever the tab is selected.
/// </summary>
[RAtt(ERAtt.Name, "Cost", ERAtt.Description, "Wall cost")]
[Serializable]
public class USnap_SnWall_Design_Cost : RTab {
	[RAtt(ERAtt.Name, "Total", ERAtt.Description, "Approximate total cost of wall", ERAtt.CanAddItems, false)]
	public REntryList Total = null;

	public USnap_SnWall_Design_Cost () {
	}
	public USnap_SnWall_Design Design {
		get {
			return ParentTab as USnap_SnWall_Design;
		}
	}
	public USnap_SnWall_Design_Cost_Total total {
		get {
			return Total == null || Total.Items == null || Total.Items.Count == 0 ? null : Total.Items[0] as USnap_SnWall_Design_Cost_Total;
		}
	}

	public override void SelectionChanged (bool selected)
	{
		base.SelectionChanged (selected);
		if(selected) {
			// Assumes the Total list holds its item; the total accessor returns null for an empty
			// list.
			total.Calc();
		}
	}

}

/// <summary>
/// Staging-cut inputs. Editing them with save set triggers a full design recompute through its
/// grandparent tab.
/// </summary>
[RAtt(ERAtt.Name, "Cut", ERAtt.Description, "Wall staging-cut cost")]
[Serializable]
public class USnap_SnWall_Design_Cost_Cut : RTab {
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Time required for a staging cut", ERAtt.Val, 8, ERAtt.Unit, "hr/cut", ERAtt.Format, "0.00")]
	public REntryFloat Time = null;
	[RAtt(ERAtt.Name, "Total Time", ERAtt.Description, "Total time required for staging cuts", ERAtt.Val, 8,  ERAtt.Unit, "hr", ERAtt.ReadOnly, ERAtt.Format, "0")]
	public REntryFloat TotalTime = null;
	[RAtt(ERAtt.Name, "Labor Cost", ERAtt.Description, "Total labor cost of all staging cuts", ERAtt.Val, 8, ERAtt.Unit, "$",  ERAtt.ReadOnly, ERAtt.Format, "0.00")]
	public REntryFloat LaborCost = null;
	
	public USnap_SnWall_Design_Cost_Cut () {
	}
	/// <summary>
	/// The design is looked up two levels up the tab tree, through this tab's parent.
	/// </summary>
	public USnap_SnWall_Design Design {
		get {
			return ParentTab.ParentTab as USnap_SnWall_Design;
		}
	}
	
	public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
	{
		base.ValueChanged (entry, prevVal, save);
		// Recompute happens only when the change is saved, so unsaved edits leave the breakdown
		// unchanged.
		if (save) {
			Design.Compute();
		}
	}
}
