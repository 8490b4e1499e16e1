/*
 * Holds one transceiver antenna's location in feet and its up and front orientation vectors as
 * editable entries, which GenerateCubicRcvs fills for each grid point.
 */
using UnityEngine;
using System;

using LorriMex;
using RField;

[System.Serializable]
public class RBriririxTr : RTab
{
	[RAtt(ERAtt.Name, "Location", ERAtt.Description, "Location of Tranceiver Antenna", ERAtt.Unit, "ft", ERAtt.Format, "###0.0##")]			
	public REntryV3 Location;
	[RAtt(ERAtt.Name, "Up", ERAtt.Description, "Orientation of Tranceiver Antenna top", ERAtt.Format, "0.0##")]			
	public REntryV3 Up;
	[RAtt(ERAtt.Name, "Front", ERAtt.Description, "Orientation of Tranceiver Antenna front", ERAtt.Format, "0.0##")]			
	public REntryV3 Front;
}
