using System;
using LorriMex;
#if UNITY_5_3_OR_NEWER
using UnityEngine;
using VectorExtensions;
#endif

// ReSharper disable AccessToStaticMemberViaDerivedType
// ReSharper disable once CheckNamespace

[Serializable, RAtt(ERAtt.Name, "Data", ERAtt.Description, "Existing design")]
public class SNProof_Test_Data : RTab
{
    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "LI", ERAtt.Description, "Load increment (%DTL)")]
    public REntryString LI;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "P", ERAtt.Format, "0.00", ERAtt.Description, "Actual Test Load",
        ERAtt.Unit, "kN", ERAtt.CanBeNull, ERAtt.ReadOnly, nameof(IsDTL_Empty), true)]
    public REntryFloat P;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Gauge", ERAtt.Format, "0", ERAtt.Description, "Hydraulic jack pressure",
        ERAtt.Unit, "kPa  ", ERAtt.ReadOnly, nameof(IsDTL_Empty), true)]
    public REntryFloat HydraulicJackPressure;

    [RAtt(ERAtt.ReadOnly, ERAtt.Name, "HT", ERAtt.Description, "Hold time at each load increment (minutes)")]
    public REntryString HT;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Dial 1", ERAtt.Format, "0.0000", ERAtt.Description,
        "Average dial gauge 1 at end of hold time, or for creep test, at specific hold times", ERAtt.Unit, "mm")]
    public REntryFloat Dial1;

    [RAtt(ERAtt.CanBeNull, ERAtt.Name, "Dial 2", ERAtt.Format, "0.0000", ERAtt.Description,
        "Average dial gauge 2 at end of hold time, or for creep test, at specific hold times", ERAtt.Unit, "mm")]
    public REntryFloat Dial2;

    public SNProof_Test_Data() : base()
	{
	}

	public SNProof SNProof { get { return ParentTab as SNProof; } }
	public SNProof_Test Test { get { return SNProof == null ? null : SNProof.Test; } }

	public bool IsDTL_Empty
	{
		get { return string.IsNullOrEmpty(LI.v); }
	}

	public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
	{
		base.ValueChanged(entry, prevVal, save);
		if (Test != null && save)
		{
			Test.Calc();
		}
	}
}
