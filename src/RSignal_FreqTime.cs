/*
 * Empty Frequency-Time tab that adds no entries or behaviour to RTab.
 */
using System;
using LorriMex;
using UnityEngine;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Freq-Time",
	  ERAtt.Description,	"Frequency-Time")]
public class RSignal_FreqTime : RTab
{
}
