/*
 * Drives the BookReader, Chat and StartUp packages through the in-process player with typed
 * commands, plus extra player programs started with dotnet and fed commands on standard input.
 * Until polls a condition every 20 ms and runs a step, usually frames, until the condition holds
 * or 30 s pass. ReadAloud and NetshLog delete their output file first, so only the run under test
 * can produce what they read. The chat tests start a Server child first and then advance the
 * server, the children and the local player in turn with frames commands.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using LorriMex;
using UnityEngine;
using UnityPlayer;
using Xunit;

/// <summary>BookReader, Chat and StartUp through the player; speech goes to Voice_speaker.wav in the current folder
/// (stubs/VoiceSpeaker), netsh and the browser print to netsh.log there (stubs/Netsh).</summary>
public class BookChatTests
{
  /// <summary>
  /// Several sentences, so the reader speaks it in several pieces and shows its reading statistics;
  /// the text-file test relies on this.
  /// </summary>
  const string Book = "The quick brown fox jumps over the lazy dog. It was a bright cold day in April, and the clocks were striking " +
    "thirteen. Call me Ishmael. Some years ago, never mind how long precisely, having little money in my purse, I thought I would sail about.";

  /// <summary>
  /// The condition is checked before each step, so a condition that already holds runs no step;
  /// past 30 s it throws TimeoutException with the label.
  /// </summary>
  static void Until(Func<bool> done, Action step, string what)
  {
    for (var t = Stopwatch.StartNew(); !done(); Thread.Sleep(20))
      if (t.Elapsed.TotalSeconds > 30) throw new TimeoutException(what);
      else step();
  }

  /// <summary>
  /// First throws if the package has no BookReader tab.
  /// </summary>
  static Module_BookReader_Settings BookSettings(Player p) => p.Pkg.tabs.OfType<Module_BookReader>().First().Settings;

  // Reads the text aloud to its end; returns the WAV of the last piece spoken.
  static byte[] ReadAloud(Player p)
  {
    // Removes a WAV left by an earlier read so the one returned comes from this read; deleting a
    // missing file does nothing.
    File.Delete("Voice_speaker.wav");
    p.Execute("click Reader");
    p.Execute("click Read");
    Assert.Contains("[Button] Stop", p.Screen());
    // The trailing newline matches only a line that ends right after the Read label, that is, the
    // button back at rest.
    Until(() => p.Screen().Contains("[Button] Read\n"), () => p.Frame(5), "reading");
    // The button can return before the last piece finishes speaking, so this also waits for the
    // speech itself, with no frames in between.
    Until(() => !Module_BookReader_Settings.IsSpeaking(), () => { }, "last piece");
    return File.ReadAllBytes("Voice_speaker.wav");
  }

  [Fact]
  public void BookReader_ReadSpeaksTheTextPieceByPieceWithProgressAndTimes()
  {
    var p = Run.Start("BookReader");
    p.Execute("type Text = " + Book);
    // 44 bytes is a plain WAV header, so a longer file holds samples.
    Assert.True(ReadAloud(p).Length > 44);
    Assert.Matches(@"Current Reading Duration: \d\d:\d\d:\d\d Reading Time: \S+ / \S+, \d+%, Remaining Reading Time: \S+", p.Screen());
  }

  [Fact]
  public void BookReader_ReadsTheChosenTextFileInsteadOfTheTextArea()
  {
    var p = Run.Start("BookReader");
    Directory.CreateDirectory(RFile.ProjectPath + "BookReader");
    File.WriteAllText(RFile.ProjectPath + "BookReader/book.txt", Book);
    p.Execute("click v 2");   // the Text File list
    p.Execute("click book.txt");
    Assert.Equal("book.txt", (string)BookSettings(p).TextFile);
    ReadAloud(p);
    Assert.Contains("Remaining Reading Time", p.Screen());   // the text area's one line gives no statistics
  }

  [Fact]
  public void BookReader_VoiceVolumeAndRateSettingsTakeEffectWhenReading()
  {
    byte[] ReadWith(string voice, int volume, int rate)
    {
      var p = Run.Start("BookReader");
      p.Execute("click v");   // the Voice list
      p.Execute("click " + voice);
      Assert.Equal(voice, (string)BookSettings(p).Voice);
      p.Execute("type Text = Guten Tag");
      p.Execute("type Volume = " + volume);
      p.Execute("type Rate = " + rate);
      return ReadAloud(p);
    }
    // Reads 16-bit samples from byte 44 on, past the header; a 1044-byte file gives 500 samples,
    // from index 22 up to 521.
    int Peak(byte[] wav) => Enumerable.Range(22, wav.Length / 2 - 22).Max(i => Math.Abs((int)BitConverter.ToInt16(wav, 2 * i)));
    byte[] quietSlow = ReadWith("German", 10, -10), loudFast = ReadWith("German", 100, 10);
    // Volume 100 against 10 must raise the peak more than threefold, and rate -10 against 10 must
    // make the file more than three times as long.
    Assert.True(Peak(loudFast) > 3 * Peak(quietSlow));
    Assert.True(quietSlow.Length > 3 * loudFast.Length);
    Assert.NotEqual(loudFast, ReadWith("Spanish_(Spain)", 100, 10));
  }

  [Fact]
  public void BookReader_RemoveAnnoyancesDropsBracketsQuotesAndOrdinalDigits()
  {
    var reader = Run.Start("BookReader").Pkg.tabs.OfType<Module_BookReader>().First().Reader;
    // Bracketed text, quotes, asterisks and the dash become blanks, the digits of 3rd go while 12
    // stays, and the trailing space is trimmed.
    Assert.Equal("Chapter 12   the rd man  said hi   now", reader.RemoveAnnoyances("Chapter 12 - the 3rd man [note] said \"hi\" (aside) *now* "));
  }

  // A player program in its own process, driven through its standard input.
  internal sealed class Child : IDisposable
  {
    readonly Process proc;
    readonly StringBuilder output = new StringBuilder();
    public readonly string Dir;
    public Child(string package, string name)
    {
      Dir = Path.Combine(Run.Data, name);
      // Without its old data folder the child starts with a new user's tabs.
      if (Directory.Exists(Path.Combine(Dir, "data"))) Directory.Delete(Path.Combine(Dir, "data"), true);   // a new user's tabs
      Directory.CreateDirectory(Dir);
      // The child works in Dir, so files it writes to its current folder, such as its speech WAV,
      // land there.
      var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true };
      foreach (string a in new[] { typeof(Player).Assembly.Location, package, "--data", Path.Combine(Dir, "data"), "--testing" }) psi.ArgumentList.Add(a);
      proc = Process.Start(psi);
      // Lines arrive on a reader thread, so the builder is locked here and in Output.
      proc.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      proc.BeginOutputReadLine();
    }
    public string Output { get { lock (output) return output.ToString(); } }
    /// <summary>
    /// Flushing hands the commands to the child at once rather than when the buffer fills.
    /// </summary>
    public void Send(params string[] commands) { foreach (string c in commands) proc.StandardInput.WriteLine(c); proc.StandardInput.Flush(); }
    public void Dispose()
    {
      // The pipe may already be closed if the child has exited, and that IOException is ignored.
      try { Send("quit"); } catch (IOException) { }
      if (!proc.WaitForExit(10000)) proc.Kill();
    }
  }

  static Module_Chat_Tcp Connect(Player p, string name)
  {
    p.Execute("click Remote");   // off: the chat server on this machine
    p.Execute("type Chat Name = " + name);
    p.Execute("type Email = " + name + "@example.org");
    p.Execute("click Connect");
    return p.Pkg.tabs.OfType<Module_Chat>().First().Tcp;
  }

  internal static Child Server()
  {
    var server = new Child("Server", "server");
    // The screen dump puts the launch status into Output.
    server.Send("screen");   // it listens from the start
    Until(() => server.Output.Contains("Launched Server") || server.Output.Contains("Launch Server Error"), () => { }, "server start");
    Assert.DoesNotContain("Launch Server Error", server.Output);
    return server;
  }

  [Fact]
  public void Chat_MessagesGoBothWaysBetweenTwoClientsAndAreReadAloud()
  {
    using var server = Server();
    using var alice = new Child("Chat", "alice");
    alice.Send("click Remote", "type Chat Name = alice", "type Email = alice@example.org", "click Read", "click Connect");
    Until(() => alice.Output.Contains("[Button] Disconnect"), () => { server.Send("frames 5"); alice.Send("screen"); }, "alice connected");
    // Twenty rounds of five server frames, 20 ms apart.
    for (int i = 0; i < 20; i++, Thread.Sleep(20)) server.Send("frames 5");   // the server takes her in before the next one comes
    var p = Run.Start("Chat");
    var bob = Connect(p, "bob");
    // One step advances bob's player, the server and alice by five frames each.
    Action frames = () => { p.Frame(5); server.Send("frames 5"); alice.Send("frames 5"); };
    Until(() => bob.Users.Items.Cast<Module_Chat_Tcp_User>().Any(u => u.ChatName.v == "alice"), frames, "alice in bob's user list");
    var rows = GUIRecorder.Controls.ToList();
    // GUIRecorder lists the controls of the last drawn frame; her row's box is the control just
    // before her name label.
    Vector2 box = rows[rows.FindIndex(c => c.Kind == "Label" && c.Text == "alice") - 1].Rect.center;   // her row's unlabelled Chat box
    // Start and end are the same point, a click; y is flipped from the rect's top-down GUI
    // coordinates, and Invariant keeps decimal points whatever the culture.
    p.Execute(FormattableString.Invariant($"mousedrag {box.x} {Screen.height - box.y} {box.x} {Screen.height - box.y}"));
    Assert.True(bob.Users.Items.Cast<Module_Chat_Tcp_User>().First(u => u.ChatName.v == "alice").Connect);
    p.Execute("type Text to send = Hello Alice, it is Bob.");
    p.Execute("click Send");
    Assert.Contains("bob: Hello Alice, it is Bob.", bob.ChatText.v);
    Until(() => alice.Output.Contains("bob: Hello Alice, it is Bob."), () => { frames(); alice.Send("screen"); }, "the message at alice");
    // Her WAV is written in her own folder and must hold more than a header.
    Until(() => File.Exists(Path.Combine(alice.Dir, "Voice_speaker.wav")) && new FileInfo(Path.Combine(alice.Dir, "Voice_speaker.wav")).Length > 44,
      () => alice.Send("frames 5"), "alice's speech");
    // The other way: alice ticks the Chat box of bob's row (the control before his name) and sends.
    Until(() => alice.Output.Contains("[Label] bob\n"), () => { frames(); alice.Send("screen"); }, "bob in alice's list");
    string o = alice.Output;
    // A redirected child echoes each command as "> command", so this takes the last screen dump
    // holding bob's label.
    int at = o.LastIndexOf("[Label] bob\n"), from = o.LastIndexOf("> screen\n", at) + "> screen\n".Length;
    // With two lines between the echo and bob's label, the substring splits into three parts and
    // the click goes to #2, the line just before the label.
    alice.Send("click #" + (o.Substring(from, at - from).Split('\n').Length - 1), "type Text to send = Hello Bob, it is Alice.", "click Send");
    Until(() => bob.ChatText.v.Contains("alice: Hello Bob, it is Alice."), frames, "the message at bob");
    // A client's run-method message, sent on through the server, runs only Chat here: ClearText is not run.
    string self = "bob|bob@example.org|" + bob.Users.Items.Cast<Module_Chat_Tcp_User>().First(u => u.ChatName.v == "alice").Location.v;
    foreach (object[] args in new[] { new object[] { self, "ClearText", new object[0] }, new object[] { self, "Chat", new object[] { "bob", "ping" } } })
    {
      // Each message is the two method names, then the argument array, flushed as one write.
      bob.w += "RunMethodNoWait"; bob.w += "RunClientMethod"; bob.w += args; bob.w.Flush();
    }
    Until(() => bob.ChatText.v.Contains("bob: ping"), frames, "bob's own ping");
    // The earlier message is still there, so ClearText did not run.
    Assert.Contains("alice: Hello Bob, it is Alice.", bob.ChatText.v);
    p.Execute("click Clear");
    Assert.Equal(string.Empty, bob.ChatText.v);
  }

  [Fact]
  public void Chat_TestDownloadCopiesTheServersFileToTheClient()
  {
    using var server = Server();
    // Path.Combine returns a rooted second path unchanged, so the file goes to that absolute path
    // and not under server.Dir.
    File.WriteAllText(Path.Combine(server.Dir, @"C:\Users\exampleuser\Documents\Unity - Copy\File IO Test.txt"), "file from the server");
    var p = Run.Start("Chat");
    Connect(p, "carol");
    // The client saves the download under its executable path.
    string copy = RFile.ExePath + "File IO Test.txt";
    File.Delete(copy);
    Until(() => p.Screen().Contains("[Button] Disconnect"), () => p.Frame(5), "connection");
    p.Execute("click Test Download");
    Until(() => File.Exists(copy) && new FileInfo(copy).Length > 0, () => { p.Frame(5); server.Send("frames 5"); }, "the copy");
    Assert.Equal("file from the server", File.ReadAllText(copy));
    // The server goes away: the client shows Connect at once, not at a later Checkup.
    server.Dispose();
    // The timer starts once the server is gone; Connect must return within 6 s.
    var gone = Stopwatch.StartNew();
    Until(() => p.Screen().Contains("[Button] Connect"), () => p.Frame(5), "the lost connection");
    Assert.True(gone.Elapsed.TotalSeconds < 6);
  }

  static string[] NetshLog(int lines, Action act)
  {
    File.Delete("netsh.log");
    act();
    // Waits until the log holds at least the expected count of lines, so a partly written log is
    // not read.
    Until(() => File.Exists("netsh.log") && File.ReadAllLines("netsh.log").Length >= lines, () => { }, "netsh.log");
    return File.ReadAllLines("netsh.log").Select(l => l.TrimEnd()).ToArray();
  }

  [Fact]
  public void StartUp_RunGivesNetshTheStaticAddressAndDnsCommands()
  {
    var p = Run.Start("StartUp");
    p.Execute("type Preferred DNS = 9.9.9.9");
    p.Execute("type Alternate DNS = 149.112.112.112");
    string[] log = NetshLog(4, () => p.Execute("click Run"));
    Assert.Equal(new[] {
      "netsh.exe interface ip set address name=Local Area Connection static 192.168.0.50 255.255.255.0 192.168.0.1",
      "netsh.exe interface ip set dns Local Area Connection static 9.9.9.9",
      "netsh.exe interface ip add dns Local Area Connection addr = 9.9.9.9",
      "netsh.exe interface ip add dns Local Area Connection addr = 149.112.112.112" }, log);
    p.Execute("type Alternate DNS = dns.example");
    Assert.Single(NetshLog(1, () => p.Execute("click Run")));   // a DNS entry that is no address: only the static address is set
  }

  [Fact]
  public void StartUp_AtStartupSetsTheAddressStartsTheBrowserAndQuits()
  {
    var p = Run.Start("StartUp");
    var settings = p.Pkg.tabs.OfType<Module_StartUp>().First().Settings;
    // The startup thread (its box is reset at start: REntryBool takes its attribute's value), with no sleep.
    var run = typeof(Module_StartUp_Settings).GetMethod("Run_Thread", BindingFlags.Instance | BindingFlags.NonPublic);
    string[] log = NetshLog(5, () => run.Invoke(settings, null));
    // The fifth logged line is the browser's path, after the four netsh commands.
    Assert.Equal(@"C:\Program Files\Google\Chrome\Application\chrome.exe", log[4]);
    // Run_Thread ends by asking the engine to quit.
    Assert.True(Engine.QuitRequested);
  }
}
