/*
 * Declares the wall or surface facing kinds as attributed entries, each with a description, beside
 * an ERFacing field named Enum.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(
	ERAtt.Name, "Facing", 
	ERAtt.Description, "Wall or surface facing type"
)]
public class Enum_Facing : Enum_Base {
	[RAtt(ERAtt.Name, "None", ERAtt.Description, "No facing")]
	public REntry None;
	[RAtt(ERAtt.Name, "Cast-In-Place", ERAtt.Description, "cip facing")]
	public REntry CastInPlace;
	[RAtt(ERAtt.Description, "sc, temporary facing")]
	public REntry Shotcrete;
	[RAtt(ERAtt.Description, "flexible facing, such as wire mesh")]
	public REntry Flexible;
	[RAtt(ERAtt.Description, "Rockery facing")]
	public REntry Rockery;
	[RAtt(ERAtt.Description, "ArmorMax facing, a type of Propex geotextile mesh")]
	public REntry ArmorMax;

	public ERFacing Enum;
}
