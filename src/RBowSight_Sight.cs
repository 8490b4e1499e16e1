/*
 * Shows the device camera in the sight tab. StartVideo first stops any running feed. It then picks
 * a front-facing camera if there is one, otherwise a back-facing one, and starts a WebCamTexture.
 * StopVideo stops and destroys that texture and clears the field, so StartVideo can be called
 * again.
 */
using System;

using LorriMex;
using RPkg;
using UnityEngine;

[RAtt(ERAtt.Name, "Sight",
ERAtt.Description, "Bow sight"
)]
[Serializable]
public class RBowSight_Sight : RTab
{
	WebCamTexture webCamTexture;

	public GameObject BackPlane;

 

	public void StartVideo()
	{
		StopVideo();
		string frontName = string.Empty;
		string backName = string.Empty;
		// When several cameras face the same way, the last one listed wins.
		foreach (WebCamDevice webCamDevice in WebCamTexture.devices)
		{
			if (webCamDevice.isFrontFacing)
			{
				frontName = webCamDevice.name;
			}
			else
			{
				backName = webCamDevice.name;
			}
		}
		// The front camera is preferred, then the back one. If neither exists, the front name is
		// passed, which is still empty.
		webCamTexture = new WebCamTexture(frontName.IsNotEmpty() || backName.IsEmpty() ? frontName : backName);
		if (webCamTexture)
		{
			webCamTexture.Play();
		}
	} // StartVideo

	public void StopVideo()
	{
		if (webCamTexture)
		{
			webCamTexture.Stop();
			UnityEngine.Object.Destroy(webCamTexture);
			webCamTexture = null;
		}
	} // StopVideo

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
	}
} // class RBowSight_Sight
