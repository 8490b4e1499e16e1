/*
 * A debug tab holding a read-only text area that is hidden from the Inspector, plus a Clear entry
 * bound to ClearDebug, which empties that text.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Debug", ERAtt.Description, "Debug text")]
public class RDebug : RTab
{
  [RAtt(ERAtt.Name, "Clear", ERAtt.Description, "Clear debug text")]
        public REntryMethod Method_ClearDebug;  // + Clear debug text

  [RAtt(ERAtt.Name, " ", ERAtt.TextArea, ERAtt.ReadOnly, ERAtt.Val, "Debug")]
  [HideInInspector]
        public REntryString Text;  // + Text box

  //- Const

  public RDebug()
  {
  }

  public void ClearDebug()
  {
    Text.v = string.Empty;
  }
}
