/*
 * Estimates total wall cost from the design's steel weight and concrete volume, priced per unit
 * and scaled by a single cost factor. The result is split into facing and nail shares plus the
 * facing percentage. Calc always derives cost from the factor. A saved edit either back-solves the
 * factor from an entered total or recomputes the total from the factor. Cost entries hold millions
 * of dollars; totalCost works in dollars.
 */
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Total", ERAtt.Description, "Approximate total cost of wall.")]
public class USnap_SnWall_Design_Cost_Total : RTab {
	[RAtt(ERAtt.Name, "Steel", ERAtt.Description, "Average cost of steel per unit weight", ERAtt.ValUS, .35, ERAtt.Unit, "$/kg", ERAtt.Format, "0.00")]					public REntryFloat Steel_Cost;
	[RAtt(ERAtt.Name, "Concrete", ERAtt.Description, "Average cost of concrete/shotcrete per unit volume", ERAtt.ValUS, 2.77f, ERAtt.Unit, "$/m^3", ERAtt.Format, "0.00")]	public REntryFloat Concrete_Cost;
	[RAtt(ERAtt.Name, "Factor", ERAtt.Description, "Cost factor, relates material quantities to wall cost", ERAtt.Val, 30, ERAtt.Format, "0.0")]					public REntryFloat CostFactor;
	[RAtt(ERAtt.Name, "Total", ERAtt.Description, "Total cost, in millions of $", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000")]								public REntryFloat TotalCost;
	[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Cost of nail portion of wall, in millions of $", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]			public REntryFloat NailsCost;
	[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Cost of wall facing, in millions of $", ERAtt.Val, 1, ERAtt.Unit, "M$", ERAtt.Format, "0.000", ERAtt.ReadOnly)]				public REntryFloat FacingCost;
	[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Ratio of facing cost over total cost, as a percentage", ERAtt.Val, 1, ERAtt.Unit, "%", ERAtt.Format, "0", ERAtt.ReadOnly)]		public REntryFloat FacingPercentage;
	
	public USnap_SnWall_Design Design { get { return ParentTab.ParentTab as USnap_SnWall_Design; } }
	/// <summary>
	/// Converts between the M$ entry and dollars, e.g. TotalCost.w = 0.5 reads as totalCost 500000,
	/// and setting 18810 stores 0.01881.
	/// </summary>
	public float totalCost { get { return (float)TotalCost * 1e6f; } set { TotalCost.w = value/1e6f; } }
	/// <summary>
	/// Worked example: 1000 kg of steel at 0.35 gives 350, 100 m^3 of concrete at 2.77 gives 277,
	/// and 627 times factor 30 gives 18810 $, stored as 0.01881 M$. Facing uses the same formula on
	/// the facing-only quantities. Nails takes whatever remains of the total.
	/// </summary>
	public override void Calc()
	{
		base.Calc();
		Design.Compute();
		float steelCost		= Design.Breakdown.totals.SteelWeight * Steel_Cost; 
		float concreteCost	= Design.Breakdown.totals.ConcreteVolume * Concrete_Cost; 
		float cost	= steelCost + concreteCost;
		totalCost			= CostFactor * cost;
		FacingCost.w		= CostFactor * (Design.FacingSteelWeight * Steel_Cost + Design.FacingConcreteVolume * Concrete_Cost)/1e6f;
		NailsCost.w			= TotalCost - FacingCost;
		// If TotalCost is zero, the float division gives infinity or NaN rather than throwing.
		FacingPercentage.w	= (float)FacingCost/(float)TotalCost * 100f;
	}
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		base.ValueChanged(entry, prevVal, save);
		if(save)
		{
			Design.Compute();
			// Uses the Steel_Cost and Concrete_Cost entries, as Calc does.
			float steelCost		= Design.Breakdown.totals.SteelWeight * Steel_Cost;  
			float concreteCost	= Design.Breakdown.totals.ConcreteVolume * Concrete_Cost; 
			float cost	= steelCost + concreteCost;
			// An edited total is kept and the factor becomes total/cost, e.g. 20000 $ over a 627 $
			// material cost gives about 31.9. Any other saved edit keeps the factor and rescales
			// the total. A zero material cost makes the back-solved factor infinite or NaN.
			if(entry == TotalCost)	CostFactor.w	= totalCost/cost; //changed cost, so changing factor
			else					totalCost		= CostFactor * cost; //changed cost factor, so changing cost
		}
	}
}
