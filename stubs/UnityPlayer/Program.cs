// Stand-in for the Unity player: `UnityPlayer PACKAGE [--data DIR] [--testing]` starts a package's scene and reads
// typed commands from standard input (a terminal, a pipe or a file) until quit or the end of input.
using System;

namespace UnityPlayer
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      string package = null, data = null;
      bool testing = false;
      for (int i = 0; i < args.Length; i++)
      {
        if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
        else if (args[i] == "--testing") testing = true;
        else if (package == null && !args[i].StartsWith("-")) package = args[i];
        else { package = null; break; }
      }
      if (package == null)
      {
        Console.Error.WriteLine("usage: UnityPlayer PACKAGE [--data DIR] [--testing]\ncommands:\n" + Player.Help);
        return 2;
      }
      Player player;
      try { player = Player.Start(package, data, testing); }
      catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
      bool echo = Console.IsInputRedirected;
      string line;
      while (!player.QuitRequested && (line = Console.ReadLine()) != null)
      {
        if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
        Console.Write(player.Execute(line));
      }
      player.Quit();
      return 0;
    }
  }
}
