/*
 * Stores one camera pose and the scene's two opacity values, and can restore them. SaveView copies
 * the rotator distance, height, tilt and spin, the character position and rotation, and the parent
 * scene's opacities into hidden entries. LoadView writes them back. It then calls the scene's
 * ValueChanged for each opacity so that walls take the restored values, not only the sliders.
 */
using UnityEngine;
using LorriMex;

[System.Serializable]
[RAtt( ERAtt.Name, "Closeup", 
ERAtt.Description, "3D view of scene, arrow keys to move, hold shift key to move faster, drag mouse to rotate")]
	public class USnap_Scene_View: RTab
	{
		/// <summary>
		/// These entries are shown only when ShowEntries is true, and ShowEntries always returns
		/// false, so they act as hidden saved state.
		/// </summary>
		[RAtt(ERAtt.ShowIf, "ShowEntries", true), HideInInspector] public REntryFloat CameraDistance;
		[RAtt(ERAtt.ShowIf, "ShowEntries", true), HideInInspector] public REntryFloat CameraHeight;
		[RAtt(ERAtt.ShowIf, "ShowEntries", true), HideInInspector] public REntryFloat Tilt;
		[RAtt(ERAtt.ShowIf, "ShowEntries", true), HideInInspector] public REntryFloat Spin;
		[RAtt(ERAtt.ShowIf, "ShowEntries", true), HideInInspector] public REntryV3 Location;
		[RAtt(ERAtt.ShowIf, "ShowEntries", true), HideInInspector] public REntryV3 Rotation; 
		
		[RAtt( ERAtt.Name, "Shotcrete", ERAtt.Description, "Opacity of shotcrete in temporary facing",ERAtt.Format, "0.00", ERAtt.MinMax, 0,1, ERAtt.Val, 1, ERAtt.Slider, ERAtt.ShowIf, "ShowEntries", true), HideInInspector]
		public REntryFloat Opacity_sc;
		
		[RAtt( ERAtt.Name, "Concrete", ERAtt.Description, "Opacity of concrete in permanent facing",ERAtt.Format, "0.00", ERAtt.MinMax, 0,1, ERAtt.Val, 1, ERAtt.Slider, ERAtt.ShowIf, "ShowEntries", true), HideInInspector]
		public REntryFloat Opacity_cip;
		
		[RAtt( ERAtt.Name, "Save", ERAtt.Description, "save view settings"), HideInInspector]
		public REntryMethod Method_SaveView;
		
		[RAtt( ERAtt.Name, "Load", ERAtt.Description, "load view settings"), HideInInspector]
		public REntryMethod Method_LoadView;
		
		public USnap_Scene Scene { get { return ParentTab as USnap_Scene; } }
		public bool ShowEntries { get { return false; } }
		
		public void SaveView()
		{
			CameraDistance.v = Pkg.cameraRotator.cameraDistance;
			CameraHeight.v = Pkg.cameraRotator.cameraHeight;
			// Location is also the scene's test for an unsaved view: an all-zero Location makes
			// PositionAboveTerrain save the first landing into both views.
			Location.w = Pkg.characterController.transform.position;
			Rotation.w = Pkg.characterController.transform.rotation.eulerAngles;
			Tilt.v = Pkg.cameraRotator.Tilt; 
			Spin.v = Pkg.cameraRotator.Spin; 

			Opacity_sc.v = Scene.Opacity_sc;			
			Opacity_cip.v = Scene.Opacity_cip;
		}
		
		public void LoadView()
		{
			Pkg.cameraRotator.cameraDistance = CameraDistance;
			Pkg.cameraRotator.cameraHeight = CameraHeight;
			Pkg.characterController.transform.position = Location.w;
			Pkg.characterController.transform.eulerAngles = Rotation.w;
			Pkg.cameraRotator.Tilt = Tilt;
			// The ValueChanged calls below are needed because setting the scene's slider values
			// alone does not recolour the walls.
			Pkg.cameraRotator.Spin = Spin.v;

			Scene.Opacity_sc.v = Opacity_sc;
			Scene.Opacity_cip.v = Opacity_cip;

			Scene.ValueChanged(Scene.Opacity_sc, null, true);
			Scene.ValueChanged(Scene.Opacity_cip, null, true);
		}		
	}
