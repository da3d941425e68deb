/*
 * Tracks the daily bonus: whether it can be claimed now, which cycle day comes next and the
 * rewards stored for each day of a five-day cycle. Check gates the bonus by a level requirement,
 * then by time, either since install or since the last claim. Claim stamps the claim times, stores
 * the rewards under the current cycle day and advances dayIndex. Both classes read and write JSON,
 * and days with no rewards are left out in both directions.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class DailyRewardDataItem
{
	/// <summary>
	/// Position within the cycle, 1 to CYCLE_COUNT, as produced by dayIndexInCycle.
	/// </summary>
	public int _dayIndex = 1;
	public List<SystemAwardItem> _reward = new List<SystemAwardItem>();

	public DailyRewardDataItem(int dayIndex, List<SystemAwardItem> reward)
	{
		_dayIndex = dayIndex;
		_reward = reward;
	}
}

public class HopDailyBonusModel
{
    public const int CYCLE_COUNT = 5;
    public int nextShowTime = -1;
    public long lastShowTime = -1;
    public int dayIndex = 1;
    public List<DailyRewardDataItem> _dailyRewardData = new List<DailyRewardDataItem>();
    public const int CYCLE_TIME = 72000;
    /// <summary>
    /// Maps the ever-growing dayIndex onto 1..5; dayIndex 7 gives (6 % 5) + 1 = 2.
    /// </summary>
    public int dayIndexInCycle { get { return (dayIndex - 1) % CYCLE_COUNT + 1; } }
    public HopDailyBonusModel()
    { }

    public bool Check(int dayIndex)
    {
        // Cheat mode with the panel switch set makes the bonus always available.
        if (Singleton<GameManager>.Instance != null && GameManager.Instance.IsCheat && CheatPanel.dailyBonusAlwaysOpen)
        {
            return true;
        }

        // The first call sets nextShowTime to install time plus the configured first-day minutes.
        if (nextShowTime == -1)
        {
            // 第一次开放的时间点为安装时间加上配置的分钟数
            nextShowTime = (int)GameManager.Instance.User.InstallTime +
                                               CommonConfig.dailyBonusTimeFirstDayMinutes * TimeUtil.SECONDS_PER_MIN;
        }

        // 必须要通过指定关卡，才可以领取奖励
        if (GameManager.Instance.User.CurrMaxLevel + 1 < CommonConfig.dailyBonuesEnableLevel)
        {
            return false;
        }

        bool show = false;
        // Before any claim, availability depends only on server time passing install time plus the
        // first-day minutes; after a claim, it opens when the server day changes from
        // lastShowTime.
        if (lastShowTime == -1)
        {
            show = TimeManager.Instance.ServerTime > GameManager.Instance.User.InstallTime +
                                                               CommonConfig.dailyBonusTimeFirstDayMinutes * TimeUtil.SECONDS_PER_MIN;
        }
        else
        {
            show = (TimeManager.IsCrossDayServer(lastShowTime));
        }

        return show;
    }

    public void Claim(List<SystemAwardItem> rewards)
    {
        // nextShowTime comes from local UTC time, while lastShowTime comes from server time.
        nextShowTime = (int)TimeUtil.GetUTCTimestamp() + CYCLE_TIME;
        lastShowTime = TimeManager.Instance.ServerTime;

        // 如果重复领取了，先移除再加(每个轮回仅仅保存一份数据)
        DailyRewardDataItem data = this._dailyRewardData.Find(obj => obj._dayIndex == this.dayIndexInCycle);
        if (data != null)
            this._dailyRewardData.Remove(data);

        this._dailyRewardData.Add(new DailyRewardDataItem(this.dayIndexInCycle, rewards));

        // Incremented after storing, so the entry carries the day just claimed and the achievement
        // receives the next day's index.
        dayIndex++;

        Singleton<UnitySocial>.Instance.TryDailyBoundsIndexAchievement(dayIndex);
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        nextShowTime = curJson.GetInt("nextShowTime", -1);
        lastShowTime = curJson.GetLong("lastShowTime", -1);
        dayIndex = curJson.GetInt("dayIndex", 1);

        MTJSONObject awasRewardData = curJson.Get("dailyRewardData");
        if (awasRewardData != null && awasRewardData.isList)
        {
            List<MTJSONObject> listData = awasRewardData.list;
            // The stored list is replaced only when the JSON holds a non-empty list; otherwise the
            // current entries stay.
            if (listData != null && listData.Count > 0)
            {
                _dailyRewardData.Clear();
                for (int i = 0; i < listData.Count; ++i)
                {
                    MTJSONObject obj = listData[i];
					int nDayIndex = obj.GetInt("dayIndex", 0);
                    
                    //每天的奖励
                    List<SystemAwardItem> listAward = new List<SystemAwardItem>();
                    // This reads the "rewards" list of every entry directly.
                    List<MTJSONObject> listReward = obj.Get("rewards").list;
                    for (int j = 0; j < listReward.Count; ++j)
                    {
                        SystemAwardItem item = new SystemAwardItem(listReward[j]);
                        listAward.Add(item);
                    }
                    // Days with no rewards are dropped.
                    if (listAward.Count > 0)
                    {
                        // 奖励数据保存
                        _dailyRewardData.Add(new DailyRewardDataItem(nDayIndex,listAward));
                    }
                }
            }
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject curJson = MTJSONObject.CreateDict();
        // Numbers are written as strings and read back with GetInt and GetLong.
        curJson.Set("nextShowTime", nextShowTime.ToString());
        curJson.Set("lastShowTime", lastShowTime.ToString());
        curJson.Set("dayIndex", dayIndex.ToString());

        //每日奖励
        MTJSONObject awardData = MTJSONObject.CreateList();
        if (_dailyRewardData.Count > 0)
        {
            for (int i = 0; i < _dailyRewardData.Count; ++i)
            {
                MTJSONObject dayRewards = MTJSONObject.CreateDict();
                dayRewards.Set("dayIndex", _dailyRewardData[i]._dayIndex.ToString());
                MTJSONObject rewardsObj = MTJSONObject.CreateList();
                if (_dailyRewardData[i]._reward.Count > 0)
                {
                    List<SystemAwardItem> tempReward = _dailyRewardData[i]._reward;
                    for (int j = 0; j < tempReward.Count; ++j)
                    {
                        MTJSONObject item = MTJSONObject.CreateDict();
                        item.Set("type", (int)tempReward[j].type);
                        // A null subType is written as an empty string.
                        item.Set("subType", tempReward[j].subType == null ? string.Empty : tempReward[j].subType.ToString());
                        item.Set("num", tempReward[j].num);
                        item.Set("trackSource", (int)tempReward[j].trackSource);
                        rewardsObj.Add(item);
                    }
                    dayRewards.Set("rewards", rewardsObj);
                    // A day is written only when it has rewards, matching the loader, which drops
                    // empty days.
                    awardData.Add(dayRewards);
                }
            }
        }
        curJson.Set("dailyRewardData", awardData);

        return curJson;
    }

    public void Reset()
    {
        nextShowTime = -1;
        lastShowTime = -1;
        dayIndex = 1;
        _dailyRewardData.Clear();
    }
}
