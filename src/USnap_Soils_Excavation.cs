/*
 * Holds one row of the excavation table: the construction cut it belongs to and up to twenty
 * per-soil volumes in cubic metres, each with its own visibility flag. The fixed fields
 * Soil0Volume to Soil19Volume are reached by index through soilVolume and set_Show_SoilVolume.
 * That is how the settings calculation fills a row and shows only as many columns as there are
 * soils. The row's breakdown and design are read through its parent tab.
 */
using System;


using UnityEngine;

using LorriMex;

[Serializable]
		[RAtt(
			ERAtt.Name, "Soils",
			ERAtt.Description, "Breakdown for soil excavation"
		)]
public class USnap_Soils_Excavation : RTab {

	/// <summary>
	/// Read-only label set when the row is filled: the cut number as text, or "Total" for the last
	/// row.
	/// </summary>
	[RAtt(
		ERAtt.Name,			"Construction #",
		ERAtt.Description,	"Construction number (stage cut)",
		ERAtt.ReadOnly
	)]
	public REntryString ConstructionNumber;

	/// <summary>
	/// Visibility flag for Soil0Volume; the ShowIf entry below names it as a string, so renaming
	/// one without the other breaks the pairing. Every later flag pairs with the volume field after
	/// it in the same way.
	/// </summary>
	public bool Show_Soil0Volume;
	/// <summary>
	/// The Name here is only an initial label, since the volume calculation overwrites each entry's
	/// Name with the soil's name. Format "0" displays whole cubic metres.
	/// </summary>
	[RAtt(
		ERAtt.Name,			"          Soil 0",
		ERAtt.Description,	"Soil 0",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil0Volume",		true
	)]
	public REntryFloat Soil0Volume;

	public bool Show_Soil1Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 1",
		ERAtt.Description,	"Soil 1",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil1Volume",		true
	)]
	public REntryFloat Soil1Volume;

	public bool Show_Soil2Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 2",
		ERAtt.Description,	"Soil 2",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil2Volume",		true
	)]
	public REntryFloat Soil2Volume;

	public bool Show_Soil3Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 3",
		ERAtt.Description,	"Soil 3",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil3Volume",		true
	)]
	public REntryFloat Soil3Volume;

	public bool Show_Soil4Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 4",
		ERAtt.Description,	"Soil 4",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil4Volume",		true
	)]
	public REntryFloat Soil4Volume;

	public bool Show_Soil5Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 5",
		ERAtt.Description,	"Soil 5",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil5Volume",		true
	)]
	public REntryFloat Soil5Volume;

	public bool Show_Soil6Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 6",
		ERAtt.Description,	"Soil 6",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil6Volume",		true
	)]
	public REntryFloat Soil6Volume;

	public bool Show_Soil7Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 7",
		ERAtt.Description,	"Soil 7",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil7Volume",		true
	)]
	public REntryFloat Soil7Volume;

	public bool Show_Soil8Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 8",
		ERAtt.Description,	"Soil 8",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil8Volume",		true
	)]
	public REntryFloat Soil8Volume;

	public bool Show_Soil9Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 9",
		ERAtt.Description,	"Soil 9",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil9Volume",		true
	)]
	public REntryFloat Soil9Volume;

	public bool Show_Soil10Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 10",
		ERAtt.Description,	"Soil 10",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil10Volume",		true
	)]
	public REntryFloat Soil10Volume;

	public bool Show_Soil11Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 11",
		ERAtt.Description,	"Soil 11",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil11Volume",		true
	)]
	public REntryFloat Soil11Volume;

	public bool Show_Soil12Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 12",
		ERAtt.Description,	"Soil 12",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil12Volume",		true
	)]
	public REntryFloat Soil12Volume;

	public bool Show_Soil13Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 13",
		ERAtt.Description,	"Soil 13",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil13Volume",		true
	)]
	public REntryFloat Soil13Volume;

	public bool Show_Soil14Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 14",
		ERAtt.Description,	"Soil 14",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil14Volume",		true
	)]
	public REntryFloat Soil14Volume;

	/// <summary>
	/// Slot 19 is the last of exactly twenty, so a soil index of 20 or more has no field in this
	/// row.
	/// </summary>
	public bool Show_Soil15Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 15",
		ERAtt.Description,	"Soil 15",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil15Volume",		true
	)]
	public REntryFloat Soil15Volume;

	public bool Show_Soil16Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 16",
		ERAtt.Description,	"Soil 16",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil16Volume",		true
	)]
	public REntryFloat Soil16Volume;

	public bool Show_Soil17Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 17",
		ERAtt.Description,	"Soil 17",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil17Volume",		true
	)]
	public REntryFloat Soil17Volume;

	public bool Show_Soil18Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 18",
		ERAtt.Description,	"Soil 18",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil18Volume",		true
	)]
	public REntryFloat Soil18Volume;

	public bool Show_Soil19Volume;
	[RAtt(
		ERAtt.Name,			"          Soil 19",
		ERAtt.Description,	"Soil 19",
		ERAtt.Unit,			"m^3 ",
		ERAtt.ReadOnly,
		ERAtt.Format,		"0",
		ERAtt.ShowIf,		"Show_Soil19Volume",		true
	)]
	public REntryFloat Soil19Volume;

	public USnap_Soils_Excavation() {
	}

	/// <summary>
	/// Null when the parent tab is not a USnap_SnWall_Design_Breakdown, and design then passes that
	/// on as null.
	/// </summary>
	public USnap_SnWall_Design_Breakdown breakdown {
		get {
			return ParentTab as USnap_SnWall_Design_Breakdown;
		}
	}

	public USnap_SnWall_Design design {
		get {
			return breakdown == null ? null : breakdown.Design;
		}
	}


	/// <summary>
	/// Maps a soil index to its fixed field, for example 3 to Soil3Volume. Any index outside 0 to
	/// 19, negatives included, returns null, so callers must stay within twenty soils.
	/// </summary>
	public REntryFloat soilVolume(int i) {
		switch (i) {
			case 0: return Soil0Volume;
			case 1: return Soil1Volume;
			case 2: return Soil2Volume;
			case 3: return Soil3Volume;
			case 4: return Soil4Volume;
			case 5: return Soil5Volume;
			case 6: return Soil6Volume;
			case 7: return Soil7Volume;
			case 8: return Soil8Volume;
			case 9: return Soil9Volume;
			case 10: return Soil10Volume;
			case 11: return Soil11Volume;
			case 12: return Soil12Volume;
			case 13: return Soil13Volume;
			case 14: return Soil14Volume;
			case 15: return Soil15Volume;
			case 16: return Soil16Volume;
			case 17: return Soil17Volume;
			case 18: return Soil18Volume;
			case 19: return Soil19Volume;
		}
		return null;
	}

	/// <summary>
	/// Same index mapping as soilVolume, applied to the visibility flags; an index outside 0 to 19
	/// matches no case and changes nothing.
	/// </summary>
	public void set_Show_SoilVolume(int i, bool val) {
		switch (i) {
			case 0: Show_Soil0Volume = val; break;
			case 1: Show_Soil1Volume = val; break;
			case 2: Show_Soil2Volume = val; break;
			case 3: Show_Soil3Volume = val; break;
			case 4: Show_Soil4Volume = val; break;
			case 5: Show_Soil5Volume = val; break;
			case 6: Show_Soil6Volume = val; break;
			case 7: Show_Soil7Volume = val; break;
			case 8: Show_Soil8Volume = val; break;
			case 9: Show_Soil9Volume = val; break;
			case 10: Show_Soil10Volume = val; break;
			case 11: Show_Soil11Volume = val; break;
			case 12: Show_Soil12Volume = val; break;
			case 13: Show_Soil13Volume = val; break;
			case 14: Show_Soil14Volume = val; break;
			case 15: Show_Soil15Volume = val; break;
			case 16: Show_Soil16Volume = val; break;
			case 17: Show_Soil17Volume = val; break;
			case 18: Show_Soil18Volume = val; break;
			case 19: Show_Soil19Volume = val; break;
		}
	}
}
