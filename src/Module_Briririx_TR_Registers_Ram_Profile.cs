/*
 * Holds one RAM profile's register fields for the parent Module_Briririx_TR_Registers tab, grouped
 * by the TR address they belong to: 42, 43, 44 and 45. Each group ends with a read-only Address
 * entry and a Write button, and WriteNN hands that group's Address entry to the parent's Write.
 * The buttons are shown only while the parent's WriteSingleAddress is true. Any edit first
 * notifies the parent, then runs the base handling.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
public class Module_Briririx_TR_Registers_Ram_Profile : RTab
{
	[RAtt( ERAtt.Name, "Phase Offset Word", ERAtt.Description, "Phase Offset Word n [15:0]" )]
	public REntryUInt PhaseOffsetWord1150;

	/// <summary>
	/// The default 0x3fff is 16383, with every bit of the 14-bit field set.
	/// </summary>
	[RAtt( ERAtt.Name, "Amplitude Scale Factor", ERAtt.Description, "Amplitude Scale Factor n [13:0]",
		   ERAtt.Val, 0x3fff )]
	public REntryUInt AmplitudeScaleFactor0042;

	[RAtt( ERAtt.Name, "Address : Value", ERAtt.Description, "Address with corresponding value",
		   ERAtt.Unit, "Hex",
		   ERAtt.ReadOnly )]
	public REntryString Address0042;

	[RAtt( ERAtt.Name, "Write 42", ERAtt.Description, "Write data to TR address 42",
		   ERAtt.ShowIf, "WriteSingleAddress", true )]
	public REntryMethod Method_Write42;

	[RAtt( ERAtt.Name, "Frequency Tuning Word", ERAtt.Description, "Frequency Tuning Word n [31:0], 911 MHz",
		   ERAtt.Val, 1294600000 )]
	public REntryUInt FrequencyTuningWord1310;

	[RAtt( ERAtt.Name, "Address : Value", ERAtt.Description, "Address with corresponding value",
		   ERAtt.Unit, "Hex",
		   ERAtt.ReadOnly )]
	public REntryString Address0043;

	[RAtt( ERAtt.Name, "Write 43", ERAtt.Description, "Write data to TR address 43",
		   ERAtt.ShowIf, "WriteSingleAddress", true )]
	public REntryMethod Method_Write43;

	/// <summary>
	/// Only bits [9:2] of the end address sit in the address 44 group; bits [1:0] are in
	/// RAMProfile1WaveformEndAddress10 under address 45.
	/// </summary>
	[RAtt( ERAtt.Name, "Waveform End Address", ERAtt.Description, "RAM Profile n Waveform End Address[9:2]" )]
	public REntryUInt RAMProfile1WaveformEndAddress92;

	[RAtt( ERAtt.Name, "Address Step Rate", ERAtt.Description, "RAM Profile n Address Step Rate [15:0]" )]
	public REntryUInt RAMProfile1AddressStepRate150;

	[RAtt( ERAtt.Name, "Address : Value", ERAtt.Description, "Address with corresponding value",
		   ERAtt.Unit, "Hex",
		   ERAtt.ReadOnly )]
	public REntryString Address0044;

	[RAtt( ERAtt.Name, "Write 44", ERAtt.Description, "Write data to TR address 44",
		   ERAtt.ShowIf, "WriteSingleAddress", true )]
	public REntryMethod Method_Write44;

	[RAtt( ERAtt.Name, "Mode Control", ERAtt.Description, "RAM Profile n Mode Control [2:0]" )]
	public REntryUInt RAMProfile1ModeControl20;

	[RAtt( ERAtt.Name, "Zero Crossing", ERAtt.Description, "Zero Crossing" )]
	public REntryBool ZeroCrossing0045;

	[RAtt( ERAtt.Name, "No-Dwell High", ERAtt.Description, "No-Dwell High" )]
	public REntryBool NoDwellHigh0045;

	[RAtt( ERAtt.Name, "Waveform Start Address", ERAtt.Description, "RAM Profile n Waveform Start Address[9:0]" )]
	public REntryUInt RAMProfile1WaveformStartAddress90;

	[RAtt( ERAtt.Name, "Waveform End Address", ERAtt.Description, "RAM Profile n Waveform End Address[1:0]" )]
	public REntryUInt RAMProfile1WaveformEndAddress10;

	[RAtt( ERAtt.Name, "Address : Value", ERAtt.Description, "Address with corresponding value",
		   ERAtt.Unit, "Hex",
		   ERAtt.ReadOnly )]
	public REntryString Address0045;

	[RAtt( ERAtt.Name, "Write 45", ERAtt.Description, "Write data to TR address 45",
		   ERAtt.ShowIf, "WriteSingleAddress", true )]
	public REntryMethod Method_Write45;


	/// <summary>
	/// Looked up again on every access; null when ParentEntryList is null or its parentTab is not a
	/// Module_Briririx_TR_Registers.
	/// </summary>
	private Module_Briririx_TR_Registers TR_Registers
	{
		get
		{
			if( ParentEntryList == null ) return null;

			return ParentEntryList.parentTab as Module_Briririx_TR_Registers;
		}
	}

	/// <summary>
	/// The ShowIf attributes of the four write buttons name this property, so their visibility
	/// follows the parent's WriteSingleAddress entry.
	/// </summary>
	public bool WriteSingleAddress
	{
		get { return TR_Registers.WriteSingleAddress.v; }
	}

	public void Write42()
	{
		TR_Registers.Write( Address0042 );
	}

	public void Write43()
	{
		TR_Registers.Write( Address0043 );
	}

	public void Write44()
	{
		TR_Registers.Write( Address0044 );
	}

	public void Write45()
	{
		TR_Registers.Write( Address0045 );
	}

	/// <summary>
	/// The parent is skipped while InStartGui is set or when no parent is found; the base handling
	/// always runs afterwards.
	/// </summary>
	public override void ValueChanged( REntry entry, object prevVal, bool save )
	{
		if( TR_Registers != null && !InStartGui ) TR_Registers.ValueChanged();

		base.ValueChanged( entry, prevVal, save );
	}
}
