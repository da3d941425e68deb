// Part of the stand-in of the game's own server: the time addresses (src/GameServerHelper.cs GetRealTime,
// GetUserTime, SetUserTimeOffset, ResetUserTime), answered as plain epoch seconds as src/CheatPanel.cs reads them:
// /time the clock; /time?devId=… the user's time (the clock moved by the user's offset); /movetime?devId=…&timeLeap=S
// keeps S as the user's offset from the clock; /resettime?devId=… drops it.
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class TimeAddresses
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddPath("/time", call => Reply.Text(store.Now(call.DevId).ToString()));
            dispatch.AddPath("/movetime", call => SetOffset(store, call, call.Query.ContainsKey("timeLeap") ? call.Query["timeLeap"] : null));
            dispatch.AddPath("/resettime", call => SetOffset(store, call, "0"));
        }

        private static Reply SetOffset(Store store, Call call, string seconds)
        {
            long offset;
            if (string.IsNullOrEmpty(call.DevId) || !long.TryParse(seconds, out offset))
                return new Reply { Status = 400, Body = System.Text.Encoding.UTF8.GetBytes("devId and timeLeap wanted") };
            JsonObject user = store.User(call.DevId);
            user["timeOffset"] = offset;
            store.Save(user);
            return Reply.Text(store.Now(call.DevId).ToString());
        }
    }
}
