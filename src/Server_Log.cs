/*
 * Runs a TCP listener on a background thread and passes each accepted connection to the GUI
 * thread, which creates a user row for it. The thread stores the client, its IP and a placeholder
 * location in fields, then sets acceptingClient. UpdateGui builds the Server_Users_Item and clears
 * the flag, so only one accepted client is pending at a time. A single button label toggles
 * between starting and stopping the server. Log lines are timestamped, and connect and disconnect
 * notices are forwarded to connected clients that asked for user updates.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LorriMex;
using System;

[System.Serializable]
[RAtt (ERAtt.Name, "Log", ERAtt.Description, "TCP/IP Server Log")]
public class Server_Log : RTab
{
    public TcpClient tcpClient;
    public TcpListener server;
    public Thread serverThread;
    public bool ServerRunning = false;

    [RAtt (ERAtt.Name, "Launch Server", ERAtt.Description, "Launch Server")]
    public REntryMethod Method_LaunchServer;
    public void LaunchServer ()
    {
        // The button's label holds the state: "Launch Server" starts the listener and relabels the
        // button "Disconnect Server", and pressing "Disconnect Server" stops it and switches back.
        if (Method_LaunchServer.Name == "Launch Server") {
            // Listens on all network interfaces at Port, 4545.
            server = new TcpListener (IPAddress.Any, Port);
            try {
                server.Start ();
                ServerRunning = true;

                serverThread = new Thread (Listen_Thread);
                serverThread.Priority = System.Threading.ThreadPriority.Highest;
                serverThread.IsBackground = true;
                serverThread.Start ();

                LogText ("Launched Server");
                // The label changes only if starting succeeded; on an exception it stays "Launch
                // Server", so the next press retries.
                Method_LaunchServer.Name = "Disconnect Server";
            } catch (Exception e) {
                LogText ("Launch Server Error " + e.ToString ());
            }
        } else if (Method_LaunchServer.Name == "Disconnect Server") {
            StopListening ();
            LogText ("Disconnected Server");
            Method_LaunchServer.Name = "Launch Server";
        }
    }

    public override void StartGui ()
    {
        base.StartGui ();
        // Listening starts as soon as the tab's GUI starts.
        LaunchServer ();
    }

    public override void EndGui ()
    {
        StopListening ();
        base.EndGui ();
    }

    [RAtt (ERAtt.Name, "Clear", ERAtt.Description, "Delete all text in Server Log")]
    public REntryMethod Method_ClearServerLog;

    [RAtt (ERAtt.Name, "Server Log", ERAtt.Description, "Log of server events", ERAtt.TextArea)]
    public REntryString ServerLog;

    public void LogText (params string[] strs)
    {
        ServerLog.v = ServerLog.v.Append (strs);
        // Each call appends the given strings, then a space, the local time in 12-hour format with
        // AM/PM, and a newline.
        ServerLog.v = ServerLog.v.Append (" ", DateTime.Now.ToString ("MM/dd/yyyy hh:mm:ss tt"), "\n");
    }

    public void ClearServerLog ()
    {
        ServerLog.v = string.Empty;
    }

    public Server Server {
        get {
            return ParentTab as Server;
        }
    }

    public REntryList Users {
        get {
            return Server != null ? Server.Users.Users : null;
        }
    }

    /// <summary>
    /// Set by the listener thread and cleared on the GUI thread; volatile so each thread sees the
    /// other's write.
    /// </summary>
    private volatile bool acceptingClient;
    private TcpClient userClient;
    void AcceptClient ()
    {
        Server_Users_Item newUser = Users.AppendNewRowItem (Server.Users, true) as Server_Users_Item;
        newUser.ParentEntryList = Users;
        newUser.Location.v = location;
        newUser.IP.v = ipAddress;
        newUser.Client = userClient;
        // Clears every account row's cached app list, so each is rebuilt from the server's current
        // apps on its next request.
        for (int i = 0; i < Server.Accounts.Accounts.Length; i++) {
            Server.Accounts.Account (i).applications = null;
        }
    }

    private string location;
    private string ipAddress;
    private int Port = 4545;
    public override void UpdateGui ()
    {
        base.UpdateGui ();
        if (acceptingClient) {
            AcceptClient ();
            // The flag is cleared only after the row has been built, so the listener cannot
            // overwrite userClient, ipAddress or location before they are read.
            acceptingClient = false;
        }
    }

    void Listen_Thread ()
    {
        while (ServerRunning) {
            // Sleeps 100 ms at a time while a client is still waiting for the GUI thread or no
            // connection is pending, so AcceptTcpClient is called only when it will not block.
            if (acceptingClient || !server.Pending ()) {
                Thread.Sleep (100);
            } else {
                // One client is held at a time: the next waits in the listener's queue until
                // UpdateGui has taken this one.
                userClient = server.AcceptTcpClient ();
                userClient.SendBufferSize = RPackage.TcpBufferSize;
                userClient.ReceiveBufferSize = RPackage.TcpBufferSize;

                IPEndPoint ep = (IPEndPoint)userClient.Client.RemoteEndPoint;
                ipAddress = ep.Address.ToString ();
                location = "?";
                acceptingClient = true;
            }
        }
    }

    public void StopListening ()
    {
        if (!ServerRunning) {
            return;
        }
        try {
            ServerRunning = false;
            // Gives the listener loop a moment to see ServerRunning turn false before the listener
            // is stopped.
            Thread.Sleep (10);

            server.Stop ();
        } catch (Exception e) {
            LogText ("Stop Listening " + e.ToString ());
        }
    }

    public void UserDisconnected (Server_Users_Item user)
    {
        string name = user.GetUser ();
        foreach (Server_Users_Item desktop in Users.Items) {
            // Only connected clients that asked for user updates are notified; each notice is a
            // tag write, a name write, then a flush.
            if (desktop.Connected && desktop.updateUsers) {
                desktop.w += "UserDisconnected";
                desktop.w += name;
                desktop.w.Flush ();
            }
        }
    }

    public void UserConnected (string name, string email, string location, string app)
    {
        // Fields are joined with "|", so the result looks like "Ann|a@x|?|App".
        string user = name + "|" + email + "|" + location + "|" + app;
        foreach (Server_Users_Item desktop in Users.Items) {
            if (desktop.Connected && desktop.updateUsers) {
                desktop.w += "UserConnected";
                desktop.w += user;
                desktop.w.Flush ();
            }
        }
    }
}
