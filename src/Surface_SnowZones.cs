/*
 * Declares the snow data for the surface: a zones tab holding a list of entries, and a per-zone
 * property tab whose three range fields set snow depth, density and hoar thickness. Each field is
 * given as low~high with its own slider limits. The point and properties classes carry no fields.
 */
using LorriMex;
using System;
using UnityEngine;

/// <summary>
/// Snow Zone Point
/// </summary>
[Serializable]
public class Surface_SnowZonePoint
{
}

/// <summary>
/// Snow Zone Properties
/// </summary>
[Serializable]
public class Surface_SnowZoneProperties : RTab
{
}

/// <summary>
/// Snow Zone Property
/// </summary>
[Serializable]
public class Surface_SnowZoneProperty : RTab
{
	[RAtt(ERAtt.Name, "Depth", ERAtt.Description, "Depth of snow",
		ERAtt.Format, "#0.00", ERAtt.Val, "2~3", ERAtt.MinMax, 0, 50,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit,  "ft")]
	public REntryFloatRange Depth;

	/// <summary>
	/// The default of 10~20 percent sits within 0~100 and is read as density relative to water.
	/// </summary>
	[RAtt(ERAtt.Name, "Density", ERAtt.Description, "Density of snow with respect to water",
		ERAtt.Format, "#0.00", ERAtt.Val, "10~20", ERAtt.MinMax, 0, 100,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "%")]
	public REntryFloatRange Density;

	[RAtt(ERAtt.Name, "Hoar", ERAtt.Description, "Thickness of depth hoar (sugar snow)",
		ERAtt.Format, "#0.00", ERAtt.Val, "1~1.5", ERAtt.MinMax, 0, 5,
		ERAtt.SliderStyle, ERSliderStyle.Short, ERAtt.Unit, "ft")]
	public REntryFloatRange DepthHoar;
}

/// <summary>
/// Snow Zones
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Snow", ERAtt.Description, "RSurface snow")]
public class Surface_SnowZones : RTab
{
	[RAtt(ERAtt.Name, "Properties", ERAtt.Description, "Snow zone properties")]
	public REntryList Snows;
}
