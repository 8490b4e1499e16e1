using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using LorriMex;
using UnityPlayer;
using Xunit;

/// <summary>
/// GSE (not a free package) through the player with --testing and no key: no project can be selected, so the tests run
/// from behind the Project tab's gate, where Materials and SNProof are not offered. The base station device is the
/// stand-in stubs/BaseStation, in this process; netsh, the browser and the FPGA programmer print to netsh.log in the
/// current folder (stubs/Netsh).
/// </summary>
public class GseTests
{
	static Player P;

	static T Start<T>(string tab) where T : RTab
	{
		P?.Pkg?.tabs.OfType<Module_Briririx>().FirstOrDefault()?.BaseStation.ResetUdp();   // the last scene's socket on port 58351
		P = Run.Start("GSE", true);
		Do("click " + tab);
		return P.Pkg.tabs.OfType<T>().First();
	}
	static void Do(params string[] commands) { foreach (string c in commands) Assert.Equal("", P.Execute(c)); }
	static void Near(double expected, double actual, double tol = 0.002) { Assert.InRange(actual, expected - Math.Abs(expected) * tol - 1e-4, expected + Math.Abs(expected) * tol + 1e-4); }
	static BaseStation.Device Device(double ft = 3) { return new BaseStation.Device(new IPEndPoint(IPAddress.Loopback, 0), ft); }
	static void Link(BaseStation.Device dev) { Do("type Eval Addr = 127.0.0.1", "type Eval Port = " + dev.Port, "type Packet Delay = 0"); }

	// The Materials tab waits for a project; its rows feed the soil layers' Material drop-down, and the GSE modules
	// decide the property columns (Opacity for BRIRIRIX, no friction angle without SNAP).
	[Fact]
	public void MaterialsWaitForAProjectAndFeedTheSoilLayerLinks()
	{
		Module_SlopeSection s = Start<Module_SlopeSection>("SlopeSection");
		Assert.False(P.Pkg.tcp.ProjectSelected);
		Assert.StartsWith("[SelectionGrid] Project | [SlopeSection] | Subsurface | BRIRIRIX | Truck | DEM | Surface\n", P.Screen());
		RMaterials m = P.Pkg.tabs.OfType<Module_Materials>().Single().Materials;
		foreach (string id in new[] { "Soft Clay", "Gravel" })
			((RMaterial)m.Materials.AppendNewRowItem(m, true)).ID.v = id;
		var clay = (RMaterial)m.Materials.Items[0];
		Assert.True(clay.Opacity.CanShow() && clay.Transiency.CanShow());
		Assert.False(clay.phi.CanShow() || clay.kN.CanShow());
		Do("click Soil Layers", "click +");
		var layer = Assert.IsType<Module_SlopeSection_SoilLayerPoints>(s.SoilLayers.Points.Items.Single());
		Assert.Equal(new[] { "Soft Clay", "Gravel" }, layer.Material.ItemNames);
	}

	// Typing a point's XY sets the segment before it (angle, L_H, L); typing a segment's L or angle moves every
	// later point with it. The section mesh joins each column's vertices, bottom to ground, to the next column's.
	[Fact]
	public void SlopePointsCascadeAndSubsurfaceRowsAdd()
	{
		Module_SlopeSection s = Start<Module_SlopeSection>("SlopeSection");
		Do("click Soil Layers", "click +", "click Slope", "click +", "click +", "click +");
		Do("type #7 = 3,4", "key Return");   // the 2nd point's XY (the 1st field is q_s Scale, 5 fields a row)
		var pts = s.ExistingSlope.Points.Items.Cast<Module_SlopeSection_ExistingSlope_Item>().ToArray();
		Near(53.13, pts[0].Angle.v); Near(3, pts[0].HLen.v); Near(5, pts[0].Len.v);
		Near(-126.87, pts[1].Angle.v); Near(5, pts[1].Len.v);
		Do("type #5 = 10", "key Return");   // the 1st segment's L: the points after it move along
		Near(6, pts[0].HLen.v); Near(6, pts[1].XY.v.x); Near(8, pts[1].XY.v.y); Near(3, pts[2].XY.v.x); Near(4, pts[2].XY.v.y);
		Do("type #3 = 0", "key Return");   // its angle: level, L = L_H
		Near(6, pts[0].Len.v); Near(0, pts[1].XY.v.y); Near(-4, pts[2].XY.v.y);
		int[] tri = s.slopeSection.triangles;   // 1 soil layer: 2 vertices a column, 100 columns
		Assert.Equal(new[] { 0, 2, 3, 0, 3, 1 }, tri.Take(6).ToArray());
		Assert.Equal(199, tri.Max());
		Do("type #12 = 10,5", "key Return");   // the 3rd point: each column's top vertex follows the ground (x = 8 at column 58)
		Assert.Equal(2.5f, s.slopeSection.vertices[2 * 58 + 1].y, 3);
		Do("click Ground Water", "click +", "click +", "type #5 = -4,3", "key Return");
		var gw = (Module_SlopeSection_GroundWater_Item)s.GroundWater.Points.Items[0];
		Near(143.13, gw.Angle.v); Near(-4, gw.HLen.v); Near(5, gw.Len.v);

		Module_Subsurface sub = P.Pkg.tabs.OfType<Module_Subsurface>().First();
		Do("click Subsurface", "click +", "click Boreholes", "click +");
		Assert.IsType<Module_Subsurface_LayerProperties>(sub.Layers.LithologySections.Items.Single());
		var hole = Assert.IsType<Module_Subsurface_BoreholeProperties>(sub.Boreholes.Boreholes.Items.Single());
		Assert.Same(sub, hole.Subsurface);
		Assert.Contains("[TextField] 50.8", P.Screen());   // the 2 in diameter, in mm
	}

	// Set Value writes the register on the base station, Get Value reads it back; the TR registers go out with
	// the TR ID (0xFF broadcast) in the address's upper byte, Write All with the frequency profiles. With the device
	// gone a read gives nothing after its wait instead of hanging.
	[Fact]
	public void RegisterWrittenToTheBaseStationReadsBack()
	{
		Module_Briririx b = Start<Module_Briririx>("BRIRIRIX");
		using (var dev = Device())
		{
			Link(dev);
			Do("click Active", "type Address = 200", "type Value = -5", "click Set Value", "type Value = 7", "click Get Value");
			Assert.Equal(0xFFFFFFFBu, dev[200]);
			Assert.Equal(-5, b.BaseStation.MezzanineAddressValue.v);
			Do("click TR Registers", "scroll 100000", "click Write All");
			Assert.Equal((50u, 8u), (dev[0x103], dev[0x105]));   // range window duration, number of profiles
			Do("scroll -100000", "click Broadcast", "click Recorder On", "click Soft Reset", "click Write 00");
			Assert.Equal((0x20u, 0x20u, 0u), (dev[0x100], dev[0x200], dev[0x103]));   // soft reset cleared the TRs; the recorder stays on
		}
		Do("click Base Station", "click Get Value");
		Assert.Equal("", b.BaseStation.MezzanineAddressValue.vStr);
	}

	// Init checks the link (3 written to address 100 reads back 3) and sets the TRs up; the run loads the 32
	// frequency-phase profiles into both TRs, TR1 transmits and TR2 records, and each IQ packet adds to its waveform:
	// profile p is the I (p even) or Q (p odd) of waveform p/2. At 3 ft and 911 MHz the phase lag is 0.7795 of a turn:
	// I = cos = 0.185, Q = sin = -0.983 of the amplitude. Stopping writes "TapeMeasure Data.txt".
	[Fact]
	public void TapeMeasureInitAndRunWriteTheProfileData()
	{
		Module_Briririx b = Start<Module_Briririx>("BRIRIRIX");
		using var dev = Device(3);
		Link(dev);
		Do("click Tape Measure", "click Active", "click Init");
		Assert.True(b.TapeMeasure.IsBaseStationOk.v);
		Assert.Equal(1u, dev[3]);   // the trigger is on
		string file = RFile.ProjectPath + "TapeMeasure Data.txt";
		if (File.Exists(file)) File.Delete(file);
		Do("type TX Power = 100", "type # Range Bins = 4", "click Run");
		for (DateTime end = DateTime.Now.AddSeconds(60); b.TapeMeasure.ScanN.v < 96 && DateTime.Now < end; ) P.Frame();
		Assert.True(b.TapeMeasure.ScanN.v >= 96);
		Assert.Equal((0x20u, 0x10u), (dev[0x200], dev[0x100]));
		Do("click Run");
		Assert.Equal((0u, 0u), (dev[0x100], dev[0x200]));
		string[] lines = File.ReadAllLines(file);
		Assert.Equal(3 + 4, lines.Length);
		Assert.Equal("Stacks\t1", lines[0].TrimEnd('\t'));
		Assert.StartsWith("911 MHz\t90 deg\t911 MHz\t270 deg\t912.4286 MHz", lines[2]);
		float[] iq = lines[3].Split('\t')[0].Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		Assert.True(iq[0] > 0 && iq[1] < 0 && -iq[1] > 3 * iq[0], lines[3]);
	}

	// The cubic layout puts TR_N (8 x 2 x 2) transceivers over TR_Sz, centred; the range finder ties step and count:
	// 3 frequencies over 911-921 MHz are 3.333 MHz apart, 450 phases split a 10 ns bin (9.832761 ft) into 0.021851 ft.
	[Fact]
	public void TrUnitsCubicGridAndRangeFinderLinks()
	{
		Module_Briririx b = Start<Module_Briririx>("BRIRIRIX");
		Do("click Layout", "click Cubic");
		RBriririxTr[] trs = b.TrUnits.Trs.Items.Cast<RBriririxTr>().ToArray();
		Assert.Equal(32, trs.Length);
		Assert.Equal((-4f, -1f, -1f), (trs[0].Location.v.x, trs[0].Location.v.y, trs[0].Location.v.z));
		Assert.Equal((4f, 1f, 1f), (trs[31].Location.v.x, trs[31].Location.v.y, trs[31].Location.v.z));
		Near(-2.857, trs[1].Location.v.x);
		Module_Briririx_RangeFinder rf = b.RangeFinder;
		Do("click Range Finder", "type #Freqs = 3");
		Near(3.333, rf.FreqStep.v);
		Do("type DFreq = 4");
		Assert.Equal(2, rf.FreqN.v); Near(5, rf.FreqStep.v);
		Do("type #Phases = 450");
		Assert.Equal(450, rf.PhaseN.v); Near(0.021851, rf.PhaseShift.w);
		Assert.EndsWith(" = 0',0.262\"", rf.PhaseShift.Description);
		Do("type Dist1 = 10", "type Dist0 = 20");   // in m: Dist_1 follows
		Near(20, rf.MaxDist.v); Near(20, rf.MinDist.v);
	}

	static string[] Log(int lines, params string[] commands)
	{
		File.Delete("netsh.log");
		Do(commands);
		for (DateTime end = DateTime.Now.AddSeconds(10); lines > 0 && !(File.Exists("netsh.log") && File.ReadAllLines("netsh.log").Length >= lines) && DateTime.Now < end; ) Thread.Sleep(20);
		return File.Exists("netsh.log") ? File.ReadAllLines("netsh.log").Select(l => l.TrimEnd()).ToArray() : new string[0];
	}

	// Setup sets the base station's neighbour entry through netsh (the static address too on a local link) only
	// for a valid address and MAC; Program FPGA writes the programmer's command file for the newest .bit file and starts
	// iMPACT; an office button sets the address and DNS, then opens the browser.
	[Fact]
	public void SetupProgramFpgaAndOfficeButtonsStartTheHostPrograms()
	{
		Start<Module_Briririx>("BRIRIRIX");
		string firmware = "C:\\Users\\dorritia\\Dropbox\\Ixrania\\BRIRIRIX\\design deliverables\\firmware\\", cmd = "C:\\Users\\dorritia\\Documents\\Ixrania\\BRIRIRIX\\xilinx.cmd";
		try
		{
			Assert.Equal(new[] { "netsh.exe interface ipv4 delete neighbors Wireless Network Connection 10.0.1.150",
				"netsh.exe interface ipv4 add neighbors Wireless Network Connection 10.0.1.150 00-0a-35-02-4B-6A" }, Log(2, "click Setup"));
			Assert.Equal(3, Log(3, "click v", "click Local", "click Setup").Length);
			Assert.Empty(Log(0, "type Eval MAC Addr = 00-0a-35", "click Setup"));
			Directory.CreateDirectory(firmware);
			File.WriteAllText(Path.Combine(firmware, "old.bit"), ""); File.SetLastWriteTimeUtc(Path.Combine(firmware, "old.bit"), DateTime.UtcNow.AddDays(-1));
			File.WriteAllText(Path.Combine(firmware, "new.bit"), "");
			Assert.Equal(new[] { "D:\\Xilinx\\13.1\\ISE_DS\\ISE\\bin\\nt64\\impact.exe" }, Log(1, "click Program FPGA"));
			string[] program = File.ReadAllText(cmd).Replace("\0", "").Split("\r\n", StringSplitOptions.RemoveEmptyEntries);   // RTextStream: UTF-16 text, 1-byte CR LF
			Assert.Equal(5, program.Length);
			Assert.Matches("^addDevice -p 2 -file .*new\\.bit$", program[2]);
			Assert.Equal("program -v -p 2", program[4]);
			Assert.Equal(new[] { "netsh.exe interface ip set address Local Area Connection dhcp", "netsh.exe interface ip set dns Local Area Connection dhcp", "IEXPLORE.EXE" },
				Log(3, "click Range Finder", "scroll 100000", "click Hampden"));
		}
		finally { if (Directory.Exists(firmware)) Directory.Delete(firmware, true); File.Delete(cmd); File.Delete("netsh.log"); }
	}
}
