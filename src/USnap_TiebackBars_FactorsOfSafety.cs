using UnityEngine;

using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Factors of Safety for tendon", ERAtt.Description, "Properties for calculating strengths from factors of safety")]
public class USnap_TiebackBars_FactorsOfSafety : RTab
{
	[RAtt(ERAtt.Name, "U", ERAtt.Description, "Use same factors of safety for each bar", ERAtt.Val, true)]
	public REntryBool Uniform;
	[RAtt(ERAtt.Name, "F_y^ FoS", ERAtt.Description, "Factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fy_FoS;
	[RAtt(ERAtt.Name, "F_ys^ FoS", ERAtt.Description, "Seismic factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fys_FoS;
	[RAtt(ERAtt.Name, "F_p^ FoS", ERAtt.Description, "Factor of safety for pullout", ERAtt.Format, "0.00", ERAtt.Val, 2f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fp_FoS;
	[RAtt(ERAtt.Name, "F_ps^ FoS", ERAtt.Description, "Seismic factor of safety for pullout", ERAtt.Format, "0.00", ERAtt.Val, 1.5f, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Bar_Fps_FoS;
	[RAtt(ERAtt.Name, "F_v^ FoS^", ERAtt.Description, "Factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "ShowShear", true)]
	public REntryFloat Bar_Fv_FoS;
	[RAtt(ERAtt.Name, "F_vs^ FoS", ERAtt.Description, "Seismic factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "ShowShear", true)]
	public REntryFloat Bar_Fvs_FoS;

	/// <summary>
	/// Parent chain runs factors tab, bars tab, soil nails tab, top-level tab; each link is a soft
	/// cast, so a tab placed elsewhere yields null rather than throwing.
	/// </summary>
	public USnap_TiebackBars Bars
	{
		get
		{
			return ParentTab as USnap_TiebackBars;
		}
	}
	public USnap_SoilNails SoilNails
	{
		get
		{
			return Bars == null ? null : Bars.ParentTab as USnap_SoilNails;
		}
	}
	public USnap LSnap
	{
		get
		{
			return SoilNails == null ? null : SoilNails.ParentTab as USnap;
		}
	}
	/// <summary>
	/// Shear factors show only outside the SNAP_2 and SNAP_2013 packages and only when uniform
	/// factors are in use, since only then are they copied to the bars.
	/// </summary>
	bool ShowShear
	{
		get
		{
			return Pkg.Package != ERPackage.SNAP_2 && Pkg.Package != ERPackage.SNAP_2013 && Uniform;
		}
	}


	/// <summary>
	/// On save with uniform factors in use, the tab-level factors overwrite every bar's own factors, including the shear pair
	/// even when it is hidden. Copying happens before the base call so anything it triggers sees
	/// the new bar values.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if(save && Uniform)
		{
			// Bars is dereferenced without a null check, so saving requires this tab to sit under
			// a tieback bars tab.
			foreach(USnap_TiebackBars_Bar item in Bars.Bars)
			{
				item.Bar_Fy_FoS.w = Bar_Fy_FoS.w;
				item.Bar_Fys_FoS.w = Bar_Fys_FoS.w;
				item.Bar_Fp_FoS.w = Bar_Fp_FoS.w;
				item.Bar_Fps_FoS.w = Bar_Fps_FoS.w;
				item.Bar_Fv_FoS.w = Bar_Fv_FoS.w;
				item.Bar_Fvs_FoS.w = Bar_Fvs_FoS.w;
			}
		}
		base.ValueChanged(entry, prevVal, save);
	}
}
