/*
 * Defines the settings tabs of a translation module. Language holds a files tab and an entries
 * tab. Language_Entries holds three lists whose first rows its properties return as concrete
 * types. Language_Entries_Actions declares the action entries and their methods.
 */
using System;
using System.Linq;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Language", ERAtt.Description, "Language translateion module")]
public class Language : RTab
{
	public Language_Files languageFiles;
	public Language_Entries languageEntries;

	public Language()
	{
	}
}

[System.Serializable]
[RAtt(ERAtt.Name, "Entries", ERAtt.Description, "Language entries")]
public class Language_Entries : RTab
{
	/// <summary>
	/// Rows cannot be added from the grid. The actions row is reached through the actions property.
	/// </summary>
	[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Language actions", ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
	public REntryList Actions;

	[RAtt(ERAtt.Name, "Show", ERAtt.Description, "Entry items to show in grid", ERAtt.CanAddItems, false)]
	public REntryList ShowFields;

	[RAtt(ERAtt.Name, "Entries", ERAtt.Description, "Language entries", ERAtt.CanAddItems, false)]
	public REntryList Entries;

	public Language_Entries()
	{
	}

	public Language language
	{
		get { return ParentTab as Language; }
	}

	public Language_Entries_Actions actions
	{
		// Indexes the Actions list directly, while entries goes through Items. Each as-cast yields
		// null when the first row is another type.
		get { return Actions[0] as Language_Entries_Actions; }
	}

	public Language_Entries_ShowFields showFields
	{
		// Returns null when the list itself is missing instead of indexing it.
		get { return (ShowFields == null) ? null : ShowFields[0] as Language_Entries_ShowFields; }
	}

	public Language_Entries_Entry entries
	{
		get { return Entries.Items[0] as Language_Entries_Entry; }
	}
}

[System.Serializable]
[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Language actions")]
public class Language_Entries_Actions : RTab
{
	[RAtt(ERAtt.Name, "Load", ERAtt.Description, "Load entries from files")]
	public REntryMethod Method_LoadEntries;

	[RAtt(ERAtt.Name, "Translate", ERAtt.Description, "Translate entries using Google translate")]
	public REntryMethod Method_Translate;

	[RAtt(ERAtt.Name, "Apply", ERAtt.Description, "Apply changes to code files (first backup files)")]
	public REntryMethod Method_Apply;

	[RAtt(ERAtt.Name, "Copy", ERAtt.Description, "Copy points to clipboard")]
	public REntryMethod Method_CopyPoints;

	[RAtt(ERAtt.Name, "Paste", ERAtt.Description, "Paste points from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
	public REntryMethod Method_PastePoints;

	public Language_Entries_Actions()
	{
	}

	public Language language
	{
		get { return ParentTab as Language; }
	}

	public void LoadEntries()
	{
	}

	public void Translate()
	{
	}

	public void Apply()
	{
	}

	public void CopyPoints()
	{
	}

	public void PastePoints()
	{
	}
}
