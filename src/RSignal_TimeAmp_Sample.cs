/*
 * Holds one sample: a read-only time in ms and an editable amplitude in mV, both shown with three
 * decimals.
 */
using System;
using UnityEngine;
using LorriMex;

[RAtt(ERAtt.Name, "Signal", ERAtt.Description, "Signal tab")]
[Serializable]
public class RSignal_TimeAmp_Sample : RTab
{
	[RAtt(ERAtt.Name, "Time", ERAtt.Description, "Time", ERAtt.ReadOnly, ERAtt.Format, "0.000", ERAtt.Unit, "ms")]
	public REntryFloat Time;

	[RAtt(ERAtt.Name, "Amp", ERAtt.Description, "Amplitude", ERAtt.Format, "0.000", ERAtt.Unit, "mV")]
	public REntryFloat Amp;
}
