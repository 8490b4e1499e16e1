/*
 * Draws the parent signal's time-domain samples as a chain of line segments on a fixed plot area
 * and copies sample amplitudes to the clipboard. Selecting the tab shows the segments and the
 * axes, then recomputes the axes. CalcAxis sets the axis ranges, and then CalcGraph places
 * segments through those axes. The segment objects are kept in a list that grows and shrinks with
 * the number of samples.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using LorriMex;

[RAtt(ERAtt.Name, "Time-Amp", ERAtt.Description, "Time-Amplitude Signal")]
[Serializable]
public class RSignal_TimeAmp : RTab
{
	[RAtt(ERAtt.Name, "Copy Samples", ERAtt.Description, "Copy points to clipboard")]
	public REntryMethod Method_CopyPoints;

	[RAtt(ERAtt.Name, "Samples", ERAtt.Description, "Signal samples")]
	public REntryList Samples;

	public RSignal_TimeAmp()
	{
	}

	public void CopyPoints()
	{
		var s=string.Empty;
		// Each amplitude is formatted with six decimal places and joined with a CRLF line break.
		foreach(RSignal_TimeAmp_Sample r in Samples.Items) s=s.Append(r.Amp.v.ToString("0.000000"),"\r\n");
		RPackage.Clipboard=s;
	}

	public RSignal_TimeAmp_Sample sample(int i)
	{
		// An empty list gives null; any other index goes straight to Items.
		return Samples.Length==0 ? null : Samples.Items[i] as RSignal_TimeAmp_Sample;
	}

	List<GameObject> lines = new List<GameObject>();
	public override void SelectionChanged(bool selected)
	{
		foreach(GameObject line in lines) line.Active(selected);
		if(selected)
		{
			Axes.gameObject.Active(selected);
			CalcAxis();
		}
		base.SelectionChanged(selected);
	}

	public RSignal Signal
	{
		get { return ParentTab as RSignal; }
	}

	public RSignal_Signal_Settings Settings
	{
		get { return Signal.Signal.settings; }
	}

	public override void CalcAxis()
	{
		// The axes are not recalculated during loading or start-up, or while another tab is
		// selected.
		if(isLoading||RPackage.IsLoading||RPackage.InStart||this.IsNotSelected()) return;

		Axes.minw = new V3(-7f,-11f,-0.2f);
		Axes.maxw = new V3(8f,0f,-0.2f);
		Axes.minv = new V3(0f,-1f,-0.2f);
		// Samples fill the fixed world box from index 0 to SmpN (cast to int) and amplitude -1 to
		// 1.
		Axes.maxv = new V3((int)Settings.SmpN,1f,-0.2f);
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
		var iSel = IsSelected();
		var n = (int)Settings.SmpN;
		var xy = Signal.timeIQ;
		if(xy==null) return;

		var l=0;
		var u=0.1f;
		// Only the x component of each timeIQ entry is plotted; with SmpN 5 and 3 entries, 2
		// segments are drawn.
		for(int i=1;i<n&&i<xy.Length;i++)
		{
			var xyv1 = new V2(i-1,xy[i-1].x);
			var xyv2 = new V2(i,xy[i].x);
			var p1 = Axes.ToGlobalXY(xyv1).ToV3XY-V3.ZAxis*0.2f;
			var p2 = Axes.ToGlobalXY(xyv2).ToV3XY-V3.ZAxis*0.2f;
			// Segment objects are reused by index, and the list grows only when more segments are
			// needed than before.
			if(l==lines.Count) lines.Add(null);
			lines[l]=Pkg.DrawLine(lines[l],transform,p1,p2,u,RColor.Brown, 0);
			l++;
		}
		// Segments left over from a previous, longer signal are destroyed from the end, so the
		// list always holds exactly the segments drawn above, or none when fewer than two samples are drawn.
		for(int i=lines.Count-1;i>=l;i--)
		{
			GameObject.Destroy(lines[i]);
			lines.RemoveAt(i);
		}
	}
}
