/*
 * Holds the distinct element model modules for the mat, 2D mat, 2D anchor and 3D anchor.
 */
using System;
using LorriMex;

[System.Serializable]
[RAtt(
	ERAtt.Name, "DEM",
	ERAtt.Description, "Module for distinct element models")]
public class USnap_Levee_DEM : RTab
{
	public USnap_Levee_DEM_Mat Mat;
	public USnap_Levee_DEM_Mat2D Mat2D;
	public USnap_Levee_DEM_Anchor2D Anchor2D;
	public USnap_Levee_DEM_Anchor3D Anchor3D;
}
