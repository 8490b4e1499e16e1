/*
 * Keeps a log of users as a grid of Server_Users_Item rows, with show and filter rows, IP
 * relocation, pruning of non-recent rows, and tab-separated clipboard copy and paste. When the GUI
 * starts, every row is marked disconnected and its location text is rewritten. Each row caches its
 * own visibility. A saved change to the Recent toggle resets those caches, and loading or pasting
 * resets the filter row.
 */
using UnityEngine;
using LorriMex;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
[RAtt (ERAtt.Name, "User Logs", ERAtt.Description, "User Logs")]
public partial class Server_Users : RTab
{
    [RAtt (ERAtt.Name, "Relocate", ERAtt.Description, "Clear and re-find location of all IP addresses")]
    public REntryMethod Method_ReLocateIP;
    public void ReLocateIP ()
    {
        for (int i = 0; i < Users.Items.Count; i++) {
            // Sets every location back to "?" before LocateIP starts the lookup coroutine.
            User (i).Location.v = "?";
        }
        LocateIP ();
    }

    [RAtt (ERAtt.Name, "Locate", ERAtt.Description, "Find location of IP addresses")]
    public REntryMethod Method_LocateIP;
    public void LocateIP ()
    {
        StartCoroutine (LocateIP_Coroutine ());
    }

    public override void StartGui ()
    {
        base.StartGui ();
        foreach (Server_Users_Item elt in Users.Items) {
            elt.Connected.v = false;
            // Rows from storage start out disconnected, and their location text is passed through
            // RBase.LocationFormatStrings.
            elt.Location.v = elt.Location.v.ReplaceAll (RBase.LocationFormatStrings);
        }
    }

    [RAtt (ERAtt.Name, "Recent", ERAtt.Description, "Show only most recent log data")]
    public REntryBool ShowRecent;

    public Server server {
        get {
            return ParentTab as Server;
        }
    }

    [RAtt (ERAtt.Name, "Delete", ERAtt.Description, "Delete all non-recent log data")]
    public REntryMethod Method_DeleteNonRecent;
    public void DeleteNonRecent ()
    {
        // Walks backwards so RemoveAt(i) cannot shift rows not yet visited; every row whose
        // CanShow is false is removed.
        for (int i = Users.Length - 1; i >= 0; i--) {
            Server_Users_Item user = User (i);
            if (!user.CanShow) {
                if (user.isRowItem) {
                    // Row items are deactivated rather than destroyed.
                    user.gameObject.Active (false);
                } else {
                    Destroy (user);
                }
                Users.Items.RemoveAt (i);
            }
        }
        // Renumbers tabIndex to match each remaining position; after removing row 1 of 3, the old
        // row 2 becomes 1.
        for (int i = 0; i < Users.Length; i++) {
            User (i).tabIndex = i;
        }
    }

    [RAtt (ERAtt.Name, "Show", ERAtt.Description, "Items to show in Users grid", ERAtt.CanAddItems, false)]
    public REntryList ShowFields;
    [RAtt (ERAtt.Name, "Filter", ERAtt.Description, "Items to filter in Users grid", ERAtt.CanAddItems, false)]
    public REntryList ShowFilters;

    [RAtt (ERAtt.Name, "Users", ERAtt.Description, "List of users")]
    public REntryList Users;

    public Server_Users_FilterFields showFilters {
        get {
            // Null when the filter list is empty, which the "if (showFilters)" checks below rely
            // on.
            return ShowFilters.Length == 0 ? null : (Server_Users_FilterFields)ShowFilters [0];
        }
    }

    public Server_Users_Item User (int i)
    {
        return (Server_Users_Item)Users [i];
    }

    [RAtt (ERAtt.Name, "Copy Users", ERAtt.Description, "Copy users to clipboard")]
    [HideInInspector]
    public REntryMethod Method_CopyUsers;
    public void CopyUsers ()
    {
        // Produces a header plus one tab-separated line per user, with CRLF line endings; the
        // first column holds UpgradeLevel under the "Name" header.
        string t = "Name\tEmail\tIP\tLocation\tApp\tVersion\tStart\tDuration\r\n";
        foreach (Server_Users_Item u in Users.Items) {
            t = t.Append (u.UpgradeLevel, "\t", u.Email, "\t", u.IP, "\t", u.Location, "\t",
                         u.App, "\t", u.Version, "\t", u.StartTime, "\t", u.Duration, "\r\n");
        }
        RPackage.Clipboard = t;
    }

    [RAtt (ERAtt.Name, "Paste Users", ERAtt.Description, "Paste users from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
    [HideInInspector]
    public REntryMethod Method_PasteUsers;
    public void PasteUsers ()
    {
        string t = RPackage.Clipboard;
        // Existing rows are torn down and the list is emptied before the clipboard rows are added.
        for (int i = Users.Length - 1; i >= 0; i--) {
            (Users [i] as Server_Users_Item).OnDestroy ();
        }
        if (Users != null && Users.Items != null) {
            Users.Items.Clear ();
        }
        string[] lines = RStringExtensions.Split (t, "\r\n");
        for (int i = 0; i < lines.Length; i++) {
            string[] s = lines [i].Split ('\t');
            // Skips lines with fewer than seven columns and the header line; the eighth column,
            // Duration, is optional.
            if (s.Length >= 7 && s [0] != "Name") {
                Server_Users_Item newlog = Users.AppendNewRowItem (this, true) as Server_Users_Item;
                int j = 0;
                newlog.UpgradeLevel.v = s [j++];
                newlog.Email.v = s [j++];
                newlog.IP.v = s [j++];
                newlog.Location.v = s [j++];
                newlog.App.v = s [j++];
                newlog.Version.v = s [j++];
                newlog.StartTime.v = s [j++];
                if (j < s.Length) {
                    newlog.Duration.v = s [j++];
                }
            }
        }

        // Resets the filter row once the user rows have been replaced.
        if (showFilters) {
            showFilters.ResetFilters ();
        }
    }

    public override void Load (RLoadStream b)
    {
        base.Load (b);
        if (showFilters) {
            showFilters.ResetFilters ();
        }
    }

    public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save && entry == ShowRecent && server != null) {
            // Only a saved change to the Recent toggle, with a parent server present, triggers a
            // visibility recompute.
            ResetCanShow ();
        }
        base.ValueChanged (entry, prevVal, save);
    }

    public void ResetCanShow ()
    {
        foreach (Server_Users_Item desktop in Users.Items) {
            // Marks each row stale, so its next CanShow evaluates the filters again.
            desktop.resetCanShow = true;
        }
    }
}
