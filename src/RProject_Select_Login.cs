/*
 * Holds the login entries (email, key, test email and key, and read-only license and version
 * fields) and turns edits to them into license checks and requests run through the parent
 * RProject_Select. ValueChanged normalizes the email and asks the select tab to recheck the key.
 * It requests license update info when the key checks out or the email carries a warning. Key
 * validity and version display come from entry descriptions and values, not from stored flags.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
[RAtt(ERAtt.Name, "Login", ERAtt.Description, "Login information")]
public class RProject_Select_Login: RTab {
  public RProject Project { get { return Select == null ? null : Select.ParentTab as RProject; } }
  public RProject_Select Select { get { return ParentTab as RProject_Select; } }

  bool LoginReadOnly {
    get { return false; }
  }

  bool SaveEmail = true;

  [RAtt(ERAtt.Name, "Email", ERAtt.Description, "Enter email address", ERAtt.Save, "SaveEmail", true, ERAtt.ShowIf, "ShowLogin", true)]
  [HideInInspector]
  public REntryString Email;

  bool ShowLogin { get { return !RPackage.isFree; } }
  [RAtt(ERAtt.Name, "Key", ERAtt.Description, "Enter key, then press tab", ERAtt.Password, ERAtt.Save, "SaveEmail", true, ERAtt.ShowIf, "ShowLogin", true)]
  [HideInInspector]
  public REntryString Key;
  /// <summary>
  /// Valid unless the key entry's description contains the "[Error]" marker, so whatever writes
  /// that description decides the result.
  /// </summary>
  public bool IsValidKey { get { return !Key.Description.Contains("[Error]"); } }
  public void EmailKey() { 
    Select.RunMethodNoWait("EmailKeyToUser", new object[] {Email.v, packageStr});
  }

  ERPackage package { get { return RPackage.This.Package; } }
  public string packageStr { get { return package.ToString(); } }

  public void PurchaseKey() {
    if(Pkg.Package == ERPackage.SNAP_2013) { 
      RPackage.OpenWebPage(" http://www.bluecrest.example/snap-2013", true); 
    }
    else {
      RPackage.OpenWebPage("http://bluecrest.example/BCS/" + packageStr + "/" + packageStr + ".html", true); 
    }
  }

  [HideInInspector]
  public bool IsValidTestKey;

  [HideInInspector]
  [RAtt(ERAtt.Name, "Test Email", ERAtt.Description, "Enter test email address", ERAtt.ShowIf, "IsValidTestKey", true, ERAtt.DontSave)]
  public REntryString TestEmail;

  [HideInInspector]
  [RAtt(ERAtt.Name, "Test Key", ERAtt.Description, "test key", ERAtt.ShowIf, "IsValidTestKey", true, ERAtt.DontSave)]
  public REntryString TestKey;

  [RAtt(ERAtt.Name, "Upgrade", ERAtt.Description, "Program upgrade", ERAtt.ReadOnly)]
  [HideInInspector]
  public REntryString LicenseUpgrade;

  [RAtt(ERAtt.Name, "    Licenses", ERAtt.Description, "License number currently in use", ERAtt.ReadOnly)]
  [HideInInspector]
  public REntryString Licenses;

  [RAtt(ERAtt.Name, "    Expires", ERAtt.Description, "License expiration date", ERAtt.ReadOnly)]
  [HideInInspector]
  public REntryString LicenseExpiration;

  public bool ShowTrial;

  [HideInInspector]
  [RAtt(ERAtt.Name, "    Current version", ERAtt.Description, "Current version", ERAtt.ShowIf, "ShowCurrentVersion", true, ERAtt.ReadOnly)]
  public REntryString currentVersion;

  [HideInInspector]
  [RAtt(ERAtt.Name, "    Latest version", ERAtt.Description, "Latest version", ERAtt.ShowIf, "ShowLatestVersion", true, ERAtt.ReadOnly)]
  public REntryString latestVersion;

  [HideInInspector]
  public string updateUrl = string.Empty;

  GameObject soilNail;

  public string GetAccessKey() {
    return GetAccessKey(Email.v);
  }

  /// <summary>
  /// An empty email returns a fixed string instead of calling RPackage.GetAccessKey.
  /// </summary>
  string GetAccessKey(string email) {
    if(email.IsNotEmpty()) {
      return RPackage.GetAccessKey(email, packageStr);
    }
    else {
      return "zxcv";
    }
  }

  public bool ShowCurrentVersion { get { return currentVersion.v.IsNotEmpty(); } }
  /// <summary>
  /// True when a current version is known and the latest differs from it. For example, current
  /// "2.1" with latest "2.2" gives true, and an empty latest with a known current also gives true.
  /// </summary>
  public bool ShowLatestVersion { get { return ShowCurrentVersion && currentVersion.v != latestVersion.v; } }

  /// <summary>
  /// Passes the email, the package name and 30 to the parent's RegisterForTrial without waiting for
  /// the result.
  /// </summary>
  public void Trial() { Select.RunMethodNoWait("RegisterForTrial", new object[] {Email.v, packageStr, 30}); }

  public bool ShowVersionUpdate { get { return ShowLatestVersion; } }

  public void VersionUpdate() {
    PurchaseKey();
  }

  public bool Show { get { return Select.IsValidKey; } }


  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
    // With no parent select tab the method returns before Save, OnListChange or the entry's own
    // ValueChanged can run.
    if(Select == null) { return; }

    if(entry == Email) {
      Email.v = Email.v.ToLower().Trim();
      Licenses.v = string.Empty;
      Select.SetParameter("Email", Email.v);
      Select.CheckForValidKey(save);
      if(Email.v.IsNotEmpty() && Email.Description.Contains("[Warning]")) {
        Select.RunMethodNoWait("GetLicenseUpdateInfo", new object[] { Pkg.currentVersion });
      }
    }
    else if(entry == Key) {
      Select.CheckForValidKey(save);
      if(Select.IsValidKey) {
        Select.RunMethodNoWait("GetLicenseUpdateInfo", new object[] { Pkg.currentVersion });
      }
    }
    else if(entry == TestEmail) {
      // Clearing the test email clears the test key; otherwise the key is recomputed for that
      // email and the current package.
      TestKey.v = TestEmail.v.IsEmpty() ? string.Empty : GetAccessKey(TestEmail.v);
    }

    // The four login entries never reach Save here; for Email and Key the save flag goes to
    // CheckForValidKey instead.
    if(save && entry != Email && entry != Key && entry != TestEmail && entry != TestKey) {
      Save();
    }
    OnListChange();
    if(entry != null) { entry.ValueChanged(prevVal, save); }
  }

}
