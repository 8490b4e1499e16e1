/*
 * Holds one version record of an application: a version string in yyyy_MM_dd form and a URL for
 * update information.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
public class Server_Apps_Item : RTab
{
    [RAtt (ERAtt.Name, "Version", ERAtt.Description, "Application version (yyyy_MM_dd)")]
    public REntryString AppVersion;
    [RAtt (ERAtt.Name, "URL", ERAtt.Description, "Where to find more information about obtaining a version update")]
    public REntryString AppUrl;

    public Server_Apps_Item ()
    {
    }
}
