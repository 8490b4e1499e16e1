/*
 * Holds one language entry as six string fields, each hidden or shown through the private Show
 * property named in its ShowIf attribute. Those properties climb from the parent tab to the
 * Language and read its shared show-field flags.
 */
using LorriMex;
using System;
 
[Serializable]
[RAtt(ERAtt.Name, "Entry", ERAtt.Description, "Language entry")]
public class Language_Entries_Entry : RTab {
  #region Variables
  [RAtt(ERAtt.Name, "File Name", ERAtt.Description, "File name", ERAtt.ShowIf, "ShowFileName", true)]
  public REntryString FileName;

  [RAtt(ERAtt.Name, "Entry Name", ERAtt.Description, "Entry name", ERAtt.ShowIf, "ShowEntryName", true)]
  public REntryString EntryName;

  [RAtt(ERAtt.Name, "English Name", ERAtt.Description, "English name", ERAtt.ShowIf, "ShowEnglishName", true)]
  public REntryString EnglishName;

  [RAtt(ERAtt.Name, "Chinese Name", ERAtt.Description, "Chinese name", ERAtt.ShowIf, "ShowChineseName", true)]
  public REntryString ChineseName;

  [RAtt(ERAtt.Name, "English Description", ERAtt.Description, "English description", ERAtt.ShowIf, "ShowEnglishDescription", true)]
  public REntryString EnglishDescription;

  [RAtt(ERAtt.Name, "Chinese Description", ERAtt.Description, "Chinese description", ERAtt.ShowIf, "ShowChineseDescription", true)]
  public REntryString ChineseDescription;
  #endregion Variables

  #region Properties
  /// <summary>
  /// Null when the parent tab is not a Language_Entries, and then language and Show are null too.
  /// </summary>
  public Language_Entries languageEntries {
    get { return ParentTab as Language_Entries; }
  }

  public Language language {
    get { return languageEntries == null ? null : languageEntries.language; }
  }

  /// <summary>
  /// Reads the flags from the Language's own languageEntries, so every entry under one Language
  /// shares a single set of flags.
  /// </summary>
  public Language_Entries_ShowFields Show {
    get { return language == null ? null : language.languageEntries.showFields; }
  }
  #endregion Properties

  #region Show
  /// <summary>
  /// Each property returns true when the chain to the flags is broken, so a detached entry still
  /// shows all its fields.
  /// </summary>
  bool ShowFileName {
    get { return Show == null ? true: Show.FileName; }
  }

  bool ShowEntryName {
    get { return Show == null ? true : Show.EntryName; }
  }

  bool ShowEnglishName {
    get { return Show == null ? true : Show.EnglishName; }
  }

  bool ShowChineseName {
    get { return Show == null ? true : Show.ChineseName; }
  }

  bool ShowEnglishDescription {
    get { return Show == null ? true : Show.EnglishDescription; }
  }

  bool ShowChineseDescription {
    get { return Show == null ? true : Show.ChineseDescription; }
  }
  #endregion Show
}
