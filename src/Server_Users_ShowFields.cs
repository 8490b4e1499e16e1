/*
 * Ten on/off settings, each defaulting to true, whose descriptions mark them as show switches for
 * fields of a connected user. The fields are connection state, upgrade level, email, IP address
 * and its location, application, version, start time, connection time and the setup-account
 * action.
 */
using System;
using LorriMex;
using UnityEngine;

[System.Serializable]
public class Server_Users_ShowFields : RTab
{
    /// <summary>
    /// This setting appears under the one-letter label C.
    /// </summary>
    [RAtt(ERAtt.Name, 	"C",
    	  ERAtt.Description,	"Show Connected",
    	  ERAtt.Val, true)]
    public REntryBool Connected;

    /// <summary>
    /// The label shown on screen is Name, while the field and its description refer to the upgrade
    /// level.
    /// </summary>
    [RAtt(ERAtt.Name, 	"Name",
    	  ERAtt.Description,	"Show upgrade level",
    	  ERAtt.Val, true)]
    public REntryBool UpgradeLevel;

    [RAtt(ERAtt.Name, 	"Email",
    	  ERAtt.Description,	"Show User's Email Address",
    	  ERAtt.Val, true)]
    public REntryBool Email;

    [RAtt(ERAtt.Name, 	"IP",
    	  ERAtt.Description,	"Show User's IP Address",
    	  ERAtt.Val, true)]
    public REntryBool IP;

    [RAtt(ERAtt.Name, 	"Location",
    	  ERAtt.Description,	"Show User's IP Address Location (country, state, city)",
    	  ERAtt.Val, true)]
    public REntryBool Location;

    [RAtt(ERAtt.Name, 	"App",
    	  ERAtt.Description,	"Show Name of Application",
    	  ERAtt.Val, true)]
    public REntryBool App;

    [RAtt(ERAtt.Name, 	"Version",
    	  ERAtt.Description,	"Show Name of Version",
    	  ERAtt.Val, true)]
    public REntryBool Version;

    [RAtt(ERAtt.Name, 	"Start",
    	  ERAtt.Description,	"Show Time of initial connection",
    	  ERAtt.Val, true)]
    public REntryBool StartTime;

    /// <summary>
    /// This is a display switch, not a stored duration.
    /// </summary>
    [RAtt(ERAtt.Name, 	"Duration",
    	  ERAtt.Description,	"Show Connection time",
    	  ERAtt.Val, true)]
    public REntryBool Duration;

    [RAtt(ERAtt.Name, 	"Account",
    	  ERAtt.Description,	"Show Setup Account Action",
    	  ERAtt.Val, true)]
    public REntryBool Account;
}
