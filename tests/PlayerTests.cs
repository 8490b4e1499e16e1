/*
 * Drives packages through Run.Start and the player's text commands, then checks the screen text.
 * One test checks that each package shows its tabs on start. Another checks that a Scale value
 * typed into a named project is found again after a fresh start. A third checks that a method
 * button fills the clipboard. Run.Start clears Engine.Errors, so the empty check covers only that
 * start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each program starts through the player as a user starts it, and shows its tabs with no exception.</summary>
public class PlayerTests
{
  /// <summary>
  /// Each row gives a package, then the strings its first screen must contain; params collects all
  /// that follow.
  /// </summary>
  [Theory]
  [InlineData("SNAP_2", "Project")]
  [InlineData("LSnap", "Project")]
  [InlineData("USnap", "Project")]
  [InlineData("SNAP_2013", "Project")]
  [InlineData("ArmorMax_Design_Tool", "Project")]
  [InlineData("SNAP3", "Project")]
  [InlineData("Server", "[Server]", "Log", "Accounts")]
  [InlineData("Signal", "[Signal] | Annealing", "Time-Amp", "Freq-Phase")]
  [InlineData("Android_Compass", "[Compass]")]
  [InlineData("Android_BowSight", "[Sight] | Info | Wind | Debug")]
  [InlineData("Android_Chronograph_Free", "[Info] | Wind | Temp | Dist | Shoot")]
  [InlineData("Android_Chronograph_Pro", "[Info] | Wind | Temp | Dist | Shoot")]
  [InlineData("Android_01", "[System] | Compass | Acc | Gyro", "Battery")]
  public void PackageStartsAndShowsItsTabs(string package, params string[] tabs)
  {
    var player = Run.Start(package);
    string screen = player.Screen();
    foreach (string tab in tabs) Assert.Contains(tab, screen);
    Assert.Empty(Engine.Errors);
  }

  [Fact]
  public void ClickingATabShowsItsEntriesAndATypedValueSurvivesARestart()
  {
    var player = Run.Start("SNAP_2");
    // A project name of its own lets the second start find this value by clicking its button.
    player.Execute("type Project = Restart1");
    player.Execute("key Return");
    Assert.Contains("SNAP", player.Screen());
    player.Execute("click SNAP");
    Assert.Contains("Surface Points", player.Screen());
    player.Execute("type Scale = 2.5");
    player.Execute("key Return");

    player = Run.Start("SNAP_2");
    player.Execute("click v");
    // The trailing newline makes the match exact; scrolling stops after 30 steps or once the
    // button shows.
    for (int i = 0; i < 30 && !player.Screen().Contains("[Button] Restart1\n"); i++) player.Execute("scroll 100");
    player.Execute("click Restart1");
    player.Execute("click SNAP");
    var lines = player.Screen().Split('\n').ToList();
    // The field directly after the Scale label holds the value, shown with two decimals.
    Assert.Equal("[TextField] 2.50", lines[lines.IndexOf("[Label] Scale") + 1]);
  }

  [Fact]
  public void ClickingAMethodButtonCallsItsMethod()
  {
    var player = Run.Start("SNAP_2");
    player.Execute("type Project = Method1");
    player.Execute("key Return");
    player.Execute("click SNAP");
    player.Execute("click Copy Points");
    Assert.Contains("-18.9", player.Execute("clipboard"));
  }
}
