using System;
using System.Collections.Generic;
using UnityEngine;
using LorriMex;

/// <summary>
/// Flexible facing slope support: a facing laid on the ground between the two X limits of its
/// segment, held by launched nails in rows down the slope (C_d, then every S_V, measured along the
/// facing), like USnap_ArmorMax. Wall template cloned by USnap_Supports.RebuildTabs.
/// </summary>
[Serializable]
[RAtt(ERAtt.Name, "Flex", ERAtt.Description, "Flexible facing slope support specification")]
public class USnap_Flex : USnap_WallBase
{
	[RAtt(ERAtt.Name, "Facing", ERAtt.Description, "Flexible facing slope support", ERAtt.CanAddItems, false)]
	public REntryList Facing;

	[RAtt(ERAtt.Name, "Construction", ERAtt.Description, "Construction specification", ERAtt.CanAddItems, false)]
	public REntryList Construction;

	[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Launched nail sizes and locations", ERAtt.CanAddItems, false)]
	public REntryList Nails;

	[RAtt(ERAtt.Name, "Checks", ERAtt.Description, "Global stability of the support", ERAtt.CanAddItems, false)]
	public REntryList Checks;

	// Ground surface under the facing, from its top end down to its base end.
	public V2[] wallPs;
	List<GameObject> surfaceLines = new List<GameObject>();
	List<GameObject> nailObjs3D = new List<GameObject>();

	public USnap_Flex_Segment wall { get { return Facing.Length == 0 ? null : Facing.Items[0] as USnap_Flex_Segment; } }
	public USnap_Flex_Construction construction { get { return Construction.Length == 0 ? null : Construction.Items[0] as USnap_Flex_Construction; } }
	public override USnap_Nails nails { get { return Nails.Length == 0 ? null : Nails.Items[0] as USnap_Nails; } }
	public USnap_Flex_Checks checks { get { return Checks.Length == 0 ? null : Checks.Items[0] as USnap_Flex_Checks; } }

	public override int constructionNumber
	{
		get { return construction == null ? 0 : (int)construction.ConstructionNumber; }
		set
		{
			if (construction != null)
			{
				construction.ConstructionNumber.v = value;
				CalcTForces();
			}
		}
	}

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

	// X holds the base end in x and the top end in y.
	public override V2 WallTop { get { return wall == null || LSnap == null ? V2.Empty : new V2(wall.X.w.y, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.y)); } }
	public override V2 WallBase { get { return wall == null || LSnap == null ? V2.Empty : new V2(wall.X.w.x, LSnap.SliceLines.GetSurfaceElevation(wall.X.w.x)); } }

	float LineR { get { return (IsSelected() ? 0.01f : 0.005f) * RTab.Pkg.panelTextHeight; } }

	/// <summary>
	/// Builds wallPs from the slice line tops between the facing ends and lays the nail rows on it;
	/// rows are installed once the construction number reaches the first stage of the sequence.
	/// </summary>
	public void CalcSegments()
	{
		wallPs = null;
		if (LSnap == null || nails == null || wall == null || LSnap.SliceLines.Count == 0)
			return;
		float x0 = wall.X.w.x, x1 = wall.X.w.y;
		List<V2> ps = new List<V2>();
		ps.AppendToPolyline(WallBase);
		foreach (RSliceLine s in LSnap.SliceLines)
			if (s.x > x0 && s.x < x1)
				ps.AppendToPolyline(s.Top);
		ps.AppendToPolyline(WallTop);
		ps.Reverse();
		ps.RemoveRedunantPoints();
		wallPs = ps.ToArray();

		int[] cons = construction == null ? new int[] { 1 } : construction.ConstructionSequence.v.ToInts();
		bool installed = cons.Length == 0 || constructionNumber >= cons[0];
		V2 v = (V2.XAxis * (float)nails.L).RotateDeg(-(float)nails.delta);
		float maxDepth = wallPs.GetMaxDepth();
		int k = 0;
		for (float z = (float)nails.C_d; z < maxDepth && (float)nails.S_V > 0; z += (float)nails.S_V, k++)
		{
			if (k == nails.NailList.Length)
				nails.NailList.AppendNewRowItem(nails, true);
			USnap_Nails_Nail nail = nails.nail(k);
			V2 head = wallPs.GetDepthLocation(z);
			nail.isInstalled = installed;
			nail.StartPoint.w = head;
			nail.EndPoint.w = head + v;
			nail.delta.w = (float)nails.delta;
			nail.L.w = (float)nails.L;
			nail.C_dH.w = WallTop.y - head.y;
		}
		for (int j = nails.NailList.Length - 1; j >= k; j--)
		{
			nails.nail(j).OnDestroy();
			nails.NailList.DeleteItem(j);
		}
	}

	public override void CalcTForces()
	{
		CalcSegments();
		base.CalcTForces();
	}

	/// <summary>
	/// 2D view: the facing on the ground, the nails and their T-force diagrams.
	/// </summary>
	public override void DrawGui2()
	{
		base.DrawGui2();
		if (LSnap == null || !isWallActive || nails == null)
			return;
		if (wallPs == null)
			CalcTForces();
		if (wallPs == null)
			return;
		float r = LineR;
		int count = 0;
		for (int i = 1; i < wallPs.Length; i++, count++)
		{
			if (count == surfaceLines.Count)
				surfaceLines.Add(null);
			surfaceLines[count] = RTab.Pkg.DrawLine(surfaceLines[count], transform, wallPs[i - 1].ToV3XY, wallPs[i].ToV3XY, r, Color.yellow, 0);
		}
		for (int i = surfaceLines.Count - 1; i >= count; i--)
		{
			Destroy(surfaceLines[i]);
			surfaceLines.RemoveAt(i);
		}
		nails.DrawNailLines(transform, r);
	}

	/// <summary>
	/// 3D view: every installed nail repeated across the support width every S_H, staggered on
	/// offset rows.
	/// </summary>
	public void Draw3DSupport()
	{
		USnap_Nails.DrawNails3D(wall != null ? nails : null, nailObjs3D, transform, wall != null ? (float)wall.Width : 0);
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (LSnap != null)
			LSnap.Set_2D(selected);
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
		foreach (GameObject o in surfaceLines)
			if (o != null) Destroy(o);
		surfaceLines.Clear();
		foreach (GameObject o in nailObjs3D)
			if (o != null) Destroy(o);
		nailObjs3D.Clear();
	}
}
