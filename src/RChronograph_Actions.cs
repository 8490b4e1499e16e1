/*
 * Holds the chronograph's buttons and result fields and forwards presses to the parent
 * RChronograph. Shoot and Collect toggle on their labels: the idle label starts the matching
 * coroutine, and any other label stops it. Arrow speed is stored as a string with a unit and
 * converted to and from fps on access. SaveShot copies the last flight into the linked arrow's
 * shot list.
 */
using UnityEngine;


using LorriMex;

[System.Serializable]
[RAtt(ERAtt.Name, "Actions", ERAtt.Description, "Chronograph actions")]
public class RChronograph_Actions : RTab
{
	public bool ShowLastShotTime;
	// RChronograph_Actions
	// Declared on every platform, so the Free version's one shot a day holds off Android too.
	[RAtt(ERAtt.Name, "Last Shot Time", ERAtt.ShowIf, "ShowLastShotTime", true)]
	[HideInInspector]
	public REntryString LastShotTime;

	public bool ShowShoot;
	/// <summary>
	/// Padded label that also marks the idle state; RChronograph compares against it to decide
	/// whether listening should stop.
	/// </summary>
	public const string shootName = "   Shoot   ";
	[RAtt(ERAtt.Name, shootName, ERAtt.Description, "Collect signal after delay", ERAtt.ShowIf, "ShowShoot", true)]
	[HideInInspector]
	public REntryMethod Method_Shoot;
	
	[RAtt(ERAtt.Name, "   Start   ", ERAtt.Description, "Collect signal after delay")]
	[HideInInspector]
	public REntryMethod Method_Collect;
	
	[HideInInspector]
	[RAtt(ERAtt.Name, "Replay", ERAtt.Description, "Replay signal")]
	public REntryMethod Method_PlayShot;
	
	[HideInInspector]
	[RAtt(ERAtt.Name, "Recalc", ERAtt.Description, "Recalculate triggers")]
	public REntryMethod Method_Recalc;
	
	[HideInInspector]
	[RAtt(ERAtt.Name, "V_Arrow^, fps", ERAtt.Description, "Arrow speed in ft/sec", ERAtt.ReadOnly)]
	public REntryString ArrowSpeed;

	[RAtt(ERAtt.Name, "Save", ERAtt.Description, "Save shot", ERAtt.ShowIf, "Show_SaveShot", true)]
	[HideInInspector]
	public REntryMethod Method_SaveShot;

	/// <summary>
	/// Idle label of Collect; it must match the Method_Collect attribute name for the first press
	/// to start.
	/// </summary>
	public string startName = "   Start   ";

	// RChronograph_Actions

	private RChronograph         Chronograph { get { return ParentTab   as RChronograph; } }
	private RChronograph_Settings settings    { get { return Chronograph == null ? null : Chronograph.settings; } }

	public void Shoot()
	{
		if (Method_Shoot.Name == shootName)
		{
			Chronograph.Shoot();
		}
		else
		{
			Chronograph.StopShoot();
		}
	}

	public void Collect()
	{
		if (Method_Collect.Name == startName)
		{
			Chronograph.Collect();
		}
		else
		{
			Chronograph.StopCollect();
			// A coroutine stopped midway leaves its phase label behind, so the label is reset
			// here.
			Method_Collect.Name = startName;
		}
	}

	public void PlayShot()
	{
		RTab.Pkg.GetComponent<AudioSource>().Play();
	}

	public void Recalc()
	{
		Chronograph.CalcTriggers();
	}

	public float arrowSpeed
	{
		#region Get/Set
		get
		{
			// Parses the number before the space and converts back to fps: "93.0 m/s" gives 93.0 /
			// 0.3048 ≈ 305.1, and an empty value gives 0.
			return ArrowSpeed.v.IsEmpty() ? 0 : ArrowSpeed.v.Before(" ").ToFloat() / (LorriMex.U.IsUS ? 1f : 0.3048f);
		}
		set
		{
			if (LorriMex.U.IsUS)
			{
				ArrowSpeed.v = value.ToString("0.0") + " fps";
			}
			else
			{
				ArrowSpeed.v = (value * 0.3048f).ToString("0.0") + " m/s";
			}
		}
		#endregion
	}

	public bool Show_SaveShot
	{
		get
		{
			// Save is offered only with advanced settings on, a found arrow and an arrow link set.
			return this.settings == null ? false : this.settings.AdvancedSettings.v &&
				Chronograph.arrowTriggered && LorriMex.RStringExtensions.IsNotEmpty(settings.ArrowLink.vStr);
		}
	}

	public void SaveShot()
	{
		// Tab index is the link value plus one.
		RChronograph_Arrow_Item arrowItem = Chronograph.arrowTab.tabs[settings.ArrowLink.v + 1] as RChronograph_Arrow_Item;

		RChronograph_Arrow_Shot shotItem = arrowItem.ArrowShots.Shots.AppendNewRowItem(arrowItem.ArrowShots) as RChronograph_Arrow_Shot;

		shotItem.Distance.w = (float)Chronograph.distance.Distance;
		shotItem.FlightTime.w = this.Chronograph.currentArrowTime;
		shotItem.VelocityAvg.w = (float)shotItem.Distance / Chronograph.currentArrowTime;

		// Clearing the flag hides Save again, so a flight is saved once.
		Chronograph.arrowTriggered = false;
	}

	public override bool DrawGui()
	{
		Name = "Actions";

		return base.DrawGui();
	}
}
