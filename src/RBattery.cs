/*
 * Declares a battery information tab. It holds read-only entries for level, scale, temperature,
 * voltage and current, plus an integer event count and a test string. StartGui only runs the base
 * setup, and nothing shown here assigns the entries.
 */
using System;

using LorriMex;
using RPkg;

[RAtt(ERAtt.Name, "Battery",
ERAtt.Description, "Battery information"
)]
[Serializable]
public class RBattery : RTab
{
	[RAtt(ERAtt.Name, "Level",
	ERAtt.Description, "Battery Level",
	ERAtt.Format, "0",
	ERAtt.Unit, "%", ERAtt.ReadOnly
	)]
	public REntryFloat BatteryLevel;

	[RAtt(ERAtt.Name, "Scale",
	ERAtt.Description, "Battery Scale",
	ERAtt.Format, "0",
	ERAtt.Unit, "%", ERAtt.ReadOnly
	)]
	public REntryFloat BatteryScale;

	[RAtt(ERAtt.Name, "Temp",
	ERAtt.Description, "Battery Temperature",
	ERAtt.Format, "0.0",
	ERAtt.Unit, "^o_C", ERAtt.ReadOnly
	)]
	public REntryFloat BatteryTemperature;

	[RAtt(ERAtt.Name, "Volt",
	ERAtt.Description, "Battery Voltage",
	ERAtt.Format, "0.0",
	ERAtt.Unit, "V", ERAtt.ReadOnly
	)]
	public REntryFloat BatteryVoltage;

	[RAtt(ERAtt.Name, "Current",
	ERAtt.Description, "Battery Current",
	ERAtt.Format, "0.0",
	ERAtt.Unit, "ohm", ERAtt.ReadOnly
	)]
	public REntryFloat BatteryCurrent;


	[RAtt(ERAtt.Name, "Events",
	ERAtt.Description, "Number of Acceleration Events read in the last frame", ERAtt.Format, "0", ERAtt.ReadOnly
	)]
	public REntryInt Events;

	[RAtt(ERAtt.Name, "test",
	ERAtt.Description, "Battery test"
	)]
	public REntryString testMessage;

	/// <summary>
	/// Only runs the base setup; the entries keep their loaded or attribute defaults.
	/// </summary>
	public override void StartGui()
	{
		base.StartGui();
	}
} // class RBattery
