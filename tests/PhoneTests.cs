using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>The phone programs run through the player, their sensors and microphone set by its commands.</summary>
public class PhoneTests
{
	/// <summary>A 44.1 kHz 16-bit mono WAV of the samples, written beside the test's work folder.</summary>
	internal static string Wav(string name, float[] x)
	{
		Directory.CreateDirectory(Run.Data);
		string path = Path.Combine(Run.Data, name);
		using (var w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF"u8); w.Write(36 + x.Length * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(x.Length * 2);
			foreach (float v in x) w.Write((short)(Math.Clamp(v, -1f, 1f) * 32767));
		}
		return path;
	}

	// Two seconds with a 10 ms click of 3 kHz at each time, in light noise.
	static float[] Clicks(params double[] times)
	{
		var r = new System.Random(1);
		float[] x = Enumerable.Range(0, 88200).Select(i => (float)(r.NextDouble() - 0.5) * 0.02f).ToArray();
		foreach (double t in times)
			for (int k = 0; k < 441; k++) x[(int)(t * 44100) + k] += (float)(0.8 * Math.Exp(-k / 88.2) * Math.Sin(2 * Math.PI * 3000 * k / 44100));
		return x;
	}

	static string Line(Player p, string label, int next = 1)
	{
		var lines = p.Screen().Split('\n').ToList();
		return lines[lines.IndexOf(label) + next];
	}
	static float Speed(Player p) => float.Parse(p.Screen().Split('\n').Last(l => l.EndsWith(" fps") || l.EndsWith(" m/s")).Split(' ')[1], CultureInfo.InvariantCulture);

	// Speed of sound in ft/s at a temperature in F.
	static double Sound(double f) => 1051 + 1.1325504 * f;
	// A shot through the player's microphone: the arrow at arrowFps over the distance chosen on the Dist tab (yd).
	static float Shot(Player p, string wav, int yd, double arrowFps)
	{
		p.Execute("mic " + Wav(wav, Clicks(0.5, 0.5 + 3 * yd / arrowFps + 3 * yd / Sound(60))));
		foreach (string c in new[] { "click Dist", "click " + yd, "click Shoot", "click Start", "frames 120" }) p.Execute(c);
		return p.Pkg.chronograph.currentArrowTime;
	}
	// The package started at 60 F with no delay, and a shot at 20 yd (60 ft).
	static Player Shoot(string package, double arrowFps)
	{
		var p = Run.Start(package);
		foreach (string c in new[] { "click Temp", "click 60", "click Shoot", "click v 2", "click 0" }) p.Execute(c);
		Shot(p, "shot.wav", 20, arrowFps);
		return p;
	}

	[Fact]
	public void CompassNeedleFollowsTheHeadingAndTheLevelFollowsGravity()
	{
		var p = Run.Start("Android_Compass");
		p.Execute("compass 90");
		p.Execute("gravity 0.5 -0.866 0");
		p.Execute("frames 100");   // the needle and the bubble are smoothed over 20 frames
		var brunton = (RCompass_Brunton)p.Pkg.tabs[0];
		Assert.Equal(270, brunton.compass_Needle.transform.localEulerAngles.y, 1);
		Assert.Equal("[TextField] 30", Line(p, "[Label] q"));
		Vector3 bubble = brunton.compass_Bubble.transform.localPosition;
		Assert.Equal(2, new Vector2(bubble.x, bubble.z).magnitude, 2);   // 0.5 g pins the bubble at radius 2
		// A phone without a compass (the player's phones have one): the needle turns on its own, against the clock.
		typeof(RCompass_Brunton).GetField("supportsCompass", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(brunton, false);
		p.Execute("frames 200");
		float a = brunton.compass_Needle.transform.localEulerAngles.y;
		p.Execute("frames 10");
		Assert.InRange(Mathf.DeltaAngle(a, brunton.compass_Needle.transform.localEulerAngles.y), -20f, -1f);
	}

	[Fact]
	public void BowSightWindSetsSpeedZoomAndVideoAndMicWritesToDebug()
	{
		var p = Run.Start("Android_BowSight");
		p.Execute("click Wind");
		p.Execute("click 20");
		p.Execute("slide Zoom = 2");
		var wind = p.Pkg.tabs.OfType<RBowSight_Wind>().First();
		Assert.Equal(20, wind.WindSpeed.v);
		Assert.Equal(-15, Mathf.DeltaAngle(0, wind.Sock.transform.localEulerAngles.z), 1);
		Material back = wind.BackPlane.GetComponent<Renderer>().material;
		Assert.Equal(0.5f, back.mainTextureScale.x, 3);
		var video = back.mainTexture as WebCamTexture;
		Assert.True(video.isPlaying);
		Assert.Equal("Back Camera", video.deviceName);
		p.Execute("click Mic");
		p.Execute("click Sight");
		Assert.False(video.isPlaying);
		p.Execute("click Debug");
		Assert.Equal("[Label] DebugN = 1 (0, 44100)", Line(p, "[Button] Clear"));
		p.Execute("click Clear");
		Assert.Equal("", p.Pkg.tabs.OfType<RDebug>().First().Text.v);
	}

	[Fact]
	public void ChronographGivesTheSpeedThatDistanceAndSoundImplyAndRecalcFollowsTheTemperature()
	{
		var p = Shoot("Android_Chronograph_Pro", 300);
		float v60 = Speed(p);
		Assert.InRange(v60, 297, 303);
		// The heard interval stays; at 100 F sound returns sooner, so the flight took longer.
		double heard = 60 / v60 + 60 / Sound(60);
		p.Execute("click Temp");
		p.Execute("click 100");
		p.Execute("click Shoot");
		p.Execute("click Recalc");
		Assert.Equal(60 / (heard - 60 / Sound(100)), Speed(p), 0);
		p.Execute("click Replay");
		Assert.True(p.Pkg.GetComponent<AudioSource>().isPlaying);
		foreach (string c in new[] { "click Wind", "click 10", "click Dist", "click 40", "click Shoot", "click v", "click SI" }) p.Execute(c);
		Assert.Equal(60 / (heard - 60 / Sound(100)) * 0.3048, Speed(p), 0);
		// 10 mph is 16 kph and 40 yd 37 m, to the nearest 5 kph and 10 m; back in US they are 10 mph and 40 yd again.
		var chrono = p.Pkg.chronograph;
		Assert.Equal((15f, 40f), (chrono.wind.WindSpeed.v, chrono.distance.Distance.v));
		p.Execute("click v");
		p.Execute("click US");
		Assert.Equal((10f, 40f), (chrono.wind.WindSpeed.v, chrono.distance.Distance.v));
		// With no delay the start chirp sounds at once, at the 20% the countdown asks for; the shot replays at full volume.
		var audio = p.Pkg.GetComponent<AudioSource>();
		p.Execute("click Start");
		Assert.Equal(("Chirp", 0.2f), (audio.clip.name, audio.volume));
		// The streamed chirp clip of 4410 samples, read as Unity does: blocks of 1024 until its length is covered.
		var read = (Action<float[]>)Delegate.CreateDelegate(typeof(Action<float[]>), p.Pkg, "OnAudioRead");
		for (int i = 0; i < 5; i++) read(new float[1024]);
		p.Execute("frames 120");
		Assert.Equal(1f, audio.volume);
	}

	[Fact]
	public void AdvancedSettingsShowTheArrowsWhoseSpeedsAreLookedUpInTheShownUnit()
	{
		var p = Shoot("Android_Chronograph_Pro", 300);
		var c = p.Pkg.chronograph;
		var lines = p.Screen().Split('\n').ToList();
		p.Execute("click #" + (lines.IndexOf("[Toggle  ]") + 1));   // Advanced Settings, as a user ticks it
		Assert.Contains("| Arrows", p.Screen());
		p.Execute("click Arrows");
		p.Execute("click +");
		p.Execute("type #2 = 400");
		p.Execute("click Shoot");
		p.Execute("click Save");
		float t1 = c.currentArrowTime;
		float t2 = Shot(p, "shot40.wav", 40, 250);
		p.Execute("click Save");
		p.Execute("click Arrows");
		p.Execute("click A-1");
		p.Execute("click Speeds");
		var speeds = ((RChronograph_Arrow_Item)c.arrowTab.tabs[1]).ArrowSpeeds;
		Assert.Equal(2, speeds.ArrowItem.ArrowShots.Shots.Length);
		// The 20 yd row: the slope from the start to the 40 yd shot (ft/s); the 40 yd row: between the two shots.
		Assert.Equal(20, speeds.Speed(1).Distance.v);
		Assert.Equal(120 / t2, speeds.Speed(1).Velocity.v, 0);
		Assert.Equal(60 / (t2 - t1), speeds.Speed(3).Velocity.v, 0);
		Assert.Equal(400 * Math.Pow(120 / t2, 2) / 450240, speeds.Speed(1).KE.v, 0);   // 400 gr at v ft/s: 400 v^2 / 450240 ft-lbf
	}

	[Fact]
	public void FreeChronographRefusesASecondShotWithin24Hours()
	{
		var p = Shoot("Android_Chronograph_Free", 300);
		Assert.InRange(Speed(p), 297, 303);
		Assert.StartsWith("[Label] Free version - next shot in 23:59", Line(p, "[Toggle  ]"));
		p.Execute("mic " + Wav("shot2.wav", Clicks(0.5, 0.75)));
		p.Execute("click Start");
		p.Execute("frames 120");
		Assert.InRange(Speed(p), 297, 303);
		Assert.Equal("   Start   ", p.Pkg.chronograph.actions.Method_Collect.Name);
		// A restart with the same data keeps the shot's time and speed: still no second shot.
		p = Run.Start("Android_Chronograph_Free", restart: true);
		p.Execute("click Shoot");
		Assert.StartsWith("[Label] Free version - next shot in 23:59", Line(p, "[Toggle  ]"));
		Assert.InRange(Speed(p), 297, 303);
		p.Execute("mic " + Wav("shot2.wav", Clicks(0.5, 0.75)));
		p.Execute("click Start");
		p.Execute("frames 120");
		Assert.InRange(Speed(p), 297, 303);
	}

	[Fact]
	public void Android01ShowsTheDeviceSensorsAndDrivesItsOutputs()
	{
		var p = Run.Start("Android_01");
		Assert.Equal("[Label] " + SystemInfo.deviceModel, Line(p, "[Button] Mem, MB"));
		p.Execute("click Acc");
		p.Execute("accel 0 0 -21000");
		Assert.Equal("[Label] 1.0", Line(p, "[Label] Events"));
		p.Execute("click Gyro");
		p.Execute("gravity 0 -1 0");
		Assert.Equal("[Label] 0.00,-180.00,0.00", Line(p, "[Label] down"));
		p.Execute("click Proximity");
		p.Execute("location 47.6 -122.3 50");
		Assert.Equal("[Label] 47.600000", Line(p, "[Label] latitude"));
		p.Execute("click Vibrate");
		int n = Handheld.Vibrations;
		p.Execute("click Test");
		Assert.Equal(n + 1, Handheld.Vibrations);
		p.Execute("click Video");
		p.Execute("click Test");
		Assert.Equal("[Label] Back Camera", Line(p, "[Label] Camera"));
	}

	[Fact]
	public void MicCollectRecordsTheWavAndItsSpectrumPeaksAtTheTone()
	{
		var p = Run.Start("Android_01");
		p.Execute("mic " + Wav("tone.wav", Enumerable.Range(0, 88200).Select(i => 0.5f * Mathf.Sin(2 * Mathf.PI * 1000 * i / 44100f)).ToArray()));
		p.Execute("click Mic");
		p.Execute("click Collect");
		p.Execute("frames 120");
		RMic mic = p.Pkg.tabs.OfType<RMic>().First();
		Assert.Equal(0.5f * Mathf.Sin(2 * Mathf.PI * 1000 * 100 / 44100f), mic.samples[100], 3);
		// realft bins are 44100 / 65536 Hz apart.
		int peak = Array.IndexOf(mic.ft_amp, mic.ft_amp.Max());
		Assert.Equal(1000 * 65536 / 44100, peak);
		p.Execute("click Play");
		Assert.True(mic.Settings.GetComponent<AudioSource>().isPlaying);
	}
}
