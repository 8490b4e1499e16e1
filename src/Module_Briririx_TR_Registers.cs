/*
 * Holds the register settings for one transceiver, or for all of them when broadcasting, as UI
 * entries, and turns them into "address : value" hex strings that can be sent. Every change goes
 * through ValueChanged. It resizes the frequency-profile list when needed and rebuilds each
 * AddressXXXX string through SetAddressString, which passes the values and a target ID (0xff for
 * broadcast, otherwise TR_ID) to the base station's SetAddressString. Write parses one such string
 * back into a 16-bit address and a 32-bit value, then sends it over the active base station or
 * logs it. The write buttons, WriteAll and SetConfiguration only read the current strings and
 * settings, and those strings are rebuilt only in ValueChanged.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using LorriMex;

/// <summary>
/// Tab of register settings for one transceiver. Fields come in groups: the settings for one
/// register, then a read-only AddressXXXX string with that register's packed text, then a
/// Method_WriteXX button. The profile registers from 0x60 upward live in FreqProfiles instead of
/// fixed fields.
/// </summary>
[System.Serializable]
[RAtt(
ERAtt.Name, "TR Registers",
ERAtt.Description, "BRIRIRIX Transceiver Register Configuration")]
public class Module_Briririx_TR_Registers : RTab{
/// <summary>
/// Resets every entry to its attribute default and rebuilds all address strings; see DefaultVals.
/// </summary>
[RAtt(
ERAtt.Name, "Default Values",
ERAtt.Description, "Set values to default settings")]
public REntryMethod Method_DefaultVals;
/// <summary>
/// When false, the per-address write buttons are hidden by their ShowIf rule; the Write 00 button
/// has no such rule and stays visible either way.
/// </summary>
[RAtt(
ERAtt.Name, "Write Each Address",
ERAtt.Description, "Allow each address to be assigned individually")]
public REntryBool WriteSingleAddress;
/// <summary>
/// When set, every SetAddressString call and SetConfiguration target ID 0xff instead of TR_ID, and
/// the TR ID slider is hidden by its ShowIf rule.
/// </summary>
[RAtt(
ERAtt.Name, "Broadcast",
ERAtt.Description, "Broadcast commands to all transceivers")]
public REntryBool Broadcast;
/// <summary>
/// Target channel, limited by its attributes to 1 through 32, used as the target whenever Broadcast
/// is off.
/// </summary>
[RAtt(
ERAtt.Name, "TR ID",
ERAtt.Description, "TR channel number",
ERAtt.MinMax, 1, 32,
ERAtt.Val, 1,
ERAtt.Slider,
ERAtt.Format, "#############0",
ERAtt.ShowIf, "Broadcast", false)]
public REntryUInt TR_ID;
/// <summary>
/// This flag and the ones after it through SoftReset, plus SelectedDDSSPIDataAddress, are packed
/// only into Address0000. WriteAll skips that address, so in this tab these flags are sent only by
/// Write00.
/// </summary>
[RAtt(
ERAtt.Name, "Program Local T/R Driver Modules",
ERAtt.Description, "Program Local T/R Driver Modules, Self-clearing")]
public REntryBool ProgramLocalTRDriverModules;
[RAtt(
ERAtt.Name, "Send PLL SPI Data",
ERAtt.Description, "Send PLL SPI Data, Self-clearing")]
public REntryBool SendPLLSPIData;
[RAtt(
ERAtt.Name, "Send Attenuator SPI Data",
ERAtt.Description, "Send Attenuator SPI Data, Self-clearing")]
public REntryBool SendAttenuatorSPIData;
[RAtt(
ERAtt.Name, "Send All DDS SPI Data",
ERAtt.Description, "Send All DDS SPI Data, Self-clearing.  Only send this once, on initialization, or when the DDS should be reprogrammed with different freqs, etc.")]
public REntryBool SendAllDDSSPIData;
[RAtt(
ERAtt.Name, "Transmitter On",
ERAtt.Description, "Transmitter On, Effective Immediately")]
public REntryBool TransmitterOn;
[RAtt(
ERAtt.Name, "Recorder On",
ERAtt.Description, "Recorder On, Effective Immediately")]
public REntryBool ReceiverOn;
[RAtt(
ERAtt.Name, "Soft Reset",
ERAtt.Description, "Soft Reset, Self-clearing")]
public REntryBool SoftReset;
[RAtt(
ERAtt.Name, "Send Selected DDS SPI Data",
ERAtt.Description, "Send Selected DDS SPI Data")]
public REntryBool SendSelectedDDSSPIData;
/// <summary>
/// Hex text passed to the packer as the last item of Address0000, right after typeof(byte).
/// </summary>
[RAtt(
ERAtt.Name, "Selected DDS SPI Data Address",
ERAtt.Description, "Selected DDS SPI Data Address",
ERAtt.Unit, "Hex")]
public REntryString SelectedDDSSPIDataAddress;
/// <summary>
/// Read-only text for register 00, rebuilt in ValueChanged. Write expects a hex address, a colon,
/// then a hex value.
/// </summary>
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0000;
[RAtt(
ERAtt.Name, "Write 00",
ERAtt.Description, "Write data to TR address 00")]
public REntryMethod Method_Write00;
/// <summary>
/// Only its low two bits are packed, which matches the 0 to 3 range of the attribute.
/// </summary>
[RAtt(
ERAtt.Name, "Clock Edge Select",
ERAtt.Description, "Clock Edge Select",
ERAtt.Val, 0,
ERAtt.MinMax, 0, 3)]
public REntryUInt ClockEdgeSelect;
/// <summary>
/// Split into a low and a high byte for register 01, so only bits 0 to 15 are sent. For example,
/// 0x1234 goes out as 0x34, then 0x12.
/// </summary>
[RAtt(
ERAtt.Name, "Incremental Clock Phase Shift",
ERAtt.Description, "Incremental Clock Phase Shift",
ERAtt.Val, 0)]
public REntryUInt IncrementalClockPhaseShift;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0001;
[RAtt(
ERAtt.Name, "Write 01",
ERAtt.Description, "Write data to TR address 01",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write01;
/// <summary>
/// The attribute limits it to 4 through 2048. It is packed into register 02 right after a
/// typeof(uint) argument.
/// </summary>
[RAtt(
ERAtt.Name, "Range Window Start",
ERAtt.Description, "Range Window Start (in clock cycles @ sampling frequency), After PLTDM",
ERAtt.Val, 250,
ERAtt.MinMax, 4, 2048,
ERAtt.Slider)]
public REntryUInt RangeWindowStart;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0002;
[RAtt(
ERAtt.Name, "Write 02",
ERAtt.Description, "Write data to TR address 02",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write02;
[RAtt(
ERAtt.Name, "Range Window Duration",
ERAtt.Description, "Range Window Duration (in clock cycles @ sampling frequency)",
ERAtt.Val, 50,
ERAtt.MinMax, 5, 2048,
ERAtt.Slider)]
public REntryUInt RangeWindowDuration;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0003;
[RAtt(
ERAtt.Name, "Write 03",
ERAtt.Description, "Write data to TR address 03",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write03;
[RAtt(
ERAtt.Name, "Number of Integrations",
ERAtt.Description, "Number of Integrations",
ERAtt.Val, 4)]
public REntryUInt NumberOfIntegrations;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0004;
[RAtt(
ERAtt.Name, "Write 04",
ERAtt.Description, "Write data to TR address 04",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write04;
/// <summary>
/// Drives both register 05 and the length of FreqProfiles. ValueChanged resizes the list to this
/// count, and each profile takes two addresses from 0x60, so the default of 8 covers 0x60 through
/// 0x6F.
/// </summary>
[RAtt(
ERAtt.Name, "Number of Profiles",
ERAtt.Description, "Number of Profile loops.  Each profile can change the freq, phase, range bin location, etc.",
ERAtt.Val, 8)]
public REntryUInt NumberOfFrequencies;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0005;
[RAtt(
ERAtt.Name, "Write 05",
ERAtt.Description, "Write data to TR address 05",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write05;
[RAtt(
ERAtt.Name, "Transmition Length",
ERAtt.Description, "Transmition Length (in clock cycles @ DAC clock frequency)",
ERAtt.Val, 19)]
public REntryUInt TransmitionLength;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0006;
[RAtt(
ERAtt.Name, "Write 06",
ERAtt.Description, "Write data to TR address 06",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write06;
[RAtt(
ERAtt.Name, "Total Number of Transceivers",
ERAtt.Description, "Total Number of Transceivers in System, Effective Immediately",
ERAtt.Val, 1)]
public REntryUInt TotalNumberOfTransceivers;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address000E;
[RAtt(
ERAtt.Name, "Write 0E",
ERAtt.Description, "Write data to TR address 0E",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write0E;
[RAtt(
ERAtt.Name, "PLL Chip Enable",
ERAtt.Description, "PLL Chip Enable, 1",
ERAtt.Val, true)]
public REntryBool PLLChipEnable;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0010;
[RAtt(
ERAtt.Name, "Write 10",
ERAtt.Description, "Write data to TR address 10",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write10;
[RAtt(
ERAtt.Name, "Control Bits",
ERAtt.Description, "Control Bits, 10",
ERAtt.Val, 2)]
public REntryUInt ControlBits0011;
/// <summary>
/// Only bits 0 to 12 are packed: the low byte goes as one byte and bits 8 to 12 as five separate
/// flags. The default of 100 is 0x64, so the byte is 0x64 and all five flags are false.
/// </summary>
[RAtt(
ERAtt.Name, "B Counter",
ERAtt.Description, "B Counter, 0000001100100",
ERAtt.Val, 100)]
public REntryUInt BCounter;
[RAtt(
ERAtt.Name, "CP Gain",
ERAtt.Description, "CP Gain, 0")]
public REntryBool CPGain0011;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0011;
[RAtt(
ERAtt.Name, "Write 11",
ERAtt.Description, "Write data to TR address 11",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write11;
/// <summary>
/// Its two low bits are expanded into two flags for register 12, lowest bit first.
/// </summary>
[RAtt(
ERAtt.Name, "Control Bits",
ERAtt.Description, "Control Bits, 00")]
public REntryUInt ControlBits0012;
/// <summary>
/// Two bits are used: the default of 1 becomes true, then false.
/// </summary>
[RAtt(
ERAtt.Name, "Core Power Level",
ERAtt.Description, "Core Power Level, 01",
ERAtt.Val, 1)]
public REntryUInt CorePowerLevel;
[RAtt(
ERAtt.Name, "Counter Reset",
ERAtt.Description, "Counter Reset, 0")]
public REntryBool CounterReset;
[RAtt(
ERAtt.Name, "MUXOUT Control",
ERAtt.Description, "MUXOUT Control, 001",
ERAtt.Val, 1)]
public REntryUInt MUXOUTControl;
[RAtt(
ERAtt.Name, "Phase Detector Polarity",
ERAtt.Description, "Phase Detector Polarity, 1",
ERAtt.Val, true)]
public REntryBool PhaseDetectorPolarity;
[RAtt(
ERAtt.Name, "CP Three-State",
ERAtt.Description, "CP Three-State, 0")]
public REntryBool CPThreeState;
[RAtt(
ERAtt.Name, "CP Gain",
ERAtt.Description, "CP Gain, 0")]
public REntryBool CPGain0012;
[RAtt(
ERAtt.Name, "Mute Until Lock Detect",
ERAtt.Description, "Mute Until Lock Detect, 0")]
public REntryBool MuteUntilLockDetect;
[RAtt(
ERAtt.Name, "Output Power Level",
ERAtt.Description, "Output Power Level, 11",
ERAtt.Val, 3)]
public REntryUInt OutputPowerLevel;
[RAtt(
ERAtt.Name, "Current Setting 1",
ERAtt.Description, "Current Setting 1, 010",
ERAtt.Val, 2)]
public REntryUInt CurrentSetting1;
[RAtt(
ERAtt.Name, "Current Setting 2",
ERAtt.Description, "Current Setting 2, 000")]
public REntryUInt CurrentSetting2;
[RAtt(
ERAtt.Name, "Power Down 1",
ERAtt.Description, "Power Down 1, 0")]
public REntryBool PowerDown1;
[RAtt(
ERAtt.Name, "Power Down 2",
ERAtt.Description, "Power Down 2, 0")]
public REntryBool PowerDown2;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0012;
[RAtt(
ERAtt.Name, "Write 12",
ERAtt.Description, "Write data to TR address 12",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write12;
[RAtt(
ERAtt.Name, "Control Bits",
ERAtt.Description, "Control Bits, 01",
ERAtt.Val, 1)]
public REntryUInt ControlBits0013;
/// <summary>
/// Fourteen bits are packed: bits 0 to 5 as single flags and bits 6 to 13 as one byte. The default
/// of 10 (binary 1010) sets flags 1 and 3 and leaves the byte at 0.
/// </summary>
[RAtt(
ERAtt.Name, "Reference Counter",
ERAtt.Description, "Reference Counter, 00000000001010",
ERAtt.Val, 10)]
public REntryUInt ReferenceCounter;
[RAtt(
ERAtt.Name, "Anti-Backlash Pulse Width",
ERAtt.Description, "Anti-Backlash Pulse Width, 00")]
public REntryUInt AntiBacklashPulseWidth;
[RAtt(
ERAtt.Name, "Lock Detect Precision",
ERAtt.Description, "Lock Detect Precision, 1",
ERAtt.Val, true)]
public REntryBool LockDetectPrecision;
[RAtt(
ERAtt.Name, "Test Mode Bit",
ERAtt.Description, "Test Mode Bit, 0")]
public REntryBool TestModeBit;
[RAtt(
ERAtt.Name, "Band Select Clock",
ERAtt.Description, "Band Select Clock, 00")]
public REntryUInt BandSelectClock;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0013;
[RAtt(
ERAtt.Name, "Write 13",
ERAtt.Description, "Write data to TR address 13",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write13;
[RAtt(
ERAtt.Name, "Fannout Buffer Enable, PLL",
ERAtt.Description, "Fannout Buffer Enable (PLL), 1",
ERAtt.Val, true)]
public REntryBool FannoutBufferEnablePLL;
[RAtt(
ERAtt.Name, "35",
ERAtt.Description, "Clock Fannout Buffer 35, 1",
ERAtt.Val, true)]
public REntryBool ClockFannoutBuffer35;
[RAtt(
ERAtt.Name, "Fannout Buffer Enable, CLK0",
ERAtt.Description, "Fannout Buffer Enable (CLK0 - Debug), 1",
ERAtt.Val, true)]
public REntryBool FannoutBufferEnableCLK;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0020;
[RAtt(
ERAtt.Name, "Write 20",
ERAtt.Description, "Write data to TR address 20",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write20;
/// <summary>
/// Both bits are expanded for register 21, lowest first, so the default of 2 gives false, then
/// true.
/// </summary>
[RAtt(
ERAtt.Name, "RX Switch",
ERAtt.Description, "RX Switch, 01: [A:B]	01 - CAL / 10 RX",
ERAtt.Val, 2)]
public REntryUInt RXSwitch;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0021;
[RAtt(
ERAtt.Name, "Write 21",
ERAtt.Description, "Write data to TR address 21",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write21;
[RAtt(
ERAtt.Name, "TX Switch Disable",
ERAtt.Description, "TX Switch Disable")]
public REntryBool TXSwitchDisable;
[RAtt(
ERAtt.Name, "RF1 Path",
ERAtt.Description, "RF1 Path (/RF2), 0: 1 - TX / 0 - CAL",
ERAtt.Val, true)]
public REntryBool RF1Path;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0022;
[RAtt(
ERAtt.Name, "Write 22",
ERAtt.Description, "Write data to TR address 22",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write22;
/// <summary>
/// Masked to six bits when packed, so 63 is the largest value that survives; 64 would be sent as 0.
/// </summary>
[RAtt(
ERAtt.Name, "Attenuation",
ERAtt.Description, "Attenuation,  0x3f, not 00110011",
ERAtt.Val, 63)]
public REntryUInt Attenuation;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0023;
[RAtt(
ERAtt.Name, "Write 23",
ERAtt.Description, "Write data to TR address 23",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write23;
[RAtt(
ERAtt.Name, "ADC Power Down",
ERAtt.Description, "ADC Power Down, 0")]
public REntryBool ADCPowerDown;
[RAtt(
ERAtt.Name, "Output Format",
ERAtt.Description, "Output Format, 0",
ERAtt.Val, true)]
public REntryBool OutputFormat;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0024;
[RAtt(
ERAtt.Name, "Write 24",
ERAtt.Description, "Write data to TR address 24",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write24;
[RAtt(
ERAtt.Name, "LSB First",
ERAtt.Description, "")]
public REntryBool LSBFirst;
[RAtt(
ERAtt.Name, "SDIO Input Only",
ERAtt.Description, "SDIO Input Only",
ERAtt.Val, true)]
public REntryBool SDIOInputOnly;
[RAtt(
ERAtt.Name, "External Power Down Control",
ERAtt.Description, "External Power Down Control")]
public REntryBool ExternalPowerDownControl;
[RAtt(
ERAtt.Name, "AUX DAC Power Down",
ERAtt.Description, "AUX DAC Power Down")]
public REntryBool AUXDACPowerDown;
[RAtt(
ERAtt.Name, "Reference Clock Power Down",
ERAtt.Description, "Reference Clock Power Down")]
public REntryBool ReferenceClockPowerDown;
[RAtt(
ERAtt.Name, "DAC Power Down",
ERAtt.Description, "DAC Power Down")]
public REntryBool DACPowerDown;
[RAtt(
ERAtt.Name, "Digital Power Down",
ERAtt.Description, "Digital Power Down")]
public REntryBool DigitalPowerDown;
[RAtt(
ERAtt.Name, "Select Auto OSK",
ERAtt.Description, "Select Auto OSK")]
public REntryBool SelectAutoOSK;
[RAtt(
ERAtt.Name, "OSK Enable",
ERAtt.Description, "OSK Enable",
ERAtt.Val, true)]
public REntryBool OSKEnable;
[RAtt(
ERAtt.Name, "Load ARP at IO Update",
ERAtt.Description, "Load ARP at IO Update")]
public REntryBool LoadARPatIOUpdate;
[RAtt(
ERAtt.Name, "Clear Phase Accumulator",
ERAtt.Description, "Clear Phase Accumulator")]
public REntryBool ClearPhaseAccumulator;
[RAtt(
ERAtt.Name, "Clear Digital Ramp Accumulator",
ERAtt.Description, "Clear Digital Ramp Accumulator")]
public REntryBool ClearDigitalRampAccumulator;
[RAtt(
ERAtt.Name, "Autoclear Phase Accumulator",
ERAtt.Description, "Autoclear Phase Accumulator",
ERAtt.Val, true)]
public REntryBool AutoclearPhaseAccumulator;
[RAtt(
ERAtt.Name, "Autoclear Digital Ramp Accumulator",
ERAtt.Description, "Autoclear Digital Ramp Accumulator")]
public REntryBool AutoclearDigitalRampAccumulator;
[RAtt(
ERAtt.Name, "Load LRP at IO Update",
ERAtt.Description, "Load LRP at IO Update")]
public REntryBool LoadLRPatIOUpdate;
[RAtt(
ERAtt.Name, "Select DDS Sine Output",
ERAtt.Description, "Select DDS Sine Output")]
public REntryBool SelectDDSSineOutput;
/// <summary>
/// Four bits are expanded into register 30, lowest bit first.
/// </summary>
[RAtt(
ERAtt.Name, "Internal Profile Control",
ERAtt.Description, "Internal Profile Control")]
public REntryUInt InternalProfileControl;
[RAtt(
ERAtt.Name, "Inverse Sinc Filter",
ERAtt.Description, "Inverse Sinc Filter")]
public REntryBool InverseSincFilter;
[RAtt(
ERAtt.Name, "Manual OSK External Control",
ERAtt.Description, "Manual OSK External Control",
ERAtt.Val, true)]
public REntryBool ManualOSKExternalControl;
[RAtt(
ERAtt.Name, "RAM Playback Destination",
ERAtt.Description, "RAM Playback Destination")]
public REntryUInt RAMPlaybackDestination;
[RAtt(
ERAtt.Name, "RAM Enable",
ERAtt.Description, "RAM Enable")]
public REntryBool RAMEnable;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0030;
[RAtt(
ERAtt.Name, "Write 30",
ERAtt.Description, "Write data to TR address 30",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write30;
/// <summary>
/// Four bits are expanded into register 31, lowest bit first.
/// </summary>
[RAtt(
ERAtt.Name, "FM Gain",
ERAtt.Description, "FM Gain")]
public REntryUInt FMGain;
[RAtt(
ERAtt.Name, "Parallel Data Port Enable",
ERAtt.Description, "Parallel Data Port Enable")]
public REntryBool ParallelDataPortEnable;
[RAtt(
ERAtt.Name, "Sync Timing Validation Disable",
ERAtt.Description, "Sync Timing Validation Disable",
ERAtt.Val, true)]
public REntryBool SyncTimingValidationDisable;
[RAtt(
ERAtt.Name, "Data Assembler Hold Last Value",
ERAtt.Description, "Data Assembler Hold Last Value")]
public REntryBool DataAssemblerHoldLastValue;
[RAtt(
ERAtt.Name, "Matched Latency Enable",
ERAtt.Description, "Matched Latency Enable")]
public REntryBool MatchedLatencyEnable;
[RAtt(
ERAtt.Name, "TX Enable Invert",
ERAtt.Description, "TX Enable Invert")]
public REntryBool TXEnableInvert;
[RAtt(
ERAtt.Name, "PDCLK Invert",
ERAtt.Description, "PDCLK Invert")]
public REntryBool PDCLKInvert;
[RAtt(
ERAtt.Name, "PDCLK Enable",
ERAtt.Description, "PDCLK Enable",
ERAtt.Val, true)]
public REntryBool PDCLKEnable;
[RAtt(
ERAtt.Name, "I/O Update Rate Control",
ERAtt.Description, "I/O Update Rate Control")]
public REntryUInt IOUpdateRateControl;
[RAtt(
ERAtt.Name, "Read Effective FTW",
ERAtt.Description, "Read Effective FTW")]
public REntryBool ReadEffectiveFTW;
[RAtt(
ERAtt.Name, "Digital Ramp No-Dwell Low",
ERAtt.Description, "Digital Ramp No-Dwell Low")]
public REntryBool DigitalRampNoDwellLow;
[RAtt(
ERAtt.Name, "Digital Ramp No-Dwell High",
ERAtt.Description, "Digital Ramp No-Dwell High")]
public REntryBool DigitalRampNoDwellHigh;
[RAtt(
ERAtt.Name, "Digital Ramp Enable",
ERAtt.Description, "Digital Ramp Enable")]
public REntryBool DigitalRampEnable;
[RAtt(
ERAtt.Name, "Digital Ramp Destination",
ERAtt.Description, "Digital Ramp Destination")]
public REntryUInt DigitalRampDestination;
[RAtt(
ERAtt.Name, "SYNC_CLK Enable",
ERAtt.Description, "SYNC_CLK Enable",
ERAtt.Val, true)]
public REntryBool SYNC_CLKEnable;
[RAtt(
ERAtt.Name, "Internal I/O Update Active",
ERAtt.Description, "Internal I/O Update Active")]
public REntryBool InternalIOUpdateActive;
[RAtt(
ERAtt.Name, "Enable Amplitude Scale",
ERAtt.Description, "Enable Amplitude Scale from Single Tone Profiles",
ERAtt.Val, true)]
public REntryBool EnableAmplitudeScalefromSingleToneProfiles;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0031;
[RAtt(
ERAtt.Name, "Write 31",
ERAtt.Description, "Write data to TR address 31",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write31;
/// <summary>
/// Only bits 0 to 6 are packed into register 32; the default of 70 fits in those seven bits.
/// </summary>
[RAtt(
ERAtt.Name, "N", 
ERAtt.Description, "N[6:0]",
ERAtt.Val, 70)]
public REntryUInt N60;
[RAtt(
ERAtt.Name, "PLL Enable",
ERAtt.Description, "PLL Enable",
ERAtt.Val, true)]
public REntryBool PLLEnable;
[RAtt(
ERAtt.Name, "PFD Reset",
ERAtt.Description, "PFD Reset")]
public REntryBool PFDReset;
[RAtt(
ERAtt.Name, "REFCLK Input Divider ResetB",
ERAtt.Description, "REFCLK Input Divider ResetB",
ERAtt.Val, true)]
public REntryBool REFCLKInputDividerResetB;
[RAtt(
ERAtt.Name, "REFCLK Input Divider Bypass",
ERAtt.Description, "REFCLK Input Divider Bypass")]
public REntryBool REFCLKInputDividerBypass;
/// <summary>
/// Three bits are expanded into register 32, lowest bit first; VCO_SEL20 below is handled the same
/// way, and DRV010 uses two bits.
/// </summary>
[RAtt(
ERAtt.Name, "I_CP",
ERAtt.Description, "I_CP[2:0]",
ERAtt.Val, 3)]
public REntryUInt I_CP20;
[RAtt(
ERAtt.Name, "VCO_SEL",
ERAtt.Description, "VCO_SEL[2:0]: VCO3",
ERAtt.Val, 3)]
public REntryUInt VCO_SEL20;
[RAtt(
ERAtt.Name, "DRV0",
ERAtt.Description, "DRV0[1:0]",
ERAtt.Val, 1)]
public REntryUInt DRV010;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0032;
[RAtt(
ERAtt.Name, "Write 32",
ERAtt.Description, "Write data to TR address 32",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write32;
/// <summary>
/// Masked to eight bits and packed as one byte for register 33.
/// </summary>
[RAtt(
ERAtt.Name, "FSC",
ERAtt.Description, "FSC[7:0]",
ERAtt.Val, 255)]
public REntryUInt FSC70;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0033;
[RAtt(
ERAtt.Name, "Write 33",
ERAtt.Description, "Write data to TR address 33",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write33;
/// <summary>
/// Defaults to all ones and is packed whole into register 34.
/// </summary>
[RAtt(
ERAtt.Name, "I/O Update Rate",
ERAtt.Description, "I/O Update Rate [31:0]",
ERAtt.Val, UInt32.MaxValue)]
public REntryUInt IOUpdateRate310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0034;
[RAtt(
ERAtt.Name, "Write 34",
ERAtt.Description, "Write data to TR address 34",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write34;
[RAtt(
ERAtt.Name, "Frequency Tuning Word",
ERAtt.Description, "Frequency Tuning Word [31:0], 916 MHz")]
public REntryUInt FrequencyTuningWord310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0035;
[RAtt(
ERAtt.Name, "Write 35",
ERAtt.Description, "Write data to TR address 35",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write35;
/// <summary>
/// Only the low 16 bits are used, cast to ushort before packing.
/// </summary>
[RAtt(
ERAtt.Name, "Phase Offset Word",
ERAtt.Description, "Phase Offset Word [15:0]")]
public REntryUInt PhaseOffsetWord150;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0036;
[RAtt(
ERAtt.Name, "Write 36",
ERAtt.Description, "Write data to TR address 36",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write36;
[RAtt(
ERAtt.Name, "Amplitude Step Size",
ERAtt.Description, "Amplitude Step Size[1:0]")]
public REntryUInt AmplitudeStepSize10;
/// <summary>
/// Fourteen bits are used: bits 0 to 5 as single flags and bits 6 to 13 as a byte. The default of
/// 0x3FFF therefore gives six true flags and the byte 0xFF.
/// </summary>
[RAtt(
ERAtt.Name, "Amplitude Scale Factor",
ERAtt.Description, "Amplitude Scale Factor[13:0]",
ERAtt.Val, 0x3FFF)]
public REntryUInt AmplitudeScaleFactor0037;
[RAtt(
ERAtt.Name, "Amplitude Ramp Rate",
ERAtt.Description, "Amplitude Ramp Rate[15:0]")]
public REntryUInt AmplitudeRampRate150;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0037;
[RAtt(
ERAtt.Name, "Write 37",
ERAtt.Description, "Write data to TR address 37",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write37;
/// <summary>
/// Five bits are expanded into register 38, lowest bit first; the output delay below is handled the
/// same way.
/// </summary>
[RAtt(
ERAtt.Name, "Input Sync Receiver Delay",
ERAtt.Description, "Input Sync Receiver Delay [4:0]")]
public REntryUInt InputSyncReceiverDelay40;
[RAtt(
ERAtt.Name, "Output Sync Generator Delay",
ERAtt.Description, "Output Sync Generator Delay [4:0]")]
public REntryUInt OutputSyncGeneratorDelay40;
[RAtt(
ERAtt.Name, "Sync State Present Value",
ERAtt.Description, "Sync State Present Value [5:0]")]
public REntryUInt SyncStatePresentValue50;
[RAtt(
ERAtt.Name, "Sync Generator Polarity",
ERAtt.Description, "Sync Generator Polarity")]
public REntryBool SyncGeneratorPolarity;
[RAtt(
ERAtt.Name, "Sync Generator Enable",
ERAtt.Description, "Sync Generator Enable")]
public REntryBool SyncGeneratorEnable;
[RAtt(
ERAtt.Name, "Sync Receiver Enable",
ERAtt.Description, "Sync Receiver Enable")]
public REntryBool SyncReceiverEnable;
[RAtt(
ERAtt.Name, "Sync Validation Delay",
ERAtt.Description, "Sync Validation Delay [3:0]")]
public REntryUInt SyncValidationDelay30;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0038;
[RAtt(
ERAtt.Name, "Write 38",
ERAtt.Description, "Write data to TR address 38",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write38;
[RAtt(
ERAtt.Name, "Digital Ramp Upper Limit",
ERAtt.Description, "Digital Ramp Upper Limit [31:0]")]
public REntryUInt DigitalRampUpperLimit310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address0039;
[RAtt(
ERAtt.Name, "Write 39",
ERAtt.Description, "Write data to TR address 39",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write39;
[RAtt(
ERAtt.Name, "Digital Ramp Lower Limit",
ERAtt.Description, "Digital Ramp Lower Limit [31:0]")]
public REntryUInt DigitalRampLowerLimit310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address003A;
[RAtt(
ERAtt.Name, "Write 3A",
ERAtt.Description, "Write data to TR address 3A",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write3A;
[RAtt(
ERAtt.Name, "Digital Ramp Decrement Step Size",
ERAtt.Description, "Digital Ramp Decrement Step Size [31:0]")]
public REntryUInt DigitalRampDecrementStepSize310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address003B;
[RAtt(
ERAtt.Name, "Write 3B",
ERAtt.Description, "Write data to TR address 3B",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write3B;
[RAtt(
ERAtt.Name, "Digital Ramp Increment Step Size",
ERAtt.Description, "Digital Ramp Increment Step Size [31:0]")]
public REntryUInt DigitalRampIncrementStepSize310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address003C;
[RAtt(
ERAtt.Name, "Write 3C",
ERAtt.Description, "Write data to TR address 3C",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write3C;
[RAtt(
ERAtt.Name, "Digital Ramp Positive Slope Rate",
ERAtt.Description, "Digital Ramp Positive Slope Rate")]
public REntryUInt DigitalRampPositiveSlopeRate;
[RAtt(
ERAtt.Name, "Digital Ramp Negative Slope Rate",
ERAtt.Description, "Digital Ramp Negative Slope Rate")]
public REntryUInt DigitalRampNegativeSlopeRate;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address003D;
[RAtt(
ERAtt.Name, "Write 3D",
ERAtt.Description, "Write data to TR address 3D",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write3D;
[RAtt(
ERAtt.Name, "RAM Word [31:0]",
ERAtt.Description, "RAM Word [31:0]")]
public REntryUInt RAMWord310;
[RAtt(
ERAtt.Name, "Address : Value",
ERAtt.Description, "Address with corresponding value",
ERAtt.Unit, "Hex",
ERAtt.ReadOnly)]
public REntryString Address005E;
[RAtt(
ERAtt.Name, "Write 5E",
ERAtt.Description, "Write data to TR address 5E",
ERAtt.ShowIf, "WriteSingleAddress", true)]
public REntryMethod Method_Write5E;

/// <summary>
/// Profile items, one per NumberOfFrequencies. Items cannot be added by the user; the length is set
/// only in ValueChanged. Each item is cast to Module_Briririx_TR_Registers_Freq_Profile and owns
/// two address strings.
/// </summary>
[RAtt(
ERAtt.Name, "Freq Profiles",
ERAtt.Description, "Frequency, Phase, and Amplitude Steps",
ERAtt.CanAddItems, false)]
public REntryList FreqProfiles;

/// <summary>
/// Set on the first ValueChanged and never cleared in this tab. While InStartGui holds, the rebuild
/// therefore runs only once; after startup it has no effect.
/// </summary>
bool RanValueChanged;

[RAtt(
ERAtt.Name, "Write All",
ERAtt.Description, "Write all data to TR, except address 00")]
public REntryMethod Method_WriteAll;
[RAtt(
ERAtt.Name, "Set Configuration",
ERAtt.Description, "Send Configure-System command")]
public REntryMethod Method_SetConfiguration;

public override void StartGui()
{
	base.StartGui();
}

#region Methods

/// <summary>
/// Reads each field in EntryFields by reflection and resets it with SetToDefaultValue. The final
/// call passes a null entry, which forces the profile-list resize, and save as true, which is
/// forwarded to the base ValueChanged.
/// </summary>
public void DefaultVals()
{
	foreach( System.Reflection.FieldInfo fi in EntryFields){
		
		var entry = fi.GetValue(this) as REntry;
		entry.SetToDefaultValue();
	}
	
	ValueChanged(null, null, true);
}

/// <summary>
/// Each WriteXX method forwards its fixed address entry to Write, which sends the text as it
/// stands; none of them rebuilds the string first.
/// </summary>
public void Write00()
{
	Write(Address0000);
}

public void Write01()
{
	Write(Address0001);
}

public void Write02()
{
	Write(Address0002);
}

public void Write03()
{
	Write(Address0003);
}

public void Write04()
{
	Write(Address0004);
}

public void Write05()
{
	Write(Address0005);
}

public void Write06()
{
	Write(Address0006);
}

public void Write0E()
{
	Write(Address000E);
}

public void Write10()
{
	Write(Address0010);
}

public void Write11()
{
	Write(Address0011);
}

public void Write12()
{
	Write(Address0012);
}

public void Write13()
{
	Write(Address0013);
}

public void Write20()
{
	Write(Address0020);
}

public void Write21()
{
	Write(Address0021);
}

public void Write22()
{
	Write(Address0022);
}

public void Write23()
{
	Write(Address0023);
}

public void Write24()
{
	Write(Address0024);
}

public void Write30()
{
	Write(Address0030);
}

public void Write31()
{
	Write(Address0031);
}

public void Write32()
{
	Write(Address0032);
}

public void Write33()
{
	Write(Address0033);
}

public void Write34()
{
	Write(Address0034);
}

public void Write35()
{
	Write(Address0035);
}

public void Write36()
{
	Write(Address0036);
}

public void Write37()
{
	Write(Address0037);
}

public void Write38()
{
	Write(Address0038);
}

public void Write39()
{
	Write(Address0039);
}

public void Write3A()
{
	Write(Address003A);
}

public void Write3B()
{
	Write(Address003B);
}

public void Write3C()
{
	Write(Address003C);
}

public void Write3D()
{
	Write(Address003D);
}

public void Write5E()
{
	Write(Address005E);
}

#endregion Methods

/// <summary>
/// Rebuilds every address string from the current settings, whichever entry changed, and then hands
/// the same arguments to the base. Entry is null for a full refresh, as in DefaultVals.
/// </summary>
public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
{
	// During startup the body runs once. Later calls while InStartGui is still true return early
	// and skip the base call as well.
	if(InStartGui && RanValueChanged) return;
	RanValueChanged = true;
	
	// The profile list is resized only when the profile count changes, on a full refresh with no
	// entry, or during startup. Resizing on every edit would rebuild the per-profile labels for no reason.
	if(entry == NumberOfFrequencies || entry == null || InStartGui){
		// The length comes from the uint count cast to int. The loop below reads Items up to this
		// Length and casts each one to the profile type, so setting Length must leave exactly that
		// many profile items.
		FreqProfiles.Length = (int)NumberOfFrequencies.v;
		for(int i = 0; i < FreqProfiles.Length; i++){
			// Each profile owns two consecutive registers starting at 0x60. For example, profile 3
			// gets 0x66 and 0x67 and is labelled "Write 66" and "Write 67".
			int index = (i * 2) + 0x60;
			var item = FreqProfiles.Items[i] as Module_Briririx_TR_Registers_Freq_Profile;
			item.Method_Write0.Name = "Write " + index.ToString("X2");
			item.Method_Write0.Description = "Write data to TR address " + index.ToString("X2");
			item.Method_Write1.Name = "Write " + (index + 1).ToString("X2");
			item.Method_Write1.Description = "Write data to TR address " + (index + 1).ToString("X2");
		}
	}
	
	// Register 00 gathers the command flags in the listed order, then a constant false, SoftReset
	// and a zero byte, then typeof(byte) and the selected DDS address text.
	SetAddressString(Address0000, ProgramLocalTRDriverModules, SendPLLSPIData, SendAttenuatorSPIData, SendAllDDSSPIData, TransmitterOn, ReceiverOn, SendSelectedDDSSPIData, false,
		SoftReset, (byte)0, typeof(byte), SelectedDDSSPIDataAddress);
	// ClockEdgeSelect is kept to 2 bits, and the phase shift follows as its low byte, then its
	// high byte.
	SetAddressString(Address0001, (byte)(ClockEdgeSelect.v & 0x3), (byte)(IncrementalClockPhaseShift.v & 0xff), (byte)((IncrementalClockPhaseShift.v>>8) & 0xff));
	SetAddressString(Address0002, typeof(uint), RangeWindowStart);
	SetAddressString(Address0003, RangeWindowDuration);
	SetAddressString(Address0004, NumberOfIntegrations);
	SetAddressString(Address0005, NumberOfFrequencies);
	SetAddressString(Address0006, TransmitionLength);
	SetAddressString(Address000E, TotalNumberOfTransceivers);
	SetAddressString(Address0010, PLLChipEnable);
	// Register 11 takes the control bits as a byte, the B counter low byte, B counter bits 8 to 12
	// as flags, then the CP gain. For example, BCounter 300 is 0x12C, which gives the byte 0x2C,
	// bit 8 true and bits 9 to 12 false.
	SetAddressString(Address0011, (byte)(ControlBits0011.v&0x3), (byte)(BCounter.v & 0xff), (BCounter.v & 0x100) != 0, (BCounter.v & 0x200) != 0, (BCounter.v & 0x400) != 0, (BCounter.v & 0x800) != 0, (BCounter.v & 0x1000) != 0, CPGain0011);
	// Multi-bit settings are expanded lowest bit first into flags. For example, CurrentSetting1 at
	// 2 becomes false, true, false, and MUXOUTControl at 1 becomes true, false, false.
	SetAddressString(Address0012, (ControlBits0012.v & (1u<<0)) != 0, (ControlBits0012.v & (1u<<1)) != 0, (CorePowerLevel.v & (1u<<0)) != 0, (CorePowerLevel.v & (1u<<1)) != 0, CounterReset, (MUXOUTControl.v & (1u<<0)) != 0, (MUXOUTControl.v & (1u<<1)) != 0, (MUXOUTControl.v & (1u<<2)) != 0, PhaseDetectorPolarity, CPThreeState, CPGain0012, MuteUntilLockDetect, (OutputPowerLevel.v & (1u<<0)) != 0, (OutputPowerLevel.v & (1u<<1)) != 0, (CurrentSetting1.v & (1u<<0)) != 0, (CurrentSetting1.v & (1u<<1)) != 0, (CurrentSetting1.v & (1u<<2)) != 0, (CurrentSetting2.v & (1u<<0)) != 0, (CurrentSetting2.v & (1u<<1)) != 0, (CurrentSetting2.v & (1u<<2)) != 0, PowerDown1, PowerDown2);
	// Unlike register 11, the 14-bit reference counter is split into six flags and then a byte
	// made of bits 6 to 13.
	SetAddressString(Address0013, (ControlBits0013.v & (1u<<0)) != 0, (ControlBits0013.v & (1u<<1)) != 0, (ReferenceCounter.v & (1u<<0)) != 0, (ReferenceCounter.v & (1u<<1)) != 0, (ReferenceCounter.v & (1u<<2)) != 0, (ReferenceCounter.v & (1u<<3)) != 0, (ReferenceCounter.v & (1u<<4)) != 0, (ReferenceCounter.v & (1u<<5)) != 0, 
		(byte)((ReferenceCounter.v >> 6) & 0xff), (AntiBacklashPulseWidth.v & (1u<<0)) != 0, (AntiBacklashPulseWidth.v & (1u<<1)) != 0, LockDetectPrecision, TestModeBit, (BandSelectClock.v & (1u<<0)) != 0, (BandSelectClock.v & (1u<<1)) != 0);
	SetAddressString(Address0020, FannoutBufferEnablePLL, ClockFannoutBuffer35, FannoutBufferEnableCLK);
	SetAddressString(Address0021, (RXSwitch.v & (1u<<0)) != 0, (RXSwitch.v & (1u<<1)) != 0);
	SetAddressString(Address0022, TXSwitchDisable, RF1Path);
	SetAddressString(Address0023, (byte)(Attenuation.v & 0x3f));
	SetAddressString(Address0024, ADCPowerDown, OutputFormat);
	// Register 30 is given 32 items in order. Each literal false fills a position with no setting
	// here, and the four-bit InternalProfileControl and two-bit RAMPlaybackDestination are
	// expanded lowest bit first.
	SetAddressString(Address0030, LSBFirst, SDIOInputOnly, false, ExternalPowerDownControl, AUXDACPowerDown, ReferenceClockPowerDown, DACPowerDown, DigitalPowerDown,
		SelectAutoOSK, OSKEnable, LoadARPatIOUpdate, ClearPhaseAccumulator, ClearDigitalRampAccumulator, AutoclearPhaseAccumulator, AutoclearDigitalRampAccumulator, LoadLRPatIOUpdate,
		SelectDDSSineOutput, (InternalProfileControl.v & (1u<<0)) != 0, (InternalProfileControl.v & (1u<<1)) != 0, (InternalProfileControl.v & (1u<<2)) != 0, (InternalProfileControl.v & (1u<<3)) != 0, false,
		InverseSincFilter, ManualOSKExternalControl, false, false, false, false, false, (RAMPlaybackDestination.v & (1u<<0)) != 0, (RAMPlaybackDestination.v & (1u<<1)) != 0, RAMEnable);
	// Register 31 gets 25 items. Literal false again fills positions with no setting, and FMGain,
	// IOUpdateRateControl and DigitalRampDestination are expanded lowest bit first.
	SetAddressString(Address0031, (FMGain.v & (1u<<0)) != 0, (FMGain.v & (1u<<1)) != 0, (FMGain.v & (1u<<2)) != 0, (FMGain.v & (1u<<3)) != 0, ParallelDataPortEnable, SyncTimingValidationDisable, DataAssemblerHoldLastValue, MatchedLatencyEnable, 
		false, TXEnableInvert, PDCLKInvert, PDCLKEnable, false, false, (IOUpdateRateControl.v & (1u<<0)) != 0, (IOUpdateRateControl.v & (1u<<1)) != 0, ReadEffectiveFTW, DigitalRampNoDwellLow, DigitalRampNoDwellHigh, DigitalRampEnable,
		(DigitalRampDestination.v & (1u<<0)) != 0, (DigitalRampDestination.v & (1u<<1)) != 0, SYNC_CLKEnable, InternalIOUpdateActive, EnableAmplitudeScalefromSingleToneProfiles);
	// Register 32 gets 30 items. Alongside the settings it includes fixed literals: false in
	// several places and true at four positions, which stay the same whatever the settings are.
	// N60 contributes its low seven bits.
	SetAddressString(Address0032, false, (N60.v & (1u<<0)) != 0, (N60.v & (1u<<1)) != 0, (N60.v & (1u<<2)) != 0, (N60.v & (1u<<3)) != 0, (N60.v & (1u<<4)) != 0, (N60.v & (1u<<5)) != 0, (N60.v & (1u<<6)) != 0, PLLEnable, 
		false, PFDReset, false, false, false, REFCLKInputDividerResetB, REFCLKInputDividerBypass, true, true, true, (I_CP20.v & (1u<<0)) != 0, (I_CP20.v & (1u<<1)) != 0, (I_CP20.v & (1u<<2)) != 0, false, false, (VCO_SEL20.v & (1u<<0)) != 0, (VCO_SEL20.v & (1u<<1)) != 0, 
		(VCO_SEL20.v & (1u<<2)) != 0, true, (DRV010.v & (1u<<0)) != 0, (DRV010.v & (1u<<1)) != 0);
	SetAddressString(Address0033, (byte)(FSC70.v & 0xff));
	SetAddressString(Address0034, IOUpdateRate310);
	SetAddressString(Address0035, FrequencyTuningWord310);
	// The 16-bit PhaseOffsetWord is packed whole.
	SetAddressString(Address0036, (ushort)(PhaseOffsetWord150.v & 0xffff));
	// Register 37 takes two step-size flags, the scale factor as six flags plus a byte of bits 6
	// to 13, then typeof(ushort) and the ramp rate. Scale factor bits above 13 are dropped.
	SetAddressString(Address0037, (AmplitudeStepSize10.v & (1u<<0)) != 0, (AmplitudeStepSize10.v & (1u<<1)) != 0, (AmplitudeScaleFactor0037.v & (1u<<0)) != 0, (AmplitudeScaleFactor0037.v & (1u<<1)) != 0, (AmplitudeScaleFactor0037.v & (1u<<2)) != 0, 
		(AmplitudeScaleFactor0037.v & (1u<<3)) != 0, (AmplitudeScaleFactor0037.v & (1u<<4)) != 0, (AmplitudeScaleFactor0037.v & (1u<<5)) != 0, (byte)((AmplitudeScaleFactor0037.v >> 6) & 0xff), 
		typeof(ushort), AmplitudeRampRate150);
	// Register 38 expands each delay and the sync state lowest bit first, with literal false
	// padding between groups: three before the input delay, three before the output delay, two
	// before the state value and one after it.
	SetAddressString(Address0038, false, false, false, (InputSyncReceiverDelay40.v & (1u<<0)) != 0, (InputSyncReceiverDelay40.v & (1u<<1)) != 0, (InputSyncReceiverDelay40.v & (1u<<2)) != 0, (InputSyncReceiverDelay40.v & (1u<<3)) != 0, (InputSyncReceiverDelay40.v & (1u<<4)) != 0, 
		false, false, false, (OutputSyncGeneratorDelay40.v & (1u<<0)) != 0, (OutputSyncGeneratorDelay40.v & (1u<<1)) != 0, (OutputSyncGeneratorDelay40.v & (1u<<2)) != 0, (OutputSyncGeneratorDelay40.v & (1u<<3)) != 0, (OutputSyncGeneratorDelay40.v & (1u<<4)) != 0, false, false, 
		(SyncStatePresentValue50.v & (1u<<0)) != 0, (SyncStatePresentValue50.v & (1u<<1)) != 0, (SyncStatePresentValue50.v & (1u<<2)) != 0, (SyncStatePresentValue50.v & (1u<<3)) != 0, (SyncStatePresentValue50.v & (1u<<4)) != 0, (SyncStatePresentValue50.v & (1u<<5)) != 0, false, 
		SyncGeneratorPolarity, SyncGeneratorEnable, SyncReceiverEnable, (SyncValidationDelay30.v & (1u<<0)) != 0, (SyncValidationDelay30.v & (1u<<1)) != 0, (SyncValidationDelay30.v & (1u<<2)) != 0, (SyncValidationDelay30.v & (1u<<3)) != 0);
	SetAddressString(Address0039, DigitalRampUpperLimit310);
	SetAddressString(Address003A, DigitalRampLowerLimit310);
	SetAddressString(Address003B, DigitalRampDecrementStepSize310);
	SetAddressString(Address003C, DigitalRampIncrementStepSize310);
	// Register 3D packs both slope rates, each one after a typeof(ushort) argument.
	SetAddressString(Address003D, typeof(ushort), DigitalRampPositiveSlopeRate, typeof(ushort), DigitalRampNegativeSlopeRate);
	SetAddressString(Address005E, RAMWord310);
	
	// Profile strings are built with an explicit four-digit hex address because profiles have no
	// fixed fields; profile 0 uses "0060" and "0061".
	for(int i = 0; i < FreqProfiles.Items.Count; i++){
		int index = (i * 2) + 0x60;
		var item = FreqProfiles.Items[i] as Module_Briririx_TR_Registers_Freq_Profile;
		SetAddressString(index.ToString("X4"), item.Address0, item.FrequencyTuningWord);
		// The second register of each profile gets the phase word after typeof(ushort), then the
		// scale factor cut to 14 bits, so 0x7FFF goes out as 0x3FFF.
		SetAddressString((index + 1).ToString("X4"), item.Address1, typeof(ushort), item.PhaseOffsetWord, (ushort)(item.AmplitudeScaleFactor.v & 0x3FFF));
	}

	// Called last, so the base sees address strings that are already rebuilt for this change.
	base.ValueChanged(entry, prevVal, save);
}

#region Other Methods

//----------------------------------------------------------------------------------------------------------------
//--------------------------------------------Set Address & Value----------------------------------------------
//----------------------------------------------------------------------------------------------------------------

void SetAddressString(REntryString address, params object[] vals)
{
	// Broadcast replaces the TR ID with 0xff; otherwise TR_ID.v, normally 1 to 32, is passed as
	// the target.
	Module_Briririx_BaseStation.SetAddressString(Broadcast.v ? 0xff : TR_ID.v, address, vals);
}

void SetAddressString(string addrStr, REntryString address, params object[] vals)
{
	// Same as the overload above, but the address is given as text; used for the profile
	// registers.
	Module_Briririx_BaseStation.SetAddressString(Broadcast.v ? 0xff : TR_ID.v, addrStr, address, vals);
}

public Module_Briririx Briririx 
{ 
	get{
		// Cast with as, so this is null when the parent tab is not a Module_Briririx, and reading
		// Udp then dereferences null.
		return ParentTab as Module_Briririx;
	}
}

public Module_Briririx_BaseStation Udp
{
	get{
		// The base station connection that Write and SetConfiguration use for sending.
		return Briririx.BaseStation;
	}
}

/// <summary>
/// Sends one register from its text form. The text must hold a hex address before a colon and a hex
/// value after it; the address must fit 16 bits and the value 32 bits, or Parse throws. A null
/// entry or empty text sends nothing.
/// </summary>
public void Write(REntryString entryString)
{	
	if(entryString == null) return;
	string val = entryString.v;
	if(val.IsNotEmpty()){
		// Text before the colon becomes the address and text after it the value. Spaces are
		// trimmed, so "0012 : 0A" and "0012:0A" parse alike.
		var valSplit = RStringExtensions.Split(val, ":");
		var _addressStr = valSplit[0].Trim();
		var _valStr = valSplit[1].Trim();		
		// Parsed as hex digits without a 0x prefix. For example, "0023 : 3F" gives address 0x23
		// and value 63.
		ushort Address = UInt16.Parse(_addressStr, System.Globalization.NumberStyles.HexNumber);
		uint Val = UInt32.Parse(_valStr, System.Globalization.NumberStyles.HexNumber);
		// When the connection is inactive nothing is sent; the text, the address and the value are
		// logged instead.
		if(Udp.IsActive){						
			Udp.SetAddressVals(Address, Val);
		}else{
			Debug.Log(val.Append(" => ", Address, " : ", Val));
		}
	}
}

public void WriteAll()
{
	// Order follows EntryFields, and only fields whose name starts with Address are written. The
	// strings are sent as they stand, so they hold whatever the last ValueChanged built.
	foreach(System.Reflection.FieldInfo field in EntryFields){
		// Address0000 is skipped because it carries the command flags, such as soft reset and the
		// SPI sends, and including it would fire them during a bulk write.
		if(field.Name.StartsWith("Address") && field.Name != "Address0000"){
			// The cast requires every field named Address... to be an REntryString.
			Write((REntryString)field.GetValue(this));
		}
	}
	// Profile registers are sent after the fixed ones, two per profile in list order: 0x60 and
	// 0x61, then 0x62 and 0x63, and so on.
	foreach(Module_Briririx_TR_Registers_Freq_Profile item in FreqProfiles.Items){
		Write(item.Address0);
		Write(item.Address1);
	}
}

public void SetConfiguration()
{
	// Unlike Write, nothing is logged when the connection is inactive; the call simply does
	// nothing.
	if(Udp.IsActive){
		// The target is 0xff under Broadcast and TR_ID otherwise, the same rule SetAddressString
		// uses.
		Udp.SendConfigureSystemCommand(Broadcast.v ? 0xff : TR_ID.v);
	}
}

#endregion Other Methods
}
