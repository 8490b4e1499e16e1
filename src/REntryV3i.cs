/*
 * Integer-stepped form of REntryV3 that changes only the entry type tag and the slider drawing.
 * Each bounded component's slider shows its rounded value, and a drag stores a rounded value back.
 */
using System;
using LorriMex;
using UnityEngine;

[Serializable]
public class REntryV3i : REntryV3 {

	public REntryV3i() {
	}

	public override EREntryType GetEntryType() {
		return EREntryType.V3i;
	}

	protected override void DrawSlider() {
		if (!slider)
			return;
		if (sliderStyle == ERSliderStyle.Short)
			GUILayout.BeginHorizontal();
		for (int i = 0; i < 3; ++i) {
			if (min[i] < max[i]) {
				V3 oldV = _v;
				if (IsReadOnly())
					GUILayout.HorizontalSlider((float)_v[i].Round(), min[i], max[i]);
				else {
					// The rounded position is what the slider shows, and a drag writes a
					// rounded value back.
					_v[i] = Mathf.Round(GUILayout.HorizontalSlider((float)_v[i].Round(), min[i], max[i]));
					// Compared with oldV as well, because other controls can also set GUI.changed.
					if (GUI.changed && _v != oldV) {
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

	public static implicit operator V3(REntryV3i f) {
		return f.v;
	}
}
