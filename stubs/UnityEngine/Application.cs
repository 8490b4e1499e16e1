// Stand-in for the Unity engine: Application, Time and Debug.
using System;
using System.Linq;

namespace UnityEngine
{
  public static class Application
  {
    internal static string dataPathValue = System.IO.Path.Combine(Environment.CurrentDirectory, "Data").Replace('\\', '/');
    internal static string persistentDataPathValue = dataPathValue;
    public static string dataPath { get { return dataPathValue; } }
    public static string persistentDataPath { get { return persistentDataPathValue; } }
    // Plain settings: no platform check is available here, so nothing is certified genuine.
    public static bool genuineCheckAvailable = false;
    public static bool genuine = true;
    /// <summary>
    /// Unlike Unity, which opens the URL in the default browser or handler, this stub only prints
    /// it.
    /// </summary>
    public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    public static void ExternalEval(string script) { Console.WriteLine("ExternalEval: " + script); }
    /// <summary>
    /// Unity closes the running player here; this stub only sets Engine.QuitRequested.
    /// </summary>
    public static void Quit() { Engine.QuitRequested = true; }
  }

  public static class Time
  {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; } = Engine.FrameTime;
    public static int frameCount { get; internal set; }
    internal const float fixedDeltaTime = 0.02f;
  }

  public static class Debug
  {
    public static int LogCount, ErrorCount;
    public static void Log(object message) { LogCount++; Console.WriteLine(message); }
    public static void LogError(object message) { ErrorCount++; Engine.Errors.Add("Error: " + message); Console.WriteLine("Error: " + message); }
    public static void LogException(Exception exception) { LogException(exception, null); }
    public static void LogException(Exception exception, Object context)
    {
      ErrorCount++;
      Engine.Errors.Add(exception.ToString());
      var trace = (exception.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
      Console.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + string.Join("\n", trace).TrimEnd());
    }
  }
}
