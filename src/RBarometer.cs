/*
 * Declares a barometer tab with one pressure entry in atmospheres, held in the field named Tilt,
 * and a Test action bound to the Test method.
 */
using System;

using LorriMex;
using RPkg;

[RAtt(ERAtt.Name, "Barometer",
ERAtt.Description, "Barometer Sensor"
)]
[Serializable]
public class RBarometer : RTab
{
	[RAtt(ERAtt.Name, "Pressure",
	ERAtt.Description, "Barometric Pressure in atmospheres",
	ERAtt.Format, "0.0",
	ERAtt.Unit, "atm"
	)]
	public REntryFloat Tilt;

	[RAtt(ERAtt.Name, "Test",
	ERAtt.Description, "Test Barometer"
	)]
	public REntryMethod Method_Test;

	public void Test()
	{
	}
} // class RBarometer
