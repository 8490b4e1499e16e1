using System;
using System.Collections;
using System.Collections.Generic;
using LorriMex;

public partial class Server_Users
{
    /// <summary>
    /// Finds the location of each user whose Location is "?" or empty, one lookup per frame so the
    /// GUI stays live; users sharing an IP share one lookup. A failed lookup is logged and leaves
    /// "?", so a later Locate tries again.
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
                try {
                    location = RBase.GetLocationFromIP (user.IP.v);
                } catch (Exception e) {
                    location = "?";
                    if (server != null) {
                        server.Log.LogText ("Locate IP " + user.IP.v + " Error " + e.Message);
                    }
                }
                found [user.IP.v] = location;
                yield return null;
                if (i >= Users.Length || User (i) != user) {
                    i = -1;
                    continue;
                }
            }
            user.Location.v = location;
        }
        // New locations change the Location filter's items.
        if (showFilters) {
            showFilters.ResetFilters ();
        }
    }
}
