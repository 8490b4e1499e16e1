/*
 * Drop-down list entries for textures, fixed colours, enum values and links to other tabs, each
 * supplying the ItemNames and ItemDescriptions its base list shows, with the selected index held
 * in v. Texture, colour and enum entries fill those arrays lazily and keep them until they are
 * null or empty. Link entries rebuild both arrays on every read, from the entry list found through
 * parentTab. Implicit conversions turn an entry into its index, its selected name or, for colours,
 * a Color.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using LorriMex;

[Serializable]
public class REntryTexture: REntryDropDownList
{
	public override EREntryType GetEntryType()
	{
		return EREntryType.Texture;
	}
	public override string[] ItemNames
	{
		get
		{
			if (itemNames == null || itemNames.Length == 0)
			{
				// Names follow the order of textures, so index v picks the texture at the same
				// position; they stay as built until the array is null or empty.
				itemNames = textures.Select(a => a.name).ToArray();
			}
			return itemNames;
		}
	}
	public override string[] ItemDescriptions
	{
		get
		{
			if (itemDescriptions == null || itemDescriptions.Length == 0)
			{
				itemDescriptions = new string[ItemNames.Length];
				for (int i = 0; i < itemDescriptions.Length; i++)
				{
					itemDescriptions[i] = "Texture " + ItemNames[i];
				}
			}
			return itemDescriptions;
		}
	}
	public static implicit operator int(REntryTexture f)
	{
		return f.v;
	}
	public static implicit operator string(REntryTexture f)
	{
		return f.ItemNames[f.v];
	}
}

[Serializable]
public class REntryColor : REntryDropDownList
{
	/// <summary>
	/// Parallel to ItemNames, so one index v selects both a colour and its name; index 2 holds
	/// RColor.Empty and is named clear.
	/// </summary>
	public static Color[] ItemColors = new Color[] { Color.black, Color.blue, RColor.Empty, Color.cyan, Color.gray, Color.green, Color.magenta, Color.red, Color.white, Color.yellow };
	public override EREntryType GetEntryType()
	{
		return EREntryType.Color;
	}
	public override string[] ItemNames
	{
		get
		{
			if (itemNames == null || itemNames.Length == 0)
			{
				itemNames = new string[] { "black", "blue", "clear", "cyan", "gray", "green", "magenta", "red", "white", "yellow" };
			}
			return itemNames;
		}
	}
	public override string[] ItemDescriptions
	{
		get
		{
			if (itemDescriptions == null || itemDescriptions.Length == 0)
			{
				itemDescriptions = new string[ItemNames.Length];
				for (int i = 0; i < itemDescriptions.Length; i++)
				{
					itemDescriptions[i] = "Color " + ItemNames[i];
				}
			}
			return itemDescriptions;
		}
	}
	public void SetColor(Color color)
	{
		for (int i = 0; i < ItemColors.Length; i++)
		{
			if (ItemColors[i] == color)
			{
				v = i;
				return;
			}
		}
		// A colour with no equal in ItemColors falls back to index 2, the clear entry.
		v = 2;
	}
	public static implicit operator int(REntryColor f)
	{
		return f.v;
	}
	public static implicit operator string(REntryColor f)
	{
		return f.ItemNames[f.v];
	}
	public static implicit operator Color(REntryColor f)
	{
		// An out-of-range v gives index 0, so v = 12 with ten colours returns black.
		return ItemColors[(f.v < 0 || f.v >= ItemColors.Length) ? 0 : f.v];
	}
}

[Serializable]
public class REntryEnum: REntryDropDownList
{
	public RTab Enum_Packet;
	public System.Type EnumType { get; set; }
	/// <summary>
	/// Clears both caches and reads them back so they are rebuilt from the current EnumType or
	/// Enum_Packet, then resets v to 0 if the new list lacks that index.
	/// </summary>
	protected override void GetItemNamesAndDescriptions()
	{
		itemNames = null;
		itemNames = ItemNames;
		itemDescriptions = null;
		itemDescriptions = ItemDescriptions;
		if (v < 0 || v >= itemNames.Length)
		{
			v = 0;
		}
	}
	public override string[] ItemNames
	{
		get
		{
			if (itemNames == null || itemNames.Length == 0)
			{
				// Enum.GetNames fixes the count; each slot is then replaced by GetEnumName so
				// packet and attribute names win.
				itemNames = Enum.GetNames(EnumType);
				for (int i = 0; i < itemNames.Length; i++)
					itemNames[i] = GetEnumName(i);
			}
			return itemNames;
		}
	}
	public override string[] ItemDescriptions
	{
		get
		{
			if (itemDescriptions == null || itemDescriptions.Length == 0)
			{
				itemDescriptions = new string[ItemNames.Length];
				for (int i = 0; i < itemDescriptions.Length; i++)
					itemDescriptions[i] = GetEnumDescription(i);
			}
			return itemDescriptions;
		}
	}
	public override void StartGui(FieldInfo f)
	{
		base.StartGui(f);
		if (att != null)
			EnumType = att.EnumType;
		for (int i = 0; i < ItemNames.Length; i++)
		{
			ItemNames[i] = GetEnumName(i);
			ItemDescriptions[i] = GetEnumDescription(i);
		}
	}
	public override void SetToDefaultValue()
	{
		// An enum or int default is used directly as the index, a string is looked up in
		// ItemNames, and any other type leaves v unchanged.
		if (att.Val != null)
		{
			if (att.Val.GetType().IsEnum)
				v = (int) att.Val;
			else if (att.Val is int)
				v = (int) att.Val;
			else if (att.Val is string)
			{
				v = (ItemNames).IndexOf((string) att.Val);
			}
		}
	}
	public override EREntryType GetEntryType()
	{
		return EREntryType.Enum;
	}
	public string GetEnumName()
	{
		return GetEnumName(v);
	}
	/// <summary>
	/// Order tried: the packet field's own entry Name at index i, then that field's RAtt Name, then
	/// the field name; with no packet or i out of range, the Name of the i-th EnumType value.
	/// </summary>
	public string GetEnumName(int i)
	{
		if (Enum_Packet && Enum_Packet.EntryFields != null && i >= 0 && i < Enum_Packet.EntryFields.Length)
		{
			FieldInfo f = Enum_Packet.EntryFields[i];
			var r = f.GetValue(Enum_Packet) as REntry;
			if (r != null && r.Name.IsNotEmpty())
				return r.Name;
			RAtt a = f.Att();
			if (a != null && a.Name.IsNotEmpty())
				return a.Name;
			return f.Name;
		}
		return ((Enum)Enum.GetValues(EnumType).GetValue(i)).Name();
	}
	public string GetEnumDescription()
	{
		return GetEnumDescription(v);
	}
	/// <summary>
	/// Same order as GetEnumName, except that a found RAtt is returned even when its Description is
	/// empty.
	/// </summary>
	public string GetEnumDescription(int i)
	{
		if (Enum_Packet != null && i < Enum_Packet.EntryFields.Length)
		{
			FieldInfo f = Enum_Packet.EntryFields[i];
			var r = f.GetValue(Enum_Packet) as REntry;
			if (r != null && r.Description.IsNotEmpty())
				return r.Description;
			RAtt a = f.Att();
			if (a != null)
				return a.Description;
		}
		return ((Enum)Enum.GetValues(EnumType).GetValue(i)).Description();
	}
	public static implicit operator int(REntryEnum f)
	{
		return f.v;
	}
	public static implicit operator string(REntryEnum f)
	{
		return f.ItemNames[f.v];
	}
}

[Serializable]
public class REntryLink: REntryDropDownList
{
	public RTab Link_Packet;
	/// <summary>
	/// hasLink turns true only after a lookup succeeds, so an unresolved key is searched again on
	/// every read of Link.
	/// </summary>
	bool hasLink = false;
	RTab link;
	public RTab Link
	{
		get
		{
			if (!hasLink)
			{
				string vstr = GetVString();
				if (vstr.IsNotEmpty() && Link_Packet != null && parentTab != null)
				{
					RTab tab = parentTab.FindLinkTab(Link_Packet.GetType(), vstr);
					if (tab != null)
					{
						link = tab;
						hasLink = true;
						return link;
					}
				}
			}
			return link;
		}
		set
		{
			if (value == null)
				SetVString(string.Empty);
			else
			{
				// A tab is stored by the key in its first entry field, read as an REntryString;
				// clearing the cache makes the next read resolve that key.
				var s = value.EntryFields[0].GetValue(value) as REntryString;
				SetVString(s);
			}
			link = null;
			hasLink = false;
		}
	}
	public void SetLinkStr(string s)
	{
		SetVString(s);
		link = null;
		hasLink = false;
	}
	/// <summary>
	/// A changed value may name another key, so the cached tab is dropped.
	/// </summary>
	public override void ValueChanged(object prevVal = null, bool save = false)
	{
		base.ValueChanged(prevVal, save);
		link = null;
		hasLink = false;
	}
	public override string[] ItemNames
	{
		get
		{
			List<string> list = new List<string>();
			// With CanBeNull an empty first item allows choosing no link, which shifts every key's
			// index by one.
			if (att.CanBeNull) list.Add(string.Empty);
			if (Link_Packet != null)
			{
				REntryList l = parentTab.FindLinkEntryList(Link_Packet.GetType());
				if (l != null)
				{
					foreach (RTab rt in l.Items)
					{
						var key = rt.EntryFields[0].GetValue(rt) as REntryString;
						if (key != null)
							list.Add(key.v);
					}
					return list.ToArray();
				}
			}
			return list.ToArray();
		}
	}
	public override string[] ItemDescriptions
	{
		get
		{
			List<string> list = new List<string>();
			if (att.CanBeNull) list.Add(string.Empty);
			if (Link_Packet != null)
			{
				REntryList l = parentTab.FindLinkEntryList(Link_Packet.GetType());
				if (l != null)
				{
					foreach (RTab rt in l.Items)
						list.Add(rt.EntryFields[0].Att().Description);
					return list.ToArray();
				}
			}
			return list.ToArray();
		}
	}
	public override EREntryType GetEntryType()
	{
		return EREntryType.Link;
	}
}
