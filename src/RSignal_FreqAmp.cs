/*
 * Plots the amplitude spectrum from the parent's freqAmpPhase as green segments and keeps the
 * frequency-amplitude rows for copying. CalcAxis sets the axis ranges and then calls CalcGraph,
 * which draws a segment between each pair of neighbouring bins, reuses GameObjects from lines and
 * destroys any surplus. Selecting the tab shows its lines and axes and recomputes both. Normalize
 * switches between a fixed 0 to 1 range and the data's own range.
 */
using System;
using System.Collections.Generic;
using LorriMex;
using UnityEngine;
using System.Linq;

[System.Serializable]
[RAtt(ERAtt.Name, 	"Freq-Amp",
	  ERAtt.Description,	"Frequency-Amplitude")]
public class RSignal_FreqAmp : RTab
{
	[RAtt(ERAtt.Name, 	"Normalize",
		  ERAtt.Description,	"Normalize amplitude",
		  ERAtt.Val, true)]	  
	public REntryBool Normalize;

    [RAtt(ERAtt.Name, 	"Copy Samples",
    	  ERAtt.Description,	"Copy points to clipboard")]
    public REntryMethod Method_CopyPoints;

    [RAtt(ERAtt.Name, 	"Samples",
    	  ERAtt.Description,	"Signal samples")]
    public REntryList Samples;

    public void CopyPoints()
    {
		string s = string.Empty;
		foreach (RSignal_FreqAmp_Sample s2 in Samples.Items)
		{
			// Only the amplitudes are copied, each with six decimals and joined by CRLF.
			s = s	.Append(s2.Amp.v.ToString("0.000000"), "\r\n");
		}

		RPackage.Clipboard = s;
	}

	List<GameObject> lines = new List<GameObject>();
	public RSignal Signal { get { return ParentTab as RSignal; } }
	public RSignal_Signal_Settings Settings { get { return Signal.Signal.settings; } }

	public override void CalcAxis()
	{
		// Nothing is drawn while loading, while starting up or while the tab is hidden;
		// SelectionChanged calls back here once the tab is selected.
		if (isLoading || RPackage.IsLoading || RPackage.InStart || IsNotSelected())
			return;

		if (Signal.freqAmpPhase == null)
			return;

		Axes.minw = new V3(-7, -11, -0.2f);
		Axes.maxw = new V3(8, 0, -0.2f);
		float freqStep = 1 / (float)Settings.Duration;
		float y0 = 0;
		float y1 = 1;

		// get min and max for y value
		if (Normalize)
		{
			V2[] amp = Signal.freqAmpPhase;
			y0 = amp.Min(a => a.x);
			y1 = amp.Max(a=> a.x);

			// Flat data would give a zero-height range. If every amplitude is 0.5, y0 becomes 0
			// and the range is 0 to 0.5; if every amplitude is 0, y0 still equals y1, so y1
			// becomes 1.
			if (y0.AboutEqual(y1))
				y0 = 0;
			if(y0.AboutEqual(y1))
				y1 = 1;
		}

		Axes.minv = new V3(0, y0, -0.2f);
		// The x span covers SmpN/2 bins 1/Duration apart; with SmpN 32 and Duration 0.032 s it ends
		// at 15 / 0.032 = 468.75 Hz.
		Axes.maxv = new V3(((int)Settings.SmpN / 2 - 1) * freqStep, y1, -0.2f);
		Axes.minv2 = Axes.maxv2 = V3.zero;

		Axes.xTitle = "Freq";
		Axes.yTitle = "Amp";
		Axes.xUnit = "Hz";
		Axes.yUnit = "mV";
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
		V2[] freqAmp = Signal.freqAmpPhase;
		if (freqAmp == null)
			return;

		float freqStep = 1 / (float)Settings.Duration;
		int lineN = 0;
		float lineWidthMM = 0.1f;

		// create line segments of the graph
		for (int i = 1; i < sampleN2 && i < freqAmp.Length; i++)
		{
			V2 p1 = new V2( (i - 1) * freqStep, freqAmp[i-1].x);
			V2 p2 = new V2(i * freqStep, freqAmp[i].x);

			V3 a1 = (Axes.ToGlobalXY(p1).ToV3XY - V3.ZAxis * 0.2f);
			V3 a2 = (Axes.ToGlobalXY(p2).ToV3XY - V3.ZAxis * 0.2f);

			// The list grows only when more segments are needed, and DrawLine receives the
			// existing object, or null for a new slot. With SmpN 32 there are 16 bins and
			// therefore 15 segments.
			if (lineN == lines.Count)
				lines.Add(null);
			lines[lineN] = Pkg.DrawLine(lines[lineN], transform, a1, a2, lineWidthMM, Color.green, 0);
			lineN ++;
		}

		// remove existing lines not reused
		for (int i = lines.Count - 1; i >= lineN; i--)
		{
			Destroy(lines[i]);
			lines.RemoveAt(i);
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// The range is recomputed only when the Normalize change is saved.
		if (entry == Normalize && save)
		{
			CalcAxis();
		}

		base.ValueChanged(entry, prevVal, save);
	}

	public RSignal_FreqAmp_Sample sample(int i)
	{
		// Only an empty list returns null; the index itself is not range-checked.
		if (Samples.Length == 0)
			return null;
		return Samples.Items[i] as RSignal_FreqAmp_Sample;
	}

	public override void SelectionChanged(bool selected)
	{
		// Existing segments follow the selection state, but they are redrawn only when the tab
		// becomes selected.
		lines.ForEach(a => a.Active(selected));
		if (selected)
		{
			Axes.gameObject.Active(selected);
			CalcAxis();
		}

		base.SelectionChanged(selected);
	}
}
