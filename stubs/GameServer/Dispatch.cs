// Part of the stand-in of the game's own server: the one place where requests are dispatched. Each file of
// commands adds its addresses (AddPath) and gateway commands (AddCommand) in its Add method, listed in the
// constructor below; another part adds a file of its own and one line there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal sealed class Dispatch
    {
        private readonly Dictionary<string, Func<Call, Reply>> _paths = new Dictionary<string, Func<Call, Reply>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Func<Call, JsonObject>> _commands = new Dictionary<string, Func<Call, JsonObject>>();
        private readonly TextWriter _log;
        internal readonly Store Store;

        internal Dispatch(Store store, TextWriter log)
        {
            Store = store;
            _log = log;
            TimeAddresses.Add(this);
            ActivityCommands.Add(this);
            UserCommands.Add(this);
            MailCommands.Add(this);
            SettingsCommands.Add(this);
            SocialCommands.Add(this);
            UploadCommands.Add(this);
            LevelServerCommands.Add(this);
        }

        /// <summary>An address (path without query) answered by handler; a path ending in '/' answers every address
        /// under it.</summary>
        internal void AddPath(string path, Func<Call, Reply> handler)
        {
            _paths[path] = handler;
        }

        /// <summary>A command of the gateway (the request's "cmd"); the handler's fields are sent with ret 0, cmd,
        /// devId, fbId and serverTime; a null answer is a server fault (ret -2).</summary>
        internal void AddCommand(string cmd, Func<Call, JsonObject> handler)
        {
            _commands[cmd] = handler;
        }

        internal Reply Answer(Call call)
        {
            Reply reply;
            Func<Call, Reply> handler;
            lock (Store)
            {
                if (call.Path.StartsWith("/gateway", StringComparison.OrdinalIgnoreCase)) reply = Gateway(call);
                else if (_paths.TryGetValue(call.Path, out handler) || _paths.TryGetValue(Folder(call.Path), out handler)) reply = handler(call);
                else reply = Reply.NotFound();
            }
            Log(call.Method + " " + call.Path + call.QueryString + (call.Json != null ? " " + Shorten(call.Json.ToJsonString(Reply.Plain)) : "")
                + " -> " + reply.Status + " " + Shorten(Encoding.UTF8.GetString(reply.Body)));
            return reply;
        }

        private Reply Gateway(Call call)
        {
            JsonObject request = call.Json;
            string cmd = request == null ? null : Call.Text(request, "cmd");
            Func<Call, JsonObject> handler;
            JsonObject answer = null;
            Store.See(call.DevId, call.FbId);
            if (cmd != null && _commands.TryGetValue(cmd, out handler)) answer = handler(call);
            JsonObject reply = answer ?? new JsonObject();
            reply["ret"] = answer == null ? -2 : 0;
            reply["cmd"] = cmd;
            if (request != null)
            {
                foreach (string key in new[] { "devId", "fbId" })
                    if (!reply.ContainsKey(key) && request.ContainsKey(key))
                        reply[key] = request[key] == null ? null : request[key].DeepClone();
            }
            reply["serverTime"] = Store.Now(call.DevId);
            return Reply.Json(reply);
        }

        private static string Folder(string path)
        {
            int slash = path.IndexOf('/', 1);
            return slash < 0 ? path : path.Substring(0, slash + 1);
        }

        private void Log(string line)
        {
            if (_log == null) return;
            lock (_log)
            {
                _log.WriteLine("[GameServer] " + line);
                _log.Flush();
            }
        }

        private static string Shorten(string text)
        {
            return text.Length <= 2000 ? text : text.Substring(0, 2000) + "…";
        }
    }

    /// <summary>One request: its method, path, query and body (the gateway's JSON in Json).</summary>
    internal sealed class Call
    {
        internal readonly string Method, Path, QueryString;
        internal readonly byte[] Body;
        internal readonly JsonObject Json;
        internal readonly Dictionary<string, string> Query = new Dictionary<string, string>();

        internal Call(string method, string path, string query, byte[] body)
        {
            Method = method;
            Path = path ?? "/";
            QueryString = query ?? "";
            Body = body ?? new byte[0];
            foreach (string pair in QueryString.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                Query[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            if (Body.Length > 0 && Method == "POST")
            {
                try { Json = JsonNode.Parse(Body) as JsonObject; }
                catch (System.Text.Json.JsonException) { Json = null; }
            }
        }

        /// <summary>The device id the request names (JSON body, else the query).</summary>
        internal string DevId
        {
            get
            {
                string id = Json != null ? Text(Json, "devId") : null;
                if (id == null) Query.TryGetValue("devId", out id);
                return id;
            }
        }

        internal string FbId
        {
            get
            {
                string id = Json != null ? Text(Json, "fbId") : null;
                if (id == null) Query.TryGetValue("fbId", out id);
                return id ?? "";
            }
        }

        /// <summary>A field as text (a string, or a number/bool written out); null when missing.</summary>
        internal static string Text(JsonObject json, string key)
        {
            JsonNode node;
            if (json == null || !json.TryGetPropertyValue(key, out node) || node == null) return null;
            JsonValue value = node as JsonValue;
            string s;
            if (value != null && value.TryGetValue(out s)) return s;
            return node.ToJsonString();
        }

        internal static long Number(JsonObject json, string key, long fallback)
        {
            string text = Text(json, key);
            long n;
            double d;
            if (text != null && long.TryParse(text, out n)) return n;
            if (text != null && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return (long)d;
            return fallback;
        }
    }

    internal sealed class Reply
    {
        /// <summary>JSON written with its characters as they are (no \u escapes of quotes, &lt; or non-ASCII).</summary>
        internal static readonly System.Text.Json.JsonSerializerOptions Plain = new System.Text.Json.JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        internal int Status = 200;
        internal string ContentType = "text/plain";
        internal byte[] Body = new byte[0];

        internal static Reply Text(string text)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(text) };
        }

        internal static Reply Json(JsonNode json)
        {
            return new Reply { ContentType = "application/json", Body = Encoding.UTF8.GetBytes(json.ToJsonString(Plain)) };
        }

        internal static Reply NotFound()
        {
            return new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("not found") };
        }
    }
}
