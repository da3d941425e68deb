// Part of the stand-in of the game's own server: mails (getMailList, getImportantMessage, replyMailIdAccept,
// replyMailIdDeny, claimImportantMessages of src/GameServerHelper.cs) from data/mails.json ("mails" and the
// important "messages", with the fields src/MailData.cs reads; sendTime as epoch seconds or a UTC date), and the lives
// that friends sent and asked for (the user's inbox, SocialCommands) as mails of type ReceiveLive (2) and AskForLive (3)
// from their sender. A mail is listed once sent (sendTime not after the user's time) and later than the lastSendTime
// asked for, until the user replied to it; a message until the user claimed it. Replies and claims are kept with the
// user; a reply takes a life mail out of the inbox, and an accepted ask sends the asker a life.
using System;
using System.Collections.Generic;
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
            {
                long after = Call.Number(call.Json, "lastSendTime", -1);
                JsonArray listed = Listed(store, call, "mails", "replies", after);
                foreach (JsonObject mail in LifeMails(store, call.DevId))
                    if (Call.Number(mail, "sendTime", 0) > after) listed.Add(mail);
                return new JsonObject { ["mailList"] = listed };
            });
            dispatch.AddCommand("getImportantMessage", call =>
                new JsonObject { ["messages"] = Listed(store, call, "messages", "claimed", -1) });
            dispatch.AddCommand("replyMailIdAccept", call => ReplyTo(store, call, "accept"));
            dispatch.AddCommand("replyMailIdDeny", call => ReplyTo(store, call, "deny"));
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

        /// <summary>The user's inbox as mails with every field of data/mails.json's: the sender's id (fromUid, and fromfbId,
        /// which src/MailData.cs names the sender's game id), its Facebook name, the time sent; a life sent carries one;
        /// no text (the game words them by their type).</summary>
        private static List<JsonObject> LifeMails(Store store, string devId)
        {
            List<JsonObject> mails = new List<JsonObject>();
            JsonArray inbox = store.User(devId)["inbox"] as JsonArray;
            if (inbox == null) return mails;
            foreach (JsonNode node in inbox)
            {
                JsonObject entry = node as JsonObject;
                string from = Call.Text(entry, "fbid1") ?? "";
                bool gift = Call.Text(entry, "type") == "gift";
                JsonObject sender = store.Find(from);
                JsonObject data = sender == null ? null : sender["data"] as JsonObject;
                mails.Add(new JsonObject
                {
                    ["id"] = LifeMailId(entry),
                    ["fromUid"] = from,
                    ["fromfbId"] = from,
                    ["name"] = Call.Text(data, "fbName") ?? "",
                    ["sendTime"] = Call.Number(entry, "time", 0),
                    ["type"] = gift ? 2 : 3,
                    ["urlList"] = new JsonArray(),
                    ["attachment"] = gift ? "Energy.1" : "",
                    ["attachments"] = "",
                    ["newContent"] = "",
                });
            }
            return mails;
        }

        private static string LifeMailId(JsonObject entry)
        {
            return "life-" + Call.Text(entry, "type") + "-" + Call.Text(entry, "fbid1") + "-" + Call.Number(entry, "time", 0);
        }

        /// <summary>A reply to mails: kept; the life mails among them leave the inbox, and an ask accepted sends its
        /// sender a life (as a gift sent, SocialCommands).</summary>
        private static JsonObject ReplyTo(Store store, Call call, string how)
        {
            JsonObject answer = Keep(store, call, "mailIdList", "replies", how);
            JsonObject user = store.User(call.DevId);
            JsonArray inbox = user["inbox"] as JsonArray ?? new JsonArray();
            JsonArray ids = call.Json["mailIdList"] as JsonArray ?? new JsonArray();
            JsonArray left = new JsonArray();
            List<string> askers = new List<string>();
            foreach (JsonNode node in inbox)
            {
                bool replied = false;
                foreach (JsonNode id in ids) replied |= id != null && id.ToString() == LifeMailId(node.AsObject());
                if (!replied) left.Add(node.DeepClone());
                else if (how == "accept" && Call.Text(node.AsObject(), "type") == "ask") askers.Add(Call.Text(node.AsObject(), "fbid1"));
            }
            user["inbox"] = left;
            store.Save(user);
            foreach (string asker in askers) SocialCommands.Give(store, call.DevId, asker, "sentGifts", "gift");
            return answer;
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
