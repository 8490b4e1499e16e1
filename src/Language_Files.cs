/*
 * Groups file actions and file entries under a Language parent. Neither list lets users add items,
 * so the accessors below rely on each list's first item already being present.
 */
using LorriMex;
using System;

[Serializable]
[RAtt(ERAtt.Name, "Files", ERAtt.Description, "Code files to translate")]
public class Language_Files : RTab {
  #region Variables
  [RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Language actions", ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
  public REntryList Actions;

  [RAtt(ERAtt.Name, "Entries", ERAtt.Description, "Language entries", ERAtt.CanAddItems, false)]
  public REntryList Entries;
  #endregion Variables

  #region Properties
  public Language language {
    get { return ParentTab as Language; }
  }

  /// <summary>
  /// Indexes Actions directly but Entries through Items, and both casts yield null for an item of
  /// another type.
  /// </summary>
  public Language_Files_Actions actions {
    get { return Actions[0] as Language_Files_Actions; }
  }

  public Language_Files_Entry entries {
    get { return Entries.Items[0] as Language_Files_Entry; }
  }
  #endregion Properties
}
