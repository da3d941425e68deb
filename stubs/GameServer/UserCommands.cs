// Part of the stand-in of the game's own server: the user's data (user, save, userSyncCheck of
// src/GameServerHelper.cs) kept as the client sent it and given back, with configVersion and dataVersion from
// data/versions.json; and the config version service (src/GameConfig.cs UpdateFromServer, POST /version): its
// newest config version is versions.json's confVersion, else the client's own (no newer config to download).
using System;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class UserCommands
    {
        private static readonly string[] RequestFields = { "cmd", "time", "buildVersion", "store" };

        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddCommand("save", call =>
            {
                JsonObject user = store.User(call.DevId);
                JsonObject data = call.Json.DeepClone() as JsonObject;
                foreach (string field in RequestFields) data.Remove(field);
                JsonObject kept = user["data"] as JsonObject;
                long syncNum = Math.Max(Call.Number(data, "syncNum", 0), kept == null ? 0 : Call.Number(kept, "syncNum", 0)) + 1;
                data["syncNum"] = syncNum;
                user["data"] = data;
                store.Save(user);
                return new JsonObject { ["syncNum"] = syncNum };
            });
            dispatch.AddCommand("userSyncCheck", call =>
            {
                JsonObject answer = Versions(store);
                JsonObject kept = store.User(call.DevId)["data"] as JsonObject;
                if (kept != null)
                    foreach (string field in new[] { "cash", "star", "levelStatus", "syncNum" })
                        if (kept.ContainsKey(field)) answer[field] = kept[field] == null ? null : kept[field].DeepClone();
                return answer;
            });
            dispatch.AddCommand("user", call =>
            {
                JsonObject kept = store.User(call.DevId)["data"] as JsonObject;
                JsonObject answer = kept == null ? new JsonObject() : (JsonObject)kept.DeepClone();
                foreach (var version in Versions(store)) answer[version.Key] = version.Value.DeepClone();
                return answer;
            });
            dispatch.AddPath("/version", call => Reply.Json(ConfigVersion(store, call)));
        }

        private static JsonObject Versions(Store store)
        {
            JsonObject versions = store.Data("versions.json") as JsonObject;
            JsonObject answer = new JsonObject();
            answer["configVersion"] = versions == null ? 0 : Call.Number(versions, "configVersion", 0);
            answer["dataVersion"] = versions == null ? 0 : Call.Number(versions, "dataVersion", 0);
            return answer;
        }

        private static JsonObject ConfigVersion(Store store, Call call)
        {
            JsonObject versions = store.Data("versions.json") as JsonObject;
            long newest = versions == null ? -1 : Call.Number(versions, "confVersion", -1);
            if (newest < 0) newest = call.Json == null ? 0 : Call.Number(call.Json, "confVersion", 0);
            JsonArray components = new JsonArray { new JsonObject { ["url"] = "" } };
            return new JsonObject { ["version"] = newest, ["components"] = components.ToJsonString(Reply.Plain) };
        }
    }
}
