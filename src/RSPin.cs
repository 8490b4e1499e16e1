/*
 * Tab that exposes a Test button for the stylus pin, and its Test handler runs no code.
 */
using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "S-Pin", ERAtt.Description, "Stylus pin")]
public class RSPin : RTab
{
  [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test S-Pin")]
  public REntryMethod Method_Test;
  public void Test() {
  }
}
