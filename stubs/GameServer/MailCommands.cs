// Part of the stand-in of the game's own server: mails (getMailList, getImportantMessage, replyMailIdAccept,
// replyMailIdDeny, claimImportantMessages of src/GameServerHelper.cs) from data/mails.json ("mails" and the
// important "messages", with the fields src/MailData.cs reads; sendTime as epoch seconds or a UTC date). A mail is
// listed once sent (sendTime not after the user's time) and later than the lastSendTime asked for, until the user
// replied to it; a message until the user claimed it. Replies and claims are kept with the user.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class MailCommands
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddCommand("getMailList", call =>
                new JsonObject { ["mailList"] = Listed(store, call, "mails", "replies", Call.Number(call.Json, "lastSendTime", -1)) });
            dispatch.AddCommand("getImportantMessage", call =>
                new JsonObject { ["messages"] = Listed(store, call, "messages", "claimed", -1) });
            dispatch.AddCommand("replyMailIdAccept", call => Keep(store, call, "mailIdList", "replies", "accept"));
            dispatch.AddCommand("replyMailIdDeny", call => Keep(store, call, "mailIdList", "replies", "deny"));
            dispatch.AddCommand("claimImportantMessages", call => Keep(store, call, "ids", "claimed", "claimed"));
        }

        private static JsonArray Listed(Store store, Call call, string list, string doneKey, long after)
        {
            JsonArray listed = new JsonArray();
            JsonNode file = store.Data("mails.json");
            JsonArray mails = file == null ? null : file[list] as JsonArray;
            JsonObject done = store.User(call.DevId)[doneKey] as JsonObject;
            long now = store.Now(call.DevId);
            if (mails == null) return listed;
            foreach (JsonNode node in mails)
            {
                JsonObject mail = node.DeepClone() as JsonObject;
                if (mail == null) continue;
                long sent = Seconds(Call.Text(mail, "sendTime"));
                mail["sendTime"] = sent;
                string id = Call.Text(mail, "id") ?? "";
                if (sent <= now && sent > after && (done == null || !done.ContainsKey(id))) listed.Add(mail);
            }
            return listed;
        }

        private static JsonObject Keep(Store store, Call call, string idsKey, string doneKey, string how)
        {
            JsonObject user = store.User(call.DevId);
            JsonObject done = user[doneKey] as JsonObject ?? new JsonObject();
            JsonArray ids = call.Json[idsKey] as JsonArray;
            if (ids != null)
                foreach (JsonNode id in ids)
                    if (id != null) done[id.ToString()] = how;
            user[doneKey] = done;
            store.Save(user);
            return new JsonObject();
        }

        internal static long Seconds(string text)
        {
            long n;
            DateTimeOffset date;
            if (text == null) return 0;
            if (long.TryParse(text, out n)) return n;
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date)) return date.ToUnixTimeSeconds();
            return 0;
        }
    }
}
