/*
 * Loads good-neighbour IAP offers and the Icecream cutscene paths and level rewards, each into a
 * lazily created shared config instance. GoodNeighbourIAPConfig.Init turns every child of the
 * config's first top-level object into a GoodNeighbourIAPItem carrying timing and coin values.
 * Each item resolves its price, grade and reward data lazily from GameIAPConfig by its iapKey. The
 * grade helpers pick offers by grade and by low or high level, clamped to the grade range found in
 * the loaded items. IcecreamConfig.Init fills one static cutscene record and a list of rewards
 * keyed by level count.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class GoodNeighbourIAPConfig
{
	static private GoodNeighbourIAPConfig _instance;
	static public GoodNeighbourIAPConfig Instance
	{
		get
		{
			if (_instance == null)
				_instance = new GoodNeighbourIAPConfig();
			return _instance;
		}
	}

	/// <summary>
	/// Filled only by Init, in config enumeration order, and never cleared, so a repeated Init
	/// appends duplicates. Every lookup below scans it linearly and returns the first match.
	/// </summary>
	public List<GoodNeighbourIAPItem> goodNeighbourIAPItems = new List<GoodNeighbourIAPItem>();

	public void Init()
	{
		string confName = IAPConfEnumsFileEnum.GoodNeighbourIAPConf.ToString();
		Dictionary<string, MTJSONObject> allConfigDict = Singleton<GameConfig>.Instance.GetConfig (confName).dict;
		if (allConfigDict != null)
		{
            
            // A config with more than one top-level object is logged as an error but still parsed,
            // using only its first entry.
            if (allConfigDict.Count != 1)
			{
				MTDebug.LogError ("GoodNeighbourIAPConfig::Init: Config should has only one object.");
			}

			var allConfigEnumer = allConfigDict.GetEnumerator ();
			allConfigEnumer.MoveNext ();
			Dictionary<string, MTJSONObject> dict = allConfigEnumer.Current.Value.dict;

			if (dict.Count > 0)
			{
				var enumer = dict.GetEnumerator();
				while (enumer.MoveNext())
				{
					var dictJson = enumer.Current.Value;

					GoodNeighbourIAPItem t = new GoodNeighbourIAPItem();
                    t.iapKey = dictJson.GetString("iapKey", "");
                    // Missing fields fall back to an empty key or 0. IntervalTimeStart and
                    // IntervalTimeEnd later bound the random value from GetIntervalTime.
                    t.IntervalTimeStart = dictJson.GetInt ("IntervalTimeStart", 0);
					t.IntervalTimeEnd = dictJson.GetInt ("IntervalTimeEnd", 0);
					t.DurationTime = dictJson.GetInt("DurationTime", 0);
					t.ComeOutCoins = dictJson.GetInt("ComeOutCoins", 0);
					goodNeighbourIAPItems.Add(t);
				}
			}
			else
			{
				MTDebug.LogError ("GoodNeighbourIAPConfig::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError ("GoodNeighbourIAPConfig::Init: Config is null");
		}
	}

    //根据goodneighbourIAPItem的key取
    public IGoodNeighbourIAPItem GetGoodNeighbourIapItemByIapKey(string iapKey)
	{
		// A null or empty key short-circuits to null. Otherwise the first item whose iapKey
		// matches is returned.
		if (!string.IsNullOrEmpty(iapKey))
		{
			for (int i = 0; i < goodNeighbourIAPItems.Count; i++)
			{ 
				if (goodNeighbourIAPItems[i].iapKey == iapKey)
				{
					return goodNeighbourIAPItems[i];
				}
			}
		}
		return null;
	}
    //根据iapId取item
    public IGoodNeighbourIAPItem GetGoodNeighbourIapItemByIapId(string iapId)
    {
        if (!string.IsNullOrEmpty(iapId))
        {
            for (int i = 0; i < goodNeighbourIAPItems.Count; i++)
            {
                // iapId is not stored on the item. Each comparison reads it through the item's
                // lazily resolved GameIAPConfig entry, so an item whose key has no entry reports
                // an empty id and never matches here.
                if (goodNeighbourIAPItems[i].iapId == iapId)
                {
                    return goodNeighbourIAPItems[i];
                }
            }
        }
        return null;
    }

    #region grade 0 iap item
    /// <summary>
    /// These caches are filled on first read. 0 marks the grades and null marks the grade-0 item as
    /// not yet computed. A cache whose result is still 0 or null is recomputed on every read, for
    /// example before Init or when no item has grade 0.
    /// </summary>
    private IGoodNeighbourIAPItem _grade0IapItem;
    private int _minGrade;
    private int _maxGrade;

    public int maxGrade
    {
        get
        {
            // Largest grade over all items; grades 0, 1, 3, 2 give 3. With no items, or when every
            // grade is 0 or less, it stays 0 and the scan repeats on each read.
            if (_maxGrade == 0)
            {
                for (int i = 0; i < goodNeighbourIAPItems.Count; i++)
                {
                    if (goodNeighbourIAPItems[i].grade>_maxGrade)
                    {
                        _maxGrade = goodNeighbourIAPItems[i].grade;
                    }
                }
            }
            return _maxGrade;
        }
    }

    public int minGrade
    {
        get
        {
            // Smallest non-zero grade, because grade 0 is served separately by grade0IapItem;
            // grades 0, 2, 1 give 1. If items exist but all have grade 0, the result is
            // int.MaxValue, which is then cached. With no items it returns 0.
            if(_minGrade == 0 && goodNeighbourIAPItems.Count > 0)
            {
                _minGrade = int.MaxValue;
                for (int i = 0; i < goodNeighbourIAPItems.Count; i++)
                {
                    if (goodNeighbourIAPItems[i].grade != 0 && goodNeighbourIAPItems[i].grade < _minGrade)
                    {
                        _minGrade = goodNeighbourIAPItems[i].grade;
                    }
                }
            }
            return _minGrade;
        }
    }

    public IGoodNeighbourIAPItem grade0IapItem
    {
        get
        {
            // Picks the first item with grade 0. Items whose GameIAPConfig entry cannot be
            // resolved also report grade 0, so they can be picked here.
            if (_grade0IapItem == null)
            {
                for (int i = 0; i < goodNeighbourIAPItems.Count; i++)
                {
                    if(goodNeighbourIAPItems[i].grade == 0)
                    {
                        _grade0IapItem = goodNeighbourIAPItems[i];
                        break;
                    }
                }
            }
            return _grade0IapItem;
        }
    }
    #endregion

    public IGoodNeighbourIAPItem GetIapItemByGrade(int grade, bool highLevel = false)
    {
        // Grade 0 bypasses the clamp, which would otherwise lift it to minGrade.
        if (grade == 0)
            return grade0IapItem;

        //最大最小等级判断
        grade = Mathf.Clamp(grade, minGrade, maxGrade);
        // After the clamp above, with grades 1 to 5 loaded, a request for 7 becomes 5 and -2
        // becomes 1. highLevel selects the item with gradeLevel 2, otherwise gradeLevel 1. Null
        // comes back when no item has both that grade and that level.
        int gradeLevel = (highLevel) ? 2 : 1;

        for (int i=0; i< goodNeighbourIAPItems.Count; i++)
        {
            if (goodNeighbourIAPItems[i].grade == grade &&
                goodNeighbourIAPItems[i].gradeLevel == gradeLevel)
            {
                return goodNeighbourIAPItems[i];
            }
        }

        return null;
    }

    public IGoodNeighbourIAPItem GetNextGradeIapItem(int grade, bool highLevel = false)
    {
        //最大值判断
        grade = Mathf.Min( grade + 1, maxGrade);
        // The step up is capped at maxGrade before GetIapItemByGrade clamps again. With maxGrade
        // 5, grade 5 returns the grade-5 item again, and grade 0 asks for grade 1.
        return GetIapItemByGrade(grade, highLevel);
    }

    public IGoodNeighbourIAPItem GetPreviousGradeIapItem(int grade, bool highLevel = false)
    {
        //最小值判断
        grade = Mathf.Max(minGrade, grade - 1);
        // With minGrade 1, both grade 1 and grade 2 yield grade 1. The result never drops below
        // minGrade, so this never returns the grade-0 item while minGrade is above 0.
        return GetIapItemByGrade(grade, highLevel);
    }

    public void Cheat_ScaleColdDownTime(string coolDownTimeStr)
    {
        // Acts only when the game's cheat flag is set. It sets both interval bounds of every
        // loaded item to one value, so GetIntervalTime then returns exactly that value.
        if (Singleton<GameManager>.Instance.IsCheat)
        {
            int coldDownTime = 99;
            // int.TryParse writes 0 to its out value on failure, so 99 is assigned again for empty
            // or non-numeric input.
            if (string.IsNullOrEmpty(coolDownTimeStr) || !int.TryParse(coolDownTimeStr , out coldDownTime))
            {
                coldDownTime = 99;
            }

            foreach (var iapItem in goodNeighbourIAPItems)
            {
                iapItem.IntervalTimeStart = iapItem.IntervalTimeEnd = coldDownTime;
            }
        }
    }
}

/// <summary>
/// Holds one camera-move cutscene name plus begin, mid, end and complete paths for each of House,
/// Island and Downtown. It is filled by IcecreamConfig.InitStaticConfig.
/// </summary>
[System.Serializable]
public struct IcecreamStaticItem
{
    public string cameraMoveCutscene;

    public string beginCutscenePath_House;
    public string beginCutscenePath_Island;
    public string beginCutscenePath_Downtown;


    public string midCutscenePath_House;
    public string midCutscenePath_Island;
    public string midCutscenePath_Downtown;


    public string endCutscenePath_House;
    public string endCutscenePath_Island;
    public string endCutscenePath_Downtown;


    public string completeCutscenePath_House;
    public string completeCutscenePath_Island;
    public string completeCutscenePath_Downtown;
    public IcecreamStaticItem(string cameraMoveCutsceneValue,
                                string beginCutscenePathHouseValue,
                                string beginCutscenePathIslandValue,
                                string beginCutscenePathDowntownValue,
                                string midCutscenePathHouseValue,
                                string midCutscenePathIslandValue,
                                string midCutscenePathDowntownValue,
                                string endCutscenePathHouseValue,
                                string endCutscenePathIslandValue,
                                string endCutscenePathDowntownValue,
                                string completeCutscenePathHouseValue,
                                string completeCutscenePathIslandValue,
                                string completeCutscenePathDowntownValue)
    {
        cameraMoveCutscene = cameraMoveCutsceneValue;
        beginCutscenePath_House = beginCutscenePathHouseValue;
        beginCutscenePath_Island = beginCutscenePathIslandValue;
        beginCutscenePath_Downtown = beginCutscenePathDowntownValue;


        midCutscenePath_House = midCutscenePathHouseValue;
        midCutscenePath_Island = midCutscenePathIslandValue;
        midCutscenePath_Downtown = midCutscenePathDowntownValue;


        endCutscenePath_House = endCutscenePathHouseValue;
        endCutscenePath_Island = endCutscenePathIslandValue;
        endCutscenePath_Downtown = endCutscenePathDowntownValue;


        completeCutscenePath_House = completeCutscenePathHouseValue;
        completeCutscenePath_Island = completeCutscenePathIslandValue;
        completeCutscenePath_Downtown = completeCutscenePathDowntownValue;
    }
}

[System.Serializable]
public struct IcecreamRewardItem
{
    public int levelCount;

    public List<SystemAwardItem> rewards;

    /// <summary>
    /// Copies the given rewards into a new list, so later changes to rewardsValue do not reach this
    /// item. A null rewardsValue throws in the foreach.
    /// </summary>
    public IcecreamRewardItem(int levelCountValue, List<SystemAwardItem> rewardsValue)
    {
        levelCount = levelCountValue;
        rewards = new List<SystemAwardItem>();
        foreach (var ite in rewardsValue)
        {
            rewards.Add(ite);
        }
    }
}

public class IcecreamConfig
{
    static IcecreamConfig _instance = null;

    /// <summary>
    /// Stays an all-default struct with null paths until Init. InitStaticConfig resets it first, so
    /// a missing or empty config leaves it that way.
    /// </summary>
    public IcecreamStaticItem staticItem = new IcecreamStaticItem();
    public List<IcecreamRewardItem> icecreamRewardItems = new List<IcecreamRewardItem>();
    public static IcecreamConfig Instance
    {
        get
        {
            if (_instance == null)
                _instance = new IcecreamConfig();
            return _instance;
        }
    }
    public void Init()
    {
        // Loads the static record first, then the rewards. The two loads are independent, and only
        // the reward list is cleared before reloading.
        InitStaticConfig();
        InitIcecreamRewardsConfig();
    }
    /// <summary>
    /// 根据levelCount得到奖励物品列表
    /// </summary>
    public List<SystemAwardItem> GetIceRewardItemByLevelCount(int levelCountValue)
    {
        // The first entry whose levelCount matches wins. The returned list is the one stored in
        // the config, not a copy, so changing it changes later results. An unmatched count gets a
        // fresh empty list instead of null.
        foreach (var item in icecreamRewardItems)
        {
            if (item.levelCount == levelCountValue)
            {
                return item.rewards;
            }
        }
        return new List<SystemAwardItem>();
    }

    /// <summary>
    /// 静态表
    /// </summary>
    void InitStaticConfig()
    {
        staticItem = new IcecreamStaticItem();
        string confName = IcecreamActivityConfigEnumsFileEnum.IcecreamStaticConf.ToString();
        Dictionary<string, MTJSONObject> allConfigDict = Singleton<GameConfig>.Instance.GetConfig(confName).dict;
        if (allConfigDict != null)
        {
            if (allConfigDict.Count != 1)
            {
                MTDebug.LogError(confName + "::Init: Config should has only one object.");
            }

            var allConfigEnumer = allConfigDict.GetEnumerator();
            allConfigEnumer.MoveNext();
            Dictionary<string, MTJSONObject> dict = allConfigEnumer.Current.Value.dict;

            if (dict.Count > 0)
            {
                var enumer = dict.GetEnumerator();
                // Every child overwrites staticItem, so with several children only the last one
                // enumerated is kept.
                while (enumer.MoveNext())
                {
                    // Unlike the IAP loaders, fields here are read with the dictionary indexer.
                    // All thirteen keys must therefore be present; a missing key throws
                    // KeyNotFoundException rather than falling back to a default.
                    var dictJson = enumer.Current.Value.dict;
                    //解析字符串
                    string _cameraMoveCutscene = dictJson["cameraMoveCutscene"].s;

                    string beginCutscenePathHouseValue = dictJson["beginCutscenePath_House"].s;
                    string beginCutscenePathIslandValue = dictJson["beginCutscenePath_Island"].s;
                    string beginCutscenePathDowntownValue = dictJson["beginCutscenePath_Downtown"].s;


                    string midCutscenePathHouseValue = dictJson["midCutscenePath_House"].s;
                    string midCutscenePathIslandValue = dictJson["midCutscenePath_Island"].s;
                    string midCutscenePathDowntownValue = dictJson["midCutscenePath_Downtown"].s;

                    string endCutscenePathHouseValue = dictJson["endCutscenePath_House"].s;
                    string endCutscenePathIslandValue = dictJson["endCutscenePath_Island"].s;
                    string endCutscenePathDowntownValue = dictJson["endCutscenePath_Downtown"].s;

                    string completeCutscenePathHouseValue = dictJson["completeCutscenePath_House"].s;
                    string completeCutscenePathIslandValue = dictJson["completeCutscenePath_Island"].s;
                    string completeCutscenePathDowntownValue = dictJson["completeCutscenePath_Downtown"].s;
                    //构建item
                    staticItem = new IcecreamStaticItem(_cameraMoveCutscene,
                                                        beginCutscenePathHouseValue,
                                                        beginCutscenePathIslandValue,
                                                        beginCutscenePathDowntownValue,
                                                        midCutscenePathHouseValue,
                                                        midCutscenePathIslandValue,
                                                        midCutscenePathDowntownValue,
                                                        endCutscenePathHouseValue,
                                                        endCutscenePathIslandValue,
                                                        endCutscenePathDowntownValue,
                                                        completeCutscenePathHouseValue,
                                                        completeCutscenePathIslandValue,
                                                        completeCutscenePathDowntownValue);
                }
            }
            else
            {
                MTDebug.LogError(confName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(confName + "::Init: Config is null");
        }
    }
    /// <summary>
    /// 奖励表
    /// </summary>
    void InitIcecreamRewardsConfig()
    {
        string confName = IcecreamActivityConfigEnumsFileEnum.IcecreamRewardConf.ToString();
        Dictionary<string, MTJSONObject> allConfigDict = Singleton<GameConfig>.Instance.GetConfig(confName).dict;
        // Cleared before parsing, so a repeated Init replaces the list rather than appending to
        // it. If the config turns out null or empty, the list stays empty.
        icecreamRewardItems.Clear();
        if (allConfigDict != null)
        {
            if (allConfigDict.Count != 1)
            {
                MTDebug.LogError(confName + "::Init: Config should has only one object.");
            }

            var allConfigEnumer = allConfigDict.GetEnumerator();
            allConfigEnumer.MoveNext();
            Dictionary<string, MTJSONObject> dict = allConfigEnumer.Current.Value.dict;

            if (dict.Count > 0)
            {
                var enumer = dict.GetEnumerator();
                while (enumer.MoveNext())
                {
                    // levelCount and rewards are required keys as well. Each element of rewards
                    // becomes a SystemAwardItem built from its JSON.
                    var dictJson = enumer.Current.Value.dict;
                    //解析字符串
                    int _levelCount = dictJson["levelCount"].i;
                    List<SystemAwardItem> rewards = new List<SystemAwardItem>();
                    List<MTJSONObject> rewardsJson = dictJson["rewards"].list;
                    foreach (var rewardItemJson in rewardsJson)
                    {
                        rewards.Add(new SystemAwardItem(rewardItemJson));
                    }
                    //构建item
                    IcecreamRewardItem icecreamRewardItem = new IcecreamRewardItem(_levelCount, rewards);
                    // Stored in enumeration order. Duplicate levelCount values are kept, but
                    // GetIceRewardItemByLevelCount only returns the first.
                    icecreamRewardItems.Add(icecreamRewardItem);
                }
            }
            else
            {
                MTDebug.LogError(confName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(confName + "::Init: Config is null");
        }
    }
}

/// <summary>
/// Stores its own key and timing values and forwards every price, grade and reward query to the
/// GameIAPConfig item found by iapKey. When no such item exists, it answers with fixed fallbacks:
/// empty string, 0, -1, null, IAPTag.None or "--".
/// </summary>
[System.Serializable]
public class GoodNeighbourIAPItem : IGoodNeighbourIAPItem, IGameIapItem
{
    public string iapKey { get; set; }

    public string iapId
    {
        get { return (internalIapItem != null) ? internalIapItem.iapId : ""; }
    }
    public IAPTag iapTag
    {
        get { return (internalIapItem != null) ? internalIapItem.iapTag : IAPTag.None; }
    }

    public int IntervalTimeStart { get; set; }

    public int IntervalTimeEnd { get; set; }

    public int DurationTime { get; set; }

    public int ComeOutCoins { get; set; }

    public string originPriceIapKey
    {
        get { return (internalIapItem != null) ? internalIapItem.originPriceIapKey : ""; }
    }

    public int type
    {
        get { return (internalIapItem != null) ? internalIapItem.type : -1; }
    }

    public int grade
    {
        get { return (internalIapItem != null) ? internalIapItem.grade : 0; }
    }

    public int gradeLevel
    {
        get { return (internalIapItem != null) ? internalIapItem.gradeLevel : 0; }
    }

    public float defaultPrice
    {
        get { return (internalIapItem != null) ? internalIapItem.defaultPrice : 0.0f; }
    }

    public string icon
    {
        get { return (internalIapItem != null) ? internalIapItem.icon : ""; }
    }

    public IGameIapItem originPriceIapItem
    {
        get { return (internalIapItem != null) ? internalIapItem.originPriceIapItem : null; }
    }

    public string originPriceIapId
    {
        get { return (internalIapItem != null) ? internalIapItem.originPriceIapId : ""; }
    }

    public string priceString
    {
        get { return (internalIapItem != null) ? internalIapItem.priceString : ""; }
    }

    /// <summary>
    /// originPriceString
    /// </summary>
    public string originPriceString
    {
        get { return (internalIapItem != null) ? internalIapItem.originPriceString : ""; }
    }

    /// <summary>
    /// priceDouble
    /// </summary>
    public double priceDouble
    {
        get { return (internalIapItem != null) ? internalIapItem.priceDouble : 0; }
    }

    /// <summary>
    /// originPriceDouble
    /// </summary>
    public double originPriceDouble
    {
        get { return (internalIapItem != null) ? internalIapItem.originPriceDouble : 0; }
    }

    /// <summary>
    /// awardItems
    /// </summary>
    public List<SystemAwardItem> awardItems
    {
        get { return (internalIapItem != null) ? internalIapItem.awardItems : null; }
    }

    public string GetOffStr()
    {
        return (internalIapItem != null) ? internalIapItem.GetOffStr() : "--";
    }

    public bool PriceAvailable()
    {
        // False when the key resolves to no item, so callers need no separate null check.
        return (internalIapItem != null) && internalIapItem.PriceAvailable();
    }

    public int GetIntervalTime()
    {
        // Unity's integer Random.Range excludes the upper bound, so bounds 30 and 60 yield 30 to
        // 59. Equal bounds return that value.
        return UnityEngine.Random.Range(IntervalTimeStart, IntervalTimeEnd);
    }

    public int GetAwardItemCount(SysteItemType itemType, object subType)
    {
        return (internalIapItem != null) ? internalIapItem.GetAwardItemCount(itemType, subType) : 0;
    }

    private IGameIapItem _internalIapItem;
    private IGameIapItem internalIapItem
    {
        get
        {
            if (_internalIapItem == null)
            {
                // The lookup result is cached only when it is non-null, so an unresolved key is
                // looked up again on every access. Once found, the reference is kept for the life
                // of this item.
                _internalIapItem = GameIAPConfig.Instance.GetIAPItemByKey(iapKey);
            }
            return _internalIapItem;
        }
    }
}
