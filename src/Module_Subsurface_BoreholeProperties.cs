/*
 * Editable settings for one borehole: a name, a display colour, the outside diameter in inches, a
 * top coordinate, the depth and water depth in feet, and a list of deviation points.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
public class Module_Subsurface_BoreholeProperties : RTab {
	[RAtt(ERAtt.Name, "ID", ERAtt.Description, "Name of Borehole")]
	public REntryString ID;
	
	[RAtt(ERAtt.Name, "Color", ERAtt.Description, "", ERAtt.Val, ERColor.Green, ERAtt.EnumType, typeof(ERColor))]
	public REntryEnum BoreholeColor;
	
	/// <summary>
	/// Slider from 0.01 to 24 inches, defaulting to 2.
	/// </summary>
	[RAtt(ERAtt.Name, "Diameter", ERAtt.Description, "Borehole outside diameter", ERAtt.Unit, "in", ERAtt.Format, "#0.0##", ERAtt.Slider, ERAtt.Val, 2, ERAtt.MinMax, 0.01, 24)]
	public REntryFloat Diameter;
	
	[RAtt(ERAtt.Name, "Top", ERAtt.Description, "coordinates", ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Val, "0, 0, 0")]
	public REntryV3 Top;
	
	/// <summary>
	/// Depth slides from 1 to 10000 ft, while water depth below only spans 1 to 1000 ft; both
	/// default to 1.
	/// </summary>
	[RAtt(ERAtt.Name, "Depth", ERAtt.Description, "Borehole Depth", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 10000)]
	public REntryFloat Depth;
	
	[RAtt(ERAtt.Name, "Water Depth", ERAtt.Description, "Depth to water table", ERAtt.Unit, "ft", ERAtt.Format, "###.0##", ERAtt.Slider, ERAtt.Val, 1, ERAtt.MinMax, 1, 1000)]
	public REntryFloat WaterDepth;
	
	[RAtt(ERAtt.Name, "Points", ERAtt.Description, "Borehole Deviation Points")]
	public REntryList Points;
	
	/// <summary>
	/// Null unless the grandparent tab of the owning list is a Module_Subsurface.
	/// </summary>
	public Module_Subsurface Subsurface { get { return ParentEntryList.parentTab.ParentTab as Module_Subsurface; } }
}
