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
	public USnap_ArmorMax_Cost ArmorMaxCost;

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

	// The global stability results (set by the Bishop search) are shown in the checks, the factor
	// of safety marked against 1.5 (1.1 seismic).
	public override float circle_fs
	{
		get { return checks == null ? 0 : (float)checks.FoS; }
		set
		{
			if (checks == null) return;
			checks.FoS.w = value;
			MarkFS(checks.FoS, value, LSnap != null && LSnap.Seismics.UseSeismics ? 1.1f : 1.5f);
		}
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
		// The nails' T-force diagrams start from T_F, so the checks come first (and again after).
		Calc();
		base.CalcTForces();
	}
	#endregion

	#region Calc
	// Retained (weakest) soil, backslope and surcharge behind the wall, and the Coulomb active
	// coefficient of the battered face; shared by the checks below.
	float gam, phi, del, beta, qs, KA;
	bool seis;

	/// <summary>
	/// Fills the checks, displacement and vars panels (FHWA soil nail wall design: facing flexure
	/// and punching, headed studs, nail tendon, external stability, LRFD ratios). Forces are in N
	/// (per m of wall where the unit says so), lengths of facing parts in mm, strengths in MPa.
	/// </summary>
	public override void Calc()
	{
		if (wall == null || nails == null || LSnap == null || checks == null || TabVars == null)
			return;
		USnap_Soils_Settings_Soil s = LSnap.Soils.Settings.Soils.Length == 0 ? null : LSnap.Soils.Settings.GetMinPhiSoil();
		if (s == null)
			return;
		seis = LSnap.Seismics.UseSeismics;
		gam = s.GammaS;
		phi = s.Phi;
		del = s.Delta > 0 ? (float)s.Delta : phi * 2 / 3f;
		V2 top = WallTop;
		float H = Mathf.Abs((float)wall.H), x1 = top.x + Mathf.Max(H, 1);
		beta = Mathf.Min(RMath.ATanDeg(LSnap.Supports.GetSurfaceY(x1) - top.y, x1 - top.x), phi - 1);
		qs = LSnap.Surcharge.GetQ(top.x + H / 2).y;
		KA = Ka(phi, del, beta, -(float)wall.theta, 0);
		CalcNailTendon();
		CalcFacing(H);
		CalcExternal(H);
		if (!isASD)
			CalcLRFD(H);
		CalcDisplacement();
	}

	/// <summary>
	/// Coulomb (psi = 0) or Mononobe-Okabe active coefficient; theta is the back face from vertical,
	/// positive when it leans away from the soil, psi = atan(kh / (1 - kv)).
	/// </summary>
	static float Ka(float phi, float del, float beta, float theta, float psi)
	{
		float c = RMath.CosDeg(del + theta + psi);
		float r = Mathf.Sqrt(Mathf.Max(0, RMath.SinDeg(phi + del) * RMath.SinDeg(phi - beta - psi)) / (c * RMath.CosDeg(beta - theta)));
		return RMath.CosDeg(phi - theta - psi).Sqr() / (RMath.CosDeg(psi) * RMath.CosDeg(theta).Sqr() * c * (1 + r).Sqr());
	}

	/// <summary>
	/// Nominal unit moment (N-m/m) of a section whose steel yields T (N per m) at depth d (mm).
	/// </summary>
	static float Moment(float T, float d, float fc)
	{
		return T * (d - T / (1.7f * fc * 1000f)) / 1000f;
	}

	static void Mark(REntry e, int level, string rule)
	{
		e.Description = (level == 0 ? "[Check] " : level == 1 ? "[Warning] " : "[Error] ") + e.OriginalDescription + ", " + rule;
	}

	/// <summary>
	/// Marks a factor of safety: OK at min, a warning between 1 and min, an error below 1.
	/// </summary>
	static void MarkFS(REntry e, float fs, float min)
	{
		Mark(e, fs >= min ? 0 : fs >= 1 ? 1 : 2, "minimum " + min.ToString("0.0#") + (fs >= min ? ", OK" : ", not OK"));
	}

	/// <summary>
	/// Steel area (mm^2 per m) and yield force (N per m) of a facing in one direction, at midspan
	/// (m) and at the nail head (n): the mesh, the bars of a cast-in-place facing at their spacing,
	/// and a shotcrete facing's bearing or waler bars at each nail head over the nail spacing.
	/// </summary>
	void Steel(USnap_Facing_mesh mesh, USnap_Facing_bars bars, bool vertical, out float am, out float an, out float Tm, out float Tn)
	{
		am = Tm = 0;
		float sw = mesh == null ? 0 : vertical ? mesh.S_vw : mesh.S_hw;
		if (sw > 0)
		{
			am = mesh.A_wire * 1000f / sw;
			Tm = am * mesh.Mesh_Fy;
		}
		an = am;
		Tn = Tm;
		if (bars == null)
			return;
		float d = vertical ? bars.dB : bars.dW, fy = vertical ? bars.ReBar_Fy : bars.Waler_Fy, Ab = Mathf.PI * d * d / 4;
		float a = bars.IsCIP ? Ab * 1000f / (vertical ? bars.vr : bars.hr)
			: (vertical ? bars.Has_V_Bars ? bars.V_Bars : 0 : bars.Has_H_Bars ? bars.H_Bars : 0) * Ab / (vertical ? (float)nails.S_H : (float)nails.S_V);
		if (float.IsNaN(a) || float.IsInfinity(a))
			return;
		an += a;
		Tn += a * fy;
		if (bars.IsCIP)
		{
			am += a;
			Tm += a * fy;
		}
	}

	/// <summary>
	/// Nail head strength in punching of a cone of effective diameter DCp, base diameter DC and
	/// depth hC (mm): V_N = 0.33 sqrt(f'c) pi D'c hc, less the soil pressure on the cone base.
	/// </summary>
	float Punching(float fc, float DCp, float DC, float hC, float CS, out float VN, out float AC, out float AGC)
	{
		VN = 0.33f * Mathf.Sqrt(fc) * Mathf.PI * DCp * hC;
		AC = Mathf.PI * DC * DC / 4;
		AGC = nails.bar == null ? 0 : Mathf.PI * nails.bar.D * nails.bar.D / 4;
		float k = CS * (AC - AGC) / ((float)nails.S_V * (float)nails.S_H * 1e6f - AGC);
		return k < 1 ? VN / (1 - k) : VN;
	}

	/// <summary>
	/// Punching cone depth and effective diameter (mm) of a cast-in-place facing h thick: through
	/// the headed studs (L_S - t_H + t_P, the lesser of S_HS + hc and 2 hc), else under the temporary
	/// facing's bearing plate (hc = h, b_PL + hc).
	/// </summary>
	static void Cone(USnap_Facing_cip_stud stud, USnap_Facing_sc sc, float h, out float hC, out float DCp)
	{
		hC = stud != null ? stud.Lh_stud - stud.th_stud + stud.PThick_stud : h;
		DCp = stud != null ? Mathf.Min(stud.Shs_stud + hC, 2 * hC) : (sc != null && sc.plate != null ? (float)sc.plate.b_PL : 0) + hC;
	}

	/// <summary>
	/// Tendon area, nominal and allowable tensile load (N) of the wall's bar.
	/// </summary>
	void CalcNailTendon()
	{
		USnap_Bars_Bar bar = nails.bar;
		float AN = bar == null ? 0 : bar.BarArea();
		float TNN = bar == null ? 0 : AN * (float)bar.Bar_Fy;
		float fos = bar == null ? 1 : (float)(seis ? bar.Bar_Fys_FoS : bar.Bar_Fy_FoS);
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
	/// Allowable nail head strengths of the temporary shotcrete facing (flexure, punching through
	/// the bearing plate) and of the permanent cast-in-place facing (flexure, punching through the
	/// headed studs, stud tension); T_F is the lowest, against the service load
	/// t_F = F_F K_A gamma H S_H S_V. The shotcrete's upper cantilever above the top nail row is
	/// checked in one-way shear and moment, and the cast-in-place one for crack control (AASHTO
	/// 8.16.8). Development and splice lengths follow AASHTO 8.25, 8.30 and 8.32.
	/// </summary>
	void CalcFacing(float H)
	{
		float Sv = nails.S_V, Sh = nails.S_H, Cd = nails.C_d, KLC = KA * RMath.CosDeg(del);
		// Upper cantilever service shear (N/m) and moment (N-m/m) at the top nail row.
		float v = KLC * (gam * Cd * Cd / 2 + qs * Cd) * 1000f, mS = KLC * (gam * Cd * Cd * Cd / 6 + qs * Cd * Cd / 2) * 1000f;
		float TN = sc_vars3 != null ? (float)sc_vars3.TN : cip_vars3 != null ? (float)cip_vars3.TN : 0, TF = TN;
		USnap_Facing_sc sc = IsCIP ? wall.cip.sc : wall.sc;
		if (sc != null && sc.shotcrete != null && sc.plate != null)
		{
			float fc = sc.shotcrete.f_cp / 1000f, h = sc.shotcrete.hc_sc, bPL = sc.plate.b_PL;
			float fos = seis ? sc.shotcrete.TFs_FoS : sc.shotcrete.TF_FoS;
			float am, an, Tm, Tn;
			Steel(sc.HasMesh ? sc.mesh : null, sc.HasBars ? sc.bars : null, true, out am, out an, out Tm, out Tn);
			float mNeg = Moment(Tn, h / 2, fc), mPos = Moment(Tm, h / 2, fc);
			float TFN_F = sc.shotcrete.CF_sc * (mNeg + mPos) * 8 * Sh / Sv;
			float VN, AC, AGC;
			float TFN_P = Punching(fc, bPL + h, bPL + 2 * h, h, sc.shotcrete.CS_sc, out VN, out AC, out AGC);
			TF = Mathf.Min(TF, Mathf.Min(TFN_F, TFN_P) / fos);
			if (sc_vars1 != null)
			{
				sc_vars1.AS_NEG.w = an;
				sc_vars1.AS_POS.w = am;
				sc_vars1.mV_NEG.w = mNeg;
				sc_vars1.mV_POS.w = mPos;
				sc_vars1.DCp.w = bPL + h;
				sc_vars1.DC.w = bPL + 2 * h;
				sc_vars1.VN.w = VN;
				sc_vars1.AC.w = AC;
				sc_vars1.AGC.w = AGC;
			}
			USnap_Facing_bars bars = sc.HasBars ? sc.bars : null;
			float dB = bars == null ? 0 : bars.dB, dW = bars == null ? 0 : bars.dW;
			float devLen = bars == null ? h / 2 : Mathf.Max(bars.Lc_vb * 1000f / 20, 15 * dB, h / 2);
			// Waler bar development (AASHTO 8.25.1: 0.02 Ab fy / sqrt(f'c), at least 0.06 db fy, and
			// 300 mm) and its class B splice, 1.3 L_D.
			float LDB = bars == null ? 0 : Mathf.Max(0.02f * Mathf.PI * dW * dW / 4 * bars.Waler_Fy / Mathf.Sqrt(fc), 0.06f * dW * bars.Waler_Fy);
			float LDw = bars == null ? 0 : Mathf.Max(LDB, 300);
			// Welded smooth wire mesh (AASHTO 8.30.2: 3.3 Aw fy / (sw sqrt(f'c)), at least 150 mm);
			// its splice is 1.5 L_D, one cross wire spacing plus 50 mm, and 150 mm at least.
			USnap_Facing_mesh mesh = sc.HasMesh ? sc.mesh : null;
			float LD = mesh == null || mesh.S_vw <= 0 ? 0 : Mathf.Max(3.3f * mesh.A_wire * mesh.Mesh_Fy / (mesh.S_vw * Mathf.Sqrt(fc)), 150);
			if (sc_vars2 != null)
			{
				sc_vars2.TFN_F.w = TFN_F;
				sc_vars2.TF_F.w = TFN_F / fos;
				sc_vars2.TFN_P.w = TFN_P;
				sc_vars2.TF_P.w = TFN_P / fos;
				sc_vars2.Max_Dev_Len.w = devLen;
				sc_vars2.CVB.w = Tn > 0 ? 100 * (Tn - Tm) / Tn : 0;
				sc_vars2.LDBwb.w = LDB;
				sc_vars2.LDwb.w = LDw;
				sc_vars2.LD.w = LD;
				sc_vars2.Max_Dev_Len_Mesh.w = mesh == null ? 0 : Mathf.Max(1.5f * LD, mesh.S_hw + 50, 150);
			}
			// Bearing bars cross the punching cone and are developed on both sides of it.
			float LVB = (bPL + h + 2 * devLen) / 1000f;
			float VNS = 0.17f * Mathf.Sqrt(fc) * 1000f * h / 2;
			checks.V.w = VNS / fos;
			checks.M.w = mNeg / fos;
			checks.LVB.w = LVB;
			checks.LS.w = 1.3f * LDw;
			Mark(checks.V, v <= checks.V.w ? 0 : 2, "v = " + v.ToString("0") + " N/m" + (v <= checks.V.w ? " <= V, OK" : " > V, not OK"));
			Mark(checks.M, mS <= checks.M.w ? 0 : 2, "m_S^ = " + mS.ToString("0") + " N-m/m" + (mS <= checks.M.w ? " <= M, OK" : " > M, not OK"));
			if (bars != null && bars.Has_V_Bars)
				Mark(checks.LVB, bars.Lc_vb >= LVB ? 0 : 2, "L_c_vb^^ = " + bars.Lc_vb.vStr + (bars.Lc_vb >= LVB ? " >= L_VB^, OK" : " < L_VB^, not OK"));
			else
				checks.LVB.Description = checks.LVB.OriginalDescription;
			if (sc_vars3 != null)
			{
				sc_vars3.KA.w = KA;
				sc_vars3.KA_LC.w = KLC;
				sc_vars3.v.w = v;
				sc_vars3.VNS.w = VNS;
				sc_vars3.mS.w = mS;
			}
		}

		USnap_Facing_cip cip = IsCIP ? wall.cip : null;
		if (cip != null && cip.concrete != null)
		{
			float fc = cip.concrete.f_cp / 1000f, h = cip.concrete.hc_cip, d = h / 2;
			float fos = seis ? cip.concrete.PFs_FoS : cip.concrete.PF_FoS;
			float am, an, Tm, Tn;
			USnap_Facing_bars bars = cip.HasBars ? cip.bars : null;
			Steel(cip.HasMesh ? cip.mesh : null, bars, true, out am, out an, out Tm, out Tn);
			float mNeg = Moment(Tn, d, fc), mPos = Moment(Tm, d, fc);
			float TFN_F = cip.concrete.CF_cip * (mNeg + mPos) * 8 * Sh / Sv;
			USnap_Facing_cip_stud stud = cip.HasStuds ? cip.stud : null;
			float hC, DCp;
			Cone(stud, sc, h, out hC, out DCp);
			float VN, AC, AGC;
			float TFN_P = Punching(fc, DCp, DCp + hC, hC, cip.concrete.CS_cip, out VN, out AC, out AGC);
			float TFN_HST = stud == null ? 0 : stud.N_H * Mathf.PI * stud.dhs_stud * stud.dhs_stud / 4 * stud.Fy_stud;
			float TF_HST = stud == null ? 0 : TFN_HST / (seis ? stud.HTs_FoS : stud.HT_FoS);
			TF = Mathf.Min(TF, Mathf.Min(TFN_F, TFN_P) / fos);
			if (stud != null)
				TF = Mathf.Min(TF, TF_HST);
			if (cip_vars2 != null)
			{
				cip_vars2.AS_NEG.w = an;
				cip_vars2.AS_POS.w = am;
				cip_vars2.mV_NEG.w = mNeg;
				cip_vars2.mV_POS.w = mPos;
				cip_vars2.hc_pl.w = hC;
				cip_vars2.DCp.w = DCp;
				cip_vars2.DC.w = DCp + hC;
			}
			if (cip_vars3 != null)
			{
				cip_vars3.VN.w = VN;
				cip_vars3.AC.w = AC;
				cip_vars3.AGC.w = AGC;
				cip_vars3.TFN_F.w = TFN_F;
				cip_vars3.TF_F.w = TFN_F / fos;
				cip_vars3.TFN_P.w = TFN_P;
				cip_vars3.TF_P.w = TFN_P / fos;
				cip_vars3.TFN_HST.w = TFN_HST;
				cip_vars3.TF_HST.w = TF_HST;
				cip_vars3.KA_LC.w = KLC;
			}
			// Crack control at service load (AASHTO 8.16.8): F_s = z / (d_c A)^(1/3), at most
			// 0.6 fy, for severe exposure (z = 23000 N/mm) and d_c = 50 mm; the service stress of the
			// cracked section is f_s = m_S / (A_s j d).
			float fy = am > 0 ? Tm / am : 414, sp = bars != null ? (float)bars.vr : cip.HasMesh && cip.mesh != null ? (float)cip.mesh.S_vw : 0;
			float AE = 2 * 50 * sp, rho = am / (1000f * d), n = 200000f / (4700f * Mathf.Sqrt(fc));
			float k = Mathf.Sqrt(2 * rho * n + (rho * n).Sqr()) - rho * n, j = 1 - k / 3;
			checks.Fs_cip.w = AE > 0 ? Mathf.Min(23000f / Mathf.Pow(50 * AE, 1 / 3f), 0.6f * fy) : 0.6f * fy;
			checks.fs_cip.w = am > 0 ? mS * 1000f / (am * j * d) : 0;
			Mark(checks.fs_cip, checks.fs_cip.w <= checks.Fs_cip.w ? 0 : 2, checks.fs_cip.w <= checks.Fs_cip.w ? "f_s^ <= F_s^, OK" : "f_s^ > F_s^, not OK");
			if (cip_vars1 != null)
			{
				cip_vars1.ALB_cip.w = am;
				cip_vars1.AE_cip.w = AE;
				cip_vars1.rho_cip.w = rho;
				cip_vars1.ncip.w = n;
				cip_vars1.kcip.w = k;
				cip_vars1.jcip.w = j;
			}
		}
		checks.TF.w = TF;
		// Service load at the nail head; F_F of the bearing plate, 1 without a temporary facing.
		float FF = sc != null && sc.plate != null ? (float)sc.plate.F_F : 1;
		checks.tF.w = FF * KA * gam * H * Sh * Sv * 1000f;
		bool ok = checks.tF.w <= TF;
		Mark(checks.tF, ok ? 0 : 2, "t_F^ " + (ok ? "<=" : ">") + " T_F^ = " + TF.ToString("0") + " N" + (ok ? ", OK" : ", not OK"));
	}

	/// <summary>
	/// External stability of the nailed block, from the toe to a vertical back through the top
	/// nail's tail (width B = L cos(delta) + H tan(batter)): weights V1 (block), V2 (backslope
	/// wedge above it) and the surcharge F2 on it, the active thrust F_T on the back of effective
	/// height h with the interface friction taken as the backslope angle, and with seismic loading
	/// the Mononobe-Okabe thrust P_AE and the block inertia P_IR (AASHTO A_m, H2). Sliding on the
	/// foundation soil, the eccentricity of the resultant about the toe (B/6, B/4 seismic) and the
	/// bearing of the foundation soil (Terzaghi with the effective width B - 2e).
	/// </summary>
	void CalcExternal(float H)
	{
		USnap_Soils_Settings_Soil f = LSnap.Soils.Settings.GetSoilLayerAt(WallBase - 0.01f * V2.YAxis);
		if (f == null)
			return;
		USnap_Nails_Nail last = nails.NailList.Length == 0 ? null : nails.nail(nails.NailList.Length - 1);
		float L = last != null ? (float)last.L : (float)nails.L, dl = last != null ? (float)last.delta : (float)nails.delta;
		float t = RMath.TanDeg((float)wall.theta), tb = Mathf.Max(0, RMath.TanDeg(beta));
		float B = L * RMath.CosDeg(dl) + H * t, w2 = B - H * t;
		float h = H + w2 * tb, H2 = H + 0.5f * H * tb / (1 - 0.5f * tb);
		float kh = LSnap.Seismics.Kh, kv = LSnap.Seismics.Kv, psi = RMath.ATanDeg(kh / (1 - kv));
		float Kas = Ka(phi, beta, beta, 0, 0), KAE = Ka(phi, beta, beta, 0, psi);
		float V1 = gam * (H * B - H * H * t / 2) * 1000f, Vw = gam * w2 * w2 * tb / 2 * 1000f, F2 = qs * w2 * 1000f;
		float FTs = gam * h * h * Kas / 2 * 1000f, FTq = qs * Kas * h * 1000f, FT = FTs + FTq;
		float cb = RMath.CosDeg(beta), sb = RMath.SinDeg(beta);
		float A = LSnap.Seismics.A, Am = (1.45f - A) * A;
		float PIR = 0.5f * Am * gam * H2 * H * 1000f, PAE = gam * (1 - kv) * h * h * KAE / 2 * 1000f + FTq;
		// Moments about the toe of the weights and of the thrust.
		float x1 = (H * B * B / 2 - H * H * H * t * t / 6) / (H * B - H * H * t / 2);
		float W = V1 + Vw + F2, MR = V1 * x1 + Vw * (H * t + 2 * w2 / 3) + F2 * (H * t + w2 / 2);
		float FH = seis ? PAE * cb + PIR : FT * cb, FV = (seis ? PAE : FT) * sb;
		float MO = seis ? PAE * cb * h / 2 + PIR * H2 / 2 : (FTs * h / 3 + FTq * h / 2) * cb;
		float e = B / 2 - (MR + FV * B - MO) / (W + FV), Bp = Mathf.Max(B - 2 * Mathf.Abs(e), 0.001f);
		float sigma = (W + FV) / Bp / 1000f;
		float qult = (float)f.cohesion * f.Nc + 0.5f * f.GammaS * Bp * f.Ngamma + f.GammaS * Mathf.Max(0, (float)wall.Embedment) * f.Nq;
		float fsBC = seis ? 2.3f : 2.5f;
		checks.FSsl.w = FH > 0 ? ((float)f.cohesion * B * 1000f + (W + FV) * RMath.TanDeg(f.Phi)) / FH : 99;
		checks.ecc.w = e;
		checks.FSbc.w = sigma > 0 ? qult / sigma : 99;
		MarkFS(checks.FSsl, checks.FSsl.w, seis ? 1.1f : 1.5f);
		MarkFS(checks.FSbc, checks.FSbc.w, fsBC);
		float eMax = B / (seis ? 4 : 6);
		Mark(checks.ecc, Mathf.Abs(e) <= eMax ? 0 : 2, "|e| " + (Mathf.Abs(e) <= eMax ? "<=" : ">") + " B/" + (seis ? 4 : 6) + " = " + eMax.ToString("0.00") + " m");

		USnap_SnWall_ExStability_Vars1 v1 = TabVars.exVars;
		USnap_SnWall_ExStability_Vars2 v2 = TabVars.exVars2;
		USnap_SnWall_ExStability_Vars3 v3 = TabVars.exVars3;
		USnap_SnWall_ExStability_Vars4 v4 = TabVars.exVars4;
		if (v1 == null || v2 == null || v3 == null || v4 == null)
			return;
		v1.theta.w = 0;
		v1.beta.w = beta;
		v1.qs.w = qs;
		v1.phi.w = phi;
		v1.phi_f.w = f.Phi;
		v1.gamma1.w = gam;
		v1.gamma2.w = f.GammaS;
		v1.c.w = f.cohesion;
		v1.delta.w = beta;
		v2.B.w = B;
		v2.h.w = h;
		v2.Ngamma.w = f.Ngamma;
		v2.Nc.w = f.Nc;
		v2.Nq.w = f.Nq;
		v2.H2.w = H2;
		v2.Ka.w = Kas;
		v2.S.w = psi;
		v3.KAE.w = KAE;
		v3.FT.w = FT;
		v3.FH.w = FT * cb;
		v3.FV.w = FT * sb;
		v3.V2.w = Vw;
		v3.V1.w = V1;
		v3.F2.w = F2;
		v3.PAE.w = PAE;
		v3.PAEH.w = PAE * cb;
		v4.PAEV.w = PAE * sb;
		v4.A.w = A;
		v4.Am.w = Am;
		v4.PIR.w = PIR;
		v4.YIR.w = H2 / 2;
		v4.sigmaV.w = sigma;
		v4.q_ult.w = qult;
		v4.q_allow.w = qult / fsBC;
	}

	/// <summary>
	/// LRFD (FHWA GEC 7, 2015): the nail load T_max = K_A (gamma H + q_s) S_H S_V and the load at
	/// the nail head T_o = T_max (0.6 + 0.2 (S_max - 1)); the factored resistances of the facing
	/// in flexure (both directions), punching and headed-stud tension over T_o, of each nail in
	/// pullout behind the slip surface and in tension over T_max, and the facing's reinforcement
	/// ratios against their limits. LRFD_all also checks a cast-in-place wall's temporary facing.
	/// </summary>
	void CalcLRFD(float H)
	{
		RProject_Settings set = Pkg.Project.Settings;
		if (set.facing == null || set.pullout == null || set.nailTension == null)
			return;
		float Sv = nails.S_V, Sh = nails.S_H, Smax = Mathf.Max(Sv, Sh);
		float Tmax = KA * (gam * H + qs) * Sh * Sv, To = Tmax * (0.6f + 0.2f * (Smax - 1));
		USnap_Facing_sc sc = IsSC ? wall.sc : IsCIP && set.isLRFD_all ? wall.cip.sc : null;
		USnap_Facing_cip cip = IsCIP ? wall.cip : null;
		float RFF = float.PositiveInfinity, RFP = float.PositiveInfinity, RFH = float.NaN;
		USnap_SnWall_LRFD_Vars1 l1 = TabVars.lrfd_Vars_1;
		USnap_SnWall_LRFD_Vars2 l2 = TabVars.lrfd_Vars_2;
		USnap_SnWall_LRFD_Vars3 l3 = TabVars.lrfd_Vars_3;
		USnap_SnWall_LRFD_Vars4 l4 = TabVars.lrfd_Vars_4;
		USnap_SnWall_LRFD_Vars5 l5 = TabVars.lrfd_Vars_5;
		// The temporary facing first; the permanent facing's values are the ones shown.
		for (int k = 0; k < 2; k++)
		{
			bool temp = k == 0;
			if (temp ? sc == null || sc.shotcrete == null || sc.plate == null : cip == null || cip.concrete == null)
				continue;
			float fc = temp ? sc.shotcrete.f_cp / 1000f : cip.concrete.f_cp / 1000f, h = temp ? sc.shotcrete.hc_sc : cip.concrete.hc_cip;
			float CF = temp ? sc.shotcrete.CF_sc : cip.concrete.CF_cip, CP = temp ? (float)sc.shotcrete.C_P : 1;
			USnap_Facing_mesh mesh = temp ? (sc.HasMesh ? sc.mesh : null) : (cip.HasMesh ? cip.mesh : null);
			USnap_Facing_bars bars = temp ? (sc.HasBars ? sc.bars : null) : (cip.HasBars ? cip.bars : null);
			float avm, avn, ahm, ahn, Tvm, Tvn, Thm, Thn;
			Steel(mesh, bars, true, out avm, out avn, out Tvm, out Tvn);
			Steel(mesh, bars, false, out ahm, out ahn, out Thm, out Thn);
			float rff = CF * Mathf.Min((Moment(Tvn, h / 2, fc) + Moment(Tvm, h / 2, fc)) * 8 * Sh / Sv, (Moment(Thn, h / 2, fc) + Moment(Thm, h / 2, fc)) * 8 * Sv / Sh) / 1000f;
			USnap_Facing_cip_stud stud = !temp && cip.HasStuds ? cip.stud : null;
			float hC, DCp;
			Cone(stud, sc, h, out hC, out DCp);
			float VF = 0.33f * Mathf.Sqrt(fc) * Mathf.PI * DCp * hC / 1000f;
			RFF = Mathf.Min(RFF, rff);
			RFP = Mathf.Min(RFP, CP * VF);
			if (IsSC == temp)
			{
				float fy = avm > 0 ? Tvm / avm : bars != null ? (float)bars.ReBar_Fy : 414;
				float[] rho = new float[] { avn, avm, ahn, ahm }.Select(a => a / (1000f * h / 2) * 100).ToArray();
				float rmin = 20 * Mathf.Sqrt(fc) / fy, rmax = 50 * fc / fy * 600 / (600 + fy);
				if (l1 != null && l2 != null && l3 != null)
				{
					l1.phi_FF.w = set.facing.Phi_FF;
					l1.R_FF.w = rff;
					l1.T_o.w = To;
					l1.C_F.w = CF;
					l1.h.w = h;
					l1.a_vn.w = avn;
					l1.a_vm.w = avm;
					l1.a_hn.w = ahn;
					l1.a_hm.w = ahm;
					l2.f_yf.w = fy;
					l2.T_max.w = Tmax;
					l2.S_max.w = Smax;
					l2.A_VH.w = (avn - avm) * Sh;
					l2.A_HH.w = (ahn - ahm) * Sv;
					l2.rho_min.w = rmin;
					l2.rho_max.w = rmax;
					l2.f_cp.w = fc * 1000f;
					l3.rho_vn.w = rho[0];
					l3.rho_vm.w = rho[1];
					l3.rho_hn.w = rho[2];
					l3.rho_hm.w = rho[3];
					l3.phi_FP.w = set.facing.Phi_FP;
					l3.R_FP.w = CP * VF;
					l3.V_F.w = VF;
					l3.C_P.w = CP;
					l3.D_Cp.w = DCp / 1000f;
					l3.h_C.w = hC / 1000f;
				}
				checks.rho.w = new V2(rho.Min(), rho.Max());
				bool ok = rho.Min() >= rmin && rho.Max() <= rmax;
				Mark(checks.rho, ok ? 0 : 2, "{r}_min^ = " + rmin.ToString("0.00") + "% to {r}_max^ = " + rmax.ToString("0.00") + "%" + (ok ? ", OK" : ", not OK"));
			}
			if (l4 != null)
			{
				l4.L_BP.w = sc != null && sc.plate != null ? sc.plate.b_PL / 1000f : 0;
				l4.h_t.w = sc != null && sc.shotcrete != null ? sc.shotcrete.hc_sc / 1000f : 0;
			}
			if (stud != null)
			{
				float AS = Mathf.PI * stud.dhs_stud * stud.dhs_stud / 4;
				RFH = stud.N_H * AS * stud.Fy_stud / 1000f;
				if (l4 != null && l5 != null)
				{
					l4.S_HS.w = stud.Shs_stud / 1000f;
					l4.L_S.w = stud.Lh_stud / 1000f;
					l4.t_H.w = stud.th_stud / 1000f;
					l4.t_P.w = stud.PThick_stud / 1000f;
					l5.phi_FH.w = set.facing.Phi_FH;
					l5.R_FH.w = RFH;
					l5.N_H.v = stud.N_H;
					l5.A_S.w = AS;
					l5.f_yhs.w = stud.Fy_stud;
				}
				USnap_SnWall_LRFD_Vars6 l6 = TabVars.lrfd_Vars_6;
				if (l6 != null)
				{
					l6.A_E.w = Mathf.PI / 4 * (l6.D_E - 0.9743f / l6.n_t).Sqr();
					l6.A_H.w = Mathf.PI * stud.dh_stud * stud.dh_stud / 4;
					l6.t_H.w = stud.th_stud;
					l6.D_H.w = stud.dh_stud;
					l6.D_S.w = stud.dhs_stud;
				}
			}
		}
		MarkRatio(checks.FlexureRatio, set.facing.Phi_FF * RFF / To);
		MarkRatio(checks.PunchingRatio, set.facing.Phi_FP * RFP / To);
		if (float.IsNaN(RFH))
		{
			checks.StudRatio.w = 0;
			checks.StudRatio.Description = checks.StudRatio.OriginalDescription;
		}
		else
			MarkRatio(checks.StudRatio, set.facing.Phi_FH * RFH / To);

		// Each nail: pullout over its length behind the slip surface (L_fail from the global
		// stability), and tension of its bar (grade 150 bars take the high-strength factors).
		float ratio = float.PositiveInfinity;
		foreach (USnap_Nails_Nail n in nails.NailList.Items)
		{
			USnap_Bars_Bar bar = n.bar ?? nails.bar;
			if (bar == null)
				continue;
			bool high = bar.Bar_Fy >= 800;
			n.phi_T.w = seis ? (high ? set.nailTension.Phi_T_seis_high : set.nailTension.Phi_T_seis_mild) : (high ? set.nailTension.Phi_T_static_high : set.nailTension.Phi_T_static_mild);
			n.R_T.w = bar.BarArea() * bar.Bar_Fy / 1000f;
			float lf = float.IsNaN(n.L_fail.w) ? 0 : Mathf.Max(0, (float)n.L_fail), len = Mathf.Max(0, (float)n.L - lf), rpo = 0, fpo = 1;
			V2 dir = (n.EndPoint.w - n.StartPoint.w).Normalize;
			for (int i = 0; i < 20 && len > 0; i++)
			{
				USnap_Soils_Settings_Soil soil = LSnap.Soils.Settings.GetSoilLayerAt(n.StartPoint.w + dir * (lf + (i + 0.5f) * len / 20));
				rpo += Mathf.PI * bar.D / 1000f * soil.qu * len / 20;
				fpo = Mathf.Min(fpo, soil.Phi_PO > 0 ? (float)soil.Phi_PO : (float)set.pullout.Phi_PO_all);
			}
			n.phi_PO.w = fpo;
			n.R_PO.w = rpo;
			if (n.isInstalled || nailN == 0)
				ratio = Mathf.Min(ratio, Mathf.Min(fpo * rpo, n.phi_T * n.R_T) / Tmax);
		}
		if (!float.IsInfinity(ratio))
			MarkRatio(checks.NailRatio, ratio);
	}

	static void MarkRatio(REntryFloat e, float ratio)
	{
		e.w = ratio;
		Mark(e, ratio >= 1 ? 0 : 2, ratio >= 1 ? "resistance >= load, OK" : "resistance < load, not OK");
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
		nails.DrawNailLines(transform, r);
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

		USnap_Nails.DrawNails3D(nails, nailObjs3D, transform, width);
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
