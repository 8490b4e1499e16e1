/*
 * Construction settings for a wall: a construction number plus sequence and skip-cut strings. On
 * save, editing either string makes the owning snap rebuild its slice lines. The construction
 * number is pushed into the supports settings on every change, saved or not. The owner chain runs
 * from the entry list to the wall, then to supports, then to the snap.
 */
using System;
using UnityEngine;
using LorriMex;


[Serializable]
[RAtt(ERAtt.Name, "Construction", ERAtt.Description, "Wall construction specification")]
public class USnap_SnWall_Construction : RTab
{
#pragma warning disable 0649
	/// <summary>
	/// Defaults to 40, with a slider range of 0 to 40.
	/// </summary>
	[RAtt(ERAtt.Name, "Construction #", ERAtt.Description, "Construction number, adds stage cuts and nails according to assigned construction sequences", ERAtt.Val, 40, ERAtt.MinMax, 0, 40, ERAtt.Slider)]
	public REntryInt ConstructionNumber;

	[RAtt(ERAtt.Name, "Con_seq^", ERAtt.Description, "Construction (stage cut) sequence when wall construction begins ie. \"1\" or \"2,4-6\"", ERAtt.Val, "1", ERAtt.ReadOnly, "ShowConstructionSequence", false)]
	public REntryString ConstructionSequence;

	[RAtt(ERAtt.Name, "Skip_cuts^", ERAtt.Description, "Skip staging cuts (allow for larger cuts), ie. \"1-3\"", ERAtt.Val, "", ERAtt.ShowIf, "ShowSkipCuts", true)]
	public REntryString SkipCuts;
#pragma warning restore 0649

		
	public USnap LSnap { get { return Supports == null ? null : Supports.ParentTab as USnap; } }


	public USnap_Supports_Settings Walls { get {	return Supports == null ? null : Supports.Settings; } }


	public USnap_Supports Supports { get {	return SnWall == null ? null : SnWall.ParentTab as USnap_Supports; } }


	public USnap_SnWall SnWall 
	{ 
		get 
		{
			if (ParentEntryList == null) return null; 
			if (ParentEntryList.parentTab is USnap_SnWall) return ParentEntryList.parentTab as USnap_SnWall; 
			return ParentEntryList.parentTab.ParentTab as USnap_SnWall; 
		} 
	}

	public bool ShowConstructionSequence 
	{ 
		get 
		{ 
			// True only when the supports settings exist and have no options.
			return Walls != null && Walls.Options.Length == 0; 
		} 
	}

	public bool ShowSkipCuts 
	{ 
		get 
		{ 
			// Fills the shared package reference on first use; skip cuts are hidden for SNAP_2.
			if (RTab.Pkg == null) RTab.Pkg = RPackage.This;
			return RTab.Pkg.Package != ERPackage.SNAP_2; 
		} 
	}


	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		if (save && entry == ConstructionSequence) 
		{
			if (LSnap != null) LSnap.CalcSliceLines(true);	
		}
		else if (entry == ConstructionNumber) //convert to num
		{
			// A non-null LSnap means Supports resolved, so Walls is its settings object.
			if (LSnap != null)
			{
				Walls.ConstructionNumber.v = (int)ConstructionNumber;
				Walls.ValueChanged(Walls.ConstructionNumber, null, save);
			}
		}
		else if (save && entry == SkipCuts) 
		{
			if (LSnap != null) LSnap.CalcSliceLines(true);	
		}

		// The base handler runs for every entry, after any recalculation above.
		base.ValueChanged(entry, prevVal, save);
	}
}
