/*
 * Drives the project-selection tab. It holds the language, disclaimer, login and action sub-lists,
 * checks the license over a TCP link to a server, and lists, opens, archives and restores project
 * folders under the package folder beside the executable. Connect opens the socket, sends the
 * login parameters and starts a background listener. Listen_Thread only parses incoming messages
 * into the ranMethods, runMethods and parametersChanged lists, and UpdateGui handles one item of
 * each per call on the main thread, invoking methods by reflection and writing results back. A
 * project is a folder holding Pkg_Project.settings; archiving renames that file with a leading ~,
 * and restoring removes the ~.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using LorriMex;
using System.Threading;
using System.Net.Sockets;
using System.Net;


/// <summary>
/// The ShowIf entries on the fields below name properties of this class, such as ShowLanguage,
/// ShowLogin, ShowConnect and ShowProjectCombo.
/// </summary>
[RAtt(ERAtt.Name, "Select", ERAtt.Description, "Project selection", ERAtt.NameChinese, "选择", ERAtt.DescriptionChinese, "项目选择")]
[Serializable]
public class RProject_Select : RTab
{
    /// <summary>
    /// The language property reads only the first item of this list, and returns null when the list
    /// is missing or empty.
    /// </summary>
    [RAtt(ERAtt.Name, "Language 语言",ERAtt.Description, "Language 语言", ERAtt.CanAddItems, false, ERAtt.DontSave, ERAtt.ShowIf, "ShowLanguage", true)]
    public REntryList Language;
    
    /// <summary>
    /// Disclaimer reads Items without a null check, so this list must already hold an Items
    /// collection when that property is used.
    /// </summary>
    [RAtt(ERAtt.Name, " ", ERAtt.Description, "Project disclaimer", ERAtt.CanAddItems, false, ERAtt.DontSave)]
    public REntryList DisclaimerList;

    /// <summary>
    /// The login property returns the first item, or null. Most of the key and license code
    /// dereferences login directly, so this list needs an item before Connect, IsValidKey or the
    /// license callbacks run.
    /// </summary>
    [RAtt(ERAtt.Name, "Login", ERAtt.Description, "Login data", ERAtt.CanAddItems, false, ERAtt.ShowIf, "ShowLogin", true, ERAtt.DontSave)]
    public REntryList Login;

    [LorriMex.RAtt(ERAtt.Name, " ", ERAtt.Description, "Actions", ERAtt.CanAddItems, false, ERAtt.DontSave, ERAtt.HideHeaders)]
    public REntryList Actions;

    /// <summary>
    /// Its Name also records the connection state. Connect does its work only while the Name is
    /// "Connect" and then switches it to "Disconnect". With any other Name, Connect sets it back.
    /// </summary>
    [RAtt(ERAtt.Name, "Connect", ERAtt.Description, "Connect to server, to save and download projects", ERAtt.ShowIf, "ShowConnect", true)]
    [HideInInspector]
    public REntryMethod Method_Connect;
    /// <summary>
    /// Set by Ctrl+Shift+F11 and cleared by Ctrl+Shift+F12 in UpdateGui.
    /// </summary>
    [HideInInspector]
    public bool IsValidTestKey;

    [RAtt(ERAtt.Name, "Rockery Guidelines", ERAtt.Description, "Open FHWA rockery guidelines", ERAtt.ShowIf, ERModule.Rockery)]
    [HideInInspector]
    public REntryMethod Method_RockeryGuidelines;
    GameObject soilNail;

    /// <summary>
    /// Copied from RPackage.testing in the constructor. When set, StartGui skips the automatic
    /// connect and ShowConnect exposes the manual Connect row.
    /// </summary>
    bool testing;

    bool SaveEmail = true; // save email to license file

    /// <summary>
    /// A non-null client while IsConnected is false tells UpdateGui to send Disconnect and close
    /// the socket.
    /// </summary>
    TcpClient TcpServer;
    int Port = 4545;
    /// <summary>
    /// Both streams wrap the same network stream. r is read by Listen_Thread, and w is written by
    /// Connect, SetParameter, RunMethodNoWait and UpdateGui.
    /// </summary>
    public LorriMex.RLoadStream r;
    public LorriMex.RSaveStream w;
    public System.Threading.Thread serverThread;
    [HideInInspector]
    public bool IsConnected;

    /// <summary>
    /// Each successful send resets this time. UpdateGui sends Checkup once more than updateTimeSpan
    /// has passed: after a send at time t, the first UpdateGui call after t+10 s sends it.
    /// </summary>
    DateTime time = DateTime.Now;
    TimeSpan updateTimeSpan = TimeSpan.FromSeconds(10);
    
    /// <summary>
    /// Only matters while testing: with Remote off, Connect goes to the loopback address on Port;
    /// otherwise it goes to the server host.
    /// </summary>
    [HideInInspector]
    [RAtt(ERAtt.Name, "Remote", ERAtt.Description, "Run on server as opposed to testing on local pc", ERAtt.Val, true, ERAtt.ShowIf, "testing", true, ERAtt.DontSave)]
    public REntryBool Remote;


    /// <summary>
    /// The value is a project folder name. Choosing or typing one sets RFile.ProjectPath to
    /// WorkPath + name + "/".
    /// </summary>
    [RAtt(ERAtt.Name, "Project", ERAtt.NameChinese, "项目", ERAtt.Description, "Type in project name and press enter, or expand list (click \"v\") and select existing project", ERAtt.ShowIf, "ShowProjectCombo", true, ERAtt.DontSave, ERAtt.IsFilename)]
    [HideInInspector]
    public REntryComboString ProjectCombo;
    /// <summary>
    /// Lists folders whose settings file carries the ~ prefix.
    /// </summary>
    [HideInInspector]
    [RAtt(ERAtt.Name, "Archive", ERAtt.NameChinese, "存档", ERAtt.Description, "select file to restore to project list, delete file to permanently delete project folder", ERAtt.ShowIf, "ShowProjectCombo", true, ERAtt.DontSave, ERAtt.IsFilename)]
    public REntryComboString ArchiveCombo;

    /// <summary>
    /// ranMethods holds replies to this client's own requests, each already matched to a method
    /// named with a "_Callback" suffix. runMethods holds server requests to run a method here. Both
    /// are filled by Listen_Thread and emptied by UpdateGui.
    /// </summary>
    List<RMethod> ranMethods = new List<RMethod>();
    List<RMethod> runMethods = new List<RMethod>();
    // the methods the server runs here; no other method is run
    static readonly string[] serverMethods = { "SetEmail", "SetProjects", "DownloadFile_Callback" };
    /// <summary>
    /// Filled by Listen_Thread from UserConnected and UserDisconnected messages.
    /// </summary>
    List<RUser> connectedUsers = new List<RUser>();
    List<RUser> disconnectedUsers = new List<RUser>();
    /// <summary>
    /// String entries whose value the server set. UpdateGui replays each one through ValueChanged
    /// with save set to true.
    /// </summary>
    List<REntryString> parametersChanged = new List<REntryString>();

    public RProject_Select() : base()
    {
        // Read once at construction, so a later change to RPackage.testing does not reach this
        // tab.
        testing = RPackage.testing;
       
    }

    /// <summary>
    /// True when the combo holds a non-empty name. StartGui, ValueChanged and ComboItemSelected
    /// copy it into Project.Settings.CanShow.
    /// </summary>
    public bool ProjectSelected
    {
        get
        {
            return ProjectCombo.v.IsNotEmpty();            
        }
    }

    /// <summary>
    /// Registers this tab as Pkg.tcp and marks the package as TCP before base.StartGui. It then
    /// connects unless testing or free, chooses whether the project list starts expanded, and sets
    /// the delete-box wording for both combos.
    /// </summary>
    public override void StartGui()
    {
        Pkg.tcp = this;
        RPackage.isTcp = true; 

        base.StartGui();
        // Free packages never connect. IsValidKey is always true for them, so CheckForValidKey
        // below takes its valid branch and reads projects from disk.
        if (!testing && !RPackage.isFree)
            Connect();

        if (Pkg.Package == ERPackage.SNAP_2)
        {
            // The SNAP_2 package starts with the project list collapsed; every other package
            // starts with it open.
            ProjectCombo.List.showList = false;
        }
        else
        {
            ProjectCombo.List.showList = true;
        }

        Project.Settings.CanShow = ProjectSelected;

        if (RPackage.isFree)
            CheckForValidKey(false);
      
        // The wording matches ComboRemoveItem: removing from ProjectCombo archives the project,
        // while removing from ArchiveCombo deletes the folder.
        ProjectCombo.DeleteBoxMessagePrefix = "Move <";
        ProjectCombo.DeleteBoxMessageSuffix = "> to archive";

        ArchiveCombo.DeleteBoxMessagePrefix = "Permanently delete <";
        ArchiveCombo.DeleteBoxMessageSuffix = "> project folder";
    }

    public RProject Project
    {
        get
        {
            // Null when the parent is not an RProject. StartGui, ValueChanged, ComboItemSelected
            // and UnitType dereference it.
            return ParentTab as RProject;
        }
    }

    public bool ShowLanguage
    {
        get
        {
            return Pkg.Package == ERPackage.SNAP3;
        }
    }

    public RProject_Select_Language language
    {
        get
        {
            return Language == null || Language.Items == null || Language.Items.Count == 0 ? null : Language.Items[0] as RProject_Select_Language;
        }
    }

    public RProject_Select_Disclaimer Disclaimer
    {
        get
        {
            return DisclaimerList.Items.Count == 0 ? null : DisclaimerList.Items[0] as RProject_Select_Disclaimer;
        }
    }

    bool ShowLogin { get { return !RPackage.isFree; } }

    public RProject_Select_Login login { get { return Login == null || Login.Items == null || Login.Items.Count == 0 ? null : Login.Items[0] as RProject_Select_Login; } }

    public RProject_Select_Actions actions { get { return Actions == null || Actions.Items == null || Actions.Items.Count == 0 ? null : Actions.Items[0] as RProject_Select_Actions; } }

    public bool ShowConnect
    {
        get            
        {
            return testing;   // a local test connects by hand, with Remote off
        }
    }

    /// <summary>
    /// In the "Connect" state this builds a client with the package's buffer sizes, connects, wraps
    /// the stream, sends the login parameters, starts the listener and asks for license data. Any
    /// exception in those steps is logged and returns early, leaving Name as "Connect" so the user
    /// can retry. In the other state it only resets Name and clears IsConnected; UpdateGui then
    /// sends Disconnect and closes the socket.
    /// </summary>
    public void Connect()
    {
        if (Method_Connect.Name == "Connect")
        {
            TcpServer = new TcpClient();
            TcpServer.SendBufferSize = RPackage.TcpBufferSize;
            TcpServer.ReceiveBufferSize = RPackage.TcpBufferSize;
        
            try
            {
                if (testing && !Remote)
                    TcpServer.Connect(System.Net.IPAddress.Parse("127.0.0.1"), Port);
                else
                    TcpServer.Connect("server.vendor.example", Port);
                System.Net.Sockets.NetworkStream stream = TcpServer.GetStream();
                r = new RLoadStream(stream);
                w = new RSaveStream(stream);

                // The handshake sends four name/value pairs in one SetParameter call. The key
                // level is judged from login data already held locally, before any license answer
                // arrives.
                string key = IsValidKey ? "Standard" : "Demo";
                string email = login.Email.v;
                string product = RPackage.This.Package.ToString();
                string version = Pkg.currentVersion;
                SetParameter("Upgrade", key, "Email", email, "App", product, "Version", version);
                
                serverThread = new Thread(() => { try { Listen_Thread(); } catch (Exception) { } });   // a read on the closed socket ends the thread
                // A background thread, so a read that is still waiting does not keep the process
                // alive.
                serverThread.IsBackground = true;
                serverThread.Priority = System.Threading.ThreadPriority.Highest;
                serverThread.Start();

                time = DateTime.Now;
            }
            catch (Exception e)
            {
                RBase.Write("Client Connect ", e);
                return;
            }
     
            // Reached only after the connect and the handshake both succeed.
            Method_Connect.Name = "Disconnect";
            Method_Connect.Description = "Disconnect from server to work offline.  Please disconnect before closing browser, or browser could lock up for 30 seconds.";
            IsConnected = true;

            // The reply comes back as RanMethod "GetLicenseUpdateInfo". Listen_Thread matches it
            // to GetLicenseUpdateInfo_Callback, and UpdateGui invokes it.
            RunMethodNoWait("GetLicenseUpdateInfo", Pkg.currentVersion);
        }
        else
        {
            Method_Connect.Name = "Connect";
            Method_Connect.Description = "Connect to server, to save and download projects";
            IsConnected = false;
        }
    }

 
    
    /// <summary>
    /// Fills the login rows from a license answer. The [Check] and [Error] prefixes written here
    /// are what IsValidKey tests, so rewording must keep them. Example: instances 3 and licenses 2
    /// shows "3/2" with an [Error] description, which makes IsValidKey false.
    /// </summary>
    public void GetLicenseInfo_Callback(string upgrade, int instances, int licenses, string expires, string currentDate, string latestVersion, string updateUrl)
    {
        login.LicenseUpgrade.v = upgrade;
        login.Licenses.v = string.Empty + instances + "/" + licenses;
        if (instances > licenses)
            login.Licenses.Description = "[Error] Licenses exceeded.";
        else
            login.Licenses.Description = "[Check] Licenses ok.";
        login.LicenseExpiration.v = expires;
        // An expiry of "-" always passes. Otherwise both dates are parsed as yyyy/MM/dd, and the
        // license passes when it expires on or after the server's current date, so a license
        // ending today still passes.
        if (login.LicenseExpiration.v == "-" || login.LicenseExpiration.v.ToDate("yyyy/MM/dd") >= currentDate.ToDate("yyyy/MM/dd"))
            login.LicenseExpiration.Description = "[Check] License ok";
        else
            login.LicenseExpiration.Description = "[Error] License expired";

        // No licenses at all shows the trial option.
        login.ShowTrial = licenses == 0;
        SetParameter("Name", upgrade);

        ERUpgrade level;   // the server sends "?" for an account with no upgrade level: no upgrade, and the rest of the answer still shows
        Pkg.Upgrade = Enum.TryParse(upgrade, out level) ? level : ERUpgrade.Demo;

        login.latestVersion.v = latestVersion;
        login.currentVersion.v = Pkg.currentVersion;
        // Any difference counts, not only an older local version, because this is a plain string
        // comparison.
        if (latestVersion != Pkg.currentVersion)
        {
            login.updateUrl = updateUrl;
            login.latestVersion.Description = "[Warning] New versions exists";
            login.currentVersion.Description = "[Warning] New versions exists";
        }
        else            
        {
            login.latestVersion.Description = "[Check] Running latest version";
            login.currentVersion.Description = "[Check] Running latest version";
        }

    }

    /// <summary>
    /// Runs the same steps as GetLicenseInfo_Callback. This is the callback matched by name to the
    /// request Connect sends. GetMethod looks it up by the runtime types of the reply values, so
    /// the server's values must be string, int, int, string, string, string, string for the match
    /// to succeed.
    /// </summary>
    public void GetLicenseUpdateInfo_Callback(string upgrade, int instances, int licenses, string expires, string currentDate, string latestVersion, string updateUrl)
    {
        login.LicenseUpgrade.v = upgrade;
        login.Licenses.v = string.Empty + instances + "/" + licenses;
        if (instances > licenses)
            login.Licenses.Description = "[Error] Licenses exceeded.";
        else
            login.Licenses.Description = "[Check] Licenses ok.";
        login.LicenseExpiration.v = expires;
        if (login.LicenseExpiration.v == "-" || login.LicenseExpiration.v.ToDate("yyyy/MM/dd") >= currentDate.ToDate("yyyy/MM/dd"))
            login.LicenseExpiration.Description = "[Check] License ok";
        else
            login.LicenseExpiration.Description = "[Error] License expired";

        login.ShowTrial = licenses == 0;
        SetParameter("Name", upgrade);

        ERUpgrade level;   // the server sends "?" for an account with no upgrade level: no upgrade, and the rest of the answer still shows
        Pkg.Upgrade = Enum.TryParse(upgrade, out level) ? level : ERUpgrade.Demo;

        login.latestVersion.v = latestVersion;
        login.currentVersion.v = Pkg.currentVersion;
        if (latestVersion != Pkg.currentVersion)
        {
            login.updateUrl = updateUrl;
            login.latestVersion.Description = "[Warning] New versions exists";
            login.currentVersion.Description = "[Warning] New versions exists";
        }
        else
        {
            login.latestVersion.Description = "[Check] Running latest version";
            login.currentVersion.Description = "[Check] Running latest version";
        }
    }

    bool LoginReadOnly { get { return false; } }


    ERPackage package { get { return RPackage.This.Package; } }   
    string packageStr { get { return package.ToString(); } }

    public bool ShowHelp
    {
        get
        {
            return !(Pkg.Package == ERPackage.SNAP_2);
        }
    }

    /// <summary>
    /// The SNAP_2013 package opens its tutorial page. Any other package builds the page path from
    /// its package name, used as both folder and file prefix.
    /// </summary>
    public void Help()
    {
        if (Pkg.Package == ERPackage.SNAP_2013)
            RPackage.OpenWebPage("http://www.vendor.example/snap-tutorials", true);
        else
        RPackage.OpenWebPage("http://help.vendor.example/" + packageStr + "/" + packageStr + "_Help.html", true);
    }

    public bool ShowTutorial
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// For SNAP_2 this opens the local Help.wmv through the shell and waits on the calling thread
    /// until that process exits. Other packages open a web page.
    /// </summary>
    public void Tutorial()
    {
        if (Pkg.Package == ERPackage.SNAP_2)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = LorriMex.RFile.ExePath + "Help.wmv";
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.CreateNoWindow = false;
            process.Start();
            process.WaitForExit();
            process.Dispose();
        }
        else if (Pkg.Package == ERPackage.SNAP_2013)
        {
            RPackage.OpenWebPage("http://www.vendor.example/snap-tutorials", true);
        }
        else
        {
            RPackage.OpenWebPage("http://help.vendor.example/" + packageStr + "/Tutorial/Tutorial_player.html", true);
        }
    }

    public void RockeryGuidelines()
    {
        RPackage.OpenWebPage("http://www.cflhd.gov/programs/techDevelopment/geotech/rockeries/documents/01_Rockery_Entire_Document.pdf", true);
    }

    public bool Show
    {
        get
        {
            return IsValidKey;
        }
    }

    public string GetAccessKey()
    {
        return GetAccessKey(login.Email.v);
    }

    /// <summary>
    /// The key is derived from the email and the package name. An empty email gives a fixed string
    /// instead.
    /// </summary>
    string GetAccessKey(string email)
    {
        if (email.IsNotEmpty())
            return RPackage.GetAccessKey(email, packageStr);
        else
            return "zxcv";
    }

    /// <summary>
    /// Always true for free packages. Otherwise the entered key must equal the derived one, and
    /// both license rows must carry [Check], which in this class only the license callbacks write.
    /// A correct key alone is therefore not enough until a license answer has marked both rows.
    /// </summary>
    public bool IsValidKey
    {
        get
        {
            return RPackage.isFree ||
                   login.Key == GetAccessKey() &&
                   login.Licenses.Description.Contains("[Check]") &&
                   login.LicenseExpiration.Description.Contains("[Check]");
        }
    }

    /// <summary>
    /// A saved ProjectCombo change switches RFile.ProjectPath and rebuilds menus instead of saving.
    /// Any other saved change saves this tab. OnListChange runs on every call, then the entry's own
    /// handler. Example: saving the combo as "Bridge" sets the path to WorkPath + "Bridge/".
    /// </summary>
    public override void ValueChanged(REntry entry = null, object prevVal = null, bool save = false)
    {
        if (save && entry == ProjectCombo)
        {
            RFile.ProjectPath = RFile.WorkPath + ProjectCombo.v + "/";
            RebuildGui = true;
            Project.Settings.CanShow = ProjectSelected;
            Pkg.ResetTabMenu();
            ProjectCombo.List.showList = false;
        }

        if (save && entry != ProjectCombo)
            Save();

        OnListChange();

        if (entry != null)
            entry.ValueChanged(prevVal, save);
    }


    public void CalcAllTabs()
    {
        foreach (RTab m in Pkg.tabs)
            m.Calc();        
    }

    /// <summary>
    /// On a valid key this marks email and key as ok and calls SetEmail, which overwrites Key with
    /// the derived key and rereads the lists. It then recalculates every tab and rereads projects
    /// and archives. On an invalid key only the descriptions change.
    /// </summary>
    public void CheckForValidKey(bool save)
    {
        RebuildGui = true;

        if (IsValidKey)
        {
            login.Email.Description = "[Check] " + login.Email.OriginalDescription + ", Email Ok";
            login.Key.Description = "[Check] " + login.Key.OriginalDescription + ", Key Ok";
            SetEmail(login.Email.v);

            CalcAllTabs();
            GetProjects();
            GetArchives();
        }
        else
        {
            login.Email.Description = "Email:[Warning] " + login.Email.OriginalDescription + ", Check case, spelling, and remove trailing spaces if necessary";
            login.Key.Description = "Key:[Error] " + login.Key.OriginalDescription + ", Invalid Key";
        }

        if (save)
        {
            
            SetParameter("Email", login.Email.v);
            // IsValidKey is evaluated again here, after SetEmail may have replaced the key.
            SetParameter("Upgrade", IsValidKey ? "Standard" : "Demo");
        }
    }

    /// <summary>
    /// Runs on the main thread. In this class it is the only place where queued server work is
    /// executed, taking at most one item from each list per call.
    /// </summary>
    public override void UpdateGui()
    {
        base.UpdateGui();

        // The camera rotator is switched off while this tab is selected.
        if (IsSelected() && RPackage.This.cameraRotator != null && RPackage.This.cameraRotator.enabled)
        {
            RPackage.This.cameraRotator.enabled = false;
            LorriMex.RBase.Write("cameraRotator.enabled = false");
        }


        if (Pkg != null)
        {
            if (Pkg.currentEvent != null && Pkg.currentEvent.keyCode == KeyCode.F11 && RBase.CtrlShift)
                IsValidTestKey = true;
            else
          if (Pkg.currentEvent != null && Pkg.currentEvent.keyCode == KeyCode.F12 && RBase.CtrlShift)
                IsValidTestKey = false;
        }

        if (IsConnected)
        {
            // The code treats a null result as nothing waiting.
            REntryString changed = parametersChanged.Dequeue();
            if (changed != null)
            {
                // Replayed with save set to true, so a server-set ProjectCombo value switches the
                // project path, and any other entry saves this tab.
                ValueChanged(changed, null, true);
            }

            // A keep-alive after ten seconds with no send.
            if (DateTime.Now - time > updateTimeSpan)
            {
                RunMethodNoWait("Checkup");
                time = DateTime.Now;
            }

            RMethod ranMethod = ranMethods.Dequeue();
            if (ranMethod != null)
            {
                if (ranMethod.method != null)
                {
                    // Empty args are passed as null so parameterless callbacks can be invoked.
                    ranMethod.method.Invoke(this, ranMethod.args.IsEmpty() ? null : ranMethod.args);
                }
            }

            RMethod runMethod = runMethods.Dequeue();
            if (runMethod != null)
            {
                if (runMethod.method != null)
                {
                    // A void method runs with nothing sent back. A method that returns a value
                    // sends RanMethod, the method name and the result, the same layout
                    // Listen_Thread reads.
                    if (runMethod.method.ReturnType == typeof(void))
                        runMethod.method.Invoke(runMethod.methodClass, runMethod.args);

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
        else
        {
            // Disconnected with a socket still open: send Disconnect, ignoring any failure, wait
            // one second on this thread, then close. Closing makes the listener's pending read
            // fail, which ends that thread.
            if (TcpServer != null)
            {
                try
                {
                    w += "Disconnect";
                    w.Flush();
                    time = DateTime.Now;
                }
                catch (Exception e)
                {
                }
                Thread.Sleep(1000);
                TcpServer.Close();
                TcpServer = null;
                serverThread = null;   // the closed socket ended it (.NET has no Thread.Abort)
                Method_Connect.Name = "Connect";
                Method_Connect.Description = "Connect to server, to save and download projects";
            }
        }
        // Keeps the unit system in step with Project.Settings.UnitType on every call.
        if (UnitType == "US" && U.IsSI)
            Pkg.SetToUS();
        else if (UnitType == "SI" && U.IsUS)
            Pkg.SetToSI();

    }

    /// <summary>
    /// Items must come in name/value pairs, and each pair goes out as its own SetParameter message.
    /// For example ("Email", e, "Upgrade", "Demo") sends two messages. The first failed write
    /// clears IsConnected and stops, so UpdateGui then closes the socket.
    /// </summary>
    public void SetParameter(params object[] items)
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
            catch (Exception e)
            {
                IsConnected = false;
                break;
            }
        }
    }

    /// <summary>
    /// Sends the tag, the method name and the argument array without waiting. A reply, if any,
    /// arrives later as RanMethod. A failed write clears IsConnected.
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
        catch (Exception e)
        {
            IsConnected = false;
        }
    }

    /// <summary>
    /// Runs on the background thread. It reads a message tag and then that tag's fields, looping
    /// until an empty tag or a failed read. It never invokes methods itself; it only builds RMethod
    /// records and hands them to UpdateGui through the lists.
    /// </summary>
    public void Listen_Thread()
    {
        string which = r;
        while (which.IsNotEmpty())
        {
            switch (which)
            {
                case "UserConnected":
                    string connectedUsername = r;
                    connectedUsers.Add(new RUser(connectedUsername));
                    break;
                case "UserDisconnected":
                    string disconnectedUsername = r;
                    disconnectedUsers.Add(new RUser(disconnectedUsername));
                    break;
                // The method is looked up on this class by name, plus the exact runtime types of
                // the args when there are any. Only names in serverMethods are queued; the rest
                // are dropped.
                case "RunMethodNoWait":
                    {
                        RMethod p = new RMethod();
                        p.methodClass = this;
                        p.methodName = r;
                        p.args = r;

                        if (p.args.IsEmpty())
                            p.method = p.methodClass.GetType().GetMethod(p.methodName);
                        else
                        {
                            p.argTypes = p.args.Select((a) => { return a.GetType(); }).ToArray();
                            p.method = p.methodClass.GetType().GetMethod(p.methodName, p.argTypes);
                        }
                        if (serverMethods.Contains(p.methodName)) lock (runMethods) runMethods.Add(p);
                    }
                    break;
                // A reply to this client's own request. A null result maps to a parameterless
                // Name_Callback. An object[] result is spread as the arguments. Any other value
                // becomes the single argument. Example: a seven-value array for
                // GetLicenseUpdateInfo selects GetLicenseUpdateInfo_Callback with those seven
                // values.
                case "RanMethod":
                    {
                        RMethod p;
                        try
                        {
                            p = new RMethod();
                            p.methodName = r;
                            p.result = r.obj;
                        }
                        catch (Exception ex) { return; }
                        if (p.result == null)
                            p.method = GetType().GetMethod(p.methodName + "_Callback");
                        else
                            if (p.result is object[])
                            {
                                p.args = p.result as object[];
                                p.argTypes = p.args.Select((a) => { return a.GetType(); }).ToArray();
                                p.method = GetType().GetMethod(p.methodName + "_Callback", p.argTypes);
                            }
                        else
                        {
                            p.argTypes = new Type[] { p.result.GetType() };
                            p.method = GetType().GetMethod(p.methodName + "_Callback", p.argTypes);
                            p.args = new object[] { p.result };
                        }
                        lock (ranMethods) ranMethods.Add(p);
                    }
                    break;
                // The server sets an entry of this tab by name. Only string entries are updated
                // and queued for ValueChanged.
                case "SetParameter":
                    {
                        string name = (string)r.obj;
                        REntry entry = GetEntryWithName(name);
                        if (entry is REntryString)
                        {
                            REntryString s = entry as REntryString;
                            s.v = (string)r.obj;
                            lock (parametersChanged) parametersChanged.Add(s);
                        }
                    }
                    break;
            }


            // Reads the next tag. A failed read ends the loop and clears IsConnected.
            if (which.IsNotEmpty())
            {
                try
                {
                    which = r;
                }
                catch (System.Exception e)
                {
                    which = null;   // the socket was closed: the thread ends and the client is disconnected
                    IsConnected = false;
                }
            }
        }
    }

    /// <summary>
    /// One of the serverMethods. It stores the email and the key derived from it, so the key part
    /// of IsValidKey holds, marks both rows as ok, and rereads the project and archive lists.
    /// </summary>
    public void SetEmail(string email)
    {
        login.Email.v = email;
        login.Key.v = GetAccessKey();
        login.Email.Description = "[Check] " + login.Email.OriginalDescription + ", Email Ok";
        login.Key.Description = "[Check] " + login.Key.OriginalDescription + ", Key Ok";

        string licensePath = tabSettingsFilename.BeforeLastIncluding(login.Email.v + "/");
        string licenseFilename = tabSettingsFilename.AfterLast("/");

        GetProjects();
        GetArchives();
    }
    

    /// <summary>
    /// Points RFile.workPath at the package folder beside the executable, lists folders that hold
    /// Pkg_Project.settings, and rebuilds the menus of this tab, its parent and the package.
    /// </summary>
    public void GetProjects()
    {
        RFile.workPath = RFile.ExePath + packageStr + "/";
        GetProjects(RFile.workPath, "Pkg_Project.settings");

        RebuildGui = true;
        ParentTab.RebuildGui = true;
        ResetTabMenu();
        ParentTab.ResetTabMenu();
        Pkg.ResetTabMenu();        
    }


    /// <summary>
    /// Does the same as GetProjects, but for folders whose settings file has the ~ prefix.
    /// </summary>
    public void GetArchives()
    {
        RFile.workPath = RFile.ExePath + packageStr + "/";
        GetArchives(RFile.workPath, "~Pkg_Project.settings");

        RebuildGui = true;
        ParentTab.RebuildGui = true;
        ResetTabMenu();
        ParentTab.ResetTabMenu();
        Pkg.ResetTabMenu();
    }
    /// <summary>
    /// Rebuilds the combo from a project list the server sends. The blank first item leaves room
    /// for selecting nothing, and names that come out empty are skipped.
    /// </summary>
    public void GetAllProjects_Callback(object[] projects)
    {
        ProjectCombo.Clear();

        ProjectCombo.AddItem(string.Empty, string.Empty);

        foreach (string p in projects)
        {
            string proj = p.After("/");
            if (proj.IsNotEmpty())
                ProjectCombo.AddItem(proj, string.Empty);
        }        
    }


    /// <summary>
    /// One of the serverMethods, and also fed by the local scan. It rebuilds ProjectCombo with a
    /// blank first item and a description for each project.
    /// </summary>
    public void SetProjects(object[] projects)
    {
        ProjectCombo.Clear();

        ProjectCombo.AddItem(string.Empty, string.Empty);

        foreach (string p in projects)
        {
            string proj = p.After("/");
            if (proj.IsNotEmpty())
                ProjectCombo.AddItem(proj, "Select to open project <" + proj + ">");
        }
    }

    /// <summary>
    /// Rewrites the scanned file paths in place into names relative to path, without the file name.
    /// A null result from GetAllFiles leaves the combo as it was.
    /// </summary>
    public void GetProjects(string path, string filename)
    {
        string[] folders = RFile.GetAllFiles(path, filename);
        if (folders != null)
        {
            for (int i = 0; i < folders.Length; i++)
                folders[i] = folders[i].After(path).BeforeLast("/");
            SetProjects(folders);
        }

    }

    public void SetArchives(object[] archives)
    {
        ArchiveCombo.Clear();

        ArchiveCombo.AddItem(string.Empty, string.Empty);

        foreach (string p in archives)
        {
            string proj = p.After("/");
            if (proj.IsNotEmpty())
                ArchiveCombo.AddItem(proj, "Select to restore <" + proj + "> to project list");
        }
    }


    public void GetArchives(string path, string filename)
    {
        string[] folders = RFile.GetAllFiles(path, filename);
        if (folders != null)
        {
            for (int i = 0; i < folders.Length; i++)
                folders[i] = folders[i].After(path).BeforeLast("/");
            SetArchives(folders);
        }
    }

    public bool ShowProjectCombo
    {
        get
        {
            bool b = false;
            b = IsValidKey;
            return b;
        }
    }
    
    /// <summary>
    /// Project folders sit directly under this root, which is why GetProjectPath returns the same
    /// path.
    /// </summary>
    public string GetRootPath()
    {
        return RFile.ExePath.Append(packageStr, "/");
    }

    public string GetProjectPath()
    {
        return GetRootPath();
    }
    
    /// <summary>
    /// Does nothing without a project name. The load runs as a coroutine so tabs can finish loading
    /// across frames.
    /// </summary>
    public void LoadProject()
    {
        if (ProjectCombo.v.IsNotEmpty())
            StartCoroutine(LoadProject_Coroutine());
    }

    public REntryDropDownList UnitType
    {
        get { return Project.Settings.UnitType; }
    }

    /// <summary>
    /// The six login descriptions are saved first and restored last, so the license state shown
    /// before the load survives it. IsValidKey reads two of them.
    /// </summary>
    IEnumerator<int> LoadProject_Coroutine ()
    {
        var l = Project.Tcp.login;
        string emailDescription = l.Email.Description;
        string keyDescription = l.Key.Description;
        string licensesDescription = l.Licenses.Description;
        string expiresDescription = l.LicenseExpiration.Description;
        string currentVersionDescription = l.currentVersion.Description;
        string latestVersionDescription = l.latestVersion.Description;

        RPackage.IsLoading = true;
        // The RProject's own sub-tabs load without waiting. Each other tab is loaded and then
        // waited on, yielding once per frame while isLoading stays true.
        foreach (RTab m in Pkg.tabs)
        {
            if (m is RProject)
            {
                // The chosen name is written back so the combo still shows this project after its
                // tabs load.
                string projectName = ProjectCombo.v;
                foreach (RTab p in m.tabs)
                    p.Load();
                if (UnitType == "US")
                    Pkg.SetToUS();
                else if (UnitType == "SI")
                    Pkg.SetToSI();
                ProjectCombo.v = projectName;
            }
            else
            {
                m.Load();
                while (m.isLoading)
                    yield return 0;
            }
        }

        // The unit system is applied again once every tab has loaded.
        if (UnitType == "US")
            Pkg.SetToUS();
        else if (UnitType == "SI")
            Pkg.SetToSI();

        RPackage.IsLoading = false;
        ProjectCombo.List.showList = false;

        l.Email.Description = emailDescription;
        l.Key.Description = keyDescription;
        l.Licenses.Description = licensesDescription;
        l.LicenseExpiration.Description = expiresDescription;
        l.currentVersion.Description = currentVersionDescription;
        l.latestVersion.Description = latestVersionDescription;
    }


    /// <summary>
    /// Does the same load on a plain thread. It polls every 10 ms, reports status, and also loads
    /// each sub-tab of the non-project tabs.
    /// </summary>
    void LoadProject_Thread ()
    {
        RPackage.IsLoading = true;
        foreach (RTab m in Pkg.tabs)
        {
            if (m is RProject)
            {
                foreach (RTab p in m.tabs)
                {
                    p.Load();
                }
            }
            else
            {
                RBase.Status("Loading Module " + m.Name, 0);
                m.Load();
                while (m.isLoading)
                    Thread.Sleep(10);
                foreach (RTab p in m.tabs)
                {
                    RBase.Status("Loading Packet " + p.Name, 0);
                    p.Load();
                    while (p.isLoading)
                        Thread.Sleep(10);
                }
            }
        }

        if (UnitType == "US")
            Pkg.SetToUS();
        else if (UnitType == "SI")
            Pkg.SetToSI();

        RPackage.IsLoading = false;
        RBase.Status(string.Empty, 0);
    }

    /// <summary>
    /// One of the serverMethods. Error replies are ignored. The last folder of filename names the
    /// tab, and the file stem picks either the tab itself ("Module") or a packet after "Packet_".
    /// For example ".../Geo/Packet_Wall.settings" gives tab "Geo" and packet "Wall".
    /// </summary>
    public override void DownloadFile_Callback(string filename, byte[] bytes)
    {
        if (filename.StartsWith("Error: "))
            return;
        string tabName = filename.BeforeLast("/").AfterLast("/");
        string packetName = filename.AfterLast("/").Before(".settings");

        RTab tab = Pkg.tabs.FirstOrDefault(a => a.Name == tabName);

        if (tab != null)
        {
            if (packetName == "Module")
                tab.DownloadFile_Callback(filename, bytes);
            else
            {
                packetName = packetName.After("Packet_");
                RTab packet = tab.tabs.FirstOrDefault(a => a.Name == packetName);
                if (packet != null)
                {
                    if (packet == this)
                    {
                        base.DownloadFile_Callback(filename, bytes);
                        // For this tab, any unit type other than "US" switches to SI.
                        if (UnitType == "US")
                            Pkg.SetToUS();
                        else
                            Pkg.SetToSI();
                        RebuildGui = true;
                    }
                    else
                        packet.DownloadFile_Callback(filename, bytes);
                    
                    packet.RebuildGui = true;
                }
            }
        }
    }

    /// <summary>
    /// The layout is a timestamp, then each entry's own saved form, then a null string as the end
    /// marker. The setter reads it back the same way and passes the timestamp to GetEntry. An empty
    /// stream is ignored.
    /// </summary>
    public override byte[] Bytes
    {
        get
        {
            RSaveStream s = new RSaveStream();
            if (EntryFields == null) return s.Bytes;
            DateTime t = DateTime.Now;
            s += t;
            foreach (System.Reflection.FieldInfo f in EntryFields)
            {
                REntry e = f.GetValue(this) as REntry;
                if (e != null)
                    e.Save(f, s);
            }
            // This null string is the empty name that stops the setter's loop.
            s += (string)null;
            byte[] b = s.Bytes;
            s.Close();
            s = null;
            return b;
        }
        set
        {
            RLoadStream r = new RLoadStream(value);
            if (r.IsEof) return;
            DateTime t0 = r;
            string name = r;
            REntry entry;
            EREntryType t;
            while (name.IsNotEmpty())
            {
                if (GetEntry(name, t0, out entry, out t))
                    entry.Load(r, t);
                name = r;
            }
            r.Close();
            r = null;
        }
    }

    /// <summary>
    /// Saves every tab, but only while a project name is set.
    /// </summary>
    public void SaveProject()
    {
        if (ProjectCombo.vStr.IsNotEmpty())
        {
            foreach (RTab m in Pkg.tabs)
                m.Save();
        }
    }

    /// <summary>
    /// Picking a project switches the path and loads it. Picking an archive restores it by renaming
    /// ~Pkg_Project.settings to Pkg_Project.settings in that folder, then rescans both lists.
    /// </summary>
    public override void ComboItemSelected (REntryComboString combo, int atIndex)
    {
        base.ComboItemSelected(combo, atIndex);
        if (combo == ProjectCombo)
        {
            RFile.ProjectPath = RFile.WorkPath + ProjectCombo.List.itemNames[atIndex] + "/";
            LoadProject();
            RebuildGui = true;
            Project.Settings.CanShow = ProjectSelected;
            Pkg.ResetTabMenu();            
        }
        else
        if (combo == ArchiveCombo)
        {
            string projectPath = GetProjectPath().Append(ArchiveCombo.List.itemNames[atIndex], "/");
            string filename = projectPath.Append("/~Pkg_Project.settings");
            if (filename.Exists())
            {
                RFile.Rename(filename, filename.BeforeLastIncluding("/") + filename.AfterLast("/~"));                
                GetProjects();
                GetArchives();
            }
            RebuildGui = true;
            Pkg.ResetTabMenu();            
        }
    }

    /// <summary>
    /// Saves under the old path first, so the current project keeps its data. The combo then makes
    /// sure a blank first item and the new name are present, points the path at the new folder and
    /// saves again, which writes the current data into the new project.
    /// </summary>
    public override void ComboTextChanged(REntryComboString combo, string oldV, string newV)
    {
        if (combo == ProjectCombo)
            SaveProject();
        base.ComboTextChanged(combo, oldV, newV);
        if (combo == ProjectCombo)
        {
            if (combo.List.itemNames == null || combo.List.itemNames.Length == 0)
                combo.AddItem(string.Empty, string.Empty);

            if (!combo.List.itemNames.Contains(newV))
                combo.AddItem(newV, string.Empty);
            RFile.ProjectPath = RFile.WorkPath + newV + "/";
            RebuildGui = true;
            Pkg.ResetTabMenu();
            SaveProject();
        }
    }

    /// <summary>
    /// Returns false, leaving the project in place, when asked to remove the open project.
    /// Otherwise removing a project archives it by adding ~ to its settings file name. Removing an
    /// archive deletes the whole folder. Every case except the open project returns true, even when
    /// no settings file was found.
    /// </summary>
    public override bool ComboRemoveItem(REntryComboString combo, int atIndex)
    {
        if (combo == ProjectCombo)
        {
            if (ProjectCombo.GetVString() == ProjectCombo.List.itemNames[atIndex])
                return false;
            string projectPath = GetProjectPath().Append(ProjectCombo.List.itemNames[atIndex], "/");
            string filename = projectPath.Append("Pkg_Project.settings");
            if (filename.Exists())
            {
                RFile.Rename(filename, filename.BeforeLastIncluding("/") + "~" + filename.AfterLast("/"));
                GetArchives();
            }
        }
        else
        if (combo == ArchiveCombo)
        {
            string projectPath = GetProjectPath().Append(ArchiveCombo.List.itemNames[atIndex], "/");
            RFile.DeleteAll(projectPath);
            GetProjects();
        }
        return true;
    }
}
