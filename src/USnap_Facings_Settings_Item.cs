/*
 * Holds one facing entry of the settings list and keeps the facing tabs in step with it.
 * FacingType offers choices that depend on the running package, and FacingEnum maps the chosen
 * string to an ERFacing. Facing tabs are found by a Name equal to the entry's ID, so renames,
 * description and type changes, pastes, new items, cuts and deletes update the tab or call
 * Facings.ResetTabMenu when Facings is set. GetNewName keeps IDs unique by adding a number.
 */
using System;
using System.Linq;
using LorriMex;

/// <summary>
/// One facing in USnap_Facings_Settings.Props; USnap_Facings.RebuildTabs keeps one facing tab per
/// item, named by ID and of the class that FacingEnum names.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Wall facing properties")]
public class USnap_Facings_Settings_Item : RTab
{
	[RAtt(ERAtt.Name, "Name", ERAtt.Description, "Name of facing")]
	public REntryString ID;

	[RAtt(ERAtt.Name, "Description", ERAtt.Description, "Facing description")]
	public REntryString FacingDescription;

	[RAtt(ERAtt.Name, "Type", ERAtt.Description, "Facing type", ERAtt.Val, "Shotcrete", ERAtt.DropDownListItems, "GetFacingTypes")]
	public REntryDropDownList FacingType;

	public USnap_Facings_Settings Settings { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_Facings_Settings; } }
	public USnap_Facings Facings { get { return Settings == null ? null : Settings.Facings; } }

	/// <summary>
	/// Each string is "value|description". SNAP_2 and SNAP_2013 get two types, LSnap adds Flexible,
	/// the ArmorMax tool gets ArmorMax only, and any other package gets all four.
	/// </summary>
	public string[] GetFacingTypes()
	{
		if (RPackage.This.Package == ERPackage.SNAP_2 || RPackage.This.Package == ERPackage.SNAP_2013)
			return new string[] { "Cast-In-Place|Cast-in-place permanent facing", "Shotcrete|Shotcrete temporary facing" };
		if (RPackage.This.Package == ERPackage.LSnap)
			return new string[] { "Cast-In-Place|Cast-in-place permanent facing", "Shotcrete|Shotcrete temporary facing", "Flexible|Flexible facing, such as wire mesh" };
		if (RPackage.This.Package == ERPackage.ArmorMax_Design_Tool)
			return new string[] { "ArmorMax|ArmorMax facing" };
		return new string[] { "Cast-In-Place|Cast-in-place permanent facing", "Shotcrete|Shotcrete temporary facing", "Flexible|Flexible facing, such as wire mesh", "ArmorMax|ArmorMax facing" };
	}

	/// <summary>
	/// The facing type named by FacingType; None when nothing is chosen.
	/// </summary>
	public ERFacing FacingEnum
	{
		get
		{
			switch (FacingType.GetVString())
			{
				case "Cast-In-Place": return ERFacing.CastInPlace;
				case "Shotcrete": return ERFacing.Shotcrete;
				case "Flexible": return ERFacing.Flexible;
				case "Rockery": return ERFacing.Rockery;
				case "ArmorMax": return ERFacing.ArmorMax;
			}
			// Any string that matches no case, including an empty one, ends here.
			return ERFacing.None;
		}
	}

	RTab GetFacingTab(string id)
	{
		// Takes the first tab whose Name equals id, or null when there are no facings or tabs.
		return Facings == null || Facings.tabs == null ? null : Facings.tabs.FirstOrDefault(a => a.Name == id);
	}

	string GetNewName()
	{
		string name = FacingType.GetVString();
		string id = " 1";
		int i = 2;
		// Skips this item and tries " 1", then " 2", and so on. For example, with "Shotcrete 1"
		// taken by another item, id becomes " 2" and i becomes 3, so the result is "Shotcrete 2".
		// Settings must be non-null here.
		while (Settings.Props.Items.FirstOrDefault(a => a != this && ((USnap_Facings_Settings_Item)a).ID.v == name + id) != null)
			id = " " + i++;
		return name + id;
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// A rename finds the facing tab by its old name (prevVal) before giving it the new one.
		if (save && entry == ID && Facings != null)
		{
			RTab tab = GetFacingTab((string)prevVal);
			if (tab != null)
			{
				tab.Name = ID.v;
				tab.Save();
			}
			Facings.ResetTabMenu();
		}
		else if (save && entry == FacingDescription && Facings != null)
		{
			RTab tab = GetFacingTab(ID.v);
			if (tab != null)
				tab.Description = FacingDescription.v;
			Facings.ResetTabMenu();
		}
		else if (save && entry == FacingType && Settings != null)
		{
			// A new type needs a new tab of the matching class, so the facing gets a fresh name.
			ID.v = GetNewName();
			Facings.ResetTabMenu();
		}
		// Runs for every entry after the tab updates above, whether or not save is set.
		base.ValueChanged(entry, prevVal, save);
	}

	public override void PasteItemBefore(REntryList list, int index)
	{
		base.PasteItemBefore(list, index);
		// A pasted entry with an empty ID or a copied ID gets a fresh one, since two entries with
		// the same ID would resolve to the same tab.
		if (ID.v.IsEmpty() || list.Items.FirstOrDefault(a => a != this && ((USnap_Facings_Settings_Item)a).ID.v == ID.v) != null)
			ID.v = GetNewName();
		if (Facings != null) Facings.ResetTabMenu();
	}

	public override void NewItem(REntryList list)
	{
		base.NewItem(list);
		// A new item is treated as a paste at the end of the list, so it gets a unique name in the
		// same way.
		PasteItemBefore(list, list.Items.Count);
	}

	public override void CutItem(REntryList list)
	{
		base.CutItem(list);
		if (Facings != null) Facings.ResetTabMenu();
	}

	public override void DeleteItem(REntryList list)
	{
		base.DeleteItem(list);
		if (Facings != null) Facings.ResetTabMenu();
	}
}
