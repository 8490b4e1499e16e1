/*
 * Fills a read-only disclaimer text entry with wording chosen by the running package. StartGui
 * runs the base setup and then SetDisclaimer. The language tab calls SetDisclaimer again when
 * English or Chinese is toggled, so the text follows the current language flags. UpdateGui
 * rewrites the text once more, on its first call only and only for the LSnap package.
 */
using UnityEngine;
using System;
using LorriMex;
using ES = LorriMex.EStatus;
using UI = UnityEngine.GUILayout;

[Serializable]
[RAtt(ERAtt.Description, "Project disclaimer", ERAtt.DescriptionChinese, "放弃")]
public class RProject_Select_Disclaimer: RTab {
  [RAtt(ERAtt.Name, "Disclaimer", ERAtt.NameChinese, "放弃", ERAtt.Description, "Program disclaimer", ERAtt.DescriptionChinese, "放弃", ERAtt.ReadOnly)]
  public REntryString Disclaimer;

  public override void StartGui() {
    base.StartGui();
    SetDisclaimer();
  }

  /// <summary>
  /// Each branch assigns a whole string with embedded \r\n breaks, so the line layout is fixed in
  /// the text rather than left to the GUI's wrapping.
  /// </summary>
  public void SetDisclaimer() {
    switch(Pkg.Package) {
      case ERPackage.LSnap:
        Disclaimer.v = "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nBluecrest Software LLC, Slopeguard Group (SGG), Roadway Authority Division, or any employees of the above for any errors, mistakes or \r\nmisrepresentations that may occur from any use of this program. Logging in implies agreement with these terms and conditions.";
        break;
      case ERPackage.ArmorMax_Design_Tool:
        Disclaimer.v = "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nBluecrest Software LLC, Quarrystone Consulting Inc., Fabrimesh Holdings LLC, or any employees of the above for any \r\nerrors, mistakes or misrepresentations that may occur from any use of this program. Logging in implies agreement with these \r\nterms and conditions.";
        break;
      case ERPackage.SNAP_2013:
        Disclaimer.v =
      "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nBluecrest Software, or any employees of the above for any errors, mistakes or misrepresentations that may occur \r\nfrom any use of this program. Logging in implies agreement with these terms and conditions.";
        break;
      // SNAP3 is the only package whose text depends on language. With both flags set it gets the
      // English text followed by the Chinese, with one flag that language alone, and with neither
      // flag Disclaimer.v keeps whatever it held before.
      case ERPackage.SNAP3:
        if(Pkg.English && Pkg.Chinese) {
          Disclaimer.v =
          "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nQuarrystone Consulting, or any employees of the above for any errors, mistakes or misrepresentations that may occur \r\nfrom any use of this program. Logging in implies agreement with these terms and conditions.\r\n这个东西好棒，如果不相信，跳在黄河里面. 此程序已通过测试，被认为是一个可靠的工程工具。由作者承担任何责任，石矿咨询，\r\n或任何以上的员工为任何可能发生的失误，错误或失实陈述任何使用这个程序。登录意味着这些条款和条件的协议。";
        }
        else if(Pkg.English) {
          Disclaimer.v =
          "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nQuarrystone Consulting, or any employees of the above for any errors, mistakes or misrepresentations that may occur \r\nfrom any use of this program. Logging in implies agreement with these terms and conditions."; 
        }
        else if(Pkg.Chinese) {
          Disclaimer.v =
          "这个东西好棒，如果不相信，跳在黄河里面. 此程序已通过测试，被认为是一个可靠的工程工具。由作者承担任何责任，石矿咨询，\r\n或任何以上的员工为任何可能发生的失误，错误或失实陈述任何使用这个程序。登录意味着这些条款和条件的协议。";
        }
        break;
      // Any package not listed above, SNAP_2 among them, gets this generic wording.
      default:
        Disclaimer.v = 
      "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nBluecrest Software, Roadway Authority, or any employees of the above for any errors, mistakes or misrepresentations that may occur \r\nfrom any use of this program. Logging in implies agreement with these terms and conditions.";
        break;
    }
  }

  /// <summary>
  /// Cleared on the first UpdateGui so the block below runs once per instance; nothing here sets it
  /// back to true.
  /// </summary>
  bool firstTime = true;
  public override void UpdateGui() {
    base.UpdateGui();
    if(firstTime) {
      firstTime = false;
      // Reads the package through RPackage.This rather than Pkg; for LSnap it writes the same text
      // that SetDisclaimer gives that package.
      if(RPackage.This.Package == ERPackage.LSnap) {
        Disclaimer.v = "This program has been tested and is believed to be a reliable engineering tool. No responsibility is assumed by the authors, \r\nBluecrest Software LLC, Slopeguard Group (SGG), Roadway Authority Division, or any employees of the above for any errors, mistakes or \r\nmisrepresentations that may occur from any use of this program. Logging in implies agreement with these terms and conditions.";
      }
    }
  }
}
