/*
 * One frequency-amplitude row, with a read-only frequency in Hz and an editable amplitude in mV,
 * both shown to three decimals; CalcFt in the settings tab fills both.
 */
using System;
using LorriMex;
using UnityEngine;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Freq-Amp",
	  ERAtt.Description,	"Frequency-Amplitude")]
public class RSignal_FreqAmp_Sample : RTab
{
	[RAtt(ERAtt.Name, 	"Freq",
		  ERAtt.Description,	"Frequency",
		  ERAtt.ReadOnly,
		  ERAtt.Format, "0.000",
		  ERAtt.Unit, "Hz")]	  
	public REntryFloat Freq;
	[RAtt(ERAtt.Name, 	"Amp",
		  ERAtt.Description,	"Amplitude",
		  ERAtt.Format, "0.000",
		  ERAtt.Unit, "mV")]	  
	public REntryFloat Amp;
}
