using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorriMex;

/// <summary>
/// Soil nail wall: a batter face from Base to Top with rows of nails, built top down in stage cuts.
/// Cut i (one per nail row) excavates half a nail spacing below row i and the last cut reaches the
/// final ground at the toe; a row's nails are installed at the stage after its cut. cuts holds the
/// construction number of each cut, from the construction sequence with skipped cuts done together
/// with the next one.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "SN Wall", ERAtt.Description, "Soil nail wall")]
public class USnap_SnWall : USnap_WallBase
{
	public USnap_SnWall_TabWall TabWall;
	public USnap_SnWall_TabNails TabNails;
	public USnap_SnWall_TabSlope TabSlope;
	public USnap_SnWall_TabChecks TabChecks;
	public USnap_SnWall_TabVars TabVars;
	public USnap_SnWall_Design Design;

	public Material shotcreteMaterial;
	public Material concreteMaterial;

	// 3D facings, made by Draw3DWall; the scene sets their opacity.
	[HideInInspector] public GameObject wall_sc;
	[HideInInspector] public GameObject wall_cip;

	// Construction number of each stage cut, its elevation, and the state at the current number.
	[HideInInspector] public int[] cuts = new int[0];
	[HideInInspector] public float[] cutY = new float[0];
	[HideInInspector] public int nailN;
	[HideInInspector] public int cutI = -1;
	V2s surface;

	GameObject faceLine, cipLine, sphereTop, sphereBase;
	List<GameObject> nailObjs3D = new List<GameObject>();

	#region Parts
	public USnap_SnWall_Wall wall { get { return TabWall == null ? null : TabWall.wall; } }
	public USnap_SnWall_Construction construction { get { return TabWall == null ? null : TabWall.construction; } }
	public override USnap_Nails nails { get { return TabNails == null || TabNails.Nails == null ? null : TabNails.nails; } }
	public USnap_SnWall_Checks checks { get { return TabChecks == null || TabChecks.Checks == null || TabChecks.Checks.Length == 0 ? null : TabChecks.checks; } }
	public USnap_SnWall_Displacement displacement { get { return TabChecks == null || TabChecks.Displacement == null ? null : TabChecks.displacement; } }

	public USnap_SnWall_sc_Vars1 sc_vars1 { get { return TabVars == null ? null : TabVars.sc_vars1; } }
	public USnap_SnWall_sc_Vars2 sc_vars2 { get { return TabVars == null ? null : TabVars.sc_vars2; } }
	public USnap_SnWall_sc_Vars3 sc_vars3 { get { return TabVars == null ? null : TabVars.sc_vars3; } }
	public USnap_SnWall_cip_Vars1 cip_vars1 { get { return TabVars == null ? null : TabVars.cip_vars1; } }
	public USnap_SnWall_cip_Vars2 cip_vars2 { get { return TabVars == null ? null : TabVars.cip_vars2; } }
	public USnap_SnWall_cip_Vars3 cip_vars3 { get { return TabVars == null ? null : TabVars.cip_vars3; } }

	public List<USnap_SnWall_Downslope> downslope { get { return TabSlope == null || TabSlope.Downslope == null ? new List<USnap_SnWall_Downslope>() : TabSlope.Downslope.Items.OfType<USnap_SnWall_Downslope>().ToList(); } }
	public List<USnap_SnWall_Backslope> backslope { get { return TabSlope == null || TabSlope.Backslope == null ? new List<USnap_SnWall_Backslope>() : TabSlope.Backslope.Items.OfType<USnap_SnWall_Backslope>().ToList(); } }

	public bool IsSC { get { return wall != null && wall.IsSC; } }
	public bool IsCIP { get { return wall != null && wall.IsCIP; } }
	public bool isASD { get { return Pkg.Project.Settings.isASD; } }

	public override V2 WallTop { get { return wall == null ? V2.Empty : wall.Top.w; } }
	public override V2 WallBase { get { return wall == null ? V2.Empty : wall.Base.w; } }

	public override int constructionNumber
	{
		get { return TabWall == null ? 0 : TabWall.constructionNumber; }
		set
		{
			if (construction != null)
			{
				construction.ConstructionNumber.v = value;
				CalcTForces();
			}
		}
	}

	// The global stability results (set by the Bishop search) are shown in the checks.
	public override float circle_fs
	{
		get { return checks == null ? 0 : (float)checks.FoS; }
		set { if (checks != null) checks.FoS.w = value; }
	}
	public override V2 circle_center
	{
		get { return checks == null ? V2.zero : checks.fs_center.w; }
		set { if (checks != null) checks.fs_center.w = value; }
	}
	public override float circle_radius
	{
		get { return checks == null ? 0 : (float)checks.fs_radius; }
		set { if (checks != null) checks.fs_radius.w = value; }
	}
	#endregion

	#region Segments
	// A wall in no segment chain is both a top and a bottom segment.
	public bool IsTopSegment { get { return Walls == null || Walls.IsTopSegment(this); } }
	public bool IsBottomSegment { get { return Walls == null || Walls.IsBottomSegment(this); } }
	public bool IsUpperSegment { get { return Walls != null && Walls.IsUpperSegment(this); } }
	public bool IsLowerSegment { get { return Walls != null && Walls.IsLowerSegment(this); } }
	public USnap_SnWall GetUpperSegment() { return Walls == null ? null : Walls.GetUpperSegment(this); }
	public USnap_SnWall GetLowerSegment() { return Walls == null ? null : Walls.GetLowerSegment(this); }
	#endregion

	#region Construction stages and surface
	/// <summary>
	/// Nail row elevations, as USnap_Nails lays them out: C_d below the top, then every S_V down to
	/// the base.
	/// </summary>
	List<float> NailRowYs()
	{
		List<float> ys = new List<float>();
		if (wall == null || nails == null || (float)nails.S_V <= 0)
			return ys;
		for (float z = wall.Top.w.y - (float)nails.C_d; z >= wall.Base.w.y; z -= (float)nails.S_V)
			ys.Add(z);
		return ys;
	}

	public void CalcCuts()
	{
		if (wall == null || construction == null)
		{
			cuts = new int[0];
			cutY = new float[0];
			nailN = 0;
			cutI = -1;
			return;
		}
		List<float> rows = NailRowYs();
		float baseY = wall.Base.w.y, finalY = baseY + Mathf.Max(0, (float)wall.Embedment);
		int n = rows.Count + 1;
		cutY = new float[n];
		for (int i = 0; i < rows.Count; i++)
			cutY[i] = Mathf.Max(rows[i] - (float)nails.S_V / 2f, finalY);
		cutY[n - 1] = finalY;

		int[] seq = construction.ConstructionSequence.v.ToInts();
		if (seq.Length == 0) seq = new int[] { 1 };
		int[] skip = construction.SkipCuts.v.ToInts();
		cuts = new int[n];
		int s = 0, last = seq[0] - 1;
		for (int i = 0; i < n; i++)
		{
			if (i < n - 1 && skip.Contains(i + 1)) continue;
			cuts[i] = s < seq.Length ? seq[s] : last + 1;
			last = cuts[i];
			s++;
		}
		// A skipped cut is dug together with the next cut that is not skipped.
		for (int i = n - 2; i >= 0; i--)
			if (skip.Contains(i + 1)) cuts[i] = cuts[i + 1];

		int c = constructionNumber;
		cutI = -1;
		for (int i = 0; i < n; i++)
			if (cuts[i] <= c) cutI = i;
		nailN = 0;
		for (int i = 0; i < rows.Count; i++)
			if (cuts[i] < c) nailN = i + 1;
	}

	/// <summary>
	/// The ground where this wall changes it at the current stage: the front ground (the downslope
	/// cut, or level at the cut elevation back to the slope), the exposed face, the top and the
	/// backslope cut. Null before the first cut.
	/// </summary>
	public override void CalcSurface()
	{
		CalcCuts();
		surface = null;
		if (wall == null || Slope == null || cutI < 0)
			return;
		V2 top = WallTop, bas = WallBase;
		float yc = cutY[cutI];
		bool final = cutI == cuts.Length - 1;
		V2 face = top.y - bas.y <= 0 || yc <= bas.y ? bas : bas + (top - bas) * ((yc - bas.y) / (top.y - bas.y));

		V2s ps = new V2s();
		List<USnap_SnWall_Downslope> down = downslope;
		if (final && down.Count > 0)
		{
			foreach (USnap_SnWall_Downslope p in down)
				ps.AppendToPolyline(p.XY.w);
			ps.AppendToPolyline(bas);
		}
		else
		{
			// Level excavation from the face out to where the original ground comes down to it.
			float minX = Slope.slopePnts == null || Slope.slopePnts.Count == 0 ? face.x - 100 : Slope.slopePnts.Min(a => a.x);
			float x = face.x;
			while (x > minX && Slope.GetY(x) > yc)
				x -= 0.05f;
			ps.AppendToPolyline(new V2(x, yc));
			ps.AppendToPolyline(face);
		}
		ps.AppendToPolyline(top);
		foreach (USnap_SnWall_Backslope p in backslope)
			ps.AppendToPolyline(p.XY.w);
		surface = ps;
	}

	/// <summary>
	/// Lowest point of the wall's surface at x; infinity where the wall leaves the slope as it is.
	/// </summary>
	public override float GetSurfaceY(float x)
	{
		float y = float.PositiveInfinity;
		if (surface == null)
			return y;
		for (int i = 1; i < surface.Count; i++)
		{
			V2 a = surface[i - 1], b = surface[i];
			if (x < Mathf.Min(a.x, b.x) || x > Mathf.Max(a.x, b.x))
				continue;
			y = Mathf.Min(y, a.x == b.x ? Mathf.Min(a.y, b.y) : a.y + (b.y - a.y) * (x - a.x) / (b.x - a.x));
		}
		return y;
	}

	public override void CalcTForces()
	{
		CalcCuts();
		Calc();
		base.CalcTForces();
	}
	#endregion

	#region Calc
	/// <summary>
	/// Fills the checks, displacement and vars panels. Nail tendon strength comes first, since the
	/// nail T-force diagrams start from it and from the nail head strength.
	/// </summary>
	public override void Calc()
	{
		if (wall == null || nails == null || LSnap == null || checks == null)
			return;
		CalcNailTendon();
		CalcNailHead();
		CalcDisplacement();
	}

	/// <summary>
	/// Tendon area, nominal and allowable tensile load (N) of the wall's bar.
	/// </summary>
	void CalcNailTendon()
	{
		USnap_Bars_Bar bar = nails.bar;
		float AN = bar == null ? 0 : bar.BarArea();
		float TNN = bar == null ? 0 : AN * (float)bar.Bar_Fy;
		float fos = bar == null ? 1 : (float)(LSnap.Seismics.UseSeismics ? bar.Bar_Fys_FoS : bar.Bar_Fy_FoS);
		float TN = fos > 0 ? TNN / fos : TNN;
		if (sc_vars3 != null)
		{
			sc_vars3.AN.w = AN;
			sc_vars3.TNN.w = TNN;
			sc_vars3.TN.w = TN;
		}
		if (cip_vars3 != null)
			cip_vars3.TN.w = TN;
	}

	/// <summary>
	/// T_F is the lowest allowable nail head strength of the facing (flexure, punching, headed
	/// studs) that has been found, and the tendon strength where none has.
	/// </summary>
	void CalcNailHead()
	{
		float tn = IsCIP ? (cip_vars3 == null ? 0 : (float)cip_vars3.TN) : (sc_vars3 == null ? 0 : (float)sc_vars3.TN);
		float tf = float.PositiveInfinity;
		if (IsSC && sc_vars2 != null)
		{
			if (sc_vars2.TF_F > 0) tf = Mathf.Min(tf, sc_vars2.TF_F);
			if (sc_vars2.TF_P > 0) tf = Mathf.Min(tf, sc_vars2.TF_P);
		}
		if (IsCIP && cip_vars3 != null)
		{
			if (cip_vars3.TF_F > 0) tf = Mathf.Min(tf, cip_vars3.TF_F);
			if (cip_vars3.TF_P > 0) tf = Mathf.Min(tf, cip_vars3.TF_P);
			if (cip_vars3.TF_HST > 0) tf = Mathf.Min(tf, cip_vars3.TF_HST);
		}
		checks.TF.w = float.IsInfinity(tf) ? tn : tf;
	}

	/// <summary>
	/// FHWA estimate: top displacement (dh/H) H, and the zone of significant ground deformation
	/// C (1 - tan(batter)) H behind the wall.
	/// </summary>
	void CalcDisplacement()
	{
		USnap_SnWall_Displacement d = displacement;
		if (d == null)
			return;
		float H = Mathf.Abs((float)wall.H);
		d.d.w = (float)d.dh_H * H * 1000f;
		d.D_DEF.w = (float)d.C * (1f - RMath.TanDeg((float)wall.theta)) * H;
	}
	#endregion

	#region Drawing
	float LineR { get { return (IsSelected() ? 0.01f : 0.005f) * RTab.Pkg.panelTextHeight; } }

	/// <summary>
	/// Draws the exposed face (and the cast-in-place facing once the last nail is in), each nail,
	/// black when installed and gray when not, and its T-force diagram.
	/// </summary>
	public void Draw2DWall()
	{
		if (wall == null || RTab.Pkg == null)
			return;
		float r = LineR;
		V2 top = WallTop, bas = WallBase;
		V2 face = cutI < 0 ? top : cutI < cutY.Length && top.y > bas.y ? bas + (top - bas) * Mathf.Clamp01((cutY[cutI] - bas.y) / (top.y - bas.y)) : bas;
		if (cutI >= 0)
			faceLine = RTab.Pkg.DrawLine(faceLine, transform, face.ToV3XY, top.ToV3XY, r, Color.gray, 0);
		if (faceLine != null) faceLine.Active(cutI >= 0);

		bool allIn = nails != null && nails.NailList.Length > 0 && nailN >= nails.NailList.Length;
		if (IsCIP && allIn)
		{
			V2 off = (top - bas).Normalize.RotateDeg(90) * r * 2;
			cipLine = RTab.Pkg.DrawLine(cipLine, transform, (bas + off).ToV3XY, (top + off).ToV3XY, r, Color.black, 0);
		}
		if (cipLine != null) cipLine.Active(IsCIP && allIn);

		if (nails == null)
			return;
		for (int k = 0; k < nails.NailList.Length; k++)
		{
			USnap_Nails_Nail nail = nails.nail(k);
			Color c = nail.isInstalled ? Color.black : Color.gray;
			nail.nailLine = RTab.Pkg.DrawLine(nail.nailLine, transform, nail.StartPoint.w.ToV3XY, nail.EndPoint.w.ToV3XY, r, c, 0);
			int lines = nail.isInstalled && nail.tForcePnts != null ? nail.tForcePnts.Length - 1 : 0;
			for (int i = 0; i < lines; i++)
			{
				if (nail.tForceLines.Count == i)
					nail.tForceLines.Add(null);
				nail.tForceLines[i] = RTab.Pkg.DrawLine(nail.tForceLines[i], transform, nail.tForcePnts[i].ToV3XY, nail.tForcePnts[i + 1].ToV3XY, r / 2, Color.blue, 0);
			}
			for (int i = nail.tForceLines.Count - 1; i >= lines; i--)
			{
				Destroy(nail.tForceLines[i]);
				nail.tForceLines.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Handles at the wall top and base, and the downslope and backslope points, shown while the
	/// wall is selected.
	/// </summary>
	public void BuildSpheres()
	{
		if (wall == null || RTab.Pkg == null)
			return;
		bool selected = IsSelected();
		float r = LineR;
		sphereTop = RTab.Pkg.DrawSphere(sphereTop, transform, WallTop.ToV3XY, r, Color.magenta, 10);
		sphereBase = RTab.Pkg.DrawSphere(sphereBase, transform, WallBase.ToV3XY, r, Color.magenta, 10);
		sphereTop.Active(selected);
		sphereBase.Active(selected);
		foreach (USnap_SnWall_Downslope p in downslope)
			p.UpdateSphere();
		foreach (USnap_SnWall_Backslope p in backslope)
			p.UpdateSphere();
	}

	/// <summary>
	/// 3D view: the shotcrete face (and the cast-in-place face once all nails are in) across the
	/// wall width, and every installed nail repeated every S_H, staggered on offset rows.
	/// </summary>
	public void Draw3DWall()
	{
		if (wall == null)
			return;
		float width = (float)wall.Width;
		V2 top = WallTop, bas = WallBase;
		V2 face = cutI >= 0 && cutI < cutY.Length && top.y > bas.y ? bas + (top - bas) * Mathf.Clamp01((cutY[cutI] - bas.y) / (top.y - bas.y)) : bas;
		bool allIn = nails != null && nails.NailList.Length > 0 && nailN >= nails.NailList.Length;
		wall_sc = DrawFace(wall_sc, "Shotcrete Facing", face, top, width, shotcreteMaterial, cutI >= 0);
		wall_cip = DrawFace(wall_cip, "CIP Facing", bas, top, width, concreteMaterial, IsCIP && allIn);

		int n = 0;
		if (nails != null && RPackage.This.SoilNail != null)
		{
			float sh = (float)nails.S_H;
			for (int k = 0; k < nails.NailList.Length; k++)
			{
				USnap_Nails_Nail nail = nails.nail(k);
				if (!nail.isInstalled)
					continue;
				float stag = (bool)nails.IsOffset && k % 2 == 1 ? sh / 2 : 0;
				for (float z = stag; z < width && sh > 0; z += sh, n++)
				{
					if (n == nailObjs3D.Count)
						nailObjs3D.Add(null);
					nailObjs3D[n] = RPackage.DrawLinePrefab(nailObjs3D[n], RPackage.This.SoilNail, "SoilNail " + n, transform,
						nail.EndPoint.w.ToV3XY + V3.ZAxis * z, nail.StartPoint.w.ToV3XY + V3.ZAxis * z, 0.0254f, Color.white, 0);
				}
			}
		}
		for (int i = nailObjs3D.Count - 1; i >= n; i--)
		{
			Destroy(nailObjs3D[i]);
			nailObjs3D.RemoveAt(i);
		}
	}

	GameObject DrawFace(GameObject obj, string name, V2 a, V2 b, float width, Material material, bool show)
	{
		if (!show || a.Equals(b))
		{
			if (obj != null) obj.Active(false);
			return obj;
		}
		if (obj == null)
			obj = CreateMeshObj(new Mesh(), material, name, transform);
		Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
		mesh.vertices = new Vector3[] { a.ToV3XY, b.ToV3XY, b.ToV3XY + V3.ZAxis * width, a.ToV3XY + V3.ZAxis * width };
		mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3, 0, 2, 1, 0, 3, 2 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		obj.Active(true);
		return obj;
	}
	#endregion

	#region Tab
	/// <summary>
	/// Called by the downslope and backslope point lists when points are added or removed.
	/// </summary>
	public override void OnListChange()
	{
		base.OnListChange();
		if (LSnap != null && !InStartGui && !RPackage.IsLoading)
		{
			LSnap.RecalcSliceLines();
			BuildSpheres();
		}
	}

	public override void DrawGui2()
	{
		base.DrawGui2();
		if (LSnap == null || !isWallActive)
			return;
		Draw2DWall();
		if (IsSelected())
			BuildSpheres();
		else
		{
			if (sphereTop != null) sphereTop.Active(false);
			if (sphereBase != null) sphereBase.Active(false);
		}
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (LSnap != null)
		{
			LSnap.Set_2D(selected);
			BuildSpheres();
		}
	}

	public override void Load()
	{
		OnDestroy();
		base.Load();
		if (LSnap != null && construction != null)
			construction.ConstructionNumber.v = (int)LSnap.Supports.Settings.ConstructionNumber;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		foreach (GameObject o in new GameObject[] { faceLine, cipLine, sphereTop, sphereBase, wall_sc, wall_cip })
			if (o != null) Destroy(o);
		faceLine = cipLine = sphereTop = sphereBase = wall_sc = wall_cip = null;
		foreach (GameObject o in nailObjs3D)
			if (o != null) Destroy(o);
		nailObjs3D.Clear();
	}
	#endregion
}
