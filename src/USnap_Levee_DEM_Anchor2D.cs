/*
 * Declares an empty tab for the 2D anchor distinct element model.
 */
using System;
using LorriMex;

[System.Serializable]
[RAtt(
	ERAtt.Name, "Anchor 2D",
	ERAtt.Description, "Module for 2D distinct element model of armormax anchor")]
public class USnap_Levee_DEM_Anchor2D : RTab
{
}
