using System;
using System.IO;
using System.Linq;
using LorriMex;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class LorriMexTests
{
	class AttSample
	{
		[RAtt(ERAtt.CanBeNull, ERAtt.Name, "P", ERAtt.MinMax, 1, 3, ERAtt.ShowIf, "Uniform", true, ERAtt.Slider)]
		public float f;
		[RAtt(ERAtt.Name, "G", ERAtt.DontSave, ERAtt.ReadOnly, "IsDTL_Empty", true, ERAtt.MinMax, 0, 1, 10, 20, ERAtt.ShowIf, ERModule.RMS, "2-4")]
		public V2 g;
	}

	// A tab's settings file as RTab.Save writes it (version, selected tab, name/value pairs, null),
	// read back through a file the way RTab.Load and the REntry Load methods read it.
	[Fact]
	public void TabSettingsRoundTripThroughFile()
	{
		string dir = Path.Combine(Path.GetTempPath(), "lmx_" + Guid.NewGuid().ToString("N"));
		string file = Path.Combine(dir, "Pkg_Tab", "tab.dat");
		DateTime version = new DateTime(2020, 5, 21, 14, 9, 0);
		var s = new RSaveStream(file);
		s += version;
		s += 2;
		s += "H"; s += 1.5f;
		s += "Empty"; s += float.NaN;
		s += "Title"; s += "Wall ö";
		s += "On"; s += true;
		s += "XY"; s += new V2(-1.25f, 3f);
		s += "P"; s += new V3(1, 2, 3);
		s += "Pos"; s += new Vector3(4, 5, 6);
		s += "Pts"; s += new V2s(new V2(0, 1), new V2(2, 3));
		s += "Mask"; s += 0xFFFF0000u;
		s += "D"; s += 0.1;
		s += (string)null;
		s.Close();
		try {
			var b = new RLoadStream(file);
			Assert.Equal(version, (DateTime)b);
			Assert.Equal(2, (int)b);
			Assert.Equal("H", (string)b); Assert.Equal(1.5f, (float)b);
			Assert.Equal("Empty", (string)b); Assert.True(float.IsNaN((float)b));
			Assert.Equal("Title", (string)b); Assert.Equal("Wall ö", (string)b);
			Assert.Equal("On", (string)b); Assert.True((bool)b);
			Assert.Equal("XY", (string)b); V2 xy = b; Assert.Equal((-1.25f, 3f), (xy.x, xy.y));
			Assert.Equal("P", (string)b); V3 p = b; Assert.Equal((1f, 2f, 3f), (p.x, p.y, p.z));
			Assert.Equal("Pos", (string)b); Vector3 pos = b; Assert.Equal((4f, 5f, 6f), (pos.x, pos.y, pos.z));
			Assert.Equal("Pts", (string)b); V2s pts = b;
			Assert.Equal(2, pts.Count); Assert.Equal((2f, 3f), (pts[1].x, pts[1].y));
			Assert.Equal("Mask", (string)b); Assert.Equal(0xFFFF0000u, (uint)b);
			Assert.Equal("D", (string)b); Assert.Equal(0.1, (double)b);
			// The Null tag reads as an empty name, which ends RTab.Load's loop.
			Assert.Equal("", (string)b);
			Assert.True(b.IsEof);
			b.Close();
		} finally { Directory.Delete(dir, true); }
	}

	// Byte layout: one ObjTypeEnum tag, then the payload; strings are UTF-16 with a byte count.
	[Fact]
	public void TaggedBytesArraysAndBadLengths()
	{
		byte[] bs = (new RSaveStream() + 7 + "ab" + (string)null + true + new V2(1, 2)).Bytes;
		Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 2, 4, 0, 0, 0, 97, 0, 98, 0, 16, 3, 1, 22, 0, 0, 0x80, 0x3F, 0, 0, 0, 0x40 }, bs);

		// The client/server messages: an object[] whose items carry their own tags, arrays nested.
		var w = new RSaveStream();
		w.obj = new object[] { "a.dat", 3, 7L, new byte[] { 1, 2, 3 }, new string[] { "x", null } };
		var r = new RLoadStream(w.Bytes);
		object[] o = r;
		Assert.Equal("a.dat", o[0]);
		Assert.Equal(3, o[1]);
		Assert.Equal(7L, o[2]);
		Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])o[3]);
		// A string[] goes out as an object[] (array covariance), as SetProjects(object[]) expects.
		Assert.Equal(new object[] { "x", null }, (object[])o[4]);
		Assert.True(r.IsEof);
		// Typed arrays come back as their own type, each under its own tag.
		w = new RSaveStream();
		w.obj = new float[] { 1.5f };
		w.obj = new char[] { 'a' };
		w.obj = new double[] { 2.25 };
		w.obj = new bool[] { true, false };
		r = new RLoadStream(w.Bytes);
		float[] f = r; char[] ch = r; double[] d = r; bool[] b = r;
		Assert.Equal((1.5f, 'a', 2.25, false), (f[0], ch[0], d[0], b[1]));
		// RBinaryStream's Obj: an int[] or float[] goes out item by item, as an object[] does.
		System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);   // RStream's GB2312, as the player has it
		var bin = new RBinaryStream();
		bin.Obj = new object[] { new int[] { 300, -1 }, new float[] { 1.5f } };
		Assert.Equal(new object[] { new object[] { 300, -1 }, new object[] { 1.5f } }, (object[])new RBinaryStream(bin.Bytes).Obj);

		// A length prefix beyond the data is refused; a float read of a non-number gives 0.
		var bad = new RLoadStream(new byte[] { 2, 0xFF, 0xFF, 0xFF, 0x7F, 65, 0 });
		Assert.Throws<InvalidDataException>(() => { string x = bad; });
		Assert.Equal(0f, (float)new RLoadStream((new RSaveStream() + "abc").Bytes));
	}

	[Fact]
	public void MapInterpolatesBetweenSamples()
	{
		// As USnap_SnWall_Design_Model builds it: samples, then RFinalize.
		var map = new RMap();
		map.SetInput(0).WithOutput(10);
		map.SetInput(10).WithOutput(30);
		map.SetInput(20).WithOutput(20);
		map.RFinalize();
		Assert.Equal(10f, map.SetInput(0).Outputs[0], 3);
		Assert.Equal(15f, map.SetInput(2.5f).Outputs[0], 3);
		Assert.Equal(30f, map.SetInput(10).Outputs[0], 3);
		Assert.Equal(25f, map.SetInput(15).Outputs[0], 3);
		Assert.Equal(10f, map.SetInput(-5).Outputs[0], 3);

		// As USnap_Soils_Settings_Soil builds its Kpγ table: samples only, read at once.
		var kpg = new RMap();
		float[] kp = { 10.8f, 12.2f, 14.7f, 18.6f, 25f, 35f, 52f, 82f, 141f, 298f, 800f };
		for (int i = 0; i < kp.Length; i++)
			kpg.SetInput(i * 5).WithOutput(kp[i]);
		Assert.Equal(35f, kpg.SetInput(25).Outputs[0], 2);
		Assert.Equal(64f, kpg.SetInput(32).Outputs[0], 2);

		// RMapD, a surface as RLayerMapD builds it from V3s: each sample's height comes back at its own x, y.
		var surface = new RMapD();
		V3[] ps = { new V3(6, 0, 0), new V3(8, 8, 10), new V3(1, 4, 20), new V3(1, 9, 30) };
		foreach (V3 p in ps) surface.SetInputWithOutput(p);
		foreach (V3 p in ps) Assert.Equal(p.z, surface.GetOutputZ(p), 3);

		// A 2 x 2 grid resampled at index 1 of 0..2 on each axis: halfway between its cells.
		var grid = new float[,] { { 0, 0 }, { 10, 10 } };
		Assert.Equal(5f, grid.Interpolate(new V2i(1, 1), new V2i(3, 3)), 3);
	}

	[Fact]
	public void Vector3TimesEqualMultipliesInPlace()
	{
		var v = new Vector3(1, 2, 3);
		v.TimesEqual(new Vector3(2, 3, 4));
		Assert.Equal((2f, 6f, 12f), (v.x, v.y, v.z));
	}

	[Fact]
	public void PolygonCornersAndTriangles()
	{
		// A counter-clockwise L: the inner corner (1,1) is the only concave one; the ears cut off cover its area 3.
		var l = new V3s(new V3(0, 0, 0), new V3(2, 0, 0), new V3(2, 1, 0), new V3(1, 1, 0), new V3(1, 2, 0), new V3(0, 2, 0));
		Assert.Equal(new[] { true, true, true, false, true, true }, new[] { 0, 1, 2, 3, 4, 5 }.Select(i => l.IsConvexVertex(i)));
		Assert.True(l.IsConcaveVertex(3));
		l.Triangulate();
		Assert.Equal(12, l.Triangles.Count);
		Assert.Equal(3f, Enumerable.Range(0, 4).Sum(t => new V3s(l.Triangles[3 * t], l.Triangles[3 * t + 1], l.Triangles[3 * t + 2]).Area(V3.ZAxis)), 4);
	}

	[Fact]
	public void FftPeaksAtTheCosineBinAndInverts()
	{
		const int N = 16, k = 3;
		var a = new V2[N];
		for (int i = 0; i < N; i++)
			a[i] = new V2((float)Math.Cos(2 * Math.PI * k * i / N), 0);
		V2[] f = a.GetFFT();
		for (int i = 0; i < N; i++) {
			float re = i == k || i == N - k ? N / 2 : 0;
			Assert.Equal(re, f[i].x, 3);
			Assert.Equal(0f, f[i].y, 3);
		}
		f.IFFT();
		for (int i = 0; i < N; i++) {
			Assert.Equal(a[i].x, f[i].x, 4);
			Assert.Equal(0f, f[i].y, 4);
		}
		// The static filter works on a copy: a zero gain empties the result, the caller's samples stay.
		float[] signal = new float[N], kept = new float[N];
		for (int i = 0; i < N; i++)
			signal[i] = kept[i] = (float)Math.Cos(2 * Math.PI * k * i / N);
		float[] filtered = LorriMex.RWaveform.FreqFilter(signal, new[] { new V2(0, 0), new V2(100, 0) }, N);
		Assert.Equal(kept, signal);
		Assert.All(filtered, x => Assert.Equal(0f, x, 4));
	}

	[Fact]
	public void AnnealIterationSearchFindsBowlMinimumWithinBounds()
	{
		// The minimum lies inside the bounds in x and beyond the upper bound 2 in y.
		RRandom.Randomize(7);
		var search = new RAnnealIterationSearch();
		search.Search(new float[] { -1, 0 }, new float[] { 1, 2 }, 100, 1, 0.9f,
			x => 100 * ((x[0] - 0.25f) * (x[0] - 0.25f) + (2 - x[1])));
		Assert.InRange(search.BestVals[0], 0.22f, 0.28f);
		Assert.InRange(search.BestVals[1], 1.99f, 2f);
		Assert.InRange(search.BestIterationCount, 10, 500);
	}

	[Fact]
	public void SplitOnAnyCharacterAndIntRanges()
	{
		Assert.Equal(new[] { "1", "2", "3\r\n4" }, RStringExtensions.Split("1\t2 3\r\n4", "\t "));
		Assert.Equal(new[] { "1\t2 3", "", "4" }, RStringExtensions.Split("1\t2 3\r\n4", "\r\n"));
		Assert.Equal(new[] { "a", "\"b,c\"", "d" }, RStringExtensions.Split("a,\"b,c\",d", ","));
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 7 }, "1-5,7".ToInts());
		Assert.Equal(new[] { 5, 4, 3, 9 }, "5 - 3; 9".ToInts());
		Assert.Equal(new[] { -3, -2, -1 }, "-3--1".ToInts());
	}

	[Fact]
	public void AttReadsFlagsValuesAndConditions()
	{
		RAtt f = typeof(AttSample).GetField("f").Att();
		Assert.True(f.CanBeNull);
		Assert.Equal("P", f.Name);
		Assert.Equal((object)1, f.Min);
		Assert.Equal((object)3, f.Max);
		Assert.True(f.Slider);
		Assert.True(f.Save);
		Assert.True(f.CanAddItems);
		Assert.False(f.ReadOnly);
		Assert.Equal("Uniform", f.ShowIfs[0].FieldName);
		Assert.Equal((object)true, f.ShowIfs[0].FieldVal);

		RAtt g = typeof(AttSample).GetField("g").Att();
		Assert.False(g.Save);
		Assert.False(g.ReadOnly);
		Assert.Equal("IsDTL_Empty", g.ReadOnlyIfs[0].FieldName);
		Assert.Equal("0,1", g.Min);
		Assert.Equal("10,20", g.Max);
		Assert.Equal(ERModule.RMS, g.ShowIfs[0].Module);
		Assert.Equal(new[] { 2, 3, 4 }, g.ShowIfs[0].UpgradeLevels.ToInts());
	}
}
