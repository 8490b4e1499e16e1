/*
 * Declares the view tab's slice size range, a length range by a width in feet, shown only for the
 * listed modules. Its default is -20~20 by 0~10.
 */
using LorriMex;
using System;

[Serializable]
[RAtt(ERAtt.Name, "View", ERAtt.Description, "Specify slices, contours, clipping planes, clipping polygons, etc.")]
public class Surface_View : RTab
{
	[RAtt(ERAtt.Name, "Slices", ERAtt.Description, "Range dimensions for surface slices: [Length x Width], such as [2~5 x 3.5]",
		ERAtt.Format, "0.#", ERAtt.Unit, "ft", ERAtt.ShowIf, ERModule.RMS, ERModule.Briririx, ERModule.RSurface,
		ERAtt.MinMax, -100, 100, ERAtt.Val, "-20~20x0~10", ERAtt.SliderStyle, ERSliderStyle.Long)]
	public REntryV2Range Slices;
}
