/*
 * Represents one row of the accounts grid: an email, an app chosen from the server's app list, a
 * generated access key, an upgrade level, a license count and an expiry date. It also offers
 * actions that email the key or a template message. Row visibility comes from the first filter row
 * of the parent accounts tab, and field visibility comes from its first show-fields row, both
 * reached through ParentTab. The App dropdown and the stored AppName string are kept in step on
 * load, on draw and on edit. A saved change to the email or app regenerates the key and clears the
 * filter's cached dropdown lists.
 */
using UnityEngine;
using LorriMex;
using System.Linq;

[System.Serializable]
public class Server_Accounts_Item : RTab
{
    [RAtt (ERAtt.Name, "Email", ERAtt.Description, "User's Email Address", ERAtt.Val, "User Email", ERAtt.ShowIf, "ShowEmail", true)]
    public REntryString Email;

    /// <summary>
    /// While true, the next CanShow recomputes canShow from the filter; it is then set to false, so
    /// the result is reused until something sets it true again.
    /// </summary>
    public bool resetCanShow = true;
    /// <summary>
    /// Cached sorted app names for the App dropdown; clearing it forces GetApplications to rebuild
    /// it from the server's app list.
    /// </summary>
    public string[] applications;
    [RAtt (ERAtt.Name, "App", ERAtt.Description, "Name of application", ERAtt.DropDownListItems, "GetApplications", ERAtt.ShowIf, "ShowApp", true)]
    public REntryDropDownList App;
    [RAtt (ERAtt.Name, "App Name", ERAtt.Description, "Name of application", ERAtt.ShowIf, "ShowAppName", true)]
    public REntryString AppName;

    [RAtt (ERAtt.Name, "Key", ERAtt.Description, "Application access key", ERAtt.Val, "", ERAtt.ShowIf, "ShowKey", true)]
    public REntryString Key;
    [HideInInspector]
    [RAtt (ERAtt.Name, "Upgrade", ERAtt.Description, "Application upgrade level", ERAtt.Val, "Standard", ERAtt.DropDownListItems, "GetUpgrades", ERAtt.ShowIf, "ShowUpgrades", true)]
    public REntryDropDownList UpgradeLevel;
    [RAtt (ERAtt.Name, "Licenses", ERAtt.Description, "Number of licenses registered for this email and application", ERAtt.Val, 1, ERAtt.ShowIf, "ShowLicenses", true)]
    public REntryInt Licenses;
    [RAtt (ERAtt.Name, "Expires", ERAtt.Description, "Date license expires (yyyy/MM/dd), \"-\" for no expiration", ERAtt.Val, "-", ERAtt.ShowIf, "ShowExpires", true)]
    public REntryString Expires;

    /// <summary>
    /// Each entry is "value|description"; GetUpgrades returns this array as the choices for
    /// UpgradeLevel.
    /// </summary>
    public string[] upgrades = { "Demo|Free demo version", "Trial|30-day free trial version", "Standard|Upgrade with standard features", "Premium|Upgrade with expanded features", "Ultimate|Upgrade with all features" };
    [RAtt (ERAtt.Name, "Email Key", ERAtt.Description, "Send access key by email", ERAtt.ShowIf, "ShowEmailKey", true)]
    public REntryMethod Method_EmailKey;
    [RAtt (ERAtt.Name, "Email Msg", ERAtt.Description, "Send message by email", ERAtt.ShowIf, "ShowEmailMsg", true)]
    public REntryMethod Method_EmailMessage;

    public override bool CanShow {
        get {
            // Rows with no reachable filter row, and rows for which IsSelected returns false, are
            // shown without filtering.
            if (Filter == null) {
                return true;
            }
            if (!IsSelected ()) {
                return true;
            }
            if (!resetCanShow) {
                return canShow;
            }
            canShow = true;
            // A "*" filter matches anything; any other filter value must match exactly, so filter
            // email "a@x" hides a row whose email is "b@x".
            if (canShow && Filter.Email.GetVString () != "*" && Filter.Email.GetVString () != Email.v) {
                canShow = false;
            }
            if (canShow && Filter.App.GetVString () != "*" && Filter.App.GetVString () != App.GetVString ()) {
                canShow = false;
            }
            resetCanShow = false;
            return canShow;
        }
    }

    public Server Server {
        get {
            return Accounts == null ? null : Accounts.ParentTab as Server;
        }
    }

    public Server_Accounts Accounts {
        get {
            // A row reached through a list may have no ParentTab yet; in that case it is recovered
            // from the list's parentTab and stored.
            if (ParentTab == null && ParentEntryList != null) {
                ParentTab = ParentEntryList.parentTab;
            }
            return ParentTab as Server_Accounts;
        }
    }

    public Server_Accounts_FilterFields Filter {
        get {
            // Reads the filter row stored at index 0 of the accounts tab's ShowFilters list.
            return Accounts == null ? null : (Server_Accounts_FilterFields)Accounts.ShowFilters.Items [0];
        }
    }

    public Server_Accounts_ShowFields Show {
        get {
            return Accounts == null ? null : (Server_Accounts_ShowFields)Accounts.ShowFields.Items [0];
        }
    }

    bool ShowEmail {
        get {
            return Show == null ? true : Show.Email;
        }
    }

    public string[] GetApplications ()
    {
        if (LorriMexExtensions.IsEmpty (applications)) {
            // If any link in the chain from this row to the server's users is missing, ParentTab
            // is re-derived from the owning list before Server is used.
            if (Server == null || ParentTab == null || Server.Users == null || Server.Users.Users == null || (Server.Users.Users.Items == null && ParentEntryList != null)) {
                ParentTab = ParentEntryList.parentTab;
            }
            var items = from a in Server.Apps.Apps.Items select (a as Server_Apps_List_Item).AppName.v;
            // With no apps, null is returned and the cache stays empty, so the next call tries
            // again.
            if (items == null || items.Count () == 0) {
                return null;
            }
            // Names are sorted alphabetically, so "Zeta", "Alpha" becomes "Alpha", "Zeta".
            applications = (from v in items orderby v select v).ToArray ();
        }
        return applications;
    }

    bool ShowApp {
        get {
            return Show == null ? true : Show.App;
        }
    }

    bool ShowAppName {
        get {
            return false;
        }
    }

    public override void Load (RLoadStream b)
    {
        base.Load (b);
        // After loading, a dropdown that disagrees with AppName is set from AppName. If AppName is
        // empty or SetVString reports failure, AppName takes the dropdown's value instead.
        if (App.GetVString () != AppName.v) {
            if (AppName.v.IsEmpty () || !App.SetVString (AppName.v)) {
                AppName.v = App.GetVString ();
            }
        }
    }

    public override void DrawGui2 ()
    {
        base.DrawGui2 ();
        // Re-applies the stored AppName to the dropdown after every draw.
        if (App.GetVString () != AppName.v) {
            App.SetVString (AppName.v);
        }
    }

    public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save) {
            // The key is derived from both the email and the app, so a saved change to either one
            // regenerates it.
            if (entry == App) {
                AppName.v = App.GetVString ();
                GenerateKey ();
            }
            if (entry == Email) {
                GenerateKey ();
            }
            // Clears the filter's cached choices, so the next dropdown request picks up the
            // changed email or app values.
            Accounts.showFilters.appItems = null;
            Accounts.showFilters.emailItems = null;
        }
        base.ValueChanged (entry, prevVal, save);
    }

    bool ShowKey {
        get {
            return Show == null ? true : Show.Key;
        }
    }

    public void GenerateKey ()
    {
        string app = App.GetVString ();
        // Overwrites Key with the value RPackage.GetAccessKey derives from the current email and
        // app name.
        Key.v = RPackage.GetAccessKey (Email.v, app);
    }

    public override void DeleteItem (REntryList list)
    {
        base.DeleteItem (list);
        Accounts.showFilters.ResetFilters ();
    }

    public string[] GetUpgrades ()
    {
        return upgrades;
    }

    bool ShowUpgrades {
        get {
            return Show == null ? true : Show.Upgrades;
        }
    }

    bool ShowLicenses {
        get {
            return Show == null ? true : Show.Licenses;
        }
    }

    bool ShowExpires {
        get {
            return Show == null ? true : Show.Expires;
        }
    }

    bool ShowEmailKey {
        get {
            return Show == null ? true : Show.EmailKey;
        }
    }

    public void EmailKey ()
    {
        string app = App.GetVString ();
        string str = string.Empty;
        // For one specific app name, a link line is placed before the body text.
        if (app == "Rockery") {
            str = "http://www.vendor.example/Unity/Rockery/" + "\n";
        }
        // The subject names the app and upgrade level; the body lists the email, key and upgrade.
        RBase.SendEmail (Email.v, app + "\n  Access Key for " + UpgradeLevel.vStr + " upgrade",
        str + app + " access key: \n  Email: " + Email.v + "\n   Key: " + Key.v + "\n   Upgrade: " + UpgradeLevel.vStr);
    }

    bool ShowEmailMsg {
        get {
            return Show == null ? true : Show.EmailMsg;
        }
    }

    public void EmailMessage ()
    {
        string toBody = Accounts.EmailBody.v;
        // Replaces every "{Key}" and "{Email}" placeholder in the accounts tab's template body, so
        // "Hi {Email}" becomes "Hi a@x".
        toBody = toBody.Replace ("{Key}", Key.v);
        toBody = toBody.Replace ("{Email}", Email.v);
        RBase.SendEmail (Email.v, Accounts.EmailSubject.v, toBody);
    }
}
