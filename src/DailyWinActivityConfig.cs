using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Tables of the daily win sticker event: stickers a won level gives and the daily cap of levels
/// (DailyWinStaticConf), and the reward tiers by sticker count (DailyWinRewardConf), in table
/// order.
/// </summary>
public class DailyWinActivityConfig
{
    public struct StaticItem
    {
        /// <summary>Stickers given for a won level.</summary>
        public int levelWinGet;
        /// <summary>Won levels a day that give stickers.</summary>
        public int maxLevelCount;
    }

    public struct RewardsItem
    {
        public int needCount;
        public List<SystemAwardItem> rewards;
    }

    public StaticItem staticItem = new StaticItem();

    public List<RewardsItem> rewardsItems = new List<RewardsItem>();

    public static DailyWinActivityConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DailyWinActivityConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        staticItem = new StaticItem();
        foreach (Dictionary<string, MTJSONObject> value in GetRows(DailyWinActivityConfigEnumsFileEnum.DailyWinStaticConf.ToString()))
        {
            staticItem.levelWinGet = value[KeyDailyWinStaticConfEnum.LevelWinGet.ToString()].i;
            staticItem.maxLevelCount = value[KeyDailyWinStaticConfEnum.MaxLevelCount.ToString()].i;
        }

        rewardsItems.Clear();
        foreach (Dictionary<string, MTJSONObject> value in GetRows(DailyWinActivityConfigEnumsFileEnum.DailyWinRewardConf.ToString()))
        {
            RewardsItem item = new RewardsItem();
            item.needCount = value[KeyDailyWinRewardConfEnum.needCount.ToString()].i;
            item.rewards = SystemAwardList.Read(value[KeyDailyWinRewardConfEnum.awards.ToString()]);
            rewardsItems.Add(item);
        }
    }

    /// <summary>The rows of a table, in table order; none when it is missing or empty.</summary>
    private static List<Dictionary<string, MTJSONObject>> GetRows(string configName)
    {
        List<Dictionary<string, MTJSONObject>> rows = new List<Dictionary<string, MTJSONObject>>();
        MTJSONObject table = ConfigTableUtil.ReadRows(configName, false);
        if (table != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in table.dict)
            {
                rows.Add(row.Value.dict);
            }
        }
        return rows;
    }

    private static DailyWinActivityConfig _instance = null;
}
