/*
 * Keeps one server-side row per connected client and serves that client over a TCP socket. The
 * Client setter opens reader and writer streams on the socket and starts Listen_Thread, which
 * parses tagged messages. Uploads and parameter updates are handled on that thread. Method calls
 * whose names are on the clientMethods list are queued in runMethods. UpdateGui runs on the GUI
 * side, takes one queued call per pass, sends back any result, and marks the row disconnected
 * after 30 seconds without a Checkup. Replies and file chunks go out through w, and most file
 * operations are limited to paths under webRoot.
 */
using LorriMex;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using UnityEngine;


/// <summary>
/// Each public REntry field below is one column of the users table. Each ShowIf attribute names one
/// of the private Show* properties, which decides whether that column is drawn.
/// </summary>
[Serializable]
public class Server_Users_Item : RTab
{
    [RAtt(ERAtt.Name, "C", ERAtt.Description, "Connected", ERAtt.ReadOnly, ERAtt.ShowIf, "ShowConnected", true)]
    public REntryBool Connected;
    /// <summary>
    /// The row starts at the Val default "Demo". Login, GetLicenseInfo and CanShow all compare
    /// against that literal, so a row still at "Demo" counts as unlicensed.
    /// </summary>
    [RAtt(ERAtt.Name, "Name", ERAtt.Description, "Program upgrade level", ERAtt.ReadOnly, ERAtt.Val, "Demo", ERAtt.ShowIf, "ShowUpgradeLevel", true)]
    public REntryString UpgradeLevel;
    [RAtt(ERAtt.Name, "Email", ERAtt.Description, "User's Email Address", ERAtt.ReadOnly, ERAtt.Val, "User Email", ERAtt.ShowIf, "ShowEmail", true)]
    public REntryString Email;
    [RAtt(ERAtt.Name, "IP", ERAtt.Description, "User's IP Address", ERAtt.ReadOnly, ERAtt.Val, "User IP", ERAtt.ShowIf, "ShowIP", true)]
    public REntryString IP;
    [RAtt(ERAtt.Name, "Location", ERAtt.Description, "User's IP Address Location (country, state, city)", ERAtt.ReadOnly, ERAtt.Val, "User Location", ERAtt.ShowIf, "ShowLocation", true)]
    public REntryString Location;
    [RAtt(ERAtt.Name, "App", ERAtt.Description, "Name of Application", ERAtt.ReadOnly, ERAtt.Val, "User App", ERAtt.ShowIf, "ShowApp", true)]
    public REntryString App;
    [RAtt(ERAtt.Name, "Version", ERAtt.Description, "Name of Version", ERAtt.ReadOnly, ERAtt.Val, "1.000 2013/02/23", ERAtt.ShowIf, "ShowVersion", true)]
    public REntryString Version;
    [RAtt(ERAtt.Name, "Start", ERAtt.Description, "Time of initial connection", ERAtt.ReadOnly, ERAtt.ShowIf, "ShowStartTime", true)]
    public REntryString StartTime;
    [RAtt(ERAtt.Name, "Duration", ERAtt.Description, "Connection time in days - hr:min:sec", ERAtt.ReadOnly, ERAtt.ShowIf, "ShowDuration", true)]
    public REntryString Duration;
    [RAtt(ERAtt.Name, "Account", ERAtt.Description, "Setup an account for this email", ERAtt.ShowIf, "ShowAccount", true)]
    public REntryMethod Method_SetupAccount;
    //
    //
    TcpClient client;

    /// <summary>
    /// Both wrap the same socket stream. r is read only by Listen_Thread, through implicit
    /// conversions to string, long and object[]. w carries every reply and every outgoing call.
    /// </summary>
    public RLoadStream r;
    public RSaveStream w;
    public Thread clientThread;

    /// <summary>
    /// Set to true each time a client asks for the user list through GetUsers.
    /// </summary>
    public bool updateUsers;

    string WriteFileBytes_filename;
    long WriteFileBytes_i;
    long WriteFileBytes_n;
    byte[] WriteFileBytes_bytes;
    Thread writeFileThread;

    /// <summary>
    /// Thread start takes no arguments, so WriteFile parks its arguments here and WriteFile_Thread
    /// copies them into locals as soon as it starts.
    /// </summary>
    string WriteFile_fromFilename;
    string WriteFile_toFilename;
    long WriteFile_i;
    long WriteFile_n;
    byte[] WriteFile_bytes;

    Thread getFileThread;

    /// <summary>
    /// Used the same way by GetFileBytes and GetFile_Thread.
    /// </summary>
    string getFile_FromFilename;
    string getFile_ToFilename;
    long getFile_I;
    //
    public DateTime startTime;
    //
    //
    bool login;

    public Server_Users_Item() { }

    /// <summary>
    /// Caches the CanShow result. While this is false the previous canShow value is returned
    /// unchanged, so code that changes the filters or the rows must set it back to true.
    /// </summary>
    public bool resetCanShow = true;
    /// <summary>
    /// Time of the last sign of life. Client and Checkup refresh it, and UpdateGui disconnects the
    /// row once it is older than updateTimeSpan.
    /// </summary>
    DateTime time = DateTime.Now;
    TimeSpan updateTimeSpan = TimeSpan.FromSeconds(30);
    /// <summary>
    /// The row passes when every filter field is "*" or equals the row's value exactly. For
    /// example, Connected "true" hides disconnected rows, and Email "*" lets every address through.
    /// With no filter, or when the row is not selected, the row is always shown.
    /// </summary>
    public override bool CanShow
    {
        get
        {
            if (Filter == null)
                return true;
            if (!IsSelected()) 
                return true;

            if (!resetCanShow)
                return canShow;
            canShow = true;

            if (canShow && Filter.Connected.GetVString() != "*")
            {
                if (Filter.Connected.GetVString() != (Connected.v ? "true" : "false"))
                    canShow = false;
            }
            if (canShow && Filter.UpgradeLevel.GetVString() != "*" && Filter.UpgradeLevel.GetVString() != UpgradeLevel.v)
                canShow = false;
            if (canShow && Filter.Email.GetVString() != "*" && Filter.Email.GetVString() != Email.v)
                canShow = false;
            if (canShow && Filter.IP.GetVString() != "*" && Filter.IP.GetVString() != IP.v)
                canShow = false;
            if (canShow && Filter.Location.GetVString() != "*" && Filter.Location.GetVString() != Location.v)
                canShow = false;
            if (canShow && Filter.App.GetVString() != "*" && Filter.App.GetVString() != App.v)
                canShow = false;
            if (canShow && Filter.Version.GetVString() != "*" && Filter.Version.GetVString() != Version.v)
                canShow = false;

            // ShowRecent hides this row if a newer row exists for the same email, IP and app.
            // StartTime uses the fixed-width yyyy/MM/dd - HH:mm:ss format, so comparing the
            // strings orders them by time.
            if (Users.ShowRecent)
            {
                var sVVs = Users.Users.Items.Select(a => (Server_Users_Item)a).Where(a => 
                    a.Email.v == Email.v && a.IP.v == IP.v && a.App.v == App.v && a.StartTime.v.CompareTo(this.StartTime.v) > 0);
                if (sVVs.Count() > 0)
                    canShow = false;
            }
            resetCanShow = false;
            return canShow;
        }
    }

    /// <summary>
    /// Fills ParentTab from the owning entry list on first use, because a row added through a list
    /// may not have its parent tab set yet.
    /// </summary>
    public Server_Users Users
    {
        get
        {
            if (ParentTab == null && ParentEntryList != null)
                ParentTab = ParentEntryList.parentTab;
            return ParentTab as Server_Users;
        }
    }
    public Server Server
    {
        get
        {
            return Users.ParentTab as Server;
        }
    }
    public Server_Log Log
    {
        get
        {
            return this.Server == null ? null : Server.Log;
        }
    }
    public Server_Accounts Accounts
    {
        get
        {
            return this.Server == null ? null : Server.Accounts;
        }
    }
    public Server_Apps Apps
    {
        get
        {
            return this.Server == null ? null : Server.Apps;
        }
    }

    /// <summary>
    /// Show and Filter each read item 0 of their list, which holds the single settings row. Both
    /// return null when the row has no Users parent.
    /// </summary>
    public Server_Users_ShowFields Show
    {
        get
        {
            return Users == null ? null : (Server_Users_ShowFields)Users.ShowFields.Items[0];
        }
    }
    public Server_Users_FilterFields Filter
    {
        get
        {
            return Users == null ? null : (Server_Users_FilterFields)Users.ShowFilters.Items[0];
        }
    }

    /// <summary>
    /// Each Show* property is true when no settings row is reachable, so every column stays visible
    /// until a parent exists.
    /// </summary>
    bool ShowConnected
    {
        get
        {
            return Show == null ? true : Show.Connected;
        }
    }
    bool ShowUpgradeLevel
    {
        get
        {
            return Show == null ? true : Show.UpgradeLevel;
        }
    }
    bool ShowEmail
    {
        get
        {
            return Show == null ? true : Show.Email;
        }
    }
    bool ShowIP
    {
        get
        {
            return Show == null ? true : Show.IP;
        }
    }
    bool ShowLocation
    {
        get
        {
            return Show == null ? true : Show.Location;
        }
    }
    bool ShowApp
    {
        get
        {
            return Show == null ? true : Show.App;
        }
    }
    bool ShowVersion
    {
        get
        {
            return Show == null ? true : Show.Version;
        }
    }
    bool ShowStartTime
    {
        get
        {
            return Show == null ? true : Show.StartTime;
        }
    }
    bool ShowDuration
    {
        get
        {
            return Show == null ? true : Show.Duration;
        }
    }
    bool ShowAccount
    {
        get
        {
            return Show == null ? true : Show.Account;
        }
    }

    /// <summary>
    /// Adds a new account row for this user's email and app with one license and a freshly
    /// generated key. It then resets the account filters. RegisterForTrial relies on this method
    /// taking Email and App from this row.
    /// </summary>
    public void SetupAccount()
    {
        Server_Accounts_Item account = Accounts.Accounts.AppendNewRowItem(Accounts, true) as Server_Accounts_Item;
        account.Email.v = (string)Email;
        account.App.SetValue((string)App);
        account.AppName.v = (string)App;
        account.Licenses.v = 1;
        account.GenerateKey();

        Accounts.showFilters.ResetFilters();
    }


    /// <summary>
    /// The streams are created before the listening thread starts, because Listen_Thread reads from
    /// r at once.
    /// </summary>
    public TcpClient Client
    {
        get { return client; }
        set
        {
            client = value;
            r = new RLoadStream(client.GetStream());
            w = new RSaveStream(client.GetStream());
            Connected.v = true;

            startTime = time = DateTime.Now;   // the silence timer starts at the connection, not at the row's creation
            StartTime.v = startTime.ToString("yyyy/MM/dd - HH:mm:ss");

            clientThread = new Thread(() => { try { Listen_Thread(); } catch (Exception) { } });   // a read on the closed socket ends the thread
            clientThread.Priority = System.Threading.ThreadPriority.Highest;
            clientThread.IsBackground = true;
            clientThread.Start();
        }
    }
    /// <summary>
    /// Each message is a string tag followed by its payload. After each tag is handled, the next
    /// tag is read. The loop ends on an empty tag or on "Disconnect", and Connected is then cleared
    /// so that UpdateGui logs the disconnect and closes the socket.
    /// </summary>
    public void Listen_Thread()
    {
        string tag = r;
        while (tag.IsNotEmpty())
        {
            if (tag == "SendFile")
            {
                // The payload is a filename, a length, then raw bytes in chunks of maxPacketSize.
                // For example, a length of 2.5 chunks is read as two full chunks and one half
                // chunk.
                string filename = r;
                long fileLength = r;
                bool inFolder = InFolder(filename, RFile.ExePath);   // a client's file stays in the server's folder
                if (inFolder && filename.Exists())
                    RFile.Delete(filename);

                int bufferSize = RPackage.maxPacketSize;
                byte[] buffer = new byte[bufferSize];

                RSaveStream fileStream = inFolder ? new RSaveStream(filename) : new RSaveStream();   // else the bytes are read and dropped
                long fileI = 0;
                while (fileI < fileLength)
                {
                    int n = (fileLength - fileI < bufferSize) ? (int)(fileLength - fileI) : bufferSize;

                    int nTries = 0;
                    int innerN = 0;
                    int offset = 0;
                    int remaining = n;
                    bool innerLoop = false;
                    // A socket Read can return fewer bytes than asked for, so the read is retried
                    // up to 100 times to fill the chunk.
                    while (!innerLoop && nTries < 100)
                    {
                        nTries++;
                        innerN = w.stream.Read(buffer, offset, remaining);
                        if (innerN < n)
                        {
                            offset += innerN;
                            remaining -= innerN;
                        }
                        else
                            innerLoop = true;
                    }

                    if (nTries == n)
                        RBase.Write("************Read Error, read ", offset, " out of ", n, " bytes at file Length = ", fileStream.stream.Length, "/", fileLength, ", ", fileStream.stream.Length * 100 / fileLength, "%");
                    fileStream.stream.Write(buffer, 0, n);
                    fileStream.stream.Flush();
                    RBase.Status("Read ".Append(innerN, "/", n, " bytes, file Length = ", fileStream.stream.Length, "/", fileLength, ", ", fileStream.stream.Length * 100 / fileLength, "%"), 0);

                    // Refreshes the silence timer so that a long upload does not time the row out.
                    Checkup();
                    fileI += bufferSize;
                }
                fileStream.Close();
                RBase.Status(string.Empty, 0);
            }
            else if (tag == "Disconnect")
                tag = null;
            else if (tag == "SetParameter")
            {
                // The payload is an entry name followed by its value. Only string entries are
                // changed. Setting App schedules Login.
                string name = (string)r.obj;
                REntry entry = GetEntryWithName(name);
                if (entry is REntryString)
                {
                    REntryString entryString = entry as REntryString;
                    entryString.v = (string)r.obj;
                    if ((object)entryString == (object)App)
                        login = true;
                }
                Checkup();
            }
            else if (tag == "RunMethod" || tag == "RunMethodNoWait")
            {
                // The payload is a method name and an argument array. The method is looked up on
                // this class by the runtime types of the arguments, so a client sending an int
                // will not match a long parameter.
                RMethod rMethod = new RMethod();

                rMethod.methodClass = this;
                rMethod.methodName = r;
                rMethod.args = r;
                rMethod.noWait = (tag == "RunMethodNoWait");

                if (rMethod.args.IsEmpty())
                    rMethod.method = rMethod.methodClass.GetType().GetMethod(rMethod.methodName);
                else
                {
                    rMethod.argTypes = new Type[rMethod.args.Length];
                    for (int i = 0; i < rMethod.args.Length; i++)
                        rMethod.argTypes[i] = rMethod.args[i].GetType();
                    rMethod.method = rMethod.methodClass.GetType().GetMethod(rMethod.methodName, rMethod.argTypes);
                }

                // Only names on clientMethods are queued, and nothing runs here. The lock is
                // needed because the list is filled on this thread and emptied by UpdateGui.
                if (clientMethods.Contains(rMethod.methodName))
                    lock (runMethods)
                        runMethods.Add(rMethod);
                Checkup();
            }
            else if (tag == "DownloadFileBytes")
            {
                string filename = r;
                DownloadFileBytes(filename);
            }

            if (tag.IsNotEmpty())
                tag = r;
        }
        Connected.v = false;
    }
    /// <summary>
    /// Calls waiting for UpdateGui, held in arrival order.
    /// </summary>
    List<RMethod> runMethods = new List<RMethod>();
    // the methods that clients run here; no other method is run for a client
    static readonly string[] clientMethods = { "Checkup", "UserConnected", "GetUsers", "RunClientMethod", "EmailKeyToUser",
        "RegisterForTrial", "GetLicenseUpdateInfo", "GetFile", "GetFileBytes", "GetProjects", "DownloadFile", "ReadFileBytes",
        "WriteFileBytes", "DeleteFile" };
    // the folder the clients' project files are kept in (Rockery's users' folders are in it)
    const string webRoot = "C:/inetpub/wwwroot/";

    /// <summary>
    /// Both paths are made absolute before a case-insensitive prefix test, so ".." segments are
    /// resolved first. For example, "C:/inetpub/wwwroot/a/../b.txt" passes, while
    /// "C:/inetpub/wwwroot/../x.txt" fails.
    /// </summary>
    static bool InFolder(string filename, string folder)
    {
        return Path.GetFullPath(filename).StartsWith(Path.GetFullPath(folder), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Clients call this as a keep-alive, and Listen_Thread calls it after each message.
    /// </summary>
    public void Checkup()
    {
        time = DateTime.Now;
    }


    /// <summary>
    /// clients is a '|'-separated list of name, email and location triples. An incomplete trailing
    /// group is dropped, so "a|b|c|d|e" yields one user. Each connected row that matches receives
    /// the method as a RunMethodNoWait message on its own writer.
    /// </summary>
    public void RunClientMethod(string clients, string methodName, params object[] args)
    {
        List<RUser> users = new List<RUser>();
        string[] userNames = clients.Split('|');
        for (int i = 0; i <= userNames.Length - 3; i += 3)
        {
            RUser user = new RUser();
            user.name = userNames[i];
            user.email = userNames[i + 1];
            user.location = userNames[i + 2];
            users.Add(user);
        }
        foreach (RUser user in users)
        {
            Server_Users_Item item = Users.Users.Items.Cast<Server_Users_Item>().Where(u =>
                (bool)u.Connected && u == user).FirstOrDefault();
            if (item != null)
            {
                item.w += "RunMethodNoWait";
                item.w += methodName;
                item.w.obj = args;
                item.w.Flush();
            }
        }
    }


    public void UserConnected(string name, string email, string location, string app)
    {
        Log.UserConnected(name, email, location, app);
    }

    /// <summary>
    /// Joins GetUser of every connected row, with '|' between rows. BeforeLast removes the trailing
    /// '|'. Two rows give eight fields, four per user.
    /// </summary>
    public string GetUsers()
    {
        updateUsers = true;

        var sVVs = Users.Users.Items.Cast<Server_Users_Item>().Where(item => (bool)item.Connected);

        string retVal = string.Empty;
        foreach (Server_Users_Item item in sVVs)
            retVal += item.GetUser() + "|";

        retVal = retVal.BeforeLast("|");
        return retVal;
    }

    /// <summary>
    /// Returns seven values in this order: level, license count, user count, expiry, today's date,
    /// latest version and latest URL. The license count is the number of connected non-Demo rows
    /// with this email and app. The other license values come from the matching account, and the
    /// version values come from the last entry of the app's version list.
    /// </summary>
    public object[] GetLicenseInfo()
    {
        int nLicenses = 1;
        int nUsers = 0;
        string UpgradeExpires = "-";
        string UpgradeLevel = "Demo";

        var sVVs = Users.Users.Items.Cast<Server_Users_Item>().Where(item =>
            (bool)item.Connected && item.Email.v == Email.v && item.App.v == App.v && item.UpgradeLevel.v != "Demo");
        nLicenses = sVVs.Count();

        var sVA = Accounts.Accounts.Items.Cast<Server_Accounts_Item>().Where(item =>
            item.Email.v == Email.v && item.App.vStr == App.v).FirstOrDefault();
        if (sVA != null)
        {
            UpgradeLevel = sVA.UpgradeLevel.vStr;
            nUsers = sVA.Licenses.v;
            UpgradeExpires = sVA.Expires.v;
        }

        string LatestLogin = DateTime.Now.ToString("yyyy/MM/dd");
        string LatestVersion = "-";
        string LatestUrl = "-";

        var sVAV = Apps.Apps.Items.Cast<Server_Apps_List_Item>().Where(item => item.AppName.v == App.v).FirstOrDefault();
        if ((sVAV != null) && (sVAV.AppVersions.Length > 0))
        {
            Server_Apps_Item lastAppVersion = sVAV.AppVersion(sVAV.AppVersions.Length - 1);

            LatestVersion = lastAppVersion.AppVersion;
            LatestUrl = lastAppVersion.AppUrl;
        }

        object[] licenseInfo = new object[7] { UpgradeLevel, nLicenses, nUsers, UpgradeExpires, LatestLogin, LatestVersion, LatestUrl };
        return licenseInfo;
    }

    /// <summary>
    /// Works like GetLicenseInfo, with two differences. An empty account level becomes "?".
    /// LatestUrl is the URL of the version equal to userVersion, and stays "-" when no version
    /// matches.
    /// </summary>
    public object[] GetLicenseUpdateInfo(string userVersion)
    {
        int nLicenses = 1;
        int nUsers = 0;
        string UpgradeExpires = "-";
        string UpgradeLevel = "Demo";

        var sVVs = Users.Users.Items.Cast<Server_Users_Item>().Where(item =>
            (bool)item.Connected && item.Email.v == Email.v && item.App.v == App.v && item.UpgradeLevel.v != "Demo");
        nLicenses = sVVs.Count();

        var sVA = Accounts.Accounts.Items.Cast<Server_Accounts_Item>().Where(item =>
          item.Email.v == Email.v && item.App.vStr == App.v).FirstOrDefault();
        if (sVA != null)
        {
            UpgradeLevel = sVA.UpgradeLevel.GetVString();
            if (UpgradeLevel.IsEmpty())
                UpgradeLevel = "?";

            nUsers = sVA.Licenses.v;
            UpgradeExpires = sVA.Expires.v;
        }

        string LatestLogin = DateTime.Now.ToString("yyyy/MM/dd");
        string LatestVersion = "-";
        string LatestUrl = "-";

        var sVAV = Apps.Apps.Items.Cast<Server_Apps_List_Item>().Where(item => item.AppName.v == App.v).FirstOrDefault();
        if ((sVAV != null) && (sVAV.AppVersions.Length > 0))
        {
            Server_Apps_Item lastAppVersion = sVAV.AppVersion(sVAV.AppVersions.Length - 1);

            LatestVersion = lastAppVersion.AppVersion;
            for (int i = 0; i < sVAV.AppVersions.Length; i++)
                if (sVAV.AppVersion(i).AppVersion.v == userVersion)
                {
                    LatestUrl = sVAV.AppVersion(i).AppUrl;
                    break;
                }
        }

        object[] licenseInfo = new object[7] { UpgradeLevel, nLicenses, nUsers, UpgradeExpires, LatestLogin, LatestVersion, LatestUrl };
        return licenseInfo;
    }

    /// <summary>
    /// Writes one chunk at offset i, recreating the file when i is 0. It replies with the next
    /// offset so the client can send the following chunk. For example, i = 0 with 4096 bytes
    /// replies 4096. Paths outside webRoot are ignored without any reply.
    /// </summary>
    public void WriteFileBytes(string filename, long i, long n, byte[] bytes)
    {
        if (!InFolder(filename, webRoot))
            return;
        if (filename.Exists() && i == 0)
            RFile.Delete(filename);
        RFile.CreateDirectory(filename.BeforeLastIncluding("/"));
        FileStream fileStream = new FileStream(filename, i == 0 ? FileMode.Create : FileMode.Open);
        fileStream.Position = i;
        fileStream.Write(bytes, 0, bytes.Length);
        fileStream.Flush();
        fileStream.Close();

        i += bytes.Length;
        RunMethodNoWait("WriteFileBytes", filename, i);
    }

    /// <summary>
    /// Works like WriteFileBytes but stops replying once the offset reaches the total n.
    /// </summary>
    public void WriteFileBytes_Thread()
    {
        string filename = WriteFileBytes_filename;
        long i = WriteFileBytes_i;
        long n = WriteFileBytes_n;
        byte[] bytes = WriteFileBytes_bytes;

        if (filename.Exists() && i == 0)
            RFile.Delete(filename);
        RFile.CreateDirectory(filename.BeforeLastIncluding("/"));
        FileStream fileStream = new FileStream(filename, i == 0 ? FileMode.Create : FileMode.Open);
        fileStream.Position = i;
        fileStream.Write(bytes, 0, bytes.Length);
        fileStream.Flush();
        fileStream.Close();

        i += bytes.Length;
        if (i < n)
            RunMethodNoWait("WriteFileBytes", filename, i);
    }

    /// <summary>
    /// Runs the write on a background thread so that UpdateGui is not held up by disk I/O.
    /// </summary>
    public void WriteFile(string fromFilename, string toFilename, long i, long n, byte[] bytes)
    {
        WriteFile_fromFilename = fromFilename;
        WriteFile_toFilename = toFilename;
        WriteFile_i = i;
        WriteFile_n = n;
        WriteFile_bytes = bytes;
        writeFileThread = new Thread(WriteFile_Thread);
        writeFileThread.IsBackground = true;
        writeFileThread.Priority = System.Threading.ThreadPriority.Highest;
        writeFileThread.Start();
    }

    /// <summary>
    /// Writes the chunk only if the target file already exists. While the end n has not been
    /// reached, it asks the other side for the next chunk through GetFileBytes with the advanced
    /// offset.
    /// </summary>
    public void WriteFile_Thread()
    {
        string fromFilename = WriteFile_fromFilename;
        string toFilename = WriteFile_toFilename;
        long i = WriteFile_i;
        long n = WriteFile_n;
        byte[] bytes = WriteFile_bytes;

        FileStream fileStream = null;
        if (i == 0 && toFilename.Exists())
        {
            RFile.Delete(toFilename);
            fileStream = new FileStream(toFilename, FileMode.Create);
        }
        else if (i > 0 && toFilename.Exists())
            fileStream = new FileStream(toFilename, FileMode.Open);

        if (fileStream != null)
        {
            fileStream.Position = i;
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Flush();
            fileStream.Close();

            i += bytes.Length;
            if (i < n)
                RunMethodNoWait("GetFileBytes", fromFilename, toFilename, i, n);
        }
    }

    /// <summary>
    /// Sends one chunk starting at fileI, along with the total length, so the client can request
    /// the next offset. For example, with a length of 10000, a chunk size of 4096 and fileI of
    /// 8192, it sends 1808 bytes.
    /// </summary>
    public void ReadFileBytes(string filename, long fileI)
    {
        if (filename.Exists() && InFolder(filename, webRoot))
        {
            try
            {
                int bufferSize = RPackage.maxPacketSize;
                FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                long fileLength = fileStream.Length;
                int n = (fileLength - fileI < bufferSize) ? (int)(fileLength - fileI) : bufferSize;
                byte[] buffer = new byte[n];
                fileStream.Position = fileI;
                fileStream.Read(buffer, 0, n);
                fileStream.Close();
                fileStream = null;

                w += "RunMethodNoWait";
                w += "ReadFileBytes";
                w += new object[] { filename, fileI, fileLength, buffer };
                w.Flush();
            }
            catch (Exception e)
            {
                RBase.Write("Server ReadFileByte Exception ", e.ToString());
            }
        }
    }
    /// <summary>
    /// Sends only the file's length. When the file is missing or outside webRoot, a bare -1L is
    /// written with no tag.
    /// </summary>
    public void DownloadFileBytes(string filename)
    {
        if (filename.Exists() && InFolder(filename, webRoot))
        {
            FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            long fileLength = fileStream.Length;

            w += "RunMethodNoWait";
            w += "DownloadFileBytes";
            w += new object[] { filename, fileLength };
            w.Flush();
            fileStream.Close();
            fileStream = null;
        }
        else
        {
            w += -1L;
        }
    }
    /// <summary>
    /// Echoes the counter back incremented, so the client can follow round trips.
    /// </summary>
    public void TestConnection(int i)
    {
        RunMethodNoWait("TestConnection_Callback", i + 1);
    }
    /// <summary>
    /// Does not delete the file. It renames it with a "~" prefix in the same folder, for example
    /// "a/b/c.txt" becomes "a/b/~c.txt".
    /// </summary>
    public void DeleteFile(string filename)
    {
        if (filename.Exists() && InFolder(filename, webRoot))
        {
            RFile.Rename(filename, filename.BeforeLastIncluding("/") + "~" + filename.AfterLast("/"));
        }
    }
    public void GetFile(string fromFilename, string toFilename)
    {
        GetFileBytes(fromFilename, toFilename, 0);
    }
    /// <summary>
    /// Only starts the worker when the source exists. Otherwise no reply is sent.
    /// </summary>
    public void GetFileBytes(string fromFilename, string toFilename, long fileI)
    {
        if (fromFilename.Exists())
        {
            getFile_FromFilename = fromFilename;
            getFile_ToFilename = toFilename;
            getFile_I = fileI;
            getFileThread = new Thread(GetFile_Thread);
            getFileThread.IsBackground = true;
            getFileThread.Priority = System.Threading.ThreadPriority.Highest;
            getFileThread.Start();
        }
    }
    /// <summary>
    /// Reads one chunk at fileI and sends it under the "WriteFile" call with both names, the offset
    /// and the full length, so the receiver can ask for the next chunk.
    /// </summary>
    public void GetFile_Thread()
    {
        string fromFilename = getFile_FromFilename;
        string toFilename = getFile_ToFilename;
        long fileI = getFile_I;

        int bufferSize = RPackage.maxPacketSize;
        FileStream fileStream = new FileStream(fromFilename, FileMode.Open, FileAccess.Read);
        long fileLength = fileStream.Length;
        int n = (fileLength - fileI < bufferSize) ? (int)(fileLength - fileI) : bufferSize;
        byte[] buffer = new byte[n];
        RBase.Status("Downloading file " + fromFilename.AfterLast("\\"), 1);
        fileStream.Position = fileI;
        fileStream.Read(buffer, 0, n);
        fileStream.Close();

        w += "RunMethodNoWait";
        w += "WriteFile";
        w.obj = new object[] { fromFilename, toFilename, fileI, fileLength, buffer };
        w.Flush();

        RBase.UpdateStatus();
    }

    /// <summary>
    /// Returns "path|ticks|size", using UTC creation ticks. Both numbers are empty strings when the
    /// file is missing.
    /// </summary>
    public string GetFileData(string file)
    {
        string ticks = string.Empty;
        string size = string.Empty;

        if (file.Exists())
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
            size = fileInfo.Length.ToString();
            ticks = fileInfo.CreationTimeUtc.Ticks.ToString();
        }

        return file + "|" + ticks + "|" + size;
    }

    /// <summary>
    /// Returns four '|'-separated fields, in the order GetUsers clients expect.
    /// </summary>
    public string GetUser()
    {
        return UpgradeLevel.v.Append("|", Email.v, "|", Location.v, "|", App.v);
    }

    /// <summary>
    /// Runs on the GUI side. It handles a pending Login, refreshes Duration, and applies the
    /// 30-second silence timeout. It then runs at most one queued call, sending non-void results
    /// back under "RanMethod". After a disconnect the disconnected branch runs only once, because
    /// client is set to null.
    /// </summary>
    public override void UpdateGui()
    {
        base.UpdateGui();

        if (login && Connected)
            Login();

        if (Connected)
        {
            TimeSpan elapsedTime = DateTime.Now - startTime;
            Duration.v = elapsedTime.ToString_days();

            if ((DateTime.Now - time) > updateTimeSpan)
                Connected.v = false;

            // Taking one call per pass keeps each GUI update short, while later calls wait in the
            // list.
            RMethod rMethod = Connected ? runMethods.Dequeue() : null;
            if (rMethod != null)
            {
                if (rMethod.method != null)
                {
                    if (rMethod.method.ReturnType == typeof(void))
                        rMethod.method.Invoke(rMethod.methodClass, rMethod.args);
                    else
                    {
                        rMethod.result = rMethod.method.Invoke(rMethod.methodClass, rMethod.args);

                        w += "RanMethod";
                        w += rMethod.methodName;
                        w.obj = rMethod.result;
                        w.Flush();
                    }
                }
            }
        }
        else if (client != null)
        {
            Log.UserDisconnected(this);

            client.Close();   // ends the listening thread (.NET has no Thread.Abort)
            client = null;
        }
    }

    /// <summary>
    /// Emails the key of the first account matching both email and app. If there is no account and
    /// the app is the one named below, a purchase notice is emailed instead.
    /// </summary>
    public void EmailKeyToUser(string email, string app)
    {
        if (email.IsEmpty())
            return;

        bool foundAccount = false;
        foreach (Server_Accounts_Item account in Accounts.Accounts.Items)
        {
            if (account.Email.v == email && account.App.GetVString() == app)
            {
                account.EmailKey();
                foundAccount = true;
                break;
            }
        }

        if (!foundAccount && app == "Rockery")
        {
            string subject = "Rockery Key";
            string message = "No account was found for email: ".Append(email, "\r\n\r\nPlease purchase a key at http://www.shop.example/Rockery/Rockery.html");
            RBase.SendEmail(email, subject, message);
        }
    }

    /// <summary>
    /// Acts only when no account exists yet. SetupAccount uses this row's Email and App, not the
    /// parameters, so the second lookup finds the new account only when they agree. It then sets
    /// the Trial level and an expiry trialDays from today, for example today plus 30 days, and
    /// emails the key.
    /// </summary>
    public void RegisterForTrial(string email, string app, int trialDays)
    {
        if (email.IsEmpty())
            return;

        var sVA_1 = Accounts.Accounts.Items.Select(acc => new { a = acc, b = (Server_Accounts_Item)acc }).Where(a => a.b.Email.v == email && a.b.App.GetVString() == app).Select(a => a.b).FirstOrDefault();

        if (sVA_1 == null)
        {
            SetupAccount();
            var sVA_2 = Accounts.Accounts.Items.Select(acc => new { a = acc, b = (Server_Accounts_Item)acc }).Where(a => a.b.Email.v == email && a.b.App.GetVString() == app).Select(a => a.b).FirstOrDefault();
            if (sVA_2 != null)
            {
                sVA_2.UpgradeLevel.SetVString("Trial");
                sVA_2.Expires.v = (DateTime.Now + new TimeSpan(trialDays, 0, 0, 0)).ToString("yyyy/MM/dd");
                sVA_2.EmailKey();
            }
        }
    }


    /// <summary>
    /// A Demo row takes the email and account level of the first other row with the same IP and app
    /// that has a non-Demo level and an email, and the client is told the email through SetEmail.
    /// Only that first such row is examined.
    /// </summary>
    void Login()
    {
        if (UpgradeLevel.v == "Demo")
        {
            foreach (Server_Users_Item user in Users.Users.Items)
            {
                if (user.IP.v == IP.v && (string)user.App == App.v && user.UpgradeLevel.v != "Demo" && user.Email.v.IsNotEmpty())
                {
                    string email = user.Email.v;
                    foreach (Server_Accounts_Item account in Accounts.Accounts.Items)
                    {
                        if (account.Email.v == email && account.App.GetVString() == App.v)
                        {
                            RunMethodNoWait("SetEmail", email);
                            Email.v = email;
                            UpgradeLevel.v = account.UpgradeLevel;
                        }
                    }
                    break;
                }
            }
        }
        login = false;
    }

    /// <summary>
    /// Sends the whole file in one message. On an error, the message text goes in the filename slot
    /// with an empty byte array, so the callback always receives two arguments.
    /// </summary>
    public void DownloadFile(string filename)
    {
        if (filename.Exists() && InFolder(filename, webRoot))
        {
            try
            {
                byte[] bytes = System.IO.File.ReadAllBytes(filename);
                RunMethodNoWait("DownloadFile_Callback", filename, bytes);
            }
            catch (Exception ex)
            {
                RBase.Write("DownloadFile_Callback Error: <" + filename + ">: " + ex.ToString());
                RunMethodNoWait("DownloadFile_Callback", "Error: <" + filename + ">: " + ex.ToString(), new byte[0]);
            }
        }
        else
        {
            RBase.Write("DownloadFile_Callback Error: <" + filename + "> not found");
            RunMethodNoWait("DownloadFile_Callback", "Error: <" + filename + "> not found", new byte[0]);
        }
    }


    /// <summary>
    /// path is relative to webRoot, and the folder test rejects ".." escapes before anything is
    /// written.
    /// </summary>
    public void SaveProject(string path, byte[] bytes)
    {
        string filepath = webRoot + path;

        if (!InFolder(filepath, webRoot))
            return;

        RFile.CreateDirectory(filepath.BeforeLastIncluding("/"));
        System.IO.File.WriteAllBytes(filepath, bytes);
    }

    /// <summary>
    /// Each match has path cut off its front and its last two segments removed. For example,
    /// "u/p/x/f.prj" under path becomes "u/p".
    /// </summary>
    public void GetProjects(string path, string filename)
    {
        if (!InFolder(path, webRoot))
            return;
        string[] filenames = RFile.GetAllFiles(path, filename);
        if (filenames == null)
            return;

        for (int i = 0; i < filenames.Length; i++)
            filenames[i] = filenames[i].After(path).BeforeLast("/").BeforeLast("/");
        if (filenames.Length > 0)
            RunMethodNoWait("SetProjects", (object)filenames); // one argument: the array
    }

    /// <summary>
    /// Backslashes are turned into forward slashes in both path and results before the prefix is
    /// cut off, and only the filename segment is removed.
    /// </summary>
    public void GetAllProjects(string path, string filename)
    {
        string[] filenames = RFile.GetAllFiles(path, filename);
        if (filenames == null)
            return;

        path = path.ReplaceAll("\\", "/");
        for (int i = 0; i < filenames.Length; i++)
            filenames[i] = filenames[i].ReplaceAll("\\", "/").After(path).BeforeLast("/");

        if (filenames.Length > 0)
            RunMethodNoWait("GetAllProjects_Callback", (object)filenames);
    }


    /// <summary>
    /// Sends the tag, the method name and the argument array in one flush. A failed write marks the
    /// row disconnected so that UpdateGui closes the socket.
    /// </summary>
    void RunMethodNoWait(string methodName, params object[] args)
    {
        try
        {
            w += "RunMethodNoWait";
            w += methodName;
            w += args;
            w.Flush();
        }
        catch (Exception e)
        {
            RBase.Write("RunMethodNoWait(", methodName, "), Disconnected ", e.ToString());
            Connected.v = false;
        }
    }

    /// <summary>
    /// items holds alternating name and value entries. Each pair goes out as its own SetParameter
    /// message.
    /// </summary>
    void SetParameter(params object[] items)
    {
        int i = 0;
        while (i < items.Length)
        {
            try
            {
                w += "SetParameter";
                w.obj = items[i++];
                w.obj = items[i++];
                w.Flush();
            }
            catch (Exception)
            {
                Connected.v = false;
            }
        }
    }

    /// <summary>
    /// Closes both streams and the socket before the base class tears down the GUI.
    /// </summary>
    public override void EndGui()
    {
        if (client != null)
        {
            r.Close();
            w.Close();
            client.Close();
        }
        base.EndGui();
    }
}
