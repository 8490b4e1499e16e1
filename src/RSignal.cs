/*
 * Top-level signal tab. It holds the settings, time and frequency sub-tabs and the two arrays they
 * share: timeIQ keeps time samples in x, and freqAmpPhase keeps amplitude in x and phase in
 * degrees in y for each bin. A unit-system change recomputes the axes.
 */
using System;
using LorriMex;
using UnityEngine;
using System.IO.Ports;
using System.Drawing.Imaging;

[System.Serializable]
[RAtt(ERAtt.Name, "Signal", 
 	  ERAtt.Description, "Signal tab")]
public class RSignal : RTab
{
	public RSignal_Signal Signal;
    public RSignal_TimeAmp TimeAmp;
	public RSignal_FreqAmp FreqAmp;
	public RSignal_FreqPhase FreqPhase;
	public RSignal_FreqTime FreqTime;

	public GameObject PlaneScreen;
	public V2[] timeIQ;
	public V2[] freqAmpPhase;
	public Material palette;
	public Material UpArrowMaterial, RightLeftArrowMaterial;

	public void ResetView()
	{
		Pkg.characterController.transform.position = new V3(-1, -6,  -25);
		Pkg.characterController.transform.rotation = Quaternion.Euler(0, 0, 0);
		RPackage.This.cameraRotator.Tilt = 0;
		RPackage.This.cameraRotator.Spin = 0;
		// After tilt and spin are zeroed, the camera update runs 100 times within this single
		// call.
		for (int i = 0; i < 100; i++)
			RPackage.This.cameraRotator.UpdateCamera();
	}

	public override void ConvertToSI()
	{
		// The base conversion runs before CalcAxis, so the axes are rebuilt from the converted
		// values.
		base.ConvertToSI();
		CalcAxis();
	}
	public override void ConvertToUS()
	{
		base.ConvertToUS();
		CalcAxis();
	}
}
