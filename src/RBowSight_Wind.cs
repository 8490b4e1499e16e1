/*
 * Runs a wind tab that shows a wind sock, target and bow over a live device-camera background,
 * with the wind set either by preset speed buttons or by dragging on the top camera's view. Speed
 * and sock tilt are kept in step through a linear map, where 0 to 50 maps to -45 to 30 degrees
 * around z, and the sock's y rotation holds the direction. Selecting the tab switches Pkg's main
 * camera, places the character, shows the scene objects and starts video. Deselecting hides them
 * and stops video. Zoom is applied as a texture scale and offset on the background plane.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq;
using LorriMex;

[Serializable]
[RAtt(ERAtt.Name, "Wind", ERAtt.Description, "Wind speed and direction")]
public class RBowSight_Wind : RTab
{
	public GameObject mainCamera;
	public GameObject CameraTop;
	public GameObject CameraFront;
	public GameObject WindSock;
	public GameObject Sock;
	public GameObject ArcheryTarget;
	public GameObject CompoundBow;
	/// <summary>
	/// Created in StartVideo and destroyed in StopVideo; null or destroyed when no video runs.
	/// </summary>
	WebCamTexture webCamTexture;
	public GameObject BackPlane;

	[RAtt(ERAtt.Name, "Zoom", ERAtt.Description, "Zoom image in and out", ERAtt.Slider, ERAtt.MinMax, 1f, 10f, ERAtt.Val, 1f, ERAtt.Format, "0.0")]
	public REntryFloat Zoom;

	[RAtt(ERAtt.Name, "Forward", ERAtt.Description, "Show forward facing camera view", ERAtt.ShowIf, true)][HideInInspector]
	public REntryBool ShowForwardCam;

	[RAtt(ERAtt.Name, "Mic", ERAtt.Description, "Test microphone")]
	public REntryMethod Method_Test;
	public void Test()
	{
		// Writes the device count, then each device's frequency range, to Pkg.Debug; a zero
		// maximum is shown as 44100.
		Pkg.Debug = "N = ".Append(Microphone.devices.Length);
		if (Microphone.devices.Length == 0) return;
		for (int n = 0; n < Microphone.devices.Length; n++)
		{
			int minFreq, maxFreq;
			Microphone.GetDeviceCaps(Microphone.devices[n], out minFreq, out maxFreq);
			if (maxFreq == 0) maxFreq = 44100;
			Pkg.Debug = "(".Append(minFreq, ", ", maxFreq, ")");
		}
	}

	public void StartVideo()
	{
		// Stops any running texture first, so toggling ShowForwardCam doesn't leave the previous
		// feed playing.
		StopVideo();
		// Checks how many and which cameras are available on the device
		string frontCam = string.Empty;
		string backCam = string.Empty;
		// If several cameras share a facing, the last one listed is used.
		foreach (var d in WebCamTexture.devices)
		{
			if (d.isFrontFacing) frontCam = d.name;
			else backCam = d.name;
		}
		// Reads as (ShowForwardCam and a front camera exists) or no back camera exists; so with
		// only a front camera it is chosen even when ShowForwardCam is off.
		webCamTexture = new WebCamTexture(ShowForwardCam && frontCam.IsNotEmpty() || backCam.IsEmpty() ? frontCam : backCam);
		if (webCamTexture) webCamTexture.Play();
	}
	public void StopVideo()
	{
		if (webCamTexture)
		{
			// Nulling after Destroy makes the checks here, in StartVideo and in UpdateGui see no
			// texture.
			webCamTexture.Stop();
			Destroy(webCamTexture);
			webCamTexture = null;
		}
	}

	[HideInInspector][RAtt(ERAtt.Name, "Wind", ERAtt.Description, "Wind speed", ERAtt.Val, "0", ERAtt.Unit, "kph", ERAtt.Format, "0")]
	public REntryFloat WindSpeed;
	[HideInInspector][RAtt(ERAtt.Name, "0", ERAtt.Description, "Wind speed 0", ERAtt.Unit, "kph")]
	public REntryMethod Method_WindSpeed0;
	[HideInInspector][RAtt(ERAtt.Name, "5", ERAtt.Description, "Wind speed 5", ERAtt.Unit, "kph")]
	public REntryMethod Method_WindSpeed5;
	[RAtt(ERAtt.Name, "10", ERAtt.Description, "Wind speed 10", ERAtt.Unit, "kph")][HideInInspector]
	public REntryMethod Method_WindSpeed10;
	[RAtt(ERAtt.Name, "15", ERAtt.Description, "Wind speed 15", ERAtt.Unit, "kph")][HideInInspector]
	public REntryMethod Method_WindSpeed15;
	[RAtt(ERAtt.Name, "20", ERAtt.Description, "Wind speed 20", ERAtt.Unit, "kph")][HideInInspector]
	public REntryMethod Method_WindSpeed20;
	[RAtt(ERAtt.Name, "25", ERAtt.Description, "Wind speed 25", ERAtt.Unit, "kph")][HideInInspector]
	public REntryMethod Method_WindSpeed25;
	[RAtt(ERAtt.Name, "30", ERAtt.Description, "Wind speed 30", ERAtt.Unit, "kph")][HideInInspector]
	public REntryMethod Method_WindSpeed30;
	/// <summary>
	/// Presets 35 to 50 are shown only when IsUS is false.
	/// </summary>
	[RAtt(ERAtt.Name, "35", ERAtt.Description, "Wind speed 35", ERAtt.Unit, "kph", ERAtt.ShowIf, "IsUS", false)][HideInInspector]
	public REntryMethod Method_WindSpeed35;
	[HideInInspector][RAtt(ERAtt.Name, "40", ERAtt.Description, "Wind speed 40", ERAtt.Unit, "kph", ERAtt.ShowIf, "IsUS", false)]
	public REntryMethod Method_WindSpeed40;
	[RAtt(ERAtt.Name, "45", ERAtt.Description, "Wind speed 45", ERAtt.Unit, "kph", ERAtt.ShowIf, "IsUS", false)][HideInInspector]
	public REntryMethod Method_WindSpeed45;
	[RAtt(ERAtt.Name, "50", ERAtt.Description, "Wind speed 50", ERAtt.Unit, "kph", ERAtt.ShowIf, "IsUS", false)][HideInInspector]
	public REntryMethod Method_WindSpeed50;

	/// <summary>
	/// Sine of the sock's y rotation times speed times 3.28084, e.g. y 90 and speed 10 give 32.8,
	/// while y 0 gives 0.
	/// </summary>
	public float wind_fps
	{
		get
		{
			V3 euler = Sock.transform.localEulerAngles;
			float angle = euler.y;
			float sin = angle.SinDeg();
			return sin * WindSpeed.w * 3.28084f;
		}
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		// Only saved edits act: a saved speed re-tilts the sock and a saved camera choice restarts
		// video.
		if (save && entry == WindSpeed)
		{
			SetWindSpeed(WindSpeed.v);
		}
		else if (save && entry == ShowForwardCam)
		{
			StartVideo();
		}
		// Scale 1/Zoom with offset (1 - 1/Zoom)·50/160 keeps texture coordinate 50/160 fixed; Zoom
		// 2 gives scale 0.5 and offset 0.15625, and Zoom 1 gives no change.
		if (!isLoading) BackPlane.GetComponent<Renderer>().material.mainTextureScale = new V2(1 / Zoom);
		if (!isLoading) BackPlane.GetComponent<Renderer>().material.mainTextureOffset = new V2(-50f / 160f / Zoom + 50f / 160f);
		base.ValueChanged(entry, prevVal, save);
	}

	public bool IsUS { get { return U.IsUS; } }
	public void WindSpeed0() { SetWindSpeed(0); }
	public void WindSpeed5() { SetWindSpeed(5); }
	public void WindSpeed10() { SetWindSpeed(10); }
	public void WindSpeed15() { SetWindSpeed(15); }
	public void WindSpeed20() { SetWindSpeed(20); }
	public void WindSpeed25() { SetWindSpeed(25); }
	public void WindSpeed30() { SetWindSpeed(30);	}
	public void WindSpeed35() { SetWindSpeed(35); }
	public void WindSpeed40() { SetWindSpeed(40); }
	public void WindSpeed45() { SetWindSpeed(45); }
	public void WindSpeed50() { SetWindSpeed(50); }
	public void SetWindSpeed(float speed)
	{
		V3 euler = Sock.transform.localEulerAngles;
		// Linear map of 0–50 onto -45–30 degrees, e.g. 20 gives -15; UpdateGui uses the inverse.
		windAngle = speed * 75f / 50f - 45;
		WindSpeed.v = speed;
		euler.z = windAngle;
		Sock.transform.localEulerAngles = euler;
	}

	/// <summary>
	/// Mouse y at the previous drag frame, so each frame's delta is relative to it.
	/// </summary>
	float mouseY;
	/// <summary>
	/// Latest sock tilt in degrees, written by both SetWindSpeed and dragging.
	/// </summary>
	float windAngle;
	public override void UpdateGui()
	{
		base.UpdateGui();
		if (IsSelected())
		{
			// The texture is only reassigned on frames where the camera delivered a new image.
			if (webCamTexture && webCamTexture.didUpdateThisFrame && BackPlane) BackPlane.GetComponent<Renderer>().material.mainTexture = webCamTexture;
			bool touching = Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved);
			if (touching)
			{
				V3 euler = Sock.transform.localEulerAngles;
				Ray ray = Input.GetMouseButton(0) ? CameraTop.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition) : CameraTop.GetComponent<Camera>().ScreenPointToRay(Input.GetTouch(0).position);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					// Only hits with z below 111 react: hits right of x 98.8 set direction, and
					// other hits set speed.
					if (hit.point.z < 111)
					{
						if (hit.point.x > 98.8f)
						{
							// Heading from the sock to the hit point in the XZ plane, negated into
							// the y rotation.
							float diffAngle = (hit.point.ToV2XZ() - Sock.transform.position.ToV2XZ()).ATanDeg();
							Sock.transform.localEulerAngles = new V3(euler.x, -diffAngle, euler.z);
						}
						else
						{
							// Capturing y on the press frame makes the first delta zero, so the
							// sock doesn't jump.
							if (Input.GetMouseButtonDown(0)) mouseY = Input.mousePosition.y;
							float dy = Input.GetMouseButton(0) ? Input.mousePosition.y - mouseY : Input.GetTouch(0).deltaPosition.y;
					   		mouseY = Input.GetMouseButton(0) ? Input.mousePosition.y : 0;
							windAngle = euler.z + dy * 0.1f;
							// Euler angles come back as 0–360, so 342 becomes -18 before clamping;
							// that gives speed (27/75)·50 = 18.
							if (windAngle > 180) windAngle = windAngle - 360;
                        	windAngle = windAngle.Clamp(-45, 30);
							Sock.transform.localEulerAngles = new V3(euler.x, euler.y, windAngle);
							WindSpeed.v = (windAngle + 45) / 75 * 50;
						}
					}
				}
			}
		}
	}

	public override void SelectionChanged(bool selected)
	{
		base.SelectionChanged(selected);
		if (selected)
		{
			Pkg.terrain.gameObject.Active(true);
			Pkg.characterController.Active(true);
			Pkg.mainCamera.Active(false);
			mainCamera.Active(true);
			Pkg.mainCamera = mainCamera;
			Pkg.characterController.transform.position = new V3(100, 1.04f, 90);
			Pkg.cameraWalker.enabled = true;
			// Must follow the assignment above, since the rotator is read from the newly installed
			// camera.
			Pkg.cameraRotator = Pkg.mainCamera.GetComponent<RSE_CameraRotator>();
			Pkg.cameraRotator.enabled = true;
			Pkg.cameraRotator.AllowFire = false;
			mainCamera.Active(false);
			StartVideo();
		}
		else
		{
			// Deselection only stops video; Pkg's camera and character settings are left as they
			// are.
			StopVideo();
		}
		CameraTop.Active(selected);
		CameraFront.Active(selected);
		WindSock.Active(selected);
		ArcheryTarget.Active(selected);
		CompoundBow.Active(selected);
		BackPlane.Active(selected);
	}
}
