/*
 * Top-level truck module that looks up its scene objects by name when activated. While selected,
 * it switches on the camera, character controller, terrain, quarry, truck and text objects on each
 * GUI pass. StartGui tints the cylinder that the view tab stretches into a line toward the truck.
 * The view child tab reads these references through its parent.
 */
using UnityEngine;
using System;

using LorriMex;
using RField;

[System.Serializable]
[RAtt(ERAtt.Name, "Truck", ERAtt.Description, "Module for viewing and manipulating truck")]
public class Module_Truck : RTab
{
	public Module_Truck_View Truck;

	public GameObject unitCylinder;
	public GameObject truck;
	Vector3 truckPosition0;
	public GameObject terrain;
	public GameObject Terrain_Plane;
	public GameObject quarry;
	public GameObject text_dq;
	public GameObject text_BRIRIRIX;
	public GameObject text_NiHao;

	public override ERModule ModuleType
	{
		get
		{
			return ERModule.Truck;
		}
	}

	protected override void ActivateGameObjects()
	{
		base.ActivateGameObjects();
		FindGameObject(ref unitCylinder, "UnitCylinder");
		FindGameObject(ref truck, "ALTRtruck");
		FindGameObject(ref terrain, "Terrain");
		FindGameObject(ref Terrain_Plane, "Terrain_Plane");
		FindGameObject(ref quarry, "Quarry");
		FindGameObject(ref text_dq, "Text Dq");
		FindGameObject(ref text_BRIRIRIX, "Text BRIRIRIX");
		FindGameObject(ref text_NiHao, "Text 你好");
	}

	public override void StartGui()
	{
		base.StartGui();
		// The cylinder may not have been found, so tinting is skipped when it is null.
		if (unitCylinder != null)
		{
			unitCylinder.transform.GetComponent<Renderer>().material.color = Color.red.Opacity(0.5f);
			// Switching to a transparent shader lets the color's half opacity take effect.
			unitCylinder.GetComponent<Renderer>().material.shader = Shader.Find("Transparent/Diffuse");
		}
	}

	public override bool DrawGui()
	{
		// The base result is ignored; this method returns true in every case.
		base.DrawGui();
		if (IsSelected())
		{
			Pkg.mainCamera.Active(true);
			Pkg.characterController.Active(true);
			terrain.Active(true);
			Terrain_Plane.Active(true);
			quarry.Active(true);
			truck.Active(true);
			text_dq.Active(true);
			text_BRIRIRIX.Active(true);
			text_NiHao.Active(true);
		}
		return true;
	}
}
