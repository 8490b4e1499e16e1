/*
 * Shared factors of safety for launched nail tubes, kept as the single row under the tube tab. On
 * save, the five tab-level factors are written into every tube. The per-tube values then drive
 * each tube's strength calculations. The yield pair is shown only while Uniform is on. The shear
 * and shearing factors need HasLaunchedNails, which also requires the LSnap package.
 */
using UnityEngine;

using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Factors of Safety", ERAtt.Description, "Properties for calculating strengths from factors of safety")]
public class USnap_Tubes_FactorsOfSafety : RTab
{
	[RAtt(ERAtt.Name, "U", ERAtt.Description, "Use same factors of safety for each bar", ERAtt.Val, true)]
	public REntryBool Uniform;
	[RAtt(ERAtt.Name, "F_y^ FoS", ERAtt.Description, "Factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Tube_Fy_FoS;
	[RAtt(ERAtt.Name, "F_ys^ FoS", ERAtt.Description, "Seismic factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "Uniform", true)]
	public REntryFloat Tube_Fys_FoS;
	[RAtt(ERAtt.Name, "F_v^ FoS", ERAtt.Description, "Factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "HasLaunchedNails", true)]
	public REntryFloat Tube_Fv_FoS;
	[RAtt(ERAtt.Name, "F_vs^ FoS", ERAtt.Description, "Seismic factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "HasLaunchedNails", true)]
	public REntryFloat Tube_Fvs_FoS;
	[RAtt(ERAtt.Name, "S FoS", ERAtt.Description, "Factor of safety for launched nail shearing", ERAtt.Format, "0.00", ERAtt.Val, 2f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "HasLaunchedNails", true)]
	public REntryFloat Tube_S_FoS;
	
	
	public USnap_Tubes Tubes
	{
		get
		{
			return ParentTab as USnap_Tubes;
		}
	}

	public USnap_SoilNails SoilNails
	{
		get
		{
			return Tubes == null ? null:  Tubes.ParentTab as USnap_SoilNails;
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
	/// Is true only when uniform factors are on and the LSnap package is active. It gates the two
	/// shear factors and the shearing factor.
	/// </summary>
	public bool HasLaunchedNails
	{
		get
		{
			return Uniform && Pkg.Package == ERPackage.LSnap;
		}
	}


	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// The copy runs on every save, whether or not Uniform is set. It also copies the shear and
		// shearing factors even when they are hidden. Any per-tube factor a user edited is
		// overwritten at that point.
		if(save)
		{
			foreach(USnap_Tubes_Tube item in Tubes.Tubes)
			{
				item.Tube_Fy_FoS.w = Tube_Fy_FoS.w;
				item.Tube_Fys_FoS.w = Tube_Fys_FoS.w;
				item.Tube_Fv_FoS.w = Tube_Fv_FoS.w;
				item.Tube_Fvs_FoS.w = Tube_Fvs_FoS.w;
				item.Tube_S_FoS.w = Tube_S_FoS.w;
			}
		}
		// The base call comes after the copy, so anything it triggers sees the updated tube
		// values.
		base.ValueChanged(entry, prevVal, save);
	}
}
