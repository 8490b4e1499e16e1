/*
 * Top-level applications tab holding the list of application rows; App(i) returns row i cast to
 * Server_Apps_List_Item.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt (ERAtt.Name, "Apps", ERAtt.Description, "Applications")]
public class Server_Apps : RTab
{
    [RAtt (ERAtt.Name, "Apps", ERAtt.Description, "List of applications")]
    public REntryList Apps;

    public Server_Apps ()
    {
    }

    public Server_Apps_List_Item App (int i)
    {
        return (Server_Apps_List_Item)(Apps [i]);
    }
}
