/*
 * Describes tree zones: a list tab of zones and a per-zone property tab of range fields for
 * standing and fallen trees. Editing either the standing trees per acre or the stem spacing
 * recomputes the other, so the pair describes the same square grid.
 */
using LorriMex;
using System;

/// <summary>
/// Tree zones properties
/// </summary>
[Serializable]
public class Surface_TreeZoneProperties : RTab
{
}

/// <summary>
/// Tree zone properties
/// </summary>
[Serializable]
public class Surface_TreeZoneProperty : RTab
{
	[RAtt(ERAtt.Name, "W", ERAtt.Description, "Diameter of tree",
		ERAtt.Format, "#0.00", ERAtt.Val, "0.1~6", ERAtt.MinMax, 0.1, 6,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "ft")]
	public REntryFloatRange StandingDiameter;

	[RAtt(ERAtt.Name, "H", ERAtt.Description, "Height of tree",
		ERAtt.Format, "#0.00", ERAtt.Val, "1~110", ERAtt.MinMax, 1, 110,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "ft")]
	public REntryFloatRange StandingHeight;

	[RAtt(ERAtt.Name, "TPA_Grn", ERAtt.Description, "Number of standing trees per unit area",
		ERAtt.Format, "#0.0", ERAtt.Val, "0~110", ERAtt.MinMax, 0, 10000,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit,  "#/acre")]
	public REntryFloatRange StandingTreesPerAcre;

	[RAtt(ERAtt.Name, "Spacing_Grn", ERAtt.Description, "Spacing of standing trees from stem to stem",
		ERAtt.Format, "#0.0", ERAtt.Val, "0~250", ERAtt.MinMax, 1, 250,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit,  "ft")]
	public REntryFloatRange Spacing;

	[RAtt(ERAtt.Name, "S_Grn", ERAtt.Description, "Strength of standing trees",
		ERAtt.Format, "#0.00", ERAtt.Val, "5~15", ERAtt.MinMax, 5, 15,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit,  "ksi")]
	public REntryFloatRange StandingStrength;


	[RAtt(ERAtt.Name, "TPA_Dry", ERAtt.Description, "Number of fallen trees per unit area",
		ERAtt.Format, "#0.0", ERAtt.Val, "0~10000", ERAtt.MinMax, 1, 10000,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "#/acre")]
	public REntryFloatRange FallenNumberPerAcre;

	[RAtt(ERAtt.Name, "S_Dry", ERAtt.Description, "Strength of fallen trees",
		ERAtt.Format, "#0.00", ERAtt.Val, "5~15", ERAtt.MinMax, 5, 15,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "psi")]
	public REntryFloatRange FallenStrength;

	public override void ValueChanged(REntry entry, object prevVal = null, bool save = false)
	{
        if (entry == StandingTreesPerAcre)
        {
            // 43560 square feet in an acre, so spacing = sqrt(43560 / TPA); 110 trees/acre gives
            // about 19.9 ft. SwapXY keeps the range ordered low~high, since a larger count gives a
            // smaller spacing. No trees (0) gives an unbounded spacing, held to the spacing's limits.
            this.Spacing.v = new V2(43560f / StandingTreesPerAcre.v.x, 43560f / StandingTreesPerAcre.v.y).Sqrt.SwapXY().Clamp(Spacing.min, Spacing.max);
            // Recomputing the count from the clamped spacing keeps both fields on the same grid; a
            // 250 ft cap turns back into about 0.70 trees per acre.
            StandingTreesPerAcre.v = (43560f / this.Spacing.v.Sqr).SwapXY();
        }
        else if (entry == Spacing)
        {
            // A spacing edit sets the count, and spacing is then recomputed from that count. A 20
            // ft spacing gives 43560 / 400 = 108.9 trees per acre.
            StandingTreesPerAcre.v = (43560f / this.Spacing.v.Sqr).SwapXY();
            this.Spacing.v = (43560f / StandingTreesPerAcre.v).Sqrt.SwapXY();
        }
        // Both branches run before the base handling, so the base sees the partner field already
        // adjusted.
        base.ValueChanged(entry, prevVal, save);
	}

	/// <summary>
	/// Splits a value in feet into whole feet and inches, so 5.25 becomes 5', 3.0"; a null entry
	/// gives an empty string.
	/// </summary>
	protected string TPA_to_DiameterFoot(REntryFloat f)
	{
		if (f == null) return string.Empty;
		return string.Empty.Append((f.v).Floor().ToString("#0"), "',", ((f.v).Frac() * 12f).ToString("#0.0##"), "\"");
	}

	protected void Append_TPA_to_DiameterFoot(REntry f, string separationStr = " = ", string ft_in = "")
	{
	}

}

/// <summary>
/// Trees instance
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Trees", ERAtt.Description, "RSurface trees")]
public class Surface_TreeZones : RTab
{
	[RAtt(ERAtt.Name, "Trees", ERAtt.Description, "Tree zone properties")]
	public REntryList Trees;

	public override void StartGui()
	{
		base.StartGui();
	}

}
