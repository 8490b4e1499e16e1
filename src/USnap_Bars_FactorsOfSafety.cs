/*
 * Holds the factors of safety shared by all bars, plus the Uniform switch that decides whether
 * they apply. On a saved change with Uniform on, every bar's six factors are overwritten with
 * these. Then each active wall recomputes its tension forces and the Bishop analysis refreshes its
 * slice lines. It reaches USnap through the Bars and SoilNails tabs above it, and returns null
 * when a link is missing.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Factors of Safety for tendon", ERAtt.Description, "Properties for calculating strengths from factors of safety")]
public class USnap_Bars_FactorsOfSafety : RTab {

	[RAtt(ERAtt.Name, "U", ERAtt.Description, "Use same factors of safety for each bar", ERAtt.Val, true)]
	public REntryBool Uniform;

	[RAtt(ERAtt.Name, "F_y^ FoS", ERAtt.Description, "Factor of safety for yield strength",ERAtt.Format,"0.00",ERAtt.Val,1.80f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fy_FoS;
	
	[RAtt(ERAtt.Name, "F_ys^ FoS", ERAtt.Description, "Seismic factor of safety for yield strength",ERAtt.Format,"0.00",ERAtt.Val,1.35f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fys_FoS;
	
	[RAtt(ERAtt.Name, "F_p^ FoS", ERAtt.Description, "Factor of safety for pullout",ERAtt.Format,"0.00",ERAtt.Val,2.00f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fp_FoS;
	
	[RAtt(ERAtt.Name, "F_ps^ FoS", ERAtt.Description, "Seismic factor of safety for pullout",ERAtt.Format,"0.00",ERAtt.Val,1.50f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fps_FoS;
	
	/// <summary>
	/// Only the two shear factors have a slider, limited to 1 to 3.
	/// </summary>
	[RAtt(ERAtt.Name, "F_v^ FoS^", ERAtt.Description, "Factor of safety for shear strength",ERAtt.Format,"0.00",ERAtt.Val,1.80f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "ShowShear", true)]
	public REntryFloat Bar_Fv_FoS;
	
	[RAtt(ERAtt.Name, "F_vs^ FoS", ERAtt.Description, "Seismic factor of safety for shear strength",ERAtt.Format,"0.00",ERAtt.Val,1.35f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "ShowShear", true)]
	public REntryFloat Bar_Fvs_FoS;	

	public USnap_Bars_FactorsOfSafety() : base() { }
	public USnap_Bars Bars { get { return ParentTab as USnap_Bars; } }
	public USnap_SoilNails SoilNails { get { return Bars == null ? null : Bars.ParentTab as USnap_SoilNails; } }
	public USnap LSnap { get { return SoilNails == null ? null : SoilNails.ParentTab as USnap; }}
	/// <summary>
	/// Shear factors are shown only outside the SNAP_2 packages and only when Uniform is on,
	/// since only then are they copied to the bars.
	/// </summary>
	bool ShowShear { get { return (Pkg.Package != ERPackage.SNAP_2 && Pkg.Package != ERPackage.SNAP_2013) && Uniform; } }

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		// The copy needs Bars to be set, since Bars.Bars is read without a null check, and it runs
		// before the base call.
		if(save && Uniform) {
			// The copy runs only when Uniform is on, so each bar keeps its own factors
			// otherwise.
			foreach(USnap_Bars_Bar i in Bars.Bars) {
				i.Bar_Fy_FoS.w = Bar_Fy_FoS.w;
				i.Bar_Fys_FoS.w = Bar_Fys_FoS.w;
				i.Bar_Fp_FoS.w = Bar_Fp_FoS.w;
				i.Bar_Fps_FoS.w = Bar_Fps_FoS.w;
				i.Bar_Fv_FoS.w = Bar_Fv_FoS.w;
				i.Bar_Fvs_FoS.w = Bar_Fvs_FoS.w;
			}
		}
		
		base.ValueChanged(entry, prevVal, save);
		
		// Force recomputation runs on every change, saved or not, and is skipped only when no
		// USnap is found.
		if(LSnap != null) {
			foreach(USnap_WallBase wall in LSnap.Walls_Active) wall.CalcTForces(); 
			LSnap.Bishop.OnSliceLinesChanged();
		}
	}
}
