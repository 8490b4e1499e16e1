/*
 * Holds the state of one vertical line through a slope used in slice stability calculations. This
 * covers soil and water elevations, slice geometry, the failure angle with its sine and cosine,
 * nail lists and per-slice results. Its one method looks up which soil layer lies at a given
 * elevation.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriMex;

public class RSliceLine
{
	public V2[] wPoly;
	public float x = 0;		
	
	/// <summary>
	/// Stays null until assigned, and GetSoilLayerIndexAtDepth needs it set.
	/// </summary>
	public float[] SoilElevations = null;
	public float[] SoilElevations0 = null;

	public float WaterElevation = 0;
	public float WaterSurfaceAngle = 0;
	public float Cos2WaterSurfaceAngle = 0;
	
	public V2 Top;

	public V2 SliceTop;	
	public float[] SliceSoilElevations = null;
	public float SliceWaterElevation = 0;

	public float SliceFailureAngle = 0;
	public float SliceFailureAngleSin = 0;
	public float SliceFailureAngleCos = 0;

	public float SliceWeight = 0;
	public List<float> NailElevations = new List<float>();
	public List<float> NailTs = new List<float>();
	
	public float TopResist = 0;
	
	public bool IsValid = false;
	public V2 Failure = V2.zero;
	public float Fs0 = 0;

	public float SliceDx = 0;
	public float Q = 0;
	public USnap_Soils_Settings_Soil FailureSoil = null;
	public float failureSoilC = 0;
	public float failureSoilTanPhi = 0;

	public float TCos = 0;
	public float TSin = 0;
	public float SCos = 0;	
	public float SSin = 0;
	
	public float hw = 0;
	public float omega = 0;
	public float u = 0;
	
	public float[] min_Fs = null;
	
	public V2 SliceFailure = V2.zero;
	public V2 MidFailure = V2.zero;	
	
	public float SliceWidth = 0;
	public float SliceTopZ = 0;
	public float SliceFailureZ = 0;
	
	public V2 MidTop;
	
	/// <summary>
	/// Returns the first index whose elevation is below depth, falling back to 0. With elevations
	/// {10, 6, 2}, depth 7 gives 1 and depth 12 gives 0. Depth 1 matches none, so it also returns
	/// 0.
	/// </summary>
	public int GetSoilLayerIndexAtDepth(float depth)
	{
		for (int i = 0; i < SoilElevations.Length; i++)
		{
			if (SoilElevations[i] < depth) 
			{
				return i;
			}
		}
		return 0;		
	}	
}
