/*
 * Defines the flexible facing tab, which holds one fixed list of bearing plate inputs and turns
 * off the camera rotator while selected. Editing those inputs makes every active flexible wall of
 * the owning USnap recompute its forces.
 */
using System;
using UnityEngine;
using LorriMex;

// Flexible facing tab

[Serializable]
[RAtt(
	ERAtt.Name, "Flex", 
	ERAtt.Description, "Flexible facing specification",
	ERAtt.NameAssigned
)]
public class USnap_Facing_Flexible : USnap_FacingBase
{
	[RAtt(
		ERAtt.Name, "Facing Inputs", 
		ERAtt.Description, "Flexible facing inputs",
		ERAtt.CanAddItems, false
	)]
	public REntryList Inputs1;

	public USnap_Facing_Flexible()
	{
	}

    public USnap_Facing_Flexible_Inputs1 inputs1
    {
        get { return this.Inputs1.Length == 0 ? null : this.Inputs1.Items[0] as USnap_Facing_Flexible_Inputs1; }
    }

    /// <summary>
    /// Finds the owning USnap through USnap_Facings when that is the parent, otherwise uses the
    /// parent itself if it is a USnap, and returns null otherwise.
    /// </summary>
    public USnap LSnap
    {
        get
        {
            USnap_Facings facings = this.ParentTab as USnap_Facings;
            return facings != null ? facings.LSnap : this.ParentTab as USnap;
        }
    }

	public override void UpdateGui()
	{
		base.UpdateGui();
		if (!IsSelected())
			return;
        
		if (RPackage.This.cameraRotator.enabled)
			RPackage.This.cameraRotator.enabled = false;
	}
}

[Serializable]
[RAtt(
	ERAtt.Name, "Flexible", 
	ERAtt.Description, "Flexible facing specification"
)]
public class USnap_Facing_Flexible_Inputs1 : RTab
{
	/// <summary>
	/// Unlike the ArmorMax plates, this 101.6 to 304.8 mm range carries no slider flag.
	/// </summary>
	[RAtt(
		ERAtt.Name, "b_PL^",
		ERAtt.Description, "Bearing plate side length",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 203f,
		ERAtt.MinMax, 4 * 25.4f, 12 * 25.4f
	)]
	public REntryFloat b_PL;

	[RAtt(
		ERAtt.Name, "b_d^",
		ERAtt.Description, "Bearing plate thickness",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 1 * 25.4f
	)]
	public REntryFloat b_d;
    
    public USnap_Facing_Flexible_Inputs1()
    {
        
    }

    public USnap LSnap
    {
        get
        {
            USnap_Facing_Flexible flex = this.ParentTab as USnap_Facing_Flexible;
            return flex == null ? null : flex.LSnap;
        }
    }

    /// <summary>
    /// Reads the tab that owns the entry list containing these inputs; null when there is no such
    /// list or that tab is not a USnap_Facing_sc.
    /// </summary>
    public USnap_Facing_sc sc
    {
        get { return this.ParentEntryList == null ? null : this.ParentEntryList.parentTab as USnap_Facing_sc; }
    }

    /// <summary>
    /// After the base handling, forces are recalculated on each active flexible wall; with no
    /// owning USnap, the walls are left untouched.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        base.ValueChanged(entry, prevVal, save);
        if (LSnap != null)
            foreach(USnap_Flex flexWall in this.LSnap.flexWalls_Active)
                flexWall.CalcTForces();
    }
}
