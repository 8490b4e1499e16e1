using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>The Signal program through the player: generate, transform, copy, paste, play; the annealing tour.</summary>
public class SignalTests
{
	static Player Generate(string type, params string[] before)
	{
		var p = Run.Start("Signal");
		foreach (string c in before) p.Execute(c);
		p.Execute("click v");
		p.Execute("click " + type);
		p.Execute("click Generate 2");   // the first "Generate" is the row's caption
		return p;
	}
	static float[] Copied(Player p, string tab, int column = 0)
	{
		p.Execute("click " + tab);
		p.Execute("click Copy Samples");
		return p.Execute("clipboard").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(l => float.Parse(l.Split('\t')[column], CultureInfo.InvariantCulture)).ToArray();
	}

	[Fact]
	public void CosOfOnePeriodPeaksAtBinOneAtOneOverTheDuration()
	{
		var p = Generate("Cos", "type SmpN = 64");
		float[] amp = Copied(p, "Freq-Amp");
		Assert.Equal(32, amp.Length);
		Assert.Equal(1, amp[1], 3);
		Assert.All(amp.Where((a, i) => i != 1), a => Assert.Equal(0, a, 3));
		var lines = p.Screen().Split('\n').ToList();
		Assert.Equal("[Label] 15.625", lines[lines.IndexOf("[Toggle  ] 2") + 1]);   // 1000 Smp/s over 64 samples
		foreach (string c in new[] { "click Settings", "type SmpN = 128", "key Return", "click Time-Amp", "click Freq-Amp", "click Freq-Phase" })
			p.Execute(c);   // more samples than the last Generate made
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FftOfACosWithKPeriodsHasHalfTheSamplesAtBinK()
	{
		var x = Enumerable.Range(0, 32).Select(i => new V2(Mathf.Cos(2 * Mathf.PI * 3 * i / 32), 0)).ToArray();
		x.FFT();
		for (int k = 0; k < 32; k++) Assert.Equal(k == 3 || k == 29 ? 16 : 0, x[k].ToAmpPhase().x, 3);
	}

	[Fact]
	public void ChirpSweepsAndSpreadSpreadsItsEnergyEvenly()
	{
		var p = Generate("Chirp", "click v", "click Chirp", "type #5 = 0.5");   // Amp, the fifth field
		float[] t = Copied(p, "Time-Amp");
		for (int i = 0; i < 32; i++) Assert.Equal(0.5f * Mathf.Sin(i / 4f * i / 32f * 2 * Mathf.PI), t[i], 4);
		p.Execute("click Settings");
		p.Execute("click v");
		p.Execute("click Spread");
		p.Execute("click Generate 2");
		p.Execute("frames 120");
		Assert.Equal(1, Copied(p, "Time-Amp").Max(Math.Abs), 3);
		float[] amp = Copied(p, "Freq-Amp");
		Assert.Equal(0, amp[0], 3);
		Assert.All(amp.Skip(2), a => Assert.Equal(amp[1], a, 3));
	}

	[Fact]
	public void MicRecordsTheWavAndPlayPlaysIt()
	{
		var p = Run.Start("Signal");
		// The streamed chirp clip of 4410 samples, read as Unity does: blocks of 1024 until its length is covered.
		var read = (Action<float[]>)Delegate.CreateDelegate(typeof(Action<float[]>), UnityEngine.Object.FindObjectOfType<RSignal>().Signal.settings, "OnAudioRead");
		for (int i = 0; i < 5; i++) read(new float[1024]);
		p.Execute("mic " + PhoneTests.Wav("sig.wav", Enumerable.Range(0, 44100).Select(i => i % 100 / 100f).ToArray()));
		p.Execute("click v");
		p.Execute("click Mic");
		p.Execute("click Generate 2");
		p.Execute("frames 30");
		AudioSource source = UnityEngine.Object.FindObjectOfType<RSignal>().Signal.settings.GetComponent<AudioSource>();
		float[] got = new float[200];
		source.clip.GetData(got, 0);
		Assert.Equal(0.57f, got[157], 3);
		p.Execute("click Play 2");
		Assert.True(source.isPlaying);
	}

	[Fact]
	public void PastedPairsAreSortedAndCopyGivesThemBack()
	{
		var p = Generate("Cos");
		p.Execute("click Freq-Phase");
		p.Execute("click Copy Samples");
		string copied = p.Execute("clipboard").TrimEnd('\n');
		string[] rows = copied.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal("31.250000\t90.000000", rows[1]);
		p.Execute("clipboard " + string.Join("\\n", Enumerable.Reverse(rows)).Replace("\t", "\\t"));
		p.Execute("click Paste Samples");
		p.Execute("click Copy Samples");
		Assert.Equal(copied, p.Execute("clipboard").TrimEnd('\n'));
	}

	[Fact]
	public void PasteOfTextThatIsNotNumbersStopsAtTheBadRow()
	{
		var p = Generate("Cos");
		p.Execute("click Freq-Phase");
		p.Execute("clipboard 1\\t2\\nx\\ty\\n3\\t4");
		p.Execute("click Paste Samples");   // the row for "x y" is added before its numbers fail; the tab's drawing swallows the error
		var rows = UnityEngine.Object.FindObjectOfType<RSignal_FreqPhase>().Samples.Items.Cast<RSignal_FreqPhase_Sample>().ToArray();
		Assert.Equal(2, rows.Length);
		Assert.Equal((1f, 2f), (rows[0].Freq.v, rows[0].PhaseSin.v));
	}

	[Fact]
	public void AnnealingEndsWithATourNoLongerThanTheStartAndShowsItsLengthWithItsRiverCrossings()
	{
		var p = Run.Start("Signal");
		p.Execute("click Annealing");
		p.Execute("type City # = 3");
		p.Execute("key Return");
		// Three cities have one tour: the run shows its length instead of drawing moves forever.
		Assert.True(System.Threading.Tasks.Task.Run(() => p.Execute("click Run")).Wait(20000));
		Assert.Contains("[Label] 1.65", p.Screen());
		p.Execute("type City # = 30");
		p.Execute("type River Penalty = 0.5");
		p.Execute("key Return");
		p.Execute("click Run");
		p.Execute("frames 150");
		var ts = UnityEngine.Object.FindObjectOfType<TravelingSalesman>();
		var cities = (V2[])typeof(TravelingSalesman).GetField("cities", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ts);
		var order = (int[])typeof(TravelingSalesman).GetField("iorder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ts);
		// Each edge's length, plus 0.5 where it crosses the river at x = 0.5.
		Func<Func<int, int>, float> length = at => Enumerable.Range(0, 30).Sum(i => cities[at(i)].Distance(cities[at((i + 1) % 30)]) +
			((cities[at(i)].x - 0.5f) * (cities[at((i + 1) % 30)].x - 0.5f) < 0 ? 0.5f : 0));
		// The path summed from each move's change matches the tour's own length, and beats the starting order.
		Assert.Equal(length(i => order[i]), ts.PathLength.w, 3);
		Assert.Contains("[Label] " + ts.PathLength.w.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), p.Screen());
		Assert.True(ts.PathLength.w < length(i => i));
		Assert.Equal(Enumerable.Range(0, 30), order.OrderBy(i => i));
	}
}
