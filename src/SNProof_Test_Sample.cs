/*
 * Fills and exchanges the reading table of the parent SNProof_Test, where each row is an
 * SNProof_Test_Data with text fields LI and HT and numeric fields P, HydraulicJackPressure, Dial1
 * and Dial2. New rows are made through AddNewItem, which scales the numeric arguments before
 * storing them. CopyReadings writes the table as tab-separated text with a title line, and
 * PasteReadings reads the same six-column layout back, so the two round-trip through the
 * clipboard. SampleClear and SampleB replace all rows with an 83-row template of load stages and
 * hold times, either empty or partly filled, then save and recompute the test.
 */
using UnityEngine;
using System;
using LorriMex;

[RAtt(ERAtt.Name, "Sample", ERAtt.Description, "Existing design")]
[Serializable]
public class SNProof_Test_Sample : RTab
{
	/// <summary>
	/// Each of the four method entries carries, after its Method_ prefix, the name of a public
	/// method of this class: CopyReadings, PasteReadings, SampleClear and SampleB.
	/// </summary>
	[RAtt(ERAtt.Name, "Copy", ERAtt.Description, "Copy readings to clipboard")]
	public REntryMethod Method_CopyReadings;
	[RAtt(ERAtt.Name, "Paste", ERAtt.Description, "Paste readings from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
	public REntryMethod Method_PasteReadings;
	[RAtt(ERAtt.Name, "Clear", ERAtt.Description, "Clear sample readings")]
	public REntryMethod Method_SampleClear;
	[RAtt(ERAtt.Name, "Sample", ERAtt.Description, "Load a set of sample readings")]
	public REntryMethod Method_SampleB;

	public SNProof_Test_Sample()
	{
	}
	/// <summary>
	/// Reading this property can change ParentTab. When the parent is an SNProof whose Test is set,
	/// ParentTab is moved down to that Test, and the SNProof is then found again as the Test's own
	/// parent. The result is null when Test is null.
	/// </summary>
	public SNProof	SNProof	{ get { if (ParentTab is SNProof) { SNProof spr = (SNProof)ParentTab; if (spr.Test != null) ParentTab = spr.Test; } return Test == null ? null : Test.ParentTab as SNProof; } }
	/// <summary>
	/// This does the same redirect as SNProof above, so after the first read ParentTab points at
	/// the SNProof_Test. Any other parent type gives null.
	/// </summary>
	public SNProof_Test	Test	{ get { if (ParentTab is SNProof) { SNProof spr = (SNProof)ParentTab; if (spr.Test != null) ParentTab = spr.Test; } return ParentTab as SNProof_Test; } }

	/// <summary>
	/// Appends one row and fills it. NaN arguments stay NaN through the scaling below, so they
	/// leave blank cells. P is multiplied by 4.44822, gauge by 6.89476 and both dial values by
	/// 25.4. For example, P 9.56 is stored as about 42.525 and a dial of 0.034 as 0.8636. Numbers
	/// go to w, while SetValue writes v with no scaling.
	/// </summary>
	private void AddNewItem(string LI, float P, float gauge, string HT, float ADG, float ADG2)
	{
		SNProof_Test_Data data = Test.DataList.AppendNewRowItem(this, true) as SNProof_Test_Data;
		data.ParentTab = Test;
		data.LI.v = LI;
		data.P.w = P * 4.44822f; // convert tons to kN
		data.HydraulicJackPressure.w = gauge * 6.89476f;
		data.HT.v = HT;
		data.P.w = P * 4.44822f; // convert tons to kN
		data.Dial1.w = ADG * 25.4f;
		data.Dial2.w = ADG2 * 25.4f;
	}
	/// <summary>
	/// Builds a column title from the entry name, followed by a comma and the unit when the unit is
	/// not empty. For example, name P with unit u gives "P, u", and name LI with no unit gives
	/// "LI".
	/// </summary>
	public string	GetTitle(REntryUnitFormat entry)	{ return entry.Name + (entry.Unit.IsEmpty() ? string.Empty : ", " + entry.Unit); }
	/// <summary>
	/// Cell text is the entry's vStr formatting, which PasteReadings parses back through SetValue.
	/// </summary>
	public string	GetValue(REntryUnitFormat entry)	{ return entry.vStr; }
	public void	CopyReadings()
	{
		string v = string.Empty;
		// With no test to read from, the current parent and entry list are written to the log and
		// the clipboard is left as it was.
		if (Test == null) { RBase.Write("Test == null, ParentTab = ", ParentTab, ", ParentEntryList = ", ParentEntryList); return; }
		// The title line is built from the entries of row 0, so its titles come from the first
		// data row.
		SNProof_Test_Data data = Test.data(0);
		// Columns are written in the fixed order LI, P, jack pressure, HT, Dial1, Dial2. Fields
		// are tab-separated and each line ends in CR LF, which is exactly the order and six-field
		// count PasteReadings accepts.
		v = v.Append(GetTitle(data.LI), "\t", GetTitle(data.P), "\t", GetTitle(data.HydraulicJackPressure), "\t", GetTitle(data.HT), "\t", GetTitle(data.Dial1), "\t", GetTitle(data.Dial2), "\r\n");
		for (int i = 0; i < Test.DataList.Length; i++)
		{
			data = Test.data(i);
			v = v.Append(GetValue(data.LI), "\t", GetValue(data.P), "\t", GetValue(data.HydraulicJackPressure), "\t", GetValue(data.HT), "\t", GetValue(data.Dial1), "\t", GetValue(data.Dial2), "\r\n");
		}
		// The whole table, title line first, is placed on the clipboard as one string.
		RPackage.Clipboard = v;
	}
	/// <summary>
	/// Writes pasted text into an entry. A float entry gets NaN for empty text and the parsed
	/// number otherwise, with no scaling. Every other entry is cast to REntryString, so only float
	/// and string entries fit here.
	/// </summary>
	public void SetValue(REntryUnitFormat entry, string v)
	{
		if (entry is REntryFloat)
		{
			REntryFloat f = entry as REntryFloat;
			f.v = v.IsEmpty() ? float.NaN : v.ToFloat();
		}
		else
			((REntryString)entry).v = v;
	}
	public void	PasteReadings()
	{
		// Existing rows are cleared before the clipboard is read, so a clipboard with no usable
		// lines leaves the table empty.
		Test.DataList.Items.ClearObjects();
		string v = RPackage.Clipboard;
		string[] lines = RStringExtensions.Split(v, "\r\n");
		// Starting at 1 skips the first line as the title line that CopyReadings writes. Text
		// pasted without a title line therefore loses its first row.
		for (int i = 1; i < lines.Length; i++)
		{
			string[] fields = lines[i].Split('\t');
			// Lines with any other field count are skipped without adding a row. This includes the
			// empty piece after a final CR LF, which splits into one field.
			if (fields.Length == 6)
			{
				// A blank row is appended first so that its entries exist; it is the last item,
				// which the next line fetches.
				AddNewItem(string.Empty, float.NaN, float.NaN, string.Empty, float.NaN, float.NaN);
				SNProof_Test_Data data = Test.data(Test.DataList.Length - 1);
				int j = 0;
				// j steps through the fields in the column order CopyReadings writes. For example,
				// the line "0.25 DTL\t42.5\t..." puts 42.5 into P unchanged.
				SetValue(data.LI, fields[j++]);
				SetValue(data.P, fields[j++]);
				SetValue(data.HydraulicJackPressure, fields[j++]);
				SetValue(data.HT, fields[j++]);
				SetValue(data.Dial1, fields[j++]);
				SetValue(data.Dial2, fields[j++]);
			}
		}
		// Once the rows are replaced, the project is saved, the test recomputed and the drawing
		// recentred.
		SNProof.Save();
		Test.Calc();
		Test.CenterDrawing();
	}
	public void	SampleClear()
	{
		// Rebuilds the empty template. It has six single-row stages from 0.05 to 1.25 DTL, then
		// 1.50 to 3.00 DTL in steps of 0.25. Each of those later stages is a 0 min row followed by
		// ten hold rows from 1 to 60 min, giving 83 rows in all. Every numeric cell is NaN, so
		// only the LI and HT text is set.
		Test.DataList.Items.ClearObjects();
		AddNewItem("0.05 DTL", float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem("0.25 DTL", float.NaN, float.NaN, "<10 min", float.NaN, float.NaN);
		AddNewItem("0.50 DTL", float.NaN, float.NaN, "<10 min", float.NaN, float.NaN);
		AddNewItem("0.75 DTL", float.NaN, float.NaN, "<10 min", float.NaN, float.NaN);
		AddNewItem("1.00 DTL", float.NaN, float.NaN, "<10 min", float.NaN, float.NaN);
		AddNewItem("1.25 DTL", float.NaN, float.NaN, "<10 min", float.NaN, float.NaN);
		AddNewItem("1.50 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		// Hold rows leave LI empty, so a stage label appears only on the first row of its block.
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("1.75 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.00 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.25 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.50 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.75 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("3.00 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		// After the rows are saved, Calc runs before CalcAxis and CalcGraph, and the drawing is
		// recentred last.
		SNProof.Save();
		Test.Calc();
		Test.CalcAxis();
		Test.CalcGraph();
		Test.CenterDrawing();
	}
	/// <summary>
	/// Loads the same 83-row layout as SampleClear but fills readings for stages 0.25 through 2.00
	/// DTL. The 0.05 DTL row, the stages after 2.00, the 20 to 60 min holds and every Dial2 cell
	/// stay NaN.
	/// </summary>
	public void	SampleB()
	{
		// With no reachable test, nothing is cleared, added or saved.
		if (Test == null)
			return;
		Test.DataList.Items.ClearObjects();
		AddNewItem("0.05 DTL", float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		// Traced through AddNewItem, P 9.56 is stored as about 42.525, gauge 1000 as 6894.76 and
		// dial 0 as 0, while Dial2 stays NaN.
		AddNewItem("0.25 DTL", 9.56f, 1000, "<10 min", 0, float.NaN);
		AddNewItem("0.50 DTL", 13.57f, 1300, "<10 min", 0.034f, float.NaN);
		AddNewItem("0.75 DTL", 20.355f, 1900, "<10 min", 0.106f, float.NaN);
		AddNewItem("1.00 DTL", 27.14f, 2500, "<10 min", 0.152f, float.NaN);
		AddNewItem("1.25 DTL", 33.925f, 3000, "<10 min", 0.186f, float.NaN);
		AddNewItem("1.50 DTL", 40.71f, 3600, "0 min", 0.186f, float.NaN);
		// Hold rows carry only a dial reading, which rises over the hold, here from 0.219 at 1 min
		// to 0.230 at 10 min.
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", 0.219f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", 0.222f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", 0.225f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", 0.226f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", 0.227f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", 0.230f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		// Each new stage starts from the last hold reading of the one before, here 0.230. The same
		// pattern repeats with 0.286 at 2.00 DTL.
		AddNewItem("1.75 DTL", 47.495f, 4200, "0 min", 0.230f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", 0.270f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", 0.275f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", 0.279f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", 0.281f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", 0.284f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", 0.286f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.00 DTL", 54.28f, 4800, "0 min", 0.286f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", 0.309f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", 0.313f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", 0.316f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", 0.319f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", 0.322f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", 0.325f, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		// From 2.25 DTL on, the rows are the same empty template rows as in SampleClear.
		AddNewItem("2.25 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.50 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("2.75 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		AddNewItem("3.00 DTL", float.NaN, float.NaN, "0 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "1 min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 2  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 3  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 5  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, " 6  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "10  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "20  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "30  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "50  min", float.NaN, float.NaN);
		AddNewItem(string.Empty, float.NaN, float.NaN, "60  min", float.NaN, float.NaN);
		SNProof.Save();
		Test.Calc();
		Test.CalcAxis();
		Test.CalcGraph();
		Test.CenterDrawing();
	}
}
