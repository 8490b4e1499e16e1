using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The Server program runs in the test process (the player's own code); a client is the SNAP_2013 program in a second
// process, or the project's own client code (RProject_Select) writing to a TcpClient. Mail goes to aiosmtpd (Debian
// python3-aiosmtpd), which stores each mail as a file.
public class ServerTests
{
	const string Version = "1.032 2016/11/30";

	static bool Until(Player p, Func<bool> ok, double seconds = 15)
	{
		for (DateTime end = DateTime.Now.AddSeconds(seconds); !ok(); Thread.Sleep(20)) { if (DateTime.Now > end) return false; p.Frame(); }
		return true;
	}

	static void WithServer(Action<Player, Server> test)
	{
		Player p = Run.Start("Server");
		Server s = p.Pkg.tabs.OfType<Server>().First();
		try { Assert.True(s.Log.ServerRunning, s.Log.ServerLog.v); test(p, s); }
		finally
		{
			s.Log.StopListening();
			foreach (Server_Users_Item u in s.Users.Users.Items) u.Client?.Close();   // its thread ends
			p.Close();
			RPackage.isFree = false;   // as a new process has it: RPackage.Start only ever sets it
		}
	}

	// When the server last heard from a client; 30 s of silence drops it.
	static readonly FieldInfo LastHeard = typeof(Server_Users_Item).GetField("time", BindingFlags.Instance | BindingFlags.NonPublic);

	static Server_Users_Item Row(Server s, string email) { return s.Users.Users.Items.Cast<Server_Users_Item>().LastOrDefault(u => u.Email.v == email); }

	// The client side of the protocol, written by the client's own code: SetParameter and RunMethodNoWait.
	static RProject_Select Client(out TcpClient c, params object[] parameters)
	{
		c = new TcpClient("127.0.0.1", 4545);
		var g = new GameObject("client");
		g.SetActive(false);
		RProject_Select sel = g.AddComponent<RProject_Select>();
		sel.w = new RSaveStream(c.GetStream());
		sel.r = new RLoadStream(c.GetStream());
		sel.SetParameter(parameters);
		return sel;
	}

	static Process Mailbox(out string dir)
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		dir = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
		Process m = Process.Start("aiosmtpd", $"-n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox {dir}");
		for (int i = 0; i < 100; i++, Thread.Sleep(100))   // until it answers
			try { using (new TcpClient("127.0.0.1", port)) break; } catch (SocketException) { }
		RBase.SmtpServer = "127.0.0.1:" + port;
		return m;
	}

	static string[] Mails(string dir) { return Directory.GetFiles(Path.Combine(dir, "new")).Select(File.ReadAllText).ToArray(); }

	// The client program (SNAP_2013 --testing) in its own process, driven by typed commands.
	sealed class ClientProgram : IDisposable
	{
		readonly Process p;
		readonly StringBuilder output = new StringBuilder();
		int n;
		public ClientProgram()
		{
			var info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "UnityPlayer"), "SNAP_2013 --testing --data " + Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N")))
				{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			p = Process.Start(info);
			p.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
			p.BeginOutputReadLine(); p.BeginErrorReadLine();
		}
		/// <summary>Runs a command in the client while the server runs frames; returns what the client printed.</summary>
		public string Do(Player server, string command)
		{
			string mark = "> #" + ++n;
			p.StandardInput.WriteLine(command); p.StandardInput.WriteLine(mark.Substring(2));
			Assert.True(Until(server, () => { lock (output) return output.ToString().Contains(mark); }, 60), "client did not answer " + command);
			lock (output) { string o = output.ToString(); int i = o.LastIndexOf("> " + command); return o.Substring(i, o.IndexOf(mark) - i); }
		}
		public void Dispose() { p.StandardInput.WriteLine("quit"); if (!p.WaitForExit(15000)) p.Kill(); }
	}

	[Fact]
	public void ServerLaunchDisconnectAndClearLog() => WithServer((p, s) =>
	{
		using (var c = new TcpClient()) c.Connect("127.0.0.1", 4545);
		Assert.True(p.Click("Log") && p.Click("Disconnect Server"));
		Assert.Throws<SocketException>(() => new TcpClient().Connect("127.0.0.1", 4545));
		Assert.True(p.Click("Launch Server"));
		using (var c = new TcpClient()) c.Connect("127.0.0.1", 4545);
		string[] log = s.Log.ServerLog.v.TrimEnd().Split('\n');
		Assert.StartsWith("Disconnected Server", log[log.Length - 2]);
		Assert.StartsWith("Launched Server", log[log.Length - 1]);
		Assert.True(p.Click("Clear"));
		Assert.Equal(string.Empty, s.Log.ServerLog.v);
	});

	[Fact]
	public void ClientProgramConnectsStaysUnlicensedForAnUnknownEmailAndDisconnects() => WithServer((p, s) =>
	{
		int rows = s.Users.Users.Length;
		using var client = new ClientProgram();
		client.Do(p, "click Remote");
		client.Do(p, "click Connect");
		Assert.True(Until(p, () => s.Users.Users.Length == rows + 1 && s.Users.User(rows).App.v == "SNAP_2013"));
		Server_Users_Item row = s.Users.User(rows);
		Assert.True(Until(p, () => row.Version.v == Version));
		Assert.True(row.Connected.v);
		Assert.Equal("127.0.0.1", row.IP.v);
		client.Do(p, "frames 5");   // the first licence answer lays out the login rows before typing
		client.Do(p, "type Email = nobody@example.com");
		Assert.True(Until(p, () => row.Email.v == "nobody@example.com"));
		string screen = string.Empty;   // the licence answer comes: no account, so no upgrade and no project list
		for (int i = 0; i < 50 && !(screen = client.Do(p, "screen").Replace("\r", "")).Contains("[Label] 0/0"); i++) client.Do(p, "frames 5");
		Assert.Contains("[Label] Demo\n[Label] 0/0\n[Label] -\n[Label] " + Version, screen);
		Assert.DoesNotContain("[Label] Project", screen);
		Assert.Equal("Demo", row.UpgradeLevel.v);
		client.Do(p, "click Disconnect");
		Assert.True(Until(p, () => !row.Connected.v));
		Assert.Contains("[Button] Connect", client.Do(p, "screen"));   // the client's thread ended and its socket closed
		// Connected again, then dropped by the server as silent: the client shows Connect at once, not at a later Checkup.
		client.Do(p, "click Connect");
		Server_Users_Item again = null;
		Assert.True(Until(p, () => (again = s.Users.Users.Items.Cast<Server_Users_Item>().LastOrDefault(u => u != row && u.Connected.v)) != null));
		Assert.True(Until(p, () => again.Version.v == Version));
		client.Do(p, "frames 5"); client.Do(p, "frames 5");   // the licence answer to the new connection comes and is taken
		LastHeard.SetValue(again, DateTime.Now.AddSeconds(-31));
		Assert.True(Until(p, () => !again.Connected.v));
		for (DateTime end = DateTime.Now.AddSeconds(6); !client.Do(p, "screen").Contains("[Button] Connect"); client.Do(p, "frames 5"))
			Assert.True(DateTime.Now < end, "the client still shows its connection");
	});

	[Fact]
	public void SilentClientIsDroppedOnceAndCheckupKeepsItConnected() => WithServer((p, s) =>
	{
		RProject_Select watcher = Client(out TcpClient wc, "Email", "watcher@example.com", "App", "SNAP_2013");
		RProject_Select quiet = Client(out TcpClient qc, "Email", "quiet@example.com", "App", "SNAP_2013");   // before a frame: neither is lost
		Assert.True(Until(p, () => Row(s, "quiet@example.com") != null && Row(s, "watcher@example.com") != null));
		watcher.RunMethodNoWait("GetUsers");   // also asks to hear of users that come and go
		Assert.True(Until(p, () => wc.Available > 0));
		Assert.Equal(("RanMethod", "GetUsers", "Demo|watcher@example.com|?|SNAP_2013|Demo|quiet@example.com|?|SNAP_2013"), ((string)watcher.r, (string)watcher.r, (string)watcher.r));
		Server_Users_Item row = Row(s, "quiet@example.com");
		LastHeard.SetValue(row, DateTime.Now.AddSeconds(-25));
		quiet.RunMethodNoWait("Checkup");
		Assert.True(Until(p, () => (DateTime)LastHeard.GetValue(row) > DateTime.Now.AddSeconds(-5)));
		p.Frame(5);
		Assert.True(row.Connected.v);
		LastHeard.SetValue(row, DateTime.Now.AddSeconds(-31));   // 31 s without a word
		p.Frame(5);
		Assert.False(row.Connected.v);
		qc.ReceiveTimeout = 5000;
		Assert.Equal(0, qc.GetStream().Read(new byte[1], 0, 1));   // the server closed the socket
		Assert.True(Until(p, () => wc.Available > 0));
		p.Frame(30);
		string tag = watcher.r, user = watcher.r;
		Assert.Equal(("UserDisconnected", "Demo|quiet@example.com|?|SNAP_2013"), (tag, user));
		Assert.Equal(0, wc.Available);   // told once, not every frame
		watcher.w += "Disconnect"; watcher.w.Flush();
		wc.Close(); qc.Close();
	});

	static void AddApp(Server s, string name, params string[] versionsAndUrls)   // as the Apps tab's + buttons and fields do
	{
		var app = (Server_Apps_List_Item)s.Apps.Apps.AppendNewRowItem(s.Apps, true);
		app.AppName.v = name;
		for (int i = 0; i < versionsAndUrls.Length; i += 2)
		{
			var v = (Server_Apps_Item)app.AppVersions.AppendNewRowItem(app, true);
			(v.AppVersion.v, v.AppUrl.v) = (versionsAndUrls[i], versionsAndUrls[i + 1]);
		}
		s.Accounts.UpdateAppList();
	}

	[Fact]
	public void AccountsPasteCopyFilterSetupAndEmail() => WithServer((p, s) =>
	{
		using Process mail = Mailbox(out string dir);
		try
		{
			AddApp(s, "SNAP_2013");
			string table = "Email\tApp\tKey\tUpgrade\tLicenses\tExpires\r\nann@example.com\tSNAP_2013\t\tStandard\t2\t2027/12/31\r\nbob@example.com\tSNAP_2013\t\tTrial\t1\t-\r\n";
			Assert.True(p.Click("Accounts"));
			p.Execute("clipboard " + table.Replace("\t", "\\t").Replace("\r\n", "\\n"));
			Assert.True(p.Click("Paste Accounts") && p.Click("Copy Accounts"));
			Assert.Equal(table, RPackage.Clipboard);
			Assert.True(p.Click("1") && p.Click("2"));   // both selected, then the filter shows bob's row only
			Assert.True(p.Click("*") && p.Click("bob@example.com"));
			Assert.Equal(new[] { false, true }, s.Accounts.Accounts.Items.Select(a => a.CanShow));
			Assert.True(p.Click("Email Key to Selected"));
			Assert.True(p.Type("Email Subject", "Your account") && p.Type("Email Body", "Hello {Email}"));
			Assert.True(p.Click("Email Message to Selected"));
			string[] mails = Mails(dir).OrderBy(m => m.Contains("Hello")).ToArray();
			Assert.Equal(2, mails.Length);
			Assert.All(mails, m => Assert.Contains("To: bob@example.com", m));
			Assert.Contains("Subject: SNAP_2013   Access Key for Trial upgrade", mails[0]);
			Assert.Contains("Subject: Your account", mails[1]);
			Assert.Contains("Hello bob@example.com", mails[1]);
			RPackage.Clipboard = "Name\tEmail\tIP\tLocation\tApp\tVersion\tStart\r\nDemo\tcarl@example.com\t127.0.0.1\t?\tSNAP_2013\t" + Version + "\t2026/12/14 - 09:00:00\r\n";
			s.Users.PasteUsers();
			Row(s, "carl@example.com").SetupAccount();
			Server_Accounts_Item carl = s.Accounts.Account(2);
			Assert.Equal(("carl@example.com", "SNAP_2013", "Standard", 1), (carl.Email.v, carl.App.GetVString(), carl.UpgradeLevel.GetVString(), carl.Licenses.v));
		}
		finally { mail.Kill(); }
	});

	[Fact]
	public void SendFileTrialAndEmailKeyToUserRunOnTheServer() => WithServer((p, s) =>
	{
		using Process mail = Mailbox(out string dir);
		try
		{
			AddApp(s, "SNAP_2013");
			RProject_Select c = Client(out TcpClient tc, "Email", "dana@example.com", "App", "SNAP_2013");
			string file = Path.Combine(RFile.ExePath, "upload-" + Guid.NewGuid().ToString("N"), "Pkg_Project.settings");   // a project in the work folder
			string outside = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"), "Pkg_Project.settings");
			byte[] bytes = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
			foreach (string f in new[] { outside, file })
			{
				c.w += "SendFile"; c.w += f; c.w += (long)bytes.Length;   // as RPackage.Upload sends a file when UseLocalFiles is off
				c.w.stream.Write(bytes, 0, bytes.Length);
			}
			c.w.Flush();
			Assert.True(Until(p, () => File.Exists(file) && File.ReadAllBytes(file).SequenceEqual(bytes)));
			Assert.False(File.Exists(outside));   // outside the server's folder: read and dropped
			c.RunMethodNoWait("SetupAccount");   // not a client's method: no account is made for her here
			c.RunMethodNoWait("RegisterForTrial", "dana@example.com", "SNAP_2013", 30);
			c.RunMethodNoWait("EmailKeyToUser", "erin@example.com", "Rockery");
			Assert.True(Until(p, () => Mails(dir).Length == 2));
			Server_Accounts_Item dana = s.Accounts.Accounts.Items.Cast<Server_Accounts_Item>().Single(a => a.Email.v == "dana@example.com");
			Assert.Equal(("Trial", DateTime.Now.AddDays(30).ToString("yyyy/MM/dd")), (dana.UpgradeLevel.GetVString(), dana.Expires.v));
			c.RunMethodNoWait("EmailKeyToUser", "dana@example.com", "SNAP_2013");
			Assert.True(Until(p, () => Mails(dir).Length == 3));
			string[] mails = Mails(dir);
			Assert.Equal(2, mails.Count(m => m.Contains("To: dana@example.com") && m.Contains("Access Key for Trial upgrade")));
			Assert.Contains(mails, m => m.Contains("To: erin@example.com") && m.Contains("No account was found"));
			c.RunMethodNoWait("DownloadFile", file);   // outside the web root the clients' projects are in: not sent
			Assert.True(Until(p, () => tc.Available > 0));
			Assert.Equal(("RunMethodNoWait", "DownloadFile_Callback"), ((string)c.r, (string)c.r));
			Assert.Empty((byte[])((object[])c.r)[1]);
			c.w += "Disconnect"; c.w.Flush(); tc.Close();
		}
		finally { mail.Kill(); }
	});

	[Fact]
	public void LicenceInfoReportsTheLatestVersionOfTheApp() => WithServer((p, s) =>
	{
		AddApp(s, "SNAP_2014", Version, "http://www.vendor.example/one", "1.040 2017/05/01", "http://www.vendor.example/two");
		RProject_Select c = Client(out TcpClient tc, "Email", "nobody@example.com", "App", "SNAP_2014", "Version", Version);
		c.RunMethodNoWait("GetLicenseUpdateInfo", Version);
		Assert.True(Until(p, () => tc.Available > 0));
		Assert.Equal(("RanMethod", "GetLicenseUpdateInfo"), ((string)c.r, (string)c.r));
		object[] info = c.r;
		Assert.Equal(new object[] { "Demo", 0, 0, "-", DateTime.Now.ToString("yyyy/MM/dd"), "1.040 2017/05/01", "http://www.vendor.example/one" }, info);
		c.w += "Disconnect"; c.w.Flush(); tc.Close();
	});

	[Fact]
	public void UnknownUpgradeLevelLeavesTheClientWithNoUpgrade()
	{
		(bool free, bool testing) = (RPackage.isFree, RPackage.testing);
		RPackage.isFree = false;   // as in a new process (an earlier free package here set it); testing: no connection at start
		Player p = Run.Start("SNAP_2013", true);
		try
		{
			RProject_Select select = p.Pkg.tcp;
			select.GetLicenseUpdateInfo_Callback("?", 0, 1, "-", DateTime.Now.ToString("yyyy/MM/dd"), "1.040 2017/05/01", "-");   // "?": an account with no level
			Assert.Equal((ERUpgrade.Demo, "1.040 2017/05/01", false), (p.Pkg.Upgrade, select.login.latestVersion.v, select.IsValidKey));
		}
		finally { p.Close(); (RPackage.isFree, RPackage.testing) = (free, testing); }
	}
}
