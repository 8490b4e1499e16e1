using System;
using System.Collections.Generic;
#if !UNITY_5_3_OR_NEWER
using Vector2 = System.Numerics.Vector2;
#endif
using LorriMex;
#if UNITY_5_3_OR_NEWER
using UnityEngine;
using VectorExtensions;
#endif

// ReSharper disable AccessToStaticMemberViaDerivedType
// ReSharper disable once CheckNamespace

[Serializable, RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test loading data")]
public class SNProof_Test : RTab
{
    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Creep", ERAtt.Description, "Creep acceptance",
        ERAtt.ReadOnly, ERAtt.Format, "0.00000", ERAtt.FormatUS, "0.0000000", ERAtt.Unit, "mm")]
    public REntryFloat Creep;

    [RAtt(ERAtt.Name, "TMA", ERAtt.Description, "Total movement acceptance", ERAtt.ReadOnly, ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0000", ERAtt.Unit, "mm")]
    public REntryFloat TMA;

    [RAtt(ERAtt.Name, "Readings", ERAtt.Description, "Load, copy, or paste gauge readings",
        ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
    public REntryList Sample;

    [RAtt(ERAtt.Name, "Gauge Data", ERAtt.Description, "Gauge readings for load tests",
        ERAtt.CanAddItems, false)]
    public REntryList DataList;

	public V2s pm1;
	public V2s pm2;
	public V2s PL_AE;

	public List<V2s> pm = new List<V2s>();
	public List<V2s> tmr = new List<V2s>();

	public SNProof_Test() : base()
	{
	}

	public SNProof SNProof { get { return ParentTab as SNProof; } }
	public SNProof_Design Design { get { return SNProof == null ? null : SNProof.Design; } }
	public SNProof_Test_Sample sample { get { return Sample.Items[0] as SNProof_Test_Sample; } }
	public SNProof_Test_Data data(int i) { return DataList.Items[i] as SNProof_Test_Data; }

	public override void Load(RLoadStream b)
	{
		OnDestroy();
		base.Load(b);
		Calc();
	}

	private readonly List<GameObject> lines = new List<GameObject>();
	private readonly List<GameObject> linePnts = new List<GameObject>();
	private readonly List<GameObject> lines2 = new List<GameObject>();
	private readonly List<GameObject> linePnts2 = new List<GameObject>();

	private readonly List<GameObject> legend = new List<GameObject>();
	private readonly List<RText3D> legendTexts = new List<RText3D>();

	public override void DrawGui2()
	{
		base.DrawGui2();
		var visible = IsSelected() || Design.IsSelected() || SNProof.Report.IsSelected();
		if (!visible)
			return;

		var ev = Pkg.currentEvent;
		if (ev == null)
			return;

		var cam = Pkg.cameraPanelView.GetComponent<Camera>();
		var mousePos = ev.mousePosition;
		mousePos.y = cam.pixelHeight - mousePos.y;
		var ray = cam.ScreenPointToRay(mousePos);
		const float MaxDistance = float.PositiveInfinity;
		const int PlotLayerMask = 1 << 9;
		var noHit = !Physics.Raycast(ray, out var hit, MaxDistance, PlotLayerMask);
		var v = noHit ? V2.Empty : new V2(hit.point.x, hit.point.y);

		var a = SNProof.Axes;
		if (GUIUtility.hotControl == 0 && !noHit)
		{
			if (v.Inside(a.minw.ToV2XY, a.maxw.ToV2XY))
			{
				var p = a.ToLocalXY(v);
				var s = U.IsSI
					? p.x + " kN, " + p.y + " mm, " + p.x / 4.44822f + " kip, " + p.y / 25.4f + " in"
					: p.x + " kip, " + p.y + " in, " + p.x * 4.44822f + " kN, " + p.y * 25.4f + " mm";
				RBase.Status(s);
			}
			else
			{
				RBase.Status("");
			}
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		Calc();
		base.ValueChanged(entry, prevVal, save);
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (selected)
		{
			CalcGraph();
		}
	}

	public void CalcGraph()
	{
		var visible = IsSelected() || Design.IsSelected() || SNProof.Report.IsSelected();

		Calc();
		if (visible)
		{
			CalcAxis();
		}

		if (visible)
		{
			var shift = false;
			for (var i = 17; i < DataList.Length; i++)
			{
				var d = data(i);
				if (Design.VerificationTest)
				{
					if (d.IsDTL_Empty)
					{
						d.CanShow = shift;
					}
					else
					{
						d.CanShow = true;
						shift = !string.IsNullOrEmpty(d.Dial1.vStr);
					}
				}
				else
				{
					d.CanShow = false;
				}
			}

			// plot measurements
			var lineCount = 0;
			var thick = 0.25f;
			var lineColor = RColor.Brown;
			for (var i = 1; i < pm1.Count; i++)
			{
				var a = SNProof.Axes.ToGlobalXY(pm1[i - 1]).ToV3XY - V3.ZAxis * 0.05f;
				var b = SNProof.Axes.ToGlobalXY(pm1[i]).ToV3XY - V3.ZAxis * 0.05f;
				if (lineCount == lines.Count)
					lines.Add(null);
				lines[lineCount] = Pkg.DrawLine(lines[lineCount], transform, a, b, thick, lineColor, 0);
				lineCount++;
			}

			lineColor = Color.green;
			for (var i = 1; i < pm2.Count; i++)
			{
				var a = SNProof.Axes.ToGlobalXY(pm2[i - 1]).ToV3XY - V3.ZAxis * 0.05f;
				var b = SNProof.Axes.ToGlobalXY(pm2[i]).ToV3XY - V3.ZAxis * 0.05f;
				if (lineCount == lines.Count)
					lines.Add(null);
				lines[lineCount] = Pkg.DrawLine(lines[lineCount], transform, a, b, thick, lineColor, 0);
				lineCount++;
			}

			for (var i = lines.Count - 1; i >= lineCount; i--)
			{
				Destroy(lines[i]);
				lines.RemoveAt(i);
			}

			var pntCount = 0;

			for (var i = 0; i < pm1.Count; i++)
			{
				var p = SNProof.Axes.ToGlobalXY(pm1[i]).ToV3XY - V3.ZAxis * 0.05f;

				if (pntCount == linePnts.Count)
					linePnts.Add(null);
				linePnts[pntCount] = Pkg.DrawSphere(linePnts[pntCount], transform, p, thick, RColor.Brown, 10);
				pntCount++;
			}

			for (var i = 0; i < pm2.Count; i++)
			{
				var p = SNProof.Axes.ToGlobalXY(pm2[i]).ToV3XY - V3.ZAxis * 0.05f;

				if (pntCount == linePnts.Count)
					linePnts.Add(null);
				linePnts[pntCount] = Pkg.DrawSphere(linePnts[pntCount], transform, p, thick, Color.green, 10);
				pntCount++;
			}

			for (var i = linePnts.Count - 1; i >= pntCount; i--)
			{
				Destroy(linePnts[i]);
				linePnts.RemoveAt(i);
			}

			// plot reference line
			if (PL_AE != null)
			{
				lineCount = 0;
				lineColor = RColor.LightBlue;
				for (var i = 1; i < PL_AE.Count; i++)
				{
					var a = SNProof.Axes.ToGlobalXY(PL_AE[i - 1]).ToV3XY - V3.ZAxis * 0.05f;
					var b = SNProof.Axes.ToGlobalXY(PL_AE[i]).ToV3XY - V3.ZAxis * 0.05f;
					if (lineCount == lines2.Count)
						lines2.Add(null);
					lines2[lineCount] = Pkg.DrawLine(lines2[lineCount], transform, a, b, thick, lineColor, 0);
					lineCount++;
				}

				for (var i = lines2.Count - 1; i >= lineCount; i--)
				{
					Destroy(lines2[i]);
					lines2.RemoveAt(i);
				}

				pntCount = 0;

				for (var i = 0; i < PL_AE.Count; i++)
				{
					var p = SNProof.Axes.ToGlobalXY(PL_AE[i]).ToV3XY - V3.ZAxis * 0.05f;

					if (pntCount == linePnts2.Count)
						linePnts2.Add(null);
					linePnts2[pntCount] = Pkg.DrawSphere(linePnts2[pntCount], transform, p, thick, lineColor, 10);
					pntCount++;
				}

				for (var i = linePnts2.Count - 1; i >= pntCount; i--)
				{
					Destroy(linePnts2[i]);
					linePnts2.RemoveAt(i);
				}
			}

			// legend

			for (var i = legend.Count; i < 6; i++)
				legend.Add(null);

			var p3 = new V3((SNProof.Axes.minw.x + SNProof.Axes.maxw.x) / 2 - 2, SNProof.Axes.minw.y - 1.5f,
				-0.2f);
			var p4 = p3 + V3.XAxis * 1;
			var th = Pkg.panelTextHeight * 0.75f;

			legend[0] = Pkg.DrawLine(legend[0], transform, p3, p4, thick, RColor.Brown, 0);
			legend[1] = Pkg.DrawSphere(legend[1], transform, (p3 + p4) / 2, thick, RColor.Brown, 10);
			foreach (var t in legendTexts)
			{
				Destroy(t.gameObject);
			}
			legendTexts.Clear();

			legendTexts.Add(new RText3D(SNProof.Axes.gameObject, p4 + V3.XAxis * 0.1f, "Dial gauge 1", th,
				TextAnchor.MiddleLeft));

			if (pm2.Count > 0)
			{
				p3.v.y -= 0.5f;
				p4.v.y -= 0.5f;
				legend[2] = Pkg.DrawLine(legend[2], transform, p3, p4, thick, Color.green, 0);
				legend[3] = Pkg.DrawSphere(legend[3], transform, (p3 + p4) / 2, thick, Color.green, 10);
				legendTexts.Add(new RText3D(SNProof.Axes.gameObject, p4 + V3.XAxis * 0.1f, "Dial gauge 2", th,
					TextAnchor.MiddleLeft));
			}

			p3.v.y -= 0.5f;
			p4.v.y -= 0.5f;
			legend[4] = Pkg.DrawLine(legend[4], transform, p3, p4, thick, RColor.LightBlue, 0);
			legend[5] = Pkg.DrawSphere(legend[5], transform, (p3 + p4) / 2, thick, RColor.LightBlue, 10);
			legendTexts.Add(new RText3D(SNProof.Axes.gameObject, p4 + V3.XAxis * 0.1f,
				"0.8 PL/AE", th, TextAnchor.MiddleLeft));

			p3 = new V3((SNProof.Axes.minw.x + SNProof.Axes.maxw.x) / 2f, SNProof.Axes.maxw.y + 0.1f, -0.2f);
			legendTexts.Add(new RText3D(SNProof.Axes.gameObject, p3,
				SNProof.Design.testType.TestType.GetVString() + " test - elastic movement",
				th * 3, TextAnchor.LowerCenter));

			CalcAxis();
		}

		if (legendTexts != null)
			foreach (var t in legendTexts)
			{
				if (t != null)
					t.gameObject.Active(visible);
			}

		if (legend != null)
			foreach (var t in legend)
				if (t != null)
					t.gameObject.Active(visible);
		if (lines != null)
			foreach (var t in lines)
			{
				if (t != null && t.gameObject != null)
					t.gameObject.Active(visible);
			}

		if (linePnts != null)
			foreach (var t in linePnts)
			{
				if (t != null && t.gameObject != null)
					t.gameObject.Active(visible);
			}

		if (lines2 != null)
			foreach (var t in lines2)
			{
				if (t != null && t.gameObject != null)
					t.gameObject.Active(visible);
			}

		if (linePnts2 != null)
			foreach (var t in linePnts2)
			{
				if (t != null && t.gameObject != null)
					t.gameObject.Active(visible);
			}
	}

	public override void Calc()
	{
		if (Design == null)
			return;

		var e = (float)Design.A_S * (float)Design.E;
		e = e > 0 ? 0.13961902f * (float)Design.L / e * 1000f : 0f;
		if (U.IsSI)
			e = e * 0.17505163f;

		pm.Clear();
		for (var i = 0; i < 3; i++)
			pm.Add(new V2s());

		for (var i = 0; i < (Design.ProofTest ? 17 : DataList.Length) && i < DataList.Length; i++)
		{
			var d = data(i);
			if (!string.IsNullOrEmpty(d.P.vStr))
			{
				if (!string.IsNullOrEmpty(d.Dial1.vStr))
					pm[0].Add(new V2(d.P.v, d.Dial1.v));
				if (!string.IsNullOrEmpty(d.Dial2.vStr))
					pm[1].Add(new V2(d.P.v, d.Dial2.v));
				if (e > 0)
					pm[2].Add(new V2(d.P.v, d.P.v * e));
			}
		}

		// creep movement measurements

		if (SNProof != null && SNProof.CreepMovement != null &&
		    SNProof.CreepMovement.DataList != null && SNProof.CreepMovement.DataList.Items != null)
		{
			SNProof.CreepMovement.DataList.Items.ClearObjects();
			SNProof.CreepRate.DataList.Items.ClearObjects();
			for (var i = 6; i < (Design.ProofTest ? 17 : DataList.Length) && i < DataList.Length; i++)
			{
				var d = data(i);
				if (!string.IsNullOrEmpty(d.LI.vStr) && !string.IsNullOrEmpty(d.P.vStr))
				{
					for (var j = 0; i + j < DataList.Length && (j == 0 || string.IsNullOrEmpty(data(i + j).LI.vStr)); j++)
					{
						var dd = data(i + j);
						var time = dd.HT.v.Before(" min").ToFloat();
						if (!string.IsNullOrEmpty(dd.Dial1.vStr) || !string.IsNullOrEmpty(dd.Dial2.vStr))
						{
							if (SNProof.CreepMovement.DataList.AppendNewRowItem(SNProof.CreepMovement) is
							    SNProof_CreepMovement_Data nd)
							{
								nd.LI.v = dd.LI;
								nd.Time.w = time;
								nd.Creep1.w = string.IsNullOrEmpty(dd.Dial1.vStr) ? float.NaN : dd.Dial1.w;
								nd.Creep2.w = string.IsNullOrEmpty(dd.Dial2.vStr) ? float.NaN : dd.Dial2.w;

								if (SNProof.CreepRate.DataList.AppendNewRowItem(SNProof.CreepRate) is SNProof_CreepRate_Data
								    nd2)
								{
									nd2.LI.v = dd.LI;
									nd2.Time.w = time;

									if (string.IsNullOrEmpty(dd.Dial1.vStr))
									{
										nd2.Creep1.w = float.NaN;
									}
									else
									{
										nd2.Creep1.w = float.NaN;
										var prev = (i + j - 1 >= 0 && !string.IsNullOrEmpty(data(i + j - 1).Dial1.vStr) && !string.IsNullOrEmpty(data(i + j - 1).HT.v) && !data(i + j - 1).HT.v.StartsWith("<"))
											? data(i + j - 1)
											: null;
										var next = (i + j + 1 < DataList.Length && !string.IsNullOrEmpty(data(i + j + 1).Dial1.vStr))
											? data(i + j + 1)
											: null;
										if (prev != null && next != null)
										{
											var prevTime = prev.HT.v.Before(" min").ToFloat();
											var nextTime = next.HT.v.Before(" min").ToFloat();
											nd2.Creep1.v = (((dd.Dial1.v - prev.Dial1.v) / (time - prevTime)) +
											                ((next.Dial1.v - dd.Dial1.v) / (nextTime - time))) / 2;
										}
										else if (next != null)
										{
											var nextTime = next.HT.v.Before(" min").ToFloat();
											nd2.Creep1.v = (next.Dial1.v - dd.Dial1.v) / (nextTime - time);
										}
										else if (prev != null)
										{
											var prevTime = prev.HT.v.Before(" min").ToFloat();
											nd2.Creep1.v = (dd.Dial1.v - prev.Dial1.v) / (time - prevTime);
										}
									}

									if (string.IsNullOrEmpty(dd.Dial2.vStr))
									{
										nd2.Creep2.w = float.NaN;
									}
									else
									{
										nd2.Creep2.w = float.NaN;
										var prev = (i + j - 1 >= 0 && !string.IsNullOrEmpty(data(i + j - 1).Dial2.vStr) && !string.IsNullOrEmpty(data(i + j - 1).HT.v) && !data(i + j - 1).HT.v.StartsWith("<")) ? data(i + j - 1) : null;
										var next = (i + j + 1 < DataList.Length && !string.IsNullOrEmpty(data(i + j + 1).Dial2.vStr)) ? data(i + j + 1) : null;
										if (prev != null && next != null)
										{
											var prevTime = prev.HT.v.Before(" min").ToFloat();
											var nextTime = next.HT.v.Before(" min").ToFloat();
											nd2.Creep2.w = (((dd.Dial2 - prev.Dial2) / (time - prevTime)) +
											                ((next.Dial2 - dd.Dial2) / (nextTime - time))) / 2;
										}
										else if (next != null)
										{
											var nextTime = next.HT.v.Before(" min").ToFloat();
											nd2.Creep2.w = (next.Dial2 - dd.Dial2) / (nextTime - time);
										}
										else if (prev != null)
										{
											var prevTime = prev.HT.v.Before(" min").ToFloat();
											nd2.Creep2.w = (dd.Dial2 - prev.Dial2) / (time - prevTime);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// creep

		if (DataList.Length > 17)
		{
			if (Design.ProofTest)
			{
				if (!string.IsNullOrEmpty(data(16).Dial1.vStr))
				{
					Creep.w = data(16).Dial1 - data(12).Dial1;
					Creep.OriginalDescription = "Creep acceptance, 60 min - 10 min reading";
					Creep.Warning(U.IsUS ? Creep.v < 0.08f : Creep.v < 2,
						"Creep acceptance must be less than " + (U.IsUS ? "0.08 inches" : "2 mm") + " - OK",
						"Creep acceptance must be less than " + (U.IsUS ? "0.08 inches" : "2 mm") + " - Not OK");
				}
				else
				{
					Creep.w = data(11).Dial1 - data(8).Dial1;
					Creep.OriginalDescription = "Creep acceptance, 6 min - 2 min reading";
					Creep.Warning(U.IsUS ? Creep.v < 0.04f : Creep.v < 1,
						"Creep acceptance must be less than " + (U.IsUS ? "0.04 inches" : "1 mm") + " - OK",
						"Creep acceptance must be less than " + (U.IsUS ? "0.04 inches" : "1 mm") + " - Not OK");
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(data(16).Dial1.vStr))
				{
					Creep.w = data(16).Dial1 - data(12).Dial1;
				}
				else
				{
					Creep.w = data(17).Dial1 - data(12).Dial1;
				}
				Creep.OriginalDescription = "Creep acceptance, 60 min - 10 min reading";
				Creep.Warning(U.IsUS ? Creep.v < 0.08f : Creep.v < 2,
					"Creep Acceptance must be less than " +
					(U.IsUS ? "0.08 inches" : "2 mm") + " - OK",
					"Creep Acceptance must be less than " +
					(U.IsUS ? "0.08 inches" : "2 mm") + " - Not OK");
			}

			data(0).LI.Warning(true, "Creep test - hold for 60-minute minimum", string.Empty);
		}

		pm1 = new V2s();
		pm2 = new V2s();
		for (var i = 0; i < (Design.ProofTest ? 17 : DataList.Length) && i < DataList.Length; i++)
		{
			var d = data(i);
			if (d.P.v.IsNotEmpty() && !float.IsNaN(d.P.v) && !string.IsNullOrEmpty(d.P.vStr) && d.P.v > 0)
			{
				if (!string.IsNullOrEmpty(d.Dial1.vStr))
				{
					var v = new V2(d.P.v, d.Dial1.v);
					if (pm1.Count == 0 ||
					    !pm1[pm1.Count - 1].AboutEquals(v))
					{
						pm1.Add(v);
					}
				}

				if (!string.IsNullOrEmpty(d.Dial2.vStr))
				{
					var v = new V2(d.P.v, d.Dial2.v);
					if (pm2.Count == 0 ||
					    !pm2[pm2.Count - 1].AboutEquals(v))
					{
						pm2.Add(v);
					}
				}
			}
		}

		e = Design.A_S / 645.16f * Design.E / 6.89476f * 1000f;
		if (e > 0)
		{
			// PL / AE
			e = Design.L / 0.3048f * 12 / e;
			PL_AE = new V2s();
			for (var i = 0; i < pm1.Count; i++)
			{
				var v = pm1[i];
				PL_AE.Add(new V2(v.x, e * v.x * (U.IsUS ? 0.8f : 0.8f * 25.4f / 4.44822f)));
			}

			if (PL_AE.Count > 0)
			{
				TMA.v = PL_AE[PL_AE.Count - 1].y;
				TMA.Warning(TMA.v < (pm1.Count > 0 ? pm1[pm1.Count - 1].y : 0),
					"TMA OK - Final dial gauge value is greater than TMA result",
					"Final dial gauge value must be GREATER than TMA result");
			}
		}

		if (DataList.Length <= 1)
		{
			sample.SampleB();
		}
		else
		{
			CenterDrawing();
		}
	}

	public RMinMax GetMinMax()
	{
		var mm = new RMinMax();
		mm.Init();
		if (pm1 != null)
			foreach (var v in pm1)
				mm.ClampMinMax(v.ToV3XY);
		if (pm2 != null)
			foreach (var v in pm2)
				mm.ClampMinMax(v.ToV3XY);
		if (PL_AE != null)
			foreach (var v in PL_AE)
				mm.ClampMinMax(v.ToV3XY);
		return mm;
	}

	public override void CalcAxis()
	{
		var visible = IsSelected() || Design.IsSelected() || SNProof.Report.IsSelected();
		if (!visible)
			return;

		var a = SNProof.Axes;
		a.minw = new V3(-7, -9, -0.2f);
		a.maxw = new V3(8, 6, -0.2f);
		var mm = GetMinMax();
		a.minv = mm.Min;
		a.maxv = mm.Max;
		RBase.Swap(ref a.minv.v.y, ref a.maxv.v.y);
		a.xTitle = "Test Load P";
		a.xUnit = U.GetUnitFromSI("kN");
		a.yTitle = "Movement";
		a.yUnit = U.GetUnitFromSI("mm");
		a.IsLog10.x = 0;
		a.Calc_XYAxis(SNProof);
	}

	public void CenterDrawing()
	{
		if (pm1.Count < 2)
			return;

		var r = pm1.GetMinMax(); // measurements
		var center = r.Center(); // measurement center
		center.y = 0;

		// center measurements
		SNProof.ScreenPlane.transform.position = V3.zero;
		SNProof.FloorPlane.transform.position = new V3(0, -5, 0);

		Pkg.mainCamera.transform.localPosition = new V3(Pkg.mainCamera.transform.localPosition.x, 2.222f,
			Pkg.mainCamera.transform.localPosition.z);
		Pkg.characterController.transform.position = new V3(-5, -4.1f, -40);
		Pkg.characterController.transform.EulerAnglesInDegrees(0, 0, 0);
		RPackage.This.cameraRotator.Tilt = 0f;
		RPackage.This.cameraRotator.Spin = 0f;
	}
}
