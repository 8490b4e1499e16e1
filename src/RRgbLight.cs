/*
 * Tab that exposes a Test button for the RGB light, and its Test handler runs no code.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
[RAtt(ERAtt.Name, "LED", ERAtt.Description, "RGB Light above display")]
public class RRgbLight : RTab
{
  [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test LED")]
  public REntryMethod Method_Test;
  public void Test() {
  }
}
