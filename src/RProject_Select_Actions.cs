/*
 * Exposes the action buttons of the project selection screen and forwards each one to the login
 * tab, which it reaches through its parent select tab. Each Method_ field names a ShowIf property
 * in its attribute. Those properties read the login tab's state and fall back to false when no
 * login tab can be found. The action methods call the login tab without a null check, so they rely
 * on this tab being nested under an RProject_Select.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Actions")]
public class RProject_Select_Actions: RTab {
  /// <summary>
  /// Null when the parent tab is not an RProject_Select, because the 'as' cast in Select then
  /// yields null.
  /// </summary>
  public RProject_Select_Login Login { get { return Select == null ? null : Select.login; } }
  public RProject Project { get { return Select == null ? null : Select.Project; } }
  public RProject_Select Select { get { return ParentTab as RProject_Select; } }

  [RAtt(ERAtt.Name, "Free Trial", ERAtt.Description, "Register for a free 30-day trial. Activation key will be sent to your email account.", ERAtt.ShowIf, "ShowTrial", true)]
  [HideInInspector]
  public REntryMethod Method_Trial;
  public bool ShowTrial { get { return Login == null ? false : Login.ShowTrial; } }
  public void Trial() { Login.Trial(); }

  [RAtt(ERAtt.Name, "Email Key", ERAtt.Description, "If you forgot the key, the key will be sent to the above email address", ERAtt.ShowIf, "IsValidKey", false)]
  [HideInInspector]
  public REntryMethod Method_EmailKey;
  public bool IsValidKey { get { return Login == null ? false : Login.IsValidKey; } }
  public void EmailKey() { Login.EmailKey(); }

  [RAtt(ERAtt.Name, "Purchase Key", ERAtt.Description, "Open web-page for purchasing a key corresponding to your email address.", ERAtt.ShowIf, "IsValidKey", false)]
  [HideInInspector]
  public REntryMethod Method_PurchaseKey;
  public void PurchaseKey() { Login.PurchaseKey(); }

  [RAtt(ERAtt.Name, "Update", ERAtt.Description, "An update exists. Click for more information.", ERAtt.ShowIf, "ShowVersionUpdate", true)]
  [HideInInspector]
  public REntryMethod Method_VersionUpdate;
  public bool ShowVersionUpdate { get { return Login == null ? false : Login.ShowLatestVersion; } }
  /// <summary>
  /// Opens the same page as the purchase action; no separate update address is used here.
  /// </summary>
  public void VersionUpdate() { PurchaseKey(); }

  [RAtt(ERAtt.Name, "Help", ERAtt.NameChinese, "帮助", ERAtt.Description, "View online help", ERAtt.ShowIf, "ShowHelp", true)]
  [HideInInspector]
  public REntryMethod Method_Help;
  public bool ShowHelp { get { return true; } }
  /// <summary>
  /// Chooses the help source by package: a local video or HTML file next to the executable, or a
  /// web page for SNAP_2013.
  /// </summary>
  public void Help() {
    if(Pkg.Package == ERPackage.SNAP_2) {
      RBase.Open(RFile.ExePath + "Help.wmv");
    }
    else if(Pkg.Package == ERPackage.SNAP_2013) {
      RPackage.OpenWebPage("http://www.bluecrest.example/snap-tutorials", true);
    }
    else {
      RBase.Open(RFile.ExePath + "Help.html");
    }
  }

  [HideInInspector]
  [RAtt(ERAtt.Name, "Refresh", ERAtt.NameChinese, "帮助", ERAtt.Description, "Refresh project and archive file list")]
  public REntryMethod Method_RefreshFiles;

  /// <summary>
  /// Reloads the project list before the archive list, and both go through the parent select tab.
  /// </summary>
  public void RefreshFiles() {
    Select.GetProjects();
    Select.GetArchives();
  }

}
