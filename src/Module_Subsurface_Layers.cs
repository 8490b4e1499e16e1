/*
 * Model-building settings for subsurface lithology: element spacing and model depth in feet, an
 * element count, the grid size, a build time string and the list of lithology sections.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Layers", ERAtt.Description, "Subsurface lithology")]
public class Module_Subsurface_Layers : RTab {
	/// <summary>
	/// Spacing and depth both slide from 0.01 to 100 ft and default to 1.
	/// </summary>
	[RAtt(ERAtt.Name, "Resolution", ERAtt.Description, "Distance between Model elements", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, .01, 100)]
	public REntryFloat Resolution;
	
	[RAtt(ERAtt.Name, "Depth", ERAtt.Description, "Model Depth", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, .01, 100)]
	public REntryFloat Depth;
	
	/// <summary>
	/// Integer count slider from 1 to 10,000,000, shown with no decimals.
	/// </summary>
	[RAtt(ERAtt.Name, "# of Elements", ERAtt.Description, "Total number of elements in model", ERAtt.Unit, "#", ERAtt.Format, "0", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 10000000)]
	public REntryInt ElementN;
	
	[RAtt(ERAtt.Name, "Size", ERAtt.Description, "Size of model grid", ERAtt.Unit, "#", ERAtt.Format, "0")]
	public REntryV3i GridSize;
	
	[RAtt(ERAtt.Name, "Build Time", ERAtt.Description, "Typical time required to build model")]
	public REntryString BuildTime;
	
	[RAtt(ERAtt.Name, "Sections", ERAtt.Description, "Subsurface lithology sections")]
	public REntryList LithologySections;
}
