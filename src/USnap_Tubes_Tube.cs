/*
 * One launched nail tube row: outer and inner diameters, steel yield and shear strengths, their
 * factors of safety, and a link to an inner bar. The tube's own factor fields are shown only when
 * the shared factor tab is not uniform; otherwise that tab overwrites them on save. Any value
 * change leads every active wall of the top-level tab to recompute its tension forces. New rows
 * get a default ID unless a project is loading.
 */
using UnityEngine;
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Launched Nail", ERAtt.Description, "Launched nail tube specifications")]
public class USnap_Tubes_Tube : RTab
{
	[RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of tube set")]
	public REntryString ID;

	[RAtt(ERAtt.Name, "D_out^", ERAtt.Description, "Outside diameter of launched nail", ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.MinMax, 0, 38.1f, ERAtt.Val, 101.6f, ERAtt.Slider)]
	public REntryFloat D_out;
	[RAtt(ERAtt.Name, "D_in^", ERAtt.Description, "Inside diameter of launched nail", ERAtt.Unit, "mm", ERAtt.Format, "0.000", ERAtt.MinMax, 0, 32.004f, ERAtt.Val, 76.2f, ERAtt.Slider)]
	public REntryFloat D_in;
		
	[RAtt(ERAtt.Name, "F_y^", ERAtt.Description, "Launched nail steel yield strength", ERAtt.Unit, "MPa", ERAtt.Format, "0.00", ERAtt.Val, 413.69f, ERAtt.MinMax, 300, 1275.5306f, ERAtt.Slider)]
	public REntryFloat Tube_Fy;
	/// <summary>
	/// Because this shows when IsUniform is false, the per-tube factors are editable only while
	/// uniform factors are off.
	/// </summary>
	[RAtt(ERAtt.Name, "F_y^ FoS", ERAtt.Description, "Factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Tube_Fy_FoS;
	[RAtt(ERAtt.Name, "F_ys^ FoS", ERAtt.Description, "Seismic factor of safety for yield strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Tube_Fys_FoS;
	

	[RAtt(ERAtt.Name, "F_v^", ERAtt.Description, "Steel shear strength of launched nail", ERAtt.Unit, "MPa", ERAtt.Format, "0.00", ERAtt.Val, 248.21f, ERAtt.MinMax, 100, 300, ERAtt.Slider)]
	public REntryFloat Tube_Fv;
	[RAtt(ERAtt.Name, "F_v^ FoS", ERAtt.Description, "Factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.8f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Tube_Fv_FoS;
	[RAtt(ERAtt.Name, "F_vs^ FoS", ERAtt.Description, "Seismic factor of safety for shear strength", ERAtt.Format, "0.00", ERAtt.Val, 1.35f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Tube_Fvs_FoS;
	[RAtt(ERAtt.Name, "S FoS", ERAtt.Description, "Factor of safety for launched nail shearing", ERAtt.Format, "0.00", ERAtt.Val, 2f, ERAtt.MinMax, 1, 3, ERAtt.Slider, ERAtt.ShowIf, "IsUniform", false)]
	public REntryFloat Tube_S_FoS;
	
	/// <summary>
	/// May be left empty. The bar property below reads the linked object as a bar, or gives null
	/// when the link holds another type.
	/// </summary>
	[RAtt(ERAtt.Name, "          Inner Bar          ", ERAtt.Description, "Inner bar used for this launched nail", ERAtt.CanBeNull)]
	public REntryLink Bars;

	// slots				
	public USnap LSnap
	{
		get
		{
			return SoilNails == null ? null : SoilNails.ParentTab as USnap;
		}
	}	
	public USnap_SoilNails SoilNails
	{
		get
		{
			return Tubes == null ? null : Tubes.ParentTab as USnap_SoilNails;
		}
	}
	public USnap_Tubes Tubes
	{
		get
		{
			return ParentTab as USnap_Tubes;
		}
	}

	public override void NewItem(REntryList list)
	{
		base.NewItem(list);
		// An ID is assigned only when the package, this row and its parent are all not loading.
		// This way, rows restored from a saved project keep their stored names.
		if(!Pkg.isLoading && !isLoading && !ParentTab.isLoading)
		{
			this.ID.v = Tubes.GetNewID();
		}
	}
	
	public bool IsUniform
	{
		get
		{
			// A tube with no parent tube tab counts as uniform, so its own factor fields stay
			// hidden.
			return Tubes == null ? true : Tubes.factorsOfSafety.Uniform.v;
		}
	}

	public USnap_Bars_Bar bar
	{
		get
		{
			return Bars.Link as USnap_Bars_Bar;
		}
	}
	public USnap_Bars_Bar _bar
	{
		get;
		set;
	}
	
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// The base handling runs first. Walls then recalculate using the tube values it has just
		// processed.
		base.ValueChanged(entry, prevVal, save);
		if(LSnap != null)
		{
			// Each active wall recomputes its nail tension forces. When the tube is detached from
			// the top-level tab, no wall is recalculated.
			foreach(USnap_WallBase item in LSnap.Walls_Active)
			{
				item.CalcTForces();
			}
		}
	}
}
