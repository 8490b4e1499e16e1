/*
 * Represents one application row, holding its name and a list of version records. Deleting the
 * row, or saving an edit to it, asks the server's accounts tab to update its app list. That way
 * account rows can pick up the changed names.
 */
using UnityEngine;
using LorriMex;
using System.Collections.Generic;

[System.Serializable]
public class Server_Apps_List_Item : RTab
{

    [RAtt (ERAtt.Name, "App", ERAtt.Description, "Application name")]
    public REntryString AppName;
    [RAtt (ERAtt.Name, "Versions", ERAtt.Description, "List of application versions")]
    public REntryList AppVersions;

    public Server_Apps_List_Item ()
    {
    }

    public Server_Apps Apps {
        get {
            return ParentTab as Server_Apps;
        }
    }

    public Server server {
        get {
            return Apps == null ? null : Apps.ParentTab as Server;
        }
    }

    public Server_Apps_Item AppVersion (int i)
    {
        return (Server_Apps_Item)AppVersions [i];
    }

    public override void DeleteItem (REntryList list)
    {
        base.DeleteItem (list);
        // server is null unless this row sits under a Server_Apps tab inside a Server; in that
        // case no update is requested.
        if (server != null) {
            server.Accounts.UpdateAppList ();
        }
    }

    public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
    {
        if (ParentTab != null && save && server != null) {
            server.Accounts.UpdateAppList ();
        }
        base.ValueChanged (entry, prevVal, save);
    }
}
