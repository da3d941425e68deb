// Part of the stand-in of the game's own server: the level editor's level server (src/LevelEditor/LE_CS.cs), under
// /levelserver/. Its designers and their passwords, and the content versions it offers, come from
// data/levelServer.json ({"designers": {"NAME": "PASSWORD"}, "versions": [{"confVersion": 1}]}). A level pushed is
// kept in the state folder (levels/VERSION/LEVEL.json its info, levelfiles/ its data and snapshot by their MD5),
// listed by version and pulled back by file id. Every answer is JSON {"ok": true, ...} or {"ok": false, "error": …}:
//   POST login {username, password} -> user
//   GET versions -> versions
//   GET levels?version=V&level=L (L 0: every level) -> levels [{level, user, md5, tags, modifyTime, confFiledId,
//       thumbnailFileId}]
//   GET file?id=ID -> the file's bytes
//   POST push {author, version, level, levelData, snapshotData (base64), lastAuthor, lastTime, tags} -> level
//       {lastAuthor, lastTime}; refused ("Refuse", with the server's level) when the level changed on the server
//       since the pusher's lastTime
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class LevelServerCommands
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddPath("/levelserver/", call => Answer(store, call));
        }

        private static Reply Answer(Store store, Call call)
        {
            string command = call.Path.Substring("/levelserver/".Length);
            if (command == "file")
            {
                string id;
                call.Query.TryGetValue("id", out id);
                // a file id is a name the server gave: no folder in it
                if (string.IsNullOrEmpty(id) || Path.GetFileName(id) != id || id.StartsWith(".")) return Reply.NotFound();
                string path = Path.Combine(store.StateDir, "levelfiles", id);
                return File.Exists(path) ? new Reply { ContentType = "application/octet-stream", Body = File.ReadAllBytes(path) } : Reply.NotFound();
            }
            JsonObject answer;
            switch (command)
            {
                case "login": answer = Login(store, call.Json); break;
                case "versions": answer = new JsonObject { ["versions"] = Config(store)["versions"]?.DeepClone() ?? new JsonArray() }; break;
                case "levels": answer = Levels(store, call); break;
                case "push": answer = Push(store, call.Json); break;
                default: return Reply.NotFound();
            }
            if (!answer.ContainsKey("ok")) answer["ok"] = true;
            return Reply.Json(answer);
        }

        private static JsonObject Login(Store store, JsonObject request)
        {
            string user = Call.Text(request, "username"), password = Call.Text(request, "password");
            string known = Designer(store, user);
            if (known == null || known != password) return Refused("Wrong username or password.");
            return new JsonObject { ["user"] = user };
        }

        private static JsonObject Levels(Store store, Call call)
        {
            string versionText, level;
            call.Query.TryGetValue("version", out versionText);
            call.Query.TryGetValue("level", out level);
            JsonArray levels = new JsonArray();
            int version;
            if (!int.TryParse(versionText, out version)) return Refused("No such version.");
            string folder = Path.Combine(store.StateDir, "levels", version.ToString());
            if (Directory.Exists(folder))
            {
                List<int> ids = new List<int>();
                foreach (string file in Directory.GetFiles(folder, "*.json"))
                {
                    int id;
                    if (int.TryParse(Path.GetFileNameWithoutExtension(file), out id) && (level == null || level == "0" || level == id.ToString())) ids.Add(id);
                }
                ids.Sort();
                foreach (int id in ids) levels.Add(JsonNode.Parse(File.ReadAllText(Path.Combine(folder, id + ".json"))));
            }
            return new JsonObject { ["levels"] = levels };
        }

        private static JsonObject Push(Store store, JsonObject request)
        {
            string author = Call.Text(request, "author");
            if (Designer(store, author) == null) return Refused("Unknown designer " + author + ".");
            long version = Call.Number(request, "version", 0), level = Call.Number(request, "level", 0);
            if (version <= 0 || level <= 0) return Refused("No such level.");
            string folder = Path.Combine(store.StateDir, "levels", version.ToString()), infoPath = Path.Combine(folder, level + ".json");
            JsonObject old = File.Exists(infoPath) ? JsonNode.Parse(File.ReadAllText(infoPath)) as JsonObject : null;
            long oldTime = old == null ? 0 : Call.Number(old, "modifyTime", 0);
            if (old != null && oldTime != Call.Number(request, "lastTime", 0))
            {
                JsonObject refused = Refused("Refuse");
                refused["level"] = new JsonObject { ["lastAuthor"] = Call.Text(old, "user"), ["lastTime"] = oldTime };
                return refused;
            }
            byte[] levelData = Convert.FromBase64String(Call.Text(request, "levelData") ?? ""), snapshot = Convert.FromBase64String(Call.Text(request, "snapshotData") ?? "");
            string md5 = Md5(levelData);
            long time = Math.Max(Store.Clock(), oldTime + 1);
            JsonObject info = new JsonObject
            {
                ["level"] = level, ["user"] = author, ["md5"] = md5, ["tags"] = Call.Text(request, "tags") ?? "", ["modifyTime"] = time,
                ["confFiledId"] = Keep(store, levelData, md5 + ".conf"), ["thumbnailFileId"] = Keep(store, snapshot, Md5(snapshot) + ".jpg")
            };
            Directory.CreateDirectory(folder);
            File.WriteAllText(infoPath, info.ToJsonString());
            return new JsonObject { ["level"] = new JsonObject { ["lastAuthor"] = author, ["lastTime"] = time } };
        }

        private static string Keep(Store store, byte[] data, string id)
        {
            Directory.CreateDirectory(Path.Combine(store.StateDir, "levelfiles"));
            File.WriteAllBytes(Path.Combine(store.StateDir, "levelfiles", id), data);
            return id;
        }

        // The designer's password; null for one that is not listed.
        private static string Designer(Store store, string name)
        {
            JsonObject designers = Config(store)["designers"] as JsonObject;
            return designers == null || string.IsNullOrEmpty(name) || !designers.ContainsKey(name) ? null : Call.Text(designers, name);
        }

        private static JsonObject Config(Store store)
        {
            return store.Data("levelServer.json") as JsonObject ?? new JsonObject();
        }

        private static JsonObject Refused(string error)
        {
            return new JsonObject { ["ok"] = false, ["error"] = error };
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }
    }
}
