/*
 * Holds the Generate action for the file list, with files casting the parent tab to
 * Language_Files.
 */
using LorriMex;
using System;

[Serializable]
[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Language files actions")]
public class Language_Files_Actions : RTab {
  #region Variables
  [RAtt(ERAtt.Name, "Generate", ERAtt.Description, "Generate list of files")]
  public REntryMethod Method_GenerateFiles;
  #endregion Variables

  #region Properties
  public Language_Files files {
    get { return ParentTab as Language_Files; }
  }
  #endregion Properties

  #region Methods
  public void GenerateFiles() {
  }
  #endregion Methods
}
