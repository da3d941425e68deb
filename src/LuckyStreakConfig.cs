/*
 * Reads the lucky streak activity's two tables: one row of cutscene paths for each of the three
 * scenes, and a list of rewards keyed by streak count. Init fills both, static paths first and
 * then rewards, and every read is from GameConfig. GetRewardsItemsByStreakCount then searches the
 * loaded reward list. Both readers take only the first top-level object of their config. They log,
 * but do not throw, when the config is null or empty.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

/// <summary>
/// 幸运日静态表数据项
/// </summary>
[System.Serializable]
public struct LuckyStreakStaticItem
{
    // 房子开始剧情路径
    public string beginCutscene_House;

    // 房子结束剧情路径
    public string endCutscene_House;

    // 海岛开始剧情路径
    public string beginCutscene_Island;

    // 海岛结束剧情路径
    public string endCutscene_Island;

    // 城市开始剧情路径
    public string beginCutscene_Downtown;

    // 城市结束剧情路径
    public string endCutscene_Downtown;

    public LuckyStreakStaticItem(string beginCtHouseValue, string endCtHouseValue, string beginCtIslandValue, string endCtIslandValue, string beginCtDowntownValue, string endCtDowntownValue)
    {
        beginCutscene_House = beginCtHouseValue;
        endCutscene_House = endCtHouseValue;
        beginCutscene_Island = beginCtIslandValue;
        endCutscene_Island = endCtIslandValue;
        beginCutscene_Downtown = beginCtDowntownValue;
        endCutscene_Downtown = endCtDowntownValue;
    }
}

/// <summary>
/// 幸运日奖励项
/// </summary>
[System.Serializable]
public struct LuckyStreakRewardItem
{
    /// <summary>
    /// 触发的连击数
    /// </summary>
    public int streakCount;

    /// <summary>
    /// 奖励项
    /// </summary>
    public List<SystemAwardItem> rewards;

    /// <summary>
    /// The rewards are copied into a new list, so later changes to the caller's list do not reach
    /// this item.
    /// </summary>
    public LuckyStreakRewardItem(int streakCountValue, List<SystemAwardItem> rewardsValue)
    {
        streakCount = streakCountValue;
        rewards = new List<SystemAwardItem>();
        foreach (var item in rewardsValue)
        {
            rewards.Add(item);
        }
    }
}

/// <summary>
/// 幸运日活动的静态表 ： 配置信息读取
/// </summary>
public class LuckyStreakConfig
{
    /// <summary>
    /// 静态数据项
    /// </summary>
    public LuckyStreakStaticItem staticItem = new LuckyStreakStaticItem();

    /// <summary>
    /// 连击奖励数据项
    /// </summary>
    public List<LuckyStreakRewardItem> luckyStreakRewardItems = new List<LuckyStreakRewardItem>();

    /// <summary>
    /// The instance is created lazily and has no data until Init is called.
    /// </summary>
    public static LuckyStreakConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LuckyStreakConfig();
            }
            return _instance;
        }
    }

    public LuckyStreakConfig()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        InitStaticConfig();
        InitStreakRewardsConfig();
    }

    /// <summary>
    /// 根据指定的连击次数获取对应的奖励项
    /// </summary>
    /// <param name="countValue">连击次数</param>
    /// <returns></returns>
    public List<SystemAwardItem> GetRewardsItemsByStreakCount(int countValue)
    {
        foreach (var item in luckyStreakRewardItems)
        {
            if (item.streakCount == countValue)
            {
                return item.rewards;
            }
        }
        return new List<SystemAwardItem>();
    }

    /// <summary>
    /// 初始化幸运日活动静态配置信息（相对固定的内容，如剧情资源路径等）
    /// </summary>
    private void InitStaticConfig()
    {
        // The struct is reset first, so a failed read leaves empty paths instead of values from an
        // earlier Init.
        staticItem = new LuckyStreakStaticItem();

        string configName = LuckyStreakActivityConfigEnumsFileEnum.LuckyStreakStaticConf.ToString();

        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(configName);
        Dictionary<string, MTJSONObject> dict = config.dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(configName + "::Init: Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> dict2 = enumerator.Current.Value.dict;
            if (dict2.Count > 0)
            {
                enumerator = dict2.GetEnumerator();
                // Each row overwrites staticItem, so when the table has several rows only the last
                // one enumerated is kept.
                while (enumerator.MoveNext())
                {
                    // The Dictionary indexer below throws KeyNotFoundException if a row lacks any
                    // of the six path columns.
                    Dictionary<string, MTJSONObject> value = enumerator.Current.Value.dict;

                    string beginCutscenePath_House_value = value["beginCutscenePath_House"].s;
                    string endCutscenePath_House_value = value["endCutscenePath_House"].s;

                    string beginCutscenePath_Island_value = value["beginCutscenePath_Island"].s;
                    string endCutscenePath_Island_value = value["endCutscenePath_Island"].s;

                    string beginCutscenePath_Downtown_value = value["beginCutscenePath_Downtown"].s;
                    string endCutscenePath_Downtown_value = value["endCutscenePath_Downtown"].s;

                    staticItem = new LuckyStreakStaticItem(beginCutscenePath_House_value, endCutscenePath_House_value, beginCutscenePath_Island_value, endCutscenePath_Island_value, beginCutscenePath_Downtown_value, endCutscenePath_Downtown_value);
                }
            }
            else
            {
                MTDebug.LogError(configName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// 初始化幸运日活动的连击奖励配置信息（每次活动期间都可能会发生变化的内容，如：触发所需的连击数、不同连击数对应的奖励等等）
    /// </summary>
    private void InitStreakRewardsConfig()
    {
        string configName = LuckyStreakActivityConfigEnumsFileEnum.LuckyStreakRewardsConf.ToString();

        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(configName);
        Dictionary<string, MTJSONObject> dict = config.dict;

        // The list is cleared before reading, so calling Init again replaces the rewards rather
        // than appending to them.
        luckyStreakRewardItems.Clear();

        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(configName + "::Init: Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> dict2 = enumerator.Current.Value.dict;
            if (dict2.Count > 0)
            {
                enumerator = dict2.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> value = enumerator.Current.Value.dict;

                    // 触发奖励的连击数
                    int streakCountValue = value["streakCount"].i;

                    // 对应的奖励项
                    List<SystemAwardItem> rewardsValueList = new List<SystemAwardItem>();
                    // Each element of the row's rewards array becomes one SystemAwardItem, in
                    // array order.
                    List<MTJSONObject> rewards = value["rewards"].list;
                    foreach (var item in rewards)
                    {
                        rewardsValueList.Add(new SystemAwardItem(item));
                    }

                    // The struct constructor copies rewardsValueList, so the stored item does not
                    // share this local list.
                    LuckyStreakRewardItem rewardItem = new LuckyStreakRewardItem(streakCountValue, rewardsValueList);
                    luckyStreakRewardItems.Add(rewardItem);
                }
            }
            else
            {
                MTDebug.LogError(configName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configName + "::Init: Config is null");
        }
    }

    private static LuckyStreakConfig _instance = null;
}
