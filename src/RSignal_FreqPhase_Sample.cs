/*
 * One frequency-phase row: a read-only frequency in Hz, a phase in degrees shown to one decimal,
 * and I, the raw pair that PastePoints parses before copying it into the two entries.
 */
using System;
using LorriMex;
using UnityEngine;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Signal",
	  ERAtt.Description,	"Signal tab")]
public class RSignal_FreqPhase_Sample : RTab
{
	[RAtt(ERAtt.Name, 	"Freq",
		  ERAtt.Description,	"Frequency",
		  ERAtt.ReadOnly,
		  ERAtt.Format, "0.000",
		  ERAtt.Unit, "Hz")]	  
	public REntryFloat Freq;
	[RAtt(ERAtt.Name, 	"{q}",
		  ERAtt.Description,	"Phase",
		  ERAtt.Format, "0.0",
		  ERAtt.Unit, "^o")]	  
	public REntryFloat PhaseSin;

	public V2 I;
}
