/*
 * Integer-stepped form of REntryVector2 that changes only the type tag and the slider. Each
 * bounded component's slider starts at the rounded value, and a drag stores the rounded result.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryVector2i : REntryVector2 {

	public REntryVector2i() {
	}

	public override EREntryType GetEntryType() {
		return EREntryType.Vector2i;
	}

	protected override void DrawSlider() {
		if (!slider)
			return;
		if (sliderStyle == ERSliderStyle.Short)
			GUILayout.BeginHorizontal();
		for (int i = 0; i < 2; ++i) {
			if (min[i] < max[i]) {
				Vector2 oldV = v;
				if (IsReadOnly())
					GUILayout.HorizontalSlider((float)v[i].Round(), min[i], max[i]);
				else {
					// A drag to 3.6 stores 4; a change is reported only when GUI.changed is set
					// and v differs from oldV.
					v[i] = (float)GUILayout.HorizontalSlider((float)v[i].Round(), min[i], max[i]).Round();
					if (GUI.changed && v != oldV) {
						entryTextChanged = true;
						RPackage.focusedEntry = this;
						vStr = GetVString();
						parentTab.ValueChanged(this, oldV);
					}
				}
				MouseOverControl();
			}
		}
		if (sliderStyle == ERSliderStyle.Short)
			GUILayout.EndHorizontal();
	}

	public static implicit operator Vector2(REntryVector2i f) {
		return f.v;
	}
}
