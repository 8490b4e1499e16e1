/*
 * Draws the parent RSignal's timeIQ real parts as a polyline, one line object per segment, against
 * fixed axes. SelectionChanged shows or hides the cached lines. On selection it also activates the
 * axes and runs CalcAxis, which sets ranges and titles and then calls CalcGraph. CalcGraph redraws
 * into the reused line objects and destroys any left over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LorriMex;
using RPkg;

[RAtt(ERAtt.Name, "Settings",
ERAtt.Description, "Signal Tab"
)]
[Serializable]
public class RAcceleration_Signal : RTab
{
	[RAtt(ERAtt.Name, "Settings",
	ERAtt.Description, "Signal settings",
	ERAtt.CanAddItems, false
	)]
	public REntryList Settings;

	List<GameObject> lines = new List<GameObject>();

	public RSignal_Signal_Settings settings
	{
		get
		{
			// Returns null when the list is empty, or when the first item is not of this type.
			return (Settings.Length == 0) ? null : Settings.Items[0] as RSignal_Signal_Settings;
		}
	}

	public override void SelectionChanged(bool selected)
	{
		foreach (GameObject line in lines)
		{
			line.Active(selected);
		}

		if (selected)
		{
			Axes.gameObject.Active(selected);
			CalcAxis();
		}

		base.SelectionChanged(selected);
	} // SelectionChanged

	public RSignal Signal 
    { 
        get 
        { 
            return ParentTab as RSignal;
        } 
    }

	public override void CalcAxis()
	{
		// Axis work is skipped during loading, package start, or while the tab is not selected. It
		// reruns when the tab is selected.
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected())
		{
			return;
		}

		Axes.minw = new V3(-7f, -11f, -0.2f);
		Axes.maxw = new V3(+8f, +0f, -0.2f);
		Axes.minv = new V3(0f, -1f, -0.2f);
		// The value x range spans sample indices 0 to SmpN, and y spans -1 to 1. These match the
		// index/amplitude pairs that CalcGraph plots.
		Axes.maxv = new V3((int) settings.SmpN, 1f, -0.2f);
		Axes.minv2 = Axes.maxv2 = V3.zero;
		Axes.xTitle = "Time";
		Axes.yTitle = "Amp";
		Axes.xUnit = "ms";
		Axes.yUnit = "mV";
		Axes.xTitle2 = Axes.yTitle2 = null;
		Axes.Calc_XYAxis(this);

		CalcGraph();
	} // CalcAxis

	public void CalcGraph() 
	{
		int sampleN = (int) settings.SmpN;
		V2[] timeIQ = Signal == null ? null : Signal.timeIQ;
		// Drawing only happens when the sample count matches SmpN, so a stale or resized buffer
		// leaves the previous lines in place.
		if (timeIQ == null || timeIQ.Length != sampleN)
		{
			return;
		}
		int j = 0;
		float lw = 0.1f;
		// Draws SmpN-1 segments, so 32 samples give 31 lines. The z offset keeps the lines at the
		// same -0.2 depth as the axes.
		for (int i = 1; i < sampleN; i ++) 
		{
			V2 s1 = new V2(i - 1, timeIQ[i - 1].x);
			V2 s2 = new V2(i, timeIQ[i].x);
			V3 w1 = Axes.ToGlobalXY(s1).ToV3XY - V3.ZAxis * 0.2f;
			V3 w2 = Axes.ToGlobalXY(s2).ToV3XY - V3.ZAxis * 0.2f;
			if (j == lines.Count)
			{
				lines.Add(null);
			}
			lines[j] = Pkg.DrawLine(lines[j], transform, w1, w2, lw, RColor.Brown, 0);
			j ++;
		}
		// Removes from the end, so indices stay valid and only surplus lines from a larger
		// previous count are destroyed.
		for (int j0 = lines.Count - 1; j0 >= j; j0 --) 
		{
			GameObject.Destroy(lines[j0]);
			lines.RemoveAt(j0);
		}
	} // CalcGraph
} // class RAcceleration_Signal
