/*
 * Declares the rock tab. It holds a rock region radius in feet, set by a slider from 1 to 100 with
 * a default of 20, and a list of rock zone entries.
 */
using LorriMex;
using System;
using UnityEngine;

/// <summary>
/// Rock Zones
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Rocks", ERAtt.Description, "RSurface rocks")]
public class Surface_RockZones : RTab
{
	[RAtt(ERAtt.Name, "Radius", ERAtt.Description, "Radius of rock region", 
		ERAtt.MinMax, 1, 100, ERAtt.Val, 20, ERAtt.Slider, ERAtt.Unit, "ft", ERAtt.Format, "0")]
	public REntryFloat RegionRadius;

	[RAtt(ERAtt.Name, "Rocks", ERAtt.Description, "Rock zone properties")]
	public REntryList Rocks;

	public override void StartGui()
	{
		base.StartGui();
	}
}
