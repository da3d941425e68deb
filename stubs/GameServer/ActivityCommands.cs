// Part of the stand-in of the game's own server: the running activities and sales (getVaildActivityIDs,
// getActivityInfo of src/GameServerHelper.cs), from the schedule file data/activities.json. Its entries hold the
// fields src/ActivityConfig.cs reads (type, activityID, startAt, endAt, duration and the optional ones); times are
// epoch seconds or UTC dates ("2026-12-01T00:00:00Z"). Only entries whose window (previewStartAt, else startAt, to
// endAt) holds the user's time are listed.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class ActivityCommands
    {
        private static readonly string[] TimeFields = { "previewStartAt", "startAt", "endAt" };

        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddCommand("getVaildActivityIDs", call =>
            {
                JsonArray ids = new JsonArray();
                foreach (JsonObject entry in Running(store, store.Now(call.DevId)))
                    ids.Add(new JsonObject { ["activityID"] = Call.Number(entry, "activityID", 0), ["type"] = Call.Text(entry, "type") });
                return new JsonObject { ["activityIDs"] = ids };
            });
            dispatch.AddCommand("getActivityInfo", call =>
            {
                HashSet<long> wanted = new HashSet<long>();
                JsonArray asked = call.Json["activityIDs"] as JsonArray;
                if (asked != null)
                    foreach (JsonNode id in asked)
                    {
                        long n;
                        if (id != null && long.TryParse(id.ToString(), out n)) wanted.Add(n);
                    }
                JsonArray activities = new JsonArray();
                foreach (JsonObject entry in Running(store, store.Now(call.DevId)))
                    if (wanted.Contains(Call.Number(entry, "activityID", 0))) activities.Add(entry);
                return new JsonObject { ["activities"] = activities };
            });
        }

        /// <summary>The schedule's entries running at now, their times as epoch seconds.</summary>
        private static List<JsonObject> Running(Store store, long now)
        {
            List<JsonObject> running = new List<JsonObject>();
            JsonNode schedule = store.Data("activities.json");
            JsonArray entries = schedule == null ? null : schedule["activities"] as JsonArray;
            if (entries == null) return running;
            foreach (JsonNode node in entries)
            {
                JsonObject entry = node.DeepClone() as JsonObject;
                if (entry == null) continue;
                foreach (string field in TimeFields)
                    if (entry.ContainsKey(field)) entry[field] = MailCommands.Seconds(Call.Text(entry, field));
                long from = Call.Number(entry, "previewStartAt", 0);
                if (from <= 0) from = Call.Number(entry, "startAt", 0);
                if (from <= now && now < Call.Number(entry, "endAt", 0)) running.Add(entry);
            }
            return running;
        }
    }
}
