/*
 * Holds a player's saved state for the snowball activity and builds its leaderboard against
 * simulated opponents. PreCreateNpc creates NPCModel entries from the configured category groups.
 * Each RefreshRankList call advances every NPC's score with RefreshNPCScore up to the current
 * time, or up to the close time once time has run out. It then adds the player's own row, sorts by
 * score and tie-break time, and records whether the player's rank improved. NPC scores grow in
 * fixed-interval ticks, each adding ten times a random per-level score, capped each day by a
 * random refresh count. Both the model and each NPCModel round-trip through MTJSONObject with
 * matching keys.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

public class SnowBallActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// Simulated leaderboard opponent. Its score advances through RefreshNPCScore or AddNPCScore,
    /// with lastRefreshTime marking the point up to which ticks have been counted.
    /// </summary>
    public class NPCModel
    {
        public string fbID;
        public string defaultHeadIconID;
        public string name;
        /// <summary>
        /// Number of score ticks allowed in the current day and how many have been used.
        /// RefreshByBeginRefreshTime stops once the two are equal.
        /// </summary>
        public int refreshCountMax;
        public int refreshCurCount;
        public int score;
        /// <summary>
        /// UTC timestamp of the last counted tick or day boundary, used as the anchor for the next
        /// refresh.
        /// </summary>
        public long lastRefreshTime;
        public string category;

        /// <summary>
        /// The MTJSONObject last loaded, reused as the target of SerializeToJson.
        /// </summary>
        MTJSONObject _data;

        public NPCModel()
        {
        }

        /// <param name="isFirstTime">活动开始时是否是第一次玩家进这个活动</param>
        /// <param name="now">当前时间</param>
        /// <param name="openTime">活动本身的开始时间</param>
        public void RefreshNPCScore(bool isFirstTime,
                                    long now,
                                    DateTime nowTime,
                                    long openTime,
                                    DateTime localDateOpenTime)
        {
            // The interval, the refresh count range and the per-tick score range all come from the
            // config row for this NPC's category.
            SnowBallNpcCategoryItem npcCategoryItem =
                SnowBallActivityConfig.Instance.GetNpcItemDataByCategory(category);
            int timeLrap = npcCategoryItem.refreshTime;

            DateTime lastFreshBeginDate;
            if (isFirstTime)
            {
                refreshCurCount = 0;
                // Unity's integer Random.Range excludes its max, so the count lies in refreshMin
                // to refreshMax - 1. Every other Random.Range here excludes its max the same way.
                refreshCountMax = UnityEngine.Random.Range(npcCategoryItem.refreshMin, npcCategoryItem.refreshMax);

                // On first entry the tick grid starts from one of two points. If a day has turned
                // since the activity opened, it starts at the most recent day boundary at
                // HourOfCossDay: today's if that hour has passed, otherwise yesterday's. If not,
                // it starts at the opening time itself.
                bool isCrossDaySinoceOpen = TimeManager.IsCrossDay(now, openTime);
                if (isCrossDaySinoceOpen)
                {
                    if (nowTime.Hour >= TimeManager.HourOfCossDay)
                    {
                        lastFreshBeginDate = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);
                    }
                    else
                    {
                        lastFreshBeginDate = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);
                        lastFreshBeginDate = lastFreshBeginDate.AddDays(-1);
                    }
                }
                else
                {
                    lastFreshBeginDate = localDateOpenTime;
                }

                RefreshByBeginRefreshTime(lastFreshBeginDate, timeLrap, now, npcCategoryItem.oneLevelScoreMin, npcCategoryItem.oneLevelScoreMax);

                // 上面的计算中RefreshByBeginRefreshTime可能刷出0个。
                // 必须保证一开始出来1个NPC
                if (refreshCurCount == 0)
                {
                    refreshCurCount += 1;
                    int scoreToSum = UnityEngine.Random.Range(npcCategoryItem.oneLevelScoreMin, npcCategoryItem.oneLevelScoreMax);
                    // Each tick adds ten times the random per-level score. For example, a range of
                    // 3 to 6 gives 30, 40 or 50.
                    scoreToSum *= 10;
                    score += scoreToSum;
                    lastRefreshTime = now;
                }
            }
            else
            {
                // normal model here
                bool isCrossDayLastFreshToCurr = TimeManager.IsCrossDay(now, lastRefreshTime);

                // On later calls, if the day has turned since the last tick, the old day is
                // settled, any whole days in between are credited, and today's grid is started.
                // Otherwise the grid simply continues from lastRefreshTime.
                if (isCrossDayLastFreshToCurr)
                {
                    // refresh to new day and calcule the score.
                    DateTime lastTime = TimeUtil.FromUTCTimestamp(lastRefreshTime).ToLocalTime();
                    // Finds the day boundary that follows the last tick. A tick after
                    // HourOfCossDay belongs to a day ending at that hour tomorrow; a tick before
                    // it belongs to a day ending today.
                    if (lastTime.Hour >= TimeManager.HourOfCossDay)
                    {
                        lastFreshBeginDate = new DateTime(lastTime.Year, lastTime.Month, lastTime.Day, TimeManager.HourOfCossDay, 0, 0);
                        lastFreshBeginDate = lastFreshBeginDate.AddDays(1);
                    }
                    else
                    {
                        lastFreshBeginDate = new DateTime(lastTime.Year, lastTime.Month, lastTime.Day, TimeManager.HourOfCossDay, 0, 0);
                    }

                    // Refreshes left unused in the day of the last tick are all granted now. For
                    // example, max 5 with 3 used gives 2 more increments.
                    int leftRefreshCount = refreshCountMax - refreshCurCount;
                    if (leftRefreshCount > 0)
                    {
                        for (int i = 0; i < leftRefreshCount; i++)
                        {
                            int scoreToSum = UnityEngine.Random.Range(npcCategoryItem.oneLevelScoreMin, npcCategoryItem.oneLevelScoreMax);
                            scoreToSum *= 10;
                            score += scoreToSum;
                        }
                    }
                    // Moves the anchor to the end of that old day.
                    lastRefreshTime = TimeUtil.GetUTCTimestamp(lastFreshBeginDate);

                    DateTime nowBeginDate;
                    // nowBeginDate is the start of the current day: today at HourOfCossDay if that
                    // hour has passed, otherwise that hour yesterday.
                    if (nowTime.Hour >= TimeManager.HourOfCossDay)
                    {
                        nowBeginDate = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);
                    }
                    else
                    {
                        nowBeginDate = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, TimeManager.HourOfCossDay, 0, 0);
                        nowBeginDate = nowBeginDate.AddDays(-1);
                    }


                    int crossDays;
                    // For each day reported in crossDays between the old day's end and the current
                    // day's start, a fresh random count of increments is granted in full.
                    bool isCrossDay = TimeManager.IsCrossDay(nowBeginDate, lastFreshBeginDate, TimeManager.HourOfCossDay, out crossDays);

                    if (isCrossDay)
                    {
                        for (int i = 0; i < crossDays; i++)
                        {
                            refreshCountMax = UnityEngine.Random.Range(npcCategoryItem.refreshMin, npcCategoryItem.refreshMax);
                            for (int j = 0; j < refreshCountMax; j++)
                            {
                                int scoreToSum = UnityEngine.Random.Range(npcCategoryItem.oneLevelScoreMin, npcCategoryItem.oneLevelScoreMax);
                                scoreToSum *= 10;
                                score += scoreToSum;
                            }
                        }

                        lastRefreshTime = TimeUtil.GetUTCTimestamp(nowBeginDate);
                    }


                    // A new daily allowance starts at zero and ticks from the current day's start
                    // up to now.
                    refreshCountMax = UnityEngine.Random.Range(npcCategoryItem.refreshMin, npcCategoryItem.refreshMax);
                    refreshCurCount = 0;
                    RefreshByBeginRefreshTime(nowBeginDate, timeLrap, now, npcCategoryItem.oneLevelScoreMin, npcCategoryItem.oneLevelScoreMax);
                }
                else
                {
                    // refresh to now time on the same day.
                    lastFreshBeginDate = TimeUtil.FromUTCTimestamp(lastRefreshTime).ToLocalTime();
                    // On the same day the grid continues from the last counted tick, so ticks
                    // already counted are not counted again.
                    RefreshByBeginRefreshTime(lastFreshBeginDate, timeLrap, now, npcCategoryItem.oneLevelScoreMin, npcCategoryItem.oneLevelScoreMax);
                }
            }
        }

        /// <summary>
        /// Walks forward from beginRefreshTime in steps of refreshMinLerp minutes; the start itself
        /// is not a tick. Each step at or before now adds one score increment and advances
        /// lastRefreshTime. The loop ends when a step passes now or the daily count is used up.
        /// Example: begin 10:00, step 30, now 11:10, max 5, used 0. The ticks at 10:30 and 11:00
        /// count, and 11:30 stops the loop, leaving refreshCurCount 2 and lastRefreshTime at 11:00.
        /// </summary>
        public void RefreshByBeginRefreshTime(DateTime beginRefreshTime,
                                              int refreshMinLerp,
                                              long now,
                                              int scoreMin,
                                              int scoreMax)
        {
            DateTime refTime = beginRefreshTime;
            while (true)
            {
                refTime = refTime.AddMinutes(refreshMinLerp);

                long refUTCTimestamp = TimeUtil.GetUTCTimestamp(refTime);

                if (refUTCTimestamp > now)
                {
                    break;
                }
                else
                {
                    if (refreshCurCount >= refreshCountMax)
                    {
                        break;
                    }
                    else
                    {
                        refreshCurCount += 1;
                        int scoreToSum = UnityEngine.Random.Range(scoreMin, scoreMax);
                        scoreToSum *= 10;
                        score += scoreToSum;
                        lastRefreshTime = refUTCTimestamp;
                    }
                }
            }
        }

        // GM使用
        public void AddNPCScore(long addTime)
        {
            // Ignores a bonus stamped earlier than the last counted tick. Otherwise it adds the
            // configured flat addScore, not multiplied by ten, and moves lastRefreshTime to
            // addTime so later same-day ticks continue from there.
            if (lastRefreshTime > addTime)
            {
                return;
            }

            int addtValue = SnowBallActivityConfig.Instance.staticItem.addScore;
            score += addtValue;
            lastRefreshTime = addTime;
        }

        public MTJSONObject SerializeToJson()
        {
            // Writes into the dictionary loaded by DeserializeFromJson when there is one, so the
            // returned object is that same instance.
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
            // Keeps the source object even when it is null; a null input resets every field.
            _data = data;

            if (data != null)
            {
                fbID = data.GetString("fbID", string.Empty);
                defaultHeadIconID = data.GetString("defaultHeadIconID", string.Empty);
                name = data.GetString("name", string.Empty);
                refreshCountMax = data.GetInt("refreshCountMax", 0);
                refreshCurCount = data.GetInt("refreshCurCount", 0);
                score = data.GetInt("score", 0);
                lastRefreshTime = data.GetLong("lastRefreshTime", 0);
                category = data.GetString("category", string.Empty);
            }
            else
            {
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

    public class RankListItemData : ActivityMagicRankList.ItemDataBase
    {
        public int rank;
        public int indexValue;
        public bool isSelfPlayer;

        /// <summary>
        /// Self rows use the captured _selfScore and _selfLastAddScoreTime. NPC rows read the live
        /// NPCModel, so their values follow later changes to that model.
        /// </summary>
        NPCModel _npcModel;
        long _selfLastAddScoreTime;
        int _selfScore;

        /// <summary>
        /// index and isSelf expose the fields that RefreshRankList and SetSelfData set.
        /// </summary>
        public override int index
        {
            get { return indexValue; }
        }

        public override bool isSelf
        {
            get { return isSelfPlayer; }
        }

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

        public void SetSelfData(int scoreValue, long lastAddTimeValue)
        {
            // Marks the row as the player's own. SetNPCData does not set isSelfPlayer, so it stays
            // false on a new NPC row.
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
                img.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
                nameTxt.text = GameManager.Instance.User.PlayerName;
            }
            else
            {
                // NPCs with an fbID load a sprite by that ID from the activity's asset bundle; the
                // others build an icon from defaultHeadIconID.
                if (!string.IsNullOrEmpty(_npcModel.fbID))
                {
                    img.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/FacebookHeadPortrait/{0}.png", _npcModel.fbID), null);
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

    public bool isCompleteActTasks;
    public int playerSnowLevel;     // 玩家现在拿着的名次
    public int lastPlayerSnowLevel; // 上一次玩家拿过的名次
    public string playerCategory;
    public List<RankListItemData> rankList = new List<RankListItemData>();
    public int playerScore;
    public bool getFirstScoreAward;
    public bool getSecondScoreAward;
    public bool getThirdScoreAward;
    public List<NPCModel> npcs = new List<NPCModel>();
    public int scoreCurGrade;
    public long lastAddScoreTime;
    /// <summary>
    /// Set by RefreshRankList when the player's rank number dropped. While it is true, UI-triggered
    /// refreshes leave rankList as it is.
    /// </summary>
    public bool isScoreRankUp;
    public RankListItemData selfRankListItemData;
    /// <summary>
    /// curRank is 1-based and curShowIndex is 0-based. The lastShownRank and lastShowIndex pair
    /// holds the values from before the latest refresh.
    /// </summary>
    public int curRank;
    public int curShowIndex;

    public int lastShownRank;
    public int lastShowIndex;

    public int streakCount;
    public int lastStreakCount;
    public int roundCount;

    // track信息
    public int trackStreakCount;
    public int trackLastStreakCount;
    public int trackRoundCount;

    public bool hasGotNPCHeadIconsAndNames;
    public bool hasGotOverAwards;

	public SnowBallActivityUserModel()
    {
        InitFuncList();
    }

    /// <summary>
    /// Only empties the NPC and rank lists; Reset calls it after zeroing the fields.
    /// </summary>
    void InitFuncList()
    {
        npcs.Clear();
        rankList.Clear();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene has triggered, the base is asked to
        // clear and no snowball fields are written.
        MTJSONObject data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            data.Add("isCompleteActTasks", isCompleteActTasks);
            data.Add("playerSnowLevel", playerSnowLevel);
            data.Add("lastPlayerSnowLevel", lastPlayerSnowLevel);
            data.Add("playerCategory", playerCategory);
            data.Add("playerScore", playerScore);
            data.Add("getFirstScoreAward", getFirstScoreAward);
            data.Add("getSecondScoreAward", getSecondScoreAward);
            data.Add("getThirdScoreAward", getThirdScoreAward);
            data.Add("scoreCurGrade", scoreCurGrade);
            data.Add("lastAddScoreTime", lastAddScoreTime);
            data.Add("isScoreRankUp", isScoreRankUp);
            data.Add("curRank", curRank);
            data.Add("curShowIndex", curShowIndex);
            data.Add("lastShownRank", lastShownRank);
            data.Add("lastShowIndex", lastShowIndex);
            data.Add("streakCount", streakCount);
            data.Add("lastStreakCount", lastStreakCount);
            data.Add("roundCount", roundCount);
            data.Add("trackStreakCount", trackStreakCount);
            data.Add("trackLastStreakCount", trackLastStreakCount);
            data.Add("trackRoundCount", trackRoundCount);
            data.Add("hasGotNPCHeadIconsAndNames", hasGotNPCHeadIconsAndNames);
            data.Add("hasGotOverAwards", hasGotOverAwards);

            MTJSONObject npcList = MTJSONObject.CreateList();
            var list = npcList.list;
            foreach (var item in npcs)
            {
                // Each NPC is written through NPCModel.SerializeToJson into the npcData list,
                // which DeserializeFromJson reads back.
                list.Add(item.SerializeToJson());
            }
            data.Add("npcData", npcList);
        }

        return data;
    }


    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            isCompleteActTasks = data.GetBool("isCompleteActTasks", false);
            playerSnowLevel = data.GetInt("playerSnowLevel", 0);
            lastPlayerSnowLevel = data.GetInt("lastPlayerSnowLevel", 0);
            playerCategory = data.GetString("playerCategory", string.Empty);
            playerScore = data.GetInt("playerScore", 0);
            getFirstScoreAward = data.GetBool("getFirstScoreAward", false);
            getSecondScoreAward = data.GetBool("getSecondScoreAward", false);
            getThirdScoreAward = data.GetBool("getThirdScoreAward", false);
            scoreCurGrade = data.GetInt("scoreCurGrade", 0);
            lastAddScoreTime = data.GetLong("lastAddScoreTime", 0);
            isScoreRankUp = data.GetBool("isScoreRankUp", false);
            curRank = data.GetInt("curRank", 0);
            curShowIndex = data.GetInt("curShowIndex", 0);
            lastShownRank = data.GetInt("lastShownRank", 0);
            lastShowIndex = data.GetInt("lastShowIndex", 0);
            streakCount = data.GetInt("streakCount", 0);
            lastStreakCount = data.GetInt("lastStreakCount", 0);
            roundCount = data.GetInt("roundCount", 0);
            trackStreakCount = data.GetInt("trackStreakCount", 0);
            trackLastStreakCount = data.GetInt("trackLastStreakCount", 0);
            trackRoundCount = data.GetInt("trackRoundCount", 0);
            hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames", false);
            hasGotOverAwards = data.GetBool("hasGotOverAwards", false);

            // Each stored entry becomes a new NPCModel appended to npcs.
            MTJSONObject npcList = data.Get("npcData");
            if (npcList != null)
            {
                var list = npcList.list;
                for (int i = 0; i < list.Count; i++)
                {
                    var model = new NPCModel();
                    model.DeserializeFromJson(list[i]);
                    npcs.Add(model);
                }
            }
        }
        else
        {
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        isCompleteActTasks = false;
        playerSnowLevel = 0;
        lastPlayerSnowLevel = 0;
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

        InitFuncList();
    }

    /// <summary>
    /// Clears npcs, then goes through each NPC group tied to the player category. For each group it
    /// creates the configured npcCount of NPCs, each with a random head icon ID, a random localized
    /// name and the group ID as category. Going over 99 only logs an error; the NPCs are kept.
    /// </summary>
    public void PreCreateNpc(string playerCategory)
    {
        npcs.Clear();
        List<string> npcGroupIds = SnowBallActivityConfig.Instance.GetNpcGroupsByPlayerCategory(playerCategory);
        foreach (var item in npcGroupIds)
        {
            int npcCount = SnowBallActivityConfig.Instance.GetNpcItemDataByCategory(item).npcCount;
            for (int i = 0; i < npcCount; i++)
            {
                NPCModel model = new NPCModel();
                model.defaultHeadIconID = MTRandom.GetRandomInt(1, 15).ToString();
                model.name = LangConfig.Current.GetRandomUserName();
                model.category = item;
                npcs.Add(model);
            }
        }

        if (npcs.Count > 99)
        {
            MTDebug.LogError("雪球大战活动，预创建NPC结束，但是NPC数量配置错误，当前NPC总数已经超过99，上限为99");
        }
    }

    /// <summary>
    /// Rebuilds rankList from scratch: the player's row plus one row per NPC after advancing that
    /// NPC's score. Once timeLeft is zero or less, NPCs are advanced only to the activity's close
    /// time, so their scores stop growing after the end.
    /// </summary>
    public void RefreshRankList(bool firstTime, bool fromUI)
    {
        if (fromUI)
        {
            if (isScoreRankUp)
            {
                return;
            }
        }
        rankList.Clear();

        ActivityConfig config = ActivityManager.Instance.GetConfig(ActivityType.SnowballEvent);

        // 玩家数据添加
        selfRankListItemData = new RankListItemData();
        selfRankListItemData.SetSelfData(playerScore, lastAddScoreTime);
        rankList.Add(selfRankListItemData);

        long now;

        // 计算NPC的分数(只要进入这个状态就计算一次NPC，不管多少次)
        if (timeLeft <= 0)
        {
            now = config.CloseTime;
        }
        else
        {
            now = TimeUtil.GetUTCTimestamp();
        }

        // Local times are used because RefreshNPCScore builds its day boundaries at HourOfCossDay
        // from these local dates.
        DateTime nowTime = TimeUtil.FromUTCTimestamp(now).ToLocalTime();
        DateTime openTimeLocal = TimeUtil.FromUTCTimestamp(config.OpenTime).ToLocalTime();

        foreach (var item in npcs)
        {
            item.RefreshNPCScore(firstTime, now, nowTime, config.OpenTime, openTimeLocal);

            RankListItemData itemData = new RankListItemData();
            itemData.SetNPCData(item);
            rankList.Add(itemData);
        }

        // 对数据进行排序
        rankList.Sort((RankListItemData item1, RankListItemData item2) =>
        {
            if (item1.scoreCount == item2.scoreCount)
            {
                return item1.lastAddScoreTime.CompareTo(item2.lastAddScoreTime);
            }
            else
            {
                return item2.scoreCount.CompareTo(item1.scoreCount);
            }
        });

        for (int i = 0; i < rankList.Count; i++)
        {
            rankList[i].rank = i + 1;
            rankList[i].indexValue = i;
        }

        // On the first refresh the player is placed below every NPC: 10 NPCs give curRank 11 and
        // curShowIndex 10. The last values match, so no rank-up is flagged. On a later refresh, a
        // move from rank 11 to rank 3 makes lastShownRank 11 greater than curRank 3, which sets
        // isScoreRankUp.
        if (firstTime)
        {
            curRank = npcs.Count + 1;
            curShowIndex = npcs.Count;
            lastShownRank = curRank;
            lastShowIndex = curShowIndex;
        }
        else
        {
            lastShownRank = curRank;
            lastShowIndex = curShowIndex;
            curRank = selfRankListItemData.rank;
            curShowIndex = selfRankListItemData.indexValue;
        }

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
    /// Adds the flat bonus to every NPC whose category matches, stamping each with the same current
    /// time.
    /// </summary>
    public void AddBuffToBestNpc(string npcCategory)
    {
        if (npcs == null || npcs.Count <= 0)
        {
            return;
        }

        long now = TimeUtil.GetUTCTimestamp();

        foreach (var item in npcs)
        {
            if (item.category.Equals(npcCategory))
            {
                item.AddNPCScore(now);
            }
        }
    }

    /// <summary>
    /// Picks the first tier, in order 1 to 3, that is both unclaimed and reached; 0 means none. At
    /// least three score items must be configured. Example: thresholds 100, 300 and 600, score 350
    /// and tier 1 claimed gives 2.
    /// </summary>
    public void CheckScoreGrade()
    {
        scoreCurGrade = 0;
        var scoreItem1 = SnowBallActivityConfig.Instance.scoreItems[0];
        var scoreItem2 = SnowBallActivityConfig.Instance.scoreItems[1];
        var scoreItem3 = SnowBallActivityConfig.Instance.scoreItems[2];
        if (!getFirstScoreAward && playerScore >= scoreItem1.needScore)
        {
            scoreCurGrade = 1;
        }
        else if (!getSecondScoreAward && playerScore >= scoreItem2.needScore)
        {
            scoreCurGrade = 2;
        }
        else if (!getThirdScoreAward && playerScore >= scoreItem3.needScore)
        {
            scoreCurGrade = 3;
        }
    }

    /// <summary>
    /// Spreads the supplied fbId and name entries over randomly chosen NPCs. Each chosen index is
    /// removed from the pool, so no NPC is assigned twice, and the loop stops when the pool is
    /// empty. The done flag is set only if both lists were non-empty.
    /// </summary>
    public void SetNPCHeadIconsAndNames(List<MTJSONObject> data)
    {

        List<int> currIndexList = new List<int>();
        if (data.Count <= 0)
        {
            return;
        }

        if (npcs.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < npcs.Count; i++)
        {
            currIndexList.Add(i);
        }

        if (currIndexList.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < data.Count; i++)
        {
            int index = currIndexList[UnityEngine.Random.Range(0, currIndexList.Count - 1)];
            if (index >= npcs.Count)
            {
                continue;
            }
            var npc = npcs[index];
            if (npc == null)
            {
                continue;
            }

            npc.fbID = data[i].GetString("fbId", string.Empty);
            npc.name = data[i].GetString("name", string.Empty);

            if (currIndexList.Contains(index))
            {
                currIndexList.Remove(index);
            }
            if (currIndexList.Count == 0)
            {
                break;
            }
        }

        hasGotNPCHeadIconsAndNames = true;
    }
}
