using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The Rockery program through the player with --testing and no key: its licence check stays in force, so the soil
// entries stay read-only and Save, Load and Web Report are not offered; the tests run from behind the gate.
public class RockeryTests
{
	static Module_Rockery Start(out Player p)
	{
		p = Run.Start("Rockery", true);
		var rk = (Module_Rockery)p.Pkg.tabs[0];
		Idle(p, rk);
		return rk;
	}

	static bool Until(Player p, Func<bool> ok)
	{
		for (DateTime end = DateTime.Now.AddSeconds(60); !ok(); Thread.Sleep(5)) { if (DateTime.Now > end) return false; p.Frame(); }
		return true;
	}

	// Frames run until the Bishop runs on the background thread have ended and the next frame has built their meshes.
	static void Idle(Player p, Module_Rockery rk)
	{
		Assert.True(Until(p, () => !rk.Bishop.IsCalculating));
		p.Frame(2);
	}

	// The small wall, typed into the Input tab's text fields in their order: H 2, D 0.5 (so H_r 1.5), B 1.2, face 1/4,
	// backcut 1/8, no surcharge; the rest as the program starts (soil 20.6 kN/m3, phi 33, rock 23.5 kN/m3, A 0.25).
	static void SmallWall(Player p)
	{
		p.Execute("click Input");
		foreach (string t in new[] { "#1 = 2", "#3 = 0.5", "#4 = 1.2", "#7 = 4", "#8 = 8", "#9 = 0" }) p.Execute("type " + t);
	}

	// Hand calculation: psi = 90 - atan 8 = 7.125, delta = 22, mu = tan 33 = 0.6494.
	// Ka = cos²(psi+phi) / (cos²psi cos(delta-psi) [1 + sqrt(sin(phi+delta) sin phi / (cos(delta-psi) cos psi))]²) = 0.2172.
	// F_H = 0.5 * 20.6 * Ka * 2² * cos 14.875 = 8.647; its vertical part Pv = ... * sin 14.875 = 2.297.
	// X = 1.5/4 = 0.375: W = 0.375*1.5/2*23.5 + 0.825*1.5*23.5 + 1.2*0.5*23.5 = 6.609 + 29.081 + 14.1 = 49.79.
	// Sliding: Fm = 0.6494 (49.79 + 2.297) = 33.83, Fp = 0.5 * 20.6 * (tan²45 / 1.5) * 0.5² = 1.717; FS_sl = 35.54 / 8.647 = 4.11.
	// Overturning about the toe: Mo = 8.647 * 2/3 = 5.765; Mr = 6.609*0.25 + 29.081*0.7875 + 14.1*0.6
	//   + 2.297 (2/3 tan psi + 1.2) + 1.717 * 0.5/3 = 36.25; FS_ot = 6.29; e = 0.6 - 30.48/52.09 = 0.015 <= B/6.
	[Fact]
	public void InputCalcGivesTheHandCalculatedFactorsOfSafety()
	{
		Module_Rockery rk = Start(out Player p);
		SmallWall(p);
		Module_Rockery_Input w = rk.Input;
		Assert.Equal(1.5f, w.Geometry.Hr.w, 3);
		Assert.Equal(0.2172f, w.Coefficients.Ka.w, 3);
		Assert.Equal(49.79f, w.Coefficients.W.w, 2);
		Assert.Equal(4.110f, w.Safety.FSsl.w, 2);
		Assert.Equal(6.288f, w.Safety.FSot.w, 2);
		Assert.Equal(0.015f, w.Coefficients2.e.w, 3);
		// Bearing factors for phi 33 (Vesic): Nq 26.09, Nc 38.64, Ngamma 35.19; Mononobe-Okabe with Kh 0.125: Kae 0.2946.
		Assert.Equal(38.64f, w.Coefficients.Nc.w, 2);
		Assert.Equal(0.2946f, w.Coefficients2.Kae.w, 3);
		foreach (REntry e in new REntry[] { w.Coefficients.Ka, w.Safety.FSsl, w.Safety.FSot, w.Safety.FSbc, w.Safety.FSint_ot, w.Safety.FSsls, w.Coefficients2.e })
			Assert.StartsWith("[Check]", e.Description);
		Assert.Equal(Color.white, rk.WallMaterial.color);
		Assert.Contains("[TextField] 1.20", p.Screen());
	}

	[Fact]
	public void ErrorsTintTheWallRedAndWarningsYellow()
	{
		Module_Rockery rk = Start(out Player p);
		SmallWall(p);
		Module_Rockery_Input w = rk.Input;
		p.Execute("type #4 = 0.6");   // e = 0.144 > B/6 = 0.1, and FS_ot 1.65 < 2
		Assert.StartsWith("[Error]", w.Coefficients2.e.Description);
		Assert.StartsWith("[Warning]", w.Geometry.B.Description);
		Assert.StartsWith("[Error]", w.Safety.FSot.Description);
		Assert.Equal(Color.red, rk.WallMaterial.color);
		p.Execute("type #4 = 1.2");
		p.Execute("type #11 = 0.6");   // A 0.6 gives Kh 0.3: only the seismic checks fail, and they warn
		Assert.Equal(0.3f, w.Seismics.Kh.w, 4);
		Assert.StartsWith("[Warning]", w.Safety.FSsls.Description);
		Assert.StartsWith("[Check]", w.Safety.FSsl.Description);
		Assert.Equal(Color.yellow, rk.WallMaterial.color);
		p.Execute("type #8 = 2");   // backcut 1/2: psi 26.6 > delta 22, the backfill controls and Ka is not computed
		Assert.StartsWith("[Error]", w.Coefficients.Ka.Description);
		Assert.StartsWith("[Warning]", w.Geometry.BackcutRatio.Description);
		Assert.Equal(Color.red, rk.WallMaterial.color);
	}

	[Fact]
	public void BishopFindsTheMinimumCircleStaticAndSeismicWithItsColourMesh()
	{
		Module_Rockery rk = Start(out Player p);
		SmallWall(p);
		Module_Rockery_Bishop b = rk.Bishop;
		p.Execute("click Bishop");
		Idle(p, rk);
		float fs = b.FoS.w;
		Assert.InRange(fs, 1.0f, 9.9f);   // 10 means no valid circle
		Assert.StartsWith(fs < 1.3f ? "[Error]" : fs < 1.5f ? "[Warning]" : "[Check]", b.FoS.Description);
		// every trial circle passes below the wall's front top
		Assert.True(b.fs_radius.w >= b.fs_center.w.Distance(rk.Input.RockFrontTop) - 1e-3f);
		Assert.Contains("[Label] " + fs.ToString("0.00"), p.Screen());
		Mesh m = b.transform.Find("Min_fs Mesh").GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(b.SliceLines.Sum(s => s.min_Fs.Length), m.vertices.Length);
		Assert.All(m.uv, u => Assert.InRange(u.x, 0.01f, 0.99f));
		Assert.NotNull(b.transform.Find("Tetra Mesh"));
		p.Execute("click Seismic");
		Idle(p, rk);
		Assert.True(b.FoS.w < fs);   // Kh 0.125 adds a driving moment
		Assert.Contains("seismic", b.FoS.Description);
	}

	[Fact]
	public void BishopCircleGeometry()
	{
		Module_Rockery rk = Start(out Player p);
		Module_Rockery_Bishop b = rk.Bishop;
		Assert.Equal(-4f, b.GetFailureRadiusY(new V2(0, 0), 5, 3), 4);   // the lower half of the circle
		Assert.True(float.IsPositiveInfinity(b.GetFailureRadiusY(new V2(0, 0), 5, 6)));
		// a segment from inside to outside meets the circle once, and that point comes back first
		Assert.Equal(1, b.LineSegment_Circle_Intersection(new V2(0, 0), new V2(-10, 0), new V2(0, 0), 5, out V2 q1, out V2 q2));
		Assert.Equal(-5f, q1.x, 4);
		Assert.Equal(2, b.LineSegment_Circle_Intersection(new V2(-10, 3), new V2(10, 3), new V2(0, 0), 5, out q1, out q2));
		Assert.Equal(0, b.LineSegment_Circle_Intersection(new V2(-10, 6), new V2(10, 6), new V2(0, 0), 5, out q1, out q2));
		// q_s loads the road strip from RoadCorner to RoadTop: the slice across its start carries q_s on its loaded part,
		// and nothing in a later circle that ends on it short of the strip.
		p.Execute("click Bishop");
		Idle(p, rk);
		MethodInfo calc = typeof(Module_Rockery_Bishop).GetMethod("CalcSafetyFactor", BindingFlags.NonPublic | BindingFlags.Instance);
		V2 road = rk.Input.RoadCorner;
		int edge = b.SliceLines.FindLastIndex(s => s.Top.x < road.x);
		Func<float, object[]> exitAt = x => new object[] { new V2(0, 4), (float)Math.Sqrt(x * x + (4 - road.y) * (4 - road.y)), 0f, 0, 0 };
		Assert.True((bool)calc.Invoke(b, exitAt(road.x + 0.2f)));
		Assert.Equal(rk.Input.Geometry.qs.w * (b.SliceLines[edge + 1].Top.x - road.x), b.SliceLines[edge].Q, 3);
		Assert.True((bool)calc.Invoke(b, exitAt(road.x - 0.005f)));   // a circle ending on that slice short of the strip
		Assert.Equal(0, b.SliceLines[edge].Q);
	}

	// With the user interface hidden (click the module's tab), a handle is dragged with the mouse on the diagram.
	[Fact]
	public void PlotHandlesEditTheGeometry()
	{
		Module_Rockery rk = Start(out Player p);
		p.Execute("click Plot");
		p.Execute("click Rockery");
		Camera cam = p.Pkg.mainCamera.GetComponent<Camera>();
		Module_Rockery_Input_Geometry g = rk.Input.Geometry;
		float fs = rk.Input.Safety.FSsl.w;
		void Drag(string handle, float dx, float dy)
		{
			Vector3 at = rk.Plot.transform.Find(handle).position, a = cam.WorldToScreenPoint(at), z = cam.WorldToScreenPoint(at + new Vector3(dx, dy, 0));
			p.Execute($"mousedrag {a.x} {a.y} {z.x} {z.y}");
		}
		Drag("BaseSphere", 0.3f, 0);
		Assert.Equal(1.7f, g.B.w, 2);
		Assert.True(rk.Input.Safety.FSsl.w > fs);   // recalculated: a wider wall slides less
		Drag("DSphere", 0, 0.2f);
		Assert.Equal(0.5f, g.D.w, 2);
		Assert.Equal(g.H.w - g.D.w, g.Hr.w, 3);
		Assert.Equal(new Vector3(g.B.w, 0, 0), rk.Plot.transform.Find("BaseSphere").localPosition);
	}

	[Fact]
	public void ReportTextListsEveryCheckAndWebReportStaysBehindTheKey()
	{
		Module_Rockery rk = Start(out Player p);
		SmallWall(p);
		p.Execute("click Report");
		string screen = p.Screen();
		string text = rk.Report.Text.v;
		Assert.Contains("FS_sl\t[Check] Factor of safety with respect to base sliding, > 1.5, Ok\t4.1", text);
		Assert.Contains("FS_ot\t[Check] Factor of safety with respect to external overturning, > 2, Ok\t6.3", text);
		Assert.Equal(10, text.Split('\n').Count(l => l.StartsWith("FS_int^[")));
		Assert.Contains("FoS\t", text);
		Assert.Contains("[TextArea] Report\t", screen);
		Assert.DoesNotContain("Web Report", screen);
		// the web report's table cells: _ subscript, ^ superscript, {Greek} in the symbol font
		Assert.Equal("<font face=\"symbol\">g</font><sub>s</sub>", rk.Report.GetHtmlCells("{g}_s^")[0][0]);
		Assert.Equal("FS<sub>sl</sub>", rk.Report.GetHtmlCells("FS_sl\t1")[0][0]);
	}

	// A web page keeps its walls only in its Server's projects: without a key, a typed wall is gone at the next start
	// with the same data folder, and nothing was written there.
	[Fact]
	public void TypedWallIsNotKeptAcrossARestartWithoutAKey()
	{
		Start(out Player p);
		foreach (string c in new[] { "click Input", "type #1 = 3.3", "key Return", "click Plot" }) p.Execute(c);
		p = Run.Start("Rockery", true, restart: true);
		p.Execute("click Input");
		Assert.Contains("[Label] Geometry\n", p.Screen());
		Assert.Equal("[TextField] 2.7", p.Screen().Split('\n').First(l => l.StartsWith("[TextField]")));
		Assert.False(Directory.Exists(LorriMex.RFile.workPath + "Rockery") && Directory.GetFiles(LorriMex.RFile.workPath + "Rockery").Any());
	}

	// The projects over TCP, from behind the licence login by the test's own calls (Save and Load are not offered without a
	// key, and none is made): a project saved with typed values to a Server comes back over changed values, loaded while
	// a Bishop run is going.
	[Fact]
	public void ProjectSavedToTheServerLoadsBackWhileBishopRuns()
	{
		using var server = BookChatTests.Server();
		Module_Rockery rk = Start(out Player p);
		Module_Rockery_Project project = rk.Project;
		int n = 0;
		Func<Func<bool>, bool> served = ok => Until(p, () => { if (n++ % 20 == 0) server.Send("frames 5"); return ok(); });
		foreach (string c in new[] { "click Remote", "click Connect", "type Email = rock	example.org", "key Return" })
			p.Execute(c);
		Assert.True(served(() => project.IsConnected));
		SmallWall(p);
		project.ProjectCombo.v = "Wall1";
		project.SaveProject();
		Assert.True(served(() => project.WriteFileBytes_done));
		p.Execute("type #4 = 0.6");
		Assert.StartsWith("[Error]", rk.Input.Safety.FSot.Description);
		p.Execute("click Bishop");
		Assert.True(rk.Bishop.IsCalculating);
		project.LoadProject();
		Assert.True(served(() => rk.Input.Geometry.B.w == 1.2f));
		Idle(p, rk);
		Assert.Equal(4.110f, rk.Input.Safety.FSsl.w, 2);
		Assert.StartsWith("[Check]", rk.Input.Safety.FSot.Description);
		Assert.InRange(rk.Bishop.FoS.w, 1.0f, 9.9f);
		// The server goes away: the project sees its connection end at once, not at a later Checkup.
		server.Dispose();
		var gone = Stopwatch.StartNew();
		Assert.True(Until(p, () => !project.IsConnected) && gone.Elapsed.TotalSeconds < 6);
	}

	// The Server program runs here; the Rockery program runs in its own process on typed commands; mail goes to aiosmtpd.
	[Fact]
	public void ProjectConnectsToTheServerEmailsTheKeyAndStaysLockedWithoutOne()
	{
		Player s = Run.Start("Server");
		Server server = s.Pkg.tabs.OfType<Server>().First();
		Assert.True(server.Log.ServerRunning, server.Log.ServerLog.v);
		string dir = Path.Combine(Path.GetTempPath(), "rockery-" + Guid.NewGuid().ToString("N"));
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		Process mail = Process.Start("aiosmtpd", $"-n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox {dir}/mail");
		RBase.SmtpServer = "127.0.0.1:" + port;
		var info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "UnityPlayer"), "Rockery --testing --data " + dir)
			{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		Process rock = Process.Start(info);
		var output = new System.Text.StringBuilder();
		rock.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
		rock.BeginOutputReadLine();
		try
		{
			foreach (string c in new[] { "click Remote", "click Connect", "frames 5", "type Email = nobody@example.com", "key Return", "click Email Key" })
				rock.StandardInput.WriteLine(c);
			Assert.True(Until(s, () => server.Users.Users.Items.Cast<Server_Users_Item>().Any(u => u.App.v == "Rockery" && u.Email.v == "nobody@example.com" && u.Connected.v)), output.ToString());
			Assert.True(Until(s, () => Directory.Exists(dir + "/mail/new") && Directory.GetFiles(dir + "/mail/new").Select(File.ReadAllText)
				.Any(m => m.Contains("No account was found for email: nobody@example.com"))));
			foreach (string c in new[] { "type Key = 1234-5678", "key Return", "screen", "click Input", "screen", "click Report", "screen", "quit" })
				rock.StandardInput.WriteLine(c);
			Assert.True(Until(s, () => rock.HasExited));
			string o = output.ToString().Replace("\r", "");
			Assert.Contains("[Button] Disconnect\n", o);
			Assert.Contains("[Button] Purchase Key", o);
			Assert.DoesNotContain("[Button] Save", o);
			Assert.DoesNotContain("[Button] Load", o);
			Assert.DoesNotContain("Web Report", o);
			Assert.Contains("[Button] fBC, o\n[Label] 20.6\n", o);   // the soil values are labels, not text fields
		}
		finally
		{
			if (!rock.HasExited) rock.Kill();
			server.Log.StopListening();
			foreach (Server_Users_Item u in server.Users.Users.Items) u.Client?.Close();
			s.Close();
			mail.Kill();
		}
	}
}
