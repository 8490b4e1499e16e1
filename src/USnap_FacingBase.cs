/*
 * Shared base for facing tabs: it saves the parent tab when an entry is added only while selected,
 * not loading and save is set, and always after a delete.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
public class USnap_FacingBase : RTab
{
	public USnap_FacingBase()
	{
		
	}
	
	public override void AddedNewItem(REntryList list, bool save = true)
	{
		if (IsSelected() && !Pkg.InStartGui && !this.InStartGui && !Pkg.isLoading && !isLoading && save)
		{
			this.ParentTab.Save();
		}
	}
	public override void DeleteItem(REntryList list)
	{
		base.DeleteItem(list);
		this.ParentTab.Save();
	}
}
