/*
 * Keeps the list of mat segments for a distinct element mat simulation and gives typed access to
 * them by index.
 */
using System;
using LorriMex;

[System.Serializable]
[RAtt(
	ERAtt.Name, "Mat",
	ERAtt.Description, "Module for distinct element method simulation of ArmorMax mat")]
public class USnap_Levee_DEM_Mat : RTab
{
	///<summary>
	///Mat segments specified in simulation
	///</summary>
	[RAtt(
		ERAtt.Name, "Segments", 
		ERAtt.Description, "Mat segments specified in simulation")]
	public REntryList Segments;

	public USnap_Levee_DEM_Mat_Segment Segment(int i)
	{
		// The cast throws if the entry at i is not a mat segment.
		return (USnap_Levee_DEM_Mat_Segment)Segments[i];
	}
	
	public override void DrawGui2()
	{
		base.DrawGui2();
	}
}
