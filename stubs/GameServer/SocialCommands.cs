// Part of the stand-in of the game's own server: friends, gifts and visits (src/GameServerHelper.cs), from the
// users it has seen and what they sent. A user's friends are the users with a Facebook id whose id one of the two
// named in syncFbFriends (none for a user with no Facebook id), and the users it asked to be friends with
// (requestFriend, the visit panel's add button) less those it removed (deleteFriends). Gifts sent and asked for go to the receiver's inbox
// (getInboxMessages, and getMailList's life mails, MailCommands) until accepted or replied to; visits are counted on the user visited, whose kept data is the visit's answer.
// The ranked events' rivals (getEventCRobotsInfo) are the named users it has seen, then the robots of data/robots.json.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
    internal static class SocialCommands
    {
        internal static void Add(Dispatch dispatch)
        {
            Store store = dispatch.Store;
            dispatch.AddCommand("syncFbFriends", call => Keep(store, call.DevId, "fbFriends", call.Json["fbFriends"]));
            dispatch.AddCommand("getFriendList", call =>
            {
                JsonArray list = new JsonArray();
                foreach (JsonObject friend in Friends(store, call.DevId)) list.Add(FriendOf(friend));
                return new JsonObject { ["friendList"] = list, ["lastUpdateTime"] = store.Now(call.DevId).ToString() };
            });
            dispatch.AddCommand("requestFriend", call => Append(store, call.DevId, "requested", call.Json["stranger"]));
            dispatch.AddCommand("deleteFriends", call => Append(store, call.DevId, "deleted", call.Json["friends"]));
            dispatch.AddCommand("setFavoriteFriend", call => Keep(store, call.DevId, "favoriteUid", call.Json["favoriteUid"]));
            dispatch.AddCommand("getFavoriteFriend", call =>
                new JsonObject { ["favoriteUid"] = Call.Text(store.User(call.DevId), "favoriteUid") ?? "" });
            dispatch.AddCommand("sendGift", call => Gift(store, call, "receivers", "sentGifts", "gift"));
            dispatch.AddCommand("askGift", call => Gift(store, call, "friends", "askedGifts", "ask"));
            dispatch.AddCommand("getUserGiftRecord", call =>
            {
                JsonObject user = store.User(call.DevId);
                return new JsonObject { ["sentList"] = Copy(user["sentGifts"]), ["askedList"] = Copy(user["askedGifts"]) };
            });
            dispatch.AddCommand("getInboxMessages", call =>
                new JsonObject { ["sendGiftList"] = Copy(store.User(Call.Text(call.Json, "fbid2"))["inbox"]) });
            dispatch.AddCommand("acceptGift", call =>
            {
                JsonObject user = store.User(Call.Text(call.Json, "fbid2"));
                JsonArray inbox = user["inbox"] as JsonArray ?? new JsonArray();
                JsonArray accepted = call.Json["acceptList"] as JsonArray ?? new JsonArray();
                JsonArray left = new JsonArray();
                foreach (JsonNode gift in inbox)
                {
                    bool taken = false;
                    foreach (JsonNode a in accepted)
                        taken |= a != null && Call.Text(a.AsObject(), "fbid1") == Call.Text(gift.AsObject(), "fbid1")
                            && Call.Number(a.AsObject(), "time", 0) == Call.Number(gift.AsObject(), "time", 0);
                    if (!taken) left.Add(gift.DeepClone());
                }
                user["inbox"] = left;
                store.Save(user);
                return new JsonObject();
            });
            dispatch.AddCommand("visit", call =>
            {
                string vid = Call.Text(call.Json, "vid");
                JsonObject visited = string.IsNullOrEmpty(vid) ? null : store.Find(vid);
                if (visited == null) return new JsonObject();
                visited["visits"] = Call.Number(visited, "visits", 0) + 1;
                store.Save(visited);
                JsonObject data = visited["data"] as JsonObject;
                if (data == null) return new JsonObject();
                // the visited user's data, with whose it is (HopEnvController.RespondVisitEnd reads vid, vfbId, vfbName)
                JsonObject answer = (JsonObject)data.DeepClone();
                answer["vid"] = vid;
                answer["vfbId"] = Call.Text(visited, "fbId") ?? "";
                answer["vfbName"] = Call.Text(data, "fbName") ?? "";
                return answer;
            });
            dispatch.AddCommand("tapTree", call => Append(store, call.DevId, "treeTaps", call.Json["vid"]));
            dispatch.AddCommand("getVisits", call =>
            {
                long visits = Call.Number(store.User(call.DevId), "visits", 0);
                return new JsonObject { ["visits"] = visits, ["trueVisits"] = visits };
            });
            dispatch.AddCommand("getVisitsInfo", call =>
                new JsonObject { ["visits"] = Call.Number(store.User(call.DevId), "visits", 0) });
            dispatch.AddCommand("levelScores", call => new JsonObject());
            dispatch.AddCommand("setUserFirstFacebookReward", call => Keep(store, call.DevId, "firstFbReward", JsonValue.Create(true)));
            dispatch.AddCommand("getUserFirstFacebookReward", call =>
                new JsonObject { ["Rewarded"] = Call.Text(store.User(call.DevId), "firstFbReward") == "true" });
            dispatch.AddCommand("getFrequentlyUpdateData", call =>
                new JsonObject { ["got1stFbConnGift"] = Call.Text(store.User(call.DevId), "firstFbReward") == "true" });
            dispatch.AddCommand("getEventCRobotsInfo", call =>
            {
                // The rivals of the ranked events, as many as asked for: other users it has seen that have a name
                // (their Facebook name, read as name), then the robots of data/robots.json (name, and fbId: the
                // head icon's name).
                JsonArray users = new JsonArray();
                long wanted = Call.Number(call.Json, "num", 0);
                foreach (JsonObject other in store.Users())
                    if (users.Count < wanted && Call.Text(other, "devId") != call.DevId)
                    {
                        JsonObject rival = FriendOf(other);
                        if ((string)rival["fbName"] == "") continue;
                        rival["name"] = (string)rival["fbName"];
                        rival["score"] = 0;
                        users.Add(rival);
                    }
                JsonNode data = store.Data("robots.json");
                JsonArray robots = data == null ? null : data["robots"] as JsonArray;
                if (robots != null)
                    foreach (JsonNode robot in robots)
                        if (users.Count < wanted && robot != null) users.Add(robot.DeepClone());
                return new JsonObject { ["users"] = users };
            });
            dispatch.AddCommand("fbSync", call => Keep(store, call.DevId, "facebook", call.Json.DeepClone()));
            dispatch.AddCommand("uploadFeedback", call => Append(store, call.DevId, "feedback", call.Json.DeepClone()));
        }

        private static List<JsonObject> Friends(Store store, string devId)
        {
            List<JsonObject> friends = new List<JsonObject>();
            JsonObject me = store.User(devId);
            string myFb = Call.Text(me, "fbId") ?? "";
            foreach (JsonObject other in store.Users())
            {
                string fb = Call.Text(other, "fbId") ?? "", id = Call.Text(other, "devId");
                if (id == devId) continue;
                bool fbFriend = myFb.Length > 0 && fb.Length > 0 && (Names(me["fbFriends"], fb) || Names(other["fbFriends"], myFb));
                if (fbFriend || Names(me["requested"], id) && !Removed(me, id)) friends.Add(other);
            }
            return friends;
        }

        // deleteFriends keeps each request's list of ids
        private static bool Removed(JsonObject me, string id)
        {
            JsonArray lists = me["deleted"] as JsonArray;
            if (lists != null)
                foreach (JsonNode list in lists)
                    if (Names(list, id)) return true;
            return false;
        }

        private static bool Names(JsonNode list, string id)
        {
            JsonArray ids = list as JsonArray;
            if (ids != null)
                foreach (JsonNode n in ids)
                    if (n != null && n.ToString() == id) return true;
            return false;
        }

        /// <summary>A user as src/FriendModel.cs reads a friend, from the data the user sent last.</summary>
        private static JsonObject FriendOf(JsonObject user)
        {
            JsonObject data = user["data"] as JsonObject ?? new JsonObject();
            JsonObject level = data["levelStatus"] as JsonObject;
            return new JsonObject
            {
                ["id"] = Call.Text(user, "devId"),
                ["fbId"] = Call.Text(user, "fbId") ?? "",
                ["fbName"] = Call.Text(data, "fbName") ?? "",
                ["maxLevel"] = level == null ? 0 : Call.Number(level, "level", 1) - 1,
                ["isFbFriend"] = (Call.Text(user, "fbId") ?? "").Length > 0,
            };
        }

        private static JsonObject Gift(Store store, Call call, string listKey, string recordKey, string type)
        {
            JsonArray to = call.Json[listKey] as JsonArray ?? new JsonArray();
            foreach (JsonNode id in to)
                if (id != null) Give(store, call.DevId, id.ToString(), recordKey, type);
            return new JsonObject();
        }

        /// <summary>A gift or ask from one user to another: in the sender's record and the receiver's inbox.</summary>
        internal static void Give(Store store, string from, string to, string recordKey, string type)
        {
            long now = store.Now(from);
            Append(store, from, recordKey, new JsonObject { ["id"] = to, ["time"] = now });
            Append(store, to, "inbox", new JsonObject { ["fbid1"] = from, ["type"] = type, ["time"] = now });
        }

        private static JsonObject Keep(Store store, string devId, string key, JsonNode value)
        {
            if (string.IsNullOrEmpty(devId)) return null;
            JsonObject user = store.User(devId);
            user[key] = value == null ? null : value.DeepClone();
            store.Save(user);
            return new JsonObject();
        }

        private static JsonObject Append(Store store, string devId, string key, JsonNode value)
        {
            if (string.IsNullOrEmpty(devId)) return null;
            JsonObject user = store.User(devId);
            JsonArray list = user[key] as JsonArray ?? new JsonArray();
            list.Add(value == null ? null : value.DeepClone());
            user[key] = list;
            store.Save(user);
            return new JsonObject();
        }

        private static JsonArray Copy(JsonNode list)
        {
            return list is JsonArray ? (JsonArray)list.DeepClone() : new JsonArray();
        }
    }
}
