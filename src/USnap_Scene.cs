/*
 * Drives the 3D scene tab, which places a walking camera over a generated terrain shaped from the
 * slope and the site surface. Its ValueChanged pushes the construction number to the supports
 * settings and applies the opacity sliders to every active wall. Selecting the tab switches the
 * parent to 3D and runs View3DSlope, which places the character, drops it onto the terrain and
 * seeds the closeup and panorama views. The terrain is rebuilt by MapTerrain only while
 * remapTerrain is true, and that method clears the flag afterwards. CenterDrawing handles the 2D
 * side by laying out the screen planes and panel camera around the slope points.
 */
using UnityEngine;
using System.Linq;
using LorriMex;

[System.Serializable]
[RAtt( ERAtt.Name, "Scene",
ERAtt.Description, "3D view of scene, arrow keys to move, hold shift key to move faster, drag mouse to rotate")]
	public class USnap_Scene: RTab
	{
		/// <summary>
		/// Counts View3DSlope calls; DrawGui2 keeps calling View3DSlope while this is 0 or 1, so
		/// the initial placement is repeated on the early GUI passes.
		/// </summary>
		int ranView3DSlope;
	
		[RAtt( ERAtt.Name, "Construction #", 
			ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences",
			ERAtt.MinMax, 0,40, ERAtt.Val, 40, ERAtt.Slider)]
		public REntryInt ConstructionNumber;
		
		[RAtt( ERAtt.Name, "Shotcrete", ERAtt.Description, "Opacity of shotcrete in temporary facing",ERAtt.Format, "0.00", ERAtt.MinMax, 0,1, ERAtt.Val, 1, ERAtt.Slider)]
		public REntryFloat Opacity_sc;
		
		[RAtt( ERAtt.Name, "Concrete", ERAtt.Description, "Opacity of concrete in permanent facing",ERAtt.Format, "0.00", ERAtt.MinMax, 0,1, ERAtt.Val, 1, ERAtt.Slider, ERAtt.ShowIf, "Show_Opacity_cip", true)]
		public REntryFloat Opacity_cip;

		[RAtt( ERAtt.Name, "Closeup", ERAtt.Description, "Closeup view",ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
		public REntryList Closeup;

		[RAtt( ERAtt.Name, "Panorama", ERAtt.Description, "Panorama view",ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
		public REntryList Panorama;
		
		Terrain terrain;
		/// <summary>
		/// MapTerrain returns at once while this is false and sets it false when it finishes, so
		/// the terrain is rebuilt only after something sets it back to true.
		/// </summary>
		public bool remapTerrain = true;
		
		public bool Show_Opacity_cip
		{
			get 
			{
				// True only when some active wall is cast-in-place and its last nail is installed;
				// the Concrete slider is shown only in that case.
				foreach (USnap_SnWall wl in LSnap.snWalls_Active)
					if (wl.IsCIP && wl.nails != null && wl.nails.NailList.Length > 0 && wl.nails.nail(wl.nails.NailList.Length - 1).isInstalled)
						return true;

				return false;
			}
		}		
		
		public USnap_Scene_View closeup
		{
			get 
			{ 
				// Yields null when the list is missing, empty, or its first item is not a
				// USnap_Scene_View.
				return Closeup == null || Closeup.Length == 0 ? null : Closeup[0] as USnap_Scene_View; 
			}
		}
		
		public USnap_Scene_View panorama
		{
			get 
			{ 
				return Panorama == null || Panorama.Length == 0 ? null : Panorama[0] as USnap_Scene_View; 
			}
		}
		
		public override void ValueChanged (REntry entry = null, object prevVal = null, bool save = false)
		{
			if (entry == ConstructionNumber)
			{
				if (LSnap != null && LSnap.Supports != null)
				{
					// The tab's value is copied into the supports settings, and that tab's
					// ValueChanged is called with save set to true. The character is then dropped
					// onto the terrain again.
					LSnap.Supports.Settings.ConstructionNumber.v = ConstructionNumber;
					LSnap.Supports.Settings.ValueChanged(LSnap.Supports.Settings.ConstructionNumber, null, true);
					PositionAboveTerrain();
				}
			}
			else if (entry == Opacity_sc)
			{
				// Opacity becomes the alpha of a white colour, so 0.5 gives (1,1,1,0.5) on each
				// wall's shotcrete facing.
				foreach (USnap_SnWall wl in LSnap.snWalls_Active)
					wl.wall_sc.SetColor(new Color(1,1,1,Opacity_sc));
			}
			else if (entry == Opacity_cip)
			{
				foreach (USnap_SnWall wl in LSnap.snWalls_Active)
					wl.wall_cip.SetColor(new Color(1,1,1,Opacity_cip));
			}
			
		  	base.ValueChanged(entry, prevVal, save);
		}
		
		public USnap LSnap { get { return this.ParentTab as USnap; } }		
 		public USnap_Slope Slope { get { return LSnap == null ? null : LSnap.Slope; } }
		
		public void CenterDrawing()
		{
			RenderSettings.fog = false;
			
 			if (Slope == null) return;
			
 			RMinMax r = Slope.SlopePntsMinMax; V3 c = Slope.SlopePntsCenter;
			
			if (r == null) return;
			// Planes and the panel camera are moved only in 2D mode; fog is still switched off in
			// every mode.
			if (LSnap.tabMode != USnap.ERTabMode._2D) return;

			// set camera and plane for screen viewing
			
			LSnap.PlaneScreen.transform.position = c;
			LSnap.PlaneScreenBack.transform.position = c + V3.ZAxis * 1;
			// The floor plane sits 2.9 below the slope centre and far back at z = -5000. PlaneBase
			// is put at the slice lines' bottom elevation, and MapTerrain later uses it to
			// position the terrain.
			LSnap.PlaneFloor.transform.position = new V3(c.x, c.y - 2.9f, -5000);
			LSnap.PlaneBase.transform.position = new V3(c.x, LSnap.SliceLines.bottomY, 0);
			
			Pkg.mainCamera.Active(false);
			
			if (Pkg.enable_cameraPanelView)
				Pkg.cameraPanelView.Active(true);
			
			// final full scale drawings
			Pkg.cameraPanelView.transform.position = new V3(c.x - 2f + Slope.Slope_Points.Offset.w.x, c.y - 2 + Slope.Slope_Points.Offset.w.y + .75f, -r.Extent().Mag * 1.5f/Slope.Slope_Points.PlotScale);
			// Runs UpdateCamera 100 times within this one call instead of once per frame.
			for (int a = 0; a < 100; a++)
				RPackage.This.cameraRotator.UpdateCamera();
		}

		public void View3DSlope()
		{
			RenderSettings.fog = true; RenderSettings.fogDensity = 0.001f;
			
			// Fog is set before these early returns, so it is turned on even when nothing else
			// happens.
			if (this.Slope == null) return;                        // if object not initialized, return
			if (LSnap.IsNotSelected()) return;                     // if slope points not selected, return
			
			Pkg.mainCamera.Active(true);
			Pkg.cameraPanelView.Active(false);
			
			// Starts at the first slice line's x and top elevation, one eighth of the deepest wall
			// into the scene. With the default depth of 100 that is z = 12.5.
			Pkg.characterController.transform.position = new V3(LSnap.SliceLines.x0, LSnap.SliceLines.topY, GetMaxZ() / 8);
			Pkg.characterController.transform.EulerAnglesInDegrees(0, 0, 0);
			Pkg.cameraRotator.Tilt = 0;
			Pkg.cameraRotator.Spin = 25;
			PositionAboveTerrain();

			ranView3DSlope++;
		}
		
		public void PositionAboveTerrain()
		{
			// Casts upward from 100 units below the character, so terrain above the current height
			// is still found. Only the terrain layer is tested.
			V3 p1 = Pkg.characterController.transform.position - V3.YAxis * 100;
			Ray r = new Ray(p1, V3.YAxis);
			RaycastHit hit; bool result = Physics.Raycast(r, out hit, float.PositiveInfinity, 1 << RPackage.terrainLayer);	
			V3 p2 = result ? hit.point : V3.Empty;
			
			// When the ray misses, the character is left where it was.
			if (result)
			{
				Pkg.characterController.transform.position = p2 + V3.YAxis * 5;
				
				// An all-zero closeup location means no view has been saved yet. The first landing
				// is then stored as the starting closeup and panorama views.
				if (closeup != null)
					if (closeup.Location.v.IsZero())
					{
						closeup.SaveView(); panorama.SaveView();
					}
	
				for (int a = 0; a < 100; a++)
					RPackage.This.cameraRotator.UpdateCamera();
			}
		}
		
		public override void StartGui() 			// Start 	
		{
			base.StartGui();			             

			if (this.IsSelected())
				View3DSlope();
		}	

		public override void SelectionChanged(bool selected)	// Selection changed in rollout window
		{
			base.SelectionChanged(selected);
			
			// Selecting switches the parent to 3D. Deselecting calls Set_2D with true.
			LSnap.Set_3D(selected);
			
			if (selected)
			{
				Pkg.cameraRotator.MoveCameraOnCollisions = false;
				View3DSlope();
			}
			else
				LSnap.Set_2D(!selected);
		}

		public override void DrawGui2()						//Gui2 - After main graphics window, before scene processing
		{
			base.DrawGui2();
			
			if (!this.IsSelected())
				return;
			
			// The camera walker being disabled marks the first pass after selection. The walker
			// and rotator are switched on, the terrain is mapped and the view is placed.
			if (!Pkg.cameraWalker.enabled)
			{					
				Pkg.cameraWalker.enabled = true;
				Pkg.cameraRotator.enabled = true;
				Pkg.cameraRotator.AllowFire = false;

				MapTerrain(); View3DSlope();
			}
			else
			if (ranView3DSlope <= 1)
				View3DSlope();
		}
		
		public override void UpdateGui() 		// Step (needed for updating 3D character control)
		{
			base.UpdateGui();
			
			// Does the same enabling as DrawGui2 but maps the terrain without repositioning the
			// camera.
			if (IsSelected() && !Pkg.cameraWalker.enabled)
			{					
				Pkg.cameraWalker.enabled = true;
				Pkg.cameraRotator.enabled = true;
				Pkg.cameraRotator.AllowFire = false;
				
				MapTerrain();
			}
		}

		public float GetMaxZ()
		{
			// Used as the scene depth when there are no active walls; otherwise the widest active
			// wall is used.
			float maxZ = 100;
			
			var l = LSnap.snWalls_Active;
			
			if (l != null && l.Count() > 0)
			maxZ = l.Max(a => a.wall.Width.w);
			
			return maxZ;
		}

		public void MapTerrain()
		{
			// Returns without building for the SNAP3 package, once remapTerrain is cleared, or
			// when there are no slice lines or no active walls.
			if (Pkg.Package == ERPackage.SNAP3) return;
			if (!remapTerrain) return;
			if (LSnap.SliceLines.Count == 0) return;
			
			if (terrain == null)
				terrain = RPackage.This.terrain;
			
			TerrainData tData = terrain.terrainData;

			if (LSnap.snWalls_Active.Count() == 0) return;
			
			RSliceLines sl = LSnap.SliceLines;

			// The terrain is fixed at 500 wide, 150 high and 500 deep, and every height below is a
			// fraction of the 150.
			tData.size = new V3(500, 150, 500);
			tData.heightmapResolution = 1025;
			
			// Centres the terrain on PlaneBase in x, places its base at the bottom elevation, and
			// starts it at PlaneBase's z.
			terrain.transform.position = new V3(LSnap.PlaneBase.transform.position.x - tData.size.x / 2, LSnap.SliceLines.bottomY, LSnap.PlaneBase.transform.position.z);

			int xRes = tData.heightmapWidth;
			int zRes = tData.heightmapHeight;
			
			// Floor height above the bottom as a fraction of terrain height, clamped to 0..1. For
			// example, a floor 30 above the bottom gives 30/150 = 0.2.
			float bottomOffsetYFrac = RMath.Clamp(0, (LSnap.PlaneFloor.transform.position.y - LSnap.SliceLines.bottomY) / terrain.terrainData.size.y, 1);
			float maxZ = GetMaxZ();

			if (LSnap.snWalls_Active != null && LSnap.snWalls_Active.Count() > 0)
			foreach (USnap_SnWall sn in LSnap.snWalls_Active)
				sn.Draw3DWall();

			if (LSnap.ArmorMax_Supports_Active != null)
			foreach (USnap_ArmorMax am in LSnap.ArmorMax_Supports_Active)
				am.Draw3DSupport();
			
			if (LSnap.flexWalls_Active != null)
			foreach (USnap_Flex fl in LSnap.flexWalls_Active)
				fl.Draw3DSupport();
			
			// set terrain texture

			float[,,] splatMapData = new float[tData.alphamapWidth, tData.alphamapHeight, tData.alphamapLayers];
			
		    // Each alphamap row maps to one world x across the 500-unit width, and each row picks
		    // a single texture layer for its whole depth.
		    for(int y = 0; y < tData.alphamapHeight; y ++)
		    {
		        float x = (float)y / (float)tData.alphamapHeight * tData.size.x + terrain.transform.position.x;
		        float eX = sl.surfacePs.GetY(x);
		        float sY = Slope.GetY(x);
		        int segI = LSnap.SliceLines.GetSegmentIndex(x);
		        
		        if (segI < LSnap.SliceLines.Count)
		        {
			        RSliceLine seg = LSnap.SliceLines[segI];
					float[] ys = seg.SoilElevations;
					
			        int i = 0;
			        // search upward for surface texture
			        if (sY - eX > .1f)
			        for (; i < ys.Length - 1 && ys[i] == seg.Top.y; i ++);   
					
					for (int z = 0; z < tData.alphamapWidth; z++)
			        {
			            for (int t = 0; t < tData.alphamapLayers; t++)
			                splatMapData[z, y, t] = 0;
			            
			            float d = (float)z / (float)tData.alphamapHeight * tData.size.z  + terrain.transform.position.z;
			            
			            // Cells deeper than the widest wall always get layer 0.
			            if (d > maxZ)
			            	splatMapData[z, y, 0] = 1.0f;
			            else
			            	splatMapData[z, y, i] = 1.0f;
			        }
		        }
		    }
		    
			tData.SetAlphamaps(0, 0, splatMapData);

			// map the terrain natural height with the slope plolt points
			
			float[,] heights = tData.GetHeights(0, 0, xRes, zRes);

		    for (int y = 0; y < zRes; y ++)
		    {
				float x = (float)y / (float)zRes * tData.size.x + terrain.transform.position.x;
				// eY is the surface height and gY the slope height, both as fractions of the
				// 150-unit terrain height and clamped to 0..1.
				float eY = RMath.Clamp(0, (sl.surfacePs.GetY(x) - LSnap.SliceLines.bottomY) / terrain.terrainData.size.y, 1);
				float gY = RMath.Clamp(0, (Slope.GetY(x) - LSnap.SliceLines.bottomY) / terrain.terrainData.size.y, 1);
				
				int k = 5;
				
		        for (int z = 0; z < zRes; z++)                          // note: reversed x and z, so x is y, very confusing
		        {
					if (z <= k)				                            // create ramp at face of wall
		                heights[z, y] = (float)z / k * (eY - bottomOffsetYFrac) + bottomOffsetYFrac;
					else
					if (y == 0 || y == zRes - 1 || z == zRes - 1 || (float)z/zRes * tData.size.z > maxZ)	    // terrain edges and perimeter areas
		            	heights[z, y] = gY;
		           	else
		            	heights[z, y] = eY;
				}
		    }
		    
			tData.SetHeights(0, 0, heights);
			terrain.Flush();
			
			// Cleared here so later GUI passes skip the rebuild.
			remapTerrain = false;
		}
	}
