/*
 * Computes a Modified Bishop factor of safety for circular failures passing around a rockery wall
 * and shows the results as colored meshes. Calc starts a worker thread that builds surface and
 * soil profiles from the wall input, lays out slice lines, and tries a grid of circle centers over
 * a range of radii, solving each circle iteratively in CalcSafetyFactor. The worker keeps the
 * lowest factor and its circle, colors each center by its best factor, fills per-slice minimum
 * arrays into raw mesh data, and then raises build flags. UpdateGui, on the main thread, turns
 * those flags into meshes and line objects and destroys the previous ones. Runs are serialized by
 * calcLock and counted in calcRuns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using UnityEngine;

using LorriMex;

[RAtt(ERAtt.Name, "Bishop", ERAtt.Description, "Rockery Wall Modified Bishop global stability -- (internal failures through rockery excluded)")]
[System.Serializable]
public class Module_Rockery_Bishop : RTab
{
	#region Entry / Sub-Entrys
	bool showRanges = false;
	[RAtt(ERAtt.Name, "Auto", ERAtt.Description, "Automatically calculate ranges", ERAtt.Val, true, ERAtt.ShowIf, "showRanges", true)]
	public REntryBool AutoRange = new REntryBool();

	/// <summary>
	/// The worker resets this slider's min and max each run, from the left end of the slices to
	/// RockFrontTop.x. Its value w bounds the x of the first slice of a trial failure, and circles
	/// starting outside it are rejected.
	/// </summary>
	[RAtt(ERAtt.Name, "Lower", ERAtt.Description, "X-Range for allowable failure circle intersection with the downslope", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, "-6,0", ERAtt.MinMax, "-6, -6", "0, 0", ERAtt.SliderStyle, ERSliderStyle.Long, ERAtt.ReadOnly, "AutoRange", true, ERAtt.ShowIf, "showRanges", true)]
	public REntryV2 DownslopeRange = new REntryV2();

	/// <summary>
	/// Limits are reset each run, from WallBackTop.x to the right end of the slices. The value w
	/// bounds the x of the slice just before the last slice of a trial failure.
	/// </summary>
	[RAtt(ERAtt.Name, "Upper", ERAtt.Description, "X-Range for allowable failure circle intersection with the backslope", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.Val, "0,6", ERAtt.MinMax, "0, 0", "6, 6", ERAtt.SliderStyle, ERSliderStyle.Long, ERAtt.ReadOnly, "AutoRange", true, ERAtt.ShowIf, "showRanges", true)]
	public REntryV2 BackslopeRange = new REntryV2();

	/// <summary>
	/// Switches both the driving and resisting sums in CalcSafetyFactor to their seismic forms, and
	/// switches the limits used by Set_FoS_Checks. Toggling it starts a new Calc through
	/// ValueChanged.
	/// </summary>
	[RAtt(ERAtt.Name, "Seismic", ERAtt.Description, "Select to use seismic case, unselect for static case", ERAtt.Val, false)]
	public REntryBool UseSeismic = new REntryBool();

	/// <summary>
	/// Its value w sets the range that turns a factor into a texture u coordinate for the center
	/// grid, the per-slice mesh and the scale labels. The meshes change color only after a new
	/// Calc.
	/// </summary>
	[RAtt(ERAtt.Name, "Scale", ERAtt.Description, "Range for factor of safety color scale", ERAtt.Format, "0.0", ERAtt.Val, "0,5", ERAtt.MinMax, "0, 0", "10, 10", ERAtt.SliderStyle, ERSliderStyle.Long)]
	public REntryV2 fsColorScale = new REntryV2();

	/// <summary>
	/// Written by the worker, together with fs_radius and FoS, whenever a trial circle sets a new
	/// lowest factor.
	/// </summary>
	[RAtt(ERAtt.Name, "Center", ERAtt.Description, "Center of minimum factor of safety failure circle", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
	public REntryV2 fs_center = new REntryV2();

	[RAtt(ERAtt.Name, "Radius", ERAtt.Description, "Radius of minimum factor of safety failure circle", ERAtt.Unit, "m", ERAtt.Format, "0.0", ERAtt.ReadOnly)]
	public REntryFloat fs_radius = new REntryFloat();

	[RAtt(ERAtt.Name, "FoS", ERAtt.Description, "Minimum factor of safety", ERAtt.Format, "0.00", ERAtt.ReadOnly)]
	public REntryFloat FoS = new REntryFloat();
	#endregion
	#region Images + Slice Lines + Circles
	/// <summary>
	/// Shared work area: CalcSafetyFactor overwrites the failure and slice fields of every slice
	/// line for each trial circle, so those fields describe only the last circle tried.
	/// </summary>
	public RSliceLines SliceLines = new RSliceLines();
	/// <summary>
	/// Surface and soil profiles stored as x-to-y maps, replaced at the start of every run.
	/// </summary>
	public RMap surfaceMap = new RMap();
	public RMap soilMap = new RMap();
	/// <summary>
	/// Debug segments of the soil layers per slice, built every run but drawn only when
	/// showSliceLines is set.
	/// </summary>
	List<RLine> lines = new List<RLine>();
	/// <summary>
	/// Elements is the grid of trial circle centers. The previous grid goes to oldElements so that
	/// UpdateGui can destroy its mesh.
	/// </summary>
	public RElements Elements;
	public RElements oldElements;
	/// <summary>
	/// Blue outline segments of the current lowest circle. The previous run's list goes to
	/// oldCircles, and its objects are destroyed once the new ones are drawn.
	/// </summary>
	List<RLine> circles = new List<RLine>();
	List<RLine> oldCircles = new List<RLine>();
	#endregion
	#region Meshes + Images
	/// <summary>
	/// Adds each point to the map as input x with output y, in the order given.
	/// </summary>
	void SetMapPoint(RMap map, params V2[] ps)
	{ foreach(V2 p in ps) map.SetInput(p.x).WithOutput(p.y); }
	/// <summary>
	/// Grid spacing of circle centers and the step between trial radii, in metres.
	/// </summary>
	float spacing = 0.2f;
	public List<RText3D> texts = new List<RText3D>();
	Mesh fsMesh;
	public Mesh fsScaleMesh { get; set; }
	/// <summary>
	/// texts and fsScaleLines hold one entry per scale label, and UpdateScale destroys both with
	/// one index, so they must stay the same length.
	/// </summary>
	public List<GameObject> fsScaleLines = new List<GameObject>();
	#endregion

	#region Constructors + Background Calc Methods
	[RAtt(ERAtt.Name, "Calc", ERAtt.Description, "Calc Modified Bishop factor of safety for external stability")]
	public REntryMethod Method_Calc = new REntryMethod();
	public override void Calc()
	{
		// Without input geometry nothing starts and IsCalculating is left unchanged.
		if (Wall == null) return;
		// Run the calc using the multi-threaded method
		IsCalculating = true;
		// Runs on a background thread; results only mark build flags, and UpdateGui creates the
		// Unity meshes on the main thread, since Unity objects cannot be built from other threads.
		// One run at a time: the runs share SliceLines and Elements; IsCalculating stays set until the last one ends.
		Interlocked.Increment(ref calcRuns);
		// The catch also decrements the run count, so a run that throws does not leave
		// IsCalculating stuck true.
		new Thread(() => { lock (calcLock) try { Calc_Thread(); } catch (Exception e) { RBase.Write("Bishop ", e); IsCalculating = Interlocked.Decrement(ref calcRuns) > 0; } })
			{ IsBackground = true, Priority = System.Threading.ThreadPriority.Highest }.Start();
	}
	// Held by each run, and by a project load while it replaces the geometry the runs read.
	public readonly object calcLock = new object();
	/// <summary>
	/// Runs started but not yet finished: incremented in Calc before the thread starts, and
	/// decremented at the end of Calc_Thread or in its catch.
	/// </summary>
	int calcRuns;
	/// <summary>
	/// True while any run is queued or working. UpdateGui waits for it to fall before building
	/// meshes from the shared results.
	/// </summary>
	public bool IsCalculating { get; set; }
	/// <summary>
	/// Worker body, run under calcLock. The order matters: the maps feed SliceLines.Init, the slice
	/// span sets the range and radius limits, and the element grid must exist before the center
	/// sweep writes colors into Elements.uv.
	/// </summary>
	void Calc_Thread()
	{
		surfaceMap = new RMap();
		// Surface profile: the downslope corner, then six rock-top points at fractions 0, 0.2,
		// 0.4, 0.6, 0.8 and 1 of the way from RockFrontTop.x to RockBackTop.x, at 95, 98, 100, 98,
		// 97 and 95 percent of RockFrontTop.y. After those come a point just right of the wall
		// back top, the drain top and the road corner.
		SetMapPoint(surfaceMap,
			Wall.DownslopeCorner,
			Wall.RockFrontTop * new V2(1, 0.95f),
			Wall.RockFrontTop * new V2(1, 0.98f) + new V2((Wall.RockBackTop.x - Wall.RockFrontTop.x) * 0.2f, 0),
			Wall.RockFrontTop * new V2(1, 1) + new V2((Wall.RockBackTop.x - Wall.RockFrontTop.x) * 0.4f, 0),
			Wall.RockFrontTop * new V2(1, 0.98f) + new V2((Wall.RockBackTop.x - Wall.RockFrontTop.x) * 0.6f, 0),
			Wall.RockFrontTop * new V2(1, 0.97f) + new V2((Wall.RockBackTop.x - Wall.RockFrontTop.x) * 0.8f, 0),
			Wall.RockFrontTop * new V2(1, 0.95f) + new V2((Wall.RockBackTop.x - Wall.RockFrontTop.x) * 1, 0),
			Wall.WallBackTop + V2.XAxis * 0.01f,
			Wall.DrainTop,
			Wall.RoadCorner);
		soilMap = new RMap();
		// Soil profile starting just left of x = 0 at height Geometry.D, then running through the
		// wall front bottom, rock back bottom, drain back bottom, drain top and road corner.
		SetMapPoint(soilMap,
			new V2(-0.01f, Wall.Geometry.D),
			Wall.WallFrontBottom,
			Wall.RockBackBottom,
			Wall.DrainBackBottom,
			Wall.DrainTop,
			Wall.RoadCorner);


		// Slices are laid over x from -6 to 3 past RoadTop.x, using both profiles.
		SliceLines.Init(surfaceMap, soilMap, -6, Wall.RoadTop.x + 3);
		// Limits are recomputed from the geometry each run: the downslope range ends at the rock
		// front top, and the backslope range starts at the wall back top.
		DownslopeRange.min = new V2(SliceLines.x0);
		DownslopeRange.max = new V2(Wall.RockFrontTop.x);
		BackslopeRange.min = new V2(Wall.WallBackTop.x);
		BackslopeRange.max = new V2(SliceLines.x1);

		lines = new List<RLine>();
		// Red segments mark each step where the next soil elevation is lower. A green segment runs
		// from the last elevation down to y = -4.
		foreach(RSliceLine s in SliceLines)
		{
			float[] es = s.SoilElevations;
			for(int i = 0; i < es.Length-1; i++)
			{
				float e0 = es[i],
					e1 = es[i+1];

				if(e1 < e0)
					AddLine(s, e0, e1, Color.red);
				if(i == es.Length-2)
					AddLine(s, e1, -4, Color.green);
			}
		}

		// The center grid spans x from the left slice end to the road corner, and y from the wall
		// back top up to 8.
		V2 min = new V2(SliceLines.x0, Wall.WallBackTop.y),
			max = new V2(Wall.RoadCorner.x, 8);
		// Grid size per axis is round(extent / spacing) + 1. An extent of 10 by 5 gives 51 by 26
		// nodes.
		V2i size = ((max - min) / spacing).Round + 1;
		float[,] values = new float[size.x, size.y];
		values.SetValuesTo(10);

		oldElements = Elements;
		Elements = new RElements();
		Elements.SetMinMaxResolution(
			min.ToV3XY - 0.01f * V3.ZAxis,
			max.ToV3XY - 0.001f * V3.ZAxis,
			spacing);

		// One element per grid index, placed at that index's position.
		for(int i = 0; i < Elements.ElementN; i++)
		{
			AddNewElement(Elements.IndexToPosition(i));
		}
		Elements.BuildMesh2D();

		oldCircles = circles;
		circles = new List<RLine>();

		// 10 stands for "no circle found": it seeds the running minimum and every center's best
		// factor. Centers with no accepted circle keep 10 and are colored by that value.
		FoS.w = 10;
		foreach(RTetraElement e in Elements)
			e.Ball.v = 10;

		int N = 0;
		foreach(RTetraElement e in Elements)
		{
			// Trial radii for this center run from just past its distance to the rock front top up
			// to the smaller of its distances to the two surface ends.
			V2 c = e.Ball.Location.ToV2XY;
			V2 rs = GetRadiusRange(c);

			// Radii start one step above the minimum. With limits 3.05 and 4, the radii are 3.25,
			// 3.45, 3.65 and 3.85.
			for(float r = rs.x + spacing; r <= rs.y; r += spacing)
			{
				float fs; int low, high;

				// A false result means one of these: the circle fell outside the chosen ranges,
				// its base rose above the first soil boundary, it had no positive driving sum, or
				// it did not end at a positive factor. low and high are the first and last slice
				// lines of the failure.
				if(CalcSafetyFactor(c, r, out fs, out low, out high))
				{
					if(N < 10 || (FoS.w - fs) < 0.1f)
					{
						// New lowest factor: record the circle and rebuild its outline from
						// scratch.
						if(fs < FoS.w)
						{
							FoS.w = fs;
							fs_center.w = c;
							fs_radius.w = r;

							circles.Clear();
							// The outline has three parts. A chord joins the failure points of
							// each slice pair, and a radius line runs from the center to the first
							// failure point. At the last slice, if its failure point lies below
							// the top, a rise goes up to the ground top with a radius to that top;
							// otherwise a radius goes straight to the failure point.
							for(int i = low; i < high; i++)
							{
								RSliceLine a = SliceLines[i],
											b = SliceLines[i+1];
								RLine q = new RLine()
								{
									p0 = new V3(a.SliceFailure.x, a.SliceFailure.y, -0.2f),
									p1 = new V3(b.SliceFailure.x, b.SliceFailure.y, -0.2f),
									r = 0.06f,
									color = Color.blue,
								};
								circles.Add(q);
								if(i == low)
								{
									RLine q0 = new RLine()
									{
										p0 = new V3(c.x, c.y, -0.2f),
										p1 = new V3(a.SliceFailure.x, a.SliceFailure.y, -0.2f),
										r = 0.06f,
										color = Color.blue,
									};
									circles.Add(q0);
								}
								if(i == high - 1)
								{
									if(b.SliceFailure.y < b.SliceTop.y)
									{
										q = new RLine()
										{
											p0 = new V3(b.SliceFailure.x, b.SliceFailure.y, -0.2f),
											p1 = new V3(b.SliceTop.x, b.SliceTop.y, -0.2f),
											r = 0.06f,
											color = Color.blue,
										};
										circles.Add(q);
										q = new RLine()
										{
											p0 = new V3(c.x, c.y, -0.2f),
											p1 = new V3(b.SliceTop.x, b.SliceTop.y, -0.2f),
											r = 0.06f,
											color = Color.blue,
										};
										circles.Add(q);
									}
									else
									{
										q = new RLine()
										{
											p0 = new V3(c.x, c.y, -0.2f),
											p1 = new V3(b.SliceFailure.x, b.SliceFailure.y, -0.2f),
											r = 0.06f,
											color = Color.blue,
										};
										circles.Add(q);
									}
								}
							}
						}
						// The center keeps the lowest factor over all its radii; SetMin only
						// lowers the stored value.
						if(RMath.SetMin(ref e.Ball.v, fs))
						{ }
						// Each slice of the failure keeps per-depth minima, with k = Length -
						// floor(depth below Top.y / dx). With 20 bins, top at 5, failure at 3.9
						// and dx 0.2, the depth 1.1 floors to 5, so k is 15. Bins 15 and 16 then
						// take fs if it is lower.
						for(int i = low; i < high; i++)
						{
							RSliceLine s0 = SliceLines[i];
							float min_y = s0.SliceFailure.y;
							int k = s0.min_Fs.Length - RMathExtensions.Floor((s0.Top.y - min_y) / SliceLines.dx);
							k = RMath.Clamp(k, 0, s0.min_Fs.Length - 1);
							if(fs < s0.min_Fs[k])
								s0.min_Fs[k] = fs;
							if(k + 1 < s0.min_Fs.Length)
								if(fs < s0.min_Fs[k + 1])
									s0.min_Fs[k + 1] = fs;
						}

						N++;
					}
				}
			}

			// Color for the center: 1 minus the scale's normalized value, held within 0.01 to
			// 0.99, written into the grid's uv at this element's index.
			float fsv = e.Ball.v;
			float uvx = 1 - fsColorScale.w.GetNormal(fsv);
			uvx = RMath.Clamp(uvx, 0.01f, 0.99f);
			Elements.uv[e.Index] = new UnityEngine.Vector2(uvx, 0);
		}
		// Only a flag is set here; UpdateGui builds the grid's GameObject.
		Elements_BuildMesh2D = true;


		// One vertex per min_Fs bin across all slices, in slice order.
		int vertexN = SliceLines.Sum(a => a.min_Fs.Length);

		// Hands the current object to UpdateGui for destruction; a new one is built from the
		// arrays below.
		old_fsMeshObj = fsMeshObj;
		fsMesh_vertices = new Vector3[vertexN];
		for(int s = 0, i = 0; s < SliceLines.Count; s++)
		{
			RSliceLine sliceLine = SliceLines[s];
			int count = sliceLine.min_Fs.Length;

			for(int v = 0; v < count; v++)
			{
				// Each slice gives a vertical column at Top.x. Its last vertex is at Top.y, each
				// earlier one is dx lower, and all sit at z = -0.011.
				fsMesh_vertices[i] = new Vector3(sliceLine.Top.x, sliceLine.Top.y - (count - v - 1) * SliceLines.dx, -0.011f);
				i++;
			}
		}

		int triangleN = 0;
		for(int s = 0; s < SliceLines.Count-1; s++)
		{
			int countA = SliceLines[s].min_Fs.Length,
				countB = SliceLines[s+1].min_Fs.Length;
			// Between two columns, each shared step makes two triangles and each extra vertex of
			// the longer column makes one more. Columns of 5 and 3 give 2·2 + 2 = 6 triangles.
			triangleN += 2 * (RMath.Min(countA, countB) - 1) + Math.Abs(countA - countB);
		}

		fsMesh_triangles = new int[triangleN * 3];
		// n is the index of the first vertex of column s; column s+1 starts at n + countA.
		for(int s = 0, t = 0, n = 0; s < SliceLines.Count-1; s++)
		{
			int countA = SliceLines[s].min_Fs.Length,
				countB = SliceLines[s+1].min_Fs.Length,
				count = RMath.Min(countA, countB);

			for(int v = 0; v < count-1; v++)
			{
				// Two triangles per quad, formed by vertices v and v+1 of both columns.
				fsMesh_triangles[t * 3 + 0] = n + v;
				fsMesh_triangles[t * 3 + 1] = n + countA + v + 1;
				fsMesh_triangles[t * 3 + 2] = n + countA + v;
				t++;
				fsMesh_triangles[t * 3 + 0] = n + v;
				fsMesh_triangles[t * 3 + 1] = n + v + 1;
				fsMesh_triangles[t * 3 + 2] = n + countA + v + 1;
				t++;
			}

			// When column A is longer, its vertices from index countB-1 upward fan to the last
			// vertex of column B, one triangle per consecutive pair.
			for(int v = 0; v < countA - countB; v++)
			{
				fsMesh_triangles[t * 3 + 0] = n + countA + countB - 1;
				fsMesh_triangles[t * 3 + 2] = n + countB + v;
				fsMesh_triangles[t * 3 + 1] = n + countB + v - 1;
				t++;
			}

			// Likewise, when B is longer, B's vertices from index countA-1 upward fan to the last
			// vertex of column A.
			for(int v = 0; v < countB - countA; v++)
			{
				fsMesh_triangles[t * 3 + 0] = n + countA - 1;
				fsMesh_triangles[t * 3 + 2] = n + countA + count + v - 1;
				fsMesh_triangles[t * 3 + 1] = n + countA + count + v;
				t++;
			}

			n += countA;
		}

		// uv follows the same vertex order as fsMesh_vertices, colored from each bin's minimum
		// factor.
		fsMesh_uv = new UnityEngine.Vector2[vertexN];
		for(int s = 0, i = 0; s < SliceLines.Count; s++)
		{
			RSliceLine sliceLine = SliceLines[s];

			for(int v = 0; v < sliceLine.min_Fs.Length; v++)
			{
				float fsv = SliceLines[s].min_Fs[v];
				float uvx = 1 - fsColorScale.w.GetNormal(fsv);
				uvx = RMath.Clamp(uvx, 0.01f, 0.99f);
				fsMesh_uv[i] = new Vector2(uvx, 0);
				i++;
			}
		}

		fsMeshObj_BuildMesh2D = true;

		// Updates the FoS description on this worker thread.
		Set_FoS_Checks();

		// The decrement comes last, so UpdateGui sees IsCalculating fall only after every result
		// is written.
		IsCalculating = Interlocked.Decrement(ref calcRuns) > 0;
	}

	/// <summary>
	/// Rewrites the FoS description from OriginalDescription with a status prefix, so repeated
	/// calls do not stack text. Seismic runs need 1.1. Static runs give an error below 1.3, a
	/// warning from 1.3 to below 1.5, and OK at 1.5 or more. If no circle was accepted, FoS.w is
	/// still 10 and the check reads OK.
	/// </summary>
	public void Set_FoS_Checks()
	{

		if(UseSeismic)
		{
			if(FoS.w < 1.1)
			{
				FoS.Description = "[Error] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.1 should be used for seismic conditions (p 75).";
			}
			else
			{
				FoS.Description = "[Check] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.1 should be used for seismic conditions (p 75), OK.";
			}
		}
		else
		{
			if(FoS.w < 1.3)
			{
				FoS.Description = "[Error] " + FoS.OriginalDescription + ", Factor of safety below minimum of 1.3, unacceptable even for highway projects (p 70).";
			}
			else if(FoS.w < 1.5)
			{
				FoS.Description = "[Warning] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.5 is typically considered, except 1.3 may be acceptable for highway projects (p 70).";
			}
			else
			{
				FoS.Description = "[Check] " + FoS.OriginalDescription + ", A minimum factor of safety of 1.5 is typically considered (p 70), OK.";
			}
		}


	}
	#endregion
	#region UpdateGui
	/// <summary>
	/// Main-thread side of the calculation: draws slice lines when enabled, destroys replaced
	/// meshes, builds new meshes from flagged worker results, and tracks mouse clicks.
	/// </summary>
	public override void UpdateGui()
	{
		base.UpdateGui();

		// The camera rotator is turned off while this tab is selected; this method does not turn
		// it back on.
		if(IsSelected())
			RPackage.This.cameraRotator.enabled = false;

		if(showSliceLines)
		foreach(RLine line in lines)
		{
			// DrawLine is passed the line's current object, and the returned object is stored back
			// on the line.
			line.gameObject = Pkg.DrawLine(line.gameObject, transform, line.p0, line.p1, line.r, line.color, 0);
			line.gameObject.Active(IsSelected());
		}

		// Destroys the grid mesh that a run replaced; oldElements is cleared so the mesh is
		// destroyed only once.
		if(oldElements != null && oldElements.tetraMesh != null)
		{
			GameObject.Destroy(oldElements.tetraMesh);
			oldElements = null;
		}

		// Built once no run is left, so a queued run never refills the lists being drawn.
		if(Elements_BuildMesh2D && !IsCalculating)
		{
			Elements.BuildMesh2D_GameObject(transform, palette, true);

			Elements.tetraMesh.Active(IsSelected());

			Elements_BuildMesh2D = false;
		}

		// The old result object is destroyed as soon as a run hands it over, so no result mesh
		// shows until the new one is built.
		if(old_fsMeshObj != null)
		{
			GameObject.Destroy(old_fsMeshObj);
			old_fsMeshObj = null;
		}

		if(fsMeshObj_BuildMesh2D && !IsCalculating)
		{
			// Vertices are assigned before triangles, because Unity rejects triangle indices
			// beyond the current vertex array.
			fsMesh = new Mesh();
			fsMesh.vertices = fsMesh_vertices;
			fsMesh.RecalculateBounds();
			fsMesh.triangles = fsMesh_triangles;
			fsMesh.uv = fsMesh_uv;
			fsMeshObj = Rockery.CreateMeshObj(fsMesh, palette, "Min_fs Mesh", transform);
			fsMeshObj.Active(IsSelected());

			// Previous outline objects are destroyed only here, so the old circle stays visible
			// until the new one is drawn.
			foreach(RLine line in oldCircles)
				if(line.gameObject != null)
					GameObject.Destroy(line.gameObject);
			oldCircles.Clear();
			
			foreach(RLine line in circles)
			{
				line.gameObject = Pkg.DrawLine(line.gameObject, transform, line.p0, line.p1, line.r, line.color, 0);
				line.gameObject.Active(IsSelected());
			}

			fsMeshObj_BuildMesh2D = false;
		}




		Event e = Pkg.currentEvent;
		if(e != null)
		{
			// leftMouseClick is true only on the update where the left button goes from up to
			// down; leftMouse0 remembers the last state.
			leftMouseClick = LeftMouse() && !leftMouse0;
			leftMouse0 = LeftMouse();

			// Picking needs no active GUI control, a mouse button held, and the P key held. The
			// ray tests only layer 0.
			if(GUIUtility.hotControl == 0 && (LeftMouse() || RightMouse()))
			{
				if(Input.GetKey(KeyCode.P))
				{
					Vector2 mp = e.mousePosition;
					Camera cam = Pkg.mainCamera.GetComponent<Camera>();
					mp.y = cam.pixelHeight - mp.y;
					Ray ray = cam.ScreenPointToRay(mp);
					RaycastHit hit;
					if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 0))
					{
						bool emp = false;
						if(leftMouseClick)
						{
							emp = true;
							leftMouseDrag = true;
						}
						else if(LeftMouse() && leftMouseDrag)
							emp = true;
						if(emp)
						{
						}
					}
				}
			}
			// Releasing the left button ends any drag.
			if(!LeftMouse()) leftMouseDrag = false;

		}
	}
	bool leftMouseDrag = false,
			leftMouseClick = false,
			leftMouse0 = false;
	#endregion

	#region Internal Methods
	GameObject old_fsMeshObj;
	GameObject fsMeshObj;
	GameObject Point;
	/// <summary>
	/// Set by the worker when raw data is ready, and cleared by UpdateGui after it builds the
	/// matching object.
	/// </summary>
	bool Elements_BuildMesh2D,
		fsMeshObj_BuildMesh2D;
	/// <summary>
	/// Raw mesh arrays filled by the worker and read by UpdateGui; each run replaces them with new
	/// arrays.
	/// </summary>
	Vector2[] fsMesh_uv;
	Vector3[] fsMesh_vertices;
	int[] fsMesh_triangles;
	public Material palette;
	bool showSliceLines = false;
	/// <summary>
	/// Adds a vertical debug segment at the slice's x, from e0 to e1, at z = -0.2.
	/// </summary>
	public void AddLine(RSliceLine s, float e0, float e1, Color color)
	{
		RLine line = new RLine()
		{
			p0 = new V3(s.Top.x, e0, -0.2f),
			p1 = new V3(s.Top.x, e1, -0.2f),
			r = 0.04f,
			color = color,
		};
		lines.Add(line);
	}
	/// <summary>
	/// Lower intersection of the circle with the vertical line at x, or positive infinity when the
	/// line misses or only touches the circle. Center (0, 10), radius 5 and x = 3 give 10 - 4 = 6.
	/// </summary>
	public float GetFailureRadiusY(V2 center, float radius, float x)
	{
		float r2 = (radius * radius);
		float dx2 = RMath.Sqr(x - center.x);
		if(r2 > dx2)
			return center.y - RMath.Sqrt(r2 - dx2);
		else
			return float.PositiveInfinity;
	}
	/// <summary>
	/// Intersection of the circle with the horizontal line at y, on the same side of the center as
	/// x, or positive infinity when the line misses. Center (0, 0), radius 5, y = 3 and x = 1 give
	/// 4.
	/// </summary>
	public float GetFailureRadiusX(V2 center, float radius, float x, float y)
	{
		float r2 = (radius * radius);
		float dy2 = RMath.Sqr(center.y - y);
		if(r2 > dy2)
		{
			float dx = RMath.Sqrt(r2 - dy2);
			if(x > center.x)
				return center.x + dx;
			else
				return center.x - dx;
		}
		else
		{ return float.PositiveInfinity; }
	}
	/// <summary>
	/// Solves |p1 + t·d - sc|² = r² for t, with a = 2·d·(p1 - sc) and b = |p1 - sc|² - r², and
	/// keeps roots with t in 0..1. A zero-length segment or a miss returns 0, and a single hit is
	/// always moved into q1. Segment (0,0)-(10,0) with center (5,0) and r 3 gives det 3600 and t =
	/// 0.8 and 0.2, so the hits are (8,0) and (2,0) and the result is 2.
	/// </summary>
	public int LineSegment_Circle_Intersection(
		V2 p1, V2 p2, V2 sc, float r,
		out V2 q1, out V2 q2)
	{
		q1 = q2 = V2.Empty;

		V2 d = p2 - p1;
		float dr2 = d.Mag2;
		float p = 2.0f;
		V2 D = d * (p1 - sc);
		var a = p * D.SumXY;
		var b = (sc.Mag2 + p1.Mag2) - (2 * sc.Dot(p1)) - (r * r);

		var det = a * a - 4 * dr2 * b;
		if(RMath.Abs(dr2) < float.Epsilon || det < 0)
			return 0;

		var sqrtDet = RMath.Sqrt(det);
		var twoDr2 = dr2 + dr2;
		var t1 = (-a + sqrtDet) / (twoDr2);
		var t2 = (-a - sqrtDet) / (twoDr2);


		int r_ = 0;

		if(t1 >= 0 && t1 <= 1)
		{
			q1 = p1 + t1 * d;
			r_++;
		}
		if(t2 >= 0 && t2 <= 1)
		{
			q2 = p1 + t2 * d;
			r_++;
		}
		if(r_ == 1 && q1.IsEmpty)
			RBase.Swap(ref q1, ref q2);

		return r_;
	}
	/// <summary>
	/// Copies the slice line's soil elevations, top and failure point into the per-trial slice
	/// fields. SliceSoilElevations must be at least as long as SoilElevations.
	/// </summary>
	static void SetSliceParameters(RSliceLine sliceLine0)
	{
		for(int i = 0; i < sliceLine0.SoilElevations.Length; i++)
		{
			sliceLine0.SliceSoilElevations[i] = sliceLine0.SoilElevations[i];
		}
		sliceLine0.SliceTop = sliceLine0.Top;
		sliceLine0.SliceFailure = sliceLine0.Failure;
	}
	/// <summary>
	/// Evaluates one trial circle with center o and radius r. It clips the circle to one continuous
	/// arc through the ground, finds the first and last slice lines it cuts, and checks them
	/// against the ranges. It then sums driving and resisting terms per slice and iterates the
	/// Bishop factor.
	/// </summary>
	bool CalcSafetyFactor(V2 o, float r, out float fs, out int sliceLineI0, out int sliceLineI1)
	{
		// Initialize slice line failure lines
		fs = 5;
		sliceLineI0 = 0;
		sliceLineI1 = SliceLines.Count - 1;
		for(int i = 0; i < SliceLines.Count; i++)
		{
			RSliceLine sliceLine = SliceLines[i];
			// The failure point is the circle's lower crossing at each slice's x. Slices the
			// circle misses get their top instead, which marks no failure there.
			sliceLine.Failure = new V2(sliceLine.Top.x, GetFailureRadiusY(o, r, sliceLine.Top.x));
			if(float.IsPositiveInfinity(sliceLine.Failure.y))
			{
				sliceLine.Failure.y = sliceLine.Top.y;
			}
		}
		// Right of the rock front top, the first slice where the circle rises above ground ends
		// the arc, and every slice after it is set to its top. The next loop does the same going
		// left.
		bool valid = true;
		for(int i = 0; i < SliceLines.Count; i++)
		{
			RSliceLine sliceLine = SliceLines[i];
			if(valid)
				if(sliceLine.Top.x >= Wall.RockFrontTop.x)
					if(sliceLine.Failure.y > sliceLine.Top.y)
						valid = false;
			if(!valid)
				sliceLine.Failure.y = sliceLine.Top.y;
		}
		valid = true;
		for(int i = SliceLines.Count - 1; i >= 0; i--)
		{
			RSliceLine sliceLine = SliceLines[i];
			if(valid)
				if(sliceLine.Top.x <= Wall.RockFrontTop.x)
					if(sliceLine.Failure.y > sliceLine.Top.y)
						valid = false;
			if(!valid)
				sliceLine.Failure.y = sliceLine.Top.y;
		}

		// A slice is valid when its failure point lies below its top. A slice at or above ground
		// is still valid when the circle crosses the ground between its top and a neighbour's top
		// that is below ground; that crossing becomes its failure point. The last slice line is
		// never marked valid here.
		for(int i = 0; i < SliceLines.Count; i++)
		{
			SliceLines[i].IsValid = false;
		}
		for(int i = 0; i < SliceLines.Count - 1; i++)
		{
			RSliceLine s0 = SliceLines[i];
			if(s0.Failure.y < s0.Top.y)
			{
				// if s0 is fine, s1 is fine
				s0.IsValid = true;
				SetSliceParameters(s0);
			}
			else
			{
				s0.IsValid = false;
				RSliceLine s1 = SliceLines[i + 1];
				if(s1.Failure.y < s1.Top.y)
				{
					// if s0 is not fine, but s1 is
					V2 q1, q2;
					int res = LineSegment_Circle_Intersection(s0.Top, s1.Top, o, r, out q1, out q2);
					// should only get 1 intersect point out of the 2 possible
					// -- as one side has to be above the rock line
					if(res == 1)
					{
						s0.IsValid = true;
						s0.SliceFailure = s0.Failure = q1;
					}
				}
				else if(i > 0)
				{
					// if s0 is not fine, and s1 is not fine
					s1 = SliceLines[i - 1];
					if(s1.Failure.y < s1.Top.y)
					{
						V2 q1, q2;
						int res = LineSegment_Circle_Intersection(s0.Top, s1.Top, o, r, out q1, out q2);
						if(res == 1)
						{
							s0.IsValid = true;
							s0.SliceFailure = s0.Failure = q1;
						}
					}
				}
			}
		}
		// enclose the first and last valid slices
		for(int i = 0; i < SliceLines.Count - 1; i++)
		{
			RSliceLine s0 = SliceLines[i],
						s1 = SliceLines[i + 1];
			// The first valid slice after an invalid one becomes I0, and the last valid slice
			// before an invalid one becomes I1. With several such changes the rightmost ones win;
			// with none, the ends 0 and Count - 1 stay.
			if(!s0.IsValid && s1.IsValid)
				sliceLineI0 = i + 1;
			if(s0.IsValid && !s1.IsValid)
				sliceLineI1 = i;
		}
		// The failure's right end, the slice before I1, must lie inside BackslopeRange.w, and its
		// left end inside DownslopeRange.w, or the circle is rejected.
		if(SliceLines[sliceLineI1 - 1].SliceTop.x < BackslopeRange.w.x
			|| SliceLines[sliceLineI1 - 1].SliceTop.x > BackslopeRange.w.y)
			return false;
		if(SliceLines[sliceLineI0].SliceTop.x < DownslopeRange.w.x
			|| SliceLines[sliceLineI0].SliceTop.x > DownslopeRange.w.y)
			return false;


		// WR sums the driving terms over slices I0 to I1 - 1.
		float WR = 0;
		for(int i = sliceLineI0; i < sliceLineI1; i++)
		{
			RSliceLine slice0 = SliceLines[i],
						slice1 = SliceLines[i + 1];

			// Mean top and failure heights of the slice between line i and line i + 1.
			float tY = (slice0.SliceTop.y + slice1.SliceTop.y) / 2;
			float fY = (slice0.SliceFailure.y + slice1.SliceFailure.y) / 2;

			slice0.SliceDx = slice1.SliceFailure.x - slice0.SliceFailure.x;
			slice0.SliceTopZ = tY;
			slice0.SliceFailureZ = fY;

			float W = 0;

			// A failure point above the first soil boundary at the slice's left line rejects the
			// circle.
			if(slice0.SliceFailure.y > slice0.SliceSoilElevations[1])
				return false;

			// Weight comes in two layers. Rock (GammaR) runs from the mean top down to the mean
			// first boundary, or to the failure height if that is higher. Soil (GammaS) then runs
			// down to the failure height, and the loop ends once tY reaches fY. Top 5, boundary 3,
			// failure 1, width 0.5, GammaR 20 and GammaS 18 give 20 + 18 = 38.
			for(int j = 0; tY > fY && j < slice0.SliceSoilElevations.Length; j++)
			{
				float y1a;

				if(j == 0)
					y1a = (slice0.SliceSoilElevations[1] + slice1.SliceSoilElevations[1]) / 2;
				else
					y1a = fY;

				y1a = Math.Max(fY, y1a);
				if(tY > y1a)
				{
					float gamma;

					if(j == 0)
						gamma = (float)Wall.Geometry.GammaR;
					else
						gamma = (float)Wall.Soil.GammaS;

					W += gamma * slice0.SliceDx * Math.Abs(tY - y1a);
				}

				tY = Math.Min(y1a, tY);
			}

			// surface load Q within slice, none outside the road strip
			slice0.Q = 0;
			if(Wall.Geometry.qs > 0)
			{
				float w1 = Wall.RoadCorner.x,
					w0 = Wall.RoadTop.x;
				float x0 = slice0.SliceFailure.x,
					x1 = slice1.SliceFailure.x;

				// Surface load acts only over the part of the slice inside the road strip between
				// RoadCorner.x and RoadTop.x: a slice across an end of the strip takes the loaded
				// share of its width, so that times dx below the load is qs times the loaded length.
				if(x0 < w1 && x1 > w1 || x0 < w0 && x1 > w0)
					slice0.Q = (Math.Min(x1, w0) - Math.Max(x0, w1)) / slice0.SliceDx * (float)Wall.Geometry.qs;
				else if(x0 >= w1 && x1 <= w0)
					slice0.Q = (float)Wall.Geometry.qs;
			}
			// A slice from 1.8 to 2.3 with the strip starting at 2 and qs 10 gets 0.3 / 0.5 · 10 =
			// 6 above, then 6 · 0.5 = 3 here.
			if(slice0.Q != 0)
			slice0.Q *= slice0.SliceDx;

			slice0.SliceWeight = W;
			slice0.SliceWidth = slice1.SliceTop.x - slice0.SliceTop.x;
			slice0.MidTop = (slice0.SliceTop + slice1.SliceTop) / 2f;
			slice0.MidFailure = (slice0.SliceFailure + slice1.SliceFailure) / 2f;
			// Base angle from the rise of the failure points over the slice width; its sine and
			// cosine are stored for the sums below.
			slice0.SliceFailureAngle = RMath.ATanDeg(slice1.SliceFailure.y - slice0.SliceFailure.y, slice0.SliceWidth);
			slice0.SliceFailureAngleSin = RMath.SinDeg(slice0.SliceFailureAngle);
			slice0.SliceFailureAngleCos = RMath.CosDeg(slice0.SliceFailureAngle);

		}
		for(int i = sliceLineI0; i < sliceLineI1; i++)
		{
			RSliceLine s = SliceLines[i];
			float W = s.SliceWeight;
			float T = s.Q;
			float sinA = s.SliceFailureAngleSin;
			// Seismic driving reduces the vertical load by Kv and adds the horizontal force W·Kh,
			// acting at half the slice height above its base. r·cos(angle) is the vertical
			// distance from the center to the base, so cos(angle) - R/r is the distance to mid
			// height divided by r.
			if(UseSeismic)
			{
				float Kh = (float)Rockery.Input.Seismics.Kh;
				float Kv = (float)Rockery.Input.Seismics.Kv;

				float R = (s.MidTop.y - s.MidFailure.y) / 2;
				float leverArm = RMath.CosDeg(s.SliceFailureAngle) - (R / r);
				float seismicFailure = (W * (1 - Kv) + T) * sinA + (W * Kh * leverArm);
				WR += seismicFailure;
			}
			else
			{
				float staticFailure = (W + T) * sinA;
				WR += staticFailure;
			}
		}

		// A circle with no positive driving sum is rejected, which also keeps WR nonzero for the
		// division below.
		if(WR <= 0)
			return false;

		// Numerator per slice: c·dx plus tanφ times the normal load less the pore term u·dx. In
		// the seismic case the weight is reduced by Kv. It does not depend on fs, so it is
		// computed once.
		for(int i = sliceLineI0; i < sliceLineI1; i++)
		{
			RSliceLine s = SliceLines[i];

			float c = (float)Wall.Soil.C;
			float dx = s.SliceDx;
			float W = s.SliceWeight;
			float T = s.Q;
			float ta = Wall.tanPhi;
			float yu = s.u;
			if(UseSeismic)
			{
				float Kv = (float)Rockery.Input.Seismics.Kv;
				s.TopResist = (c * dx) + ((W * (1 - Kv) + T - yu * dx) * ta);
			}
			else
			{
				s.TopResist = c * dx + (W + T - yu * dx) * ta;
			}
		}

		// Bishop iteration from fs = 5: each slice resists TopResist / (cos α + tanφ·sin α / fs),
		// and the new fs is their sum over WR. It stops when two iterates agree within 0.01, on
		// infinity, on a negative value, or after 1000 passes. Only a positive final fs counts as
		// success, and slices with a zero denominator add nothing.
		float prev_fs = -1;
		fs = 5;
		for(int iter = 0; iter < 1000; iter++)
		{
			float fR = 0;

			for(int i = sliceLineI0; i < sliceLineI1; i++)
			{
				RSliceLine s = SliceLines[i];
				float sa = s.SliceFailureAngleCos,
						ta = Wall.tanPhi,
						sn = s.SliceFailureAngleSin;
				float d = sa + ta * sn / fs;
				if(d != 0)
				{
					s.Fs0 = s.TopResist / d;
					fR += s.Fs0;
				}
				else
					s.Fs0 = 0;
			}

			prev_fs = fs;
			fs = fR / WR;

			if(float.IsInfinity(fs) || RMath.AboutEqual(prev_fs, fs, 0.01f))
				break;

			if(fs < 0)
				break;
		}
		return fs > 0;
	}
	/// <summary>
	/// Adds one grid element at position, with a ball of half the grid resolution, indexed by the
	/// nearest grid node. It always returns true.
	/// </summary>
	protected bool AddNewElement(V3 position)
	{
		float r = Elements.Resolution / 2f;
		int I = Elements.GetNearestIndex(position);

		RTetraElement t = new RTetraElement()
		{
			Index = I,
			Ball = new RBallElement()
			{
				Radius = r,
				Location = position
			},
		};

		Elements.Add(t);
		return true;
	}
	/// <summary>
	/// Lower limit: the circle must reach the rock front top. Upper limit: the nearer of the
	/// surface points at the two slice ends.
	/// </summary>
	public V2 GetRadiusRange(V2 o)
	{
		var min = o.Distance(Wall.RockFrontTop);
		var max = RMath.Min(
			o.Distance(new V2(SliceLines.x0, surfaceMap.SetInput(SliceLines.x0).Outputs[0])),
			o.Distance(new V2(SliceLines.x1, surfaceMap.SetInput(SliceLines.x1).Outputs[0])));
		return new V2(min, max);
	}
	/// <summary>
	/// Rebuilds the color scale labels: destroys the previous labels and ticks, then adds one label
	/// and one green tick per whole number inside fsColorScale.w. A scale of 0.5 to 3.2 gives
	/// labels 1, 2 and 3, each at y = 8 minus 3 times its GetNormal value.
	/// </summary>
	public void UpdateScale()
	{
		// delete
		for(int i = 0; i < fsScaleLines.Count; i++)
		{
			GameObject.Destroy(fsScaleLines[i]);
			GameObject.Destroy(texts[i].gameObject);
		}
		fsScaleLines.Clear();
		texts.Clear();

		int iMin = RMath.Ceil(fsColorScale.w.x),
			iMax = RMath.Floor(fsColorScale.w.y);
		for(int i = iMin; i <= iMax; i++)
		{
			RText3D text = new RText3D(gameObject, TextAnchor.MiddleRight);
			texts.Add(text);
			string str = "" + i;
			V3 v = new V3(8.5f, 8 - 3 * fsColorScale.w.GetNormal(i), -0.2f);
			text.BuildText(v, str, 24);

			fsScaleLines.Add(Pkg.DrawLine(null, transform, v + V3.XAxis * 0.25f, v + V3.XAxis * 0.5f, 0.05f, Color.green, 0));
		}
	}
	#endregion
	#region Setup
	/// <summary>
	/// Starts a background run, then builds the scale mesh and labels on the main thread while that
	/// run works.
	/// </summary>
	public override void StartGui()
	{
		base.StartGui();
		Calc();
		fsScaleMesh = Rockery.GetSquareMesh(9, 5, -0.2f, 0.2f, 3);
		Rockery.CreateMeshObj(fsScaleMesh, palette, "fsScaleMesh", transform);
		UpdateScale();

	}
	/// <summary>
	/// Puts the character at a fixed viewpoint with zero rotation, tilt and spin, then updates the
	/// camera 100 times within this one call.
	/// </summary>
	public void ResetView()
	{
		Pkg.characterController.transform.position = new V3(2, -7, -25);
		Pkg.characterController.transform.rotation = Quaternion.Euler(0, 0, 0);
		RPackage.This.cameraRotator.Tilt = 0;
		RPackage.This.cameraRotator.Spin = 0;
		for(int i = 0; i < 100; i++)
			RPackage.This.cameraRotator.UpdateCamera();
	}
	/// <summary>
	/// Rockery is null when the parent tab is not a Module_Rockery, and the accessors below then
	/// throw instead of returning null.
	/// </summary>
	public Module_Rockery Rockery { get { return ParentTab as Module_Rockery; } }
	public Module_Rockery_Project Project { get { return Rockery.Project; } }
	public Module_Rockery_Input Wall { get { return Rockery.Input; } }
	public Module_Rockery_Plot Plot { get { return Rockery.Plot; } }
	public bool IsValidKey { get { return Project != null && Project.IsValidKey; } }
	#endregion
	#region Update
	void SetArrows()
	{
	}
	public void SetSphereLocations()
	{
	}
	/// <summary>
	/// Draws a sphere at (x, y, 0) under this tab and returns it hidden.
	/// </summary>
	public GameObject DrawSphere(float x, float y, float r, Color color)
	{
		GameObject go = Pkg.DrawSphere(null, transform, new V3(x, y, 0), r, color, 10);
		go.Active(false);
		return go;
	}
	public bool LeftMouse() { return Input.GetMouseButton(0); }
	public bool RightMouse() { return Input.GetMouseButton(1); }
	#endregion
	#region Misc
	public void UpdateText()
	{
		if(Wall == null || Wall.Geometry == null) return;
	}
	void UpdateStatus(GameObject point)
	{
	}
	/// <summary>
	/// Selecting recalculates, hides the plot's texts and dimension meshes, and shows this tab's
	/// lines, circles and meshes. Deselecting reverses the visibility and restores the plot's view.
	/// </summary>
	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if(selected)
			Calc();

		foreach(var text in Plot.texts)
			text.gameObject.Active(!selected);

		foreach(GameObject dim in Rockery.DimensionMeshes)
			dim.Active(!selected);
		if(selected)
			ResetView();
		else
			Plot.ResetView();

		if(lines != null)
		for(int i = 0; i < lines.Count; i++)
		{
			RLine line = lines[i];
			if(line != null && line.gameObject != null)
				line.gameObject.Active(selected);
		}

		foreach(RLine line in circles)
		if(line.gameObject != null)
			line.gameObject.Active(selected);

		if(Elements != null && Elements.tetraMesh != null)
			Elements.tetraMesh.Active(selected);

		fsMeshObj.Active(selected);
	}
	/// <summary>
	/// A scale change redraws the labels at once but recolors the meshes only on save, through a
	/// new Calc. A seismic toggle always recalculates, which also refreshes the FoS check. Every
	/// change is then passed to the base.
	/// </summary>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if(entry == fsColorScale)
		{
			UpdateScale();
			if(save) Calc();
		}
		else if(entry == UseSeismic)
		{
			// seismic check
			Calc();
		}
		base.ValueChanged(entry, prevVal, save);
	}
	#endregion
}
