/*
 * Sets a shooting distance and shows it as a fluid level on a plane in a separate 3D view. The
 * distance can come from typing, from preset buttons for 20 to 100, or from dragging on the view.
 * Typing and the presets move and scale the fluid plane through SetDistance, and dragging uses the
 * same linear mapping. Selecting the tab swaps the package's camera for this tab's own camera and
 * hides the terrain and character controller.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Dist", ERAtt.Description, "Shooting distance to target")]
public class RChronograph_Distance : RTab {
	
	public GameObject mainCamera;
	public GameObject DistPlane;
	public GameObject DistFluidPlane;
	[HideInInspector][RAtt(ERAtt.Name, "Dist", ERAtt.Description, "Distance to target", ERAtt.Val, "18", ERAtt.Format, "0", ERAtt.Unit, "m ")]
	public REntryFloat Distance;
	[RAtt(ERAtt.Name, "20", ERAtt.DescriptionUS, "20 yards to target", ERAtt.Description, "20 meters to target", ERAtt.Unit, "m")]
	[HideInInspector]
	public REntryMethod Method_Dist20;
	[HideInInspector][RAtt(ERAtt.Name, "30", ERAtt.DescriptionUS, "30 yards to target", ERAtt.Description, "30 meters to target", ERAtt.Unit, "m")]
	public REntryMethod Method_Dist30;
	[RAtt(ERAtt.Name, "40", ERAtt.DescriptionUS, "40 yards to target", ERAtt.Description, "40 meters to target", ERAtt.Unit, "m")]
	[HideInInspector]
	public REntryMethod Method_Dist40;
	[HideInInspector][RAtt(ERAtt.Name, "50", ERAtt.DescriptionUS, "50 yards to target", ERAtt.Description, "50 meters to target", ERAtt.Unit, "m")]
	public REntryMethod Method_Dist50;
	[RAtt(ERAtt.Name, "60", ERAtt.DescriptionUS, "60 yards to target", ERAtt.Description, "60 meters to target", ERAtt.Unit, "m")]
	[HideInInspector]
	public REntryMethod Method_Dist60;
	[HideInInspector][RAtt(ERAtt.Name, "70", ERAtt.DescriptionUS, "70 yards to target", ERAtt.Description, "70 meters to target", ERAtt.Unit, "m")]
	public REntryMethod Method_Dist70;
	[HideInInspector][RAtt(ERAtt.Name, "80", ERAtt.DescriptionUS, "80 yards to target", ERAtt.Description, "80 meters to target", ERAtt.Unit, "m")]
	public REntryMethod Method_Dist80;
	[RAtt(ERAtt.Name, "90", ERAtt.DescriptionUS, "90 yards to target", ERAtt.Description, "90 meters to target", ERAtt.Unit, "m")]
	[HideInInspector]
	public REntryMethod Method_Dist90;
	[RAtt(ERAtt.Name, "100", ERAtt.DescriptionUS, "100 yards to target", ERAtt.Description, "100 meters to target", ERAtt.Unit, "m")]
	[HideInInspector]
	public REntryMethod Method_Dist100;
	public RChronograph_Distance() {}
	/// <summary>
	/// Converts Distance using 3.28084 feet per metre.
	/// </summary>
	public float distance_ft
	{
		get {
			return Distance * 3.28084f; 
		}
	}
	/// <summary>
	/// Typed distances go through SetDistance so that the fluid plane follows them.
	/// </summary>
	public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
	{
		if (entry == Distance) {
			SetDistance (Distance.v);
		}
		base.ValueChanged (entry, prevVal, save);
	}
	public void Dist20 (){
		SetDistance (20);
	}
	public void Dist30 (){
		SetDistance (30);
	}
	public void Dist40 (){
		SetDistance (40);
	}
	public void Dist50 (){
		SetDistance (50);
	}
	public void Dist60 (){
		SetDistance (60);
	}
	public void Dist70 (){
		SetDistance (70);
	}
	public void Dist80 (){
		SetDistance (80);
	}
	public void Dist90 (){
		SetDistance (90);
	}
	public void Dist100 (){
		SetDistance (100);
	}
	/// <summary>
	/// The level top dy runs linearly from minYpos at distance 0 to 2.461576 at distance 20. The
	/// plane is centred halfway between minYpos and dy, and its z scale is the covered fraction
	/// times 0.163525, so distance 10 gives half that scale.
	/// </summary>
	public void SetDistance(float dist)
	{
		Distance.v = dist;
		Vector3 fluidpos = DistFluidPlane.transform.position;
		
		float minYpos = 4.107677f;
		
		float dy = Distance.v * (2.461576f - minYpos) / 20.0f + minYpos;
		Vector3 fluidposOld = DistFluidPlane.transform.position;
		DistFluidPlane.transform.position = ((Vector3)new V3(fluidposOld.x,(minYpos + dy) / 2.0f,fluidposOld.z));
		Vector3 fluidscaleOLd = DistFluidPlane.transform.localScale;
		DistFluidPlane.transform.localScale = ((Vector3)new V3(fluidscaleOLd.x,fluidscaleOLd.y,(dy - minYpos) / (2.461576f - minYpos) * 0.163525f));
	}
	/// <summary>
	/// Both planes start hidden and are shown only while the tab is selected.
	/// </summary>
	public override void StartGui (){
		base.StartGui ();
		DistPlane.Active (false);
		DistFluidPlane.Active (false);
	}
	public override void UpdateGui ()
	{
		base.UpdateGui ();

		// Acts while the left mouse button is held or the first touch moves, and uses the mouse
		// position when the button is held.
		if (IsSelected ()) {
			bool shoot = Input.GetMouseButton (0) || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Moved);
			if (shoot) {
				Ray ray;
				if (Input.GetMouseButton (0)) {
					ray = mainCamera.GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition);
				} else {
					ray = mainCamera.GetComponent<Camera> ().ScreenPointToRay (Input.GetTouch (0).position);
				}
				
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit)) {
					// Only hits within 1 unit in x of the fluid plane count. The hit height is
					// clamped, applied to the plane and converted back with the inverse of
					// SetDistance's mapping, so a height of 2.461576 reads 20 and minYpos reads 0.
					if ((hit.point.x - DistFluidPlane.transform.position.x).Abs () < 1.0f) {
						Vector3 fluidpos = DistFluidPlane.transform.position;
						
						float minYpos = 4.107677f;
						float dec = hit.point.y.Clamp (-4.085375f, 2.461576f);
						
						Vector3 fluidposOLd = DistFluidPlane.transform.position;
						DistFluidPlane.transform.position = ((Vector3)new V3(fluidposOLd.x,(minYpos + dec) / 2.0f,fluidposOLd.z));
						Vector3 fluidscaleOLd = DistFluidPlane.transform.localScale;
						DistFluidPlane.transform.localScale = ((Vector3)new V3(fluidscaleOLd.x,fluidscaleOLd.y,(dec - minYpos) / (2.461576f - minYpos) * 0.163525f));
						
						Distance.v = (dec - minYpos) / (2.461576f - minYpos) * 20f;

					}
				}
			}
		}
	}
	public override void SelectionChanged (bool selected)
	{
		base.SelectionChanged (selected);

		// The package's previous camera is deactivated and replaced by this tab's camera, which is
		// placed at (0, 0, -30).
		if (selected == true) {
			RTab.Pkg.terrain.gameObject.Active (false);
			RTab.Pkg.characterController.Active (false);
			RTab.Pkg.mainCamera.Active (false);
			mainCamera.Active (true);
			RTab.Pkg.mainCamera = mainCamera;
			RTab.Pkg.mainCamera.transform.position = ((Vector3)new V3(0f, 0f, -30f));
		}

		DistPlane.Active (selected);
		DistFluidPlane.Active (selected);
	}
}
