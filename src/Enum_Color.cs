/*
 * Declares the color choices as attributed entries with empty descriptions, beside an ERColor
 * field named Enum.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(
	ERAtt.Name, "Color", 
	ERAtt.Description, "Color to display"
)]
public class Enum_Color : Enum_Base {
	[RAtt(ERAtt.Description, "")]
	public REntry Empty;
	[RAtt(ERAtt.Description, "")]
	public REntry Black;
	[RAtt(ERAtt.Description, "")]
	public REntry Blue;
	[RAtt(ERAtt.Description, "")]
	public REntry Green;
	[RAtt(ERAtt.Description, "")]
	public REntry Cyan;
	[RAtt(ERAtt.Description, "")]
	public REntry Red;
	[RAtt(ERAtt.Description, "")]
	public REntry Magenta;
	[RAtt(ERAtt.Description, "")]
	public REntry Yellow;
	[RAtt(ERAtt.Description, "")]
	public REntry White;
	[RAtt(ERAtt.Description, "")]
	public REntry Gray;
	/// <summary>
	/// Only this entry sets a display name, adding the space in "Dark Gray".
	/// </summary>
	[RAtt(ERAtt.Name, "Dark Gray", ERAtt.Description, "")]
	public REntry DarkGray;

	public ERColor Enum;
}
