/*
 * One named lithology layer holding a list of property entries, able to reach its enclosing
 * Module_Subsurface through the owning list's tab chain.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
public class Module_Subsurface_LayerProperties : RTab {
	[RAtt(ERAtt.Name, "ID", ERAtt.Description, "Name of lithology layer, such as Soft Clay, Gravel, ...")]
	public REntryString ID;

	[RAtt(ERAtt.Name, "Properties", ERAtt.Description, "Layer Properties")]
	public REntryList Properties;
	
	public Module_Subsurface Subsurface { get { return ParentEntryList.parentTab.ParentTab as Module_Subsurface; } }
}
