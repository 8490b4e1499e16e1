/*
 * Builds the dropdown choices used to filter the accounts grid by email and by app, and caches
 * them. When a filter value is saved, it tells the parent accounts tab to recompute row
 * visibility. Each list starts with a "*|All" entry, followed by the distinct values taken from
 * the account rows in sorted order. After ResetFilters runs, or after an account row clears the
 * cached arrays, the lists are rebuilt on the next request.
 */
using UnityEngine;
using LorriMex;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Server_Accounts_FilterFields : RTab
{
    public string[] emailItems;
    [RAtt (ERAtt.Name, "        Email        ", ERAtt.Description, "Filter by User's Email Address", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetEmailItems")]
    public REntryDropDownList Email;
    public string[] appItems;
    [RAtt (ERAtt.Name, "   App   ", ERAtt.Description, "Filter by Name of Application", ERAtt.Val, "*", ERAtt.DropDownListItems, "GetAppItems")]
    public REntryDropDownList App;

    public Server_Accounts_FilterFields ()
    {
    }

    public Server Server {
        get {
            return Accounts.ParentTab as Server;
        }
    }

    public Server_Accounts Accounts {
        get {
            return ParentTab as Server_Accounts;
        }
    }

    public string[] GetEmailItems ()
    {
        // The cache is filled only when a parent accounts tab exists; otherwise the existing
        // array, possibly empty, is returned unchanged.
        if (Accounts != null && LorriMexExtensions.IsEmpty (emailItems)) {
            List<string> tl = new List<string> ();
            tl.Add ("*|All");
            // Grouping each email by itself removes duplicates, and the keys are then sorted:
            // emails b, a, b give "*|All", "a", "b".
            tl.AddRange (from a in Accounts.Accounts.Items select (a as Server_Accounts_Item).Email.v
                        into c group c by c into g orderby g.Key select g.Key);
            emailItems = tl.ToArray ();
        }
        return emailItems;
    }

    public string[] GetAppItems ()
    {
        if (LorriMexExtensions.IsEmpty (appItems)) {
            List<string> tl = new List<string> ();
            tl.Add ("*|All");
            if (Accounts != null)
                tl.AddRange (from a in Accounts.Accounts.Items select (a as Server_Accounts_Item).App.GetVString ()
                            into c group c by c into g orderby g.Key select g.Key);
            appItems = tl.ToArray ();
        }
        return appItems;
    }

    public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save) {
            // Marks every row's cached visibility as stale, so each row's next CanShow re-checks
            // it against the newly saved filter values.
            Accounts.ResetCanShow ();
        }
        base.ValueChanged (entry, prevVal, save);
    }

    public void ResetFilters ()
    {
        emailItems = null;
        appItems = null;
    }
}
