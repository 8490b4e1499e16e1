/*
 * Connects a chat client to a server over TCP, announces the user's name, email, IP, location and
 * app, and then exchanges tagged messages through the stream pair r and w. A background listener
 * thread reads each incoming tag and queues user joins, leaves, requested method calls and
 * returned results in lists it locks. UpdateGui, run each frame on the main thread, takes at most
 * one item from each list per frame, invokes the reflected methods and writes any result back. It
 * also sends a keep-alive after ten seconds without output. Connect must succeed before any send,
 * since it creates w; when IsConnected turns false while TcpServer is still set, the next
 * UpdateGui closes the socket and resets the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;

using LorriMex;

using UnityEngine;

using System.Runtime.InteropServices;

[Serializable]
[RAtt(ERAtt.Name, "Tcp", ERAtt.Description, "Chat TCP/IP settings")]
public class Module_Chat_Tcp : RTab
{
    /// <summary>
    /// When true and Remote is unchecked, Connect and the IP lookup use the loopback address; it
    /// also decides whether Remote is shown.
    /// </summary>
    private bool testing = true;
    /// <summary>
    /// The same port is used for the loopback and the remote host.
    /// </summary>
    private int Port = 4545;

    [RAtt(ERAtt.Name, "Update Exists", ERAtt.Description, "Install new update for Chat",
        ERAtt.ShowIf, "updateExists", true)]
    public REntryMethod Method_DownloadUpdate;

    [RAtt(ERAtt.Name, "Test Download", ERAtt.Description, "Test File Download")]
    public REntryMethod Method_TestDownload;

    /// <summary>
    /// Visible only while testing is true; when unchecked, the client connects to the loopback
    /// address.
    /// </summary>
    [RAtt(ERAtt.Name, "Remote", ERAtt.Description, "Run on Server as opposed to testing on local pc", ERAtt.Val, true,
        ERAtt.ShowIf, "testing", true)]
    public REntryBool Remote;
    /// <summary>
    /// Read-only while connected, because the name is sent to the server at connect time and later
    /// used to leave the user's own entry out of the user list.
    /// </summary>
    [RAtt(ERAtt.Name, "Chat Name", ERAtt.Description, "Enter chat name", ERAtt.ReadOnly, "IsConnected", true)]
    public REntryString ChatName;
    [RAtt(ERAtt.Name, "Email", ERAtt.Description, "Enter Email Address", ERAtt.ReadOnly, "IsConnected", true)]
    public REntryString Email;
    /// <summary>
    /// Also serves as connection state: non-null with IsConnected false means the teardown branch
    /// of UpdateGui runs on the next frame.
    /// </summary>
    private TcpClient TcpServer;
    /// <summary>
    /// Reader and writer over the same NetworkStream; r is read only by the listener thread, while
    /// w is written from the main thread and from WriteFile_Thread through RunMethodNoWait.
    /// </summary>
    public RLoadStream r;
    public RSaveStream w;
    /// <summary>
    /// Results of earlier requests, keyed to a local methodName + "_Callback" method; filled by the
    /// listener and drained in UpdateGui.
    /// </summary>
    List<RMethod> ranMethods = new List<RMethod>();
    /// <summary>
    /// Calls the server asked this client to run, limited to the names in serverMethods.
    /// </summary>
    List<RMethod> runMethods = new List<RMethod>();
    // the methods the server (a file copy) and other Chat clients (a message) run here; no other method is run
    static readonly string[] serverMethods = { "Chat", "WriteFile" };
    List<RUser> connectedUsers = new List<RUser>();
    List<RUser> disconnectedUsers = new List<RUser>();
    /// <summary>
    /// Time of the last write; every successful send resets it, so Checkup goes out only after ten
    /// seconds of silence.
    /// </summary>
    DateTime time = DateTime.Now;
    TimeSpan updateTimeSpan = System.TimeSpan.FromSeconds(10);
    public Thread serverThread = null;

    [RAtt(ERAtt.Name, "Connect", ERAtt.Description, "Connect to the Server")]
    public REntryMethod Method_Connect;
    /// <summary>
    /// Set true only after a successful Connect; set false by pressing Disconnect, by any failed
    /// write, or when the listener thread throws.
    /// </summary>
    private bool IsConnected;

    [RAtt(ERAtt.Name, "Users", ERAtt.Description,
        "List of online users.  Select one or more (ctrl-click number) for chatting")]
    public REntryList Users;
    [RAtt(ERAtt.Name, "Clear", ERAtt.Description, "Delete all text in chat textbox.")]
    public REntryMethod Method_ClearText;
    [RAtt(ERAtt.Name, "Chat Text", ERAtt.Description, "Text from previous chat sessions", ERAtt.TextArea)]
    public REntryString ChatText;
    [RAtt(ERAtt.Name, "Text to send", ERAtt.Description, "Text to send to selected users", ERAtt.TextArea)]
    public REntryString TextToSend;

    [RAtt(ERAtt.Name, "Send", ERAtt.Description, "Send Text to selected users")]
    public REntryMethod Method_SendText;

    [RAtt(ERAtt.Name, "Read", ERAtt.Description, "Read incoming text aloud using computer voice")]
    public REntryBool ReadText;
    /// <summary>
    /// Slider from -10 to 16, default 4; the value is passed straight to SetVoiceRate.
    /// </summary>
    [RAtt(ERAtt.Name, "Rate", ERAtt.Description, "Speed of talking voice", ERAtt.Format, "##0",
	    ERAtt.Slider, ERAtt.Val, 4, ERAtt.MinMax, -10, 16, ERAtt.ShowIf, "ReadText", true)]
    public REntryInt Rate;

    #region Voice DLL
    /// <summary>
    /// Native speech functions; every call site first checks VoiceAvailable() &gt; 0 before using
    /// the others.
    /// </summary>
    [DllImport("Voice_speaker.dll")]
    static extern int VoiceAvailable();

    [DllImport("Voice_speaker.dll")]
    static extern void InitVoice();

    [DllImport("Voice_speaker.dll")]
    static extern void Say(string ttospeak);

    [DllImport("Voice_speaker.dll")]
    static extern void SetVoiceVolume(int volume);

    [DllImport("Voice_speaker.dll")]
    static extern void SetVoiceRate(int rate);
    #endregion

    public Module_Chat_Tcp()
    {
    }

    /// <summary>
    /// Opens the update page in a new browser window through Unity's ExternalEval and then quits
    /// the application.
    /// </summary>
    public void DownloadUpdate()
    {
        Application.ExternalEval("window.open('http://updates.example/Unity/Chat/','_blank')");
        Application.Quit();
    }

	/// <summary>
	/// Hand the arguments of WriteFile to WriteFile_Thread, which takes no parameters; the thread
	/// copies them into locals as its first step.
	/// </summary>
	string WriteFile_fromFilename;
	string WriteFile_toFilename;
	long WriteFile_i;
	long WriteFile_n;
	byte[] WriteFile_bytes;
	
	/// <summary>
	/// Receives one chunk of a file copy: i is the chunk's byte offset in the target and n the
	/// total file length.
	/// </summary>
	public void WriteFile(string fromFilename, string toFilename, long i, long n, byte[] bytes)
	{
		Log("fromFilename = ", fromFilename, ", ", i, "/", n);
		// GetFullPath resolves relative and ".." parts before the prefix test, so a name such as
		// ExePath + "..\x" fails the test and is ignored.
		if (!System.IO.Path.GetFullPath(toFilename).StartsWith(System.IO.Path.GetFullPath(RFile.ExePath)))
			return;   // a copy is written only in the program's folder, where TestDownload asks for it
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
	
	// Do the actual write file processing in a separate
	// thread so it doesn't bog done the main UI thread
	Thread writeFileThread;
    /// <summary>
    /// Offset 0 deletes any old target and creates a new file; a later offset appends only when the
    /// file already exists, otherwise the chunk is dropped and no further chunk is requested. For
    /// example, with n = 10000 and a first chunk of 4096 bytes, i becomes 4096, which is less than
    /// n, so GetFileBytes asks for the rest from offset 4096; once i reaches 10000, the chain
    /// stops.
    /// </summary>
    public void WriteFile_Thread()
	{
		string fromFilename = WriteFile_fromFilename;
		string toFilename = WriteFile_toFilename;
		long i = WriteFile_i;
		long n = WriteFile_n;
	    byte[] bytes = WriteFile_bytes;
	    System.IO.FileStream fileStream = null;
	    if (i == 0)
	    {
	        if (toFilename.Exists()) RFile.Delete(toFilename);
	        fileStream = new System.IO.FileStream(toFilename, System.IO.FileMode.Create);
	    }
	    else if (i > 0 && toFilename.Exists())
	    {
	        fileStream = new System.IO.FileStream(toFilename, System.IO.FileMode.Append);
	    }
	    if (fileStream != null)
	    {
	        // In Append mode, .NET throws if the position is set before the current end of the
	        // file, so chunks must arrive in order and i must equal the file's length.
	        fileStream.Position = i;
	        fileStream.Write(bytes, 0, bytes.Length);
	        fileStream.Flush();
	        fileStream.Close();
	        i += bytes.Length;
	        if (i < n)
	        {
                RunMethodNoWait("GetFileBytes", fromFilename, toFilename, i, n);
            }
        }
    }

    /// <summary>
    /// Asks the server to send a fixed source file to the program folder; the data comes back as
    /// WriteFile calls, each of which requests the next chunk.
    /// </summary>
    public void TestDownload()
    {
        RunMethodNoWait("GetFile", "C:\\Users\\exampleuser\\Documents\\Unity - Copy\\File IO Test.txt",
            RFile.ExePath + "File IO Test.txt");
    }

    // called on initialization before DrawGui is first called
    public override void StartGui()
    {
        base.StartGui();
        Users.Items.Clear();

        // Speech is set up only when the native library reports a voice; the volume is set to full
        // and the rate comes from the slider.
        if (VoiceAvailable() > 0)
        {
            InitVoice();
            SetVoiceVolume(100);
            SetVoiceRate(Rate);
        }
    }

    /// <summary>
    /// Toggles on the button caption: "Connect" opens the connection, and any other caption only
    /// clears IsConnected so that UpdateGui performs the teardown.
    /// </summary>
    public void Connect()
    {
        if (Method_Connect.Name == "Connect")
        {
            TcpServer = new TcpClient();
            try
            {
                if (testing && !(bool)Remote)
                {
                    TcpServer.Connect(System.Net.IPAddress.Parse("127.0.0.1"), Port);
                }
                else
                {
                    TcpServer.Connect("chatserver.example", Port);
                }
                NetworkStream networkStream = TcpServer.GetStream();
                r = new RLoadStream(networkStream);
                w = new RSaveStream(networkStream);

                string chatName = ChatName.v;
                string email = Email.v;
                string ipAddress = testing && !(bool)Remote ? "127.0.0.1" : RBase.GetIPAddress();   // a local test asks no outside service
                string location = RBase.GetLocationFromIP(ipAddress);
                string app = RPackage.This.Package.ToString();
                // Sends the name and value pairs to the server, one SetParameter message per pair.
                SetParameter("Name", chatName,
                    "Email", email,
                    "IP", ipAddress,
                    "Location", location,
                    "App", app);

                // Announces this client to the server; other clients receive it as a UserConnected
                // record.
                RunMethodNoWait("UserConnected", chatName, email, location, app);
                serverThread = new Thread(() => { try { Listen_Thread(); } catch (Exception) { IsConnected = false; } });   // a read on the closed socket ends the thread and the connection
                serverThread.IsBackground = true;
                serverThread.Priority = System.Threading.ThreadPriority.Highest;
                serverThread.Start();
                time = DateTime.Now;
            }
            catch (Exception e)
            {
                // TcpServer is left assigned while IsConnected stays false, so the next UpdateGui
                // runs the teardown branch, which closes the socket and keeps the caption as
                // "Connect".
                RBase.Write("Client Connect ", e);
                return;
            }
            // Reached only when no exception occurred; the GetUsers reply comes back as a
            // RanMethod message and is handled by GetUsers_Callback.
            Method_Connect.Name = "Disconnect";
            IsConnected = true;
            RunMethodNoWait("GetUsers");
        }
        else
        {
            IsConnected = false;
        }
    }

    // don't return anything, because the server won't return anything (can't)
    private void RunMethodNoWait(string methodName, params object[] args)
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

    public void Log(params object[] strs)
    {
        RBase.Write("Module_Chat_Tcp: ".Append(ChatName.v, ": ").Append(strs));
    }

    /// <summary>
    /// Reads one tag, then exactly the values that tag carries, and repeats until an empty string
    /// is read. Unknown tags read nothing more, so the next value is taken as a tag. An exception
    /// leaves the loop through the lambda in Connect.
    /// </summary>
    public void Listen_Thread()
    {
        string s = (string)r;
        while (s.IsNotEmpty())
        {
            switch (s)
            {
                case "UserConnected":
                    {
                        RUser user = new RUser((string)r);
                        // Only users of the Chat or GSE apps are queued; records from other apps
                        // are read and discarded.
                        if (user.app == "Chat" || user.app == "GSE")
                            lock (connectedUsers) connectedUsers.Add(user);
                        break;
                    }
                case "UserDisconnected":
                    {
                        RUser user = new RUser((string)r);
                        if (user.app == "Chat" || user.app == "GSE")
                            lock (disconnectedUsers) disconnectedUsers.Add(user);
                        break;
                    }
                case "RunMethodNoWait":
                    {
                        RMethod runMethod = new RMethod() { methodClass = this, methodName = (string)r, args = (object[])r };
                        if (runMethod.args.IsEmpty())
                        {
                            runMethod.method = runMethod.methodClass.GetType().GetMethod(runMethod.methodName);
                        }
                        else
                        {
                            runMethod.argTypes = new Type[runMethod.args.Length];
                            // The lookup matches the runtime types exactly. For example, WriteFile
                            // arrives with (string, string, long, long, byte[]) and finds the
                            // public WriteFile overload. A null argument throws here, which ends
                            // the listener and marks the connection as lost.
                            for (int i = 0; i < runMethod.args.Length; i++) runMethod.argTypes[i] = runMethod.args[i].GetType();
                            runMethod.method = runMethod.methodClass.GetType().GetMethod(runMethod.methodName, runMethod.argTypes);
                        }
                        // A method name outside serverMethods is dropped. A listed name whose
                        // types match no overload is queued with a null method, which UpdateGui
                        // skips.
                        if (serverMethods.Contains(runMethod.methodName)) lock (runMethods) runMethods.Add(runMethod);
                        break;
                    }
                case "RanMethod":
                    {
                        // The callback name is the request name plus "_Callback"; for example, a
                        // GetUsers result is routed to GetUsers_Callback(string).
                        RMethod ranMethod = new RMethod() { methodName = (string)r, result = r.obj };
                        if (ranMethod.result == null)
                        {
                            // A null result has no type to match, so the parameterless callback
                            // overload is looked up.
                            ranMethod.method = GetType().GetMethod(ranMethod.methodName + "_Callback");
                        }
                        else
                        {
                            // argTypes can't be null!
                            ranMethod.argTypes = new Type[] { ranMethod.result.GetType() };
                            ranMethod.method = GetType().GetMethod(ranMethod.methodName + "_Callback", ranMethod.argTypes);
                            ranMethod.args = new object[] { ranMethod.result };
                        }
                        lock (ranMethods) ranMethods.Add(ranMethod);
                        break;
                    }
                case "SetParameter":
                    {
                        // Reads the entry name and looks it up; only string entries receive the
                        // value.
                        string name = (string)r.obj;
                        REntry entry = GetEntryWithName(name);
                        if (entry is REntryString)
                        {
                            REntryString entryS = entry as REntryString;
                            entryS.v = (string)r.obj;
                        }
                        break;
                    }
            }

            if (s.IsNotEmpty()) s = (string)r;
        }
    }

    /// <summary>
    /// The reply is a flat pipe-separated list with four fields per user, read in steps of four.
    /// For example, "A|a@x|L1|Chat|B|b@x|L2|GSE" adds A and B. Empty names and the user's own chat
    /// name are skipped.
    /// </summary>
    public void GetUsers_Callback(string users)
    {
        Users.Items.Clear();
        string[] items = users.Split('|');
        for (int i = 0; i < items.Length; i += 4)
        {
            if (items[i].IsNotEmpty() && items[i] != ChatName.v) AddNewUser(items[i], items[i + 1], items[i + 2], items[i + 3]);
        }
    }

    public void GetFileData_Callback(string filedate)
    {
        // filedate is from Web View file (WebPlayer Build not supported)
        string[] s = filedate.Split('|');
        // Field 1 holds DateTime ticks and field 2 holds the file size; DateTime comparison uses
        // ticks only, so the web value is compared directly with the local UTC creation time.
        DateTime dateTimeWeb = new DateTime(s[1].ToLong());
        long fileSizeWeb = s[2].ToLong();

        // filename is for local file
        string filename = RFile.ExePath + "Chat.exe";

        // isn't local file available (won't be in WebView)
        if (filename.Exists())
        {
            // creation date is for local file
            System.IO.FileInfo fi = new System.IO.FileInfo(filename);
            long fileSize = fi.Length;
            DateTime dateTime = fi.CreationTimeUtc;

            string fromfile = @"C:\Users\ExampleUser\sitebuilder\sites\ExampleSite\Unity\Chat\chat_setup.exe";

            // Get date of web's file and compare to local date
            if (dateTimeWeb < dateTime)
            {
                RunMethodNoWait("GetFile", fromfile);
            }
            else if (dateTimeWeb == dateTime && fileSize < fileSizeWeb)
            {
                RunMethodNoWait("GetFileBytes", fromfile, fileSize);
            }
        }
    }

    // adds a new user to the list box of users (client side)
    public void AddNewUser(string name, string email, string location, string app)
    {
        Module_Chat_Tcp_User user = Users.AppendNewRowItem(this, true) as Module_Chat_Tcp_User;
        user.ParentTab = ParentTab;
        user.ParentEntryList = Users;
        user.name = "User Item " + name;
        user.ChatName.v = name;
        user.Email.v = email;
        user.Location.v = location;
        user.App.v = app;
    }

    // called on each frame after StartGui
    public override void UpdateGui()
    {
        base.UpdateGui();
        // if connected to the Chat Server
        if (IsConnected)
        {
            // send server a keep-alive message
            if (DateTime.Now - time > updateTimeSpan)
            {
                RunMethodNoWait("Checkup");
                time = DateTime.Now;
            }

            // ranMethods are sent back from the Method that was previously run (from the server)
            if (ranMethods.Count > 0)
            {
                // At most one result is handled per frame; callback exceptions are logged and the
                // loop goes on.
                RMethod m = ranMethods.Dequeue();
                if (m.method != null)
                {
                    try
                    {
                        // Empty arguments are passed as null, the form Invoke accepts for a
                        // parameterless method.
                        m.method.Invoke(this, m.args.IsEmpty() ? null : m.args);
                    }
                    catch (Exception e)
                    {
                        Log("ranMethod error: ", m.methodName, "(", m.args, ") = ", e.ToString());
                    }
                }
            }

            if (connectedUsers.Count > 0)
            {
                RUser connectedUser = connectedUsers.Dequeue();
                AddNewUser(connectedUser.name, connectedUser.email, connectedUser.location, connectedUser.app);
            }
            if (disconnectedUsers.Count > 0)
            {
                RUser disconnectedUser = disconnectedUsers.Dequeue();
                // Rows are matched through the RUser operator, which compares name, email and
                // location but not app.
                foreach (Module_Chat_Tcp_User user in Users.Items)
                {
                    if (user == disconnectedUser)
                    {
                        Users.Items.Remove(user);
                        // Leaving the loop right after Remove means the modified collection is not
                        // enumerated again.
                        break;
                    }
                }
            }

            // runMethods are sent from the Server to this client, to run the indicated Method
            if (runMethods.Count > 0)
            {
                RMethod m = runMethods.Dequeue();
                if (m.method != null)
                {
                    // If the method doesn't return anything, the we don't need to send anything back to the server
                    if (m.method.ReturnType == typeof(void))
                    {
                        // A void method sends nothing back; other methods have their return value
                        // written as a RanMethod message with the method name.
                        m.method.Invoke(m.methodClass, m.args);
                    }
                    // Or, return what the Method returns
                    else
                    {
                        m.result = m.method.Invoke(m.methodClass, m.args);
                        w += "RanMethod";
                        w += m.methodName;
                        w.obj = m.result;
                        w.Flush();
                        time = DateTime.Now;
                    }
                }
            }
        }
        // if Chat Server connection lost
        else if (TcpServer != null)
        {
            try
            {
                // A best-effort notice; a write failure is ignored because the socket is closed
                // anyway.
                w += "Disconnect";
                w.Flush();
                time = DateTime.Now;
            }
            catch (Exception) { }

            Thread.Sleep(1000);
            // Closing the socket makes the listener's blocked read throw, which ends that thread.
            TcpServer.Close();
            TcpServer = null;
            serverThread = null;   // closing the socket ended it (.NET has no Thread.Abort)
            Method_Connect.Name = "Connect";
            Users.Items.Clear();
        }
        // if not connected to the Chat Server
        else
        {
            // Appends " [Warning]" to a description while its field is empty, and restores the
            // original text once the field is filled.
            ChatName.Description = ChatName.OriginalDescription +
                                   (ChatName.v.IsEmpty() ? " [Warning]" : string.Empty);
            Email.Description = Email.OriginalDescription + (Email.v.IsEmpty() ? " [Warning]" : string.Empty);
        }
    }

    // called back from another Chat Client
    public void Chat(string fromChatName, string s)
    {
        ChatText.v += "\n" + fromChatName + ": " + s;
        if (ReadText)
        {
            Module_BookReader_Settings.Speak(fromChatName + " says, " + s);
        }
    }

    /// <summary>
    /// Static, so it can be used without an instance; empty text and a missing voice both make it
    /// do nothing.
    /// </summary>
    public static void Speak(string s)
    {
        if (VoiceAvailable() > 0 && s.IsNotEmpty())
        {
            Say(s);
        }
    }

    /// <summary>
    /// Closes the reader, the writer and the socket only if a connection object exists.
    /// </summary>
    public override void EndGui()
    {
        if (TcpServer != null)
        {
            r.Close();
            w.Close();
            TcpServer.Close();
        }
        base.EndGui();
    }

    /// <summary>
    /// Consumes two items per iteration, so ten items become five messages. With an odd count, the
    /// last name is written and reading its value throws, which marks the connection as lost and
    /// ends the loop.
    /// </summary>
    private void SetParameter(params object[] items)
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
            }
        }
    }

    public string IsOk()
    {
        return "Ok";
    }

    public void ClearText()
    {
        ChatText.v = string.Empty;
    }

    /// <summary>
    /// Builds name|email|location triples for each checked row, cut at the final pipe, so two
    /// checked users give "A|a@x|L1|B|b@x|L2". Only a non-empty list is sent.
    /// </summary>
    public void SendText()
    {
        string userString = string.Empty;
        foreach (Module_Chat_Tcp_User user in Users.Items)
        {
            if (user.Connect)
            {
                userString += user.ChatName.v + "|" +
                              user.Email.v + "|" +
                              user.Location.v + "|";
            }
        }
        userString = userString.BeforeLast("|");
        if (userString.IsNotEmpty())
        {
            // The server is asked to run Chat on each listed client with this user's name and the
            // text.
            RunMethodNoWait("RunClientMethod", userString, "Chat", new object[] { ChatName.v, TextToSend.vStr });   // the last argument is the params array
            ChatText.v += "\n" + ChatName + ": " + TextToSend.vStr;
            TextToSend.v = string.Empty;
        }

    }

    /// <summary>
    /// Reacts only to saved changes of Rate: it applies the new rate and speaks it as audible
    /// feedback.
    /// </summary>
    public override void ValueChanged(REntry entry, object prevVal, bool save)
    {
        if (save && entry == Rate)
        {
            if (VoiceAvailable() > 0)
            {
                SetVoiceRate(Rate);
                if (save)
                {
                    Speak("Speed is " + Rate.v);
                }
            }
        }
        base.ValueChanged(entry, prevVal, save);
    }
}

/// <summary>
/// One row of the Users list: read-only details of a user, plus a Connect checkbox that marks the
/// user as a SendText recipient.
/// </summary>
[Serializable]
public class Module_Chat_Tcp_User : RTab
{
    [RAtt(ERAtt.Name, "Chat", ERAtt.Description, "Connect to this user for chat")]
    public REntryBool Connect;
    [RAtt(ERAtt.Name, "Chat Name", ERAtt.Description, "User's chat name", ERAtt.ReadOnly)]
    public REntryString ChatName;
    [RAtt(ERAtt.Name, "Email", ERAtt.Description, "User's Email Address", ERAtt.ReadOnly)]
    public REntryString Email;
    [RAtt(ERAtt.Name, "Location", ERAtt.Description, "User's IP Address Location (country, state, city)",
        ERAtt.ReadOnly)]
    public REntryString Location;
    [RAtt(ERAtt.Name, "App", ERAtt.Description, "User's Application", ERAtt.ReadOnly)]
    public REntryString App;

    public Module_Chat_Tcp_User()
    {
    }
}

/// <summary>
/// A user record parsed from "name|email|location|app"; a string with fewer than four fields throws
/// in the constructor.
/// </summary>
public class RUser
{
    public string name;
    public string email;
    public string location;
    public string app;

    public RUser()
    {
    }

    public RUser(string s)
    {
        string[] items = s.Split('|');
        name = items[0];
        email = items[1];
        location = items[2];
        app = items[3];
    }

    /// <summary>
    /// True only for a Server_Users_Item or Module_Chat_Tcp_User that matches by the operators
    /// below; another RUser always gives false.
    /// </summary>
    public override bool Equals(object p)
    {
        if (p is Server_Users_Item) return (Server_Users_Item)p == this;
        else if (p is Module_Chat_Tcp_User) return (Module_Chat_Tcp_User)p == this;
        return false;
    }

    /// <summary>
    /// Hashes all four fields, including app, which the equality operators ignore.
    /// </summary>
    public override int GetHashCode()
    {
        return (this.name + this.email + this.location + this.app).GetHashCode();
    }

    /// <summary>
    /// Matches a list row by chat name, email and location; app is not compared.
    /// </summary>
    public static bool operator ==(Module_Chat_Tcp_User a, RUser b)
    {
        return a.ChatName.v == b.name && a.Email.v == b.email && a.Location.v == b.location;
    }

    public static bool operator !=(Module_Chat_Tcp_User a, RUser b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Compares the item's UpgradeLevel with the user's name, together with email and location.
    /// </summary>
    public static bool operator ==(Server_Users_Item a, RUser b)
    {
        return a.UpgradeLevel.v == b.name && a.Email.v == b.email && a.Location.v == b.location;
    }

    public static bool operator !=(Server_Users_Item a, RUser b)
    {
        return !(a == b);
    }
}
