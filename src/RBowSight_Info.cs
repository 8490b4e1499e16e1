/*
 * Serves the bow-sight help tab. It holds a settings list, whose first item is exposed through the
 * settings property, and a read-only help text. Load fills the help text after the base load, so
 * any stored text is replaced. DrawGui captures the screen orientation on its first call and
 * writes it back before drawing.
 */
using System;

using LorriMex;
using RPkg;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[RAtt(
ERAtt.Name, "Info",
ERAtt.Description, "BowSight help"
)]
[Serializable]
public class RBowSight_Info : RTab
{
	ScreenOrientation screenOrientation;

	[RAtt(ERAtt.Name, "Settings",
	ERAtt.Description, "BowSight settings",
	ERAtt.CanAddItems, false
	)]
	public REntryList Settings;

	[HideInInspector]
	[RAtt(
	ERAtt.Name, " ",
	ERAtt.TextArea,
	ERAtt.ReadOnly
	)]
	public REntryString Help;

	public override bool DrawGui()
	{
		// Runs while the stored orientation is still Unknown. After the first capture of a known
		// orientation it is skipped.
		if (screenOrientation == ScreenOrientation.Unknown)
		{
			// Writing back the value just read requests that orientation explicitly instead of
			// leaving it as reported.
			Screen.orientation = screenOrientation = Screen.orientation;
		}
		return base.DrawGui();
	} // DrawGui

	public RBowSight_Info_Settings settings
	{
		get
		{
			return (Settings.Length == 0) ? null : Settings.Items[0] as RBowSight_Info_Settings;
		}
	} // settings

    public override void Load(RLoadStream b)
    {
        // The base load runs first, so this fixed text overwrites whatever help value was loaded.
        base.Load(b);
        Help.v =
"The BowSight app is a digital archery sight for an Android phone, with the following capabilities:\r\n" +
"  1. Automatically moves pins based on bow tilt, shot inclination, wind velocity, arrow type, and tip/broadhead type.\r\n" +
"  2. Phone mount calibration\r\n" +
"  3. Built-in chronograph\r\n" +
"  4. Built-in range finder\r\n" +
"  5. Floating range pin\r\n" +
"  6. Video playback of shot\r\n" +
"  7. Video of pin movement during aim\r\n" +
"  8. Grouping radius, based on bow movement during aim\r\n" +
"  9. Automatic video zoom, based on grouping radius\r\n" +
" 10. Enhanced video in low-light conditions\r\n" +
"\r\n" +
"Mount phone on bracket.\r\n" +
"Press \"Mounted\" to calibrate phone location relative to bow.\r\n" +
"Press \"Wind\", then rotate bow into wind to measure wind direction, speed, and gusting.\r\n";
    }
} // class RBowSight_Info
