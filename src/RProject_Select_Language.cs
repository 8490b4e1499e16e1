using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
[RAtt(ERAtt.Name, "Language 言语", ERAtt.Description, "Language 言语")]
public class RProject_Select_Language: RTab {

  [RAtt(ERAtt.Name, "English", ERAtt.Description, "英文", ERAtt.Val, true)]
  public REntryBool English;

  [RAtt(ERAtt.Name, "中文", ERAtt.Description, "Chinese", ERAtt.Val, false)]
  public REntryBool Chinese;

  /// <summary>
  /// A change of language (a toggle, which reports no save; not StartGui's pass) refreshes the
  /// disclaimer, the tab menu and the names, the disclaimer first.
  /// </summary>
  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
    if(!InStartGui && (entry == English || entry == Chinese)) {
      Pkg.tcp.Disclaimer.SetDisclaimer();
      Pkg.ResetTabMenu();
      foreach(RTab tab in Pkg.tabs) { tab.SetNameDescription(); }   // RPackage has no entry fields of its own
    }
    base.ValueChanged(entry, prevVal, save);
  }

}
