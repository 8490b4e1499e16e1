/*
 * Defines a cast-in-place facing tab with optional mesh, bar and stud lists, a fixed concrete
 * list, and a dropdown that picks a temporary facing behind it. The dropdown is filled from
 * shotcrete items in the facings settings, and the selected name is matched against sibling facing
 * tabs to reach the shotcrete facing. On load, stored mesh and stud entries are fed back through
 * their change handlers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using LorriMex;

// Cast-in-place facings

[Serializable]
[RAtt(
	ERAtt.Name, "CIP", 
	ERAtt.Description, "Cast-in-place facing specification",
	ERAtt.NameAssigned
)]
public class USnap_Facing_cip : USnap_FacingBase
{
	[RAtt(
		ERAtt.Name, "Temporary Facing", 
		ERAtt.Description, "Temporary wall facing behind this permanent facing", 
		ERAtt.DropDownListItems, "GetFacings"
	)]
	public REntryDropDownList Facing; // must be a string, can be: no facing or shotcrete (can be permanent facing)

	[RAtt(
		ERAtt.Name, "Mesh", 
		ERAtt.Description, "True if permanent facing has mesh reinforcement"
	)]
	public REntryBool HasMesh;

	[RAtt(
		ERAtt.Name, "Mesh", 
		ERAtt.Description, "Permanent facing mesh",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "HasMesh", true
	)]
	public REntryList Mesh;

	[RAtt(
		ERAtt.Name, "Bars", 
		ERAtt.Description, "true if permanent facing has bar reinforcement"
	)]
	public REntryBool HasBars;
    
	[RAtt(
		ERAtt.Name, "Bars", 
		ERAtt.Description, "Permanent facing bars",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "HasBars", true
	)]
	public REntryList Bars;

	[RAtt(
		ERAtt.Name, "Concrete", 
		ERAtt.Description, "Permanent facing concrete",
		ERAtt.CanAddItems, false
	)]
	public REntryList Concrete;

	[RAtt(
		ERAtt.Name, "Studs", 
		ERAtt.Description, "true if permanent facing has studs"
	)]
	public REntryBool HasStuds;
    
	[RAtt(
		ERAtt.Name, "Studs", 
		ERAtt.Description, "Permanent facing studs",
		ERAtt.CanAddItems, false,
		ERAtt.ShowIf, "HasStuds", true
	)]
	public REntryList Stud;

	public USnap_Facing_cip()
	{
	}

    public USnap LSnap
    {
        get { return this.Facings == null ? null : this.Facings.ParentTab as USnap; }
    }

	public USnap_Facings Facings
	{
		get { return this.ParentTab as USnap_Facings; }
	}

    public USnap_Facings_Settings Settings
    {
        get { return this.Facings == null ? null : this.Facings.Settings; }
    }

    /// <summary>
    /// The list always starts with the no-facing entry, then adds the ID of each settings item
    /// whose facing type is Shotcrete; without an owning USnap, facings or settings, only that
    /// first entry is returned.
    /// </summary>
    public string[] GetFacings()
    {
        List<string> lst = new List<string>();
        lst.Add("|No facing");
        
        if (this.LSnap != null && this.Facings != null && this.Settings != null)
            foreach (USnap_Facings_Settings_Item item in this.Settings.Props)
                if (item.FacingEnum == ERFacing.Shotcrete)
                    lst.Add(item.ID.v);

        return lst.ToArray();
    }

	/// <summary>
	/// Finds the tab among the parent facings whose Name equals the dropdown text; null when none
	/// matches or the match is not a shotcrete facing.
	/// </summary>
	public USnap_Facing_sc sc
	{
        get { return this.Facings.tabs.Find(a => a.Name == this.Facing.GetVString()) as USnap_Facing_sc; }
    }

    public USnap_Facing_mesh mesh
    {
        get { return this.Mesh.Length == 0 ? null : this.Mesh.Items[0] as USnap_Facing_mesh; }
    }

    public USnap_Facing_bars bars
    {
        get { return this.Bars.Length == 0 ? null : this.Bars.Items[0] as USnap_Facing_bars; }
    }

    public USnap_Facing_cip_concrete concrete
    {
        get { return this.Concrete.Length == 0 ? null : this.Concrete.Items[0] as USnap_Facing_cip_concrete; }
    }

    public USnap_Facing_cip_stud stud
    {
        get { return this.Stud.Length == 0 ? null : this.Stud.Items[0] as USnap_Facing_cip_stud; }
    }

	public override void UpdateGui()
	{
		base.UpdateGui();
		if (RPackage.IsLoading || InStartGui)
			return;
		if (!IsSelected())
			return;

        // When nothing is chosen yet and exactly one non-empty item name exists, that name is
        // selected automatically and the dropdown is rebuilt; with two or more choices the user
        // must pick.
        if (this.Facing.vStr.IsEmpty() && this.Facing.ItemNames.Length > 0)
        {
            IEnumerable<string> lst = this.Facing.itemNames.Where(a => a.IsNotEmpty());
            if (lst.Count() == 1)
            {
                this.Facing.SetVString(lst.ElementAt(0));
                this.Facing.RebuildGui();
            }
        }
	}

	/// <summary>
	/// After the base load, the mesh receives change calls for the bars' V_Bar_No and its own S_vw,
	/// and the stud receives one for dh_stud, repeating the handling those entries get when edited.
	/// </summary>
	public override void Load()
	{
		base.Load();
		if (this.mesh != null)
        {
            this.mesh.ValueChanged(this.bars.V_Bar_No);
            this.mesh.ValueChanged(this.mesh.S_vw);
        }

        if (this.stud != null)
            this.stud.ValueChanged(this.stud.dh_stud);
	}
}
