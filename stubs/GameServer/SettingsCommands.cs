// Part of the stand-in of the game's own server: the settings it hands out (getEmergencyStopInfo,
// getIncentiveAdsConfig, getFunctionStatus, getAdsInfo of src/GameServerHelper.cs), each from its file in data/:
// emergencyStop.json ({"emergencyStopInfo": [ … ]}, the maintenance notice; none ships, so no stop),
// incentiveAds.json (isOpen and adsConfig as src/VideoAdsConfModel.cs reads them), functionStatus.json
// ({"functionStauts": [{"type", "status"}]}) and adsInfo.json; a file that does not ship gives an empty success.
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class SettingsCommands
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddCommand("getEmergencyStopInfo", call => FromFile(store, "emergencyStop.json", "emergencyStopInfo"));
            dispatch.AddCommand("getIncentiveAdsConfig", call => FromFile(store, "incentiveAds.json", null));
            dispatch.AddCommand("getFunctionStatus", call => FromFile(store, "functionStatus.json", "functionStauts"));
            dispatch.AddCommand("getAdsInfo", call => FromFile(store, "adsInfo.json", null));
        }

        /// <summary>The file's fields; without the file, listKey (if any) as an empty list.</summary>
        private static JsonObject FromFile(Store store, string name, string listKey)
        {
            JsonObject file = store.Data(name) as JsonObject;
            JsonObject answer = file == null ? new JsonObject() : (JsonObject)file.DeepClone();
            if (listKey != null && !answer.ContainsKey(listKey)) answer[listKey] = new JsonArray();
            return answer;
        }
    }
}
