// Part of the stand-in of the game's own server: what the launch asks besides the user's data.
// - The emergency stop (getEmergencyStopInfo of src/GameServerHelper.cs, which src/MaintenanceWatcher.cs asks at
//   each map entry), from data/emergencyStop.json: a list of stop notices, each with the fields the client reads
//   (text, stopVersions, task, hasNewVersion). An empty list is no stop: the client clears a stop it kept.
// - The upload of a player's game data asked for by a deep link (getUploadUrlByDeeplink and finishUploadByDeeplink
//   of src/GameServerHelper.cs, the PUT of src/HttpFileUploader.cs). The feedback ids that support opened are
//   data/feedbacks.json's list. For an open id the answer is status 1 with an upload address of this server; once
//   its upload is finished, status 2; an unknown id, status 3. The uploaded file is kept in the state folder as
//   uploads/ID.zip, and uploads/ID.done marks it finished.
// - The award of a deep link (exchangeDeepLink of src/GameServerHelper.cs, its "hash" the link's key), from
//   data/deepLinkAwards.json: key to the list of rewards ("Diamond.100" …). A listed key gives status 0 and its
//   rewards once a user; again, status 6 (already taken); an unknown key, status 1.
using System.IO;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class NoticeCommands
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddCommand("getEmergencyStopInfo", call =>
            {
                JsonArray stops = store.Data("emergencyStop.json") as JsonArray;
                return new JsonObject { ["emergencyStopInfo"] = stops == null ? new JsonArray() : stops.DeepClone() };
            });
            dispatch.AddCommand("exchangeDeepLink", call =>
            {
                string key = Call.Text(call.Json, "hash");
                JsonObject awards = store.Data("deepLinkAwards.json") as JsonObject;
                JsonNode reward;
                if (key == null || awards == null || !awards.TryGetPropertyValue(key, out reward)) return new JsonObject { ["status"] = 1 };
                JsonObject user = store.User(call.DevId);
                JsonArray taken = user["deepLinkAwards"] as JsonArray ?? new JsonArray();
                foreach (JsonNode node in taken)
                    if (node != null && node.ToString() == key) return new JsonObject { ["status"] = 6 };
                taken.Add(key);
                user["deepLinkAwards"] = taken.DeepClone();
                store.Save(user);
                return new JsonObject { ["status"] = 0, ["reward"] = reward.DeepClone() };
            });
            dispatch.AddCommand("getUploadUrlByDeeplink", call =>
            {
                string id = Call.Text(call.Json, "feedbackId");
                if (!IsOpen(store, id)) return new JsonObject { ["status"] = 3 };
                if (File.Exists(Upload(store, id) + ".done")) return new JsonObject { ["status"] = 2 };
                return new JsonObject { ["status"] = 1, ["url"] = store.Address + "/upload?feedbackId=" + System.Uri.EscapeDataString(id) };
            });
            dispatch.AddCommand("finishUploadByDeeplink", call =>
            {
                string id = Call.Text(call.Json, "feedbackId");
                if (!IsOpen(store, id) || !File.Exists(Upload(store, id) + ".zip")) return new JsonObject { ["status"] = 3 };
                File.WriteAllText(Upload(store, id) + ".done", "");
                return new JsonObject { ["status"] = 2 };
            });
            dispatch.AddPath("/upload", call =>
            {
                string id;
                call.Query.TryGetValue("feedbackId", out id);
                if (call.Method != "PUT" || !IsOpen(store, id)) return Reply.NotFound();
                File.WriteAllBytes(Upload(store, id) + ".zip", call.Body);
                return Reply.Text("");
            });
        }

        private static bool IsOpen(Store store, string id)
        {
            JsonArray open = store.Data("feedbacks.json") as JsonArray;
            if (open == null || string.IsNullOrEmpty(id)) return false;
            foreach (JsonNode node in open)
                if (node != null && node.ToString() == id) return true;
            return false;
        }

        private static string Upload(Store store, string id)
        {
            string dir = Path.Combine(store.StateDir, "uploads");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, Store.FileName(id));
        }
    }
}
