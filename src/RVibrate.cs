using System;
using LorriMex;
using UnityEngine;

/// <summary>
/// Tab with one Test entry, paired by name with the Test method.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Vibrate", ERAtt.Description, "Vibration motor")]
public class RVibrate : RTab
{
  [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test vibration")]
  public REntryMethod Method_Test;
  /// <summary>
  /// Vibrates the device once; on devices without a vibration motor Unity does nothing.
  /// </summary>
  public void Test() {
    Handheld.Vibrate();
  }
}
