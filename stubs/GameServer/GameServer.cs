// Stand-in for the game's server (http://api.backend.example): sign-in sessions, ghosts kept per level and player, ghost files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace Servers
{
    /// <summary>
    /// Every call is a POST to / naming its page in header "p"; answers are JSON with a "code". "auth" (body:
    /// the player's id) opens a session; other pages need header SessionID of an open session, else code 401 (also as the HTTP status).
    /// </summary>
    public class GameServer
    {
        public const string Host = "api.backend.example";

        class Ghost { public string level, player; }

        readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        readonly Dictionary<string, Ghost> ghosts = new Dictionary<string, Ghost>();
        int next;

        /// <summary>The ghost files served at http://api.backend.example/ghosts/&lt;id&gt;.ggg.</summary>
        public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();

        public Response Answer(Request r)
        {
            lock (this)
            {
                if (r.Method == "GET" && r.Path.StartsWith("/ghosts/") && r.Path.EndsWith(".ggg"))
                {
                    byte[] bytes;
                    return Files.TryGetValue(r.Path.Substring(8, r.Path.Length - 12), out bytes) ? new Response { ContentType = "application/octet-stream", Body = bytes } : Response.NotFound();
                }
                string page = r.Header("p");
                if (page == "auth")
                {
                    string sid = "S" + ++next;
                    sessions[sid] = Encoding.UTF8.GetString(r.Body);
                    return Response.Json("{\"code\":200,\"sid\":\"" + sid + "\"}");
                }
                string player;
                if (!sessions.TryGetValue(r.Header("SessionID") ?? "", out player))
                    return new Response { Status = 401, Body = Encoding.UTF8.GetBytes("{\"code\":401}") };
                switch (page)
                {
                    case "submitGhost":
                        string id = Keep(r.Header("level"), player, r.Body);
                        return Response.Json("{\"code\":200,\"ghost\":\"" + id + "\"}");
                    case "getGhost":
                        Ghost ghost;
                        string ghostID = r.Header("ghost") ?? "";
                        if (!ghosts.TryGetValue(ghostID, out ghost))
                            return Response.Json("{\"code\":404}");
                        return Response.Json("{\"code\":200,\"url\":\"http://" + Host + "/ghosts/" + ghostID + ".ggg\",\"friendID\":\"" + ghost.player + "\"}");
                }
                return Response.Json("{\"code\":404}");
            }
        }

        /// <summary>Keeps a player's ghost for a level, in place of the one they sent before; returns its id.</summary>
        public string Keep(string level, string player, byte[] bytes)
        {
            lock (this)
            {
                foreach (var g in ghosts)
                    if (g.Value.level == level && g.Value.player == player) { ghosts.Remove(g.Key); Files.TryRemove(g.Key, out _); break; }
                string id = "G" + ++next;
                ghosts[id] = new Ghost { level = level, player = player };
                Files[id] = bytes;
                return id;
            }
        }
    }
}
