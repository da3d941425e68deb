/*
 * Loads the Valentine sale activity settings from two game config files into a lazily created
 * shared instance. Init first reads the static file into one struct of twelve cutscene names:
 * begin, two bird and end entries for each of House, Island and Downtown. It then reads the login
 * rewards file into a list of day-count and reward-list pairs, which GetRewardsItemByDayCount
 * searches by day. Both loaders expect the config dictionary to wrap a single object whose entries
 * are the rows, and they log errors when the dictionary is null or has no rows.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

[System.Serializable]
public struct ValentineSaleStaticItem
{
    /// <summary>
    /// Field names differ from the JSON keys: begin fields come from startCutscene_ keys and bird
    /// fields from capitalized Bird keys.
    /// </summary>
    public string beginCutscene_House;
    public string bird1Cutscene_House;
    public string bird2Cutscene_House;
    public string endCutscene_House;

    public string beginCutscene_Island;
    public string bird1Cutscene_Island;
    public string bird2Cutscene_Island;
    public string endCutscene_Island;

    public string beginCutscene_Downtown;
    public string bird1Cutscene_Downtown;
    public string bird2Cutscene_Downtown;
    public string endCutscene_Downtown;


    /// <summary>
    /// Positional: twelve values in House, Island, Downtown order, each area given as begin, bird1,
    /// bird2, end.
    /// </summary>
    public ValentineSaleStaticItem(string beginCtHouseValue, string bird1CtHouseValue, string bird2CtHouseValue,
        string endCtHouseValue, string beginCtIslandValue, string bird1CtIslandValue, string bird2CtIslandValue,
        string endCtIslandValue, string beginCtDowntownValue, string bird1CtDowntownValue,
        string bird2CtDowntownValue, string endCtDowntownValue)
    {
        beginCutscene_House = beginCtHouseValue;
        bird1Cutscene_House = bird1CtHouseValue;
        bird2Cutscene_House = bird2CtHouseValue;
        endCutscene_House = endCtHouseValue;

        beginCutscene_Island = beginCtIslandValue;
        bird1Cutscene_Island = bird1CtIslandValue;
        bird2Cutscene_Island = bird2CtIslandValue;
        endCutscene_Island = endCtIslandValue;

        beginCutscene_Downtown = beginCtDowntownValue;
        bird1Cutscene_Downtown = bird1CtDowntownValue;
        bird2Cutscene_Downtown = bird2CtDowntownValue;
        endCutscene_Downtown = endCtDowntownValue;
    }
}

[System.Serializable]
public struct ValentineBirdLoginRewardItem
{
    public int dayCount;
    public List<SystemAwardItem> rewards;

    /// <summary>
    /// Copies the given rewards into a new list, so later changes to the caller's list do not
    /// affect this item; a null rewardsValue throws in the foreach.
    /// </summary>
    public ValentineBirdLoginRewardItem(int dayCountValue, List<SystemAwardItem> rewardsValue)
    {
        dayCount = dayCountValue;
        rewards = new List<SystemAwardItem>();
        foreach (var info in rewardsValue)
        {
            rewards.Add(info);
        }
    }
}

public class ValentineSaleConfig
{
    /// <summary>
    /// Replaced wholesale by InitStaticConfig and holds null strings if loading finds no rows.
    /// </summary>
    public ValentineSaleStaticItem staticItem = new ValentineSaleStaticItem();
    /// <summary>
    /// Filled by InitBirdLoginRewardsConfig in config enumeration order and cleared on each load.
    /// </summary>
    public List<ValentineBirdLoginRewardItem> valentineBirdLoginRewardItems = new List<ValentineBirdLoginRewardItem>();

    private static ValentineSaleConfig _instance = null;

    public ValentineSaleConfig()
    {
    }

    /// <summary>
    /// Created on first access; the fields stay empty until Init runs.
    /// </summary>
    public static ValentineSaleConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ValentineSaleConfig();
            }

            return _instance;
        }
    }


    /// <summary>
    /// Each loader resets its own data, so calling Init again reloads both.
    /// </summary>
    public void Init()
    {
        InitStaticConfig();
        InitBirdLoginRewardsConfig();
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching day; a miss logs an error and
    /// returns a default struct with dayCount 0 and a null rewards list.
    /// </summary>
    public ValentineBirdLoginRewardItem GetRewardsItemByDayCount(int dayCountValue)
    {
        foreach (var item in valentineBirdLoginRewardItems)
        {
            if (item.dayCount == dayCountValue)
            {
                return item;
            }
        }

        MTDebug.LogError("根据当前天数拿不到情人节促销鸟登录表格的数据配置，当前天数：" + dayCountValue);
        return new ValentineBirdLoginRewardItem();
    }

    private void InitStaticConfig()
    {
        // Reset first so a failed or empty load leaves default values rather than the previous
        // ones.
        staticItem = new ValentineSaleStaticItem();
        var configFileName = ValentineSaleActivityConfigEnumsFileEnum.ValentineSaleStaticConf.ToString();
        Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(configFileName).dict;

        if (dict != null)
        {
            // Extra top-level objects are only logged; the first one enumerated is still used.
            if (dict.Count != 1)
            {
                MTDebug.LogError(configFileName + "::Init: Config should has only one object.");
            }

            // The outer dictionary wraps one object whose own dictionary holds the rows, and
            // MoveNext must run before Current points at that first entry.
            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> innerDict = enumerator.Current.Value.dict;

            if (innerDict.Count > 0)
            {
                // The enumerator variable is reused for the rows. Every row is parsed and each one
                // overwrites staticItem, so with several rows the last one enumerated is kept.
                enumerator = innerDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = enumerator.Current.Value.dict;
                    // The dictionary indexer throws KeyNotFoundException if a row lacks any of
                    // these keys.
                    var beginCtHouseValue = item["startCutscene_House"].s;
                    var bird1CtHouseValue = item["Bird1Cutscene_House"].s;
                    var bird2CtHouseValue = item["Bird2Cutscene_House"].s;
                    var endCtHouseValue = item["endCutscene_House"].s;
                    var beginCtIslandValue = item["startCutscene_Island"].s;
                    var bird1CtIslandValue = item["Bird1Cutscene_Island"].s;
                    var bird2CtIslandValue = item["Bird2Cutscene_Island"].s;
                    var endCtIslandValue = item["endCutscene_Island"].s;
                    var beginCtDowntownValue = item["startCutscene_Downtown"].s;
                    var bird1CtDowntownValue = item["Bird1Cutscene_Downtown"].s;
                    var bird2CtDowntownValue = item["Bird2Cutscene_Downtown"].s;
                    var endCtDowntownValue = item["endCutscene_Downtown"].s;
                    staticItem = new ValentineSaleStaticItem(beginCtHouseValue, bird1CtHouseValue, bird2CtHouseValue,
                        endCtHouseValue, beginCtIslandValue, bird1CtIslandValue, bird2CtIslandValue, endCtIslandValue,
                        beginCtDowntownValue, bird1CtDowntownValue,bird2CtDowntownValue, endCtDowntownValue);
                }
            }
            else
            {
                MTDebug.LogError(configFileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configFileName + "::Init: Config is null");
        }
    }

    private void InitBirdLoginRewardsConfig()
    {
        var configFileName = ValentineSaleActivityConfigEnumsFileEnum.ValentineBirdRewardsConf.ToString();
        Dictionary<string, MTJSONObject> dict = GameConfig.Instance.GetConfig(configFileName).dict;
        // Cleared before the null check, so a failed load leaves an empty list and every later day
        // lookup logs an error.
        valentineBirdLoginRewardItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(configFileName + "::Init: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> innerDict = enumerator.Current.Value.dict;
            if (innerDict.Count > 0)
            {
                enumerator = innerDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = enumerator.Current.Value.dict;
                    // dayCount is read from the i member of its JSON value, and each element of
                    // the rewards JSON list becomes a SystemAwardItem.
                    var dayCountValue = item["dayCount"].i;
                    List<SystemAwardItem> rewardsValue = new List<SystemAwardItem>();
                    var rewards = item["rewards"].list;
                    foreach (var info in rewards)
                    {
                        rewardsValue.Add(new SystemAwardItem(info));
                    }


                    // The constructor copies rewardsValue again, so this local list is not shared
                    // with the stored entry.
                    var conf = new ValentineBirdLoginRewardItem(dayCountValue, rewardsValue);
                    // Rows with the same dayCount are all added, but GetRewardsItemByDayCount only
                    // ever finds the first of them.
                    valentineBirdLoginRewardItems.Add(conf);
                }
            }
            else
            {
                MTDebug.LogError(configFileName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configFileName + "::Init: Config is null");
        }
    }
}
