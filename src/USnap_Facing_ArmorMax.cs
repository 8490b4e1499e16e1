/*
 * Describes an ArmorMax facing as a tab holding three fixed lists, one each for mesh, anchor and
 * pin specifications, whose fields and starting values are declared through RAtt attributes on the
 * child tab classes. The typed accessors read only the first item of each list, so other code
 * works with one mesh, one anchor and one pin per facing. Saving on item changes comes from the
 * base facing class. While the facing is selected, its GUI update turns off the package camera
 * rotator.
 */
using System;
using UnityEngine;
using LorriMex;

// ArmorMax facings

[Serializable]
[RAtt(
	ERAtt.Name, "ArmorMax", 
	ERAtt.Description, "ArmorMax facing specification", 
	ERAtt.NameAssigned
)]
public class USnap_Facing_ArmorMax : USnap_FacingBase
{
	/// <summary>
	/// CanAddItems is false for all three lists, so the user cannot add entries to them, and the
	/// accessors below read only their first item.
	/// </summary>
	[RAtt(
		ERAtt.Name, "Mesh",
		ERAtt.Description, "ArmorMax mesh specs",
		ERAtt.CanAddItems, false
	)]
	public REntryList Mesh;

	[RAtt(
		ERAtt.Name, "Anchor",
		ERAtt.Description, "ArmorMax anchor specs",
		ERAtt.CanAddItems, false
	)]
	public REntryList Anchor;

	[RAtt(
		ERAtt.Name, "Pin",
		ERAtt.Description, "ArmorMax pin specs",
		ERAtt.CanAddItems, false
	)]
	public REntryList Pin;

	public USnap_Facing_ArmorMax()
	{
	}

    /// <summary>
    /// Returns null when the list is empty, and also when its first item is not a
    /// USnap_Facing_ArmorMax_Mesh, because the as cast yields null for any other type; anchor and
    /// pin follow the same rule.
    /// </summary>
    public USnap_Facing_ArmorMax_Mesh mesh
    {
        get { return this.Mesh.Length == 0 ? null : this.Mesh.Items[0] as USnap_Facing_ArmorMax_Mesh; }
    }

    public USnap_Facing_ArmorMax_Anchor anchor
    {
        get { return this.Anchor.Length == 0 ? null : this.Anchor.Items[0] as USnap_Facing_ArmorMax_Anchor; }
    }

    public USnap_Facing_ArmorMax_Pin pin
    {
        get { return this.Pin.Length == 0 ? null : this.Pin.Items[0] as USnap_Facing_ArmorMax_Pin; }
    }

	/// <summary>
	/// Runs the base GUI update first, then switches the camera rotator off only while this tab is
	/// selected; the enabled check avoids reassigning it on every update.
	/// </summary>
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
	ERAtt.Name, "ArmorMax", 
	ERAtt.Description, "ArmorMax facing specification"
)]
public class USnap_Facing_ArmorMax_Anchor : RTab
{
	/// <summary>
	/// The slider range 4 * 25.4 to 12 * 25.4 is 101.6 to 304.8 mm, that is 4 to 12 inches, and 203
	/// mm lies inside it at about 8 inches.
	/// </summary>
	[RAtt(
		ERAtt.Name, "b_PL^",
		ERAtt.Description, "Bearing plate diameter",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 203f,
		ERAtt.MinMax, 4 * 25.4f, 12 * 25.4f, ERAtt.Slider
	)]
	public REntryFloat b_PL;

	/// <summary>
	/// 1 * 25.4 gives 25.4 mm, one inch expressed in millimetres.
	/// </summary>
	[RAtt(
		ERAtt.Name, "b_d^",
		ERAtt.Description, "Bearing plate thickness",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 1 * 25.4f
	)]
	public REntryFloat b_d;
    
	[RAtt(
		ERAtt.Name, "A_L^",
		ERAtt.Description, "Anchor bar depth, or tendon length",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 60.96f
	)]
	public REntryFloat A_L;
    
	/// <summary>
	/// A vector entry whose three components are given as one comma-separated string, here 102, 150
	/// and 6.35 mm for length, width and thickness in that order.
	/// </summary>
	[RAtt(
		ERAtt.Name, "A_plate^",
		ERAtt.Description, "Termination anchor plate length, width, and thickness",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.00",
		ERAtt.CanBeNull, ERAtt.Val, "102, 150, 6.35"
	)]
	public REntryV3 A_plate;

	/// <summary>
	/// Only a US value of 1000 is given here, unlike the millimetre fields above, which carry a
	/// Val.
	/// </summary>
	[RAtt(
		ERAtt.Name, "E",
		ERAtt.Description, "Young's modulus of anchor-to-mat connection",
		ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000, ERAtt.Format, "0"
	)]
	public REntryFloat AnchorModulus;

	[RAtt(
		ERAtt.Name, "TS",
		ERAtt.Description, "Ultimate tensile strength of anchor-to-mat connection",
		ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000, ERAtt.Format, "0"
	)]
	public REntryFloat AnchorTensileStrength;

	public USnap_Facing_ArmorMax_Anchor()
	{
	}
}

[Serializable]
[RAtt(
	ERAtt.Name, "Mesh", 
	ERAtt.Description, "ArmorMax mesh specification"
)]
public class USnap_Facing_ArmorMax_Mesh : RTab
{
	[RAtt(
		ERAtt.Name, "Thick",
		ERAtt.Description, "Mesh thickness",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 10.2f
	)]
	public REntryFloat Thick;
    
	[RAtt(
		ERAtt.Name, "Str_x^",
		ERAtt.Description, "Tensile strength along length",
		ERAtt.Unit, "kN/m", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 58.4f
	)]
	public REntryFloat Str_x;
    
	[RAtt(
		ERAtt.Name, "Str_y^",
		ERAtt.Description, "Tensile strength along width",
		ERAtt.Unit, "kN/m", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 43.8f
	)]
	public REntryFloat Str_y;
    
	/// <summary>
	/// Elongation is limited to a 40 to 80 percent slider, with 65 as its value.
	/// </summary>
	[RAtt(
		ERAtt.Name, "Elong",
		ERAtt.Description, "Tensile elongation",
		ERAtt.Unit, "%", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 65, 
		ERAtt.MinMax, 40, 80, ERAtt.Slider
	)]
	public REntryFloat Elong;

	[RAtt(
		ERAtt.Name, "E",
		ERAtt.Description, "Young's modulus of mat",
		ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000, ERAtt.Format, "0"
	)]
	public REntryFloat MatModulus;

	[RAtt(
		ERAtt.Name, "TS",
		ERAtt.Description, "Ultimate tensile strength of mat",
		ERAtt.Unit, "kPa  ", ERAtt.ValUS, 1000, ERAtt.Format, "0"
	)]
	public REntryFloat MatTensileStrength;

	[RAtt(
		ERAtt.Name, "{g}",
		ERAtt.Description, "Total unit weight of mat per unit area",
		ERAtt.Format, "0.#", ERAtt.ValUS, 165, 
		ERAtt.Unit, "kPa"
	)]
	public REntryFloat UnitWeight;

	[RAtt(
		ERAtt.Name, "COR",
		ERAtt.Description, "Coefficient of restitution, specifies damping energy loss",
		ERAtt.Format, "0.00", ERAtt.Val, 0.2f
	)]
	public REntryFloat Restitution;

	public USnap_Facing_ArmorMax_Mesh()
	{
	}
}

[Serializable]
[RAtt(
	ERAtt.Name, "Pin", 
	ERAtt.Description, "ArmorMax pin specification"
)]
public class USnap_Facing_ArmorMax_Pin : RTab
{
	/// <summary>
	/// Pin inputs repeat the anchor's bearing plate fields with the same 101.6 to 304.8 mm slider
	/// and 203 mm value, and P_L and P_plate mirror A_L and A_plate.
	/// </summary>
	[RAtt(
		ERAtt.Name, "b_PL^",
		ERAtt.Description, "Bearing plate diameter",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 203f,
		ERAtt.MinMax, 4 * 25.4f, 12 * 25.4f, ERAtt.Slider
	)]
	public REntryFloat b_PL;

	[RAtt(
		ERAtt.Name, "b_d^",
		ERAtt.Description, "Bearing plate thickness",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 1 * 25.4f
	)]
	public REntryFloat b_d;
    
	[RAtt(
		ERAtt.Name, "P_L^",
		ERAtt.Description, "Pin bar depth, or tendon length",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.0",
		ERAtt.CanBeNull, ERAtt.Val, 60.96f
	)]
	public REntryFloat P_L;
    
	[RAtt(
		ERAtt.Name, "P_plate^",
		ERAtt.Description, "Termination anchor plate length, width, and thickness",
		ERAtt.Unit, "mm", ERAtt.Format, "0", ERAtt.FormatUS, "0.00",
		ERAtt.CanBeNull, ERAtt.Val, "102, 150, 6.35"
	)]
	public REntryV3 P_plate;

	public USnap_Facing_ArmorMax_Pin()
	{
	}
}
