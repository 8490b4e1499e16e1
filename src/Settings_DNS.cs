/*
 * Provides a start-up module that waits, applies a fixed static IP setup and the two configured
 * DNS servers through REthernet, waits again, launches an external program and quits the
 * application. StartGui starts this sequence on a background thread when RunAtStartup is set. It
 * first copies SleepTime into sleepTime_s, which the thread uses for both countdowns.
 */
using System;
using System.Net;

using LorriMex;
using UnityEngine;
using System.Diagnostics;

using Debug = System.Diagnostics.Debug;
using System.Threading;

[Serializable]
[RAtt(ERAtt.Name, "StartUp", ERAtt.Description, "Tasks to perform after computer restart at boot-up to restore internet connection")]
public class Module_StartUp : RTab
{
    public Module_StartUp_Settings Settings;

    // return what module type I am
    public override ERModule ModuleType { get { return ERModule.StartUp; } }

    public override void StartGui()
    {
        // Set before base.StartGui runs, so the base start-up already sees local-file mode.
        RPackage.This.UseLocalFiles = true;

        base.StartGui();
    }
}

[Serializable]
[RAtt(ERAtt.Name, "StartUp", ERAtt.Description, "Tasks to perform after computer restart at boot-up to restore internet connection")]
public class Module_StartUp_Settings : RTab
{
    [RAtt(ERAtt.Name, "Run at startup", ERAtt.Description, "Automatically apply settings and quit on startup")]
    public REntryBool RunAtStartup;

    [RAtt(ERAtt.Name, "Sleep Time", ERAtt.Description, "Time to sleep before applying settings",
        ERAtt.Format, "0", ERAtt.Val, 30, ERAtt.Unit, "sec")]
    public REntryFloat SleepTime; // seconds

    [RAtt(ERAtt.Name, "Preferred DNS", ERAtt.Description, "Primary DNS Server", ERAtt.Val, "216.146.35.35")]
    public REntryString Preferred_DNS;

    [RAtt(ERAtt.Name, "Alternate DNS", ERAtt.Description, "Secondary DNS Server", ERAtt.Val, "216.146.36.36")]
    public REntryString Alternate_DNS;

    [RAtt(ERAtt.Name, "Run", ERAtt.Description, "apply settings")]
    public REntryMethod Method_Run;

    public void Run()
    {
        // The adapter name in each command is this prefix followed by " Connection".
        string Ethernet = "Local Area";

        // set static address
        REthernet.SetIP("interface ip set address name=\"" + Ethernet + " Connection\" static 192.168.0.50 255.255.255.0 192.168.0.1");

        string preferredDns, alternateDns;
        // Both DNS texts must parse before any DNS command is sent; if either fails, Run returns
        // with the static address already applied.
        if (!TryGetAddress(Preferred_DNS.v, out preferredDns) || !TryGetAddress(Alternate_DNS.v, out alternateDns)) { return; }

        // replace dns
        string strCommand = "interface ip set dns \"" + Ethernet + " Connection\" static " + preferredDns + "";
        // The set command replaces the DNS list with the preferred server; the two add commands
        // then append the preferred and the alternate server, in that order.
        REthernet.SetIP(strCommand);

        // add alternate dns
        strCommand = "interface ip add dns \"" + Ethernet + " Connection\" addr =  " + preferredDns + "";
        REthernet.SetIP(strCommand);

        strCommand = "interface ip add dns \"" + Ethernet + " Connection\" addr =  " + alternateDns + "";
        REthernet.SetIP(strCommand);
    }

    static bool TryGetAddress(string text, out string address)
    {
        IPAddress ip;
        // Only text that IPAddress.TryParse accepts, re-rendered by ToString, reaches a command
        // string; null text is treated as empty and fails.
        address = IPAddress.TryParse(text ?? "", out ip) ? ip.ToString() : null;
        return address != null;
    }

    public override void StartGui()
    {
        base.StartGui();

        if (RunAtStartup)
        {
            Thread thread = new Thread(Run_Thread);
            // A background thread does not keep the process alive if the application exits first.
            thread.IsBackground = true;
            thread.Priority = System.Threading.ThreadPriority.Highest;
            sleepTime_s = SleepTime;
            thread.Start();
        }
    }

    float sleepTime_s;

    void Run_Thread()
    {
        DateTime t0 = DateTime.Now;

        // Counts down once per second and posts the remaining seconds; with SleepTime 30 the first
        // status reads 29.
        while (DateTime.Now - t0 < System.TimeSpan.FromSeconds(sleepTime_s))
        {
            Thread.Sleep(1000);
            RBase.Status("Set IP in " + (sleepTime_s - (float)(DateTime.Now - t0).TotalSeconds).Round() + " seconds", 0);
        }

        Run();
        RBase.Status("", 0);

        // The same delay is used again before launching the external program.
        t0 = DateTime.Now;

        while (DateTime.Now - t0 < System.TimeSpan.FromSeconds(sleepTime_s))
        {
            Thread.Sleep(1000);
            RBase.Status("Starting Google Chrome in " + (sleepTime_s - (float)(DateTime.Now - t0).TotalSeconds).Round() + " seconds", 0);
        }

        RBase.Status("Running Google Chrome", 0);

        System.Diagnostics.Process.Start(@"C:\Program Files\Google\Chrome\Application\chrome.exe");

        RBase.Status("", 0);

        // The application quits right after the program is started, so a start-up run applies the
        // settings and exits.
        UnityEngine.Application.Quit();

    }

    public Module_StartUp StartUp { get { return ParentTab as Module_StartUp; } }
}
