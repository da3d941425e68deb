// Part of the stand-in of the game's own server: its files (the data folder, read only) and what clients sent
// (the state folder: one JSON file a user it has seen, users/DEVID.json), and its clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal sealed class Store
    {
        internal readonly string StateDir, DataDir;
        /// <summary>The server's own address (http://127.0.0.1:PORT), for the addresses it hands out.</summary>
        internal string Address;

        internal Store(string stateDir, string dataDir)
        {
            StateDir = stateDir;
            DataDir = dataDir;
            Directory.CreateDirectory(Path.Combine(StateDir, "users"));
        }

        /// <summary>A JSON file of the data folder; null when it does not ship.</summary>
        internal JsonNode Data(string name)
        {
            string path = Path.Combine(DataDir, name);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        /// <summary>The server's clock: UTC epoch seconds.</summary>
        internal static long Clock()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The time for a user: the clock moved by the user's offset (/movetime).</summary>
        internal long Now(string devId)
        {
            JsonObject user = string.IsNullOrEmpty(devId) ? null : Find(devId);
            return Clock() + (user == null ? 0 : Call.Number(user, "timeOffset", 0));
        }

        /// <summary>The user of that device id, made on first sight.</summary>
        internal JsonObject User(string devId)
        {
            JsonObject user = Find(devId);
            if (user == null)
            {
                user = new JsonObject();
                user["devId"] = devId;
                user["fbId"] = "";
            }
            return user;
        }

        internal JsonObject Find(string devId)
        {
            string path = UserPath(devId);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null;
        }

        internal void Save(JsonObject user)
        {
            string path = UserPath(Call.Text(user, "devId"));
            File.WriteAllText(path + ".tmp", user.ToJsonString());
            File.Move(path + ".tmp", path, true);
        }

        /// <summary>Every user it has seen.</summary>
        internal List<JsonObject> Users()
        {
            List<JsonObject> users = new List<JsonObject>();
            foreach (string file in Directory.GetFiles(Path.Combine(StateDir, "users"), "*.json"))
            {
                JsonObject user = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
                if (user != null) users.Add(user);
            }
            return users;
        }

        /// <summary>Notes a request's user: its device id and Facebook id as last sent.</summary>
        internal void See(string devId, string fbId)
        {
            if (string.IsNullOrEmpty(devId)) return;
            JsonObject user = User(devId);
            user["fbId"] = fbId ?? "";
            user["lastSeen"] = Clock();
            Save(user);
        }

        private string UserPath(string devId)
        {
            string name = "";
            foreach (char c in devId ?? "")
                name += char.IsLetterOrDigit(c) && c < 128 || c == '-' || c == '_' ? c.ToString() : ((int)c).ToString("x4");
            return Path.Combine(StateDir, "users", name + ".json");
        }
    }
}
