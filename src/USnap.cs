/*
 * Drives a slope analysis tab. It samples the slope into a row of vertical slice lines and stores,
 * for each line, the ground top, soil layer elevations, water level and a weight profile. It then
 * hands the results to the support forces, the Bishop update, the axes, the surcharge arrows and
 * the terrain. CalcSliceLines is the entry point: it calls Bishop.CleanUp when a Bishop
 * calculation is running, then rebuilds everything in one pass on the calling thread. UpdateGui
 * rebuilds lazily whenever SliceLines is empty, and Load and DownloadFile_Callback clear it to
 * trigger that. SetTabMode and SelectionChanged switch the scene objects between the 2D profile
 * view and the 3D terrain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using RRows;
using LorriMex;
using System.Drawing;

[Serializable]
[RAtt(ERAtt.Name, "LSnap", ERAtt.Description, "Launched soil nail analysis program (click tab to hide or show user interface)")]
public class USnap : RTab
{
	/// <summary>
	/// None is the starting mode. SelectionChanged treats it like 2D, because only _3D takes the 3D
	/// branch, and the first SetTabMode call always applies because None differs from both other
	/// modes.
	/// </summary>
	public enum ERTabMode { None, _2D, _3D };

    public override bool CanShow
    {
        get
        {
            return RTab.Pkg.tcp.ProjectSelected;
        }
    }

	public override ERModule ModuleType { get { return ERModule.LSnap; } }

	public RSliceLines SliceLines = new RSliceLines();

    public USnap_Slope		Slope;
	public USnap_Soils		Soils;
	public USnap_Water		Water;
	public USnap_SoilNails	SoilNails;
	public USnap_Facings	Facings;
    public USnap_Supports	Supports;
	public USnap_Surcharge	Surcharge;
	public USnap_Seismics	Seismics;
    public USnap_Scene 		Scene;
    public USnap_Levee		Levee;
    public USnap_Bishop		Bishop;
    public USnap_Report		Report;

    public Material			waterMark;

	/// <summary>
	/// Counts slice line rebuilds. It is incremented on each run that passes the startup and
	/// selection checks, even when the slope then turns out to have no points.
	/// </summary>
	public int				CalcSliceLinesI;

	Thread 					calcThread;

	public GameObject 		PlaneScreen;
	public GameObject 		PlaneScreenBack;
	public GameObject 		PlaneFloor;
	public GameObject 		PlaneBase;

public Material palette;
public Material UpArrowMaterial;
public Material RightLeftArrowMaterial;

	[HideInInspector] public ERTabMode tabMode = ERTabMode.None;

	/// <summary>
	/// Rebuilds only when slice lines already exist, and never runs Bishop; when there are none,
	/// UpdateGui builds them instead.
	/// </summary>
	public void RecalcSliceLines()
	{
		if (SliceLines.Count > 0) CalcSliceLines(false);
	}

	/// <summary>
	/// Does nothing without Supports. A running Bishop calculation is cleaned up before the slice
	/// lines are replaced, and the rebuild then runs synchronously despite the callee's name.
	/// </summary>
	public void CalcSliceLines(bool calcBishop)
	{
		if (Supports == null) return;
		if (Bishop != null)
		{
			if (Bishop.IsCalculating) Bishop.CleanUp();
		}
		CalcSliceLines_Thread(calcBishop);
		return;
	}

    public void CalcSliceLines_Thread(bool calcBishop)
    {
        // Skipped during package start and while the tab is not selected, which leaves the
        // previous slice data in place.
        if (RPackage.InStart) return;
        if (IsNotSelected()) return;

        CalcSliceLinesI++;

        // Slope points and the support surface are recalculated first because slopePnts and
        // GetSurfaceY are read below.
        Slope.CalcSlopePoints();
        Supports.CalcSurface();

        V2s pnts = Slope.slopePnts;

        // With no slope points the method stops here, after the counter has already moved.
        if (pnts == null) return;

        RMinMax mm = pnts.GetMinMax();

        // Slice lines span the x range of the slope points, with 0.1 passed as the spacing;
        // SliceLines.dx is used below as each slice's width.
        SliceLines.Init(mm.Min.x, mm.Max.x, 0.1f);

        // Floor of the model sits one full profile height below the lowest surface point (slope or
        // wall cut); with y from 2 to 12 m the bottom is at -8 m.
        mm.Min.y = Mathf.Min(mm.Min.y, SliceLines.Min(a => Supports.GetSurfaceY(a.x)));
        SliceLines.bottomY = mm.Min.y - mm.Extent().y;

        // Empty marker: the first line has no predecessor, so its water angle is skipped in the
        // loop and copied from the second line afterwards.
        var prevY = 0f.Empty();
        int soilCount = Soils.Settings.Soils.Length;

        foreach (RSliceLine sl in SliceLines)
        {
            float x = sl.x;
            float slopeY = Slope.GetY(x);
            // Top follows the support surface, while SoilElevations0 below is built from the uncut
            // slope.
            float top = Supports == null ? slopeY : Supports.GetSurfaceY(x);

            sl.Top = new V2(x, top);

            // Each layer's elevation is the lowest of the slope, the layer's own surface and the
            // layer above, so elevations never rise with index. A layer with no surface at x
            // (negative infinity) takes the layer above, and layer 0 is the slope itself.
            sl.SoilElevations0 = new float[soilCount];
            for (int i = 0; i < soilCount; i++)
            {
                top = slopeY;
                if (i > 0)
                {
                    top = top.Min(Soils.Settings.Soil(i).GetY(x), sl.SoilElevations0[i - 1]);
                    if (top.IsNegativeInfinity())
                    {
                        top = sl.SoilElevations0[i - 1];
                    }
                }
                sl.SoilElevations0[i] = top;
            }

            // Same layering, but capped by the cut top and by every layer above. Example: with top
            // 10, a layer 1 surface at 12 gives 10, and a layer 2 with no surface also gives 10, a
            // zero-thickness layer.
            sl.SoilElevations = new float[soilCount];
            for (int i = 0; i < soilCount; i++)
            {
                top = sl.Top.y;
                if (i > 0)
                {
                    top = Mathf.Min(top, Soils.Settings.Soil(i).GetY(x));

                    if (float.IsNegativeInfinity(top))
                    {
                        top = sl.SoilElevations[i - 1];
                    };

                    for (int j = 0; j < i; j++)
                    {
                        top = Mathf.Min(top, sl.SoilElevations[j]);
                    }
                }

                sl.SoilElevations[i] = top;
            }

			// Runs bottom-up so that n + 1 is already final. A soil without child points takes the
			// elevation of the layer below, or bottomY for the last soil. A run of such soils at
			// the bottom therefore all collapse to bottomY, and the layer above them reaches the
			// floor.
			for (int n = soilCount - 1; n >= 1; n--)
			{
				var soil = Soils.Settings.Soil(n);
				if (soil.childPoints == null || soil.childPoints.Points.Length == 0)
				{
					sl.SoilElevations[n] = n == soilCount - 1 ? SliceLines.bottomY : sl.SoilElevations[n + 1];
				}
			}

			// Water is clamped to the ground top. Where the water has no surface at x, it is put
			// at bottomY, leaving no water in that profile.
			var y = Mathf.Min(Water.GetY(x), sl.Top.y);		// Water surface

			if (double.IsNegativeInfinity(y))
            {
                y = SliceLines.bottomY;
            }

			sl.WaterElevation = y;

			if (prevY.IsNotEmpty())
			{
				// Angle in degrees from the rise since the previous line over dx; its squared
				// cosine is stored with it.
				sl.WaterSurfaceAngle = RMath.ATanDeg(y - prevY, SliceLines.dx);
				sl.Cos2WaterSurfaceAngle = sl.WaterSurfaceAngle.CosDeg().Sqr();
			}

			prevY = y;
		}

        // Slice values are midpoints of adjacent lines, so the last line gets none. For example,
        // elevations 4.0 and 4.2 give 4.1.
        for (int i = 0; i < SliceLines.Count - 1; i ++ )
        {
            var sl = SliceLines[i];
            var slp1 = SliceLines[i + 1];

            sl.SliceSoilElevations = new float[soilCount];
            for (int j = 0; j < soilCount; j++)
            {
                sl.SliceSoilElevations[j] = (sl.SoilElevations[j] + slp1.SoilElevations[j]) / 2.0f;
            }

            sl.SliceTop = (sl.Top + slp1.Top) / 2.0f;

            sl.SliceWaterElevation = (sl.WaterElevation + slp1.WaterElevation) / 2.0f;
        }

        SliceLines.topPnts = new V2s(SliceLines.Select(a => a.Top).ToArray());
		SliceLines.topY = SliceLines.Max(a => a.Top.y);

		// Needs a second line: the first line's angle is copied from it, and the water and soil
		// meshes are built only in this case.
		if (SliceLines.Count > 1)
		{
			SliceLines[0].WaterSurfaceAngle = SliceLines[1].WaterSurfaceAngle;
			SliceLines[0].Cos2WaterSurfaceAngle = SliceLines[1].Cos2WaterSurfaceAngle;

			Water.CalcWaterMesh();

            Soils.Settings.CalcSoilMeshes();
		}

		// Setup up wPoly on SliceLines and create surfacePointList for SliceLines

		var surfacePl = new List<V2>();

		for (int i = 0; i < SliceLines.Count - 1; i ++ )
		{
			var sl = SliceLines[i];
			var Top = sl.SliceTop.y;

            //Q value...
            V2 Q = Surcharge.GetQ(sl.SliceTop.x);
            // Surcharge per slice is the y of GetQ at the slice midpoint times the slice width dx.
            sl.Q = Q.y * SliceLines.dx;

			// wPoly pairs an elevation (x) with the cumulative soil weight above it (y), starting
			// at zero at the slice top. Each layer adds its GammaS.w times dx times its thickness
			// below the current top, and the last layer extends to minY - 100. Example: top 10,
			// next layer at 7, GammaS.w 18 and dx 0.1 give the point (7, 5.4).
			V2s wPl = new V2s();
			
			var weight = 0.0f;
			wPl.Add(new V2(Top, weight));

			for (int j = 0; j < soilCount; j++)
			{
				var layerBottom = j < soilCount - 1 ? sl.SliceSoilElevations[j + 1] : SliceLines.minY - 100.0f;
				if (layerBottom < Top)
				{
					float amount = Soils.Settings.Soil(j).GammaS.w * SliceLines.dx * (Top - layerBottom);
					weight += amount;

					// A point is added only when it lies below the previous one, so a
					// zero-thickness layer adds no repeated elevation.
					if (layerBottom < wPl[wPl.Count - 1].x)
					{
						wPl.Add(new V2(layerBottom, weight));
					}
				}
				Top = layerBottom;
			}

			// Reversed so the polyline runs from the deepest elevation up to the slice top.
			wPl.Reverse();
			sl.wPoly = wPl.ToArray();

			// Only lines with a slice after them are appended, so the last line's top is not in
			// surfacePs.
			surfacePl.AppendToPolyline(sl.Top);
		}

		SliceLines.surfacePs = surfacePl.ToArray();


		// CalcTForces runs only once the slice geometry, weights and surfacePs are all set.
		Supports.CalcTForces();

		if (calcBishop)
		{
			Bishop.OnSliceLinesChanged();
		}

		//CalcAxis generates garbage, but must be done here after everything is calculated--otherwise, the initial
		//calculations are incorrect.
		CalcAxis();

        //Load Surcharge Arrows
        Surcharge.BuildSurchargeArrows();

        //Issue call for terrain size change
        if (Scene != null) { Scene.remapTerrain = true; }
	}

	/// <summary>
	/// Skipped while loading, starting or unselected. World bounds span the slice lines from
	/// bottomY to topY at z -0.2, and the view bounds are those times U.m.
	/// </summary>
	public override void CalcAxis()
	{
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected()) return;
		
		Axes.minw = new V3 (SliceLines.x0, SliceLines.bottomY, -0.2F); //Set it behind everything
		Axes.maxw = new V3 (SliceLines.x1, SliceLines.topY, -0.2F);

		var den = U.m;
		Axes.minv = Axes.minw * den;
		Axes.maxv = Axes.maxw * den;
		Axes.minv *= 1.0f - V3.ZAxis;

		Axes.xTitle = "Length";
		Axes.xUnit = "m";
		Axes.yTitle = "Height";
		Axes.yUnit = "m";
		Axes.Calc_XYAxis (this);
	}

	/// <summary>
	/// Axis bounds depend on U.m, so they are rebuilt after the base conversion.
	/// </summary>
	public override void ConvertToSI()
	{
		base.ConvertToSI ();
		CalcAxis ();
	}

	public override void ConvertToUS()
	{
		base.ConvertToUS ();
		CalcAxis ();
	}

	public override void StartGui()
	{
		base.StartGui();
		Scene.CenterDrawing();
	}

	/// <summary>
	/// When selected and no slice lines exist, builds them without Bishop, centers the view and
	/// sets the axes; this is skipped while the package loads. The water mark material is
	/// reassigned on every call for the ArmorMax design tool package.
	/// </summary>
	public override void UpdateGui()
	{
		base.UpdateGui ();

		if (IsNotSelected()) return;

		if (SliceLines.Count == 0 && !RPackage.IsLoading)
		{
			CalcSliceLines(false);
			Scene.CenterDrawing();
			CalcAxis();
		}

        //Water Mark
        if (waterMark != null && RTab.Pkg.Package == ERPackage.ArmorMax_Design_Tool)
        {
            PlaneScreen.GetComponent<Renderer>().material = waterMark;
        }
	}

	/// <summary>
	/// Outside 3D mode, each child component's object follows the selection and the terrain is
	/// hidden on select. In 3D mode, selecting only shows the terrain, and deselecting changes
	/// nothing here.
	/// </summary>
	public override void SelectionChanged (bool selected)
	{
		if (tabMode != ERTabMode._3D)
		{
			// USnap specific 2D AND 3D display 
			if (selected) 
			{
				Scene.CenterDrawing();
				RTab.Pkg.terrain.gameObject.Active(false);
			}

			PlaneScreen.Active (selected);
			PlaneScreenBack.Active (selected);
			PlaneFloor.Active (selected);
			Slope.gameObject.Active (selected);
			// On select, BigHolePass is shown only if the image list yields a non-empty string; on
			// deselect it is always hidden.
			if (Slope != null && Slope.ImageList != null && Slope.BigHolePass != null) {//<--Can't calc imagePoly/Data for big images
				if (!selected || Slope.ImageList.GetVString().IsNotEmpty()) {
					Slope.BigHolePass.gameObject.Active (selected);
				}
			}
			Soils.gameObject.Active (selected);
			Water.gameObject.Active (selected);
			Supports.gameObject.Active (selected);
			Scene.gameObject.Active (selected);
			Bishop.gameObject.Active (selected);
			// The tetra mesh is visible only while Bishop's plot is on and Bishop is selected,
			// whatever this tab's selection.
			if (Bishop.Elements != null && Bishop.Elements.tetraMesh != null) {
				Bishop.Elements.tetraMesh.Active (Bishop.ShowPlot && Bishop.IsSelected ());
			}
			Surcharge.gameObject.Active (selected);
			SoilNails.Bars.gameObject.Active (selected);
			// Tubes are shown only for the LSnap and USnap packages and are hidden otherwise.
			if (RPackage.This.Package == ERPackage.LSnap || RPackage.This.Package == ERPackage.USnap) {
				SoilNails.Tubes.gameObject.Active (selected);
			} else {
				SoilNails.Tubes.gameObject.Active (false);
			}
			Facings.gameObject.Active (selected);
			Seismics.gameObject.Active (selected);
			Report.gameObject.Active (selected);
			Axes.gameObject.Active (selected);
			if (selected) {
				CalcAxis ();
			}
		}
		else if(selected){
			RTab.Pkg.terrain.gameObject.Active(true);
		}

		base.SelectionChanged (selected);
	}

	public RSurface surface 
	{ 
		get { return RTab.Pkg.surface; } 
	}

	/// <summary>
	/// OnDestroy is called before the base handles the file. Clearing SliceLines afterwards makes
	/// the next UpdateGui rebuild them.
	/// </summary>
	public override void DownloadFile_Callback(string filename, byte[] bytes) 
	{
		OnDestroy ();
		base.DownloadFile_Callback (filename, bytes);
		SliceLines.Clear ();
	}

    /// <summary>
    /// Same sequence as a download, and it also resets selectedTabI to 0.
    /// </summary>
    public override void Load()
	{
        OnDestroy();
		base.Load();
		SliceLines.Clear();
		selectedTabI = 0;
    }

    /// <summary>
    /// These views filter Supports.tabs by type each time they are enumerated, and the _Active
    /// variants also require isWallActive. Walls_All includes every tab derived from
    /// USnap_WallBase.
    /// </summary>
    public IEnumerable<USnap_SnWall> snWalls_All
    {
        get { return Supports.tabs.Where(a => a is USnap_SnWall).Select(a => (USnap_SnWall)a); }
    }

    public IEnumerable<USnap_SnWall> snWalls_Active
    {
        get { return Supports.tabs.Where(a => a is USnap_SnWall && ((USnap_SnWall)a).isWallActive).Select(a => (USnap_SnWall)a); }
    }

    public IEnumerable<USnap_Flex> flexWalls_All
    {
        get { return Supports.tabs.Where(a => a is USnap_Flex).Select(a => (USnap_Flex)a); }
    }

    public IEnumerable<USnap_Flex> flexWalls_Active
    {
        get { return Supports.tabs.Where(a => a is USnap_Flex && ((USnap_Flex)a).isWallActive).Select(a => (USnap_Flex)a); }
    }

    public IEnumerable<USnap_ArmorMax> ArmorMax_Supports_All
    {
        get { return Supports.tabs.Where(a => a is USnap_ArmorMax).Select(a => (USnap_ArmorMax)a); }
    }

    public IEnumerable<USnap_ArmorMax> ArmorMax_Supports_Active
    {
        get { return Supports.tabs.Where(a => a is USnap_ArmorMax && ((USnap_ArmorMax)a).isWallActive).Select(a => (USnap_ArmorMax)a); }
    }

    public IEnumerable<USnap_WallBase> Walls_All
    {
        get { return Supports.tabs.Where(a => a is USnap_WallBase).Select(a => (USnap_WallBase)a); }
    }

    public IEnumerable<USnap_WallBase> Walls_Active
    {
        get { return Supports.tabs.Where(a => a is USnap_WallBase && ((USnap_WallBase)a).isWallActive).Select(a => (USnap_WallBase)a); }
    }

    /// <summary>
    /// No-op when the mode is unchanged or when selected is false, so tabMode changes only on a
    /// selected call. Every mode other than _2D is handled as 3D.
    /// </summary>
    public void SetTabMode(ERTabMode rTabMode, bool selected)
	{
		if (tabMode == rTabMode) return;

		if (selected)
		{
			tabMode = rTabMode;

			var is2D = tabMode == ERTabMode._2D;
			var is3D = !is2D;

			if (is2D)
			{
				Scene.CenterDrawing();
			}
			if (RTab.Pkg.terrain != null)
			{
				RTab.Pkg.terrain.gameObject.Active(is3D);
			}
            // For these three packages, terrain2 and the daylight water stay hidden in both modes;
            // for other packages they follow 3D.
            if (RTab.Pkg.Package == ERPackage.SNAP_2 || RTab.Pkg.Package == ERPackage.LSnap || RTab.Pkg.Package == ERPackage.SNAP_2013)
            {
                if (RTab.Pkg.terrain2 != null)
                {
                    RTab.Pkg.terrain2.gameObject.Active(false);
                }
                if (RTab.Pkg.DaylightSimpleWater != null)
                {
                    RTab.Pkg.DaylightSimpleWater.Active(false);
                }
            }
            else
            {
                if (RTab.Pkg.terrain2 != null)
                {
                    RTab.Pkg.terrain2.gameObject.Active(is3D);
                }
                if (RTab.Pkg.DaylightSimpleWater != null)
                {
                    RTab.Pkg.DaylightSimpleWater.Active(is3D);
                }
            }

			// The 2D planes are toggled only while this tab is selected, and BigHolePass is shown
			// only with a non-empty image string.
			if (IsSelected()) {
				PlaneScreen.Active (is2D);
				PlaneScreenBack.Active (is2D);
				PlaneFloor.Active (is2D);
				PlaneBase.Active (is2D);
				Slope.Image.BigHolePass.Active (is2D && Slope.ImageList.GetVString().IsNotEmpty());
			}
		}
	}

	public void Set_2D (bool selected)
	{
		SetTabMode(ERTabMode._2D, selected);
	}

	public void Set_3D(bool selected)
	{
		SetTabMode(ERTabMode._3D, selected);
	}
}
