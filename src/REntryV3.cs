/*
 * Holds a three-component value entry built like the two-component one: v is the stored number,
 * and w scales it by conversionFactor when IsUS pairs with U.IsSI or IsSI pairs with U.IsUS. Save,
 * Load and the defaults pass through w. Here the stored min and max serve directly as the clamp
 * limits and slider ranges, and unit conversion scales them along with v. StartGui fills each
 * component whose bounds are both zero from att, then applies the default and the US overrides.
 * Sliders and typed text each work per component and pass the old value to parentTab.
 */
using System;
using System.Reflection;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryV3 : REntryUnitFormat {
	//---------------------------------------------------------------------------------------------------
	// The V3
	protected V3 _v;
	//---------------------------------------------------------------------------------------------------
	// min and max.  Only set and used only if min < max
	[HideInInspector]
	public V3 min;
	[HideInInspector]
	public V3 max;
	//---------------------------------------------------------------------------------------------------
	[HideInInspector]
	public ERSliderStyle sliderStyle;

	//-------------------------------------------------------------------------------------------------------------
	private float conversionFactor = 1;

	//-------------------------------------------------------------------------------------------------------------
	public REntryV3 ( ) {
	}

	//-------------------------------------------------------------------------------------------------------------
	public V3 v {
		// Assigning v rebuilds vStr; direct writes to _v, as in DrawSlider and ChangeValue, do
		// not.
		get { return _v; }
		set {
			_v = value;
			vStr = GetVString ( );
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public V3 w {
		get {
			// With factor 2 and a unit mismatch, setting w to (1,2,3) stores v as (2,4,6), and the
			// getter divides back to (1,2,3).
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
			// Clamps against the stored min and max, and only when min < max holds.
			if (min < max) {
				v = v.Clamp (min, max);
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportText ( ) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		float conv = unit.ConversionFactor ( );
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
			conv = 1 / conv;
		}
		// Swapping exchanges the labels and inverts the factor, so each number prints beside its own
		// unit.
		return Name + "\t" + Description + "\t" + v.ToString (format) + "\t" + unit + "\t" + (v * conv).ToString (format) + "\t" + unitUS;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string ReportTableHeader (bool bothUnits) {
		string unit = this.unit;
		string unitUS = unit.SwapUnits ( );
		if (swapUnits) {
			RBase.Swap (ref unit, ref unitUS);
		}
		// Two header columns appear only when both units are requested and the unit is non-empty
		// and differs from its swapped form.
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
		// The second column is v times convUS, so it lines up with the unitUS header column.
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
		base.ConvertToUS ( );
		// The bounds are scaled with the value so that clamping and slider ranges stay in the same
		// units; ConvertToSI uses the reciprocal, so with factor 2, (1,2,3) becomes (2,4,6) and
		// back.
		float f = conversionFactor;
		v *= f;
		min *= f;
		max *= f;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void ConvertToSI ( ) {
		base.ConvertToSI ( );
		float f = 1 / conversionFactor;
		v *= f;
		min *= f;
		max *= f;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override float GetEditW ( ) {
		// editW sized smapped to widest string (whether a, b, or c of v).
		return Mathf.Max ("1234.5, 1234.5, 1234.5".TextWidth ( ), format.TextWidth ( ), GetVString ( ).TextWidth ( ));
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void StartGui (FieldInfo f) {
		base.StartGui (f);
		if (att != null) {
			Vector3 newMin = att.Min.ToVector3 ( );
			Vector3 newMax = att.Max.ToVector3 ( );
			for (int i = 0; i < 3; i++) {
				// Only components whose stored bounds are both zero take their bounds from att, so
				// nonzero bounds already on the entry are kept.
				if (min [i] == 0 && max [i] == 0) {
					min [i] = newMin [i];
					max [i] = newMax [i];
				}
			}
			slider = att.Slider;
			// A slider flag that is already on, with a style other than None, is kept; otherwise
			// att's style decides both the style and the flag.
			if (!slider || sliderStyle == ERSliderStyle.None) {
				sliderStyle = att.SliderStyle;
				slider = sliderStyle != ERSliderStyle.None;
			}
			// The default goes through w, so it is clamped against the bounds set above.
			w = att.Val.ToV3 ( );
			conversionFactor = unit.ConversionFactor ( );
			// A US bound replaces the one above after division by the factor: with factor 2, MaxUS
			// (10,10,10) gives max (5,5,5).
			if (att.MinUS != null) {
				min = att.MinUS.ToV3 ( ) / conversionFactor;    // min US divided by conversion factor
			}
			if (att.MaxUS != null) {
				max = att.MaxUS.ToV3 ( ) / conversionFactor;    // max US divided by conversion factor
			}
			if (att.Val == null && att.ValUS != null) {
				v = att.ValUS.ToV3 ( );
				w = v / conversionFactor;      // Preserve US and convert on start only
			}
			// vStr is refreshed once all the assignments above are done.
			vStr = GetVString ( );
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void SetToDefaultValue ( ) {
		// Starts from att.Val through w. When only ValUS exists, U.IsUS decides whether it is
		// stored raw in v or divided by the unit's factor and set through w.
		w = att.Val.ToV3 ( );
		if (att.Val == null && att.ValUS != null) {
			if (U.IsUS) {
				v = att.ValUS.ToV3 ( );
			} else {
				float conv = unit.ConversionFactor ( );
				w = att.ValUS.ToV3 ( ) / conv;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void Save (FieldInfo f, RSaveStream b) {
		b += f.Name;
		// Writes the value in the w view, which Load passes back through the w setter, so loading
		// scales and clamps again.
		b += w;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void Load (RLoadStream b, EREntryType prevType) {
		w = b;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string GetVString ( ) {
		// With format "0.0" and v (1.5,2,3), the text is "1.5,2.0,3.0".
		string x = v.x.ToString (format);
		string y = v.y.ToString (format);
		string z = v.z.ToString (format);
		return x + "," + y + "," + z;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override EREntryType GetEntryType ( ) {
		return EREntryType.V3;
	}

	//-------------------------------------------------------------------------------------------------------------
	protected override void DrawSlider ( ) {
		if (!slider)
			return;

		if (sliderStyle == ERSliderStyle.Short) {
			GUILayout.BeginHorizontal ( );
		}
		for (int i = 0; i < 3; ++i) {
			// Only components with min[i] < max[i] get a slider, and the stored bounds are its
			// range.
			if (min [i] < max [i]) {
				V3 oldV = _v;
				if (IsReadOnly ( )) {
					GUILayout.HorizontalSlider (_v [i], min [i], max [i]);
				} else {
					// _v is written directly, so vStr and parentTab are updated by hand, and only
					// when the value really differs, since other controls in the same pass can
					// also set GUI.changed.
					_v [i] = GUILayout.HorizontalSlider (_v [i], min [i], max [i]);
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
		V3 oldV = _v;
		try {
			// Writing _v keeps vStr as typed; text that fails to parse falls back to min.
			_v = vStr.ToV3 ( );
		} catch (Exception) {
			_v = min;
		}
		// Clamping is per component: with min (0,0,0), max (5,5,0) and the text "7,-1,9", the
		// result is (5,0,9).
		for (int i = 0; i < 3; i++) {
			if (min [i] < max [i]) {
				_v [i] = _v [i].Clamp (min [i], max [i]);
			}
		}
		// Typed edits pass true as a third argument; slider edits use the two-argument call.
		parentTab.ValueChanged (this, oldV, true);
	}

	//-------------------------------------------------------------------------------------------------------------
	public static implicit operator V3 (REntryV3 f) {
		// Converting the entry to V3 yields the stored v, not the w view.
		return f.v;
	}
}
