/*
 * Buttons that create preset launched nails. Each button starts a coroutine with a preset name, a
 * shear strength in ksi and a bar diameter in inches. The coroutine appends a tube named by
 * GetNewID. It then appends a matching inner bar to the soil-nail bar list and links the tube to
 * that bar by name. Frames are yielded between steps so each new row can finish setting up before
 * it is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Generate Launched Nails", ERAtt.Description, "Generate common launched nails")]
public class USnap_Tubes_Generate : RTab
{
	[RAtt(ERAtt.Name, "Standard Launched Nail", ERAtt.Description, "Generate standard launched steel tube")]
	public REntryMethod Method_StandardLaunchedNail;

	[RAtt(ERAtt.Name, "Launched Nail #6", ERAtt.Description, "Generate launched steel tube with #6 inner bar")]
	public REntryMethod Method_LaunchedNail6;

	[RAtt(ERAtt.Name, "Launched Nail #4", ERAtt.Description, "Generate launched steel tube with #4 inner bar")]
	public REntryMethod Method_LaunchedNail4;
	
	[RAtt(ERAtt.Name, "Fiberglass Launched Nail", ERAtt.Description, "Generate fiberglass launched nail")]
	public REntryMethod Method_FiberglassLaunchedNail;
	
	public USnap_Tubes Tubes
	{
		get
		{
			return ParentTab as USnap_Tubes;
		}
	}
	public USnap_SoilNails SoilNails
	{
		get
		{
			return Tubes == null ? null : Tubes.ParentTab as USnap_SoilNails;
		}
	}
	public USnap LSnap
	{
		get
		{
			return SoilNails == null ? null : SoilNails.ParentTab as USnap;
		}
	}



	public void StandardLaunchedNail()
	{
		// The preset shear strength is 75 ksi and the diameter is 1 inch. The coroutine converts
		// these to about 517.1 MPa and 25.4 mm.
		StartCoroutine(GenerateLaunchedNail_Coroutine("Standard Launched Nail", 75, 1));
	}
	
	IEnumerator GenerateLaunchedNail_Coroutine(string name, float Bar_Fv, float D_out, bool generateInnerBar = true)
	{
		// This is Unity's implicit object check. Without a parent tube tab, nothing is created.
		if(Tubes)
		{
			var tube = Tubes.Tubes.AppendNewRowItem(Tubes, true) as USnap_Tubes_Tube;
			tube.Name = Tubes.GetNewID(name);
			tube.ID.v = tube.Name;
			tube.gameObject.name = tube.Name;
			// Waits one frame before creating the bar, so the new tube row is in place first.
			yield return null;

    		if (generateInnerBar)
    		{
				var bar = LSnap.SoilNails.Bars.Bars.AppendNewRowItem(LSnap.SoilNails.Bars, true) as USnap_Bars_Bar;
				bar.Name = "Bar for " + tube.Name;
				bar.gameObject.name = bar.Name;
				bar.ID.v = bar.Name;
				// Converts ksi to MPa. For example, 60 ksi times 6.89476 gives about 413.7 MPa.
				bar.Bar_Fv.w = Bar_Fv * 6.89476f;
				// Converts inches to millimetres. For example, 0.752 inches gives about 19.1 mm.
				bar.D_out.w = D_out * 25.4f;
				bar.ValueChanged(bar.D_out, null, true);   // the bar number follows the diameter
        		yield return null;

				// The link is made by bar name after a further frame, once the bar row and its
				// updated values exist.
				tube.Bars.SetLinkStr(bar.Name);
    		}
		}
	}

	public void LaunchedNail6()
	{
		StartCoroutine(GenerateLaunchedNail_Coroutine("Launched Nail #6", 60, 0.752f));
	}
	public void LaunchedNail4()
	{
		StartCoroutine(GenerateLaunchedNail_Coroutine("Launched Nail #4", 75, 0.5f));
	}
	public void FiberglassLaunchedNail()
	{
		StartCoroutine(GenerateLaunchedNail_Coroutine("Fiberglass Launched Nail", 60, 1));
	}
}
