/*
 * Holds the launched nail tubes under the soil-nail tab, together with one-row lists for the
 * generator buttons and the shared factors of safety. Tubes are reached by index or enumeration
 * over the Tubes list, and GetNewID supplies unused default names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using System.Linq;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Launched Nails", ERAtt.Description, "Launched nail tube specifications")]
public class USnap_Tubes : RTab
{
	[RAtt(ERAtt.Name, "Generate Launched Nails", ERAtt.Description, "Generate common launched nails", ERAtt.CanAddItems, false, ERAtt.HideHeaders)]
	public REntryList GenerateTubes;

	[RAtt(ERAtt.Name, "Factors of Safety   ", ERAtt.Description, "Properties for calculating strengths from factors of safety", ERAtt.CanAddItems, false)]
	public REntryList FactorsOfSafety;

	[RAtt(ERAtt.Name, "Launched Nail", ERAtt.Description, "Launched nail properties")]
	public REntryList Tubes;
	
	public USnap LSnap
	{
		get
		{
			return SoilNails == null ? null : SoilNails.ParentTab as USnap;
		}
	}	
	public USnap_SoilNails SoilNails
	{
		get
		{
			return ParentTab as USnap_SoilNails;
		}
	}
	public override bool CanShow
	{
		get
		{
			return RPackage.This.Package == ERPackage.LSnap || RPackage.This.Package == ERPackage.USnap || RPackage.This.Package == ERPackage.SNAP3;
		}
		set
		{
			base.CanShow = value;
		}
	}
	public USnap_Tubes_FactorsOfSafety factorsOfSafety
	{
		get
		{ 
			// Returns the first row of FactorsOfSafety, or null if that row is not a tube factor
			// tab.
			return FactorsOfSafety.Items[0] as USnap_Tubes_FactorsOfSafety;
		}
	}
	
	public IEnumerator GetEnumerator()
	{
		return Tubes.GetEnumerator();
	}


	public USnap_Tubes_Tube this[int i]
	{
		get
		{
			return (USnap_Tubes_Tube)Tubes[i];
		}
	}
	
	public string GetNewID(string name = "Launched Nail")
	{
		string suffix = " 1";
		int i = 2;
		// Tries suffixes 1, 2, 3 and so on until no tube ID matches. For example, with "Launched
		// Nail 1" and "Launched Nail 2" taken, the loop stops at " 3".
		while(Tubes.Items.FirstOrDefault(a => (string)((USnap_Tubes_Tube)a).ID == name + suffix) != null)
			suffix = " " + i++;
		return name + suffix;
	}
}
