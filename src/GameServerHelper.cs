/*
 * Sends the game's requests to a game server as signed JSON POSTs and passes the replies to the
 * user, friend, mail, activity and ad models. Most requests start from a base message that carries
 * the user's devId and fbId. The message is wrapped in a GameServerRequestItem with a callback and
 * run by the ConnectToServer coroutine, which signs the body and hands ret and the parsed reply to
 * that callback. Fire-and-forget writes go into a persisted offline queue that Update drains one
 * item at a time, and a second persisted queue holds serialized users that are checked against the
 * server and uploaded. Syncing the current user is a chain: a userSyncCheck reply leads to an
 * upload (save) or a download (user), and every reply comes back into CurrUserRequestResult.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// One live instance is kept: Awake stores the first one in a static field, and any later copy
/// destroys its own GameObject. Instance stays null until some instance has run Awake.
/// </summary>
public class GameServerHelper : MonoBehaviour
{
    /// <summary>
    /// Event name raised through EventManager when a visit ends. The payload is the server reply,
    /// or null when the wait timed out.
    /// </summary>
    public static string VisitFinishedEvent = "GameServerHelperVisitFinishedEvent";

    /// <summary>
    /// Added to the end of each request body before hashing to make the "sign" header, so the
    /// server must hold the same key for requests to be accepted.
    /// </summary>
    public string signKey = "YOUR_SIGN_KEY";
    /// <summary>
    /// When above zero, the gateway path gets a version suffix; for example, version 3 gives
    /// "&lt;common url&gt;/gateway/v3", while 0 gives "&lt;common url&gt;/gateway".
    /// </summary>
    public int version;
    /// <summary>
    /// Used as the base URL unless the cheat panel sets an override or GameConfig.useCheatServer
    /// picks urlTestCommon.
    /// </summary>
    public string urlCommon = string.Empty;
    public string urlTestCommon = string.Empty;
    /// <summary>
    /// Used only for the plain "/time" endpoint, never for gateway requests.
    /// </summary>
    public string urlGeneral = string.Empty;

    // 离线发送排队设置
    public float sendInterval = 0.2f;
    /// <summary>
    /// Wait after a failed offline send before the head item is tried again. sendInterval is the
    /// gap after a success. Both are compared with TimeUtil.GetUTCTimestamp differences, so they
    /// are in that function's units.
    /// </summary>
    public float retryDelay = 5f;
    /// <summary>
    /// Appended directly to Application.persistentDataPath, so the leading slash acts as the path
    /// separator.
    /// </summary>
    public string offlineFile = "/mtgs.bin";

    // 离线发送用户
    public string offlineUserFile = "/mtgsu.bin";

    /// <summary>
    /// Persisted FIFO of offline requests. Only the head is ever sent, and it stays in the list
    /// until a result removes it, so an item in flight when the app is killed is still on disk.
    /// </summary>
    private List<GameServerRequestBaseItem> _offlineQueue = null;
    /// <summary>
    /// Set on each change and on load, so that the next Update writes the queue to disk.
    /// </summary>
    private bool _offlineDirty = false;
    private double _lastOffline = 0.0;
    /// <summary>
    /// Send state for the offline queue: 1 means the last send succeeded (or none has been made
    /// yet), 0 means a request is in flight, -1 means the last send failed and is waiting out
    /// retryDelay. Starting at 1 with _lastOffline at 0 lets the first queued item go out on the
    /// first Update that sees it.
    /// </summary>
    private int _offlineSendStatus = 1;

    /// <summary>
    /// Persisted FIFO of users serialized to JSON strings, drained by Update the same way as
    /// _offlineQueue.
    /// </summary>
    private List<string> _offlineUsersQueue = null;
    private bool _offlineUsersDirty = false;
    private int _offlineUsersSendStatus = 1;
    /// <summary>
    /// User deserialized from the queue head while its download/upload chain runs.
    /// UpdateOfflineUsersSendStatus clears it.
    /// </summary>
    private UserModel _offlineUser = null;
    private double _lastOfflineUsers = 0.0;

    /// <summary>
    /// Blocks SyncCurrUserData while a sync chain is running. It is cleared only on the branches of
    /// CurrUserRequestResult that end the chain.
    /// </summary>
    private bool _isSyncing = false;

    /// <summary>
    /// Countdown for a pending visit request, in unscaled seconds. A positive value means a reply
    /// is still expected. Update counts it down, and CurrUserVisitFinished resets it to 0.
    /// </summary>
    private float _waitServerVisitDataTimeLeft = 0.0f;

    private static GameServerHelper _gameServerHelper = null;

    public static GameServerHelper Instance
    {
        get
        {
            return _gameServerHelper;
        }
    }


    public string GetUrl()
    {
        if (version > 0)
        {
            return GetUrlCommon() + "/gateway/v" + version;
        }
        return GetUrlCommon() + "/gateway";
    }

    /// <summary>
    /// Order of priority: a non-empty URL from the cheat panel, then the test URL when the cheat
    /// server is on, then the normal common URL.
    /// </summary>
    public string GetUrlCommon()
    {
        if (!string.IsNullOrEmpty(CheatPanel.diyGameServerURL))
        {
            return CheatPanel.diyGameServerURL;
        }

        if (GameConfig.useCheatServer)
        {
            return urlTestCommon;
        }
        return urlCommon;
    }

    private bool IsCurrUserRequest(MTJSONObject json)
    {
        return IsUserRequest(Singleton<GameManager>.Instance.User, json);
    }

    /// <summary>
    /// True only when both devId and fbId in the reply equal the given user's. A reply that comes
    /// back after the current user has changed is therefore ignored. A null reply or a null user
    /// gives false.
    /// </summary>
    private bool IsUserRequest(UserModel user, MTJSONObject json)
    {
        if (json != null && user != null)
        {
            if (json.GetString("devId", null) == user.devId && json.GetString("fbId", null) == user.fbId)
            {
                return true;
            }
        }

        return false;
    }

    private MTJSONObject CreateCurrUserBaseMessage()
    {
        return CreateUserBaseMessage(Singleton<GameManager>.Instance.User);
    }

    /// <summary>
    /// userModel must not be null, since both ids are read from it directly.
    /// </summary>
    private MTJSONObject CreateUserBaseMessage(UserModel userModel)
    {
        MTJSONObject jsonObj = MTJSONObject.CreateDict();

        jsonObj.Add("devId", userModel.devId);
        jsonObj.Add("fbId", userModel.fbId);

        return jsonObj;
    }

    public bool IsSyncing
    {
        get
        {
            return _isSyncing;
        }
        private set
        {
            _isSyncing = value;
        }
    }

    /// <summary>
    /// Queued offline instead of sent now, so the upload is kept on disk and retried until the
    /// server accepts it.
    /// </summary>
    public void UploadCurrFacebookInfo(string info)
    {
        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.fbSync, info));
    }

    /// <summary>
    /// Users with no login platform are skipped. The user is serialized at this moment, so later
    /// changes to the object are not sent. The queue is loaded on demand in case this runs before
    /// Awake.
    /// </summary>
    public void AddOfflineSyncUser(UserModel user)
    {
        if(user.LoginPlatform == UserModel.HopGamePlatform.None)
        {
            return;
        }

        if (_offlineUsersQueue == null)
        {
            LoadOfflineUsersQueue();
        }
        _offlineUsersQueue.Add(user.SerializeToJson().ToString());
        _offlineUsersDirty = true;
    }

    /// <summary>
    /// Returns false without sending when a sync is already running. Otherwise it sets IsSyncing
    /// and starts the chain with a userSyncCheck request, whose reply goes to
    /// CurrUserRequestResult.
    /// </summary>
    public bool SyncCurrUserData()
    {
        if (IsSyncing)
        {
            return false;
        }

        IsSyncing = true;
        GameServerRequestItem item = CreateSyncCheckUserDataRequest(Singleton<GameManager>.Instance.User);

        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                CurrUserRequestResult(ret, requstItem, res);
            };
        StartCoroutine(ConnectToServer(item));
        return true;
    }

    public bool IsCurrUserVisiting
    {
        get
        {
            return _waitServerVisitDataTimeLeft > 0.0f;
        }
    }

    /// <summary>
    /// Ignored while another visit is pending. The timer starts before the request goes out, so
    /// Update can end the visit with a null result once VISIT_WAIT_SERVER_TIME_LENGTH passes
    /// without a reply.
    /// </summary>
    public void CurrUserVisit(string vid)
    {
        if (IsCurrUserVisiting)
        {
            return;
        }

        _waitServerVisitDataTimeLeft = GameConfig.VISIT_WAIT_SERVER_TIME_LENGTH;

        MTJSONObject jsonObj = CreateCurrUserBaseMessage();

        jsonObj.Add("vid", vid);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.visit, jsonObj.ToString()));

        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                CurrUserRequestResult(ret, requstItem, res);
            };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Acts only while a visit is pending. After a timeout (or a first reply) the timer is 0, so a
    /// late reply is dropped and VisitFinishedEvent fires once per visit. visitOtherCount goes up
    /// on timeout as well, when json is null.
    /// </summary>
    private void CurrUserVisitFinished(MTJSONObject json)
    {
        if (IsCurrUserVisiting)
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            if (user != null)
            {
                user.visitOtherCount++;
            }

            EventManager.ExecuteEvent<MTJSONObject>(VisitFinishedEvent, json);
            _waitServerVisitDataTimeLeft = 0f;
        }
    }

    /// <summary>
    /// lastTime goes to the server as lastSendTime, along with the current language code. A
    /// successful reply is passed to MailManager.
    /// </summary>
    public void GetMailList(int lastTime)
    {
        MTJSONObject JsonObj = this.CreateCurrUserBaseMessage();
        JsonObj.Add("lastSendTime", lastTime);
        JsonObj.Add("langCode", LangConfig.Current.CurLangCode);

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getMailList, JsonObj.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                RequestMailCallBack(ret, requstItem, res);
            };
        StartCoroutine(ConnectToServer(item));
    }

    public void GetImportantMsgList()
    {
        MTJSONObject JsonObj = this.CreateCurrUserBaseMessage();
        JsonObj.Add("lang", LangConfig.Current.CurLangCode);

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getImportantMessage, JsonObj.ToString()));
        item.callBack =
           (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
           {
               RequestImportantMsgCallBack(ret, requstItem, res);
           };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Sends one request for every id given. accept picks between the accept and deny commands.
    /// With no ids, an empty mailIdList is queued.
    /// </summary>
    public void ReplyMail(bool accept, params string[] mailId)
    {
        MTJSONObject JsonObj = this.CreateCurrUserBaseMessage();
        GameServerRequestCmd cmd = accept ? GameServerRequestCmd.replyMailIdAccept : GameServerRequestCmd.replyMailIdDeny;
        MTJSONObject mailIdListJsonObj = MTJSONObject.CreateList();
        foreach (string id in mailId)
        {
            mailIdListJsonObj.Add(id);
        }
        JsonObj.Add("mailIdList", mailIdListJsonObj);

        var item = new GameServerRequestBaseItem(cmd, JsonObj.ToString());
        this.AddOfflineRequest(item);
    }

    /// <summary>
    /// Queues one claim carrying every id as the "ids" list. The claim goes through the offline
    /// queue, so it is retried until the server takes it.
    /// </summary>
    public void ClaimImportantMsg(params string[] msgId)
    {
        MTJSONObject JsonObj = this.CreateCurrUserBaseMessage();
        MTJSONObject idListJsonObj = MTJSONObject.CreateList();
        foreach (string id in msgId)
        {
            idListJsonObj.Add(id);
        }
        JsonObj.Add("ids", idListJsonObj);

        var item = new GameServerRequestBaseItem(GameServerRequestCmd.claimImportantMessages, JsonObj.ToString());
        this.AddOfflineRequest(item);
    }

    /// <summary>
    /// Only successful replies reach MailManager; failures are dropped here.
    /// </summary>
    private void RequestMailCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success)
        {
            MailManager.current.RequestCallBack(ret, requstItem, res);
        }
        else { }
    }


    private void RequestImportantMsgCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success)
        {
            MailManager.current.RequestImportantMsgCallBack(ret, requstItem, res);
        }
        else { }
    }

    /// <summary>
    /// Without cheat mode this is the general time endpoint. In cheat mode it is the per-user time
    /// endpoint on the game server, keyed by the current devId and fbId.
    /// </summary>
    public string GetTimeUrl()
    {
        string url = urlGeneral + "/time";
        if (Singleton<GameManager>.Instance.IsCheat)
        {
            url = GetUrlCommon() + "/time?devId=" + Singleton<GameManager>.Instance.User.devId + "&fbId=" + Singleton<GameManager>.Instance.User.fbId;
        }
        return url;
    }

    /// <summary>
    /// Always uses urlGeneral, unlike GetTimeUrl, which switches on cheat mode.
    /// </summary>
    public void GetRealTime(Action<WWW> callBack = null)
    {
        string url = urlGeneral + "/time";
        this.StartCoroutine(this.ConnectServerForCheatTime(url, callBack));
    }

    public void GetUserTime(Action<WWW> callBack = null)
    {
        string url = GetUrlCommon() + "/time?devId=" + Singleton<GameManager>.Instance.User.devId
            + "&fbId=" + Singleton<GameManager>.Instance.User.fbId;
        this.StartCoroutine(this.ConnectServerForCheatTime(url, callBack));
    }

    /// <summary>
    /// Moves the server-side clock for the current user by seconds, sent as timeLeap. It can be
    /// negative, since the long is put into the query string as it is.
    /// </summary>
    public void SetUserTimeOffset(long seconds, Action<WWW> callBack = null)
    {
        string url = GetUrlCommon() + "/movetime?devId=" + Singleton<GameManager>.Instance.User.devId
            + "&fbId=" + Singleton<GameManager>.Instance.User.fbId
            + "&timeLeap="+seconds;
        this.StartCoroutine(this.ConnectServerForCheatTime(url, callBack));
    }

    public void ResetUserTime(Action<WWW> callBack = null)
    {
        // Only devId is sent here, while the other time endpoints also send fbId.
        string url = GetUrlCommon() + "/resettime?devId=" + Singleton<GameManager>.Instance.User.devId;
        this.StartCoroutine(this.ConnectServerForCheatTime(url, callBack));
    }

    private IEnumerator ConnectServerForCheatTime(string url, Action<WWW> callBack = null)
    {
        WWW www = new WWW(url);

        yield return www;

        if (callBack != null)
        {
            callBack(www);
        }
    }

    /// <summary>
    /// Tags the tap with the visit id from HopEnvController and queues it offline.
    /// </summary>
    public void TapWishingTree()
    {
        var json = CreateCurrUserBaseMessage();
        json.Add("vid", HopEnvController.Current.VisitId);
        var item = new GameServerRequestBaseItem(GameServerRequestCmd.tapTree, json.ToString());
        AddOfflineRequest(item);
    }

    public void GetUserFirstFacebookReward()
    {
        // The reply goes to GetUserFirstFacebookRewardCallback, which reads the "Rewarded" flag
        // only on success.
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getUserFirstFacebookReward, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetUserFirstFacebookRewardCallback;
        this.StartCoroutine(this.ConnectToServer(item));
    }

    private void GetUserFirstFacebookRewardCallback(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success)
        {
            bool needUploadReward = res.GetBool("Rewarded", false);
        }
    }

    public void SetUserFirstFacebookReward()
    {
        GameServerRequestBaseItem item = new GameServerRequestBaseItem(GameServerRequestCmd.setUserFirstFacebookReward, CreateCurrUserBaseMessage().ToString());
        this.AddOfflineRequest(item);
    }

    /// <summary>
    /// Returns early for levels of 0 or below and for levels whose scores the user has already
    /// updated. The payload is the friend models JSON plus the level, with no devId or fbId.
    /// </summary>
    public void UpdateCurrUserFriendsLevelScores(int level)
    {
        if(level <=0 )
        {
            return;
        }

        UserModel user = Singleton<GameManager>.Instance.User;
        if(user.HasUpdateScoresByLevel(level))
        {
            return;
        }

        MTJSONObject jsonObj = MTJSONObject.CreateDict();
        MTJSONObject friendModelsJson = user.GetFriendModelsJson();
        jsonObj.Add("uids", friendModelsJson);
        jsonObj.Add("level", level);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.levelScores, jsonObj.ToString()));

        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                CurrUserRequestResult(ret, requstItem, res);
            };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Sends friend ids taken from FriendModel.Id. The delegate, if given, gets true only when ret
    /// is 0.
    /// </summary>
    public void CurrUserSendGift(UserModel user, List<FriendModel> receivers, Action<bool> resultDelgate = null)
    {
        MTJSONObject json = CreateUserBaseMessage(user);

        MTJSONObject ids = MTJSONObject.CreateList();
        for (int i = 0; i < receivers.Count; ++i)
        {
            ids.Add(receivers[i].Id);
        }
        json.Add("receivers", ids);

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.sendGift, json.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                if(resultDelgate != null)
                {
                    resultDelgate(ret == 0);
                }
            };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Same request as the FriendModel overload, but the receiver ids are given as strings.
    /// </summary>
    public void CurrUserSendGift(UserModel user, List<string> receivers, Action<bool> succDelgate = null)
    {
        MTJSONObject json = CreateUserBaseMessage(user);

        MTJSONObject fromIds = MTJSONObject.CreateList();
        for (int i = 0; i < receivers.Count; ++i)
        {
            fromIds.Add(receivers[i]);
        }
        json.Add("receivers", fromIds);

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.sendGift, json.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                if (succDelgate != null)
                {
                    succDelgate(ret == 0);
                }
            };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Queues the acceptance of one gift. The sender id and time from the MessageInfo are sent as
    /// the only entry of acceptList.
    /// </summary>
    public void CurrUserAcceptGift(MessageInfo info)
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        json.Add("fbid2", Singleton<GameManager>.Instance.User.devId);

        MTJSONObject fromList = MTJSONObject.CreateList();
        MTJSONObject fromJson = MTJSONObject.CreateDict();
        fromJson.Add("fbid1", info.id);
        fromJson.Add("time", info.time);
        fromList.Add(fromJson);
        json.Add("acceptList", fromList);

        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.acceptGift, json.ToString()));
    }

    /// <summary>
    /// True while a getFriendList request is in flight. Calls made in that time set
    /// _getFriendListAfterServerReturn and are not sent.
    /// </summary>
    private bool _getFriendListWaitingServerReturn = false;
    /// <summary>
    /// Set when GetFriendList is called during a request in flight. The callback then sends one
    /// more request.
    /// </summary>
    private bool _getFriendListAfterServerReturn = false;
    private bool _trackFriendCountAfterServerReturn = false;
    /// <summary>
    /// Calls that come in while a request is in flight are folded into one follow-up, and each such
    /// call overwrites the tracking flag. For example, three calls during one request lead to a
    /// single extra request that uses the third call's trackFriendCount.
    /// </summary>
    public void GetFriendList(bool trackFriendCount = false)
    {
        //如果正在请求好友列表，那么等待返回再次执行请求
        if (_getFriendListWaitingServerReturn)
        {
            _getFriendListAfterServerReturn = true;
            _trackFriendCountAfterServerReturn = trackFriendCount;
        }
        else
        {
            _getFriendListWaitingServerReturn = true;      
            // Kept in a field because GetFriendListCallBack reads it when the reply arrives.
            this.trackFriendCount = trackFriendCount;  
            UserModel user = Singleton<GameManager>.Instance.User;
            MTJSONObject json = this.CreateUserBaseMessage(user);
            // Sends the last update time from the previous reply, so the server can answer with
            // changes since then.
            json.Add("lastUpdateTime", user.getFriendListLastAccectTime);
            GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getFriendList, json.ToString()));
            item.callBack = GetFriendListCallBack;
            StartCoroutine(ConnectToServer(item));
        }
    }

    public void GetFriendListDelay(float delay)
    {
        StartCoroutine(GetFriendListDelayInner(delay));
    }

    /// <summary>
    /// Runs GetFriendList after the delay, in game time through WaitForSeconds. The usual
    /// coalescing rules still apply.
    /// </summary>
    private IEnumerator GetFriendListDelayInner(float delay)
    {
        yield return new WaitForSeconds(delay);
        GetFriendList();
    }

    private bool trackFriendCount = false;
    private void GetFriendListCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        // Cleared first, whatever ret is, so a failed request does not block later GetFriendList
        // calls.
        _getFriendListWaitingServerReturn = false;
        if (ret == GSCheckRet.Success)
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            List<MTJSONObject> friendListJson = res.Get("friendList").list;
            user.UpdateFriendModels(friendListJson);
            user.getFriendListLastAccectTime = res.GetString("lastUpdateTime", string.Empty);
            user.RefreshNextTimeResetGetFriendListTime();

            // Facebook friends are counted separately; the second tracked value is the total minus
            // them. For example, 12 friends of whom 5 are from Facebook give FriendsCount(5, 7).
            int friendCount = Singleton<GameManager>.Instance.User.GetFBFriendCount();
            if (trackFriendCount)
            {
                Tracker.Instance.FriendsCount(friendCount, Singleton<GameManager>.Instance.User.GetFriendCount() - friendCount);
            }
            
            // Each successful friend list fetch is followed by a gift record fetch.
            GetUserGiftRecord();
        }

        // Reset before any follow-up request, so that the follow-up sets its own value from
        // _trackFriendCountAfterServerReturn.
        trackFriendCount = false;
        //如果请求好友列表时，服务器正在返回，那么额外进行请求
        if (_getFriendListAfterServerReturn)
        {
            _getFriendListAfterServerReturn = false;
            // The waiting flag is already false here, so this call sends at once instead of being
            // folded again.
            GetFriendList(_trackFriendCountAfterServerReturn);
        }
    }

    /// <summary>
    /// An empty or null stranger id is ignored. Otherwise the request goes into the offline queue.
    /// </summary>
    public void RequestFriend(string strangerUid)
    {
        if(string.IsNullOrEmpty(strangerUid))
        {
            return;
        }
        UserModel user = Singleton<GameManager>.Instance.User;
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("stranger", strangerUid);

        GameServerRequestBaseItem item = new GameServerRequestBaseItem(GameServerRequestCmd.requestFriend, json.ToString());
        this.AddOfflineRequest(item);
    }

    /// <summary>
    /// Sends the whole set of Facebook friend ids. On success the friend list is fetched again with
    /// count tracking.
    /// </summary>
    public void SyncFbFriends(HashSet<string> friendsFbId)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();

        MTJSONObject friendList = MTJSONObject.CreateList();
        foreach (var item in friendsFbId)
        {
            friendList.Add(item);
        }
        json.Add("fbFriends", friendList);

        GameServerRequestItem requestItem = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.syncFbFriends, json.ToString()));
        requestItem.callBack = SyncFbFriendsCallBack;
        StartCoroutine(ConnectToServer(requestItem));
    }

    private void SyncFbFriendsCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if(ret == GSCheckRet.Success)
        {
            GetFriendList(true); // 服务器数据很快返回，才去请求朋友
        }
    }

    /// <summary>
    /// Null friends, friends with no id and Facebook friends are not deleted here. The delete is
    /// tracked before it is queued offline.
    /// </summary>
    public void DeleteFriend(FriendModel friend)
    {
        if(friend == null)
        {
            return;
        }
        
        if (string.IsNullOrEmpty(friend.Id))
        {
            return;
        }

        if (friend.IsFbFriend)
        {
            return;
        }

        Tracker.Instance.TrackDeleteFriend(friend.Id);

        // The server takes a list of ids, so the single id is wrapped in one.
        MTJSONObject json = MTJSONObject.CreateList();
        json.Add(friend.Id);

        MTJSONObject sendJson = CreateCurrUserBaseMessage();
        sendJson.Add("friends", json);
        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.deleteFriends, sendJson.ToString()));
    }

    public void GetFavoriteFriend()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getFavoriteFriend, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetFavoriteFriendCallBack;
        this.StartCoroutine(this.ConnectToServer(item));
    }

    /// <summary>
    /// Keeps the current bestFriendUid when the reply has no favoriteUid, and ignores replies meant
    /// for another user.
    /// </summary>
    private void GetFavoriteFriendCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success && res != null && IsCurrUserRequest(res))
        {
            UserModel user =Singleton<GameManager>.Instance.User;

            user.bestFriendUid = res.GetString("favoriteUid", user.bestFriendUid);
        }
    }

    /// <summary>
    /// type and uid are sent as they are, through the offline queue.
    /// </summary>
    public void SetFavoriteFriend(string type, string uid)
    {
        MTJSONObject JsonObj = this.CreateCurrUserBaseMessage();
        JsonObj.Add("type", type);
        JsonObj.Add("favoriteUid", uid);

        var item = new GameServerRequestBaseItem(GameServerRequestCmd.setFavoriteFriend, JsonObj.ToString());
        this.AddOfflineRequest(item);
    }

    public void GetUserGiftRecord()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getUserGiftRecord, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetUserGiftRecordCallBack;
        this.StartCoroutine(this.ConnectToServer(item));
    }

    /// <summary>
    /// Takes sentList and askedList from a successful reply for the current user and hands them to
    /// the user model. Both keys are read without a null check.
    /// </summary>
    private void GetUserGiftRecordCallBack(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success && res != null && IsCurrUserRequest(res))
        {
            UserModel user =Singleton<GameManager>.Instance.User;

            List<MTJSONObject> sentList = res.Get("sentList").list;
            List<MTJSONObject> askedList =res.Get("askedList").list;

            user.UpdateGiftSended(sentList);
            user.UpdateGiftAsked(askedList);
        }
    }

    /// <summary>
    /// Asks each given friend id for a gift. The delegate gets true only when ret is 0.
    /// </summary>
    public void CurrUserAskGift(UserModel user, List<string> receivers, Action<bool> succDelgate = null)
    {
        MTJSONObject json = CreateUserBaseMessage(user);

        MTJSONObject fromIds = MTJSONObject.CreateList();
        for (int i = 0; i < receivers.Count; ++i)
        {
            fromIds.Add(receivers[i]);
        }
        json.Add("friends", fromIds);

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.askGift, json.ToString()));

        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                if (succDelgate != null)
                {
                    succDelgate(ret == 0);
                }
            };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// The reply is handled in the getInboxMessages branch of CurrUserRequestResult, which turns
    /// sendGiftList into accepted-gift messages.
    /// </summary>
    public void GetCurrUserInboxMessages()
    {
        MTJSONObject json = MTJSONObject.CreateDict();

        json.Add("fbid2", Singleton<GameManager>.Instance.User.devId);



        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getInboxMessages, json.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                CurrUserRequestResult(ret, requstItem, res);
            };
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// 请求来访人数
    /// </summary>
    public void GetVisitCount()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getVisits, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetVisitCountCallback;
        this.StartCoroutine(this.ConnectToServer(item));
    }

    /// <summary>
    /// visits becomes the user's total, keeping the old value if the key is missing. The tracker
    /// gets trueVisits and the rest; for example, visits 20 and trueVisits 15 give VisitCount(15,
    /// 5). The visitor achievement is then checked against the new total.
    /// </summary>
    private void GetVisitCountCallback(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success && res != null)
        {
            Singleton<GameManager>.Instance.User.currentVisitCount = res.GetInt("visits", Singleton<GameManager>.Instance.User.currentVisitCount);
            int trueVisits = res.GetInt("trueVisits", 0);
            Tracker.Instance.VisitCount(trueVisits, Singleton<GameManager>.Instance.User.currentVisitCount - trueVisits);
            Singleton<UnitySocial>.Instance.TryVisitorAchievement(Singleton<GameManager>.Instance.User.currentVisitCount);
        }
    }

    /// <summary>
    /// Does nothing when the current tree type is invalid or not unlocked. The type goes to the
    /// server as its integer value.
    /// </summary>
    public void GetVisitInfo()
    {
        WishingTreeModel.WishTreeType wishingTreeType = WishingTreeModel.GetCurrentTreeType();
        if (wishingTreeType == WishingTreeModel.WishTreeType.InVaild || !WishingTreeModel.IsUnlock(wishingTreeType))
        {
            return;
        }
        var json = CreateCurrUserBaseMessage();
        json.Add("type", (int)wishingTreeType);
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getVisitsInfo,json.ToString()));
        item.callBack = GetVisitsInfoResult;
        StartCoroutine(ConnectToServer(item));
    }

    private void GetVisitsInfoResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success && res != null)
        {
            Singleton<GameManager>.Instance.User.GetDataModel<WishingTreeModel>().GetVisitsInfoResult(res);
        }
    }

    public void GetFrequentlyUpdateData()
    {
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getFrequentlyUpdateData, CreateCurrUserBaseMessage().ToString()));
        item.callBack = GetFrequentlyUpdateDataResult;
        this.StartCoroutine(this.ConnectToServer(item));
    }

    /// <summary>
    /// A missing got1stFbConnGift flag is read as false, so the state becomes Off.
    /// </summary>
    private void GetFrequentlyUpdateDataResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success && res != null && IsCurrUserRequest(res))
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            user.got1stConnGiftServer = res.GetBool("got1stFbConnGift", false) ? UserModel.Got1stConnGiftState.On : UserModel.Got1stConnGiftState.Off;
        }
    }

    /// <summary>
    /// The old ads config is cleared before the request, so the stale config is gone while the
    /// reply is awaited. An interstitial is cached both before the request and after a successful
    /// reply. The level sent is CurrMaxLevel + 1 as a string; for example, 41 gives "42".
    /// </summary>
    public void GetAdsInfo()
    {
        HopVideoAds.instance.TryCacheInterstitial(Singleton<GameManager>.Instance.User);
        Singleton<GameManager>.Instance.User.ClearAdsConfig();
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("level", (Singleton<GameManager>.Instance.User.CurrMaxLevel + 1).ToString());
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getAdsInfo, json.ToString()));
        item.callBack = GetAdsInfoResult;
        StartCoroutine(ConnectToServer(item));
    }

    public void GetAdsInfoResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (ret == GSCheckRet.Success && res != null)
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            user.RefreshAdsStatus(res);
            HopVideoAds.instance.TryCacheInterstitial(user);
        }
    }

    public void GetIncentiveAdsConfig()
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getIncentiveAdsConfig, json.ToString()));
        item.callBack = GetIncentiveAdsConfigResult;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// The server config overrides the local video ads config. This is skipped on failure, on a
    /// null reply, or when GameManager or its user is not ready yet.
    /// </summary>
    public void GetIncentiveAdsConfigResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if(ret != GSCheckRet.Success || res == null)
        {
            return;
        }

        // 确保GameManager已经初始化
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.User != null)
        {
            Singleton<GameManager>.Instance.User.videoAdsModel.config.DeserializeFromJson(res, UserDataDeserializeType.ServerOverride);
        }
    }

    public void GetFunctionStatus()
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getFunctionStatus, json.ToString()));
        item.callBack = GetFunctionStatusCallback;
        StartCoroutine(ConnectToServer(item));
    }

    /// <summary>
    /// Walks the list under "functionStauts". A missing key or a non-list value is logged and
    /// nothing else happens. For each handled type, a status of 1 turns the feature on and any
    /// other value, including a missing status read as -1, turns it off.
    /// </summary>
    private void GetFunctionStatusCallback(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd requestCmd = requstItem.baseItem.cmd;
        if (ret == GSCheckRet.Success && res != null)
        {
            var funcStatJSObj = res["functionStauts"];
            if (funcStatJSObj == null)
            {
                MTDebug.LogError("[GameServerHelper] GetFunctionStatusCallback jsonObj is null");
            }
            else if (!funcStatJSObj.isList)
            {
                MTDebug.LogError("[GameServerHelper] GetFunctionStatusCallback jsonObj is not list");
            }
            else
            {
                var statJArray = funcStatJSObj.list;

                foreach(var statJO in statJArray) {
                    var funcTypeInt = statJO.GetInt("type", -1);
                    var statInt = -1;
                    // Only types greater than 0 and below FunctionOverflowRecordMax are handled.
                    // An entry without a type reads as -1 and is skipped.
                    if (funcTypeInt > 0 && funcTypeInt < (int)(GetFunctionStatusType.FunctionOverflowRecordMax))
                    {
                        
                        switch((GetFunctionStatusType)funcTypeInt)
                        {
                            case GetFunctionStatusType.RewardedAds:
                                statInt = statJO.GetInt("status", -1);
                                if (HopVideoAds.instance != null)
                                {
                                    HopVideoAds.instance.rewardedServerOn = (statInt == 1);
                                }
                                break;
                            case GetFunctionStatusType.LevelDiffControl:
                                statInt = statJO.GetInt("status", -1);
                                Singleton<GameManager>.Instance.User.GetDataModel<LevelDiffModel>().hardControlServerOpen = (statInt == 1);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the local time zone, the highest level reached and the activity ids the client already
    /// holds.
    /// </summary>
    public void GetVaildActivityIDs(MTJSONObject clientActivityIDs)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("timeZone", TimeUtil.GetLocalTimeZone());
        json.Add("level", Singleton<GameManager>.Instance.User.CurrMaxLevel);
        json.Add("clientActivityIDs", clientActivityIDs);
        GameServerRequestItem requestItem = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getVaildActivityIDs, json.ToString()));
        requestItem.callBack = GetVaildActivityIDsResult;
        StartCoroutine(ConnectToServer(requestItem));
    }

    /// <summary>
    /// For this command, every reply reaches ActivityManager one way or the other: a success for
    /// the current user passes the ids and server time, and anything else calls the failed handler.
    /// </summary>
    private void GetVaildActivityIDsResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd requestCmd = requstItem.baseItem.cmd;
        if(requestCmd == GameServerRequestCmd.getVaildActivityIDs)
        {
            if (ret == GSCheckRet.Success && IsCurrUserRequest(res))
            {
                // serverTime is read as 0 when the reply lacks it.
                Singleton<ActivityManager>.Instance.OnResponseActivityIDs(res.Get("activityIDs").list, res.GetLong("serverTime", 0));
            }
            else
            {
                Singleton<ActivityManager>.Instance.OnResponseActivityIDsFailed();
            }
        }
        
    }

    /// <summary>
    /// Requests details for the given activity ids, with the local time zone.
    /// </summary>
    public void GetActivityInfo(MTJSONObject idList)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("timeZone", TimeUtil.GetLocalTimeZone());
        json.Add("activityIDs", idList);
        GameServerRequestItem requestItem = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getActivityInfo, json.ToString()));
        requestItem.callBack = GetActivityInfoResult;
        StartCoroutine(ConnectToServer(requestItem));
    }

    /// <summary>
    /// Built like GetVaildActivityIDsResult: a success for the current user passes the activities
    /// and server time, and anything else goes to the failed handler.
    /// </summary>
    private void GetActivityInfoResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd requestCmd = requstItem.baseItem.cmd;
        if(requestCmd == GameServerRequestCmd.getActivityInfo)
        {
            if (ret == GSCheckRet.Success && IsCurrUserRequest(res))
            {
                Singleton<ActivityManager>.Instance.OnResponseActivitiesInfo(res.Get("activities").list, res.GetLong("serverTime", 0));
            }
            else
            {
                Singleton<ActivityManager>.Instance.OnResponseActivitiesInfoFailed();
            }
        }
    }

    /// <summary>
    /// robotsCount is sent as "num", and the reply's users list goes to the activity controllers.
    /// </summary>
    public void GetEventCRobotsInfo(int robotsCount)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("num", robotsCount);
        GameServerRequestItem requestItem = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getEventCRobotsInfo, json.ToString()));
        requestItem.callBack = GetEventCRobotsInfoResult;
        StartCoroutine(ConnectToServer(requestItem));
    }

    /// <summary>
    /// The same users list is handed to each of the balloon, snowball and animal ball controllers
    /// that exists. Controllers that are absent are skipped.
    /// </summary>
    private void GetEventCRobotsInfoResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        if (requstItem.baseItem.cmd == GameServerRequestCmd.getEventCRobotsInfo && ret == GSCheckRet.Success && IsCurrUserRequest(res))
        {
            var balloonController = Singleton<ActivityManager>.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A);
            if (balloonController != null)
            {
                balloonController.OnGetEventCRobotsInfoResult(res.Get("users").list);
            }

            var snowBallController = Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
            if (snowBallController != null)
            {
                snowBallController.OnGetEventCRobotsInfoResult(res.Get("users").list);
            }

            var animalBallController = Singleton<ActivityManager>.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
            if (animalBallController != null)
            {
                animalBallController.OnGetEventCRobotsInfoResult(res.Get("users").list);
            }
        }
    }

    /// <summary>
    /// Queued offline, so the feedback is retried until accepted. Level and stars are sent as
    /// strings, and time as an integer UTC timestamp.
    /// </summary>
    public void Rating(int level, int ratingStars, string content, string lastCompleteTask)
    {
        MTJSONObject json = CreateCurrUserBaseMessage();
        json.Add("maxLevel", level.ToString());
        json.Add("ratingStars", ratingStars.ToString());
        json.Add("content", content);
        json.Add("lastCompleteTask", lastCompleteTask);
        json.Add("time", (int)TimeUtil.GetUTCTimestamp());

        AddOfflineRequest(new GameServerRequestBaseItem(GameServerRequestCmd.uploadFeedback, json.ToString()));
    }

    /// <summary>
    /// The callback gets -1 and null when ret is not 0. Otherwise it gets the server's status, and
    /// a list only when that status is 0. UnlimitEnergy rewards have their num multiplied by 60;
    /// for example, 3 becomes 180.
    /// </summary>
    public void GetDeepLinkAward(string awardKey, Action<int, List<SystemAwardItem>> callback)
    {
        var jsonObj = CreateCurrUserBaseMessage();
        jsonObj.Add("hash", awardKey);

        var requestItem = new GameServerRequestItem(
          new GameServerRequestBaseItem(GameServerRequestCmd.exchangeDeepLink, jsonObj.ToString())
          );
        requestItem.callBack =
            (int ret, GameServerRequestItem requestJSObj, MTJSONObject resultJSObj) =>
            {
                int resultValue = -1;
                List<SystemAwardItem> awardItems = null;

                if (ret == 0)
                {
                    resultValue = resultJSObj["status"].i;

                    if (resultValue == 0)
                    {
                        // 成功
                        awardItems = new List<SystemAwardItem>();
                        foreach (var awardJsObj in resultJSObj["reward"].list)
                        {
                            var newItem = new SystemAwardItem(awardJsObj.s, TrackGotSource.DeepLink);
                            if (newItem.type == SysteItemType.UnlimitEnergy)
                            {
                                newItem.num = newItem.num * 60;
                            }
                            awardItems.Add(newItem);
                        }
                    }
                }

                callback(resultValue, awardItems);
            };

        StartCoroutine(ConnectToServer(requestItem));
    }

    /// <summary>
    /// On success with a non-empty emergencyStopInfo list, the callback gets status 1 and the first
    /// entry. Otherwise it gets status 0 and an empty dict, so it never receives null.
    /// </summary>
    public void GetEmergencyStopInfo(Action<int, MTJSONObject> callback)
    {
        var json = CreateCurrUserBaseMessage();
        json.Add("level", Singleton<GameManager>.Instance.User.CurrMaxLevel);
        json.Add("lang", LangConfig.Current.CurLangCode);

        var requestItem = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getEmergencyStopInfo, json.ToString()));

        requestItem.callBack =
            (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
            {
                int status = 0;
                MTJSONObject displayJSObj = null;
                if (ret == GSCheckRet.Success && res != null && res["emergencyStopInfo"] != null && res["emergencyStopInfo"].count > 0)
                {
                    displayJSObj = res["emergencyStopInfo"][0];
                    status = 1;
                }
                else
                {
                    displayJSObj = MTJSONObject.CreateDict();
                }
                callback(status, displayJSObj);
            };

        StartCoroutine(ConnectToServer(requestItem));
    }

    public void TestSign(string message)
    {
    }

    /// <summary>
    /// Shared handler for current-user replies, chosen by the command of the request. The sync
    /// chain runs through here: userSyncCheck, then save or user, each ending by clearing
    /// IsSyncing.
    /// </summary>
    public void CurrUserRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd requestCmd = requstItem.baseItem.cmd;
        if (requestCmd == GameServerRequestCmd.userSyncCheck)
        {
            if (ret == GSCheckRet.Success && IsCurrUserRequest(res))
            {
                UserModel currUserModel = Singleton<GameManager>.Instance.User;
                // 校验客户端配置大版本
                int selfConfig = currUserModel.ConfigVersion / 100;
                int serverConfig = res.GetInt("configVersion", 0) / 100;
                // 校验本地用户数据大版本
                int selfDataVersion = currUserModel.DataVersion;
                // A negative difference means the server holds user data with a newer data version
                // than this client has.
                int serverDataVersionDiff = selfDataVersion - res.GetInt("dataVersion", 0);
                if (selfConfig < serverConfig || serverDataVersionDiff < 0)
                {
                    Singleton<GameManager>.Instance.ShowVersionLow();
                    IsSyncing = false;
                }
                else
                {
                    bool canUpdate = true;
                    int serverLevel = 0;

                    int serverCash;
                    int serverStars;

                    serverCash = res.GetInt("cash", 0);
                    serverStars = res.GetInt("star", 0);

                    var serverLevelJsonObj = res.Get("levelStatus");
                    if (serverLevelJsonObj != null)
                    {
                        serverLevel = serverLevelJsonObj.GetInt("level", 0);
                        // The server level is compared with the local CurrMaxLevel + 1. For
                        // example, with local CurrMaxLevel 9, a server level of 12 gives 2, so the
                        // server is ahead and no upload is made. A server level of 10 gives 0, and
                        // then a higher server syncNum also blocks the upload.
                        int levelDiff = serverLevel - (currUserModel.CurrMaxLevel + 1);
                        if (levelDiff > 0)
                        {
                            canUpdate = false;
                        }
                        else if (levelDiff == 0 && res.GetInt("syncNum", 0) > currUserModel.SyncNum)
                        {
                            canUpdate = false;
                        }
                    }
                    if (canUpdate)
                    {
                        //清空已经缓存的服务器端UserServerJS
                        UserSyncChooseBox.UpdateCacheServerJS(null);
                        // Uploads only when local changes are pending. The flag is cleared before
                        // sending, and the save reply comes back here, where IsSyncing is cleared
                        // and syncNum updated.
                        if (currUserModel.SyncIsDirty)
                        {
                            currUserModel.SyncIsDirty = false;

                            var uploadRequestItem = CreateUploadUserDataRequest(currUserModel, UserDataSerializeType.ServerFull);
                            uploadRequestItem.callBack =
                                (int uploadRet, GameServerRequestItem uploadRequstItem, MTJSONObject uploadRes) =>
                                {
                                    CurrUserRequestResult(uploadRet, uploadRequstItem, uploadRes);
                                };
                            StartCoroutine(ConnectToServer(uploadRequestItem));
                        }
                        else
                        {
                            IsSyncing = false;
                        }
                    }
                    else
                    {
                        // The server copy is ahead. UserSyncChooseBox.CheckCanSync decides from
                        // the server's level, cash and stars whether to download it. The download
                        // reply lands in the user branch below, which caches it for
                        // UserSyncChooseBox.
                        if(UserSyncChooseBox.CheckCanSync(serverLevel, serverCash, serverStars))
                        {
                            var downloadRequestItem = CreateDownloadUserDataRequest(currUserModel);
                            downloadRequestItem.callBack =
                                (int downloadRet, GameServerRequestItem downloadRequstItem, MTJSONObject downloadRes) =>
                                {
                                    CurrUserRequestResult(downloadRet, downloadRequstItem, downloadRes);
                                };                            
                            StartCoroutine(ConnectToServer(downloadRequestItem));
                        }
                        else
                        {
                            IsSyncing = false;
                        }
                    }
                }
            }
            else
            {
                // Reached on failure or when the reply is for another user. When ret is 0,
                // GameManager.MarkSyncUserData is called.
                IsSyncing = false;
                if(ret == 0)
                {
                    Singleton<GameManager>.Instance.MarkSyncUserData();
                }
            }
        }
        else if (requestCmd == GameServerRequestCmd.user)
        {
            // A cheat panel switch forces ret to 100 so that the download is treated as failed.
            if (CheatPanel.pullUserFailed)
            {
                ret = 100;
            }
            if (ret == GSCheckRet.Success && IsCurrUserRequest(res))
            {
                UserModel userModel = Singleton<GameManager>.Instance.User;

                int currentConfig = userModel.ConfigVersion / 100;

                int serverConfig = res.GetInt("configVersion", 0) / 100;

                int currentDataVersion = userModel.DataVersion;
                int serverDataVersionDiff = currentDataVersion - res.GetInt("dataVersion", 0);

                if (currentConfig < serverConfig || serverDataVersionDiff < 0)
                {
                    Singleton<GameManager>.Instance.ShowVersionLow();
                }
                else
                {
                    // Stores the server's user JSON for UserSyncChooseBox instead of applying it
                    // here.
                    UserSyncChooseBox.UpdateCacheServerJS(res);
                }
            }
            // The download ends the sync chain whatever the result.
            IsSyncing = false;
        }
        else if (requestCmd == GameServerRequestCmd.save)
        {
            if (ret == GSCheckRet.Success && IsCurrUserRequest(res))
            {
                // Keeps the local syncNum when the reply lacks one.
                Singleton<GameManager>.Instance.User.SyncNum =
                    res.GetInt("syncNum", Singleton<GameManager>.Instance.User.SyncNum);
            }
            IsSyncing = false;
        }
        else if (requestCmd == GameServerRequestCmd.getInboxMessages)
        {
            // Each sendGiftList entry becomes an Accept MessageInfo. Missing fields default to an
            // empty string or 0.
            if (ret == GSCheckRet.Success)
            {
                UserModel user = Singleton<GameManager>.Instance.User;
                List<MTJSONObject> sendGiftList = res.Get("sendGiftList").list;

                List<MessageInfo> infos = new List<MessageInfo>();
                for (int i = 0; i < sendGiftList.Count; i++)
                {
                    MTJSONObject item = sendGiftList[i];
                    infos.Add(new MessageInfo(item.GetString("fbid1", string.Empty), FriendActionType.Accept, item.GetString("type", string.Empty), item.GetInt("time", 0)));
                }
                user.UpdateFriendsByType(FriendActionType.Accept, infos);
            }
        }
        else if (requestCmd == GameServerRequestCmd.levelScores)
        {

        }
        else if (requestCmd == GameServerRequestCmd.visit)
        {
            // The reply, which may be null on failure, ends the pending visit.
            CurrUserVisitFinished(res);
        }
    }

    #region Feeback

    /// <summary>
    /// The feedback requests identify the device by the tracker id and a fixed appId, not by the
    /// devId and fbId base message. The caller gets the raw ret and reply.
    /// </summary>
    public void GetNeedUploadLocalFile(Action<int, MTJSONObject> onResponse)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("devId", Tracker.Instance.TrackId.id);
        json.Add("appId", "1019");

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.needUploadLocalFile, json.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requestItem, MTJSONObject res) =>
            {
                if (onResponse != null)
                {
                    onResponse(ret, res);
                }
            };
        StartCoroutine(ConnectToServer(item));
    }

    public void GetUploadUrlByDeeplink(string feedbackId, Action<int, MTJSONObject> onResponse)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("devId", Tracker.Instance.TrackId.id);
        json.Add("appId", "1019");
        json.Add("feedbackId", feedbackId);

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getUploadUrlByDeeplink, json.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requestItem, MTJSONObject res) =>
            {
                if (onResponse != null)
                {
                    onResponse(ret, res);
                }
            };
        StartCoroutine(ConnectToServer(item));
    }

    public void FinishUploadByDeeplink(string feedbackId)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("devId", Tracker.Instance.TrackId.id);
        json.Add("appId", "1019");
        json.Add("feedbackId", feedbackId);

        // No callback is set, so the result is only tracked in ConnectToServer.
        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.finishUploadByDeeplink, json.ToString()));
        StartCoroutine(ConnectToServer(item));
    }

    public void GetUserFileDownloadUrl(Action<int, MTJSONObject> onResponse)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("devId", Tracker.Instance.TrackId.id);
        json.Add("appId", "1019");

        GameServerRequestItem item = new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.getUserFileDownloadUrl, json.ToString()));
        item.callBack =
            (int ret, GameServerRequestItem requestItem, MTJSONObject res) =>
            {
                if (onResponse != null)
                {
                    onResponse(ret, res);
                }
            };
        StartCoroutine(ConnectToServer(item));
    }

    #endregion

    /// <summary>
    /// Destroys duplicate instances, keeps the first one across scene loads, and loads both offline
    /// queues from disk.
    /// </summary>
    private void Awake()
    {
        if (_gameServerHelper != null && _gameServerHelper != this)
        {
            Destroy(gameObject);
            return;
        }

        _gameServerHelper = this;
        DontDestroyOnLoad(gameObject);

        // Loading marks the queue dirty, so the first Update writes it back out.
        if (_offlineQueue == null)
        {
            LoadOfflineQueue();
        }

        if (_offlineUsersQueue == null)
        {
            LoadOfflineUsersQueue();
        }
    }

    /// <summary>
    /// Each frame: advance the visit timeout, then save and drain the offline request queue, then
    /// save and drain the offline user queue.
    /// </summary>
    private void Update()
    {
        #region velidate visit
        if (IsCurrUserVisiting)
        {
            // The visit times out when the remaining time is no more than this frame's unscaled
            // delta. For example, 0.01 left with a delta of 0.016 ends it this frame.
            if (_waitServerVisitDataTimeLeft <= Time.unscaledDeltaTime)
            {
                CurrUserVisitFinished(null);
            }
            else
            {
                _waitServerVisitDataTimeLeft -= Time.unscaledDeltaTime;
            }
        }
        #endregion

        #region offline gameserver request
        // The file is written in any frame where the queue changed, so a removal made by a reply
        // reaches disk on the next frame.
        if (_offlineDirty)
        {
            SaveOfflineQueue();
        }

        if (_offlineQueue == null)
        {
            LoadOfflineQueue();
        }
        else if (_offlineQueue.Count > 0)
        {
            double curTime = TimeUtil.GetUTCTimestamp();

            // Status 0 blocks new sends until the reply arrives, so at most one offline request is
            // in flight. For example, after a failure at time 100 with retryDelay 5, the next try
            // happens once the time passes 105.
            if ((_offlineSendStatus == -1 && curTime - _lastOffline > retryDelay) ||
                    (_offlineSendStatus == 1 && curTime - _lastOffline > sendInterval))
            {
                _offlineSendStatus = 0;
                // The head is read but not removed. OfflineRequestResult removes it by reference
                // once a result allows.
                GameServerRequestBaseItem offlineRequestItem = _offlineQueue[0];
                GameServerRequestItem item = new GameServerRequestItem(offlineRequestItem);
                item.callBack = OfflineRequestResult;
                StartCoroutine(ConnectToServer(item));
            }
        }
        #endregion

        #region offline sync user
        if (_offlineUsersDirty)
        {
            SaveOfflineUsersQueue();
        }

        if (_offlineUsersQueue == null)
        {
            LoadOfflineUsersQueue();
        }
        else if (_offlineUsersQueue.Count > 0)
        {
            double curTime = TimeUtil.GetUTCTimestamp();

            if ((_offlineUsersSendStatus == -1 && curTime - _lastOfflineUsers > retryDelay) ||
                    (_offlineUsersSendStatus == 1 && curTime - _lastOfflineUsers > sendInterval))
            {
                // Marks a send as in flight. This also clears any earlier _offlineUser before the
                // head is deserialized.
                UpdateOfflineUsersSendStatus(0);
                _offlineUser = UserModel.Create(false,
                    MTJSON.Deserialize(_offlineUsersQueue[0]),
                    UserDataDeserializeType.Local
                    );
                // The chain starts with a download so the server copy can be compared before the
                // queued user is uploaded.
                GameServerRequestItem item = CreateDownloadUserDataRequest(_offlineUser);
                item.callBack =
                    (int ret, GameServerRequestItem requstItem, MTJSONObject res) =>
                    {
                        OfflineUsersRequestResult(ret, requstItem, res);
                    };
                StartCoroutine(ConnectToServer(item));
            }
        }
        #endregion
    }

    /// <summary>
    /// Posts the item's message as UTF-8 JSON to the gateway URL. A sign header holds the MD5 of
    /// the message plus signKey.
    /// </summary>
    private IEnumerator ConnectToServer(GameServerRequestItem item)
    {
        string message = item.GetMessage();
        string sign = QuasaNor.Md5Sum(message + signKey);

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(message);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["sign"] = sign;
        headers["Content-Type"] = "application/json";
        string url = GetUrl();

        // Tracked twice: "0" with an empty result before sending, and "1" with the ret after the
        // reply.
        Tracker.Instance.TrackGameServerCmdCheck(item.baseItem.cmd, "0", string.Empty);

        // The using block disposes the WWW after the callback returns, so callbacks must not keep
        // it.
        using (WWW www = new WWW(url, bytes, headers))
        {
            yield return www;

            // ret stays 1 on a network error, an empty body, a body that does not parse, or a
            // reply with no "ret" field.
            int ret = 1;
            MTJSONObject res = null;
            if (string.IsNullOrEmpty(www.error) && www.text.Length > 0)
            {
                res = MTJSON.Deserialize(www.text);
                if (res != null)
                {
                    // Each parsed reply updates the server time, using 0 when serverTime is
                    // absent.
                    TimeManager.Instance.SetServerTime(res.GetLong("serverTime", 0));
                    ret = res.GetInt("ret", ret);
                    // cmd and ret are removed, so callbacks see only the payload fields.
                    res.Remove("cmd");
                    res.Remove("ret");
                }
            }

            Tracker.Instance.TrackGameServerCmdCheck(item.baseItem.cmd, "1", ret.ToString());
            // A ret of -1 is also tracked as a sign error, together with the message and the
            // computed sign.
            if (ret == -1)
            {
                Tracker.Instance.TrackGameServerSignError(message, string.Empty, sign);
            }
            if (item.callBack != null)
            {
                item.callBack(ret, item, res);
            }
        }
    }

    /// <summary>
    /// Success sets status 1; any other ret sets -1 and waits retryDelay. The item is dropped on
    /// success or on ret -1 or -2. Any other failure keeps it at the head, and it is retried ahead
    /// of every later item.
    /// </summary>
    public void OfflineRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        _offlineSendStatus = ret == GSCheckRet.Success ? 1 : -1;
        //成功，或服务器内部错误
        if (ret == GSCheckRet.Success || ret == -1 || ret == -2)
        {
            _offlineQueue.Remove(requstItem.baseItem);
            _offlineDirty = true;
        }
        _lastOffline = TimeUtil.GetUTCTimestamp();
    }

    /// <summary>
    /// Loads the queue on demand if needed, then appends the item and marks it dirty. Update
    /// handles sending.
    /// </summary>
    private void AddOfflineRequest(GameServerRequestBaseItem item)
    {
        if (_offlineQueue == null)
        {
            LoadOfflineQueue();
        }
        _offlineQueue.Add(item);
        _offlineDirty = true;
    }

    /// <summary>
    /// Does nothing once the queue is loaded. A fresh load is marked dirty so it is written back on
    /// the next Update.
    /// </summary>
    private void LoadOfflineQueue()
    {
        if (_offlineQueue != null)
        {
            return;
        }
        _offlineDirty = true;
        _offlineQueue = FileUtil.SafeBinartFormatterReadList<GameServerRequestBaseItem>(Application.persistentDataPath + offlineFile);
    }

    private void SaveOfflineQueue()
    {
        FileUtil.SafeBinaryFormatterWrite(Application.persistentDataPath + offlineFile, _offlineQueue);
        _offlineDirty = false;
    }

    /// <summary>
    /// Handles the two steps for a queued user. The user reply is compared with _offlineUser using
    /// the same version and level rules as the current-user sync, and an upload follows only when
    /// local changes are pending. The save reply ends the item.
    /// </summary>
    public void OfflineUsersRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res)
    {
        GameServerRequestCmd requestCmd = requstItem.baseItem.cmd;
        if (requestCmd == GameServerRequestCmd.user)
        {
            if (ret == GSCheckRet.Success && res != null)
            {
                int currentConfig = _offlineUser.ConfigVersion;
                int serverConfig = res.GetInt("configVersion", 0);
                int currentDataVersion = _offlineUser.DataVersion;
                int serverDataVersionDiff = currentDataVersion - res.GetInt("dataVersion", 0);
                if (currentConfig / 100 < serverConfig / 100 || serverDataVersionDiff < 0)
                {
                    // A version too low for the server ends the item with status 1, which removes
                    // it from the queue instead of retrying it.
                    UpdateOfflineUsersSendStatus(1); // 版本太低不能推user server
                }
                else
                {
                    bool canUpdate = true;
                    var levelStatusData = res.Get("levelStatus");
                    if (levelStatusData != null)
                    {
                        int levelDef = levelStatusData.GetInt("level", 0) - (_offlineUser.CurrMaxLevel + 1);
                        if (levelDef > 0)
                        {
                            canUpdate = false;
                        }
                        else if (levelDef == 0 && res.GetInt("syncNum", 0) > _offlineUser.SyncNum)
                        {
                            canUpdate = false;
                        }
                    }
                    // When the server is ahead, or nothing is dirty, the item is also ended with
                    // status 1 and removed without an upload.
                    if (canUpdate && _offlineUser.SyncIsDirty)
                    {
                        _offlineUser.SyncIsDirty = false;
                        var uploadRequestItem = CreateUploadUserDataRequest(_offlineUser, UserDataSerializeType.ServerFull);
                        uploadRequestItem.callBack =
                            (int uploadRet, GameServerRequestItem uploadRequstItem, MTJSONObject uploadRes) =>
                            {
                                OfflineUsersRequestResult(uploadRet, uploadRequstItem, uploadRes);
                            };
                        StartCoroutine(ConnectToServer(uploadRequestItem));
                    }
                    else
                    {
                        UpdateOfflineUsersSendStatus(1);
                    }
                }
            }
            else
            {
                // A failed download sets -1, so the same head user is retried after retryDelay.
                UpdateOfflineUsersSendStatus(-1);
            }
        }
        else if (requestCmd == GameServerRequestCmd.save)
        {
            if (ret == GSCheckRet.Success)
            {
                UpdateOfflineUsersSendStatus(1);
            }
            else
            {
                UpdateOfflineUsersSendStatus(-1);
            }
        }
    }

    /// <summary>
    /// Only status 1 removes the head user and marks the queue for saving. Every call clears
    /// _offlineUser and stamps the time used for the interval and retry checks.
    /// </summary>
    private void UpdateOfflineUsersSendStatus(int value)
    {
        if (value == 1)
        {
            _offlineUsersQueue.RemoveAt(0);
            _offlineUsersDirty = true;
        }
        _offlineUsersSendStatus = value;
        _offlineUser = null;
        _lastOfflineUsers = TimeUtil.GetUTCTimestamp();
    }

    /// <summary>
    /// Same lazy, load-once pattern as LoadOfflineQueue, for the user string queue.
    /// </summary>
    private void LoadOfflineUsersQueue()
    {
        if (_offlineUsersQueue != null)
        {
            return;
        }
        _offlineUsersDirty = true;
        _offlineUsersQueue = FileUtil.SafeBinartFormatterReadList<string>(Application.persistentDataPath + offlineUserFile);
    }

    private void SaveOfflineUsersQueue()
    {
        FileUtil.SafeBinaryFormatterWrite(Application.persistentDataPath + offlineUserFile, _offlineUsersQueue);
        _offlineUsersDirty = false;
    }

    /// <summary>
    /// Builds the first request of the sync chain, carrying only the user's devId and fbId.
    /// </summary>
    private GameServerRequestItem CreateSyncCheckUserDataRequest(UserModel userModel)
    {
        return new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.userSyncCheck, CreateUserBaseMessage(userModel).ToString()));
    }

    /// <summary>
    /// The user command returns the server's stored user data for these ids.
    /// </summary>
    private GameServerRequestItem CreateDownloadUserDataRequest(UserModel userModel)
    {
        return new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.user, CreateUserBaseMessage(userModel).ToString()));
    }

    /// <summary>
    /// The body is the full serialized user, not the base message. The type passed in controls
    /// which fields go into it.
    /// </summary>
    private GameServerRequestItem CreateUploadUserDataRequest(UserModel userModel, UserDataSerializeType type)
    {
        return new GameServerRequestItem(new GameServerRequestBaseItem(GameServerRequestCmd.save, userModel.SerializeToJson(type).ToString()));
    }
}
