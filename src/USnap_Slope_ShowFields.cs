/*
 * Holds the toggles for which columns the slope points grid shows: the X and Y coordinates are on
 * by default, while segment angle, length, horizontal length and vertical length start off.
 */
using LorriMex;
using System;
using System.ComponentModel;

[Serializable]
public class USnap_Slope_ShowFields : RTab
{
    [RAtt(ERAtt.Name, "XY", ERAtt.Description, "Show Horizontal X and Y coordinates", ERAtt.Val, true)]
    public REntryBool XY;

    [RAtt(ERAtt.Name, "{q}", ERAtt.Description, "Show angle of segment in degrees from horizontal", ERAtt.Val, false)]
    public REntryBool Angle;

	[RAtt(ERAtt.Name, "L", ERAtt.Description, "Show length of segment", ERAtt.Val, false)]
	public REntryBool Len;

	[RAtt(ERAtt.Name, "L_H^", ERAtt.Description, "Show horizontal length, or width, of segment", ERAtt.Val, false)]
	public REntryBool HLen;

	[RAtt(ERAtt.Name, "L_V^", ERAtt.Description, "Show vertical length, or height, of segment", ERAtt.Val, false)]
	public REntryBool VLen;
}
