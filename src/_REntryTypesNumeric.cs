/*
 * Entry types holding one float range (V2) or a list of ranges (V2s), with a unit, slider bounds
 * and report output. The stored value v is kept in the entry's own unit system, and each
 * assignment to v refreshes its text vStr. w, minw and maxw apply conversionFactor when the
 * entry's system (IsUS/IsSI) differs from the global one in U, so defaults, loading and saving go
 * through w. StartGui reads the attribute for bounds, default, slider style and factor. Sliders
 * and typed text write _v directly and then report the change to parentTab.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryFloatRange: REntryUnitFormat
{
	[HideInInspector]
	public float min;
	[HideInInspector]
	public float max;
	[HideInInspector]
	public ERSliderStyle sliderStyle;
	/// <summary>
	/// Set from the unit in StartGui; while it is 1, w, minw and maxw equal v, min and max.
	/// </summary>
	float conversionFactor = 1;
	V2 _v;
	public REntryFloatRange()
	{
	}
	public V2 v
	{
		get { return _v; }
		set
		{
			_v = value;
			vStr = GetVString();
		}
	}
	public V2 w
	{
		// With a system mismatch v is divided by the factor; with factor 10, v = (20, 50) reads as
		// w = (2, 5).
		get { return IsUS && U.IsSI || IsSI && U.IsUS ? v / conversionFactor : v; }
		set
		{
			// Writing multiplies back, so (2, 5) stores (20, 50); the clamp runs only when min <
			// max, so equal or reversed bounds allow any value.
			v = IsUS && U.IsSI || IsSI && U.IsUS ? value * conversionFactor : value;
			if (min < max)
				v = v.Clamp(minw, maxw);
		}
	}
	public override void MatchV()
	{
		base.MatchV();
		// Writes _v rather than v so parsing the text does not rewrite vStr.
		if (v.IsNotEmpty && vStr.IsNotEmpty())
			_v = vStr.ToV2();
	}
	public override void ConvertToUS()
	{
		base.ConvertToUS();
		v *= conversionFactor;
	}
	public override void ConvertToSI()
	{
		base.ConvertToSI();
		v /= conversionFactor;
	}
	public float minw
	{
		get { return IsUS && U.IsSI || IsSI && U.IsUS ? min * conversionFactor : min; }
		set { min = IsUS && U.IsSI || IsSI && U.IsUS ? value / conversionFactor : value; }
	}
	public float maxw
	{
		get { return IsUS && U.IsSI || IsSI && U.IsUS ? max * conversionFactor : max; }
		set { max = IsUS && U.IsSI || IsSI && U.IsUS ? value / conversionFactor : value; }
	}
	public override void StartGui(System.Reflection.FieldInfo f)
	{
		base.StartGui(f);
		if (att != null)
		{
			slider = att.Slider;
			conversionFactor = U.ConversionFactor(unit);
			v = att.Val.ToV2();
			min = att.Min.ToFloat();
			max = att.Max.ToFloat();
			if (att.MinUS != null)
				min = att.MinUS.ToFloat() / conversionFactor;
			if (att.MaxUS != null)
				max = att.MaxUS.ToFloat() / conversionFactor;
			// With matching systems, w keeps the quotient, so v becomes ValUS divided by the
			// factor; with a mismatch w multiplies back and v equals ValUS.
			if (att.Val == null && att.ValUS != null)
			{
				v = att.ValUS.ToV2();
				w = v / conversionFactor;
			}
			// The attribute's style is used only while the slider is off or no style is set; a
			// None style turns the slider off.
			if (!slider || sliderStyle == ERSliderStyle.None)
			{
				sliderStyle = att.SliderStyle;
				slider = sliderStyle != ERSliderStyle.None;
			}
		}
	}
	public override void SetToDefaultValue()
	{
		w = att.Val.ToV2();
	}
	public override void LoadFromReport(string[] lines, ref int i)
	{
		base.LoadFromReport(lines, ref i);
		// Column 2 of the tab-separated line is the value text that ReportText writes after Name
		// and Description.
		string[] sp = lines[i].Split('\t');
		if (sp != null && sp.Length > 2)
			w = sp[2].ToV2();
	}
	public override string ReportText()
	{
		// swapUnits exchanges the two unit labels and inverts the factor, so the fifth column
		// holds v converted for the unit written last.
		string u = unit, uS = U.SwapUnits(unit);
		float conv = U.ConversionFactor(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
			conv = 1 / conv;
		}
		return Name + "\t" + Description + "\t" + GetVString() + "\t" + u + "\t" + (v * conv).ToString(format) + "\t" + uS;
	}
	public override string ReportTableHeader(bool bothUnits)
	{
		string u = unit, uS = U.SwapUnits(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
		}
		// With Name Width, u mm and uS in, bothUnits gives Width, mm and Width, in as two columns;
		// with no unit only the name is returned.
		if (bothUnits && u != uS && u.IsNotEmpty())
			return Name + ", " + u + "\t" + Name + ", " + uS;
		else if (u.IsEmpty())
			return Name;
		return Name + ", " + u;
	}
	public override string ReportHtmlTableHeader(bool bothUnits)
	{
		string u = unit, uS = U.SwapUnits(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
		}
		if (u.IsEmpty())
			return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + Name.GetHtml() + "</font></th>";
		string str = "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + u).GetHtml() + "</font></th>";
		if (bothUnits && u != uS && u.IsNotEmpty())
			return str + "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + uS).GetHtml() + "</font></th>";
		return str;
	}
	public override string ReportTable(bool bothUnits)
	{
		string u = unit, uS = U.SwapUnits(unit);
		float conv = U.ConversionFactor(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
			conv = 1 / conv;
		}
		// The converted column appears only when both units are wanted and differ, matching
		// ReportTableHeader.
		if (bothUnits && u != uS && u.IsNotEmpty())
			return GetVString() + "\t" + (v * conv).ToString(format);
		return GetVString();
	}
	public override string ReportHtmlTable(bool bothUnits, string color)
	{
		string u = unit, uS = U.SwapUnits(unit);
		float conv = U.ConversionFactor(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
			conv = 1 / conv;
		}
		string str = "<td align=\"center\" bgcolor=\"white\"><font size = \"2\">" + GetVString() + "</font></td>";
		if (bothUnits && u != uS && u.IsNotEmpty())
			return str + "<td align=\"center\" bgcolor=\"white\"><font size = \"2\">" + (v * conv).ToString(format) + "</font></td>";
		return str;
	}
	public override string ReportLine()
	{
		return Name + ":\t" + GetVString() + "\t" + unit;
	}
	public override void Save(System.Reflection.FieldInfo f, RSaveStream b)
	{
		// The field name precedes the value, and the value is written through w.
		b += f.Name;
		b += w;
	}
	public override void Load(RLoadStream b, EREntryType prevType)
	{
		w = (V2) b;
	}
	public override string GetVString()
	{
		// Equal ends print one number, otherwise min~max; with a plain format, (2, 2) gives 2 and
		// (1, 3.5) gives 1~3.5.
		if (v.x == v.y)
			return v.x.ToString(format);
		return v.x.ToString(format) + "~" + v.y.ToString(format);
	}
	public override string GetWString()
	{
		// Chooses one or two numbers by comparing v, then prints the components of w.
		if (v.x == v.y)
			return w.x.ToString(format);
		return w.x.ToString(format) + "~" + w.y.ToString(format);
	}
	public override EREntryType GetEntryType()
	{
		return EREntryType.FloatRange;
	}
	public override float GetEditW()
	{
		// Wide enough for the sample text or two formatted values, whichever is larger.
		return Mathf.Max("1234,1234".TextWidth(), 2 * format.TextWidth());
	}
	protected override void DrawSlider()
	{
		if (!slider)
			return;
		if (sliderStyle == ERSliderStyle.Short)
			GUILayout.BeginHorizontal();
		// One slider per end, drawn only when min < max.
		if (min < max)
			for (int i = 0; i < 2; i++)
			{
				V2 vOld = _v;
				if (IsReadOnly())
					GUILayout.HorizontalSlider(_v[i], minw, maxw);
				else
				{
					_v[i] = GUILayout.HorizontalSlider(_v[i], minw, maxw);
					if (GUI.changed && _v != vOld)
					{
						// With Control held, the other end moves by the same amount so the width
						// is kept, and a pair pushed past a bound is shifted back. For example,
						// with bounds 0..10 and v = (2, 6), dragging x to 7 moves y to 11, giving
						// (6, 10).
						if (RPackage.This.currentEvent.control)
						{
							_v[(i + 1) % 2] += _v[i] - vOld[i];
							if (i == 0 && _v[1] > maxw)
							{
								_v[0] = maxw - (_v[1] - _v[0]);
								_v[1] = maxw;
							}
							else if (i == 1 && _v[0] < minw)
							{
								_v[1] = minw + _v[1] - _v[0];
								_v[0] = minw;
							}
						}
						else if (i == 0 && _v[1] < _v[0])
							_v[1] = _v[0];
						else if (i == 1 && _v[0] > _v[1])
							_v[0] = _v[1];
						entryTextChanged = true;
						RPackage.focusedEntry = this;
						vStr = GetVString();
						// vStr is refreshed here because _v was written directly; save is false,
						// unlike ChangeValue.
						parentTab.ValueChanged(this, vOld, false);
					}
				}
				MouseOverControl();
			}
		if (sliderStyle == ERSliderStyle.Short)
			GUILayout.EndHorizontal();
	}
	public override void ChangeValue()
	{
		V2 vOld = _v;
		try
		{
			// Text that fails to parse resets the range to the bounds before clamping.
			_v = vStr.ToV2();
		}
		catch (Exception)
		{
			_v = new V2(minw, maxw);
		}
		if (min < max)
			_v = _v.Clamp(minw, maxw);
		parentTab.ValueChanged(this, vOld, true);
	}
	public static implicit operator V2(REntryFloatRange f)
	{
		return f.w;
	}
}

/// <summary>
/// Same scheme as REntryFloatRange for a list of ranges in V2s, without slider drawing, MatchV, or
/// US-only bounds and default.
/// </summary>
[Serializable]
public class REntryFloatRanges: REntryUnitFormat
{
	[HideInInspector]
	public float min;
	[HideInInspector]
	public float max;
	[HideInInspector]
	public ERSliderStyle sliderStyle;
	V2s _v = new V2s();
	float conversionFactor = 1;
	public V2s v
	{
		get { return _v; }
		set
		{
			_v = value;
			vStr = GetVString();
		}
	}
	public V2s w
	{
		get { return IsUS && U.IsSI || IsSI && U.IsUS ? v / conversionFactor : v; }
		set
		{
			v = IsUS && U.IsSI || IsSI && U.IsUS ? value * conversionFactor : value;
			if (min < max)
				v = v.Clamp(minw, maxw);
		}
	}
	public override void ConvertToUS()
	{
		base.ConvertToUS();
		v *= conversionFactor;
	}
	public override void ConvertToSI()
	{
		base.ConvertToSI();
		// Multiplies by the reciprocal, which matches the single range's division.
		float conv = 1 / conversionFactor;
		v *= conv;
	}
	public float minw
	{
		get { return IsUS && U.IsSI || IsSI && U.IsUS ? min * conversionFactor : min; }
		set { min = IsUS && U.IsSI || IsSI && U.IsUS ? value / conversionFactor : value; }
	}
	public float maxw
	{
		get { return IsUS && U.IsSI || IsSI && U.IsUS ? max * conversionFactor : max; }
		set { max = IsUS && U.IsSI || IsSI && U.IsUS ? value / conversionFactor : value; }
	}
	public override void StartGui(System.Reflection.FieldInfo f)
	{
		base.StartGui(f);
		if (att != null)
		{
			slider = att.Slider;
			conversionFactor = U.ConversionFactor(unit);
			v = att.Val.ToV2s();
			min = att.Min.ToFloat();
			max = att.Max.ToFloat();
			if (!slider || sliderStyle == ERSliderStyle.None)
			{
				sliderStyle = att.SliderStyle;
				slider = sliderStyle != ERSliderStyle.None;
			}
		}
	}
	public override void SetToDefaultValue()
	{
		w = att.Val.ToV2s();
	}
	public override void LoadFromReport(string[] lines, ref int i)
	{
		base.LoadFromReport(lines, ref i);
		string[] sp = lines[i].Split('\t');
		if (sp != null && sp.Length > 2)
			w = sp[2].ToV2s();
	}
	public override string ReportText()
	{
		string u = unit, uS = U.SwapUnits(unit);
		float conv = U.ConversionFactor(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
			conv = 1 / conv;
		}
		return Name + "\t" + Description + "\t" + GetVString() + "\t" + u + "\t" + (v * conv).ToString(format) + "\t" + uS;
	}
	public override string ReportTableHeader(bool bothUnits)
	{
		string u = unit, uS = U.SwapUnits(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
		}
		if (bothUnits && u != uS && u.IsNotEmpty())
			return Name + ", " + u + "\t" + Name + ", " + uS;
		else if (u.IsEmpty())
			return Name;
		return Name + ", " + u;
	}
	public override string ReportHtmlTableHeader(bool bothUnits)
	{
		string u = unit, uS = U.SwapUnits(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
		}
		if (u.IsEmpty())
			return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + Name.GetHtml() + "</font></th>";
		string str = "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + u).GetHtml() + "</font></th>";
		if (bothUnits && u != uS && u.IsNotEmpty())
			return str + "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + uS).GetHtml() + "</font></th>";
		return str;
	}
	public override string ReportTable(bool bothUnits)
	{
		string u = unit, uS = U.SwapUnits(unit);
		float conv = U.ConversionFactor(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
			conv = 1 / conv;
		}
		if (bothUnits && u != uS && u.IsNotEmpty())
			return GetVString() + "\t" + (v * conv).ToString(format);
		return GetVString();
	}
	public override string ReportHtmlTable(bool bothUnits, string color)
	{
		string u = unit, uS = U.SwapUnits(unit);
		float conv = U.ConversionFactor(unit);
		if (swapUnits)
		{
			string swap = u;
			u = uS;
			uS = swap;
			conv = 1 / conv;
		}
		string str = "<td align=\"center\" bgcolor=\"white\"><font size = \"2\">" + GetVString() + "</font></td>";
		if (bothUnits && u != uS && u.IsNotEmpty())
			return str + "<td align=\"center\" bgcolor=\"white\"><font size = \"2\">" + (v * conv).ToString(format) + "</font></td>";
		return str;
	}
	public override string ReportLine()
	{
		return Name + ":\t" + GetVString() + "\t" + unit;
	}
	public override void Save(System.Reflection.FieldInfo f, RSaveStream b)
	{
		b += f.Name;
		b += w;
	}
	public override void Load(RLoadStream b, EREntryType prevType)
	{
		w = (V2s) b;
	}
	public override string GetVString()
	{
		return v.ToString_Short(format);
	}
	public override string GetWString()
	{
		return w.ToString_Short(format);
	}
	public override EREntryType GetEntryType()
	{
		return EREntryType.FloatRange;
	}
	public override float GetEditW()
	{
		return Mathf.Max("1234,1234".TextWidth(), 2 * format.TextWidth());
	}
	public override void ChangeValue()
	{
		V2s vOld = _v;
		try
		{
			_v = vStr.ToV2s();
		}
		catch (Exception)
		{
			// Text that fails to parse falls back to a V2s built from the bounds.
			_v = new V2s(minw, maxw);
		}
		if (min < max)
			_v = _v.Clamp(minw, maxw);
		parentTab.ValueChanged(this, vOld, true);
	}
	public static implicit operator V2s(REntryFloatRanges f)
	{
		return f.w;
	}
}
