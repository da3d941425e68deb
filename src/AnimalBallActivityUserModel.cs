/*
 * Keeps one player's saved state for the animal ball event: progress, score tiers, rank display,
 * streak counters and a list of simulated rivals whose scores grow with elapsed time.
 * SerializeToJson and DeserializeFromJson round-trip that state through MTJSONObject, and each
 * rival saves itself through its own NPCModel methods. The rank list is not saved; RefreshRankList
 * rebuilds it. PreCreateNpc builds the rivals from config. RefreshRankList advances every rival's
 * score to the current time and sorts the rivals against the player. SetNPCHeadIconsAndNames and
 * AddBuffToBestNpc change rivals in place. RankListItemData rows hold references to the NPCModel
 * objects, so reading a rival's score through a row gives its current value.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using Facebook.Unity;
using QuabeRex.Utils;
using UnityEngine;

public class AnimalBallActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// 是否完成活动任务
    /// </summary>
    public bool isCompleteActTasks;
    /// <summary>
    /// 玩家开始玩活动的开始宠物球等级
    /// </summary>
    public int playerBeginBallLevel;
    /// <summary>
    /// 玩家已经成功玩过的最高宠物球等级
    /// </summary>
    public int lastPlayerBallLevel;

    /// <summary>
    /// 根据玩家的游戏数据所预判的玩家的类型
    /// </summary>
    public string playerCategory;

    /// <summary>
    /// 玩家得分
    /// </summary>
    public int playerScore;
    /// <summary>
    /// 得分阶段奖已领取
    /// </summary>
    public bool getFirstScoreAward;
    /// <summary>
    ///得分阶段奖已领取
    /// </summary>
    public bool getSecondScoreAward;
    /// <summary>
    /// 得分阶段奖已领取
    /// </summary>
    public bool getThirdScoreAward;
    /// <summary>
    /// 当前玩家得分阶级，0是初始阶级，1是第一关奖阶级，2是第二关阶级，3是第三关级
    /// </summary>
    public int scoreCurGrade;
    /// <summary>
    /// 上次获得积分的时间
    /// </summary>
    public long lastAddScoreTime;
    /// <summary>
    /// 排名列表中是否有提升
    /// </summary>
    public bool isScoreRankUp;
    /// <summary>
    /// 当前排名
    /// </summary>
    public int curRank;
    /// <summary>
    /// 当前显示的排名
    /// </summary>
    public int curShowIndex;
    /// <summary>
    /// 真正上次展示的排名
    /// </summary>
    public int lastShownRank;
    /// <summary>
    /// 当前显示的排名
    /// </summary>
    public int lastShowIndex;

    /// <summary>
    /// 当前连胜计数，0代表是小于两场
    /// </summary>
    public int streakCount;
    /// <summary>
    /// 获胜前的上一次连胜计数
    /// </summary>
    public int lastStreakCount;
    /// <summary>
    /// 当前轮数计数，0代表上一次获胜后还没至少玩过一场活动
    /// </summary>
    public int roundCount;
    /// <summary>
    /// 当前连胜计数，0代表是小于两场
    /// </summary>
    public int trackStreakCount;
    /// <summary>
    /// 获胜前的上一次连胜计数
    /// </summary>
    public int trackLastStreakCount;
    /// <summary>
    /// 当前轮数计数，0代表上一次获胜后还没至少玩过一场活动
    /// </summary>
    public int trackRoundCount;
    /// <summary>
    /// 玩家自己的数据模型
    /// </summary>
    public RankListItemData selfRankListItemData;
    /// <summary>
    /// 是否已经获取到了npc的头像和名字
    /// </summary>
    public bool hasGotNPCHeadIconsAndNames;
    /// <summary>
    /// 是否已经获得了预兑付的总奖励
    /// </summary>
    public bool hasGotOverAwards;

    /// <summary>
    /// 是否已经进去过活动主界面，用来决定是否显示最上面的活动标题
    /// </summary>
    public bool hasOpenMainPanel;

    /// <summary>
    /// Rebuilt by every RefreshRankList call that isn't skipped and never serialized; the player's
    /// own row is one of its entries.
    /// </summary>
    public List<RankListItemData> rankList = new List<RankListItemData>();
    /// <summary>
    /// Saved under the npcData key; filled either by PreCreateNpc or by DeserializeFromJson.
    /// </summary>
    public List<NPCModel> npcs = new List<NPCModel>();

    public AnimalBallActivityUserModel() {
        InitFuncList();
    }

    /// <summary>
    /// Empties both lists; shared by the constructor and Reset.
    /// </summary>
    private void InitFuncList() {
        npcs.Clear();
        rankList.Clear();
    }

    public override MTJSONObject SerializeToJson(
            bool clear = false)
    {
        // When the event is closed and its closing cutscene has run, the base class is asked to
        // clear and none of this class's fields are written, so a finished event saves only what
        // the base produces.
        var json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

        if(isClosed && isCloseCutsceneTriggered) {
            return json;
        }

        json.Add("isCompleteActTasks", isCompleteActTasks);
        json.Add("playerBeginBallLevel", playerBeginBallLevel);
        json.Add("lastPlayerBallLevel", lastPlayerBallLevel);
        json.Add("playerCategory", playerCategory);
        
        json.Add("playerScore", playerScore);
        json.Add("getFirstScoreAward", getFirstScoreAward);
        json.Add("getSecondScoreAward", getSecondScoreAward);
        json.Add("getThirdScoreAward", getThirdScoreAward);
        json.Add("scoreCurGrade", scoreCurGrade);
        json.Add("lastAddScoreTime", lastAddScoreTime);
        
        json.Add("isScoreRankUp", isScoreRankUp);
        json.Add("curRank", curRank);
        json.Add("curShowIndex", curShowIndex);
        json.Add("lastShownRank", lastShownRank);
        json.Add("lastShowIndex", lastShowIndex);

        json.Add("streakCount", streakCount);
        json.Add("lastStreakCount", lastStreakCount);
        json.Add("roundCount", roundCount);
        json.Add("trackStreakCount", trackStreakCount);
        json.Add("trackLastStreakCount", trackLastStreakCount);
        json.Add("trackRoundCount", trackRoundCount);
        json.Add("hasGotNPCHeadIconsAndNames", hasGotNPCHeadIconsAndNames);
        json.Add("hasGotOverAwards", hasGotOverAwards);
        json.Add("hasOpenMainPanel", hasOpenMainPanel);

        // Each rival writes its own dictionary, and the list keeps npcs order, which is the order
        // DeserializeFromJson restores.
        var npcData = MTJSONObject.CreateList();
        var npcList = npcData.list;
        foreach (var npc in npcs)
        {
            npcList.Add(npc.SerializeToJson());
        }
        json.Add("npcData", npcData);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            isCompleteActTasks = data.GetBool("isCompleteActTasks");
            playerBeginBallLevel= data.GetInt("playerBeginBallLevel");
            lastPlayerBallLevel = data.GetInt("lastPlayerBallLevel");
            // A missing category reads as an empty string here, while Reset sets it to null.
            playerCategory = data.GetString("playerCategory", string.Empty);

            playerScore = data.GetInt("playerScore");
            getFirstScoreAward = data.GetBool("getFirstScoreAward");
            getSecondScoreAward = data.GetBool("getSecondScoreAward");
            getThirdScoreAward = data.GetBool("getThirdScoreAward");
            scoreCurGrade = data.GetInt("scoreCurGrade");
            lastAddScoreTime = data.GetLong("lastAddScoreTime");

            isScoreRankUp = data.GetBool("isScoreRankUp");
            curRank = data.GetInt("curRank");
            curShowIndex = data.GetInt("curShowIndex");
            lastShownRank = data.GetInt("lastShownRank");
            lastShowIndex = data.GetInt("lastShowIndex");

            streakCount = data.GetInt("streakCount");
            lastStreakCount = data.GetInt("lastStreakCount");
            roundCount = data.GetInt("roundCount");
            trackStreakCount = data.GetInt("trackStreakCount");
            trackLastStreakCount = data.GetInt("trackLastStreakCount");
            trackRoundCount = data.GetInt("trackRoundCount");
            hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames");
            hasGotOverAwards = data.GetBool("hasGotOverAwards");
            hasOpenMainPanel = data.GetBool("hasOpenMainPanel");
            
            // Saved rivals are rebuilt one by one and appended to whatever npcs already holds, in
            // saved order.
            var npcData = data.Get("npcData");
            if (npcData != null)
            {
                var npcList = npcData.list;
                for (var i = 0 ; i < npcList.Count ; i++)
                {
                    NPCModel model = new NPCModel();
                    model.DeserializeFromJson(npcList[i]);
                    npcs.Add(model);
                }
            }
        }
        else
        {
            // A null document resets every field, base state included, instead of keeping old
            // values.
            Reset();
        }

    }
    /// <summary>
    /// Returns every field to its zero value and empties both lists; selfRankListItemData is left
    /// as it was.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        isCompleteActTasks = false;
        playerBeginBallLevel = 0;
        lastPlayerBallLevel = 0;
        playerCategory = null;

        playerScore = 0;
        getFirstScoreAward = false;
        getSecondScoreAward = false;
        getThirdScoreAward = false;
        scoreCurGrade = 0;
        lastAddScoreTime = 0;
        isScoreRankUp = false;

        curRank = 0;
        curShowIndex = 0;
        lastShownRank = 0;
        lastShowIndex = 0;

        streakCount = 0;
        lastStreakCount = 0;
        roundCount = 0;
        trackStreakCount = 0;
        trackLastStreakCount = 0;
        trackRoundCount = 0;
        hasGotNPCHeadIconsAndNames = false;
        hasGotOverAwards = false;
        hasOpenMainPanel = false;
        InitFuncList();
    }
    /// <summary>
    /// 预先根据配置初始化所需要的普通NPC，目前主要用于重新登陆游戏时，需要根据配置正确的创建npc对象，
    /// 然后从服务器读取玩家的数据之后再将服务器下发的npc数据设置给对象
    /// </summary>
    public void PreCreateNpc(string playerCategory)
    {
        // Starting from an empty list means a second call replaces the rivals rather than adding
        // to them.
        npcs.Clear();
        // Each group listed for the player category adds npcCount fresh rivals tagged with that
        // group, so the total is the sum over the groups; for example, counts of 30 and 20 give 50
        // rivals.
        var npcGroups = AnimalBallActivityConfig.Instance.GetNpcGroupsByPlayerCategory(playerCategory);
        foreach (var group in npcGroups)
        {
            var groupItemData = AnimalBallActivityConfig.Instance.GetNpcItemDataByCategory(group);
            var count = groupItemData.npcCount;
            for (int i = 0; i < count; i++)
            {
                var item = new NPCModel();
                // Icon id and name are random per rival; score and refresh counters start at zero
                // until a first-time RefreshRankList seeds them.
                item.defaultHeadIconID = MTRandom.GetRandomInt(1, 15).ToString();
                item.name = LangConfig.Current.GetRandomUserName();
                item.category = group;
                npcs.Add(item);
            }
        }
        // A total over 99 only logs an error; the rivals are kept.
        if (npcs.Count > 99)
        {
            MTDebug.LogError("社区宠物球大战活动，预创建NPC结束，但是NPC数量配置错误，当前NPC总数已经超过99，上限为99");
        }
    }
    /// <summary>
    /// 刷新排行榜的列表数据
    /// </summary>
    /// <param name="firstTime">是否是从服务器请求完活动数据后的第一次刷新</param>
    /// <param name="fromUI">是否是界面发起的刷新</param>
    public void RefreshRankList(bool firstTime,bool fromUI)
    {
        // A UI-driven refresh is skipped while a rank rise is pending, so the list and the rank
        // pair behind the rise stay unchanged until a refresh that is not from the UI recomputes
        // them.
        if (fromUI && isScoreRankUp)
        {
            return;
        }
        rankList.Clear();
        var activityConf = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.AnimalballEvent);
        // The player's row copies score and time at this moment; later changes to playerScore show
        // only after the next refresh.
        selfRankListItemData = new RankListItemData();
        selfRankListItemData.SetSelfData(playerScore,lastAddScoreTime);
        rankList.Add(selfRankListItemData);
        long now;
        // Once time has run out, rivals are advanced only up to the event's close time rather than
        // the current clock.
        if (timeLeft <= 0)
        {
            now = activityConf.CloseTime;
        }
        else
        {
            now = TimeUtil.GetUTCTimestamp();
        }

        // Local DateTimes are computed once and shared by every rival's refresh.
        var nowTime = TimeUtil.FromUTCTimestamp(now).ToLocalTime();
        var localDateOpenTime = TimeUtil.FromUTCTimestamp(activityConf.OpenTime).ToLocalTime();

        foreach (var npc in npcs)
        {
            // Each rival's score and lastRefreshTime are changed in place before its row is made.
            npc.RefreshNPCScore(firstTime, now, nowTime, activityConf.OpenTime,
                localDateOpenTime);
            var itemData = new RankListItemData();
            itemData.SetNPCData(npc);
            rankList.Add(itemData);
        }
        // Higher score ranks first; on equal scores the earlier lastAddScoreTime ranks first, so
        // whoever reached a score first stays ahead. For example, 120 at time 40 ranks above 120
        // at time 50.
        rankList.Sort((RankListItemData item1, RankListItemData item2) =>
        {
            return item1.scoreCount == item2.scoreCount
                    ? item1.lastAddScoreTime.CompareTo(item2.lastAddScoreTime)
                    : item2.scoreCount.CompareTo(item1.scoreCount);
        });

        // rank is 1-based and indexValue 0-based, so rank is always indexValue + 1.
        for (var i = 0; i < rankList.Count; i++)
        {
            rankList[i].rank = i + 1;
            rankList[i].indexValue = i;
        }
        if (firstTime)
        {
            // On the first refresh the player is placed at the bottom, whatever the sorted
            // position; rank npcs.Count + 1 equals the list length. Last equals current, so no
            // rise is flagged. With 49 rivals the player shows as rank 50.
            curRank = npcs.Count + 1;
            curShowIndex = npcs.Count;
            lastShownRank = curRank;
            lastShowIndex = curShowIndex;
        }
        else
        {
            // Later refreshes move the current pair into the last pair before reading the player's
            // new position, so the two pairs span the two most recent refreshes that weren't
            // skipped.
            lastShownRank = curRank;
            lastShowIndex = curShowIndex;
            curRank = selfRankListItemData.rank;
            curShowIndex = selfRankListItemData.indexValue;
        }

        // A smaller number is a better place: going from rank 7 to rank 4 sets isScoreRankUp, and
        // an equal or worse rank clears it.
        if (lastShownRank > curRank)
        {
            isScoreRankUp = true;
        }
        else
        {
            isScoreRankUp = false;
        }
    }
    /// <summary>
    /// 当玩家上一次获胜后到目前 获得一次胜利后，需要给与指定编组的NPC一个buff
    /// </summary>
    public void AddBuffToBestNpc(string npcCategory)
    {
        // With no rivals nothing happens.
        if (npcs == null || npcs.Count <= 0)
        {
            return;
        }
        // Every rival of the given group gets the configured addScore once, stamped with the
        // current time.
        var now = TimeUtil.GetUTCTimestamp();
        foreach (var npc in npcs)
        {
            if (npc.category.Equals(npcCategory))
            {
                npc.AddNPCScore(now);
            }
        }
    }
    /// <summary>
    /// Picks the first tier, in order 1, 2, 3, that is both unclaimed and reached by playerScore,
    /// or 0 if none. The method reads the first three scoreItems entries, so the config must hold
    /// at least three. With thresholds 100, 300 and 600, tier 1 claimed and a score of 350, the
    /// grade is 2; if tier 1 were unclaimed it would be 1.
    /// </summary>
    public void CheckScoreGrade()
    {
        // Starting at 0 means a call with nothing to claim clears any earlier grade.
        scoreCurGrade = 0;
        var conf = AnimalBallActivityConfig.Instance;
        var scoreConfig1 = conf.scoreItems[0];
        var scoreConfig2 = conf.scoreItems[1];
        var scoreConfig3 = conf.scoreItems[2];
        if (!getFirstScoreAward && playerScore >= scoreConfig1.needScore)
        {
            scoreCurGrade = 1;
        }
        else if (!getSecondScoreAward && playerScore >= scoreConfig2.needScore)
        {
            scoreCurGrade = 2;
        }
        else if (!getThirdScoreAward && playerScore >= scoreConfig3.needScore)
        {
            scoreCurGrade = 3;
        }
    }

    /// <summary>
    /// Gives names and Facebook ids from server entries to randomly chosen rivals, one entry per
    /// rival, until either the entries or the unassigned rivals run out.
    /// </summary>
    public void SetNPCHeadIconsAndNames(List<MTJSONObject> data)
    {
        var npcIndexList = new List<int>();
        // An empty entry list or no rivals returns early without setting
        // hasGotNPCHeadIconsAndNames.
        if (data.Count <= 0)
        {
            return;
        }

        if (npcs.Count <= 0)
        {
            return;
        }
        for (var i = 0; i < npcs.Count; i++)
        {
            npcIndexList.Add(i);
        }
        if (npcIndexList.Count <= 0)
        {
            return;
        }
        for (var i = 0; i < data.Count; i++)
        {
            // Positions are drawn from npcIndexList, which holds only rivals not yet given an
            // entry. Removing a position after a successful assignment stops a later entry from
            // overwriting that rival.
            var index = npcIndexList[UnityEngine.Random.Range(0, npcIndexList.Count - 1)];
            if (index >= npcs.Count)
            {
                continue;
            }
            var npc = npcs[index];
            if (npc == null)
            {
                continue;
            }
            // Reads the keys fbId and name; a missing key gives an empty string, which makes the
            // row fall back to the default icon.
            npc.fbID = data[i].GetString("fbId", string.Empty);
            npc.name = data[i].GetString("name", string.Empty);
            if (npcIndexList.Contains(index))
            {
                npcIndexList.Remove(index);
            }

            if (npcIndexList.Count == 0)
            {
                break;
            }
        }

        // Set once the loop has run, even when there were more entries than rivals or some rivals
        // got none.
        hasGotNPCHeadIconsAndNames = true;
    }
    /// <summary>
    /// One simulated rival. Its score grows in random steps, a limited number per day, spaced
    /// refreshTime minutes apart from a daily start at TimeManager.HourOfCossDay. Missed steps are
    /// filled in whenever a later refresh happens.
    /// </summary>
    public class NPCModel
    {
        /// <summary>
        /// 虚拟NPC的 FBID，目前仅用于获取真实的FB头像，在未获取到服务器返回的fbid是，使用配置的默认头像
        /// </summary>
        public string fbID;
        /// <summary>
        /// 虚拟NPC的 默认头像
        /// </summary>
        public string defaultHeadIconID;
        /// <summary>
        /// 虚拟NPC的昵称
        /// </summary>
        public string name;
        /// <summary>
        /// 根据策划参数计算出来的本次活动可以刷新的总次数
        /// </summary>
        public int refreshCountMax;
        /// <summary>
        /// 虚拟当前玩家已经刷新了的次数
        /// </summary>
        public int refreshCurCount;
        /// <summary>
        /// 虚拟NPC的分数
        /// </summary>
        public int score;
        /// <summary>
        /// 当前NPC上次刷新积分的时间戳
        /// </summary>
        public long lastRefreshTime;
        /// <summary>
        /// 当前NPC的编组
        /// </summary>
        public string category;
        /// <summary>
        /// Dictionary reused by every SerializeToJson call; after DeserializeFromJson it is the
        /// very object that was loaded, so saving writes into that object.
        /// </summary>
        private MTJSONObject _data;
        /// <summary>
        /// The tables the category's row is read from, and what a step's roll is multiplied by;
        /// not saved: the rival's owner sets them.
        /// </summary>
        public AnimalBallActivityConfig config = AnimalBallActivityConfig.Instance;
        /// <summary>
        /// Multiplier for every step roll; the flat addScore in AddNPCScore is not multiplied.
        /// </summary>
        public int scoreUnit = 10;

        public NPCModel() {}

        /// <summary>
        /// 刷新当前NPC的分数
        /// </summary>
        /// <param name="now">当前时间的时间戳</param>
        /// <param name="nowTime">当前时间的本地时间对象</param>
        /// <param name="openTime">活动开始时间</param>
        /// <param name="localDateOpenTime">活动开始时间的本地时间对象</param>
        public void RefreshNPCScore(bool isFirstTime, long now, DateTime nowTime, long openTime,
                                    DateTime localDateOpenTime)
        {
            // The category's row gives the step interval in minutes, the daily step range and the
            // per-step roll range.
            var itemData = config.GetNpcItemDataByCategory(category);
            var refreshMinLerp = itemData.refreshTime;
            DateTime localDateBeginRefreshTime;
            if (isFirstTime)
            {
                refreshCurCount = 0;
                // Random.Range's integer form excludes its upper bound, so a min of 2 and a max of
                // 5 gives a daily quota of 2, 3 or 4.
                refreshCountMax = UnityEngine.Random.Range(itemData.refreshMin, itemData.refreshMax);
                // When TimeManager reports a day boundary between the open time and now, stepping
                // starts from the most recent daily start at HourOfCossDay: today's if that hour
                // has passed, otherwise yesterday's. Without a boundary, stepping starts at the
                // open time.
                var isCrossDay = TimeManager.IsCrossDay(now, openTime);
                if (isCrossDay)
                {
                    if (nowTime.Hour >= TimeManager.HourOfCossDay)
                    {
                        localDateBeginRefreshTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);
                    }
                    else
                    {
                        localDateBeginRefreshTime
                            = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);
                        localDateBeginRefreshTime = localDateBeginRefreshTime.AddDays(-1);
                    }
                }
                else
                {
                    localDateBeginRefreshTime = localDateOpenTime;
                }
                RefreshByBeginRefreshTime(localDateBeginRefreshTime, refreshMinLerp, now, itemData.oneLevelScoreMin,
                    itemData.oneLevelScoreMax );
                // If no step fit before now, one step is still given and stamped now, so at least
                // one step is counted on the first refresh.
                if (refreshCurCount == 0)
                {
                    refreshCurCount++;
                    var scoreLerp = UnityEngine.Random.Range(itemData.oneLevelScoreMin, itemData.oneLevelScoreMax);
                    // Step scores are multiples of scoreUnit. For example, with a minimum of 3, a
                    // maximum of 6 and the ball's unit 10, each step adds 30, 40 or 50.
                    scoreLerp *= scoreUnit;
                    score += scoreLerp;
                    lastRefreshTime = now;
                }
            }
            else
            {
                // Later refreshes check for a day boundary since the last step; without one,
                // stepping simply resumes from lastRefreshTime within the same day's quota.
                var istCrossDay = TimeManager.IsCrossDay(now, lastRefreshTime);
                if (istCrossDay)
                {
                    var localDateLastRefreshTime = TimeUtil.FromUTCTimestamp(lastRefreshTime).ToLocalTime();
                    // Finds the daily start that ended the last step's day: the next day's
                    // HourOfCossDay if the last step came at or after that hour, otherwise the
                    // same day's.
                    if (localDateLastRefreshTime.Hour >= TimeManager.HourOfCossDay)
                    {

                        localDateBeginRefreshTime
                            = new DateTime(localDateLastRefreshTime.Year, localDateLastRefreshTime.Month,
                                localDateLastRefreshTime.Day, TimeManager.HourOfCossDay, 0, 0);
                        localDateBeginRefreshTime = localDateBeginRefreshTime.AddDays(1);
                    }
                    else
                    {
                        localDateBeginRefreshTime = new DateTime(localDateLastRefreshTime.Year,
                            localDateLastRefreshTime.Month, localDateLastRefreshTime.Day, TimeManager.HourOfCossDay, 0, 0);
                    }
                    //用上次刷新那一天剩下的刷新次数补齐分数
                    var remainRefreshCount = refreshCountMax - refreshCurCount;
                    // The old day's unused steps are all granted at once with no slot times; a
                    // quota of 6 with 4 taken adds 2 rolls.
                    if (remainRefreshCount > 0)
                    {
                        for (var j = 0; j < remainRefreshCount; j++)
                        {
                            var scoreLerp = UnityEngine.Random.Range(itemData.oneLevelScoreMin, itemData.oneLevelScoreMax);
                            scoreLerp *= scoreUnit;
                            score += scoreLerp;
                        }
                    }
                    //重置lastRefreshTime
                    lastRefreshTime = TimeUtil.GetUTCTimestamp(localDateBeginRefreshTime);
                    
                    // The start of the day that now falls in: today's HourOfCossDay, moved back
                    // one day if now is still before that hour.
                    var localDateNowBackupBeginRefreshTime
                        = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);

                    if (nowTime.Hour < TimeManager.HourOfCossDay)
                    {
                        localDateNowBackupBeginRefreshTime = localDateNowBackupBeginRefreshTime.AddDays(-1);
                    }
                    int crossDayDuration;
                    // Each of the crossDayDuration days that TimeManager reports between the two
                    // starts gets its own freshly rolled quota, all granted at once.
                    var isCrossDayWithBackup = TimeManager.IsCrossDay(localDateNowBackupBeginRefreshTime, localDateBeginRefreshTime, TimeManager.HourOfCossDay, out crossDayDuration);
                    if (isCrossDayWithBackup)
                    {
                        for (var j = 0; j < crossDayDuration; j++)
                        {
                            refreshCountMax = UnityEngine.Random.Range(itemData.refreshMin, itemData.refreshMax);
                            for (var i = 0; i < refreshCountMax; i++)
                            {
                                var scoreLerp = UnityEngine.Random.Range(itemData.oneLevelScoreMin, itemData.oneLevelScoreMax);
                                scoreLerp *= scoreUnit;
                                score += scoreLerp;
                            }
                        }
                        // After the skipped days, lastRefreshTime points at the current day's
                        // start.
                        lastRefreshTime = TimeUtil.GetUTCTimestamp(localDateNowBackupBeginRefreshTime);
                    }
                    // The current day then gets a new quota and a zero count, and is stepped from
                    // its start up to now.
                    refreshCountMax = UnityEngine.Random.Range(itemData.refreshMin, itemData.refreshMax);
                    refreshCurCount = 0;
                    RefreshByBeginRefreshTime(localDateNowBackupBeginRefreshTime, refreshMinLerp, now, itemData.oneLevelScoreMin,
                        itemData.oneLevelScoreMax);
                }
                else
                {
                    localDateBeginRefreshTime = TimeUtil.FromUTCTimestamp(lastRefreshTime).ToLocalTime();
                    RefreshByBeginRefreshTime(localDateBeginRefreshTime, refreshMinLerp, now, itemData.oneLevelScoreMin,
                        itemData.oneLevelScoreMax);
                }
            }
        }

        /// <summary>
        /// Advances from beginRefreshTime in refreshMinLerp-minute slots. One scored step is
        /// granted per slot not later than now while the quota lasts, and lastRefreshTime is
        /// stamped with the last granted slot. From 10:00 with 30 minutes, now 11:10 and a quota of
        /// 5, slots 10:30 and 11:00 are granted, 11:30 stops the loop, and lastRefreshTime becomes
        /// 11:00.
        /// </summary>
        public void RefreshByBeginRefreshTime(DateTime beginRefreshTime, int refreshMinLerp, long now, int scoreMin,
            int scoreMax)
        {
            var localTime = beginRefreshTime;
            while (true)
            {
                // The first slot is one interval after the start, never the start itself.
                localTime = localTime.AddMinutes(refreshMinLerp);
                var utcTime = TimeUtil.GetUTCTimestamp(localTime);
                if (utcTime > now)
                {
                    break;
                }
                // Stepping ends at a slot past now or at a used-up quota, whichever comes first;
                // refreshCurCount carries over between calls within the same day.
                if (refreshCurCount >= refreshCountMax)
                {
                    break;
                }

                refreshCurCount++;
                var scoreLerp = UnityEngine.Random.Range(scoreMin, scoreMax);
                scoreLerp *= scoreUnit;
                score += scoreLerp;
                lastRefreshTime = utcTime;
            }
        }
        /// <summary>
        /// 给当前NPC增加一次配置的积分，时间早于上次刷新时间时不增加
        /// </summary>
        public void AddNPCScore(long addTime)
        {
            // An add stamped before the last step is dropped. A kept add moves lastRefreshTime to
            // its time, so the next same-day refresh counts its slots from that moment.
            if (lastRefreshTime > addTime)
            {
                return;
            }
            // A flat configured amount, not multiplied by scoreUnit.
            var addValue = AnimalBallActivityConfig.Instance.staticItem.addScore;
            score += addValue;
            lastRefreshTime = addTime;
        }
        public MTJSONObject SerializeToJson()
        {
            if (_data == null)
            {
                _data = MTJSONObject.CreateDict();
            }
            var json = _data;
            json.Add("fbID", fbID);
            json.Add("defaultHeadIconID", defaultHeadIconID);
            json.Add("name", name);
            json.Add("refreshCountMax", refreshCountMax);
            json.Add("refreshCurCount", refreshCurCount);
            json.Add("score", score);
            json.Add("lastRefreshTime", lastRefreshTime);
            json.Add("category", category);
            return json;
        }

        public void DeserializeFromJson(MTJSONObject data)
        {
            _data = data;
            if (data != null)
            {
                fbID = data.GetString("fbID", string.Empty);
                defaultHeadIconID = data.GetString("defaultHeadIconID", string.Empty);
                name = data.GetString("name", string.Empty);
                refreshCountMax = data.GetInt("refreshCountMax");
                refreshCurCount = data.GetInt("refreshCurCount");
                score = data.GetInt("score");
                lastRefreshTime = data.GetLong("lastRefreshTime");
                category = data.GetString("category", string.Empty);
            }
            else
            {
                // Null data clears every field.
                Reset();
            }
        }

        public void Reset()
        {
            fbID = null;
            defaultHeadIconID = null;
            name = null;
            refreshCountMax = 0;
            refreshCurCount = 0;
            score = 0;
            lastRefreshTime = 0;
            category = null;
        }
    }
    /// <summary>
    /// One ranking row: either the player, whose score and time are copied in, or a rival, whose
    /// values are read from its NPCModel.
    /// </summary>
    public class RankListItemData : ActivityMagicRankList.ItemDataBase
    {
        public int rank;
        public int indexValue;
        /// <summary>
        /// Exposes the 0-based sorted position set by RefreshRankList.
        /// </summary>
        public override int index { get { return indexValue; } }
        /// <summary>
        /// 是否是主角自己
        /// </summary>
        public bool isSelfPlayer;
        public override bool isSelf { get { return isSelfPlayer; } }
        private NPCModel _npcModel;
        private long _selfLastAddScoreTime;
        private int _selfScore;

        public RankListItemData()
        {
        }

        /// <summary>
        /// Rival rows read the NPCModel on every access, so a rival changed after the sort shows
        /// its new score while the row order stays put.
        /// </summary>
        public int scoreCount
        {
            get
            {
                if (isSelf)
                {
                    return _selfScore;
                }
                else
                {
                    return _npcModel.score;
                }
            }
        }

        public long lastAddScoreTime
        {
            get
            {
                if (isSelf)
                {
                    return _selfLastAddScoreTime;
                }
                else
                {
                    return _npcModel.lastRefreshTime;
                }
            }
        }

        /// <summary>
        /// Marks the row as the player's; rows made with SetNPCData keep isSelfPlayer false.
        /// </summary>
        public void SetSelfData(int scoreValue, long lastAddTimeValue)
        {
            isSelfPlayer = true;
            _selfScore = scoreValue;
            _selfLastAddScoreTime = lastAddTimeValue;
        }

        public void SetNPCData(NPCModel npcModel)
        {
            _npcModel = npcModel;
        }

        public void SetHeadIconAndName(UnityEngine.UI.Image img, UnityEngine.UI.Text nameTxt)
        {
            if (isSelf)
            {
                // The player's row uses the Facebook portrait and the account's player name.
                img.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
                nameTxt.text = QuabeRex.Singleton<GameManager>.Instance.User.PlayerName; 
            }
            else
            {
                // Rivals given a Facebook id by SetNPCHeadIconsAndNames load a portrait asset
                // named after that id; the others use the Avata icon with their random
                // defaultHeadIconID.
                if (!string.IsNullOrEmpty(_npcModel.fbID))
                {
                    img.sprite = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>("Assets/Art/AbResources/Activity/FacebookHeadPortrait/" + _npcModel.fbID + ".png");
                    img.gameObject.SetActive(true);
                }
                else
                {
                    img.sprite = AssetUtility.CreateIconImage("Avata" + _npcModel.defaultHeadIconID);
                    img.gameObject.SetActive(true);
                }
                nameTxt.text = _npcModel.name;
            }
        }
    }
}
