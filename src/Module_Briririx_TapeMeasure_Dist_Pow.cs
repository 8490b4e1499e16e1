/*
 * Holds one read-only distance and power pair of the tape measure for a single moving-average
 * window. Setting Exponent relabels both entries with that power of ten. It also rewrites their
 * descriptions using exponent.Pow10() as the sample count, so the entries describe the window they
 * display.
 */
using UnityEngine;
using System;

using LorriMex;
using RField;

[System.Serializable]
public class Module_Briririx_TapeMeasure_Dist_Pow : RTab
{
	int exponent = 0;
	
	[RAtt(ERAtt.Name, "Dist 10^0", ERAtt.Description, "Scan distance, 1 sample moving average", ERAtt.Unit, "ft", ERAtt.Format, "###.000", ERAtt.ReadOnly, ERAtt.Slider)]
	public REntryFloat Dist;
	[RAtt(ERAtt.Name, "Pow 10^0", ERAtt.Description, "Scan power, 1 sample moving average", ERAtt.Unit, "{m}W", ERAtt.Format, "###.000", ERAtt.ReadOnly, ERAtt.MinMax, 0, 1000, ERAtt.Val, 1000, ERAtt.Slider)]
	public REntryFloat Pow;

    Module_Briririx_TapeMeasure TapeMeasure
    {
        get
        {
            // Null when there is no parent entry list or its tab is not a tape measure.
            return (ParentEntryList == null ? null : ParentEntryList.parentTab as Module_Briririx_TapeMeasure);
        }
    }

	public int Exponent
	{
		get
		{
			return exponent;
		}
		
		set
		{
			exponent = value;
			Dist.Name = "Dist 10^" + exponent + "_";
			Dist.Description = "Scan distance, " + exponent.Pow10() + " sample moving average";
			Pow.Name = "Pow 10^" + exponent + "_";
			Pow.Description = "Scan power, " + exponent.Pow10() + " sample moving average";
		}
	}
}
