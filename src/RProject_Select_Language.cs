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
  /// Only a saved change refreshes the disclaimer, the tab menu and the names. The order keeps the
  /// disclaimer current before the menus are rebuilt.
  /// </summary>
  public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
    if(save) {
      Pkg.tcp.Disclaimer.SetDisclaimer();
      Pkg.ResetTabMenu();
      Pkg.SetNameDescription();
    }
    base.ValueChanged(entry, prevVal, save);
  }

}
