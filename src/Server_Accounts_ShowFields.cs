/*
 * Holds one boolean per column of the accounts grid, each defaulting to true. Account rows read
 * the first row of this type to decide which of their fields to display.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
public class Server_Accounts_ShowFields : RTab
{

    [RAtt (ERAtt.Name, "Email", ERAtt.Description, "Show Email", ERAtt.Val, true)]
    public REntryBool Email;
    [RAtt (ERAtt.Name, "App", ERAtt.Description, "Show Name of Application", ERAtt.Val, true)]
    public REntryBool App;
    [RAtt (ERAtt.Name, "Key", ERAtt.Description, "Show Key", ERAtt.Val, true)]
    public REntryBool Key;
    [RAtt (ERAtt.Name, "Generate Key", ERAtt.Description, "Show Generate Key", ERAtt.Val, true)]
    public REntryBool GenerateKey;
    [RAtt (ERAtt.Name, "Upgrades", ERAtt.Description, "Show Upgrades", ERAtt.Val, true)]
    public REntryBool Upgrades;
    [RAtt (ERAtt.Name, "Licenses", ERAtt.Description, "Show Licenses", ERAtt.Val, true)]
    public REntryBool Licenses;
    [RAtt (ERAtt.Name, "Expires", ERAtt.Description, "Show Expires", ERAtt.Val, true)]
    public REntryBool Expires;

    /// <summary>
    /// These two flags decide whether each account row shows its "Email Key" and "Email Msg" action
    /// buttons.
    /// </summary>
    [RAtt (ERAtt.Name, "Email Key", ERAtt.Description, "Show Email Key", ERAtt.Val, true)]
    public REntryBool EmailKey;
    [RAtt (ERAtt.Name, "Email Msg", ERAtt.Description, "Show Email Msg", ERAtt.Val, true)]
    public REntryBool EmailMsg;

    public Server_Accounts_ShowFields ()
    {
    }
}
