/*
 * Runs netsh.exe with the given argument string, without a window, and blocks until it exits.
 */
using System.Diagnostics;
using UnityEngine;
using LorriMex;

public class REthernet {
 public static void SetIP( string args ) {
	Process netsh = new Process();

	netsh.StartInfo.FileName = "netsh.exe";
	netsh.StartInfo.UseShellExecute = false;
	netsh.StartInfo.CreateNoWindow = true;
	netsh.StartInfo.Arguments = args;
	netsh.Start();
	netsh.WaitForExit();
	netsh.Dispose();
 }
}
