/*
 * Stores one visibility flag per language entry field, each set to true by ERAtt.Val, so every
 * field shows until its flag is cleared.
 */
using LorriMex;
using System;

[Serializable]
public class Language_Entries_ShowFields : RTab {
  #region Variables
  /// <summary>
  /// Each flag's name matches an entry field and is read by that entry's Show properties, so a
  /// rename here must also be made there.
  /// </summary>
  [RAtt(ERAtt.Name, "File Name", ERAtt.Description, "Show file name", ERAtt.Val, true)]
  public REntryBool FileName;

  [RAtt(ERAtt.Name, "Entry Name", ERAtt.Description, "Show entry name", ERAtt.Val, true)]
  public REntryBool EntryName;

  [RAtt(ERAtt.Name, "English Name", ERAtt.Description, "Show English name", ERAtt.Val, true)]
  public REntryBool EnglishName;

  [RAtt(ERAtt.Name, "Chinese Name", ERAtt.Description, "Show Chinese name", ERAtt.Val, true)]
  public REntryBool ChineseName;

  [RAtt(ERAtt.Name, "English Description", ERAtt.Description, "Show English description", ERAtt.Val, true)]
  public REntryBool EnglishDescription;

  [RAtt(ERAtt.Name, "Chinese Description", ERAtt.Description, "Show Chinese description", ERAtt.Val, true)]
  public REntryBool ChineseDescription;
  #endregion Variables
}
