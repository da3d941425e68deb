// Part of the stand-in of the game's own server: the user's file uploads (needUploadLocalFile,
// getUploadUrlByDeeplink, finishUploadByDeeplink, getUserFileDownloadUrl of src/GameServerHelper.cs) and the upload
// address on itself, /upload/DEVID/NAME, that keeps the file PUT there (state folder, uploads/) and gives it back on
// GET. A deep link's upload (feedbackId) goes 1 (upload to the address given) → 2 (done) once its file is kept
// and finished. A local file upload is wanted from the devices listed in data/uploadWanted.json (none ships).
// exchangeDeepLink: a deep link's award (SCHEME://award?key=KEY, SCHEME being the app-link scheme of src/DeepLink.cs) from data/deepLinkAwards.json
// ({"KEY": ["Diamond.50", …]}), paid once to each user (the claims kept with the user): a key it already paid is
// status 6 (src/OrderAction.cs: "already collected or expired"), an unknown key status 1.
using System.IO;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class UploadCommands
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddPath("/upload/", call => Upload(store, call));
            dispatch.AddCommand("needUploadLocalFile", call =>
            {
                JsonArray wanted = store.Data("uploadWanted.json") as JsonArray;
                bool need = false;
                if (wanted != null)
                    foreach (JsonNode id in wanted) need |= id != null && id.ToString() == call.DevId;
                return new JsonObject { ["need"] = need ? 1 : 0, ["url"] = need ? UploadUrl(store, call.DevId, "local.zip") : "" };
            });
            dispatch.AddCommand("getUploadUrlByDeeplink", call =>
            {
                string name = "feedback-" + Safe(Call.Text(call.Json, "feedbackId")) + ".zip";
                bool done = Call.Text(store.User(call.DevId)["finished"] as JsonObject, name) != null;
                return new JsonObject { ["status"] = done ? 2 : 1, ["url"] = done ? "" : UploadUrl(store, call.DevId, name) };
            });
            dispatch.AddCommand("finishUploadByDeeplink", call =>
            {
                string name = "feedback-" + Safe(Call.Text(call.Json, "feedbackId")) + ".zip";
                if (!File.Exists(FilePath(store, call.DevId, name))) return null;
                JsonObject user = store.User(call.DevId);
                JsonObject finished = user["finished"] as JsonObject ?? new JsonObject();
                finished[name] = Store.Clock();
                user["finished"] = finished;
                store.Save(user);
                return new JsonObject();
            });
            dispatch.AddCommand("getUserFileDownloadUrl", call =>
            {
                string last = Call.Text(store.User(call.DevId), "lastUpload");
                return new JsonObject { ["url"] = last == null ? "" : UploadUrl(store, call.DevId, last) };
            });
            dispatch.AddCommand("exchangeDeepLink", call =>
            {
                JsonObject awards = store.Data("deepLinkAwards.json") as JsonObject;
                string key = Call.Text(call.Json, "hash") ?? "";
                JsonNode reward = awards == null ? null : awards[key];
                JsonObject user = store.User(call.DevId);
                JsonObject claimed = user["deepLinkClaims"] as JsonObject ?? new JsonObject();
                if (reward == null || claimed.ContainsKey(key))
                    return new JsonObject { ["status"] = reward == null ? 1 : 6, ["reward"] = new JsonArray() };
                claimed[key] = Store.Clock();
                user["deepLinkClaims"] = claimed;
                store.Save(user);
                return new JsonObject { ["status"] = 0, ["reward"] = reward.DeepClone() };
            });
        }

        private static Reply Upload(Store store, Call call)
        {
            string[] parts = call.Path.Substring("/upload/".Length).Split('/');
            if (parts.Length != 2 || Safe(parts[0]) != parts[0] || Safe(parts[1]) != parts[1]) return Reply.NotFound();
            string path = FilePath(store, parts[0], parts[1]);
            if (call.Method == "PUT" || call.Method == "POST")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, call.Body);
                JsonObject user = store.User(parts[0]);
                user["lastUpload"] = parts[1];
                store.Save(user);
                return Reply.Text("kept " + call.Body.Length + " bytes");
            }
            return File.Exists(path) ? new Reply { ContentType = "application/octet-stream", Body = File.ReadAllBytes(path) } : Reply.NotFound();
        }

        private static string UploadUrl(Store store, string devId, string name)
        {
            return store.Address + "/upload/" + Safe(devId) + "/" + name;
        }

        private static string FilePath(Store store, string devId, string name)
        {
            return Path.Combine(store.StateDir, "uploads", Safe(devId), name);
        }

        /// <summary>Letters, digits, '-', '_' and '.' kept (no '..'), so a name stays inside its folder.</summary>
        private static string Safe(string text)
        {
            string safe = "";
            foreach (char c in text ?? "")
                safe += char.IsLetterOrDigit(c) && c < 128 || c == '-' || c == '_' || c == '.' ? c.ToString() : "_";
            return safe.Replace("..", "__");
        }
    }
}
