/*
 * Holds the editable fields of one frequency profile row for the parent
 * Module_Briririx_TR_Registers tab and passes every edit and write request to that parent. Each
 * read-only Address entry is handed to the parent's Write when its button is pressed, and the
 * buttons show only while the parent's WriteSingleAddress is true.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
public class Module_Briririx_TR_Registers_Freq_Profile : RTab
{
	[RAtt( ERAtt.Name, "Frequency Tuning Word", ERAtt.Description, "Frequency Tuning Word" )]
	public REntryUInt FrequencyTuningWord;

	[RAtt( ERAtt.Name, "Address : Value", ERAtt.Description, "Address with corresponding value",
		   ERAtt.Unit, "Hex",
		   ERAtt.ReadOnly )]
	public REntryString Address0;

	[RAtt( ERAtt.Name, "Write 0", ERAtt.Description, "Write data to TR address",
		   ERAtt.ShowIf, "WriteSingleAddress", true )]
	public REntryMethod Method_Write0;

	[RAtt( ERAtt.Name, "Phase Offset Word", ERAtt.Description, "Phase Offset Word" )]
	public REntryUInt PhaseOffsetWord;

	[RAtt( ERAtt.Name, "Amplitude Scale Factor", ERAtt.Description, "Amplitude Scale Factor" )]
	public REntryUInt AmplitudeScaleFactor;

	[RAtt( ERAtt.Name, "Address : Value", ERAtt.Description, "Address with corresponding value",
		   ERAtt.Unit, "Hex",
		   ERAtt.ReadOnly )]
	public REntryString Address1;

	[RAtt( ERAtt.Name, "Write 1", ERAtt.Description, "Write data to TR address",
		   ERAtt.ShowIf, "WriteSingleAddress", true )]
	public REntryMethod Method_Write1;

	public Module_Briririx_TR_Registers_Freq_Profile()
	{
	}

	/// <summary>
	/// Looked up again on each access from ParentEntryList.parentTab; null when the row is not in a
	/// list or that list's tab is of another type.
	/// </summary>
	private Module_Briririx_TR_Registers TR_Registers
	{
		get
		{
			if( ParentEntryList == null ) return null;

			return ParentEntryList.parentTab as Module_Briririx_TR_Registers;
		}
	}

	public bool WriteSingleAddress
	{
		get { return TR_Registers.WriteSingleAddress.v; }
	}


	public void Write0()
	{
		TR_Registers.Write( Address0 );
	}

	public void Write1()
	{
		TR_Registers.Write( Address1 );
	}

	/// <summary>
	/// Notifies the parent before the base handling runs, and skips the parent while InStartGui is
	/// set or when no parent is found.
	/// </summary>
	public override void ValueChanged( REntry entry, object prevVal, bool save )
	{
		if( TR_Registers != null && !InStartGui ) TR_Registers.ValueChanged();

		base.ValueChanged( entry, prevVal, save );
	}
}
