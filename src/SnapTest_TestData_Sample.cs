using System;
using LorriMex;

/// <summary>
/// The Readings row of SnapTest_TestData: copy, paste, clear or load sample gauge readings, as
/// SNProof_Test_Sample does for SNProof.
/// </summary>
[RAtt(ERAtt.Name, "Sample", ERAtt.Description, "Existing design")]
[Serializable]
public class SnapTest_TestData_Sample : RTab
{
	[RAtt(ERAtt.Name, "Copy", ERAtt.Description, "Copy readings to clipboard")]
	public REntryMethod Method_CopyReadings;
	[RAtt(ERAtt.Name, "Paste", ERAtt.Description, "Paste readings from clipboard (in Excel, first select a table of X-Y points and select Edit->Copy, then press this)")]
	public REntryMethod Method_PasteReadings;
	[RAtt(ERAtt.Name, "Clear", ERAtt.Description, "Clear sample readings")]
	public REntryMethod Method_SampleClear;
	[RAtt(ERAtt.Name, "Sample", ERAtt.Description, "Load a set of sample readings")]
	public REntryMethod Method_SampleB;

	public SnapTest_TestData TestData { get { return ParentTab as SnapTest_TestData; } }

	/// <summary>
	/// Test schedule: loading steps 0.05 to 1.25 DTL, then hold stages 1.50 to 3.00 DTL, each a
	/// 0 min row followed by rows (empty LI) at 1, 2, 3, 5, 6, 10, 20, 30, 50 and 60 min.
	/// </summary>
	static readonly string[] steps = { "0.05 DTL", "0.25 DTL", "0.50 DTL", "0.75 DTL", "1.00 DTL", "1.25 DTL" };
	static readonly string[] holds = { "1.50 DTL", "1.75 DTL", "2.00 DTL", "2.25 DTL", "2.50 DTL", "2.75 DTL", "3.00 DTL" };
	static readonly string[] holdTimes = { "0 min", "1 min", " 2  min", " 3  min", " 5  min", " 6  min", "10  min", "20  min", "30  min", "50  min", "60  min" };

	/// <summary>
	/// Appends one row, loads in kips, gauge in psi and dials in inches, stored in kN, kPa and mm.
	/// NaN stays NaN, so those cells are left blank. Unsaved: the caller saves the filled table.
	/// </summary>
	private void AddNewItem(string LI, float P, float gauge, string HT, float ADG, float ADG2)
	{
		SnapTest_TestData_Data data = TestData.DataList.AppendNewRowItem(TestData, false) as SnapTest_TestData_Data;
		data.LI.v = LI;
		data.P.w = P * 4.44822f;
		data.HydraulicJackPressure.w = gauge * 6.89476f;
		data.HT.v = HT;
		data.Dial1.w = ADG * 25.4f;
		data.Dial2.w = ADG2 * 25.4f;
	}

	static float At(float[] a, int i) { return a != null && i < a.Length ? a[i] : float.NaN; }

	/// <summary>
	/// Replaces the rows with the whole schedule; P and gauge are given per load increment (steps
	/// then holds), dial 1 per row; missing values are NaN. Then saves and redraws.
	/// </summary>
	private void LoadSchedule(float[] P, float[] gauge, float[] dial1)
	{
		if (TestData == null) return;
		TestData.DataList.Items.ClearObjects();
		int row = 0;
		for (int i = 0; i < steps.Length; i++, row++)
			AddNewItem(steps[i], At(P, i), At(gauge, i), i == 0 ? "1 min" : "<10 min", At(dial1, row), float.NaN);
		for (int i = 0; i < holds.Length; i++)
			for (int h = 0; h < holdTimes.Length; h++, row++)
				AddNewItem(h == 0 ? holds[i] : string.Empty, h == 0 ? At(P, steps.Length + i) : float.NaN, h == 0 ? At(gauge, steps.Length + i) : float.NaN, holdTimes[h], At(dial1, row), float.NaN);
		TestData.Save();
		TestData.Calc();
		TestData.CalcAxis();
		TestData.CalcGraph();
		TestData.CenterDrawing();
	}

	public string GetTitle(REntryUnitFormat entry) { return entry.Name + (entry.Unit.IsEmpty() ? string.Empty : ", " + entry.Unit); }
	public string GetValue(REntryUnitFormat entry) { return entry.vStr; }

	/// <summary>
	/// A heading row, then one row per reading, tab separated with CRLF line ends, in the column
	/// order PasteReadings reads back.
	/// </summary>
	public void CopyReadings()
	{
		if (TestData == null) { RBase.Write("TestData == null, ParentTab = ", ParentTab, ", ParentEntryList = ", ParentEntryList); return; }
		SnapTest_TestData_Data data = TestData.data(0);
		string v = string.Empty.Append(GetTitle(data.LI), "\t", GetTitle(data.P), "\t", GetTitle(data.HydraulicJackPressure), "\t", GetTitle(data.HT), "\t", GetTitle(data.Dial1), "\t", GetTitle(data.Dial2), "\r\n");
		for (int i = 0; i < TestData.DataList.Length; i++)
		{
			data = TestData.data(i);
			v = v.Append(GetValue(data.LI), "\t", GetValue(data.P), "\t", GetValue(data.HydraulicJackPressure), "\t", GetValue(data.HT), "\t", GetValue(data.Dial1), "\t", GetValue(data.Dial2), "\r\n");
		}
		RPackage.Clipboard = v;
	}

	/// <summary>
	/// An empty cell on a float entry becomes NaN, so blank readings stay blank; text goes to v
	/// (vStr is only the edit buffer, and Calc and Save read LI and HT from v).
	/// </summary>
	public void SetValue(REntryUnitFormat entry, string v)
	{
		if (entry is REntryFloat) ((REntryFloat)entry).v = v.IsEmpty() ? float.NaN : v.ToFloat();
		else ((REntryString)entry).v = v;
	}

	/// <summary>
	/// Replaces all readings with the clipboard table (heading row skipped, rows of six cells
	/// only).
	/// </summary>
	public void PasteReadings()
	{
		if (TestData == null) return;
		TestData.DataList.Items.ClearObjects();
		string[] lines = RStringExtensions.Split(RPackage.Clipboard, "\r\n");
		for (int i = 1; i < lines.Length; i++)
		{
			string[] fields = lines[i].Split('\t');
			if (fields.Length != 6) continue;
			AddNewItem(string.Empty, float.NaN, float.NaN, string.Empty, float.NaN, float.NaN);
			SnapTest_TestData_Data data = TestData.data(TestData.DataList.Length - 1);
			int j = 0;
			SetValue(data.LI, fields[j++]);
			SetValue(data.P, fields[j++]);
			SetValue(data.HydraulicJackPressure, fields[j++]);
			SetValue(data.HT, fields[j++]);
			SetValue(data.Dial1, fields[j++]);
			SetValue(data.Dial2, fields[j++]);
		}
		TestData.Save();
		TestData.Calc();
		TestData.CenterDrawing();
	}

	/// <summary>
	/// Loads the blank test schedule, all readings NaN.
	/// </summary>
	public void SampleClear() { LoadSchedule(null, null, null); }

	/// <summary>
	/// The schedule with example readings up to the 2.00 DTL hold at 10 min. A dial reading of 0
	/// at 0.25 DTL marks the starting point, as distinct from NaN (not read).
	/// </summary>
	public void SampleB()
	{
		const float N = float.NaN;
		LoadSchedule(new[] { N, 9.56f, 13.57f, 20.355f, 27.14f, 33.925f, 40.71f, 47.495f, 54.28f },
			new[] { N, 1000f, 1300f, 1900f, 2500f, 3000f, 3600f, 4200f, 4800f },
			new[] { N, 0f, 0.034f, 0.106f, 0.152f, 0.186f,
				0.186f, 0.219f, 0.222f, 0.225f, 0.226f, 0.227f, 0.230f, N, N, N, N,
				0.230f, 0.270f, 0.275f, 0.279f, 0.281f, 0.284f, 0.286f, N, N, N, N,
				0.286f, 0.309f, 0.313f, 0.316f, 0.319f, 0.322f, 0.325f });
	}
}
