/*
 * Soil nail specification tab: a color for tension-force lines, a one-item list of shared factors
 * of safety, and the list of bar definitions. When the GUI updates with a project selected and no
 * bars, it appends one bar and runs its bar-number handling so that its diameter is derived. A
 * saved TForce color change redraws each wall in snWalls_All. Without an LSnap, ValueChanged
 * returns before the base call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriMex;
using System.Linq;

[System.Serializable]
[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Soil nail specifications")]
public class USnap_Bars  : RTab {
	[RAtt(ERAtt.Name, "TForce Color", ERAtt.Description, "Color of TForce lines", ERAtt.Val, "blue")]
	public REntryColor TForceColor;
	
	[RAtt(ERAtt.Name, "Factors of Safety   ", ERAtt.Description, "Properties for calculating strengths from factors of safety", ERAtt.CanAddItems, false)]
	public REntryList FactorsOfSafety;

	[RAtt(ERAtt.Name, "Nails", ERAtt.Description, "Nail properties")]
	public REntryList Bars;

	public USnap_Bars() : base() {}
	
	public USnap_Bars_FactorsOfSafety factorsOfSafety {
		// Assumes FactorsOfSafety holds at least one item and reads only the first; an empty list
		// throws here.
		get { return FactorsOfSafety.Items[0] as USnap_Bars_FactorsOfSafety; }
	}

	public USnap_Bars_Bar Bar(int i) {
		return (USnap_Bars_Bar)Bars[i];
	}

	public IEnumerator GetEnumerator() { return Bars.GetEnumerator(); }

	public override void UpdateGui() {
		base.UpdateGui();

		if(RPackage.IsLoading || InStartGui || !Pkg.tcp.ProjectSelected) return;

		if(Bars.Length == 0) {
			USnap_Bars_Bar bar = Bars.AppendNewRowItem(this, true) as USnap_Bars_Bar;
			bar.ValueChanged(bar.Bolt_Bar_No, null, true);
		}
		
		if(!IsSelected()) return;
		
		if(RPackage.This.cameraRotator.enabled) RPackage.This.cameraRotator.enabled = false;
	}

	public override void Load() {   
		foreach(RTab item in Bars.Items) Object.Destroy(item);
        Bars.Items.Clear();
		base.Load();
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false) {
		if(LSnap == null) return;

		if(save && entry == TForceColor)
			foreach(USnap_SnWall i in LSnap.snWalls_All) i.Draw2DWall();

		base.ValueChanged(entry, prevVal, save);
	}

	public USnap LSnap { get { return RPackage.LSnap; } }
	public USnap_SoilNails SoilNails { get { return ParentEntryList == null ? null : ParentEntryList.parentTab as USnap_SoilNails; } }

	public USnap_Bars_Bar this[int i] { get { return (USnap_Bars_Bar)Bars[i]; } }

	/// <summary>
	/// Returns the first free name of the form "Bar N", counting from 1. With "Bar 1" and "Bar 2"
	/// taken, the loop tries " 2", then " 3", and returns "Bar 3".
	/// </summary>
	public string GetNewID() {
		string name = "Bar"; string suffix = " 1"; int j = 2;
		while (Bars.Items.FirstOrDefault(a => (string)((USnap_Bars_Bar)a).ID == name + suffix) != null) suffix = " " + (j++).ToString();
		return name + suffix;
	}

}
