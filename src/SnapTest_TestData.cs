/*
 * Turns a grid of load-test gauge readings into results and a graph. Load reads the stored data
 * and then runs Calc. Calc builds the load/movement series and the averaged dial readings,
 * rebuilds the sibling creep movement and creep rate tables, and sets Creep and TMA with their
 * pass or fail messages. CalcGraph runs Calc each time. Only when this tab, the design or the
 * report is selected does it set the axes, draw reusable line and sphere objects with a legend,
 * and switch their visibility. Saved edits in a row call back into CalcGraph, and DrawGui2 shows
 * the cursor position in both unit systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorriMex;
using UnityEngine;
using RProp;

/// <summary>
/// Tab holding the readings grid and the derived results; its parent must be a SnapTest_TestBase,
/// whose own parent is the SnapTest.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "Test", ERAtt.Description, "Test loading data")]
public class SnapTest_TestData : RTab
{

	public SnapTest_TestData() : base() { }

	/// <summary>
	/// Parent chain: this tab's parent is the test base and its parent is the snap test; Design
	/// returns null instead of reading through a parent that is not a test base.
	/// </summary>
	public SnapTest SnapTest { get { return TestBase.ParentTab as SnapTest; } }
	public SnapTest_TestBase TestBase { get { return ParentTab as SnapTest_TestBase; } }
	public SnapTest_Design Design { get { return TestBase == null ? null : TestBase.Design; } }

	/// <summary>
	/// Written by Calc as a Dial1 difference between fixed rows; the user cannot edit it.
	/// </summary>
	[RAtt(ERAtt.CanBeNull, ERAtt.Name, "Creep", ERAtt.Description, "Creep acceptance", ERAtt.ReadOnly, ERAtt.Format, "0.00000", ERAtt.FormatUS, "0.0000000", ERAtt.Unit, "mm")]
	public REntryFloat Creep;

	/// <summary>
	/// Set by Calc to the y value of the last PL_AE point, the 0.8 PL/AE movement at the highest
	/// plotted load.
	/// </summary>
	[RAtt(ERAtt.Name, "TMA", ERAtt.Description, "Total movement acceptance", ERAtt.ReadOnly, ERAtt.Format, "0.00", ERAtt.FormatUS, "0.0000", ERAtt.Unit, "mm")]
	public REntryFloat TMA;


	/// <summary>
	/// Holds a single item, read through the sample accessor as item 0.
	/// </summary>
	[RAtt(ERAtt.Name, "Readings", ERAtt.Description, "Load, copy, or paste gauge readings", ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
	public REntryList Sample;

	/// <summary>
	/// Row positions carry meaning: Calc reads rows 6, 8, 11, 12, 16 and 17 directly, and CalcGraph
	/// treats rows from 17 on as extra verification rows.
	/// </summary>
	[RAtt(ERAtt.Name, "Gauge Data", ERAtt.Description, "Gauge readings for load tests", ERAtt.CanAddItems, false)]
	public REntryList DataList;

	/// <summary>
	/// Scene objects reused across redraws for the pmAvg segments and points; entries beyond the
	/// current series length are destroyed.
	/// </summary>
	private List<GameObject> lines = new List<GameObject>();
	private List<GameObject> linePnts = new List<GameObject>();
	/// <summary>
	/// Points of (load, average dial), rebuilt on each Calc; a point equal to the one before it is
	/// not added.
	/// </summary>
	public V2s pmAvg;

	/// <summary>
	/// Reused scene objects for the PL_AE segments and points, managed the same way as lines and
	/// linePnts.
	/// </summary>
	private List<GameObject> lines2 = new List<GameObject>();
	private List<GameObject> linePnts2 = new List<GameObject>();
	/// <summary>
	/// Replaced only when the EA product is positive; otherwise it keeps its earlier value, which
	/// starts as null.
	/// </summary>
	public V2s PL_AE;

	/// <summary>
	/// Six legend slots are kept, but only slots 0, 1, 4 and 5 are drawn.
	/// </summary>
	private List<GameObject> legend = new List<GameObject>();
	private List<RText3D> legendTexts = new List<RText3D>();

	/// <summary>
	/// Cleared and refilled with three series on each Calc; series 2 stays empty when the first
	/// movement factor is zero.
	/// </summary>
	public List<V2s> pm = new List<V2s>();		/// three data lines P - dial1, P - dial2, P - TMA
	public List<V2s> tmr = new List<V2s>();

	/// <summary>
	/// Data accessors
	/// </summary>
	public SnapTest_TestData_Sample sample { get { return Sample.Items[0] as SnapTest_TestData_Sample; } }
	/// <summary>
	/// Casts the row at index i with no range check, so callers must keep i below DataList.Length.
	/// </summary>
	public SnapTest_TestData_Data data(int i) { return DataList.Items[i] as SnapTest_TestData_Data; }

	/// <summary>
	/// Handle custom load
	/// </summary>
	/// <param name="b"></param>
	public override void Load(RLoadStream b)
	{
		// OnDestroy runs first so scene objects from the earlier state are cleared before the
		// fields are replaced; Calc then refreshes the derived rows and results from the loaded
		// readings.
		OnDestroy(); base.Load(b); Calc();
	}

	/// <summary>
	/// Show cursor values
	/// </summary>
	public override void DrawGui2()
	{
		// The cursor readout uses the same visibility test as CalcGraph and CalcAxis, so it
		// appears only while the graph is shown.
		base.DrawGui2(); bool show = IsSelected() || Design.IsSelected() || TestBase.Report.IsSelected(); if (!show) return;

		Event e = Pkg.currentEvent;
		if (e != null)
		{
			// The GUI event measures y from the top and the camera measures it from the bottom, so
			// y is flipped against pixelHeight before the ray is cast.
			Camera main = Pkg.cameraPanelView.GetComponent<Camera>(); Vector2 p = e.mousePosition; 
			p.y = (main.pixelHeight - p.y);
			Ray ray = main.ScreenPointToRay(p); RaycastHit hit;
			bool isHit = Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << RPackage.panelLayer); /// layer 9
			V2 hitPoint = isHit ? new V2(hit.point.x, hit.point.y) : V2.Empty;
			// Skipped while a GUI control holds the mouse, that is, while hotControl is not zero.
			if (GUIUtility.hotControl == 0 && isHit)
			{
				// Only hits inside the plot's world rectangle are mapped back to axis values; any
				// other hit clears the status line.
				if (hitPoint.Inside(Axes.minw.ToV2XY, Axes.maxw.ToV2XY))
				{
					V2 ha = Axes.ToLocalXY(hitPoint);
					// The active system's units come first and the other system's second, using 1
					// kip = 4.44822 kN and 1 in = 25.4 mm; for example 44.4822 kN, 2.54 mm also
					// reads 10 kip, 0.1 in.
					string ss = U.IsSI ? RStringExtensions.Append(string.Empty, ha.x, " kN, ", ha.y, " mm, ", ha.x / 4.44822f, " kip, ", ha.y / 25.4f, " in") :
						RStringExtensions.Append(string.Empty, ha.x, " kip, ", ha.y, " in, ", ha.x * 4.44822f, " kN, ", ha.y * 25.4f, " mm");
					RBase.Status(ss);
				}
				else RBase.Status(string.Empty);
			}
		}
	}

	/// <summary>
	/// CalcGraph if selected 
	/// </summary>
	/// <param name="entry"></param> <param name="prevVal"></param> <param name="save"></param>
	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// The graph is redrawn only for a saving change, and this happens before the base
		// notification.
		if (save) CalcGraph(); base.ValueChanged(entry, prevVal, save);
	}

	/// <summary>
	/// CalcGraph if selected 
	/// </summary>
	/// <param name="selected"></param>
	public override void SelectionChanged(bool selected) { base.SelectionChanged(selected); if (selected) CalcGraph(); }

	/// <summary>
	/// Draw the average dial gauge line and the 0.8 PL/AE line against load P
	/// </summary>
	public void CalcGraph()
	{
		// Calc always runs, so results stay current while the graph is hidden; axes and drawing
		// run only when shown.
		bool show = IsSelected() || Design.IsSelected() || TestBase.Report.IsSelected();
		Calc(); if (show) { CalcAxis();

			bool hd = false;

			// Rows from 17 on are shown only in a verification test. A row with an empty LI takes
			// the visibility of the last row that had an LI, visible if that row had Dial1: an LI
			// row with Dial1 followed by two blank-LI rows shows all three.
			for (int i = 17; i < DataList.Length; i++) 
			{ 
				SnapTest_TestData_Data d = data(i); 
				if (Design.isVerificationTest)
				{ 
					if(d.IsDTL_Empty) d.CanShow = hd;
					else { d.CanShow = true; hd = data(i).Dial1.vStr.IsNotEmpty(); } 
				}
				else d.CanShow = false;
			}

			/// Average gauge readings
			int k = 0; float h = 0.25f; Color c;

			// Segment k joins points k-1 and k; Pkg.DrawLine reuses the object in slot k, and a
			// slot is added only when the list is too short.
			c = RColor.Brown;
			for (int i = 1; i < (pmAvg.Count); i++)
			{
				V3 p1 = Axes.ToGlobalXY(pmAvg[i - 1]).ToV3XY - V3.ZAxis * 0.05f; V3 p2 = Axes.ToGlobalXY(pmAvg[i]).ToV3XY - V3.ZAxis * 0.05f;
				if (k == lines.Count) lines.Add(null); lines[k] = Pkg.DrawLine(lines[k], transform, p1, p2, h, RColor.Brown, 0); k++;
			}
			// Removes objects left from a longer earlier series; n points make n-1 segments, and
			// none when n < 2.
			for (int i = lines.Count - 1; i >= k; i--) { Destroy(lines[i]); lines.RemoveAt(i); }

			int j = 0;
			// One sphere per point, reused by slot in the same way as the segments.
			for (int i = 0; i < (pmAvg.Count); i++)
			{
				V3 p1 = Axes.ToGlobalXY(pmAvg[i]).ToV3XY - V3.ZAxis * 0.05f;
				if (j == linePnts.Count) linePnts.Add(null); linePnts[j] = Pkg.DrawSphere(linePnts[j], transform, p1, h, RColor.Brown, 10); j++;
			}
			for (int i = linePnts.Count - 1; i >= j; i--) { Destroy(linePnts[i]); linePnts.RemoveAt(i); }


			/// 0.8 PL_AE movement
			int k2 = 0; c = RColor.LightBlue;

			// While PL_AE is null, the lines2 and linePnts2 objects are neither redrawn nor
			// trimmed, and only the visibility pass below reaches them.
			if (PL_AE != null)
			{
				for (int i = 1; i < (PL_AE.Count); i++)
				{
					V3 p1 = Axes.ToGlobalXY(PL_AE[i - 1]).ToV3XY - V3.ZAxis * 0.05f; V3 p2 = Axes.ToGlobalXY(PL_AE[i]).ToV3XY - V3.ZAxis * 0.05f;
					if (k2 == lines2.Count) lines2.Add(null); lines2[k2] = Pkg.DrawLine(lines2[k2], transform, p1, p2, h, c, 0); k2++;
				}
				for (int i = lines2.Count - 1; i >= k2; i--) { Destroy(lines2[i]); lines2.RemoveAt(i); }

				int j2 = 0;
				for (int i = 0; i < (PL_AE.Count); i++)
				{
					V3 p1 = Axes.ToGlobalXY(PL_AE[i]).ToV3XY - V3.ZAxis * 0.05f;
					if (j2 == linePnts2.Count) linePnts2.Add(null); linePnts2[j2] = Pkg.DrawSphere(linePnts2[j2], transform, p1, h, c, 10); j2++;
				}
				for (int i = linePnts2.Count - 1; i >= j2; i--) { Destroy(linePnts2[i]); linePnts2.RemoveAt(i); }
			}


			/// Legend
			for (int i = legend.Count; i < 6; i++) legend.Add(null);
			// The legend sits below the plot: p3 is 2 units left of the horizontal centre and 1.5
			// under the bottom edge, and each sample line is 1 unit long with its label 0.1 to the
			// right.
			V3 p3 = new V3((Axes.minw.x + Axes.maxw.x) / 2 - 2, Axes.minw.y - 1.5f, -0.2f); V3 p4 = p3 + V3.XAxis * 1f; float fo = Pkg.panelTextHeight * 0.75f;

			legend[0] = Pkg.DrawLine(legend[0], transform, p3, p4, h, RColor.Brown, 0); legend[1] = Pkg.DrawSphere(legend[1], transform, (p3 + p4) / 2, h, RColor.Brown, 10);
			// Legend texts are destroyed and created again on every pass instead of being reused.
			foreach (RText3D r in legendTexts) { Destroy(r.gameObject); }
			legendTexts.Clear();
			legendTexts.Add(new RText3D(Axes.gameObject, p4 + V3.XAxis * 0.1f, "Avg Dial gauge", fo, TextAnchor.MiddleLeft));

			// The second legend entry sits 0.5 lower; slots 2 and 3 stay null.
			p3.v.y -= 0.5f; p4.v.y -= 0.5f;
			legend[4] = Pkg.DrawLine(legend[4], transform, p3, p4, h, RColor.LightBlue, 0); legend[5] = Pkg.DrawSphere(legend[5], transform, (p3 + p4) / 2, h, RColor.LightBlue, 10);
			legendTexts.Add(new RText3D(Axes.gameObject, p4 + V3.XAxis * 0.1f, "0.8 PL/AE", fo, TextAnchor.MiddleLeft));

			// The title is centred just above the top edge at three times the legend text height.
			p3 = new V3((Axes.minw.x + Axes.maxw.x) / 2, Axes.maxw.y + 0.1f, -0.2f);
			legendTexts.Add(new RText3D(Axes.gameObject, p3, (TestBase.Design.isVerificationTest ? "Verification" : "Proof") + " test - elastic movement", fo * 3, TextAnchor.LowerCenter));

			// Axes are computed a second time after drawing; the first CalcAxis call above set the
			// mapping that ToGlobalXY used.
			CalcAxis();
		}

		// Visibility is applied even when nothing was redrawn, so deselecting hides every graph
		// object.
		if (this.legendTexts != null) foreach (RText3D r in this.legendTexts) if (r != null) r.gameObject.Active(show);

		if (this.legend != null) foreach (GameObject r in this.legend) if (r != null) r.gameObject.Active(show);
		if (this.lines != null) foreach (GameObject r in this.lines) if (r != null && r.gameObject != null) r.gameObject.Active(show);
		if (this.linePnts != null) foreach (GameObject r in this.linePnts) if (r != null && r.gameObject != null) r.gameObject.Active(show);
		if (this.lines2 != null) foreach (GameObject r in this.lines2) if (r != null && r.gameObject != null) r.gameObject.Active(show);
		if (this.linePnts2 != null) foreach (GameObject r in this.linePnts2) if (r != null && r.gameObject != null) r.gameObject.Active(show);
	}

	/// <summary>
	/// Handle data entry - calculate total movement and total movement acceptance results for testing
	/// </summary>
	public override void Calc()
	{
		// Every result depends on Design; without it nothing here is updated, including the creep
		// tables.
		if (Design == null) return;

		/// calculate Pn (@1) calc kN movement of EA across PL (L) length
		float tmaKN_mm = (float)Design.A_S * (float)Design.E; tmaKN_mm = (tmaKN_mm > 0 ? 0.13961902f * (float)Design.L / tmaKN_mm * 1000f : 0f); if (U.IsSI) tmaKN_mm *= 0.17505163f;

		/// pm assets with the three data lines P - dial1, P - dial2, P - TMA
		pm.Clear(); for (int i = 0; i < 3; i++) pm.Add(new V2s());

		/// proof test max is item 17
		int max = Design.isProofTest ? 17 : DataList.Length;
		// Rows without P text are skipped; a dial series gets a point only when that dial has
		// text, so the three series can differ in length.
		for (int i = 0; i < max && i < DataList.Length; i++ )
		{
			SnapTest_TestData_Data d = data(i); V2 v;
			if (d.P.vStr.IsNotEmpty())
			{
				if (d.Dial1.vStr.IsNotEmpty()) { v = new V2(d.P.v, d.Dial1.v); pm[0].Add(v); }
				if (d.Dial2.vStr.IsNotEmpty()) { v = new V2(d.P.v, d.Dial2.v); pm[1].Add(v); }
				if (tmaKN_mm > 0) { v = new V2(d.P.v, d.P.v * tmaKN_mm); pm[2].Add(v); }
			}
		}

		/// calc averages
		for (int i = 0; i < DataList.Length; i++)
		{
			// AvgDial is reset to NaN first, so a row with no P or no dial shows no average. With
			// one dial it takes that dial's value; Dial1 1.20 and Dial2 1.30 give 1.25.
			SnapTest_TestData_Data d = data(i); d.AvgDial.w = float.NaN; if (d.P.vStr.IsNotEmpty())
			{
				if (d.Dial1.vStr.IsNotEmpty() && d.Dial2.vStr.IsNotEmpty()) d.AvgDial.w = ((float)d.Dial1 + (float)d.Dial2) / 2f;
				else if (d.Dial1.vStr.IsNotEmpty()) d.AvgDial.w = (float)d.Dial1;
				else if (d.Dial2.vStr.IsNotEmpty()) d.AvgDial.w = (float)d.Dial2;
			}
		}

		/// copy hold time data - begings after mim load (4.0 or 6.0)
		if (TestBase != null && TestBase.CreepMovement != null && TestBase.CreepMovement.DataList != null && TestBase.CreepMovement.DataList.Items != null)
		{ 
			// Both creep tables are emptied and rebuilt in full on every Calc.
			TestBase.CreepMovement.DataList.Items.ClearObjects(); TestBase.CreepRate.DataList.Items.ClearObjects();

			// Starts at row 6; each row with both LI and P opens a hold group.
			for (int i = 6; i < (Design.isProofTest ? 17 : DataList.Length) && i < DataList.Length; i++)
			{
				SnapTest_TestData_Data d = data(i);
				if (d.LI.vStr.IsNotEmpty() && d.P.vStr.IsNotEmpty())
				{
					// A group is the opening row plus the rows after it with an empty LI, stopping
					// at the next row that has an LI; LI text at rows 12 and 17 makes rows 12 to
					// 16 one group.
					for (int j = 0; i + j < DataList.Length && ((j == 0) || (data(i + j).LI.vStr.IsEmpty())); j++)
					{
						// Time is the number before " min" in HT; a row adds table rows only if at
						// least one dial has a reading.
						SnapTest_TestData_Data dj = data(i + j); float time = dj.HT.v.Before(" min").ToFloat();
						if (dj.Dial1.vStr.IsNotEmpty() || dj.Dial2.vStr.IsNotEmpty())
						{
							// Each kept reading adds one movement row and one rate row; a missing
							// dial is stored as NaN.
							SnapTest_CreepMovement_Data movementRow = TestBase.CreepMovement.DataList.AppendNewRowItem(TestBase.CreepMovement, true) as SnapTest_CreepMovement_Data;
							movementRow.LI.v = dj.LI; movementRow.Time.w = time;
							movementRow.Creep1.w = dj.Dial1.vStr.IsEmpty() ? float.NaN : dj.Dial1.w;
							movementRow.Creep2.w = dj.Dial2.vStr.IsEmpty() ? float.NaN : dj.Dial2.w;

							SnapTest_CreepRate_Data rateRow = TestBase.CreepRate.DataList.AppendNewRowItem(TestBase.CreepRate, true) as SnapTest_CreepRate_Data;
							rateRow.LI.v = dj.LI; rateRow.Time.w = time;
							if (dj.Dial1.vStr.IsEmpty()) rateRow.Creep1.w = float.NaN;
							else
							{
								rateRow.Creep1.w = float.NaN;
								// A neighbour row above must also have a hold time that does not
								// start with "<" (a loading step, not this hold), for either dial.
								SnapTest_TestData_Data pd = (i + j - 1) >= 0 && data(i + j - 1).Dial1.vStr.IsNotEmpty() && data(i + j - 1).HT.v.IsNotEmpty() && !data(i + j - 1).HT.v.StartsWith("<") ? data(i + j - 1) : null;
								// The next neighbour needs only a Dial1 reading, with no hold-time
								// check, and like the previous one it is the adjacent DataList
								// row, not limited to the group.
								SnapTest_TestData_Data nd = (i + j + 1) < DataList.Length && data(i + j + 1).Dial1.vStr.IsNotEmpty() ? data(i + j + 1) : null;
								// Rate is dial change per minute: the mean of the backward and
								// forward slopes when both neighbours exist, otherwise the
								// one-sided slope, otherwise NaN. Dials 1.00, 1.10, 1.30 at 2, 4,
								// 6 min give (0.05 + 0.10) / 2 = 0.075.
								if (pd != null && nd != null)
								{
									float ptime = pd.HT.v.Before(" min").ToFloat(); float ntime = nd.HT.v.Before(" min").ToFloat();
									rateRow.Creep1.v = ((dj.Dial1.v - pd.Dial1.v) / (time - ptime) + (nd.Dial1.v - dj.Dial1.v) / (ntime - time)) / 2;
								}
								else if(nd != null) { float ntime = nd.HT.v.Before(" min").ToFloat(); rateRow.Creep1.v = (nd.Dial1.v - dj.Dial1.v) / (ntime - time); }
								else if(pd != null) { float ptime = pd.HT.v.Before(" min").ToFloat(); rateRow.Creep1.v = (dj.Dial1.v - pd.Dial1.v) / (time - ptime); }					
							}

							// Dial2 uses the same neighbour rules and slope scheme, with its own
							// neighbour tests.
							if (dj.Dial2.vStr.IsEmpty()) rateRow.Creep2.w = float.NaN;
							else
							{
								rateRow.Creep2.w = float.NaN;
								SnapTest_TestData_Data pd = (i + j - 1) >= 0 && data(i + j - 1).Dial2.vStr.IsNotEmpty() && data(i + j - 1).HT.v.IsNotEmpty() && !data(i + j - 1).HT.v.StartsWith("<") ? data(i + j - 1) : null;
								SnapTest_TestData_Data nd = (i + j + 1) < DataList.Length && data(i + j + 1).Dial2.vStr.IsNotEmpty() ? data(i + j + 1) : null;
								if (pd != null && nd != null)
								{
									float ptime = pd.HT.v.Before(" min").ToFloat(); float ntime = nd.HT.v.Before(" min").ToFloat();
									rateRow.Creep2.w = (((float)dj.Dial2 - (float)pd.Dial2) / (time - ptime) + ((float)nd.Dial2 - (float)dj.Dial2) / (ntime - time)) / 2;
								}
								else if(nd != null) { float ntime = nd.HT.v.Before(" min").ToFloat(); rateRow.Creep2.w = ((float)nd.Dial2 - (float)dj.Dial2) / (ntime - time); }
								else if(pd != null) { float ptime = pd.HT.v.Before(" min").ToFloat(); rateRow.Creep2.w = ((float)dj.Dial2 - (float)pd.Dial2) / (time - ptime); }
							}
						}
					}
				}
			}
		}

		/// Calculate Creep:
		/// Proof test: @16 - @12, or @11 - @8 without a 60 min reading
		/// Verification test: if (@16 != 0) @16 - @12 else @17 - @12
		if (DataList.Length > 17)
		{
			// This block runs only with more than 17 rows, since row 17 may be read. Limits follow
			// the active units: under 0.08 in or 2 mm for the 60-minute difference, and under 0.04
			// in or 1 mm for the 6-minute proof check.
			if (Design.isProofTest)
			{
				if (data(16).Dial1.vStr.IsNotEmpty())
				{
					Creep.w = (float)data(16).Dial1 - (float)data(12).Dial1; Creep.OriginalDescription = "Creep acceptance, 60 min - 10 min reading";
					Creep.Warning(U.IsUS ? Creep.v < 0.08f : Creep.v < 2f, "Creep acceptance must be less than " + (U.IsUS ? "0.08 inches" : "2 mm") + " - OK", "Creep acceptance must be less than " + (U.IsUS ? "0.08 inches" : "2 mm") + " - Not OK");
				}
				else
				{
					Creep.w = (float)data(11).Dial1 - (float)data(8).Dial1;  Creep.OriginalDescription = "Creep acceptance, 6 min - 2 min reading";
					Creep.Warning(U.IsUS ? Creep.v < 0.04f : Creep.v < 1f, "Creep acceptance must be less than " + (U.IsUS ? "0.04 inches" : "1 mm") + " - OK", "Creep acceptance must be less than " + (U.IsUS ? "0.04 inches" : "1 mm") + " - Not OK");
				}
			}
			else
			{
				if (data(16).Dial1.vStr.IsNotEmpty()) { Creep.w = (float)data(16).Dial1 - (float)data(12).Dial1;	} 
				else { Creep.w = (float)data(17).Dial1 - (float)data(12).Dial1; }
				Creep.OriginalDescription = "Creep acceptance, 60 min - 10 min reading";
				Creep.Warning(U.IsUS ? Creep.v < 0.08f : Creep.v < 2f, "Creep Acceptance must be less than " + (U.IsUS ? "0.08 inches" : "2 mm") + " - OK", "Creep Acceptance must be less than " + (U.IsUS ? "0.08 inches" : "2 mm") + " - Not OK");
			}
			// The condition is true, so row 0's LI always shows the hold note while this block
			// runs.
			data(0).LI.Warning(true, "Creep test - hold for 60-minute minimum", string.Empty);
		}

		/// Average dial gauge readings against load
		pmAvg = new V2s(); max = Design.isProofTest ? 17 : DataList.Length;
		for (int i = 0; i < max && i < DataList.Length; i++)
		{
			SnapTest_TestData_Data d = data(i);
			// Keeps rows with a positive, non-NaN P and an average; a repeated identical point is
			// dropped, so holds at one load plot once.
			if (d.P.v.IsNotEmpty() && d.P.vStr.IsNotEmpty() && d.P.v > 0 && !float.IsNaN(d.P.v) && d.AvgDial.vStr.IsNotEmpty())
			{ 
				V2 v = new V2(d.P.v, d.AvgDial.v); if (pmAvg.Count == 0 || !pmAvg[pmAvg.Count - 1].AboutEquals(v)) pmAvg.Add(v);
			}
		}
		
		/// PL/AE line
		/// EA in elastic assembly = A_S (mm2) * E (MPa = N/mm2 = 0.145 ksi), 1 MPa = N/mm2 = 0.145 ksi, 1 MPa = 145 psi / 1000 = 0.145 ksi //645.16
		/// PL = in kips, PL_AE at 0.8 PL
		tmaKN_mm = (float)Design.A_S / 645.16f * (float)Design.E / 6.89476f * 1000f;

		// With A_S in mm² and E in MPa, dividing by 645.16 and 6.89476 gives in² and ksi, so the
		// product above is EA in kip.
		if (tmaKN_mm > 0)
		{
			// Here L is in m and is converted to inches (L / 0.3048 * 12), so L / AE is in in/kip.
			// Both plot 0.8 * P * L / AE; SI converts in/kip to mm/kN by 25.4 / 4.44822.
			tmaKN_mm = (float)Design.L / 0.3048f * 12 / tmaKN_mm; PL_AE = new V2s();
			// Each pmAvg load gets a PL_AE point. For example, L = 3.048 m is 120 in, and with EA
			// 1000 that gives 0.12 in/kip, so P = 50 plots at 0.8 * 0.12 * 50 = 4.8 in US units.
			for (int i = 0; i < pmAvg.Count; i++) { V2 v = pmAvg[i]; PL_AE.Add(new V2(v.x, tmaKN_mm * v.x * (U.IsUS ? 0.8f : 0.8f * 25.4f / 4.44822f))); }

			if (PL_AE.Count > 0)
			{
				// The first warning message applies when TMA is below the last measured average
				// movement; with no pmAvg points TMA is compared with 0.
				TMA.v = PL_AE[PL_AE.Count - 1].y;
				TMA.Warning(TMA.v < (pmAvg.Count > 0 ? pmAvg[pmAvg.Count - 1].y : 0), "TMA OK - Final dial gauge value is greater than TMA result", "Final dial gauge value must be GREATER than TMA result");
			}
		}
		/// Gauge 0 default
		if (DataList.Length <= 1) { if (this.sample != null) this.sample.SampleB(); return; }

		/// Center Drawing
		CenterDrawing();
	}

	/// <summary>
	/// Gives the bounds of both plotted series, which CalcAxis uses as the data range.
	/// </summary>
	public RMinMax GetMinMax()
	{
		RMinMax minMax = new RMinMax(); minMax.Init();
		if (pmAvg != null) foreach (V2 v in pmAvg) minMax.ClampMinMax(v.ToV3XY);
		if (PL_AE != null) foreach (V2 v in PL_AE) minMax.ClampMinMax(v.ToV3XY);
		return minMax;
	}

	/// <summary>
	/// Calculate Axes
	/// </summary>
	public override void CalcAxis()
	{
		bool show = IsSelected() || Design.IsSelected() || TestBase.Report.IsSelected(); if (!show) return;

		// The world rectangle is fixed, and only the data range comes from GetMinMax.
		Axes.minw = new V3(-7f, -9f, -0.2f); Axes.maxw = new V3(8f, 6f, -0.2f);

		RMinMax minMax = GetMinMax();
		Axes.minv = minMax.Min; Axes.maxv = minMax.Max;
		// Swapping the y bounds reverses the y direction of the mapping compared with x.
		RBase.Swap(ref Axes.minv.v.y, ref Axes.maxv.v.y);

		/// CalcAxesScale for graph
		Axes.xTitle = "Test Load P"; Axes.xUnit = U.GetUnitFromSI("kN");
		Axes.yTitle = "Movement"; Axes.yUnit = U.GetUnitFromSI("mm");
		Axes.IsLog10.x = false; Axes.Calc_XYAxis(this);
	}

	/// <summary>
	/// Adjust position of screen and floor planes for snap test
	/// </summary>
	public void CenterDrawing()
	{
		// Fixed positions for the screen and floor planes; the main camera is turned off and the
		// panel camera is turned on only when enabled, then moved.
		this.SnapTest.ScreenPlane.transform.position = V3.zero; this.SnapTest.FloorPlane.transform.position = new V3(0, -5, 0);
		Pkg.mainCamera.Active(false); if(Pkg.enable_cameraPanelView) Pkg.cameraPanelView.Active(true);
		Pkg.cameraPanelView.transform.position = new V3(-5, -2.1f, -40f);
	}
}

/// <summary>
/// One row of the readings grid; saved edits trigger a recalculation and redraw in the parent.
/// </summary>
[Serializable, RAtt(ERAtt.Name, "Data", ERAtt.Description, "Existing design")]
public class SnapTest_TestData_Data : RTab
{
	public SnapTest_TestData_Data() : base() { }

	public SnapTest_TestData TestData { get { return ParentTab as SnapTest_TestData; } }

	/// <summary>
	/// P and HydraulicJackPressure use this as their read-only condition, and CalcGraph uses it to
	/// group rows.
	/// </summary>
	public bool IsDTL_Empty { get { return LI.v.IsEmpty(); } }

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "LI", ERAtt.Description, "Load increment (%DTL)")]
	public REntryString LI;

	/// <summary>
	/// Read-only through the IsDTL_Empty condition whenever LI is empty.
	/// </summary>
	[RAtt(ERAtt.CanBeNull, ERAtt.Name, "P", ERAtt.Format, "0.00", ERAtt.Description, "Actual Test Load", ERAtt.Unit, "kN", ERAtt.CanBeNull, ERAtt.ReadOnly, "IsDTL_Empty", true)]
	public REntryFloat P;

	[RAtt(ERAtt.CanBeNull, ERAtt.Name, "Gauge", ERAtt.Format, "0", ERAtt.Description, "Hydraulic jack pressure", ERAtt.Unit, "kPa  ", ERAtt.ReadOnly, "IsDTL_Empty", true)]
	public REntryFloat HydraulicJackPressure;

	[RAtt(ERAtt.ReadOnly, ERAtt.Name, "HT", ERAtt.Description, "Hold time at each load increment (minutes)")]
	public REntryString HT;

	[RAtt(ERAtt.CanBeNull, ERAtt.Name, "Dial 1", ERAtt.Format, "0.0000", ERAtt.Description, "Average dial gauge 1 at end of hold time, or for creep test, at specific hold times", ERAtt.Unit, "mm")]
	public REntryFloat Dial1;

	[RAtt(ERAtt.CanBeNull, ERAtt.Name, "Dial 2", ERAtt.Format, "0.0000", ERAtt.Description, "Average dial gauge 2 at end of hold time, or for creep test, at specific hold times", ERAtt.Unit, "mm")]
	public REntryFloat Dial2;

	/// <summary>
	/// Filled by the parent's Calc, not by the user.
	/// </summary>
	[RAtt(ERAtt.CanBeNull, ERAtt.Name, "Avg. Dial", ERAtt.Format, "0.0000", ERAtt.Description, "Average of Dial 1 and Dial 2", ERAtt.Unit, "mm", ERAtt.ReadOnly)]
	public REntryFloat AvgDial;

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// A saved edit redraws the parent graph, which also reruns Calc.
		base.ValueChanged(entry, prevVal, save); if (TestData != null && save) TestData.CalcGraph();
	}
}
