/*
 * Holds horizontal waler and vertical bearing bar inputs for a facing tab whose parent is either a
 * cast-in-place or a shotcrete facing. ShowIf properties show the bar counts only under a
 * shotcrete parent, and hide spacing, size and strength fields when there are no bars;
 * cast-in-place parents always count as having both. Changing a spacing on a cast-in-place facing
 * resets bar counts on matching walls, and changing a bar number updates the read-only diameter. A
 * saved change makes every active wall of the owning USnap recompute its forces.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
[RAtt(
	ERAtt.Name, "CIP", 
	ERAtt.Description, "CIP facing specification"
)]
public class USnap_Facing_bars : RTab
{
	[RAtt(
		ERAtt.Name, "H_Bars^", 
		ERAtt.Description, "Number of horizontal waler bars",
		ERAtt.CanBeNull, ERAtt.Val, 2,
		ERAtt.ShowIf, "IsSC", true
	)]
	public REntryInt H_Bars;

	[RAtt(
		ERAtt.Name, "hr", 
		ERAtt.Description, "Horizontal reinforcement spacing",
		ERAtt.Unit, "mm", ERAtt.Format, "0.###",
		ERAtt.CanBeNull, ERAtt.Val, 12 * 25.4f,
		ERAtt.ShowIf, "Has_H_Bars", true
	)]
	public REntryFloat hr;
    
	[RAtt(
		ERAtt.Name, "H", 
		ERAtt.DescriptionUS, "Horizontal waler bar size, 3-10", 
		ERAtt.Description, "Horizontal Waler Bar Size 10-32",
		ERAtt.Unit, "Bar #", ERAtt.Format, "0", ERAtt.Val, 13,
		ERAtt.ShowIf, "Has_H_Bars", true
	)]
	public REntryFloat H_Bar_No;

	/// <summary>
	/// Read-only: ValueChanged writes this value from H_Bar_No; it is not typed in.
	/// </summary>
	[RAtt(
		ERAtt.ReadOnly,
		ERAtt.Name, "d_W^", 
		ERAtt.Description, "Horizontal bar diameter",
		ERAtt.Unit, "mm", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000",
		ERAtt.ShowIf, "Has_H_Bars", true,
		ERAtt.Val, 9, ERAtt.ValUS, 0.5f
	)]
	public REntryFloat dW;
    
	[RAtt(
		ERAtt.Name, "H_F_y^^", 
		ERAtt.Description, "Horizontal bar yield strength",
		ERAtt.Unit, "MPa", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.Val, 517.107f,
		ERAtt.ShowIf, "Has_H_Bars", true
	)]
	public REntryFloat Waler_Fy;

	[RAtt(
		ERAtt.Name, "V_Bars^", 
		ERAtt.Description, "Number of vertical bearing bars",
		ERAtt.CanBeNull, ERAtt.Val, 2,
		ERAtt.ShowIf, "IsSC", true
	)]
	public REntryInt V_Bars;

	[RAtt(
		ERAtt.Name, "vr", 
		ERAtt.Description, "Vertical reinforcement spacing",
		ERAtt.Unit, "mm", ERAtt.Format, "0.###",
		ERAtt.CanBeNull, ERAtt.Val, 12 * 25.4f,
		ERAtt.ShowIf, "Has_V_Bars", true
	)]
	public REntryFloat vr;
    
	[RAtt(
		ERAtt.Name, "V", 
		ERAtt.DescriptionUS, "Vertical bearing bar size, 3-10", 
		ERAtt.Description, "Vertical Bearing Bar Size 10-32",
		ERAtt.Unit, "Bar #", ERAtt.Format, "0", ERAtt.Val, 13,
		ERAtt.ShowIf, "Has_V_Bars", true
	)]
	public REntryFloat V_Bar_No;
    
	[RAtt(
		ERAtt.ReadOnly,
		ERAtt.Name, "d_B^", 
		ERAtt.Description, "Vertical bearing bar diameter",
		ERAtt.Unit, "mm", ERAtt.Format, "0.0", ERAtt.FormatUS, "0.000",
		ERAtt.ShowIf, "Has_V_Bars", true,
		ERAtt.Val, 9, ERAtt.ValUS, 0.5f
	)]
	public REntryFloat dB;
    
	/// <summary>
	/// Shown only for shotcrete parents that have vertical bars, through Show_Lc_vb.
	/// </summary>
	[RAtt(
		ERAtt.Name, "L_c_vb^^",
		ERAtt.Description, "Vertical bearing bar length",
		ERAtt.Unit, "m", ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 1.524f,
		ERAtt.ShowIf, "Show_Lc_vb", true
	)]
	public REntryFloat Lc_vb;
	
	[RAtt(
		ERAtt.Name, "V_F_y^^", 
		ERAtt.Description, "Bearing bar yield strength",
		ERAtt.Unit, "MPa", ERAtt.Format, "0.0",
		ERAtt.Val, 413.6856f,
		ERAtt.ShowIf, "Has_V_Bars", true
	)]
	public REntryFloat ReBar_Fy;

	public USnap_Facing_bars()
	{
	}

	/// <summary>
	/// Walks up from parent to facings to USnap, and is null if any link in that chain is missing
	/// or of another type.
	/// </summary>
	public USnap LSnap
	{
		get { return this.Facings == null ? null : Facings.LSnap; }
	}

	public USnap_Facings Facings
	{
		get { return this.FacingBase == null ? null : this.FacingBase.ParentTab as USnap_Facings; }
	}

    public USnap_FacingBase FacingBase
    {
        get { return this.ParentTab as USnap_FacingBase; }
    }

	public bool IsCIP
	{
		get { return this.ParentTab is USnap_Facing_cip; }
	}

    public bool IsSC
    {
        get { return this.ParentTab is USnap_Facing_sc; }
    }

    public USnap_FacingBase facingBase
    {
        get { return this.ParentTab as USnap_FacingBase; }
    }

    /// <summary>
    /// True for any cast-in-place parent even when H_Bars is zero, so the horizontal bar fields
    /// stay visible there.
    /// </summary>
    public bool Has_H_Bars
    {
        get { return this.IsCIP || this.H_Bars.v > 0; }
    }

    public bool Has_V_Bars
    {
        get { return this.IsCIP || this.V_Bars.v > 0; }
    }

    public bool Show_Lc_vb
    {
        get { return this.IsSC && this.Has_V_Bars; }
    }

    public bool isASD
    {
        get { return Pkg.Project.Settings.isASD; }
    }
    
	/// <summary>
	/// Does nothing while this tab, the start GUI or the package is loading, so loaded values are
	/// not rewritten.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (this.isLoading || InStartGui || RPackage.IsLoading)
			return;

        if (this.IsCIP && save)
        {
            // The horizontal count is wall height over spacing, rounded to nearest: a 3 m wall
            // with hr.w of 304.8 gives 3 / 0.3048 = 9.84, and adding 0.5 then flooring gives 10. A
            // spacing of zero or less sets the count to 0 instead of dividing.
            if (entry == this.hr)
            {
                foreach (USnap_SnWall wall in this.LSnap.snWalls_Active)
                {
                    // Only walls that use this same facing base are updated.
                    if (wall.wall.facingBase == this.facingBase)
                    {
                        float z = wall.WallBase.Distance(wall.WallTop);
                        wall.wall.H_Bars.v = this.hr.w <= 0 ? 0 : (z / (this.hr.w / 1000f) + 0.5f).Floor();
                    }
                }
            }
            else if (entry == this.vr)
            {
                foreach (USnap_SnWall wall in this.LSnap.snWalls_Active)
                {
                    if (wall.wall.facingBase == this.facingBase)
                    {
                        // Vertical counts use the wall width the same way, so a 1.5 m width with
                        // vr.w of 304.8 gives 4.92, and adding 0.5 then flooring gives 5.
                        float z = (float)wall.wall.Width;
                        wall.wall.V_Bars.v = this.vr.w <= 0 ? 0 : (z / (this.vr.w / 1000f) + 0.5f).Floor();
                    }
                }
            }
        }
        
		if (entry == this.H_Bar_No)
		{
			// The bar number goes through U.RoundBarNumber first; for US units the raw value is
			// also rounded, and the diameter is then looked up from the rounded bar number.
			U.RoundBarNumber(this.H_Bar_No);
			if (U.IsUS)
			{
				this.H_Bar_No.v = this.H_Bar_No.v.Round();
				this.dW.w = U.BarNo2Diameter(this.H_Bar_No.w.Round());
			}
			else
			{
				this.dW.w = U.BarNo2Diameter(this.H_Bar_No.w.Round());
			}
		}
		else if (entry == this.V_Bar_No)
		{
			U.RoundBarNumber(this.V_Bar_No);
			// round user entered bar to nearest whole number for US
			if (U.IsUS)
			{
				this.V_Bar_No.v = this.V_Bar_No.v.Round();
				this.dB.w = U.BarNo2Diameter(this.V_Bar_No.w.Round());
			}
			else
			{
				this.dB.w = U.BarNo2Diameter(this.V_Bar_No.w.Round());
			}
		}

		// The base handler runs after the derived counts and diameters are set, and only then does
		// a saved change trigger force recalculation on all active walls.
		base.ValueChanged(entry, prevVal, save);

		if (save && this.LSnap != null)
            foreach (USnap_SnWall wall in this.LSnap.snWalls_Active)
                wall.CalcTForces();
	}
}
