/*
 * Loads two open present award tables, one whose rows carry one award step and one whose rows
 * carry two. Each row covers a level range with its list of awards tied to levels passed. Init
 * fills _awardOne and _awardTwo. After reading, each list is sorted by minLevel and checked for
 * overlapping ranges. Every public query first picks a table by award count, then takes the first
 * range whose maxLevel reaches startLevel, then works on that range's award steps.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class OpenPresentConfig
{
    public class OpenPresentInfo
    {
        public int minLevel { get; private set; }
        public int maxLevel { get; private set; }
        public List<OpenPresentLevelAward> levelAwards { get; private set; }

        /// <summary>
        /// The column names are built from the step index. For example, awardCount 2 reads
        /// LevelPass_0, Award_0, LevelPass_1 and Award_1, and a missing LevelPass gives 0.
        /// </summary>
        public OpenPresentInfo(MTJSONObject value, int awardCount)
        {
            minLevel = value.GetInt("MinLevel", 0);
            maxLevel = value.GetInt("MaxLevel", 0);

            levelAwards = new List<OpenPresentLevelAward>();
            for (int i = 0; i < awardCount; i++)
            {
                int levelPass = value.GetInt("LevelPass_" + i, 0);
                MTJSONObject awardJson = value.Get("Award_" + i);

                levelAwards.Add(new OpenPresentLevelAward(levelPass, awardJson));
            }
        }
    }

    public class OpenPresentLevelAward
    {
        public int levelPassCount { get; private set; }
        public List<SystemAwardItem> awards { get; private set; }

        public OpenPresentLevelAward(int levelCount, MTJSONObject awardsJson)
        {
            levelPassCount = levelCount;

            awards = new List<SystemAwardItem>();
            // Every award is tagged with the OpenPresent source so it can be told apart from
            // awards given elsewhere.
            foreach (MTJSONObject item in awardsJson.list)
            {
                SystemAwardItem systemAward = new SystemAwardItem(item);
                systemAward.trackSource = TrackGotSource.OpenPresent;
                awards.Add(systemAward);
            }
        }
    }

    private static OpenPresentConfig _instance;

    /// <summary>
    /// _awardOne and _awardTwo are selected by GetAwardConf for award counts 1 and 2.
    /// </summary>
    private List<OpenPresentInfo> _awardOne;
    private List<OpenPresentInfo> _awardTwo;

    public OpenPresentConfig() { }

    public static OpenPresentConfig Instance
    {
        get
        {
            if (_instance == null)
                _instance = new OpenPresentConfig();

            return _instance;
        }
    }

    /// <summary>
    /// Calling Init again builds new lists, so data from an earlier load is dropped rather than
    /// duplicated.
    /// </summary>
    public void Init()
    {
        _awardOne = new List<OpenPresentInfo>();
        _awardTwo = new List<OpenPresentInfo>();

        ReadAwardConf(OpenPresentActivityConfigEnumsFileEnum.OpenPresentActivityOneAward.ToString(), _awardOne, 1);
        ReadAwardConf(OpenPresentActivityConfigEnumsFileEnum.OpenPresentActivityTwoAward.ToString(), _awardTwo, 2);
    }

    private void ReadAwardConf(string confName, List<OpenPresentInfo> container, int awardCount)
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(confName);
        Dictionary<string, MTJSONObject> dict = config.dict;
        if (dict == null)
            return;

        if (dict.Count != 1)
        {
            MTDebug.LogError("OpenPresentConfig::ReadAwardConf: Config should has only one object.");
            return;
        }

        Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> jsons = enumerator.Current.Value.dict;

        if (jsons.Count > 0)
        {
            enumerator = jsons.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var key = enumerator.Current.Key;
                MTJSONObject value = enumerator.Current.Value;
                container.Add(new OpenPresentInfo(value, awardCount));
            }
        }
        // 排序
        container.Sort((info1, info2) =>
        {
            return info1.minLevel - info2.minLevel;
        });

        // 检测是否有重复配置
        var currentMax = Int32.MinValue;
        foreach (var item in container)
        {
            if (item.minLevel <= currentMax)
            {
                MTDebug.LogErrorFormat("OpenPresentConfig::ReadAwardConf: 有重复的等级段 min -> {0}, max -> {1}", item.minLevel, item.maxLevel);
                continue;
            }

            currentMax = item.maxLevel;
        }
    }

    /// <summary>
    /// 获取最大的等级关卡数（到这个等级后，Present活动结束）
    /// </summary>
    /// <param name="awardConfigCount"></param>
    /// <param name="startLevel"></param>
    /// <returns></returns>
    public int GetMaxLevel(int awardConfigCount, int startLevel)
    {
        // Returns the levelPassCount of the last configured step, or 0 when no range or step
        // matches.
        List<OpenPresentLevelAward> levelAwards = GetLevelAwards(awardConfigCount, startLevel);
        if (levelAwards == null || levelAwards.Count == 0)
            return 0;

        return levelAwards[levelAwards.Count - 1].levelPassCount;
    }

    /// <summary>
    /// 获取可以领取奖励的关卡数信息
    /// </summary>
    /// <param name="awardConfigCount"></param>
    /// <param name="startLevel"></param>
    /// <returns></returns>
    public List<int> GetAwardLevels(int awardConfigCount, int startLevel)
    {
        List<int> awardLevels = new List<int>();
        List<OpenPresentLevelAward> levelAwards = GetLevelAwards(awardConfigCount, startLevel);
        if (levelAwards == null || levelAwards.Count == 0)
            return awardLevels;

        foreach (var item in levelAwards)
        {
            awardLevels.Add(item.levelPassCount);
        }
        return awardLevels;
    }

    /// <summary>
    /// 获取奖励的领取进度（第几个奖励，方便显示 当前等级 - 第几个奖励 - 下一个等级）
    /// </summary>
    /// <param name="awardConfigCount"></param>
    /// <param name="startLevel"></param>
    /// <param name="levelPassed"></param>
    /// <returns></returns>
    public int GetAwardGotIndex(int awardConfigCount, int startLevel, int levelPassed)
    {
        // Returns the 1-based position of an exact match, or 0 if levelPassed is not an award
        // level. For example, award levels [3, 6, 10] with levelPassed 6 give 2.
        List<int> awardLevels = GetAwardLevels(awardConfigCount, startLevel);
        int progressAwardNumber = 0;
        for (int i = 0; i < awardLevels.Count; i++)
        {
            if (awardLevels[i] == levelPassed)
            {
                // 已经领取的个数
                progressAwardNumber = i + 1;
                break;
            }
        }

        return progressAwardNumber;
    }

    /// <summary>
    /// 获取下一个关卡的奖励
    /// </summary>
    /// <param name="awardConfigCount"></param>
    /// <param name="startLevel"></param>
    /// <param name="levelPassed"></param>
    /// <returns></returns>
    public int GetNextAwardLevel(int awardConfigCount, int startLevel, int levelPassed)
    {
        // Returns the first step strictly above levelPassed. For example, with [3, 6, 10], passing
        // 6 gives 10 and passing 10 gives 0.
        List<OpenPresentLevelAward> levelAwards = GetLevelAwards(awardConfigCount, startLevel);
        if (levelAwards != null && levelAwards.Count != 0)
        {
            foreach (var item in levelAwards)
            {
                if (levelPassed < item.levelPassCount)
                {
                    return item.levelPassCount;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// 获取指定关卡可以领取的奖励项
    /// </summary>
    /// <param name="awardCount"></param>
    /// <param name="startLevel"></param>
    /// <param name="levelPassed"></param>
    /// <returns></returns>
    public List<SystemAwardItem> GetAwards(int awardCount, int startLevel, int levelPassed)
    {
        // Only an exact levelPassCount match returns awards, and it returns the stored list. Any
        // other value gives null.
        List<OpenPresentLevelAward> levelAwards = GetLevelAwards(awardCount, startLevel);
        if (levelAwards == null || levelAwards.Count == 0)
            return null;

        foreach (var item in levelAwards)
        {
            if (item.levelPassCount == levelPassed)
            {
                return item.awards;
            }
        }
        return null;
    }

    public OpenPresentInfo GetInfo(int awardCount, int startLevel)
    {
        List<OpenPresentInfo> container = GetAwardConf(awardCount);
        if (container == null)
            return null;

        return GetInfoByLevel(container, startLevel);
    }

    private List<OpenPresentLevelAward> GetLevelAwards(int awardCount, int startLevel)
    {
        OpenPresentInfo info = GetInfo(awardCount, startLevel);
        if (info == null)
            return null;

        return info.levelAwards;
    }

    /// <summary>
    /// Only the counts 1 and 2 are valid. Any other count is logged and gives null.
    /// </summary>
    private List<OpenPresentInfo> GetAwardConf(int awardCount)
    {
        switch (awardCount)
        {
            case 1: return _awardOne;
            case 2: return _awardTwo;
        }

        MTDebug.LogErrorFormat("OpenPresentConfig::GetAwardConf awardCount无效 -> {0}", awardCount);
        return null;
    }

    /// <summary>
    /// Only maxLevel is compared. For example, with ranges 5-10 and 11-20, a startLevel of 3 still
    /// returns the 5-10 range.
    /// </summary>
    private OpenPresentInfo GetInfoByLevel(List<OpenPresentInfo> container, int startLevel)
    {
        for (int i = 0; i < container.Count; i++)
        {
            if (container[i].maxLevel >= startLevel)
            {
                return container[i];
            }
        }
        MTDebug.LogErrorFormat("OpenPresentConfig::GetInfoByLevel: 没有找到可以匹配的startLevel值 -> {0}", startLevel);
        return null;
    }
}
