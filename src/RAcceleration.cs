/*
 * Declares an accelerometer tab that holds a data child and a signal child. The data child decides
 * once, in StartGui, whether the device has an accelerometer. That flag gates both ResetSensor and
 * DrawGui2. On each draw while the tab is selected, DrawGui2 sums the frame's acceleration events,
 * each weighted by its delta time, into a scaled vector and records the event count.
 */
using System;
using LorriMex;
using RPkg;

[RAtt(ERAtt.Name, "Acc",
ERAtt.Description, "Accelerometer"
)]
[Serializable]
public class RAcceleration : RTab
{
	public RAcceleration_Data AccData;
	public RAcceleration_Signal AccSignal;
} // class RAcceleration

[RAtt(ERAtt.Name, "Acc",
ERAtt.Description, "Accelerometer"
)]
[Serializable]
public class RAcceleration_Data : RTab
{
	[RAtt(ERAtt.Name, "Acc",
	ERAtt.Description, "Acceleration",ERAtt.Format, "0.0", ERAtt.ReadOnly
	)]
	public REntryV3 Acceleration;

	[RAtt(ERAtt.Name, "Events",
	ERAtt.Description, "Number of Acceleration Events read in the last frame", ERAtt.Format, "0.0", ERAtt.ReadOnly
	)]
	public REntryInt Events;

	bool supportsAccelerometer;

	[RAtt(ERAtt.Name, "Reset",
	ERAtt.Description, "Reset Sensor"
	)]
	public REntryMethod Method_ResetSensor;

	public void ResetSensor()
	{
		if (supportsAccelerometer)
		{
			Acceleration.v = V3.zero;
		}
	} // ResetSensor

	public override void StartGui()
	{
		base.StartGui();

		// The assignment inside the condition both caches the platform flag and tests it.
		// ResetSensor and DrawGui2 then use the cached field.
		if (supportsAccelerometer = UnityEngine.SystemInfo.supportsAccelerometer)
		{
			Acceleration.v = V3.zero;
		}
	} // StartGui

	public override void DrawGui2()
	{
		base.DrawGui2();

		if (IsNotSelected())
		{
			return;
		}

		if (supportsAccelerometer)
		{
			V3 ai = V3.zero;

			// Each event's acceleration is weighted by its own delta time. For example, two events
			// of (0,1,0) with 0.02 s each sum to (0,0.04,0) before scaling.
			foreach (UnityEngine.AccelerationEvent ae in UnityEngine.Input.accelerationEvents)
			{
				ai = ai + ae.acceleration * ae.deltaTime;
			}
			Acceleration.v = ai / 21000;

			Events.v = UnityEngine.Input.accelerationEventCount;
		}
	} // DrawGui2
} // class RAcceleration_Data
