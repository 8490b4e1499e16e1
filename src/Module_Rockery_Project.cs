/*
 * Runs the project tab of the rockery module: it checks a login key derived from the user's email,
 * holds a TCP connection to a remote server, and saves, lists, loads and deletes project files
 * there. Outgoing requests are named commands written to the shared writer w and flushed; each
 * send restamps time, so UpdateGui sends a Checkup only after ten quiet seconds. A background
 * thread reads r and just queues what arrives (users, server-requested calls, callback results,
 * changed string entries) into locked lists. UpdateGui drains one item per queue per call and
 * invokes it on the GUI thread. A project file holds a timestamp, the unit type, this tab's
 * entries and the input module's bytes, with input values stored in SI units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorriMex;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

[System.Serializable]
[RAtt(ERAtt.Name, "Project", ERAtt.Description, "Rockery Wall Project Module")]
public class Module_Rockery_Project : RTab
{

    [RAtt(ERAtt.Name, "Disclaimer", ERAtt.Val, " This program has been tested and is believed \r\nto be a reliable engineering tool. \r\nNo responsibility is assumed by the authors, \r\nSummit Peak Technologies, CYLAVIK JALNOZA, \r\nor any employees of the above for any errors, \r\nmistakes or misrepresentations that may occur \r\nfrom any use of this program.\r\nLogging in implies agreement with these terms \r\nand conditions.", ERAtt.ReadOnly)]
    public REntryString Disclaimer;

    [RAtt(ERAtt.Name, "Connect", ERAtt.Description, "Connect to server, to save and download projects", ERAtt.ShowIf, "ShowConnect", true)]
    public REntryMethod Method_Connect;
    /// <summary>
    /// Copied from RPackage.testing when the tab is built; when true, StartGui skips the automatic
    /// Connect, and Connect uses the loopback address while Remote is off.
    /// </summary>
    bool testing = RPackage.testing;
    int Port = 4545;
    public bool IsConnected;
    /// <summary>
    /// Moment of the last message sent. UpdateGui sends Checkup once more than updateTimeSpan has
    /// passed: a send at 12.0 s followed by a frame at 22.1 s triggers one, and resets time to 22.1
    /// s.
    /// </summary>
    DateTime time = DateTime.Now;
    TimeSpan updateTimeSpan = TimeSpan.FromSeconds(10);

    [RAtt(ERAtt.Name, "Email", ERAtt.Description, "Enter Email Address (case sensitive)", ERAtt.ReadOnly, "ShowLogin", false)]
    public REntryString Email;

    [RAtt(ERAtt.Description, "Enter key, then press return", ERAtt.ReadOnly, "ShowLogin", false, ERAtt.Password)]
    public REntryString Key;

    [RAtt(ERAtt.Name, "Email Key", ERAtt.Description, "If you forgot the Key, the Key will be sent to the above email address", ERAtt.ShowIf, "ShowLogin", true)]
    public REntryMethod Method_EmailKey;

    /// <summary>
    /// Toggled by ctrl-shift-F11 and ctrl-shift-F12 in UpdateGui; it reveals TestEmail and TestKey.
    /// </summary>
    public bool IsValidTestKey;

    [RAtt(ERAtt.Name, "Test Email", ERAtt.Description, "Enter Test Email Address (case sensitive)", ERAtt.ShowIf, "IsValidTestKey", true)]
    public REntryString TestEmail;

    [RAtt(ERAtt.Name, "Test Key", ERAtt.Description, "test key", ERAtt.ShowIf, "IsValidTestKey", true)]
    public REntryString TestKey;

    bool ShowUsePopups;

    [RAtt(ERAtt.Name, "Use Popups", ERAtt.Description, "Open help, guidelines, and reports in a popup window (enable popups in browser). Otherwise use current window", ERAtt.Val, true, ERAtt.ShowIf, "ShowUsePopups", true)]
    public REntryBool UsePopups;

    [RAtt(ERAtt.Name, "Purchase Key", ERAtt.Description, "Open web-page for purchasing a key corresponding to your email address (Disable pop-up blockers).", ERAtt.ShowIf, "IsValidKey", false)]
    public REntryMethod Method_PurchaseKey;

    [RAtt(ERAtt.Name, "Help", ERAtt.Description, "View Online Help (Disable pop-up blockers).")]
    public REntryMethod Method_Help;

    [RAtt(ERAtt.Name, "Rockery Guidelines", ERAtt.Description, "Open CYLAVIK Rockery Guidelines (Disable pop-up blockers).")]
    public REntryMethod Method_RockeryGuidelines;

    /// <summary>
    /// Non-null from a successful Connect until UpdateGui closes it; a non-null client while
    /// IsConnected is false is what makes UpdateGui send Disconnect and close the socket.
    /// </summary>
    TcpClient TcpServer;
    public Thread serverThread;
    /// <summary>
    /// r and w wrap the same NetworkStream. Only the listener thread reads r, while GUI-thread code
    /// writes w.
    /// </summary>
    public RLoadStream r;
    public RSaveStream w;

    [RAtt(ERAtt.Name, "Remote", ERAtt.Description, "Run on Server as opposed to testing on local pc", ERAtt.Val, true, ERAtt.ShowIf, "testing", true)]
    public REntryBool Remote;

    public Module_Rockery_Project()
    {
    }
    /// <summary>
    /// Email and Key are cleared both before and after base.StartGui, so whatever the base leaves
    /// in them is discarded; a login only comes from typing, or from the server calling SetEmail.
    /// </summary>
    public override void StartGui()
    {
        Email.v = string.Empty;
        Key.v = string.Empty;

        base.StartGui();

        Email.v = string.Empty;
        Key.v = string.Empty;

        if (!testing)
        {
            Connect();
        }
    }
    /// <summary>
    /// Null when the parent tab is not a Module_Rockery; Input, Soil and Plot chain off it and
    /// return null rather than throw.
    /// </summary>
    public Module_Rockery Rockery
    {
        get { return ParentTab as Module_Rockery; }
    }
    public Module_Rockery_Input Input 
    {
        get { return Rockery == null ? null : Rockery.Input; }
    }
    public Module_Rockery_Input_Soil Soil 
    {
        get { return Input == null ? null : Input.Soil; }
    }
    public Module_Rockery_Plot Plot 
    {
        get { return Rockery == null ? null : Rockery.Plot; }
    }
    public override void Calc() 
    {
        if (Input != null) Input.Calc();
    }
    bool ShowConnect
    {
        get { return true; }
    }
    /// <summary>
    /// Toggles on the button label: "Connect" means offline, so this opens the socket, and any
    /// other label means this call disconnects. On a connect failure the error is logged and the
    /// method returns before the label or IsConnected change, so the user can retry.
    /// </summary>
    public void Connect()
    {
        if (Method_Connect.Name == "Connect")
        {
            // Both buffers use the package-wide size, matching what RPackage.TcpBufferSize gives
            // the rest of the package.
            TcpServer = new TcpClient()
            {
                SendBufferSize = RPackage.TcpBufferSize, 
                ReceiveBufferSize = RPackage.TcpBufferSize 
            };
            try
            {
                if (testing && !Remote)
                {
                    TcpServer.Connect(IPAddress.Parse("127.0.0.1"), Port);
                    RBase.Write("TcpServer.Connect(127.0.0.1, Port);");
                }
                else
                {
                    TcpServer.Connect("evvonex.net", Port);
                    RBase.Write("TcpServer.Connect(evvonex.net, Port);");
                }
                NetworkStream stream = TcpServer.GetStream();
                r = new RLoadStream(stream);
                w = new RSaveStream(stream);
                string access = IsValidKey ? "Active" : "Demo";
                string email = Email.v;
                string package = RPackage.This.Package.ToString();
                // The first message sends two name/value pairs: the current email, which may be
                // empty at startup, and the package name under "App".
                SetParameter("Email", email, "App", package);
                serverThread = new Thread(() => { try { Listen_Thread(); } catch (Exception) { IsConnected = false; } });   // a read on the closed socket ends the thread and the connection
				// Background, so the blocked read in Listen_Thread doesn't keep the process alive.
				serverThread.IsBackground = true;
				serverThread.Priority = ThreadPriority.Highest;
                serverThread.Start();
                time = DateTime.Now;
            }
            catch (Exception e)
            {
                RBase.Write("Client Connect ", e);
                return;
            }
            Method_Connect.Name = "Disconnect";
            Method_Connect.Description = "Disconnect from server to work offline.  Please disconnect before closing browser, or browser could lock up for 30 seconds.";
            IsConnected = true;
			// Sent only after IsConnected is true, because RunMethodNoWait relies on w, which is
			// ready by this point.
			RunMethodNoWait("GetUsers");
        }
        else
        {
            Method_Connect.Name = "Connect";
            Method_Connect.Description = "Connect to server, to save and download projects";
            IsConnected = false;
        }
    }

    /// <summary>
    /// Login entries stay visible until the key is valid and the connection is up.
    /// </summary>
    bool ShowLogin
    {
        get { return !(IsValidKey && IsConnected); }
    }

    /// <summary>
    /// Asks the server to mail the key for the current email and package; nothing is done locally.
    /// </summary>
    public void EmailKey()
    {
        RunMethodNoWait("EmailKeyToUser", Email.v, RPackage.This.Package.ToString());
    }

    /// <summary>
    /// Each page opens in a popup or in the current window, as UsePopups chooses.
    /// </summary>
    public void PurchaseKey()
    {
        RPackage.OpenWebPage("http://solvazo.net/Rockery/Rockery.html", UsePopups.v);
    }

    public void Help()
    {
        RPackage.OpenWebPage("http://solvazo.net/Rockery/Rockery_Help.html", UsePopups.v);
    }

    public void RockeryGuidelines()
    {
        RPackage.OpenWebPage("http://www.jalnoza.gov/programs/techDevelopment/geotech/rockeries/documents/01_Rockery_Entire_Document.pdf", UsePopups.v);
    }

    public bool Show
    {
        get { return IsValidKey; }
    }

    public string GetAccessKey()
    {
        return GetAccessKey(Email.v);
    }

    /// <summary>
    /// The expected key is derived from the email and package name by RPackage; an empty email gets
    /// a fixed placeholder instead, so an empty login never matches a derived key.
    /// </summary>
    string GetAccessKey(string email)
    {
        if (email.IsNotEmpty())
        {
            return RPackage.GetAccessKey(email, RPackage.This.Package.ToString());
        }
        else
        {
            return "zxcv";
        }
    }

    /// <summary>
    /// Recomputed on every read, so editing Email or Key changes this at once; the ShowIf members
    /// above depend on it.
    /// </summary>
    public bool IsValidKey
    {
        get { return Key == GetAccessKey(); }
    }

    /// <summary>
    /// Email and Key edits revalidate the login, and a TestEmail edit fills TestKey with that
    /// address's derived key. A unit change converts the whole package only when save is set, then
    /// recalculates, rebuilds the GUI and resets the plot view. The base handler runs last in every
    /// case.
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (entry == Email)
        {
            CheckForValidKey(save);
        }
        else if (entry == TestEmail)
        {
            TestKey.v = TestEmail.v.IsEmpty() ? string.Empty : GetAccessKey(TestEmail.v);
        }
        else if (entry == Key)
        {
            CheckForValidKey(save);
        }
        else if (save && entry == UnitType)
        {
            if (UnitType == "US")
            {
                Pkg.ConvertToUS();
            }
            else if (UnitType == "SI")
            {
                Pkg.ConvertToSI();
            }
            Calc();
            RebuildGui = true;
            Rockery.Plot.ResetView();
        }

        base.ValueChanged(entry, prevVal, save);
    }

    /// <summary>
    /// RebuildGui is set because both entries' descriptions change. The email is pushed to the
    /// server only when save is set and a connection is up, whether or not the key is valid.
    /// </summary>
    void CheckForValidKey(bool save)
    {
        RebuildGui = true;
        if (IsValidKey)
        {
            Email.Description = "[Check] " + Email.OriginalDescription + ", Email Ok";
            Key.Description = "[Check] " + Key.OriginalDescription + ", Key Ok";
            if (Soil != null) Soil.RebuildGui = true;
            if (Plot != null) Plot.RebuildGui = true;
            Calc();
        }
        else
        {
            Email.Description = "Email:[Warning] " + Email.OriginalDescription + ", Check case, spelling, and remove trailing spaces if necessary";
            Key.Description = "Key:[Error] " + Key.OriginalDescription + ", Invalid Key";
        }

        if (save &&
            IsConnected)
        {
            SetParameter("Email", Email.v);
        }
    }

    /// <summary>
    /// Runs each GUI frame. While the tab is selected the camera rotator is off, presumably so key
    /// and mouse input go to the entries.
    /// </summary>
    public override void UpdateGui()
    {
        base.UpdateGui();
        if (IsSelected())
        {
            RPackage.This.cameraRotator.enabled = false;
        }
        // Show the test key entries with ctrl-shift-F11, hide them with ctrl-shift-F12
        if (Pkg.currentEvent != null && Pkg.currentEvent.keyCode == KeyCode.F11 && RBase.CtrlShift)
        {
            IsValidTestKey = true;
        }
        else if (Pkg.currentEvent != null && Pkg.currentEvent.keyCode == KeyCode.F12 && RBase.CtrlShift)
        {
            IsValidTestKey = false;
        }

        if (IsConnected)
        {
            // A null result means nothing was queued. Passing save as true makes a server-set
            // Email revalidate and be echoed back through SetParameter.
            REntryString entry = parametersChanged.Dequeue();
            if (entry != null)
            {
                ValueChanged(entry, null, true);
            }
            if (DateTime.Now - time > updateTimeSpan)
            {
                RunMethodNoWait("Checkup");
                time = DateTime.Now;
            }
            // Callback results from server replies. A failing callback is logged rather than
            // thrown, so the rest of this frame still runs.
            RMethod ranMethod = ranMethods.Dequeue();
            if (ranMethod != null)
            {
                if (ranMethod.method != null)
                {
                    try
                    {
                        ranMethod.method.Invoke(this, ranMethod.args.IsEmpty() ? null : ranMethod.args);
                    }
                    catch (Exception e)
                    {
                        RBase.Write("Error: methodName = ", ranMethod.methodName, ", ", e.ToString());
                    }
                }
            }
			// Calls the server asked for, already filtered by serverMethods. Void methods just
			// run; any other result is returned as a RanMethod message in the same
			// name-then-object framing the listener parses.
			RMethod runMethod = runMethods.Dequeue();
			if (runMethod != null)
			{
                if (runMethod.method != null)
                {
                    if (runMethod.method.ReturnType == typeof(void))
                    {
                        runMethod.method.Invoke(runMethod.methodClass, runMethod.args);
                    }
                    else
                    {
                        runMethod.result = runMethod.method.Invoke(runMethod.methodClass, runMethod.args);
                        w += "RanMethod";
                        w += runMethod.methodName;
                        w.obj = runMethod.result;
                        w.Flush();
                        time = DateTime.Now;
                    }
                }
			}
        }
        else if (TcpServer != null)
        {
            try
            {
                w += "Disconnect";
                w.Flush();
                time = DateTime.Now;
            }
            catch (Exception)
            {
            }
			// Blocks the GUI thread for one second between sending Disconnect and closing the
			// socket.
			Thread.Sleep(1000);
            TcpServer.Close();
            TcpServer = null;
            serverThread = null;   // the closed socket ended it (.NET has no Thread.Abort)
            Method_Connect.Name = "Connect";
            Method_Connect.Description = "Connect to server, to save and download projects";
        }
    }
    /// <summary>
    /// Connect here acts as the disconnect toggle (label back to "Connect", IsConnected false);
    /// Disconnect is then written directly, and the socket is closed by a later UpdateGui.
    /// </summary>
    public override void EndGui()
    {
        if (IsConnected)
        {
			Connect();
            w += "Disconnect";
            w.Flush();
        }
        base.EndGui();
    }
    /// <summary>
    /// Items go in name/value pairs, each pair as its own SetParameter message: ("Email", e, "App",
    /// p) sends two. A write failure marks the link down and stops the remaining pairs.
    /// </summary>
    void SetParameter(params object[] items)
    {
        for (int i = 0; i < items.Length; )
        {
            try
            {
                w += "SetParameter";
                w.obj = items[i++];
                w.obj = items[i++];
                
                w.Flush();
                time = DateTime.Now;
            }
            catch (Exception)
            {
                IsConnected = false;
                break;
            }
        }
    }
    /// <summary>
    /// Fire and forget: nothing waits for a reply, which comes back later as RanMethod. A failed
    /// write only clears IsConnected, so the next UpdateGui tears the socket down.
    /// </summary>
    public void RunMethodNoWait(string methodName, params object[] args)
    {
        try
        {
            w += "RunMethodNoWait";
            w += methodName;
            w += args;
            w.Flush();
            time = DateTime.Now;
        }
        catch (Exception)
        {
            IsConnected = false;
        }
    }
	/// <summary>
	/// Filled by the listener thread under a lock and drained by UpdateGui, one entry per frame.
	/// </summary>
	List<RMethod> ranMethods = new List<RMethod>();
	List<RMethod> runMethods = new List<RMethod>();
	// the methods the server runs here; no other method is run
	static readonly string[] serverMethods = { "SetEmail", "SetProjects", "DownloadFile_Callback", "ReadFileBytes", "WriteFileBytes", "DownloadFileBytes" };
	/// <summary>
	/// Filled by the listener as the server reports users joining or leaving.
	/// </summary>
	List<RUser> connectedUsers = new List<RUser>();
	List<RUser> disconnectedUsers = new List<RUser>();
	List<REntryString> parametersChanged = new List<REntryString>();
    /// <summary>
    /// Each message starts with a command string, and the read blocks until one arrives. An empty
    /// command ends the loop, unknown commands are ignored, and any exception ends the thread
    /// through the wrapper in Connect, which clears IsConnected.
    /// </summary>
    public void Listen_Thread()
    {
		for (string buf = (string)r; buf.IsNotEmpty(); buf = (string)r)
		{
			switch (buf)
			{
			case "UserConnected":
				RUser user = new RUser((string)r);
				lock (connectedUsers) connectedUsers.Add(user);
				break;
			case "UserDisconnected":
				user = new RUser((string)r);
				lock (disconnectedUsers) disconnectedUsers.Add(user);
				break;
			case "RunMethodNoWait":
				RMethod method = new RMethod()
				{
					methodClass = this,
					methodName = (string)r,
					args = (object[])r,
				};
				// With arguments, the method is found by the exact runtime types of the arguments.
				// Args (string, long, long, byte[]) only match a method declared with those four
				// types, and a null argument makes GetType throw.
				if (method.args.IsEmpty())
				{
					method.method = method.methodClass.GetType().GetMethod(method.methodName);
				}
				else
				{
					method.argTypes = new Type[method.args.Length];
					for (int i = 0; i < method.args.Length; i++)
					{
						method.argTypes[i] = method.args[i].GetType();
					}
					method.method = method.methodClass.GetType().GetMethod(method.methodName, method.argTypes);
				}
				// Names outside the serverMethods list are dropped here, so the server can only
				// reach those methods.
				if (serverMethods.Contains(method.methodName)) lock (runMethods) runMethods.Add(method);
				break;
			// A reply to a call made with RunMethodNoWait: the result is routed to a method named
			// after the call plus "_Callback", taking one parameter of the result's type or none
			// when the result is null. If no such method exists, the method stays null and
			// UpdateGui skips it.
			case "RanMethod":
				method = new RMethod()
				{
					methodName = (string)r,
					result = r.obj,
				};

                RBase.Write("RanMethod methodName = ", method.methodName, ", result = ", method.result);

                if (method.result == null)
                {
                    method.method = this.GetType().GetMethod(method.methodName + "_Callback");
                }
                else
                {
                    method.argTypes = new Type[]{method.result.GetType()};
                    method.method = this.GetType().GetMethod(method.methodName + "_Callback", method.argTypes);
                    method.args = new object[] { method.result };
                }
				lock (ranMethods) ranMethods.Add(method);
				break;
			// Only string entries are updated. The value is set on this thread, while the
			// ValueChanged for it runs later on the GUI thread.
			case "SetParameter":
				string name = (string)r.obj;
				REntry entry = GetEntryWithName(name);
				if (entry is REntryString)
				{
					REntryString entryS = entry as REntryString;
					entryS.v = (string)r.obj;
					lock (parametersChanged) parametersChanged.Add(entryS);
				}
				break;
			}
		}
    }
    #region Rockery Projects
    /// <summary>
    /// Hidden by ShowProjects and left out of Bytes; the project names shown to the user live in
    /// ProjectCombo.
    /// </summary>
    [RAtt(ERAtt.ShowIf, "ShowProjects", true)]
    public REntryList Projects;
    bool ShowProjects
    {
        get { return false; }
    }
    /// <summary>
    /// Called by the server: it sets the email and its derived key, so the login completes without
    /// the key being typed. It then asks for the project list, passing the user-folder part and the
    /// file-name part of a project filename built with the current combo value.
    /// </summary>
    public void SetEmail(string email)
    {
        Email.v = email;
        Key.v = GetAccessKey();
        Email.Description = "[Check] " + Email.OriginalDescription + ", Email Ok";
        Key.Description = "[Check] " + Key.OriginalDescription + ", Key Ok";
        string filename = GetProjectFilename();
        RunMethodNoWait("GetProjects", filename.BeforeLastIncluding(Email.v + "/"), filename.AfterLast("/Rockery/"));
        Calc();
    }
    /// <summary>
    /// The list always starts with an empty item, followed by each non-empty name the server sent.
    /// </summary>
    public void SetProjects(object[] projects)
    {
        ProjectCombo.Clear();
        ProjectCombo.AddItem(string.Empty, string.Empty);
        foreach (string file in projects)
        {
            if (file.IsNotEmpty())
            {
                ProjectCombo.AddItem(file, string.Empty);
            }
        }
    }
    [RAtt(ERAtt.Name, "Project", ERAtt.Description, "Select or enter project name, then load or save. Save before closing webpage.", ERAtt.ShowIf, "ShowProjectCombo", true)]
    public REntryComboString ProjectCombo;
    bool ShowProjectCombo
    {
        get { return IsConnected && IsValidKey; }
    }
    /// <summary>
    /// Root folder prefixed to every project filename sent to the server.
    /// </summary>
    string GetProjectPath()
    {
        return @"C:/inetpub/wwwroot/Rockery/Users/";
    }
    /// <summary>
    /// Layout is root + email + "/" + project + "/Rockery/Packet_Input.settings", so each project
    /// is a folder under the user's email folder.
    /// </summary>
    string GetProjectFilename()
    {
        return GetProjectPath().Append(Email.v, "/", ProjectCombo.v, "/Rockery/Packet_Input.settings");
    }
    [RAtt(ERAtt.Name, "Load", ERAtt.Description, "Load project", ERAtt.ShowIf, "ShowLoadProject", true)]
    public REntryMethod Method_LoadProject;
    bool ShowLoadProject
    {
        get { return IsConnected && IsValidKey && ProjectCombo.v.IsNotEmpty(); }
    }
    /// <summary>
    /// Only sends the request. DownloadFile_Callback, which is on the list of methods the server
    /// may call, takes the file bytes.
    /// </summary>
    public void LoadProject()
    {
        RunMethodNoWait("DownloadFile", GetProjectFilename());
    }
    /// <summary>
    /// Reads the fields in the order SaveProject writes them: time, unit index, this tab's bytes,
    /// then the input bytes. The tab block is read only for files stamped after the fixed cutoff.
    /// Null bytes leave everything unchanged.
    /// </summary>
    public override void DownloadFile_Callback(string filename, byte[] bytes)
    {
        if (bytes == null)
        {
            return;
        }
        RLoadStream stream = new RLoadStream(bytes);
        DateTime projectTime = (DateTime)stream;
        string oldUnits = UnitType;
        UnitType.v = (int)stream;
        if (projectTime > "2012/5/21 2:09:00 PM".ToDate())
        {
            Bytes = (byte[])stream;
        }
        // When the file is SI and the tab was not, the package is moved to SI before the input is
        // read, so the SI values load into an SI model.
        if (UnitType == "SI" && oldUnits != "SI")
        {
            Pkg.ConvertToSI();
            UnitType.SetValue("SI");
            Calc();
            Plot.ResetView();
        }
        // After the input bytes are applied, each input sub-tab's parent is set back to the
        // rockery tab.
        lock (Rockery.Bishop.calcLock)   // not under a running Bishop
        {
        Input.Bytes = (byte[])stream;
        Input.Geometry.ParentTab = Rockery;
        Input.Soil.ParentTab = Rockery;
        Input.Seismics.ParentTab = Rockery;
        Input.Coefficients.ParentTab = Rockery;
        Input.Coefficients2.ParentTab = Rockery;
        }
        stream.Close();
        // Input is stored in SI, so a US project is converted after loading.
        if (UnitType == "US")
        {
            Pkg.ConvertToUS();
        }
        Input.RebuildGui = true;
        Input.Calc();
        Plot.ResetView();
    }
    public void Debug(params object[] strs)
    {
        RBase.Write("Module_Rockery_Project: ", DateTime.Now.ToString("yyyy/MM/dd/ hh:mm:ss tt"), ", ".Append(strs));
    }
    /// <summary>
    /// Accumulates the chunks ReadFileBytes receives; DownloadFileBytes replaces it before each
    /// download.
    /// </summary>
    RSaveStream ReadFileBytes_stream;
    /// <summary>
    /// Starts a chunked download of the current project file and returns null at once; the data
    /// arrives through ReadFileBytes.
    /// </summary>
    public byte[] DownloadFileBytes(string filename)
    {
        byte[] bytes = null;
		ReadFileBytes_stream = new RSaveStream();
        w += "DownloadFileBytes";
        w += GetProjectFilename();
        w.Flush();
        return bytes;
    }
    /// <summary>
    /// Each chunk carries its offset and the total size. With 10000 bytes in 4096-byte chunks,
    /// offsets 0 and 4096 request the next part; after the chunk at 8192 adds 1808 bytes, fileI
    /// reaches 10000 and the file is decoded the same way as in DownloadFile_Callback.
    /// </summary>
    public void ReadFileBytes(string filename, long fileI, long fileN, byte[] bytes)
    {
        ReadFileBytes_stream.WriteBytes(bytes);
        fileI += bytes.Length;
        if (fileI < fileN)
        {
            RunMethodNoWait("ReadFileBytes", filename, fileI);
        }
        else
        {
            RLoadStream stream = new RLoadStream(ReadFileBytes_stream.Bytes);
            DateTime projectTime = (DateTime)stream;
            string oldUnits = UnitType;
            UnitType.v = (int)stream;
            if (projectTime > "2012/5/21 2:09:00 PM".ToDate())
            {
                Bytes = (byte[])stream;
            }
            if (UnitType == "SI" && oldUnits != "SI")
            {
                Pkg.ConvertToSI();
                UnitType.SetValue("SI");
                Calc();
                Plot.ResetView();
            }
            lock (Rockery.Bishop.calcLock)   // not under a running Bishop
            {
            Input.Bytes = (byte[])stream;
            Input.Geometry.ParentTab = Rockery;
            Input.Soil.ParentTab = Rockery;
            Input.Seismics.ParentTab = Rockery;
            Input.Coefficients.ParentTab = Rockery;
            Input.Coefficients2.ParentTab = Rockery;
            }
            stream.Close();
            if (UnitType == "US")
            {
                Pkg.ConvertToUS();
            }
            Input.RebuildGui = true;
            Input.Calc();
            Plot.ResetView();
        }
    }
    /// <summary>
    /// The getter writes a timestamp, then every entry except Projects, Email and Key, then a null
    /// string that ends the name-by-name loop in the setter. With no EntryFields it returns the
    /// bytes of an empty writer.
    /// </summary>
    public override byte[] Bytes
    {
        get
        {
            RSaveStream writer = new RSaveStream();
            if (EntryFields == null)
            {
                return writer.Bytes;
            }
            DateTime projectTime = DateTime.Now;
            writer += projectTime;
            foreach (FieldInfo field in EntryFields)
            {
                REntry entry = field.GetValue(this) as REntry;
                if (entry != null)
                {
                    if (entry != Projects && entry != Email && entry != Key)
                    {
                        entry.Save(field, writer);
                    }
                }
            }
            writer += (string)null;
            byte[] bytes = writer.Bytes;
            writer.Close();
            writer = null;
            return bytes;
        }
        // An empty stream changes nothing. GetEntry resolves each stored name, passing the file's
        // timestamp along. Names it can't resolve are skipped, and Email and Key are never loaded,
        // so loading a project never changes the login.
        set
        {
            RLoadStream reader = new RLoadStream(value);
            if (reader.IsEof)
            {
                return;
            }
            DateTime projectTime = (DateTime)reader;
            for (string nextField = (string)reader; nextField.IsNotEmpty(); nextField = (string)reader)
            {
                REntry entry;
                EREntryType type;
                if (GetEntry(nextField, projectTime, out entry, out type))
                {
                    if (entry != Email && entry != Key)
                    {
                        entry.Load(reader, type);
                    }
                }
            }

            reader.Close();
            reader = null;
        }
    }
    [RAtt(ERAtt.Name, "Save", ERAtt.Description, "Save current Rockery in Project", ERAtt.ShowIf, "ShowSaveProject", true)]
    public REntryMethod Method_SaveProject;
    bool ShowSaveProject
    {
        get { return IsConnected && IsValidKey && ProjectCombo.v.IsNotEmpty(); }
    }
    bool SaveProject_IsConnected;
    /// <summary>
    /// Writes fields in the order the loaders read them. For a US project the package is converted
    /// to SI only while the input bytes are taken, then converted back, recalculating and resetting
    /// the plot each time. The upload starts at offset 0.
    /// </summary>
    public void SaveProject()
    {
        RSaveStream stream = new RSaveStream();
        DateTime projectTime = DateTime.Now;
        stream += projectTime;
        stream += UnitType.v;
        stream += Bytes;
        if (UnitType == "US")
        {
            Pkg.ConvertToSI();
            Calc();
            Plot.ResetView();
            stream += Input.Bytes;
            WriteFileBytes_bytes = stream.Bytes;
            WriteFileBytes(GetProjectFilename(), 0);
            Pkg.ConvertToUS();
            Calc();
            Plot.ResetView();
        }
        else
        {
            stream += Input.Bytes;
            WriteFileBytes_bytes = stream.Bytes;
            WriteFileBytes(GetProjectFilename(), 0);
        }
    }
    /// <summary>
    /// The content passes through RSaveStream.WriteString, so the bytes sent are what that method
    /// produces rather than the raw characters; the upload itself goes through WriteFileBytes.
    /// </summary>
    public void WriteToFile(string filename, string s)
    {
		RSaveStream stream = new RSaveStream();
        stream.WriteString(s);
        WriteFileBytes_done = false;
        WriteFileBytes_bytes = stream.Bytes;
        WriteFileBytes(filename, 0);
    }
    public void WriteToFile(string filename, byte[] bytes)
    {
		RSaveStream stream = new RSaveStream();
        stream.WriteBytes(bytes);
        WriteFileBytes_done = false;
        WriteFileBytes_bytes = stream.Bytes;
        WriteFileBytes(filename, 0);
    }
    public void WriteToFile_Fast(string filename, string s)
    {
		RSaveStream stream = new RSaveStream();
        stream.WriteString(s);
		byte[] bytes = stream.Bytes;
        WriteToFile_Fast(filename, bytes);
    }
    /// <summary>
    /// Sends a SendFile header (name and size), then raw chunks straight onto the underlying
    /// stream, blocking the caller until all are written. With 10000 bytes and 4096-byte packets it
    /// sends 4096, 4096 and 1808 bytes. Write errors are not caught here.
    /// </summary>
    public void WriteToFile_Fast(string filename, byte[] bytes)
    {
        WriteFileBytes_done = false;
        int maxPacketSize = RPackage.maxPacketSize;
        long dataSize = bytes.Length;
		
        w += "SendFile";
        w += filename;
        w += dataSize;
        w.stream.Flush();
        byte[] data = new byte[maxPacketSize];
        long fileI = 0;
        while (fileI < dataSize)
        {
            int bytesToSend = dataSize - fileI < maxPacketSize ? (int)(dataSize - fileI) : maxPacketSize;
            Array.Copy(bytes, fileI, data, 0L, bytesToSend);
            w.stream.Write(data, 0, bytesToSend);
            w.stream.Flush();
            fileI += maxPacketSize;
        }
        WriteFileBytes_done = true;
    }
    /// <summary>
    /// Shared upload state: WriteFileBytes_bytes must be set before WriteFileBytes is called, and
    /// WriteFileBytes_done turns true once the offset reaches its length.
    /// </summary>
    public bool WriteFileBytes_done;
    public byte[] WriteFileBytes_bytes;
    /// <summary>
    /// Sends one chunk from fileI with the offset and total size. The name is also on
    /// serverMethods, so the server can call it here with a (string, long) pair to ask for a later
    /// chunk. With 10000 bytes and 4096-byte packets, offset 8192 sends 1808 bytes, and offset
    /// 10000 only sets the done flag.
    /// </summary>
    public void WriteFileBytes(string filename, long fileI)
    {
        byte[] bytes = WriteFileBytes_bytes;
        long fileNum = fileI;
        int maxPacketSize = RPackage.maxPacketSize;
        long fileN = bytes.Length;
        if (fileNum == fileN)
        {
            WriteFileBytes_done = true;
            return;
        }
        int bytesToSend = fileN - fileNum < maxPacketSize ? (int)(fileN - fileNum) : maxPacketSize;
        byte[] data = new byte[bytesToSend];
        Array.Copy(bytes, fileNum, data, 0L, bytesToSend);
        RunMethodNoWait("WriteFileBytes", filename, fileNum, fileN, data);
        fileNum += bytesToSend;
    }
    public override void ComboItemSelected(REntryComboString combo, int atIndex)
    {
        base.ComboItemSelected(combo, atIndex);
    }
    /// <summary>
    /// Keeps an empty first item and adds any typed name not yet listed, so a new project name
    /// becomes a selectable item.
    /// </summary>
    public override void ComboTextChanged(REntryComboString combo, string oldV, string newV)
    {
        base.ComboTextChanged(combo, oldV, newV);
        if (combo.List.itemNames == null || combo.List.itemNames.Length == 0)
        {
            combo.AddItem(string.Empty, string.Empty);
        }
        if (!combo.List.itemNames.Contains(newV))
        {
            combo.AddItem(newV, string.Empty);
        }
    }
    /// <summary>
    /// Removing a project name also asks the server to delete that project's settings file. The
    /// index is then reselected, and the method returns true in every case.
    /// </summary>
    public override bool ComboRemoveItem(REntryComboString combo, int atIndex)
    {
        if (combo == ProjectCombo)
        {
            string filename = GetProjectPath().Append(Email.v, "/", combo.List.ItemNames[atIndex], "/Rockery/Packet_Input.settings");
            RunMethodNoWait("DeleteFile", filename);
        }
        base.ComboRemoveItem(combo, atIndex);
        base.ComboItemSelected(combo, atIndex);
        return true;
    }

    /// <summary>
    /// Defaults to SI, with its choices supplied by GetUnits; changing it converts the package in
    /// ValueChanged.
    /// </summary>
    [RAtt(ERAtt.Name, "Units", ERAtt.Description, "Type of units to use in project", ERAtt.Val, "SI", ERAtt.DropDownListItems, "GetUnits")]
    public REntryDropDownList UnitType;

    /// <summary>
    /// No code here reads these descriptive fields; they are plain string entries of the tab.
    /// </summary>
    [RAtt(ERAtt.Name, "Project Name", ERAtt.Description, "Name of project.")]
    public REntryString ProjectName;

    [RAtt(ERAtt.Name, "Project Number", ERAtt.Description, "")]
    public REntryString ProjectNumber;

    [RAtt(ERAtt.Name, "Company Name", ERAtt.Description, "Name of company")]
    public REntryString CompanyName;

    [RAtt(ERAtt.Name, "Location", ERAtt.Description, "Location of Project, or Roadway Station")]
    public REntryString ProjectLocation;

    [RAtt(ERAtt.Name, "Map Coordinates", ERAtt.Description, "Map Latitude, Longitude (eg. 39.700°N 105.720°W) (or Street, City, State, Zip) ")]
    public REntryString MapCoordinates;

    [RAtt(ERAtt.Name, "Designer", ERAtt.Description, "Name of person performing design.")]
    public REntryString Designer;

    [RAtt(ERAtt.Name, "Reviewer", ERAtt.Description, "Name of person performing project review.")]
    public REntryString Reviewer;

    [RAtt(ERAtt.Name, "Project Date", ERAtt.Description, "Date of project")]
    public REntryString ProjectDate;

    public string[] GetUnits()
    {
        return new string[]
		{
			"US|English units, such as ft, psi, lbm, etc.",
			"SI|Metric units, such as m, kPa, kg, etc.",
		};
    }
    #endregion Rockery Projects
}
