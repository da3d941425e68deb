/*
 * Keeps the per-player state of a food-collecting activity: a food count capped at 30, the count
 * before the last increment, a period number, the count recorded when the main UI was last shown,
 * and a table of reward lists keyed by food count. Reset, and any load without a saved table, fill
 * that table from IcecreamConfig. A load with a saved table restores the stored lists instead, so
 * those rewards stay as they were when captured. SerializeToJson and DeserializeFromJson
 * round-trip these fields on top of the ActivityUserModel base.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;


// 食物卡车活动数据模型
public class FoodTruckActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// AddFood keeps this between 0 and 30, and lastFoodCount holds its value from before the
    /// latest AddFood, so the two show the step just taken.
    /// </summary>
    public int foodCount = 0;
    public int lastFoodCount = 0;
    public int period = 0;
    public int foodCountLastMainUIShown = 0;

    /// <summary>
    /// Maps a food count to the rewards for that count, with only the keys set by InitAwardsConfig
    /// or read back from a save.
    /// </summary>
    public Dictionary<int, List<SystemAwardItem>> awardsConfig = new Dictionary<int, List<SystemAwardItem>>();

    public void AddFood()
    {
        // This is read before the increment, so at 29 one call leaves lastFoodCount 29 and
        // foodCount 30, and a further call leaves both at 30.
        this.lastFoodCount =this.foodCount;
        this.foodCount = Math.Min(30, this.foodCount + 1);
    }

    public override void Reset()
    {
        base.Reset();
        this.foodCount = 0;
        this.lastFoodCount = 0;
        this.period = 0;
        this.foodCountLastMainUIShown = 0;
        this.InitAwardsConfig();
    }

    private void InitAwardsConfig()
    {
        this.awardsConfig.Clear();
        // Only these seven counts have rewards, the highest equal to the cap of 30 in AddFood; any
        // other count has no entry.
        this.awardsConfig[2] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(2);
        this.awardsConfig[5] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(5);
        this.awardsConfig[9] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(9);
        this.awardsConfig[15] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(15);
        this.awardsConfig[18] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(18);
        this.awardsConfig[23] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(23);
        this.awardsConfig[30] = IcecreamConfig.Instance.GetIceRewardItemByLevelCount(30);
    }

    private SystemAwardItem CreateStartPropAwardItem(StartPropType type, int num)
    {
        SystemAwardItem systemAwardItem = new SystemAwardItem(SysteItemType.StartProp, type, num);
        return systemAwardItem;
    }

    private SystemAwardItem CreatePropAwardItem(PropsType type, int num)
    {
        SystemAwardItem systemAwardItem = new SystemAwardItem(SysteItemType.Prop, type, num);
        return systemAwardItem;
    }

    private SystemAwardItem CreateUnlimitEnergyAwardItem(int time)
    {
        SystemAwardItem systemAwardItem = new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, time);
        return systemAwardItem;
    }

    private SystemAwardItem CreateGoldAwardItem(int num)
    {
        SystemAwardItem systemAwardItem = new SystemAwardItem(SysteItemType.Diamond, 0, num);
        return systemAwardItem;
    }
    
    public List<SystemAwardItem> GetAwardsConfig(int foodCount)
    {
        // A count with no entry, such as 0 or 3, gives null rather than an empty list, so callers
        // must check for null.
        if (this.awardsConfig.ContainsKey(foodCount))
        {
            return this.awardsConfig[foodCount];
        }
        return null;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene has run, the base is told to clear
        // and the fields below are left out; otherwise the caller's clear flag reaches only the
        // base.
        MTJSONObject json = base.SerializeToJson(clear || (this.isClosed && this.isCloseCutsceneTriggered));
        if (!this.isClosed || !this.isCloseCutsceneTriggered)
        {
            json.Add("foodCount", this.foodCount);
            json.Add("lastFoodCount", this.lastFoodCount);
            json.Add("period", this.period);
            json.Add("foodCountLastMainUIShown", this.foodCountLastMainUIShown);
            MTJSONObject awardsConfigJson = MTJSONObject.CreateDict();
            foreach (KeyValuePair<int, List<SystemAwardItem>> item in awardsConfig)
            {
                MTJSONObject awardJson = MTJSONObject.CreateList();
                List<MTJSONObject> list = awardJson.list;
                foreach (SystemAwardItem systemAwardItem in item.Value)
                {
                    MTJSONObject saveData = systemAwardItem.SerializeToJson();
                    list.Add(saveData);
                }
                // Keys are written as decimal strings, which DeserializeFromJson turns back into
                // ints with int.Parse.
                awardsConfigJson.Add(item.Key.ToString(), awardJson);
            }
            json.Add("awardsConfig", awardsConfigJson);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            this.foodCount = data.GetInt("foodCount", 0);
            this.lastFoodCount = data.GetInt("lastFoodCount", 0);
            this.period = data.GetInt("period", 0);
            this.foodCountLastMainUIShown = data.GetInt("foodCountLastMainUIShown", 0);
            // The table is cleared first so entries from an earlier load don't survive when the
            // saved table lacks them.
            this.awardsConfig.Clear();
            MTJSONObject awardsConfigJson = data.Get("awardsConfig");
            if (awardsConfigJson != null && awardsConfigJson.dict != null)
            {
                Dictionary<string, MTJSONObject> dict = awardsConfigJson.dict as Dictionary<string, MTJSONObject>;
                foreach (KeyValuePair<string, MTJSONObject> item in dict)
                {
                    string key = item.Key;
                    MTJSONObject value = item.Value;
                    // Entries whose value is not a list are dropped, and null items inside a list
                    // are skipped.
                    if (value.list != null)
                    {
                        List<SystemAwardItem> list = new List<SystemAwardItem>();
                        foreach (MTJSONObject mtJSONObject in value.list)
                        {
                            if (mtJSONObject != null)
                            {
                                list.Add(new SystemAwardItem(mtJSONObject));
                            }
                        }
                        this.awardsConfig.Add(int.Parse(key), list);
                    }
                }
            }
            else
            {
                // There is no saved table, as in a save written after the close cutscene, so the
                // rewards come fresh from IcecreamConfig.
                this.InitAwardsConfig();
            }
        }
        else
        {
            // A null payload resets the whole model, including the base and the reward table.
            Reset();
        }
    }
}
