/*
 * Runs a distance test between two TR units. Init checks the Base Station link by writing a
 * mezzanine value and reading it back, and only if that passes does it reset the units and enable
 * the trigger. Setting Run calls StartTapeMeasure2, which programs 32 profiles (8 frequencies by 4
 * phases), makes unit 1 transmit and unit 2 receive, and turns on packet reading. UpdateGui then
 * reads one packet per call into 16 RWaveform buffers until a read times out; the timeout clears
 * Run, which stops, averages and saves. When not reading, holding P with a mouse button drags TR1
 * to change Separation.
 */
using UnityEngine;
using System;
using LorriMex;

[System.Serializable]
[RAtt( ERAtt.Name, "Tape Measure",
	   ERAtt.Description, "Test for measuring distance changes between two TRs" )]
public class Module_Briririx_TapeMeasure : RTab
{
	///////////////////////////////////////////////

	public const int FreqN = 8;

	/// <summary>
	/// 32 profiles: i / 4 picks one of the FreqN frequencies and i % 4 picks one of four 90-degree
	/// phase steps.
	/// </summary>
	public const int ProfileN = 32;

	const float minFreq = 911;

	const float maxFreq = 921;

	const float freqRange = 10; // maxFreq - minFreq

	/// <summary>
	/// 10 / 7 ≈ 1.4286, so the FreqN steps run from minFreq 911 up to 921 inclusive.
	/// </summary>
	const float dFreq = freqRange / (FreqN - 1);

	///////////////////////////////////////////////

	public const int TrLayer = 10;

	public GameObject TR1;
	public GameObject TR2;

	[RAtt( ERAtt.Name, "Active",
		   ERAtt.Description, "Set to true if Base Station is connected and active",
		   ERAtt.Val, false )]
	public REntryBool IsActive;

	[RAtt( ERAtt.Name, "Init",
		   ERAtt.Description, "Initialize Base Station and TR units" )]
	public REntryMethod Method_Init;

	[RAtt( ERAtt.Name, "Base Station Ok",
		   ERAtt.Description, "Is communication with Base Station working",
		   ERAtt.ReadOnly )]
	public REntryBool IsBaseStationOk;

	[RAtt( ERAtt.Name, "TX Power",
		   ERAtt.Description, "TX Power (100% ~ 1 mW, or 1000 {m}W)",
		   ERAtt.Unit, "%",
		   ERAtt.Format, "##0",
		   ERAtt.Slider,
		   ERAtt.Val, 0,
		   ERAtt.MinMax, 0, 100 )]
	public REntryFloat TxPower;

	[RAtt( ERAtt.Name, "Pulse Speed",
		   ERAtt.Description, "How fast to pulse, or scan: 0% - slow, 100% - fast",
		   ERAtt.Unit, "%",
		   ERAtt.Format, "###0",
		   ERAtt.Slider,
		   ERAtt.Val, 100,
		   ERAtt.MinMax, 0, 100 )]
	public REntryInt PulseSpeed;

	[RAtt( ERAtt.Name, "# Stacks",
		   ERAtt.Description, "Number of times to average, or presum, each step",
		   ERAtt.Unit, "",
		   ERAtt.Format, "###0",
		   ERAtt.Slider,
		   ERAtt.Val, 1,
		   ERAtt.MinMax, 1, 16384 )]
	public REntryInt StackN;

	[RAtt( ERAtt.Name, "# Range Bins",
		   ERAtt.Description, "Number of range bins to use for additional stacking",
		   ERAtt.Unit, "",
		   ERAtt.Format, "###0",
		   ERAtt.Slider,
		   ERAtt.Val, 100,
		   ERAtt.MinMax, 1, 2048 )]
	public REntryInt RangeBinN;

	[RAtt( ERAtt.Name, "Run",
		   ERAtt.Description, "Activate Tape Measure" )]
	public REntryBool RunTapeMeasure2;

	/// <summary>
	/// Set by StartTapeMeasure2 and cleared on stop or read timeout; UpdateGui reads packets only
	/// while both this and IsBaseStationOk are true.
	/// </summary>
	private bool ReadPackets2;

	private bool leftMouseDrag;
	private bool leftMouseClick;
	/// <summary>
	/// Holds the left-button state from the previous event, so leftMouseClick is true only on the
	/// event where the button goes down.
	/// </summary>
	private bool leftMouse0;
	private Vector3 clickP;

	/// <summary>
	/// Sixteen buffers, two per frequency, allocated on the first start and reused afterwards;
	/// ReadPacket2 picks a buffer as packet id / 2.
	/// </summary>
	RWaveform[] Waveforms;

	[RAtt( ERAtt.Name, "#Scans",
		   ERAtt.Description, "Number of Scans",
		   ERAtt.Format, "#######0",
		   ERAtt.Val, 0,
		   ERAtt.ReadOnly )]
	public REntryInt ScanN;

	[RAtt( ERAtt.Name, "Scan Time",
		   ERAtt.Description, "Amount of time spent in current scan",
		   ERAtt.ReadOnly )]
	public REntryString ScanTime;

	[RAtt( ERAtt.Name, "Separation Range",
		   ERAtt.Description, "TR Separation Range",
		   ERAtt.Format, "#0.00",
		   ERAtt.Val, "0.1~6",
		   ERAtt.MinMax, .1, 6,
		   ERAtt.SliderStyle, ERSliderStyle.Short,
		   ERAtt.Unit, "ft" )]
	public REntryFloatRange SeparationRange;


	[RAtt( ERAtt.Name, "Separation",
		   ERAtt.Description, "TR Separation",
		   ERAtt.Format, "#0.00",
		   ERAtt.Val, 3,
		   ERAtt.MinMax, .1, 6,
		   ERAtt.Slider,
		   ERAtt.Unit, "ft" )]
	public REntryFloat Separation;

	[RAtt( ERAtt.Name, "Noise",
		   ERAtt.Description, "% noise",
		   ERAtt.Format, "#0",
		   ERAtt.Val, 50,
		   ERAtt.MinMax, 0, 100,
		   ERAtt.Slider,
		   ERAtt.Unit, "%" )]
	public REntryInt Noise;

	[RAtt( ERAtt.Name, "Moving Avg",
		   ERAtt.Description, "Moving average for TR separation distance and signal power",
	       ERAtt.CanAddItems, false )]
	public REntryList MovingAvg;

	////////////////////////////////// Setup /////////////////////////////////

	private float freq_clk = 700;

	protected float TimeBin_ns = 10;

	///////////////////////////////////// Methods /////////////////////////////////

	public Module_Briririx_TapeMeasure()
	{
	}

	/// <summary>
	/// Null when the parent tab is not a Module_Briririx, which makes BaseStation and TR_Registers
	/// throw.
	/// </summary>
	public Module_Briririx Briririx
	{
		get { return ParentTab as Module_Briririx; }
	}

	public Module_Briririx_BaseStation BaseStation
	{
		get { return Briririx.BaseStation; }
	}

	public Module_Briririx_TR_Registers TR_Registers
	{
		get { return Briririx.TR_Registers; }
	}

	/// <summary>
	/// Follows the same order as every Base Station change here: set the entry, call ValueChanged,
	/// then Write, then SetConfiguration.
	/// </summary>
	private void SetTrigger( bool on )
	{
		BaseStation.TriggerEnable.v = on;
		BaseStation.ValueChanged();
		BaseStation.Write();
		BaseStation.SetConfiguration();
	}

	/// <summary>
	/// When the link check passes, six 200 ms sleeps block the caller for about 1.2 s in total.
	/// </summary>
	public void Init()
	{
		BaseStation.ResetUdp();

		BaseStation.SendPcMacAddress();							// Send host (PC) MAC address

		BaseStation.MezzanineAddress.v = 100;					// Set Write Address on the mezzanine board
		BaseStation.MezzanineAddressValue.v = 3;				// Set the value we have to write at the specified address
		BaseStation.SetMezzanineAddressValue();					// Send MAC address parsers and the write data to mezzanine BAR0 addresses
		BaseStation.MezzanineAddressValue.v = 4;				// Clear this variable before reading it
		BaseStation.GetMezzanineAddressValue();					// Read PCIe address to see if the PC is communicating with the mezzanine
		// Because 4 differs from the 3 written, IsBaseStationOk becomes true only if the read
		// really returns 3.
		IsBaseStationOk.v = ( BaseStation.MezzanineAddressValue.v == 3 );

		// Inside this branch, PulseSpeed maps linearly onto PulseRepetitionInterval: 100 gives
		// 4095, and 0 gives (1<<20) - 4096 + 4095 = 1048575. Higher speeds therefore give shorter
		// intervals.
		if( IsBaseStationOk )
		{
			// 1... initialize Base Station and TR units...
			BaseStation.PulseRepetitionInterval.v = (uint) ( ( 100 - PulseSpeed ) / 100f * ( ( 1 << 20 ) - 4096 ) + 4095 );
			BaseStation.ValueChanged();
			BaseStation.Write();
			BaseStation.SetConfiguration();

			System.Threading.Thread.Sleep( 200 );
			
			// The trigger is held off while the units are readdressed and reset, and is switched
			// back on at the end.
			SetTrigger( false );

			System.Threading.Thread.Sleep( 200 );

			{
				TR_Registers.Broadcast.v = false;
				TR_Registers.SoftReset.v = false;
				TR_Registers.ValueChanged();

				System.Threading.Thread.Sleep( 200 );
			}

			BaseStation.Set_TR_Addresses();							// Change each TR's address to something unique (with TR1 at 1 and TR2 at 2) and set the data collect destination to PC
			System.Threading.Thread.Sleep( 200 );

			{
				// The soft reset reaches every unit at once through Broadcast and Write00. The
				// flags are then cleared in the entries, so the next Write00 carries neither
				// SoftReset nor Broadcast.
				TR_Registers.Broadcast.v = true;
				TR_Registers.SendAllDDSSPIData.v = false;
				TR_Registers.TransmitterOn.v = false;
				TR_Registers.ReceiverOn.v = false;
				TR_Registers.SoftReset.v = true;
				TR_Registers.ValueChanged();
				TR_Registers.Write00();

				TR_Registers.Broadcast.v = false;
				TR_Registers.SoftReset.v = false;
				TR_Registers.ValueChanged();
			}

			// Addresses are assigned again after the broadcast soft reset.
			BaseStation.Set_TR_Addresses();							// Change each TR's address to something unique (with TR1 at 1 and TR2 at 2) and set the data collect destination to PC
			System.Threading.Thread.Sleep( 200 );

			SetTrigger( true );
			System.Threading.Thread.Sleep( 200 );
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Also runs when the link check failed: the buffers are still reset and ReadPackets2 is set,
	/// but nothing is sent to the units and UpdateGui will not read.
	/// </summary>
	public void StartTapeMeasure2()
	{
		if( InStartGui ) return;

		if( Waveforms == null )
		{
			Waveforms = new RWaveform[ Module_Briririx_TapeMeasure.FreqN * 2 ];
			
			for( var i = 0; i < Waveforms.Length; i++ )
				Waveforms[ i ] = new RWaveform();
		}

		// Every start reassigns SmpN, which zeroes or reallocates each buffer and resets its
		// ScanN. For example, i = 5 gives 5 / 2 = 2, so Freq = 911 + 2 × 1.4286 ≈ 913.86.
		for( int i = 0; i < Module_Briririx_TapeMeasure.FreqN * 2; i++ )
		{
			var wf = Waveforms[ i ];
			wf.SmpN = RangeBinN;
			wf.Freq = minFreq + i / 2 * dFreq;
			wf.StackN = StackN;
		}

		ScanN.v = 0;
		ScanTime.v = string.Empty;

		if( IsBaseStationOk )
		{
			TR_Registers.Broadcast.v = true;

			// This counts all 32 profiles, not the 8 distinct frequencies.
			TR_Registers.NumberOfFrequencies.v = ProfileN;
			TR_Registers.NumberOfIntegrations.v = (uint)StackN.v;
			TR_Registers.ValueChanged( TR_Registers.NumberOfFrequencies );

			TR_Registers.RangeWindowDuration.v = (uint)RangeBinN.v;

			float scale = TxPower / 100;

			for( int i = 0; i < ProfileN; i++ )
			{
				var profile = TR_Registers.FreqProfiles.Items[ i ] as Module_Briririx_TR_Registers_Freq_Profile;

				float freq = minFreq + i / 4 * dFreq;

				// The tuning word is (freq - freq_clk) / freq_clk scaled by 2^32; for freq 911
				// that is 211 / 700 × 4294967296 ≈ 1.2946e9.
				profile.FrequencyTuningWord.v = ((freq-freq_clk)/freq_clk*(float)( 1L << 32 )).ToUInt();

				// i % 4 cycles the phase through 0, 90, 180 and 270 degrees within each frequency.
				float ph = ( i % 4 * 90f ).ToRad();

				// A full turn maps onto 65535, so 90 degrees gives 0.25 × 65535 = 16383.75 before
				// ToUInt.
				profile.PhaseOffsetWord.v = ( ph / ( 2 * Mathf.PI ) * ( ( 1 << 16 ) - 1 ) ).ToUInt();
				// TxPower percent scales onto 16383: 100% gives 16383 and 50% gives 8191.5 before
				// ToUInt.
				profile.AmplitudeScaleFactor.v = ( scale * ( ( 1 << 14 ) - 1 ) ).ToUInt();
			}

			TR_Registers.ValueChanged();
			TR_Registers.WriteAll();
			TR_Registers.SetConfiguration();

			// This broadcast write to all units loads the profile and attenuator data with both
			// transmitter and receiver off.
			TR_Registers.SendAllDDSSPIData.v = true;
			TR_Registers.SendAttenuatorSPIData.v = true;
			TR_Registers.TransmitterOn.v = false;
			TR_Registers.ReceiverOn.v = false;
			TR_Registers.ValueChanged();

			TR_Registers.Write00();
			System.Threading.Thread.Sleep( 25 );

			// From here each write goes to the single unit chosen by TR_ID. Unit 1 only transmits
			// and unit 2 only receives, both with the data-send flags cleared.
			TR_Registers.Broadcast.v = false;

			TR_Registers.TR_ID.v = 1;
			TR_Registers.ValueChanged();
			TR_Registers.SendAllDDSSPIData.v = false;
			TR_Registers.SendAttenuatorSPIData.v = false;
			TR_Registers.TransmitterOn.v = true;
			TR_Registers.ReceiverOn.v = false;
			TR_Registers.ValueChanged();

			TR_Registers.Write00();

			TR_Registers.TR_ID.v = 2;
			TR_Registers.ValueChanged();
			TR_Registers.SendAllDDSSPIData.v = false;
			TR_Registers.SendAttenuatorSPIData.v = false;
			TR_Registers.TransmitterOn.v = false;
			TR_Registers.ReceiverOn.v = true;
			TR_Registers.ValueChanged();

			TR_Registers.Write00();
		}

		
		// Set whether or not the link is up; UpdateGui also requires IsBaseStationOk.
		ReadPackets2 = true;
	}

	public bool LeftMouse()
	{
		return Input.GetMouseButton( 0 );
	}

	public bool RightMouse()
	{
		return Input.GetMouseButton( 1 );
	}

	/// <summary>
	/// While reading, each call blocks in ReadPacket2 until one full packet arrives or 10 s pass. A
	/// timeout clears Run and passes it to ValueChanged, which runs StopTapeMeasure2.
	/// </summary>
	public override void UpdateGui()
	{
		base.UpdateGui();

		if( ReadPackets2 && IsBaseStationOk )
		{
			if( ReadPacket2() )
			{
				ScanN.v++;
			}
			else
			{
				ReadPackets2 = false;

				RunTapeMeasure2.v = false;
				ValueChanged( RunTapeMeasure2 );
			}
		}
		else if( IsSelected() )
		{
			var e = Pkg.currentEvent;

			if( e != null )
			{
				// leftMouseClick is true only when the button is down now and was up at the
				// previous event.
				leftMouseClick = LeftMouse() && !leftMouse0;
				leftMouse0 = LeftMouse();

				// Dragging is handled only while no GUI control owns the mouse, that is, while
				// hotControl is 0.
				if( GUIUtility.hotControl == 0 )
				{
					if( LeftMouse() || RightMouse() )
					{
						if( Input.GetKey( KeyCode.P ) )
						{
							// With P held, SmoothMouse on the main camera is turned off; it is
							// turned back on when a button is pressed without P.
							Pkg.mainCamera.GetComponent<SmoothMouse>().enabled = false;

							var mousePos = e.mousePosition;

							var cam = Pkg.mainCamera.GetComponent<Camera>();

							// Event.mousePosition counts y from the top, while ScreenPointToRay
							// counts it from the bottom, so y is flipped.
							mousePos.y = cam.pixelHeight - mousePos.y;

							var ray = cam.ScreenPointToRay( mousePos );

							RaycastHit hit;

							// Mask 1 << 0 hits only layer 0; StartGui puts TR1 and TR2 on layer
							// 10, so the ray passes them.
							var hitSomething = Physics.Raycast( ray, out hit, float.PositiveInfinity, 1 << 0 );

							var hitPoint = hitSomething ? hit.point : Vector3.zero;

							if( hitSomething )
							{
								if( leftMouseClick )
								{
									clickP = hitPoint;
									leftMouseDrag = true;
								}
								else if( LeftMouse() && leftMouseDrag )
								{
									// Only the x movement counts, and it is doubled: a 0.5 drag in
									// x adds 1 to Separation before it is clamped to its min and
									// max.
									var d = hitPoint - clickP;

									Separation.v += d.x * 2;
									Separation.v = Separation.v.Clamp( Separation.min, Separation.max );

									// Uses the same placement as ValueChanged for Separation;
									// Separation.v is set directly here, so ValueChanged is not
									// called.
									TR1.transform.localPosition = new Vector3( ( 0 + Separation.v / 100 * U.ft ), 0, 0 );

									clickP = hitPoint;
								}
							}
						}
						else
						{
							Pkg.mainCamera.GetComponent<SmoothMouse>().enabled = true;
						}
					}
				}

				// Releasing the left button ends the drag, so the next press must start a new one.
				if( !LeftMouse() ) leftMouseDrag = false;
			}
		}
	}

	/// <summary>
	/// This is a direct cast, so an item of another type throws InvalidCastException.
	/// </summary>
	public Module_Briririx_TapeMeasure_Dist_Pow Avg( int i )
	{
		return (Module_Briririx_TapeMeasure_Dist_Pow)MovingAvg[ i ];
	}

	/// <summary>
	/// Keeps calling Receive for up to 10 s of wall-clock time. It returns true on the first packet
	/// that passes every check and ends with 0xCAFE, and false on timeout. Successive casts of
	/// RcvStream are read as consecutive packet fields.
	/// </summary>
	public bool ReadPacket2()
	{
		DateTime start = DateTime.Now;

		TimeSpan maxDuration = TimeSpan.FromSeconds( 10 );

		while( DateTime.Now - start < maxDuration )
		{
			if( BaseStation.Receive() )
			{
				var type = (byte)BaseStation.RcvStream;

				if( type == 10 )
				{

					switch( (ushort)BaseStation.RcvStream )
					{
						case 2:
							{
								// The sample count is this field minus 34, halved: 234 gives 100
								// samples.
								int n = ( (int)(ushort) BaseStation.RcvStream - 34 ) / 2;

								if( (uint)BaseStation.RcvStream == 0x1ACFFC1D )
								{
									// id / 2 picks the buffer and id % 2 picks which IQ component
									// the samples fill, so ids 0 to 31 map onto the 16 buffers.
									var id = (byte)BaseStation.RcvStream;

									// Each break here leaves only the switch, so the loop goes on
									// waiting for the next packet.
									if( Waveforms == null || id / 2 >= Waveforms.Length ) break;
									
									BaseStation.RcvStream.Position += 25;

									// After the position moves 25 ahead, samples are taken only
									// when the 0xAA55 marker follows.
									if( ( ushort )BaseStation.RcvStream == 0xAA55 )
									{
										// 8192 is subtracted from each sample before SetIQ: 8192
										// becomes 0 and 0 becomes -8192.
										short TR2_offset = 8192;

										var wf = Waveforms[ id / 2 ];

										// A packet with more samples than the buffer holds is
										// dropped whole.
										if( n > wf.SmpN ) break;

										int j = 0;

										int iq = id % 2;

										for( ; j < n; j ++ )
											wf.SetIQ( j, iq, (short)( (ushort) BaseStation.RcvStream - TR2_offset ) );

										// Samples and ScanN are already updated even when the
										// trailer check below fails.
										wf.ScanN++;

										if( ( ushort )BaseStation.RcvStream == 0xCAFE )
										{
											return true;
										}
									}
								}
							}

							break;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Turns both units off with a broadcast Write00, then divides every IQ entry by its buffer's
	/// SmpN and saves the data; with SmpN 100, each entry becomes a hundredth. Without a working
	/// link it only stops reading.
	/// </summary>
	public void StopTapeMeasure2()
	{
		if( InStartGui ) return;

		if( !IsBaseStationOk )
		{
			ReadPackets2 = false;
		}
		else
		{
			TR_Registers.Broadcast.v = true;

			TR_Registers.SendAllDDSSPIData.v = false;
			TR_Registers.TransmitterOn.v = false;
			TR_Registers.ReceiverOn.v = false;
			TR_Registers.ValueChanged();
			TR_Registers.Write00();

			ReadPackets2 = false;

			foreach( var wf in Waveforms )
			{
				for( int i = 0, iN = wf.SmpN; i < iN; i++ )
					wf.IQ[ i ] /= iN;
			}

			SaveSignalData();
		}
	}

	/// <summary>
	/// Writes a tab-separated text file under RFile.ProjectPath: a Stacks line, a label line and a
	/// line of profile and buffer frequency/phase values. Then comes one row per sample with the 16
	/// raw IQ values, 8 per-frequency combinations and their sum.
	/// </summary>
	private void SaveSignalData()
	{
		if( Waveforms == null || Waveforms.Length == 0 ) return;

		var fileName = RFile.ProjectPath + "TapeMeasure Data.txt";

		var ws = new RWriteStream( fileName );

		ws.WriteTabLine( "Stacks", StackN.v );

		for( int i = 0; i < ProfileN; i++ )
		{
			ws.WriteTab( i % 2 == 0 ? "Freq MHz" : "Phase deg" );
		}

		for( int i = 0; i < Module_Briririx_TapeMeasure.FreqN * 2; i++ )
		{
			ws.WriteTab( i % 2 == 0 ? "Freq2" : "Phase2" );
		}

		ws.WriteTabLine( "Freq3", "Phase3" );

		// Even i writes profile i's frequency and odd i its phase, so i = 1 writes 90 deg and i =
		// 3 writes 270 deg.
		for( int i = 0; i < ProfileN; i++ )
		{
			float freq = minFreq + i / 4 * dFreq;
			float ph = ( i % 4 * 90 );

			ws.WriteTab( i % 2 == 0 ? freq.ToString() + " MHz" : ph.ToString( "0" ) + " deg" );
		}

		// For the 16 buffers, odd i always gives i % 2 = 1, so every phase written here is 90 deg.
		for( int i = 0; i < Module_Briririx_TapeMeasure.FreqN * 2; i++ )
		{
			float freq = minFreq + i / 2 * dFreq;
			float ph = ( i % 2 * 90 );

			ws.WriteTab( i % 2 == 0 ? freq.ToString() + " MHz" : ph.ToString( "0" ) + " deg" );
		}

		ws.WriteTabLine( "911-921 MHz", "0-90 deg" );

		// The row count comes from the first buffer; StartTapeMeasure2 gives all sixteen the same
		// SmpN.
		var N = Waveforms[ 0 ].SmpN;

		for( var i = 0; i < N; i++ )
		{
			for( int j = 0; j < FreqN * 2; j++ )
			{
				ws.WriteTab( Waveforms[ j ].IQ[ i ] );
			}

			var iq3 = V2.zero;

			for( int j = 0; j < Module_Briririx_TapeMeasure.FreqN; j++ )
			{
				var wfj2 = Waveforms[ j * 2 ];
				var wfj2_1 = Waveforms[ j * 2 + 1 ];

				// The odd buffer of pair j goes through ToAmpPhase, gets π added to its second
				// component, returns through ToIQ, and is subtracted from the even buffer.
				var iq2 = wfj2.IQ[ i ] - ( wfj2_1.IQ[ i ].ToAmpPhase() + new V2( 0, Mathf.PI ) ).ToIQ();

				ws.WriteTab( iq2 );

				// iq3 sums this row's eight combinations and closes the line.
				iq3.x += iq2.x;
				iq3.y += iq2.y;
			}

			ws.WriteTabLine( iq3 );
		}

		ws.Close();
	}

	/// <summary>
	/// Dispatches on the changed entry, then always runs the base handling.
	/// </summary>
	public override void ValueChanged( REntry entry = null, object prevVal = null, bool save = false )
	{
		if( entry == RunTapeMeasure2 )
		{
			if( RunTapeMeasure2 )
				StartTapeMeasure2();
			else
				StopTapeMeasure2();
		}
		else if( entry == IsActive )
		{
			BaseStation.IsActive.v = IsActive;
			// Changing Active clears IsBaseStationOk, so Init must pass again before packets are
			// read.
			IsBaseStationOk.v = false;
		}
		else if( entry == Separation )
		{
			if( TR2 != null )
			{
				TR1.transform.localPosition = new Vector3( ( 0 + Separation.v / 100 * U.ft ), 0, 0 );
			}
		}
		else if( entry == SeparationRange )
		{
			Separation.min =  SeparationRange.v.x;
			Separation.max = SeparationRange.v.y;

			// The new range is also copied to the Dist entry of each moving-average item.
			for( int i = 0; i < MovingAvg.Length; i++ )
			{
				Avg( i ).Dist.min = Separation.min;
				Avg( i ).Dist.max = Separation.max;
			}

			float v = Separation.v;
			
			Separation.v = Separation.v.Clamp( Separation.min, Separation.max );

			// Recursing with Separation repositions TR1 after a clamp: with range 0.1~2, a
			// Separation of 3 is clamped to 2 and triggers this call.
			if( Separation.v != v )
				ValueChanged( Separation ); // Clamp further
		}

		base.ValueChanged( entry, prevVal, save );
	}

	/// <summary>
	/// Whole feet, then the fraction times 12 as inches: 3.25 gives 3',3.0" and null gives an empty
	/// string.
	/// </summary>
	protected string ToFtInch( REntryFloat f )
	{
		if( f == null ) return String.Empty;

		return String.Empty.Append(

			f.v.Floor().ToString( "#0" ),
			"',",
			( f.v.Frac() * 12 ).ToString( "#0.0##" ),
			"\"" );
	}

	/// <summary>
	/// Copies Description into OriginalDescription only when the latter is empty, so the first
	/// saved description survives later calls.
	/// </summary>
	protected void AppendFtInch( REntry f, string separationStr = " = ", string ft_in = "" )
	{
		if( ft_in.IsEmpty() ) ft_in = ToFtInch( f as REntryFloat );

		if( f.OriginalDescription.IsEmpty() )
			 f.OriginalDescription = f.Description;
	}

	public float AirLightSpeed_ft_per_sec
	{
		get
		{
			return 983276100;
		}
	}

	public override void StartGui()
	{
		base.StartGui();

		IsBaseStationOk.v = false;
		IsActive.v = BaseStation.IsActive;
		
		RunTapeMeasure2.v = false;
		
		// MovingAvg gets five items, whose exponents are set to 0 through 4.
		MovingAvg.Length = 5;

		for( int i = 0; i < MovingAvg.Length; i++ ) Avg( i ).Exponent = i;

		// Layer TrLayer (10) lies outside the layer-0 mask that UpdateGui raycasts against.
		TR1.layer = TrLayer;
		TR2.layer = TrLayer;

		// Separation is handled first to place TR1, then SeparationRange sets the limits and
		// clamps, repositioning TR1 again if the value changed.
		ValueChanged( Separation );

		ValueChanged( SeparationRange );
	}
}
