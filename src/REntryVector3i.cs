/*
 * Integer-stepped form of REntryVector3 that overrides only the type tag and the slider drawing.
 * Each of the three components gets a slider when min[i] < max[i]; it shows the rounded value and
 * stores a rounded drag result.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryVector3i : REntryVector3 {

	public REntryVector3i() {
	}

	public override EREntryType GetEntryType() {
		return EREntryType.Vector3i;
	}

	protected override void DrawSlider() {
		if (!slider)
			return;
		if (sliderStyle == ERSliderStyle.Short)
			GUILayout.BeginHorizontal();
		for (int i = 0; i < 3; ++i) {
			if (min[i] < max[i]) {
				Vector3 oldV = v;
				if (IsReadOnly())
					GUILayout.HorizontalSlider((float)v[i].Round(), min[i], max[i]);
				else {
					// A drag to 2.4 stores 2, and the change is reported only if v then differs
					// from oldV.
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

	public static implicit operator Vector3(REntryVector3i f) {
		return f.v;
	}
}
