/*
 * Settings sub-tab that owns the single settings row and plots the x part of the parent's timeIQ
 * against sample index as brown segments. CalcAxis sets the ranges and then calls CalcGraph.
 * SelectionChanged shows or hides the lines and redraws them when the tab is selected.
 */
using System;
using System.Collections.Generic;
using LorriMex;
using UnityEngine;
using System.IO.Ports;
using System.Drawing.Imaging;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Settings",
	  ERAtt.Description,	"Signal Tab")]
public class RSignal_Signal : RTab
{
	[RAtt(ERAtt.Name,		"Settings",
		  ERAtt.Description,	"Signal settings",
		  ERAtt.CanAddItems, false)]
	public REntryList Settings;	  

	List<GameObject> lines = new List<GameObject>();
	/// <summary>
	/// Null while the Settings list is empty; otherwise it is the first row.
	/// </summary>
	public RSignal_Signal_Settings settings { get { return Settings.Length == 0 ? null : Settings.Items[0] as RSignal_Signal_Settings; } }

	public RSignal Signal { get { return ParentTab as RSignal; } }

	public override void CalcAxis()
	{
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected())
			return;

		Axes.minw = new V3(-7, -11, -0.2f);
		Axes.maxw = new V3(8, 0, -0.2f);

		Axes.minv = new V3(0, -1, -0.2f);
		// The x axis spans sample index 0 to SmpN, and y is fixed at -1 to 1.
		Axes.maxv = new V3((int)settings.SmpN, 1, -0.2f);
		Axes.minv2 = Axes.maxv2 = V3.zero;

		Axes.xTitle = "Time";
		Axes.yTitle = "Amp";
		Axes.xUnit = "ms";
		Axes.yUnit = "mV";
		Axes.xTitle2 = Axes.yTitle2 = null;

		Axes.Calc_XYAxis(this);

		CalcGraph();
	}

	public void CalcGraph()
	{
		var selected = IsSelected();

		// get number of samples
		int sampleN = (int)settings.SmpN;

		V2[] iq = Signal.timeIQ;
		// If SmpN has changed since the last Generate, the lengths differ and the method returns
		// before touching lines, so the earlier segments stay drawn.
		if (iq == null || iq.Length != sampleN)
			return;

        // create time/amplitude line segments
		int lineN = 0;
		float lineWidthMM = 0.1f;
		// SmpN samples give SmpN - 1 segments, which is 31 for the default of 32.
		for (int i = 1; i < sampleN; i++)
		{
			V2 p1 = new V2( (i - 1), iq[i-1].x);
			V2 p2 = new V2(i, iq[i].x);

			V3 a1 = (Axes.ToGlobalXY(p1).ToV3XY - V3.ZAxis * 0.2f);
			V3 a2 = (Axes.ToGlobalXY(p2).ToV3XY - V3.ZAxis * 0.2f);

			if (lineN == lines.Count)
				lines.Add(null);
			lines[lineN] = Pkg.DrawLine(lines[lineN], transform, a1, a2, lineWidthMM, RColor.Brown, 0);
			lineN ++;
		}

		// remove existing lines not reused
		for (int i = lines.Count - 1; i >= lineN; i--)
		{
			Destroy(lines[i]);
			lines.RemoveAt(i);
		}
	}

	public override void SelectionChanged(bool selected)
	{
		lines.ForEach(a => a.Active(selected));
		if (selected)
		{
			Axes.gameObject.Active(selected);
			CalcAxis();
		}

		base.SelectionChanged(selected);
	}
}
