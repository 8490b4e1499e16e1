/*
 * Animates a tractor model on each GUI update from the Speed and Steering sliders. Tire and blade
 * transforms are looked up by child name, then each frame the wheels spin by distance over radius,
 * the front tires and steering wheel turn with Steering, and the tractor moves along its local Z.
 */
using UnityEngine;

using LorriMex;

using System;

#region USnap_Levee_Tractor

[System.Serializable]
[RAtt(ERAtt.Name, "Tractor", ERAtt.Description, "Module for controlling tractor")]

public class USnap_Levee_Tractor : RTab
{

	public GameObject Tractor;
	// tractor parts
	Transform leftRearTire;
	Transform rightRearTire;
	Transform leftFrontTire;
	Transform rightFrontTire;
	Transform rearTire;
	Transform mowerBlade;

	public GameObject SteeringWheelRotation;


	[RAtt(ERAtt.Name, "          Speed          ", ERAtt.ValUS, 0, ERAtt.MinMaxUS, -10f, 10f, ERAtt.Slider, ERAtt.Format, "0.000", ERAtt.Unit, "m/s")]
	public REntryFloat Speed;

	[RAtt(ERAtt.Name, "          Steering          ", ERAtt.ValUS, 0, ERAtt.MinMaxUS, -360f, 360f, ERAtt.Slider, ERAtt.Format, "0.000", ERAtt.Unit, "deg")]
	public REntryFloat Steering;

	public override void UpdateGui()
	{
		base.UpdateGui();

		// The lookup repeats while Left Rear Tire is missing; if it is never found, nothing
		// animates.
		if (leftRearTire == null)
		{
			leftRearTire = Tractor.transform.FindChild("Left Rear Tire");
			rightRearTire = Tractor.transform.FindChild("Right Rear Tire");
			leftFrontTire = Tractor.transform.FindChild("Left Front Tire");
			rightFrontTire = Tractor.transform.FindChild("Right Front Tire");
			rearTire = Tractor.transform.FindChild("Rear Tire");
			mowerBlade = Tractor.transform.FindChild("Blade");
		}
		if (leftRearTire != null)
		{
			float wheelRadius = 0.663398f;
			// Travel of Speed*deltaTime over the wheel radius is a rotation angle in radians
			// before ToDeg; at 1 m/s and 0.02 s the rear wheel turns 0.0301.
			float revRate = (Speed / wheelRadius * Time.deltaTime).ToDeg();
			leftRearTire.transform.localEulerAngles += new V3(0f, 0f, revRate);
			rightRearTire.transform.localEulerAngles += new V3(0f, 0f, revRate);

			wheelRadius = 0.454237f;
			revRate = (Speed / wheelRadius * Time.deltaTime).ToDeg();
			// Front tires get Steering divided by 15 or 10 depending on its sign, so they differ.
			// Steering 150 gives left 10 and right 15, while Steering -150 gives left -15 and
			// right -10; the steering wheel takes the full value.
			leftFrontTire.transform.localEulerAngles = new V3(0f, Steering / (Steering >= 0f ? 15f : 10f), leftFrontTire.transform.localEulerAngles.z + revRate);
			rightFrontTire.transform.localEulerAngles = new V3(0f, Steering / (Steering <= 0f ? 15f : 10f), rightFrontTire.transform.localEulerAngles.z + revRate);
			SteeringWheelRotation.transform.localEulerAngles = new V3(0f, Steering, 0f);

			Tractor.transform.localPosition += new V3(0f, 0f, Speed * Time.deltaTime);

			wheelRadius = 0.25192824f;
			revRate = (Speed / wheelRadius * Time.deltaTime).ToDeg();
			rearTire.transform.localEulerAngles += new V3(0f, 0f, revRate);

			// The blade spins at a fixed 1000 per second about Y, whatever the speed.
			mowerBlade.transform.localEulerAngles += new V3(0f, -1000f * Time.deltaTime, 0f);
		}
	}

}

#endregion // USnap_Levee_Tractor
