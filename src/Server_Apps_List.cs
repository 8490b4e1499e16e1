/*
 * Tab wrapping a list of application rows; App(i) returns the entry at index i cast to
 * Server_Apps_List_Item.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt (ERAtt.Name, "List", ERAtt.Description, "List of applications")]
public class Server_Apps_List : RTab
{
    [RAtt (ERAtt.Name, "Apps", ERAtt.Description, "List of applications")]
    public REntryList Apps;

    public Server_Apps_List ()
    {
    }

    public Server_Apps_List_Item App (int i)
    {
        return (Server_Apps_List_Item)(Apps [i]);
    }
}
