/*
 * One layer property: a material-or-lithology choice, a link for each kind, a point list, and the
 * tab-chain path to the enclosing Module_Subsurface.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
public class Module_Subsurface_LayerProperty : RTab {
	[RAtt(ERAtt.Name, "Layer Type", ERAtt.Description, "Type of Material or Lithology to use for this layer", ERAtt.EnumType, typeof(ERMaterialLithology))]
	public REntryEnum LayerType;
	
	/// <summary>
	/// Each link's ShowIf names the LayerType field and one enum value, so CanShow can hide
	/// whichever link does not match the current choice.
	/// </summary>
	[RAtt(ERAtt.Name, "Material/Lithology", ERAtt.Description, "Layer Material or Lithology", ERAtt.ShowIf, "LayerType", ERMaterialLithology.Material)]
	public REntryLink Material;
	
	[RAtt(ERAtt.Name, "Material/Lithology", ERAtt.Description, "Layer Material or Lithology", ERAtt.ShowIf, "LayerType", ERMaterialLithology.Lithology)]
	public REntryLink Lithology;

	[RAtt(ERAtt.Name, "Points", ERAtt.Description, "Snow Zone Points")]
	public REntryList Points;
	
	public Module_Subsurface Subsurface { get { return ParentEntryList.parentTab.ParentTab as Module_Subsurface; } }
}
