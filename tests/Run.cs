using System;
using System.IO;
using UnityEngine;
using UnityPlayer;

/// <summary>Starts a package through the player's own code. One work folder per test process (RFile keeps the first one),
/// and the previous scene is closed first (quitting would end the process). A package with no project keeps its tabs in
/// its folder: a start begins without them unless it is a restart.</summary>
public static class Run
{
  public static readonly string Data = Path.Combine(Path.GetTempPath(), "player-tests-" + Environment.ProcessId);
  static Player current;

  public static Player Start(string package, bool testing = false, bool restart = false)
  {
    current?.Close();
    string tabs = LorriMex.RFile.workPath + package;
    if (!restart && current != null && Directory.Exists(tabs))
      foreach (string f in Directory.GetFiles(tabs, "*.settings")) File.Delete(f);
    Engine.Errors.Clear();
    current = Player.Start(package, Data, testing);
    return current;
  }
}
