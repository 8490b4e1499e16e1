/*
 * Plots the phase spectrum, the y part of the parent's freqAmpPhase, as blue segments over a fixed
 * range of -180 to 180 degrees. It also keeps a list of frequency-phase rows that can be copied to
 * or pasted from the clipboard as tab-separated text. Drawing follows the same order and line
 * reuse as the amplitude tab: CalcAxis sets the ranges and calls CalcGraph, which returns early
 * when no spectrum exists yet.
 */
using System;
using System.Collections.Generic;
using LorriMex;
using UnityEngine;
using System.Linq;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Freq-Phase",
	  ERAtt.Description,	"Frequency-Phase")]
public class RSignal_FreqPhase : RTab
{
    [RAtt(ERAtt.Name, 	"Copy Samples",
    	  ERAtt.Description,	"Copy points to clipboard")]
    public REntryMethod Method_CopyPoints;

    [RAtt(ERAtt.Name, 	"Paste Samples",
    	  ERAtt.Description,	"Paste points from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
    public REntryMethod Method_PastePoints;

    [RAtt(ERAtt.Name, 	"Samples",
    	  ERAtt.Description,	"Signal samples")]
    public REntryList Samples;

    public void CopyPoints()
    {
		string s = string.Empty;
		foreach (RSignal_FreqPhase_Sample s2 in Samples.Items)
		{
			// Each row becomes frequency, a tab and phase, each with six decimals, followed by
			// CRLF.
			s = s	.Append(new V2(s2.Freq.v, s2.PhaseSin.v).v.ToString("0.000000", "\t"), "\r\n");
		}

		RPackage.Clipboard = s;
	}

    public void PastePoints()
    {
    	string s = RPackage.Clipboard;
    	// Existing rows are torn down with OnDestroy before the list is emptied.
    	for (int i = Samples.Length - 1; i >= 0; i--)
    		Samples.Items[i].OnDestroy();
    	if(Samples != null && Samples.Items != null)
    		Samples.Items.Clear();

    	string[] ss = RStringExtensions.Split(s, "\r\n");
    	for (int i = 0; i < ss.Length; i++)
    	{
    		// Each line is split with the tab-and-space separator string, and lines with fewer
    		// than two fields add no row.
    		string[] vs = RStringExtensions.Split(ss[i], "\t ");
    		if (vs.Length >= 2)
    		{
    			var sample = Samples.AppendNewRowItem(this) as RSignal_FreqPhase_Sample;
				sample.I.v = new V2(vs[0], vs[1]);
				sample.Freq.v = sample.I.x; sample.PhaseSin.v = sample.I.y;
    		}
    	}

    	// Rows are sorted by frequency, so points pasted in any order end up ascending.
    	Samples.Items = Samples.Items.OrderBy(a => ((RSignal_FreqPhase_Sample)a).Freq.v).ToList();
    }

	List<GameObject> lines = new List<GameObject>();
	public RSignal Signal { get { return ParentTab as RSignal; } }
	public RSignal_Signal_Settings Settings { get { return Signal.Signal.settings; } }

	public override void CalcAxis()
	{
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected())
			return;

		Axes.minw = new V3(-7, -11, -0.2f);
		Axes.maxw = new V3(8, 0, -0.2f);
		float freqStep = 1 / (float)Settings.Duration;
		float y0 = -180;
		float y1 = 180;

		Axes.minv = new V3(0, y0, -0.2f);
		// As on the amplitude tab, the x range ends at bin SmpN/2 - 1, which is 15 / 0.032 s =
		// 468.75 Hz for the defaults.
		Axes.maxv = new V3(((int)Settings.SmpN / 2 - 1) * freqStep, y1, -0.2f);
		Axes.minv2 = Axes.maxv2 = V3.zero;

		Axes.xTitle = "Freq";
		Axes.yTitle = "Phase";
		Axes.xUnit = "Hz";
		Axes.yUnit = "^o";
		Axes.xTitle2 = Axes.yTitle2 = null;

		Axes.Calc_XYAxis(this);

		CalcGraph();
	}

	public void CalcGraph()
	{
		var selected = IsSelected();

		// get number of samples
		int sampleN = (int)Settings.SmpN;
		int sampleN2 = sampleN / 2;
		V2[] freqAmpPhase = Signal.freqAmpPhase;
		if (freqAmpPhase == null)
			return;

		float freqStep = 1 / (float)Settings.Duration;
		int lineN = 0;
		float lineWidthMM = 0.1f;

		// create line segments of the graph
		for (int i = 1; i < sampleN2 && i < freqAmpPhase.Length; i++)
		{
			// Each point uses the y part of its bin, which is the phase in degrees.
			V2 p1 = new V2( (i - 1) * freqStep, freqAmpPhase[i-1].y);
			V2 p2 = new V2(i * freqStep, freqAmpPhase[i].y);

			V3 a1 = (Axes.ToGlobalXY(p1).ToV3XY - V3.ZAxis * 0.2f);
			V3 a2 = (Axes.ToGlobalXY(p2).ToV3XY - V3.ZAxis * 0.2f);

			if (lineN == lines.Count)
				lines.Add(null);
			lines[lineN] = Pkg.DrawLine(lines[lineN], transform, a1, a2, lineWidthMM, Color.blue, 0);
			lineN ++;
		}

		// remove existing lines not reused
		for (int i = lines.Count - 1; i >= lineN; i--)
		{
			Destroy(lines[i]);
			lines.RemoveAt(i);
		}
	}

	public RSignal_FreqPhase_Sample sample(int i)
	{
		// Only an empty list returns null; the index itself is not range-checked.
		if (Samples.Length == 0)
			return null;
		return Samples.Items[i] as RSignal_FreqPhase_Sample;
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
