using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using NPCModel = AnimalBallActivityUserModel.NPCModel;
using RankListItemData = AnimalBallActivityUserModel.RankListItemData;

/// <summary>
/// Saved state of the balloon event: balloons (bombs) won in levels and not yet counted on the
/// map, the score they made, the rivals and the rank last shown.
/// </summary>
public class BalloonActivityUserModel : ActivityUserModel
{
    /// <summary>Balloons won in levels, counted into the score when the map is shown.</summary>
    public int bombCache;
    public int playerScore;
    public int curRank;
    public int lastShownRank;
    public int lastShowIndex;
    public bool hasGotNPCHeadIconsAndNames;
    /// <summary>The award of the rank reached has been paid at the end.</summary>
    public bool hasGotFinalAwards;
    /// <summary>
    /// The rivals, made at the start from the groups of BalloonActivityNPCGroup: category is the group,
    /// score the balloons, refreshCountMax and refreshCurCount the levels of its race day and those passed,
    /// lastRefreshTime the last level passed (or its day's start).
    /// </summary>
    public List<NPCModel> npcs = new List<NPCModel>();
    /// <summary>The player and the rivals, by rank.</summary>
    public List<RankListItemData> rankList = new List<RankListItemData>();

    /// <summary>
    /// The rivals of these groups, npcCount of each: a made-up name, the group's start balloons and the
    /// levels of the race's first day.
    /// </summary>
    public void CreateNPCs(List<string> groups)
    {
        npcs.Clear();
        foreach (string id in groups)
        {
            BalloonActivityConfig.NPCGroup group = BalloonActivityConfig.Current.GetNPCGroup(id);
            for (int i = 0; group != null && i < group[KeyBalloonActivityNPCGroupEnum.npcCount]; i++)
            {
                NPCModel npc = new NPCModel();
                npc.defaultHeadIconID = MTRandom.GetRandomInt(1, 14).ToString();
                npc.name = LangConfig.Current.GetRandomUserName();
                npc.category = id;
                npc.score = MTRandom.GetRandomInt(group[KeyBalloonActivityNPCGroupEnum.minStartBombs], group[KeyBalloonActivityNPCGroupEnum.maxStartBombs]);
                StartDay(npc, group, startTime);
                npcs.Add(npc);
            }
        }
    }

    /// <summary>
    /// Each rival passes its levels up to now: a race day (from the start) it plays from refreshTime minutes
    /// for a duration between min and maxRefreshTimeDuration, a level each refreshTimeGap minutes, at most
    /// between min and maxDailyPass levels. A level wins between min and maxBombCountPerMission balloons;
    /// from comboJudgeBombCount on, its combo adds between min and maxComboBombPer percent.
    /// </summary>
    public void RefreshNPCs(long now)
    {
        foreach (NPCModel npc in npcs)
        {
            BalloonActivityConfig.NPCGroup group = BalloonActivityConfig.Current.GetNPCGroup(npc.category);
            if (group == null)
            {
                continue;
            }
            long gap = group[KeyBalloonActivityNPCGroupEnum.refreshTimeGap] * (long)TimeUtil.SECONDS_PER_MIN;
            while (true)
            {
                long dayStart = startTime + (npc.lastRefreshTime - startTime) / TimeUtil.SECONDS_PER_DAY * TimeUtil.SECONDS_PER_DAY;
                long next = dayStart + group[KeyBalloonActivityNPCGroupEnum.refreshTime] * (long)TimeUtil.SECONDS_PER_MIN + (npc.refreshCurCount + 1) * gap;
                if (npc.refreshCurCount < npc.refreshCountMax && next < dayStart + TimeUtil.SECONDS_PER_DAY)
                {
                    if (next > now)
                    {
                        break;
                    }
                    int bombs = MTRandom.GetRandomInt(group[KeyBalloonActivityNPCGroupEnum.minBombCountPerMission], group[KeyBalloonActivityNPCGroupEnum.maxBombCountPerMission]);
                    if (bombs >= group[KeyBalloonActivityNPCGroupEnum.comboJudgeBombCount])
                    {
                        bombs += bombs * MTRandom.GetRandomInt(group[KeyBalloonActivityNPCGroupEnum.minComboBombPer], group[KeyBalloonActivityNPCGroupEnum.maxComboBombPer]) / 100;
                    }
                    npc.score += bombs;
                    npc.refreshCurCount++;
                    npc.lastRefreshTime = next;
                }
                else if (dayStart + TimeUtil.SECONDS_PER_DAY <= now)
                {
                    StartDay(npc, group, dayStart + TimeUtil.SECONDS_PER_DAY);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>A rival's race day from dayStart: the levels it passes (as many as its play's duration holds).</summary>
    private static void StartDay(NPCModel npc, BalloonActivityConfig.NPCGroup group, long dayStart)
    {
        int levels = MTRandom.GetRandomInt(group[KeyBalloonActivityNPCGroupEnum.minDailyPass], group[KeyBalloonActivityNPCGroupEnum.maxDailyPass]);
        int gap = group[KeyBalloonActivityNPCGroupEnum.refreshTimeGap];
        if (gap > 0)
        {
            levels = Math.Min(levels, MTRandom.GetRandomInt(group[KeyBalloonActivityNPCGroupEnum.minRefreshTimeDuration], group[KeyBalloonActivityNPCGroupEnum.maxRefreshTimeDuration]) / gap);
        }
        npc.refreshCountMax = levels;
        npc.refreshCurCount = 0;
        npc.lastRefreshTime = dayStart;
    }

    /// <summary>
    /// The rivals moved on to the race's time (lastRefreshTime, the event's clock; its end once the time is
    /// up), and the player's rank among them: one more than the rivals scoring above the player.
    /// </summary>
    public void RefreshRankList()
    {
        RefreshNPCs(timeLeft <= 0 && timeUpTime > 0 ? timeUpTime : lastRefreshTime);
        rankList.Clear();
        RankListItemData self = new RankListItemData();
        self.SetSelfData(playerScore, 0);
        rankList.Add(self);
        foreach (NPCModel npc in npcs)
        {
            RankListItemData row = new RankListItemData();
            row.SetNPCData(npc);
            rankList.Add(row);
        }
        // Higher score first; on equal scores the player, then the rival that reached it sooner.
        rankList.Sort((a, b) => a.scoreCount == b.scoreCount ? a.lastAddScoreTime.CompareTo(b.lastAddScoreTime) : b.scoreCount.CompareTo(a.scoreCount));
        for (int i = 0; i < rankList.Count; i++)
        {
            rankList[i].rank = i + 1;
            rankList[i].indexValue = i;
        }
        curRank = self.rank;
    }

    /// <summary>The server's robots (fbId, name) name the rivals, one each, in order.</summary>
    public void SetNPCHeadIconsAndNames(List<MTJSONObject> data)
    {
        for (int i = 0; i < data.Count && i < npcs.Count; i++)
        {
            npcs[i].fbID = data[i].GetString("fbId", string.Empty);
            npcs[i].name = data[i].GetString("name", string.Empty);
        }
        hasGotNPCHeadIconsAndNames = true;
    }

    public override void Reset()
    {
        base.Reset();
        bombCache = 0;
        playerScore = 0;
        curRank = 0;
        lastShownRank = 0;
        lastShowIndex = 0;
        hasGotNPCHeadIconsAndNames = false;
        hasGotFinalAwards = false;
        npcs.Clear();
        rankList.Clear();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        json.Add("bombCache", bombCache);
        json.Add("playerScore", playerScore);
        json.Add("curRank", curRank);
        json.Add("lastShownRank", lastShownRank);
        json.Add("lastShowIndex", lastShowIndex);
        json.Add("hasGotNPCHeadIconsAndNames", hasGotNPCHeadIconsAndNames);
        json.Add("hasGotFinalAwards", hasGotFinalAwards);
        MTJSONObject npcsJson = MTJSONObject.CreateList();
        for (int i = 0; i < npcs.Count; i++)
        {
            npcsJson.list.Add(npcs[i].SerializeToJson());
        }
        json.Add("npcData", npcsJson);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            bombCache = data.GetInt("bombCache", 0);
            playerScore = data.GetInt("playerScore", 0);
            curRank = data.GetInt("curRank", 0);
            lastShownRank = data.GetInt("lastShownRank", 0);
            lastShowIndex = data.GetInt("lastShowIndex", 0);
            hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames");
            hasGotFinalAwards = data.GetBool("hasGotFinalAwards");
            npcs.Clear();
            MTJSONObject npcsJson = data.Get("npcData");
            if (npcsJson != null && npcsJson.list != null)
            {
                foreach (MTJSONObject item in npcsJson.list)
                {
                    NPCModel npc = new NPCModel();
                    npc.DeserializeFromJson(item);
                    npcs.Add(npc);
                }
            }
        }
    }
}
