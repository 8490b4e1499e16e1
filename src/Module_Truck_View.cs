/*
 * Controls the truck scene's viewpoint and effects. Buttons move the character to one side of the
 * truck, drop the truck onto the ground, or briefly draw an animated line from the character to
 * the truck. StartGui records the truck's start position, makes some truck materials translucent,
 * finds the two transceivers and the light, then drops the truck and moves behind it. UpdateGui
 * runs each frame to apply PlaySounds to audio, time the line and pulse the two transceivers in
 * opposite phase at a rate derived from ScanTime.
 */
using UnityEngine;
using System;

using LorriMex;
using RField;

[Serializable]
[RAtt(ERAtt.Name, "View", ERAtt.Description, "Module Packet for viewing and manipulating truck")]
public class Module_Truck_View : RTab
{
	public bool PlaySounds = false;
	[RAtt(ERAtt.Name, "Scan Time", ERAtt.Description, "Time to acquire a single radar scan", ERAtt.MinMax, 0.1, 3, ERAtt.Val, 2, ERAtt.Unit, "s", ERAtt.Format, "#.0#####", ERAtt.Slider)]
	public REntryFloat ScanTime;

	/// <summary>
	/// The find line lasts lineDurationTime seconds, and its texture scrolls 20 units over that
	/// span, or 5 per second.
	/// </summary>
	float lineDurationTime = 4;
	float lineTextureSpeed = 20;

	[RAtt(ERAtt.Name, "Dist", ERAtt.Description, "Distance between camera and truck", ERAtt.MinMax, 10, 100, ERAtt.Val, 20, ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Slider)]
	public REntryFloat CamDist;
	[RAtt(ERAtt.Name, "Drop", ERAtt.Description, "Distance above ground to drop truck", ERAtt.MinMax, 1, 20, ERAtt.Val, 5, ERAtt.Unit, "ft", ERAtt.Format, "##0.0", ERAtt.Slider)]
	public REntryFloat DropHeight;
	[RAtt(ERAtt.Name, "Left", ERAtt.Description, "Move to passenger side of truck")]
	public REntryMethod Method_Left;
	[RAtt(ERAtt.Name, "Front", ERAtt.Description, "Move to front of truck")]
	public REntryMethod Method_Front;
	[RAtt(ERAtt.Name, "Right", ERAtt.Description, "Move to driver side of truck")]
	public REntryMethod Method_Right;
	[RAtt(ERAtt.Name, "Back", ERAtt.Description, "Move to back of truck")]
	public REntryMethod Method_Back;
	[RAtt(ERAtt.Name, "Drop", ERAtt.Description, "Drop truck")]
	public REntryMethod Method_DropTruck;
	bool DrawLineToTruck = false;
	[RAtt(ERAtt.Name, "Find", ERAtt.Description, "Find truck")]
	public REntryMethod Method_FindTruck;

	/// <summary>
	/// q0 levels the character; q10 pitches the camera 10 degrees about x, tilting it downward.
	/// </summary>
	Quaternion q0 = Quaternion.AngleAxis(0f, Vector3.up);
	Quaternion q10 = Quaternion.AngleAxis(10f, Vector3.right);

	Vector3 truckPosition0;

	public float FlashSpeed = 0.5f;
	/// <summary>
	/// Oscillates between about 0.25 and 1 and drives both the transceiver textures and the light.
	/// </summary>
	public float Scale = 0.8f;
	GameObject[] TRs;
	GameObject PointLight;
	float lineStartTime;

	public void MoveTo(float angle)
	{
		if (Pkg.characterController == null || Pkg.characterController.transform == null || Truck.truck == null || Truck.truck.transform == null)
		{
			return;
		}
		float SelectCamDist = CamDist * U.ft;
		Quaternion q = Quaternion.AngleAxis(angle, Vector3.up);
		// Places the character high above the truck, offset CamDist behind it and rotated by angle
		// around it. A downward raycast then sets it DropHeight above the surface hit; with no hit
		// it stays high.
		Pkg.characterController.transform.position = Truck.truck.transform.position + q * new Vector3(0, 10000.05f, -SelectCamDist);
		RaycastHit hit;
		if (Physics.Raycast(Pkg.characterController.transform.position, Vector3.down, out hit))
		{
			Pkg.characterController.transform.position = hit.point + (Vector3.up * DropHeight * U.ft);
		}
		// The character is kept level; the camera carries both the yaw and the tilt.
		Pkg.characterController.transform.rotation = q0;
		Pkg.characterController.transform.localRotation = q0;
		Pkg.mainCamera.transform.localRotation = (q * q10);
		Pkg.characterController.GetComponent<AudioSource>().enabled = PlaySounds;
		if (PlaySounds)
		{
			Pkg.characterController.GetComponent<AudioSource>().Play();
		}
	}

	public Module_Truck Truck
	{
		get
		{
			return ParentTab as Module_Truck;
		}
	}

	public override void StartGui()
	{
		base.StartGui();
		if (Pkg.mainCamera == null)
		{
			return;
		}
		// Captured once here; DropTruck resets to it, so repeated drops do not drift.
		if (Truck.truck != null && Truck.truck.transform != null)
		{
            truckPosition0 = Truck.truck.transform.position;
		}
		GameObject truck_door = GameObject.Find("Mesh_Driver_Door");
		if (truck_door != null)
		{
			truck_door.GetComponent<Renderer>().materials[3].color = Color.gray.Opacity(0.5f);
			truck_door.GetComponent<Renderer>().materials[3].shader = Shader.Find("Transparent/Diffuse");
			truck_door = GameObject.Find("Mesh_Truck_Body");
			truck_door.GetComponent<Renderer>().materials[11].color = Color.gray.Opacity(0.5f);
			truck_door.GetComponent<Renderer>().materials[11].shader = Shader.Find("Transparent/Diffuse");
			truck_door.GetComponent<Renderer>().materials[4].color = Color.gray.Opacity(0.5f);
			truck_door.GetComponent<Renderer>().materials[4].shader = Shader.Find("Transparent/Diffuse");
		}
		TRs = new GameObject[]{GameObject.Find("TR1"), GameObject.Find("TR2")};
		PointLight = GameObject.Find("Point light");
		if (Pkg.characterController != null)
		{
			Pkg.characterController.GetComponent<AudioSource>().enabled = PlaySounds;
		}
		if (Truck.truck != null)
		{
			Truck.truck.GetComponent<AudioSource>().enabled = PlaySounds;
		}
		// The truck is dropped first so that Back positions the character relative to the truck's
		// settled place.
		DropTruck();
		Back();
		// ScanTime 2 gives FlashSpeed 0.5, so Scale takes 1.5 s to sweep from 0.25 to 1.
		FlashSpeed = 1 / (float)ScanTime;
	}

	public override void ValueChanged(REntry entry, object prevVal, bool save)
	{
		// Keeps the flash rate matched to an edited scan time; this resets its direction to
		// rising.
		if (entry == ScanTime)
		{
			FlashSpeed = 1 / (float)ScanTime;
		}
		base.ValueChanged(entry, prevVal, save);
	}

	public void Left()
	{
		MoveTo(-90);
	}
	public void Front()
	{
		MoveTo(180);
	}
	public void Right()
	{
		MoveTo(90);
	}
	public void Back()
	{
		MoveTo(0);
	}

	public void DropTruck()
	{
		if (Truck.truck == null)
		{
			return;
		}
		Truck.truck.transform.position = truckPosition0;
		RaycastHit hit;
		// The ray starts 3000 units above the start position so the ground below is hit.
		if (Physics.Raycast(Truck.truck.transform.position + (Vector3.up * 3000), Vector3.down, out hit))
		{
			Truck.truck.transform.position = hit.point + (Vector3.up * DropHeight * U.ft);
			Truck.truck.GetComponent<AudioSource>().enabled = PlaySounds;
			if (PlaySounds)
			{
				Truck.truck.GetComponent<AudioSource>().Play(44100);
			}
		}
	}

	public void FindTruck()
	{
		// Turning it on starts the line on the next UpdateGui, which turns it off once
		// lineDurationTime has passed.
		DrawLineToTruck = !DrawLineToTruck;
	}

	void DrawLine(Vector3 p1, Vector3 p2)
	{
		// A Unity cylinder is 2 units tall, so it is centered between the points, scaled in y to
		// half their distance and turned from up toward p2 - p1. Texture tiling is 8 per unit of
		// length.
		Vector3 cylinderPosition = (p2 + p1) / 2;
		float distance = p1.Distance(p2);
		Truck.unitCylinder.transform.localScale = new Vector3((float).1, distance / 2, (float).1);
		Truck.unitCylinder.transform.position = Vector3.zero;
		Truck.unitCylinder.transform.rotation = Quaternion.FromToRotation(Vector3.up, p2 - p1);
		Truck.unitCylinder.transform.position = cylinderPosition;
		Truck.unitCylinder.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(1, distance * 8));
		Truck.unitCylinder.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0, -lineTextureSpeed * (Time.time - lineStartTime) / lineDurationTime));
	}

	public override void UpdateGui()
	{
		base.UpdateGui();
		if (Pkg.characterController != null)
		{
			Pkg.characterController.GetComponent<AudioSource>().enabled = PlaySounds;
		}
		if (Truck.truck != null)
		{
			Truck.truck.GetComponent<AudioSource>().enabled = PlaySounds;
		}
		if (DrawLineToTruck)
		{
			// The first frame activates the cylinder and starts the timer; later frames end the
			// line after lineDurationTime.
			if (Truck.unitCylinder.activeInHierarchy)
			{
				if (Time.time - lineStartTime > lineDurationTime)
				{
					DrawLineToTruck = false;
				}
			}
			else
			{
				Truck.unitCylinder.SetActive(true);
				lineStartTime = Time.time;
			}
			if (Pkg.characterController != null && Pkg.characterController.transform != null && Truck.truck != null && Truck.truck.transform != null)
			{
				DrawLine(Pkg.characterController.transform.position, Truck.truck.transform.position);
			}
		}
		else if (Truck.unitCylinder != null)
		{
			Truck.unitCylinder.SetActive(false);
		}
		// Scale rises by FlashSpeed per second, and the sign flips past 1 or 0.25, giving a
		// triangle wave.
		Scale += FlashSpeed * Time.deltaTime;
		if (Scale > 1 && FlashSpeed > 0 || Scale < .25 && FlashSpeed < 0)
		{
			FlashSpeed = -FlashSpeed;
		}
		if (TRs != null && TRs.Length >= 2 && TRs[0] != null && TRs[0].GetComponent<Renderer>() != null)
		{
			TRs[0].GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(1.5f - Scale / 2, .4f - Scale * .5f));
			TRs[0].GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(Scale, Scale));
			// Intensity is 8 at either end of the range and 0 at its midpoint: Scale 0.625
			// normalizes to 0.5 and yields 0.
			PointLight.GetComponent<Light>().intensity = ((((Scale - 0.25f) / 0.75f) - 0.5f).Abs() * 2) * 8;
			// Mirrors Scale within 0.25..1 so the second transceiver flashes opposite the first,
			// then the same assignment after the second transceiver restores it.
			Scale = 1 - (Scale - 0.25f);
			TRs[1].GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(1.5f - Scale / 2, .4f - Scale * .5f));
			TRs[1].GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(Scale, Scale));
			Scale = 1 - (Scale - 0.25f);
		}
	}
}
