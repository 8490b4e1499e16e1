/*
 * A GPS tab that exposes one Test entry bound to the Test method.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "GPS", ERAtt.Description, "Global Positioning System")]
public class RGps : RTab
{
  [RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test GPS")]
  public REntryMethod Method_Test;  // + Test GPS

  //- Const

  public RGps()
  {
  }

  public void Test()
  {
  }
}
