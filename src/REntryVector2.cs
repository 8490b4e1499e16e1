/*
 * Holds a two-component UnityEngine.Vector2 entry with optional per-component bounds and sliders,
 * and no unit scaling: Save, Load, the sliders and typed text all work on the public field v
 * directly. StartGui takes the bounds, slider settings and default from att, and DrawSlider and
 * ChangeValue each keep bounded components in range and pass the previous value to parentTab.
 */
using System;
using System.Reflection;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryVector2 : REntryUnitFormat {
	//---------------------------------------------------------------------------------------------------
	// The Vector
	[HideInInspector]
	public Vector2 v;
	//---------------------------------------------------------------------------------------------------
	// min and max.  Only set and used only if min < max
	[HideInInspector]
	public Vector2 min;
	[HideInInspector]
	public Vector2 max;
	//---------------------------------------------------------------------------------------------------
	[HideInInspector]
	public ERSliderStyle sliderStyle;

	//-------------------------------------------------------------------------------------------------------------
	public REntryVector2 () {
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void StartGui (FieldInfo f) {
		base.StartGui (f);
		if (att != null) {
			Vector2 newMin = att.Min.ToVector2 ( );
			Vector2 newMax = att.Max.ToVector2 ( );
			for (int i = 0; i < 2; i++) {
				// Only components whose stored bounds are both zero are filled from att, so
				// nonzero bounds already on the entry are kept.
				if (min [i] == 0 && max [i] == 0) {
					min [i] = newMin [i];
					max [i] = newMax [i];
				}
			}
			slider = att.Slider;
			v = att.Val.ToVector2 ( );
			// A slider flag that is already on, with a style other than None, is kept; otherwise
			// att's style decides both the style and the flag.
			if (!slider || sliderStyle == ERSliderStyle.None) {
				sliderStyle = att.SliderStyle;
				slider = sliderStyle != ERSliderStyle.None;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void SetToDefaultValue ( ) {
		v = att.Val.ToVector2 ( );
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void Save (FieldInfo f, RSaveStream b) {
		// Writes the field name, then v as it is; Load assigns it straight back without clamping.
		b += f.Name;
		b += v;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override void Load (RLoadStream b, EREntryType prevType) {
		v = b;
	}

	//-------------------------------------------------------------------------------------------------------------
	public override string GetVString ( ) {
		// With format "0.0" and v (1.5,3), the text is "1.5,3.0".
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

		if (sliderStyle == ERSliderStyle.Short) {
			GUILayout.BeginHorizontal ( );
		}
		for (int i = 0; i < 2; i++) {
			// A component gets a slider only when min[i] < max[i]; components with equal bounds
			// are left unbounded here and in ChangeValue.
			if (min [i] < max [i]) {
				Vector2 oldV = v;
				if (IsReadOnly ( )) {
					GUILayout.HorizontalSlider (v [i], min [i], max [i]);
				} else {
					// Writing v[i] skips vStr, so the text and parentTab are updated by hand, and
					// only when the value differs, since other controls can set GUI.changed.
					v [i] = GUILayout.HorizontalSlider (v [i], min [i], max [i]);
					if (GUI.changed && v != oldV) {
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
		Vector2 oldV = v;
		try {
			// Unparsable text falls back to min; then, with min (0,0) and max (10,0), a value of
			// (12,-3) becomes (10,-3).
			v = vStr.ToVector2 ( );
		} catch (Exception) {
			v = min;
		}
		for (int i = 0; i < 2; i++) {
			if (min [i] < max [i]) {
				v [i] = v [i].Clamp (min [i], max [i]);
			}
		}
		parentTab.ValueChanged (this, oldV, true);
	}

	//-------------------------------------------------------------------------------------------------------------
	public static implicit operator Vector2 (REntryVector2 f) {
		return f.v;
	}
}
