/*
 * Top-level subsurface tab that holds the layer and borehole sub-tabs; its activation step also
 * enables the main camera and character controller after the base step.
 */
using System;
using UnityEngine;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Subsurface", ERAtt.Description, "Subsurface Module")]
public class Module_Subsurface : RTab {
	public Module_Subsurface_Layers Layers;
	public Module_Subsurface_Boreholes Boreholes;
	
	public override ERModule ModuleType { get { return ERModule.Subsurface; } }
	
	protected override void ActivateGameObjects() {
		base.ActivateGameObjects();
		Pkg.mainCamera.Active(true);
		Pkg.characterController.Active(true);
	}
}
