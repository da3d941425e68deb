/*
 * Loads the snowball activity's six config tables from GameConfig into in-memory lists and one
 * static settings item, then answers lookups against them: player category, NPC groups, snow count
 * and score per level, NPC category data, score grades and rank awards. Init fills everything by
 * calling one loader per table. Each loader expects the table's dictionary to hold one top-level
 * object whose own dictionary maps row keys to row objects, and it reads named columns from each
 * row. The lookup methods read what Init filled, so Init must run before them. GetPlayerCategory
 * and GetLastAwardByRank sort their lists in place, which changes the order that later scans see.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Shared singleton holding the parsed snowball tables; the lists are public, so callers can also
/// read them directly.
/// </summary>
public class SnowBallActivityConfig
{

    /// <summary>
    /// Set by InitStaticConfig from the last row of the static table. It is null until Init has
    /// run, and a default-constructed item if that table is missing or empty.
    /// </summary>
    public SnowBallStaticItem staticItem ;
    /// <summary>
    /// One entry per level row; GetSnowCount and GetSnowTotalScore return the first entry whose
    /// snowLevel matches.
    /// </summary>
    public List<SnowBallLevelItem>levelItems = new List<SnowBallLevelItem>();
    /// <summary>
    /// Category rows, each with a pass-count threshold and NPC group names; GetPlayerCategory
    /// reorders this list by threshold, highest first.
    /// </summary>
    public List<SnowBallUserCategoryItem> userCategoryItems = new List<SnowBallUserCategoryItem>();
    public List<SnowBallNpcCategoryItem> npcCategoryItems = new List<SnowBallNpcCategoryItem>();
    public List<SnowBallScoreItem> scoreItems = new List<SnowBallScoreItem>();
    public List<SnowBallRankAwardItem> rankAwardItems = new List<SnowBallRankAwardItem>();
    /// <summary>
    /// Created lazily by Instance on first access; the constructor loads nothing, so every list
    /// stays empty until Init is called.
    /// </summary>
    private static SnowBallActivityConfig _instance = null;
    public static SnowBallActivityConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SnowBallActivityConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reloads all six tables. Each loader clears its list or reassigns staticItem before filling
    /// it, so a second call replaces the data instead of appending to it. No loader reads another's
    /// result, so their order does not matter.
    /// </summary>
    public void Init()
    {

        InitStaticConfig();
        InitLevelConfig();
        InitUserCategoryConfig();
        InitNpcCategoryConfig();
        InitScoreConfig();
        InitRankConfig();
    }


    /// <summary>
    /// Maps a daily pass count to a category by picking the row with the highest threshold that the
    /// count reaches. Example: with thresholds 10, 5 and 0, a count of 7 skips 10 and stops at 5,
    /// returning that row's playerCategory. A count below every threshold, or an empty list, keeps
    /// the default "E".
    /// </summary>
    public string GetPlayerCategory(int playerCrossCount)
    {
        string playerCategory = "E";
        //先从大的往小排序
        userCategoryItems.Sort((SnowBallUserCategoryItem item1, SnowBallUserCategoryItem item2) => item2.daylyPassCount.CompareTo(item1.daylyPassCount));
        // After the descending sort, the first row whose threshold is at or below the count is the
        // highest threshold reached.
        for (int i = 0; i < userCategoryItems.Count; i++)
        {
            if (playerCrossCount >= userCategoryItems[i].daylyPassCount)
            {
                playerCategory = userCategoryItems[i].playerCategory;
                break;
            }
        }
        return playerCategory;
    }

    /// <summary>
    /// Returns the NPC group names of the first category row whose playerCategory equals the
    /// argument, using an exact ordinal comparison; an unmatched category yields a new empty list.
    /// </summary>
    public List<string> GetNpcGroupsByPlayerCategory(string playerCValue)
    {
        List<string> npcGroups = new List<string>();
        foreach (var item in userCategoryItems)
        {
            if (string.Equals(playerCValue,item.playerCategory))
            {
                npcGroups = item.npcGroups;
                break;
            }
        }
        return npcGroups;
    }

    /// <summary>
    /// Returns the snowCount of the first level row whose snowLevel equals lv, or 0 when no row
    /// matches.
    /// </summary>
    public int GetSnowCount(int lv)
    {
        int snowCount = 0;
        foreach (var item in levelItems)
        {
            if (item.snowLevel==lv)
            {
                snowCount = item.snowCount;
                break;
            }
        }
        return snowCount;
    }

    /// <summary>
    /// Both this and GetOperateCount read staticItem, which is null until Init has run.
    /// </summary>
    public int GetPerSnowScore ()
    {
        return staticItem.perSnowScore;
    }

    public int GetOperateCount()
    {
        return staticItem.operateCount;
    }
    /// <summary>
    /// Same scan as GetSnowCount but returns totalScore, which InitLevelConfig reads from the
    /// completeScore column; 0 when no row matches.
    /// </summary>
    public int GetSnowTotalScore(int lv)
    {
        int totalScore = 0;
        foreach (var item in levelItems)
        {
            if (item.snowLevel == lv)
            {
                totalScore = item.totalScore;
                break;
            }
        }
        return totalScore;
    }

     /// <summary>
     /// 根据类型获取该类型的NPC的数据
     /// </summary>
    public SnowBallNpcCategoryItem GetNpcItemDataByCategory(string cateValue)
    {
        // Starting from a default-constructed item means an unmatched category returns a non-null
        // default object instead of null.
        var item =  new SnowBallNpcCategoryItem();
        foreach (var item_ in npcCategoryItems)
        {
            if (String.Equals(cateValue,item_.npcCategory))
            {
                item = item_;
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// 根据等级值获取该等级的数据
    /// </summary>
    public SnowBallScoreItem GetScoreItemByGrade(int gradeValue)
    {
        // As in GetNpcItemDataByCategory, an unmatched grade returns a default-constructed item,
        // not null.
        var item = new SnowBallScoreItem();
        foreach (var item_ in scoreItems)
        {
            if (item_.grade == gradeValue)
            {
                item = item_;
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// 根据排名获取奖励值
    /// </summary>
    public List<SystemAwardItem> GetLastAwardByRank(int rankValue)
    {
        // Ranks 1 to 3 need a row with exactly that rank. Any other rank takes the first row, in
        // ascending rank order, whose rank is at or above it, so those rows act as upper bounds of
        // rank bands. Example: with rows 1, 2, 3, 10 and 50, rank 7 gets the rank-10 awards, rank
        // 60 finds nothing and returns the empty list, and rank 0 or below gets the rank-1 row.
        var awards = new List<SystemAwardItem>();
        //如果是前3,直接返回结果列表
        if (rankValue == 1 || rankValue == 2 || rankValue == 3)
        {
            foreach (var x in rankAwardItems)
            {
                if (x.rank == rankValue)
                {
                    awards = x.awards;
                    break;
                }
            }
        }
        else
        {
            // Sorting in place makes the first match the smallest bound that covers rankValue, and
            // it leaves rankAwardItems in ascending order for later readers.
            rankAwardItems.Sort((SnowBallRankAwardItem item1, SnowBallRankAwardItem item2) => item1.rank.CompareTo(item2.rank));
            for (int i = 0; i < rankAwardItems.Count; i++)
            {
                if (rankValue <= rankAwardItems[i].rank)
                {
                    awards = rankAwardItems[i].awards;
                    break;
                }
            }
        }      

        return awards;
    }

    #region 初始化每个表格
    /// <summary>
    /// Reads the static table, which is expected to hold one settings row. Each row found
    /// overwrites staticItem, so with several rows the one enumerated last wins.
    /// </summary>
    private void InitStaticConfig()
    {
        // Resetting staticItem first means a missing or empty table leaves a default item rather
        // than the result of an earlier load.
        staticItem = new SnowBallStaticItem();
        string fileName = SnowBallActivityConfigEnumsFileEnum.SnowBallStaticConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        if (configRows != null)
        {
            // A top-level count other than one is only logged; parsing goes on with the first
            // top-level entry.
            if (configRows.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }

            // Takes the first top-level entry; its dict maps each row's key to that row's object.
            var enumerator = configRows.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator.Current.Value.dict;
            if (items.Count > 0)
            {
                // The enumerator variable is reused for the inner rows; both enumerate a
                // Dictionary<string, MTJSONObject>, so the types match.
                enumerator = items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemData = enumerator.Current.Value.dict;

                    // Columns read through the dictionary indexer must exist, or Dictionary throws
                    // KeyNotFoundException and the loaders after this one in Init do not run.
                    var maxLevel = itemData["maxLv"].i;
                    var beginLevel = itemData["beginLv"].i;
                    var streakMax = itemData["streakMax"].i;
                    var addScore = itemData["addScore"].i;
                    var addNPCCate = itemData["addNpcCategory"].s;
                    var perSnowScore = itemData["perSnowScore"].i;
                    // Unlike the other columns, operateCount goes through GetInt with a fallback
                    // of 0 instead of through the dictionary indexer.
                    var operateCount = enumerator.Current.Value.GetInt("operateCount", 0);
                    var beginCutscenePath = itemData["beginCutscenePath"].s;
                    staticItem = new SnowBallStaticItem(maxLevel, beginLevel, streakMax, addScore, addNPCCate, perSnowScore,operateCount,beginCutscenePath);
                }
            }
            else
            {
                MTDebug.LogError(fileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(fileName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Reads one SnowBallLevelItem per row from the level table; clearing the list first keeps a
    /// reload from duplicating levels.
    /// </summary>
    private void InitLevelConfig()
    {
        string fileName = SnowBallActivityConfigEnumsFileEnum.SnowBallLevelConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        levelItems.Clear();
        if (configRows != null)
        {
            if (configRows.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }

            var enumerator = configRows.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator = items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemData = enumerator.Current.Value.dict;
                    
                    var level = itemData["level"].i;
                    var snowCount = itemData["snowCount"].i;
                    var snowScore = itemData["snowScore"].i;
                    // The completeScore column becomes the item's totalScore, which is what
                    // GetSnowTotalScore returns.
                    var totalScore = itemData["completeScore"].i;
                    var item= new SnowBallLevelItem(level,snowCount,snowScore,totalScore);
                    levelItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(fileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(fileName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Builds the category rows; each row's NPCGroups list is copied into a fresh
    /// List&lt;string&gt; of its string values.
    /// </summary>
    private void InitUserCategoryConfig()
    {
        string fileName = SnowBallActivityConfigEnumsFileEnum.SnowBallUserCategoryConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        userCategoryItems.Clear();
        if (configRows != null)
        {
            if (configRows.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }

            var enumerator = configRows.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator = items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemData = enumerator.Current.Value.dict;

                    var playerCValue = itemData["playerCategory"].s;
                    // The threshold is the float value of the DailyPassCount column.
                    var passCount = itemData["DailyPassCount"].f;
                    var npcGroups = itemData["NPCGroups"].list;
                    List<string> npc = new List<string>();
                    foreach (var x in npcGroups)
                    {
                        npc.Add(x.s);
                    }
                    var item = new SnowBallUserCategoryItem(playerCValue,passCount,npc);
                    userCategoryItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(fileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(fileName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Builds one SnowBallNpcCategoryItem per row. Duplicate npcCategory values are all kept, and
    /// GetNpcItemDataByCategory returns the first one.
    /// </summary>
    private void InitNpcCategoryConfig()
    {
        string fileName = SnowBallActivityConfigEnumsFileEnum.SnowBallNpcDataConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        npcCategoryItems.Clear();
        if (configRows != null)
        {
            if (configRows.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }

            var enumerator = configRows.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator = items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemData = enumerator.Current.Value.dict;

                    var npcCValue = itemData["npcCategory"].s;
                    var count = itemData["count"].i;
                    var refreshMin = itemData["refreshMin"].i;
                    var refreshMax = itemData["refreshMax"].i;
                    var scoreMin = itemData["oneLevelScoreMin"].i;
                    var scoreMax = itemData["oneLevelScoreMax"].i;
                    var refreshTime = itemData["refreshTime"].i;
                    var item = new SnowBallNpcCategoryItem(npcCValue,count,refreshMin,refreshMax,scoreMin,scoreMax,refreshTime);
                    npcCategoryItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(fileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(fileName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Builds the score grade rows. Each award list is converted entry by entry to SystemAwardItem
    /// and each skin list to plain strings, so every listed column must be present, even when its
    /// list is empty.
    /// </summary>
    private void InitScoreConfig()
    {
        string fileName = SnowBallActivityConfigEnumsFileEnum.SnowBallScoreConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        scoreItems.Clear();
        if (configRows != null)
        {


            if (configRows.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }

            var enumerator = configRows.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator = items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemData = enumerator.Current.Value.dict;

                    var grade = itemData["grade"].i;
                    var needScore = itemData["needScore"].i;
                    var awardType = itemData["awardType"].i;
                    // completeRewards and awards are kept as separate lists in the item, as are
                    // completeTaskSkins with completeTaskIcon and skins with icon.
                    var completeAwardsInfo = itemData["completeRewards"].list;
                    var completeAwards = new List<SystemAwardItem>();
                    foreach (var x in completeAwardsInfo)
                    {
                        completeAwards.Add(new SystemAwardItem(x)); 
                    }
                    var awardsInfo = itemData["awards"].list;
                    var awards = new List<SystemAwardItem>();
                    foreach (var x in awardsInfo)
                    {
                        awards.Add(new SystemAwardItem(x));
                    }
                    var completeSkin = itemData["completeTaskSkins"].list;
                    List<string> completeSkins = new List<string>();
                    foreach (var x in completeSkin)
                    {
                        completeSkins.Add(x.s);
                    }
                    var completeIcon = itemData["completeTaskIcon"].s;
                    var skinInfo = itemData["skins"].list;
                    var skins = new List<string>();
                    foreach (var x in skinInfo)
                    {
                        skins.Add(x.s);
                    }
                    var icon = itemData["icon"].s;
                    var item = new SnowBallScoreItem(grade,needScore,awardType,completeAwards,awards,completeSkins,completeIcon,skins,icon);
                    scoreItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(fileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(fileName + "::Init: Config is null");
        }
    }


    /// <summary>
    /// Builds the rank award rows; they stay in table order until GetLastAwardByRank sorts the list
    /// by rank.
    /// </summary>
    private void InitRankConfig()
    {
        string fileName = SnowBallActivityConfigEnumsFileEnum.SnowBallRankAwardConf.ToString();
        Dictionary<string, MTJSONObject> configRows = GameConfig.Instance.GetConfig(fileName).dict;
        rankAwardItems.Clear();
        if (configRows != null)
        {


            if (configRows.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }

            var enumerator = configRows.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> items = enumerator.Current.Value.dict;
            if (items.Count > 0)
            {
                enumerator = items.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemData = enumerator.Current.Value.dict;

                    // GetLastAwardByRank matches this rank exactly for 1 to 3 and treats it as a
                    // band's upper bound otherwise.
                    var rank = itemData["rank"].i;
                    var awardsInfo = itemData["awards"].list;
                    var awards = new List<SystemAwardItem>();
                    foreach (var x in awardsInfo)
                    {
                        awards.Add(new SystemAwardItem(x));
                    }
                    SnowBallRankAwardItem item = new SnowBallRankAwardItem(rank,awards);
                    rankAwardItems.Add(item);

                }
            }
            else
            {
                MTDebug.LogError(fileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(fileName + "::Init: Config is null");
        }
    }
    #endregion
}
