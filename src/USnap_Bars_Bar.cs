/*
 * Defines one nail bar: drill hole diameter, outside and inside bar diameters, bar number, yield
 * and shear strengths, and per-bar factors of safety that are shown only when the shared factors
 * are not uniform. ValueChanged keeps bar number and outside diameter in step and flags diameter
 * conflicts in the entry descriptions. After every change, each active wall recomputes its tension
 * forces and the Bishop analysis is told that the slice lines changed. The bar links up to USnap
 * through the Bars list and the SoilNails tab.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Bars", ERAtt.Description, "Bar geometry")]
public class USnap_Bars_Bar : RTab {

	[HideInInspector][RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of bar set")]
	public REntryString ID;

	[HideInInspector][RAtt(ERAtt.Name, "D", ERAtt.Description, "Drill hole diameter",ERAtt.Unit,"mm",ERAtt.Format,"0", ERAtt.FormatUS, "0.0", ERAtt.Val, 203.2f)]
	public REntryFloat D;

	[HideInInspector][RAtt(ERAtt.Name, "D_out^", ERAtt.Description, "Outside diameter of bar",ERAtt.Unit,"mm",ERAtt.Format,"0.0", ERAtt.FormatUS, "0.000", ERAtt.Val, 25.4f)]
	public REntryFloat D_out;

	[HideInInspector][RAtt(ERAtt.Name, "D_in^", ERAtt.Description, "Inside diameter of bar",ERAtt.Unit,"mm",ERAtt.Format,"0.0", ERAtt.FormatUS, "0.000", ERAtt.Val, 0f)]
	public REntryFloat D_in;

	[HideInInspector][RAtt(ERAtt.Name, "Bar No",ERAtt.Unit,"Bar #", ERAtt.DescriptionUS, "Nail size 3-18", ERAtt.Description,"Nail Size 10-57", ERAtt.Val, 25, ERAtt.Format, "0.0", ERAtt.CanBeNull)]
	public REntryFloat Bolt_Bar_No;

	[HideInInspector][RAtt(ERAtt.Name, "F_y^", ERAtt.Description, "Steel yield strength of bar",ERAtt.Unit,"MPa",ERAtt.Format,"0.0", ERAtt.FormatUS, "0.0", ERAtt.Val, 413.69f)]
	public REntryFloat Bar_Fy;

	[RAtt(ERAtt.Name, "F_y^ FoS", ERAtt.Description, "Factor of safety for yield strength",ERAtt.Format,"0.00",ERAtt.Val,1.80f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fy_FoS;
	
	[RAtt(ERAtt.Name, "F_ys^ FoS", ERAtt.Description, "Seismic factor of safety for yield strength",ERAtt.Format,"0.00",ERAtt.Val,1.35f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fys_FoS;
	
	[RAtt(ERAtt.Name, "F_p^ FoS", ERAtt.Description, "Factor of safety for pullout",ERAtt.Format,"0.00",ERAtt.Val,2.00f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fp_FoS;
	
	[RAtt(ERAtt.Name, "F_ps^ FoS", ERAtt.Description, "Seismic factor of safety for pullout",ERAtt.Format,"0.00",ERAtt.Val,1.50f, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Bar_Fps_FoS;

	[HideInInspector, RAtt(ERAtt.Name, "F_v^", ERAtt.Description, "Steel shear strength of bar", ERAtt.Unit, "MPa", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.0", ERAtt.Val, 248.21f, ERAtt.ShowIf, "ShowShear", true)]
	public REntryFloat Bar_Fv;

	[RAtt(ERAtt.Name, "F_v^ FoS", ERAtt.Description, "Factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.ShowIf, "ShowShear", true)]
	[HideInInspector]
	public REntryFloat Bar_Fv_FoS;

	[RAtt(ERAtt.Name, "F_vs^ FoS", ERAtt.Description, "Seismic factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.ShowIf, "ShowShear", true)]
	[HideInInspector]
	public REntryFloat Bar_Fvs_FoS;

	public USnap_Bars_Bar() : base() { }
	
	/// <summary>
	/// With no parent Bars list, the bar counts as uniform, which hides its own factor-of-safety
	/// entries.
	/// </summary>
	public bool IsUniform { get { return Bars == null ? true : Bars.factorsOfSafety.Uniform.v; }}
	bool ShowShear { get { return (Pkg.Package != ERPackage.SNAP_2 && Pkg.Package != ERPackage.SNAP_2013) && !IsUniform; } }

	public override void StartGui() {
		base.StartGui();
		// Running the bar-number path with save on makes D_out and the diameter checks match the
		// stored bar number as soon as the GUI starts.
		ValueChanged(Bolt_Bar_No, null, true);
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		// In US units the bar number's v is first rounded to a whole number. Both branches then
		// take D_out from the rounded w value.
		if(entry == Bolt_Bar_No) {
			U.RoundBarNumber(Bolt_Bar_No);
			if(U.IsUS) {
				Bolt_Bar_No.v = Bolt_Bar_No.v.Round();
				D_out.w = U.BarNo2Diameter(Bolt_Bar_No.w.Round());
			} else {
				D_out.w = U.BarNo2Diameter(Bolt_Bar_No.w.Round());
			}
		} else if(entry == D_out)
			if(U.IsUS) Bolt_Bar_No.v = D_out.v * 8;
			else Bolt_Bar_No.w = D_out;

		// These comparisons only rewrite the descriptions with an [Error] or [Check] prefix; the
		// values stay as entered.
		if(D_out <= D_in) {
			D_out.Description = "[Error] " + D_out.OriginalDescription + ", D_out^ <= D_in^";
			D_in.Description = "[Error] " + D_in.OriginalDescription + ", D_out^ <= D_in^";
		} else {
			D_out.Description = "[Check] " + D_out.OriginalDescription + ", D_out^ > D_in^";
			D_in.Description = "[Check] " + D_in.OriginalDescription + ", D_out^ > D_in^";
		}

		if(D <= D_out) D.Description = "[Error] " + D.OriginalDescription + ", D <= D_out^";
		else D.Description = "[Check] " + D.OriginalDescription + ", D > D_out^";
		
		base.ValueChanged(entry, prevVal, save);
		
		if(LSnap != null) {
			foreach(USnap_WallBase wall in LSnap.Walls_Active) wall.CalcTForces();
			LSnap.Bishop.OnSliceLinesChanged();
		}
	}

	public USnap LSnap { get { return SoilNails == null ? null : SoilNails.ParentTab as USnap; } }
	public USnap_SoilNails SoilNails { get { return Bars == null ? null : Bars.ParentTab as USnap_SoilNails; } }
	public USnap_Bars Bars { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Bars; } }

	/// <summary>
	/// Cross-section area of a hollow bar, pi/4 times (D_out² − D_in²) on the w values. For D_out
	/// 25.4 and D_in 0 it is about 506.7.
	/// </summary>
	public float BarArea() { return (D_out.w.Sqr() - (D_in.w).Sqr()) * Mathf.PI / 4; }

	public override void NewItem(REntryList list) {
		base.NewItem(list);
		// The new bar takes the next unused name from the parent Bars list, so that list must be
		// set before NewItem runs.
		ID.v = Bars.GetNewID();
	}
}
