using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorriMex;

public partial class Server_Users
{
    /// <summary>
    /// Finds the location of each user whose Location is "?" or empty; users sharing an IP share one
    /// lookup. The lookup asks an outside service, so it runs off the GUI thread while the coroutine
    /// waits a frame at a time; a failed lookup is logged and leaves the Location as it was.
    /// </summary>
    IEnumerator LocateIP_Coroutine ()
    {
        var found = new Dictionary<string, string> ();
        // The list is re-counted each pass, since rows can change while the coroutine waits.
        for (int i = 0; i < Users.Length; i++) {
            Server_Users_Item user = User (i);
            if (user.Location.v.IsNotEmpty () && user.Location.v != "?") {
                continue;
            }
            string location;
            if (!found.TryGetValue (user.IP.v, out location)) {
                string ip = user.IP.v;
                Task<string> lookup = Task.Run (() => RBase.GetLocationFromIP (ip));
                while (!lookup.IsCompleted) {
                    yield return null;
                }
                location = lookup.IsFaulted ? null : lookup.Result;
                if (lookup.IsFaulted && server != null) {
                    server.Log.LogText ("Locate IP " + ip + " Error " + lookup.Exception.GetBaseException ().Message);
                }
                found [ip] = location;
                if (i >= Users.Length || User (i) != user) {
                    i = -1;
                    continue;
                }
            }
            if (location != null) {
                user.Location.v = location;
            }
        }
        // New locations change the Location filter's items.
        if (showFilters) {
            showFilters.ResetFilters ();
        }
    }
}
