/*
 * Lists the module or tab choices as one Enum_Base subclass: each public REntry field is a choice
 * whose RAtt attribute gives a Description and sometimes a display Name, and the ERModule field at
 * the end holds the enum-typed value alongside them.
 */
using UnityEngine;
using System;
using System.Reflection;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Module", ERAtt.Description, "Module or tab")]
public class Enum_Modules : Enum_Base
{
	[RAtt(ERAtt.Description, "")]
	public REntry Null;

	[RAtt(ERAtt.Description, "Project Manager")]
	public REntry Project;

	[RAtt(ERAtt.Description, "")]
	public REntry Materials;

	/// <summary>
	/// RAtt takes keys and values in one alternating list, so each ERAtt key is directly followed
	/// by its value, here a Name and then a Description.
	/// </summary>
	[RAtt(ERAtt.Name, "Slope Section", ERAtt.Description, "2D cross-section of slope surface and subsurface")]
	public REntry SlopeSection;

	[RAtt(ERAtt.Name, "SNAP", ERAtt.Description, "Soil Nail Analysis Program Module")]
	public REntry Snap;

	[RAtt(ERAtt.Description, "")]
	public REntry BRIRIRIX;

	[RAtt(ERAtt.Description, "")]
	public REntry Shapes;

	[RAtt(ERAtt.Description, "")]
	public REntry RSurface;

	[RAtt(ERAtt.Description, "")]
	public REntry Subsurface;

	[RAtt(ERAtt.Description, "")]
	public REntry SNProof;

	[RAtt(ERAtt.Description, "")]
	public REntry Rockery;

	[RAtt(ERAtt.Description, "")]
	public REntry LSnap;

	[RAtt(ERAtt.Description, "")]
	public REntry FlexFace;

	[RAtt(ERAtt.Description, "GRS")]
	public REntry GeoSynthetic;

	[RAtt(ERAtt.Description, "")]
	public REntry MSE;

	[RAtt(ERAtt.Description, "")]
	public REntry SoilAnchor;

	[RAtt(ERAtt.Description, "")]
	public REntry SoldierPile;

	[RAtt(ERAtt.Description, "")]
	public REntry RMS;

	[RAtt(ERAtt.Description, "")]
	public REntry Photogram;

	[RAtt(ERAtt.Description, "")]
	public REntry DrilledShaft;

	[RAtt(ERAtt.Description, "")]
	public REntry GroundWater;

	[RAtt(ERAtt.Description, "")]
	public REntry BoreholeLogMap;

	[RAtt(ERAtt.Description, "")]
	public REntry Embankment;

	[RAtt(ERAtt.Description, "")]
	public REntry DAC;

	[RAtt(ERAtt.Name, "Book Reader", ERAtt.Description, "Read text with synthesized voice")]
	public REntry BookReader;

	[RAtt(ERAtt.Description, "")]
	public REntry PileDriver;

	[RAtt(ERAtt.Description, "")]
	public REntry Truck;



	/// <summary>
	/// GPU's ModuleType override returns a value of this same ERModule type.
	/// </summary>
	public ERModule Enum;
}
