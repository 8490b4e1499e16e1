/*
 * Holds a two-component value entry whose stored number v is also exposed as w, which is v scaled
 * by conversionFactor whenever IsUS pairs with U.IsSI or IsSI pairs with U.IsUS. StartGui reads
 * the bounds, slider settings, factor and default from att, and until it runs the factor stays 1.
 * Save and Load go through w, so files hold the w view and loading applies the scaling and
 * clamping again. Edits come from per-component sliders in DrawSlider or from typed text in
 * ChangeValue, and both pass the previous value to parentTab.
 */
using System;
using System.Reflection;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryV2 : REntryUnitFormat {
	//---------------------------------------------------------------------------------------------------
	// The V2
	protected V2 _v;
	//---------------------------------------------------------------------------------------------------
	// min and max.  Only set and used only if min < max
	[HideInInspector]
	public V2 min;
	[HideInInspector]
	public V2 max;
	//---------------------------------------------------------------------------------------------------
	[HideInInspector]
	public ERSliderStyle sliderStyle;

	//-------------------------------------------------------------------------------------------------------------
	private float conversionFactor = 1;
	/// <summary>
	/// Assigning v rebuilds vStr, the edit text; code that writes _v directly must refresh vStr
	/// itself, as DrawSlider does.
	/// </summary>
	public V2 v {
		get { return _v; }
		set {
			_v = value;
			vStr = GetVString ( );
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public V2 w {
		// On a unit mismatch the getter divides and the setter multiplies, so the value survives a
		// round trip: with factor 2, setting w to (3,4) stores v as (6,8), and reading w gives
		// (3,4).
		get {
			if (IsUS && U.IsSI || IsSI && U.IsUS) {
				return v / conversionFactor;
			}
			return v;
		}
		set {
			if (IsUS && U.IsSI || IsSI && U.IsUS) {
				v = value * conversionFactor;
			} else {
				v = value;
			}
			// Clamping uses the bounds in the scaled view, minw and maxw, and happens only when
			// min < max holds.
			if (min < max) {
				v = v.Clamp (minw, maxw);
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public REntryV2 ( ) {
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportText ( ) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		// The second printed number is v times this factor, placed beside the swapped unit label;
		// with factor 2 and v (1,1), that number is built from (2,2).
		float conv = unit.ConversionFactor ( );
		// With swapped units the factor is inverted, so each printed value stays next to its
		// matching unit label.
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
			conv = 1 / conv;
		}
		return Name + "\t" + Description + "\t" + v.ToString (format) + "\t" + unit + "\t" + (v * conv).ToString (format) + "\t" + unitUS;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportTableHeader (bool bothUnits) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
		}
		// A second column appears only when both units are requested and the label is non-empty
		// and differs from its swapped form; an entry with no unit gets just its name.
		if (bothUnits && unit != unitUS && unit.IsNotEmpty ( )) {
			return Name + ", " + unit + "\t" + Name + ", " + unitUS;
		}
		if (unit.IsEmpty ( )) {
			return Name;
		}
		return Name + ", " + unit;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportHtmlTableHeader (bool bothUnits) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
		}
		if (unit.IsEmpty ( )) {
			return "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + Name.GetHtml ( ) + "</font></th>";
		}
		// Name and unit are escaped together by GetHtml before they are wrapped in the header
		// cell.
		string ret = "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + unit).GetHtml ( ) + "</font></th>";
		if (bothUnits && unit != unitUS && unit.IsNotEmpty ( )) {
			return ret + "<th align=\"center\" bgcolor=\"#F0F0F0\"><font size = \"2\">" + (Name + ", " + unitUS).GetHtml ( ) + "</font></th>";
		}
		return ret;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportTable (bool bothUnits) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		float convUS = unit.ConversionFactor ( );
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
			convUS = 1 / convUS;
		}
		// The columns match ReportTableHeader: GetVString text first, then v times convUS,
		// formatted with format.
		if (bothUnits && unit != unitUS && unit.IsNotEmpty ( )) {
			return GetVString ( ) + "\t" + (v * convUS).ToString (format);
		}
		return GetVString ( );
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportHtmlTable (bool bothUnits, string color) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		float convUS = unit.ConversionFactor ( );
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
			convUS = 1 / convUS;
		}
		string s = "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + GetVString ( ) + "</font></td>";
		if (bothUnits && unit != unitUS && unit.IsNotEmpty ( )) {
			s += "<td align=\"center\" bgcolor=\"" + color + "\"><font size = \"2\">" + (v * convUS).ToString (format) + "</font></td>";
		}
		return s;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportLine ( ) {
		return Name + ":\t" + v.ToString (format) + "\t" + unit;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void ConvertToUS ( ) {
		// The base call runs first, then v is scaled through its setter so vStr is rebuilt;
		// ConvertToSI uses the reciprocal, so with factor 2 a value of (3,4) goes to (6,8) and
		// back.
		base.ConvertToUS ( );
		v *= conversionFactor;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void ConvertToSI ( ) {
		base.ConvertToSI ( );
		float f = 1 / conversionFactor;
		v *= f;
	}

	//-------------------------------------------------------------------------------------------------------------
	public V2 minw {
		// On a unit mismatch the getter multiplies the stored bound and the setter divides, so a
		// value set here reads back unchanged.
		get {
			if (IsUS && U.IsSI || IsSI && U.IsUS) {
				return min * conversionFactor;
			}
			return min;
		}
		set {
			if (IsUS && U.IsSI || IsSI && U.IsUS) {
				min = value / conversionFactor;
			} else {
				min = value;
			}
		}
	}
	public V2 maxw {
		get {
			if (IsUS && U.IsSI || IsSI && U.IsUS) {
				return max * conversionFactor;
			}
			return max;
		}
		set {
			if (IsUS && U.IsSI || IsSI && U.IsUS) {
				max = value / conversionFactor;
			} else {
				max = value;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void StartGui (FieldInfo f) {
		base.StartGui (f);
		if (att != null) {
			min = att.Min.ToV2 ( );
			max = att.Max.ToV2 ( );
			// The factor is read before the US overrides below, which divide by it.
			conversionFactor = unit.ConversionFactor ( );
			slider = att.Slider;
			v = att.Val.ToV2 ( );
			// A slider flag that is already on, with a style other than None, is kept; otherwise
			// the style from att decides both the style and whether a slider is drawn.
			if (!slider || sliderStyle == ERSliderStyle.None) {
				sliderStyle = att.SliderStyle;
				slider = sliderStyle != ERSliderStyle.None;
			}
			if (att.MinUS != null) {
				min = att.MinUS.ToV2 ( ) / conversionFactor;    // min US divided by conversion factor
			}
			if (att.MaxUS != null) {
				max = att.MaxUS.ToV2 ( ) / conversionFactor;    // max US divided by conversion factor
			}
			// This applies when only a US default exists. With factor 2 and ValUS (10,10), w is
			// set to (5,5), which on a unit mismatch stores v as (10,10), clamped if bounds are
			// set.
			if (att.Val == null && att.ValUS != null) {
				v = att.ValUS.ToV2 ( );
				w = v / conversionFactor;      // Preserve US and convert SI on start only
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void SetToDefaultValue ( ) {
		v = att.Val.ToV2 ( );
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void Save (FieldInfo f, RSaveStream b) {
		// Writes the field name, then the value in the w view, which Load reads back through the
		// same w setter.
		b += f.Name;
		b += w;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void Load (RLoadStream b, EREntryType prevType) {
		w = b;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string GetVString ( ) {
		// Components are joined with a bare comma; with format "0.0" and v (1.5,3), the text is
		// "1.5,3.0".
		string x = v.x.ToString (format);
		string y = v.y.ToString (format);
		return x + "," + y;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override EREntryType GetEntryType ( ) {
		return EREntryType.Vector2;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void DrawGui (float labelW, float editW, float unitW) {
		base.DrawGui (labelW, editW, unitW);
	}

	//-------------------------------------------------------------------------------------------------------------
	protected override void DrawSlider ( ) {
		if (!slider)
			return;

		// With the Short style, all sliders share one horizontal row.
		if (sliderStyle == ERSliderStyle.Short) {
			GUILayout.BeginHorizontal ( );
		}
		for (int i = 0; i < 2; i++) {
			// A component gets a slider only when its stored bounds satisfy min[i] < max[i]; the
			// slider range itself comes from minw and maxw.
			if (min [i] < max [i]) {
				V2 oldV = v;
				if (IsReadOnly ( )) {
					// A read-only entry still draws the slider but discards its result.
					GUILayout.HorizontalSlider (_v [i], minw [i], maxw [i]);
				} else {
					_v [i] = GUILayout.HorizontalSlider (_v [i], minw [i], maxw [i]);
					// GUI.changed can be set by other controls in the same pass, so a change is
					// reported only if _v also differs from oldV.
					if (GUI.changed && _v != oldV) {
						entryTextChanged = true;
						RPackage.focusedEntry = this;
						vStr = GetVString ( );
						parentTab.ValueChanged (this, oldV);
					}
				}
				MouseOverControl ( );
			}
		}
		if (sliderStyle == ERSliderStyle.Short) {
			GUILayout.EndHorizontal ( );
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void ChangeValue ( ) {
		V2 oldV = _v;
		try {
			// Writing _v rather than v leaves vStr as typed; text that fails to parse falls back
			// to minw.
			_v = vStr.ToV2 ( );
		} catch (Exception) {
			_v = minw;
		}
		// Each bounded component is clamped separately: with min (0,0), max (10,0) and the text
		// "12,-3", x becomes 10, and y stays -3 because its bounds are equal.
		for (int i = 0; i < 2; i++) {
			if (min [i] < max [i]) {
				_v [i] = _v [i].Clamp (minw [i], maxw [i]);
			}
		}
		parentTab.ValueChanged (this, oldV, true);
	}

	//-------------------------------------------------------------------------------------------------------------
	public static implicit operator V2 (REntryV2 f) {
		// Converting the entry to V2 yields w, the scaled view, not the stored v.
		return f.w;
	}
}
