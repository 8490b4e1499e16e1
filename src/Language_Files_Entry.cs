/*
 * Describes one file for translation as an include checkbox and its name, with language casting
 * the parent tab to Language.
 */
using LorriMex;
using System;

[Serializable]
[RAtt(ERAtt.Name, "Entry", ERAtt.Description, "Language entry")]
public class Language_Files_Entry : RTab {
  #region Variables
  [RAtt(ERAtt.Name, "+", ERAtt.Description, "Include file")]
  public REntryBool IncludeFile;

  [RAtt(ERAtt.Name, "Name", ERAtt.Description, "File name")]
  public REntryString Filename;
  #endregion Variables

  #region Properties
  public Language language {
    get { return ParentTab as Language; }
  }
  #endregion Properties
}
