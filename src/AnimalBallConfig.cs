/*
 * Defines serializable row structs for the animal-ball activity and a singleton that loads six
 * config sheets into them and answers lookups. Init fills staticItem and five lists. Each loader
 * takes the first top-level entry of its sheet's config and turns each row dict into a struct.
 * Lookups scan the lists in order and return a default when nothing matches: 0, an empty list, or
 * a struct with zero and null fields. GetPlayerCategory and GetLastAwardByRank sort their lists in
 * place, so list order changes after those calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Settings from AnimalBallStaticConf; InitStaticConfig keeps only the last row it reads.
/// </summary>
[Serializable]
public struct AnimalBallStaticItem
{
	public int ballMaxLv;   //最大等于
	public int beginLv;     //开始等级
    public int streakMax;   //连击最大数

    public int addScore;    //追加分数
    public string addNpcCategory;   //追加分数对应的NPC类别

    public int perBallScore;    //一个球的分数
    public int operateCount;    //完成一次的步数

    public string beginCutScenePath_House;  //开场过场动画的路径，scene01对应的
    public string beginCutScenePath_Island; //开场过场动画的路径，island对应的
    public string beginCutScenePath_Downtown;   ////开场过场动画的路径，scene05对应的

    public AnimalBallStaticItem(int ballMaxLvValue, int beginLvValue, int streakMaxValue, int addScoreValue, string addNpcCategoryValue, int perBallScoreValue, int operateCountValue, string house_beginCutscenePathValue, string island_beginCutscenePathValue, string downtown_beginCutscenePathValue)
    {
        this.ballMaxLv = ballMaxLvValue;
        this.beginLv = beginLvValue;
        this.streakMax = streakMaxValue;
        this.addScore = addScoreValue;
        this.addNpcCategory = addNpcCategoryValue;
        this.perBallScore = perBallScoreValue;
        this.operateCount = operateCountValue;
        this.beginCutScenePath_House = house_beginCutscenePathValue;
        this.beginCutScenePath_Island = island_beginCutscenePathValue;
        this.beginCutScenePath_Downtown = downtown_beginCutscenePathValue;
    }
}

/// <summary>
/// One row per ball level. The constructor derives totalScore, so ballScore 20 and completeScore 30
/// store 50.
/// </summary>
[Serializable]
public struct AnimalBallLevelItem
{
    public int ballLevel;       //球对应的宠物等级
	public int ballCount;		//球的数量
	public int ballScore;		//球的基础分数
	public int completeScore;	//球全部合成之后的加分数
    public int totalScore;      //一共包含的分数，是上两者相加的结果

    public AnimalBallLevelItem(int ballLevelValue, int ballCountValue, int ballScoreValue, int completeScoreValue)
    {
        this.ballLevel = ballLevelValue;
        this.ballCount = ballCountValue;
        this.ballScore = ballScoreValue;
        this.completeScore = completeScoreValue;
        this.totalScore = ballScoreValue + completeScoreValue;
    }
}

/// <summary>
/// Links a player category to its daily pass threshold and NPC groups; GetPlayerCategory reads the
/// threshold and GetNpcGroupsByPlayerCategory reads the groups.
/// </summary>
[Serializable]
public struct AnimalBallUserCategoryItem
{
	public string playerCategory;

	public float daylyPassCount;

	public List<string> npcGroups;

    /// <summary>
    /// npcGroupsValue is copied into a new list, so later changes to the caller's list do not reach
    /// this item.
    /// </summary>
    public AnimalBallUserCategoryItem(string playerCategoryValue, float daylyPassCountValue, List<string> npcGroupsValue)
    {
        this.playerCategory = playerCategoryValue;
        this.daylyPassCount = daylyPassCountValue;
        this.npcGroups = new List<string>();
        foreach (string idItem in npcGroupsValue)
        {
            this.npcGroups.Add(idItem);
        }
    }
}

/// <summary>
/// Spawn and score ranges for one NPC category, found by exact npcCategory in
/// GetNpcItemDataByCategory.
/// </summary>
[Serializable]
public struct AnimalBallNpcCategoryItem
{
    public string npcCategory;
    public int npcCount;    //在场景中出现时最多的数量
    public int refreshMin;//出现的最小值
    public int refreshMax;//出现的最大值
    public int oneLevelScoreMin;    //单个分数最小值
    public int oneLevelScoreMax;    //单个分数最大值
    public int refreshTime;   //刷新总时间

    public AnimalBallNpcCategoryItem(string npcCategoryValue, int npcCountValue, int refreshMinValue, int refreshMaxValue, int oneLevelScoreMinValue, int oneLevelScoreMaxValue, int refreshTimeValue)
    {
        this.npcCategory = npcCategoryValue;
        this.npcCount = npcCountValue;
        this.refreshMin = refreshMinValue;
        this.refreshMax = refreshMaxValue;
        this.oneLevelScoreMin = oneLevelScoreMinValue;
        this.oneLevelScoreMax = oneLevelScoreMaxValue;
        this.refreshTime = refreshTimeValue;
    }
}

/// <summary>
/// Score threshold, rewards and display assets for one grade; GetScoreItemByGrade finds it by exact
/// grade.
/// </summary>
[Serializable]
public struct AnimalBallScoreItem
{
    public int grade;
    //如果一个宠物球走到了第八关,而这里给出的只有三关,走到第三关还是被定义为走到了第三关
	public int needScore; //需要的总分数
    public int awardType;    //类型

    public List<SystemAwardItem> completeTaskAwards;    //分数达标后对应的完成任务宠物装备
    public List<SystemAwardItem> awards;  //分数达标之后，对应奖励的相应宠物装备

    public List<string> completeTaskSkins;   //完成任务的皮肤
    public string completeTaskIconPrefab;    //完成任务的icon
    
    public List<string> skins;   //分数达标后对应的精灵物体（最终摆在收藏单页上的精灵）
    public string iconPrefab;    //图标精灵
    
    /// <summary>
    /// Each list argument is copied into a new list, so the item shares no list object with the
    /// caller, though the award elements are the same references.
    /// </summary>
    public AnimalBallScoreItem(int gradeValue, int needScoreValue, int awardTypeValue, List<SystemAwardItem> completeTaskAwardsValue ,List<SystemAwardItem> awardsValue, List<string> completeTaskSkinsValue, string completeTaskIconPrefabValue, List<string> skinsValue, string iconPrefabValue)
    {
        this.grade = gradeValue;
        this.needScore = needScoreValue;
        this.awardType = awardTypeValue;
        this.completeTaskAwards = new List<SystemAwardItem>();
        foreach (SystemAwardItem item in completeTaskAwardsValue)
        {
            this.completeTaskAwards.Add(item);
        }
        this.awards = new List<SystemAwardItem>();
        foreach (SystemAwardItem item in awardsValue)
        {
            this.awards.Add(item);
        }
        this.completeTaskSkins = new List<string>();
        foreach (string item in completeTaskSkinsValue)
        {
            this.completeTaskSkins.Add(item);
        }
        this.completeTaskIconPrefab = completeTaskIconPrefabValue;
        this.skins = new List<string>();
        foreach (string item in skinsValue)
        {
            this.skins.Add(item);
        }
        this.iconPrefab = iconPrefabValue;
    }
}
/// <summary>
/// Daily rank reward row. rank is an exact key for ranks 1 to 3 and an upper bound for other ranks
/// in GetLastAwardByRank.
/// </summary>
[Serializable]
public struct AnimalBallRankAwardItem
{
    public int rank;                        //排名
    public List<SystemAwardItem> awards;    //排名获得的奖励
    public AnimalBallRankAwardItem(int rankValue, List<SystemAwardItem> awardsValue)
    {
        this.rank = rankValue;
        this.awards = new List<SystemAwardItem>();
        foreach (SystemAwardItem item in awardsValue)
        {
            this.awards.Add(item);
        }
    }
}



public class AnimalBallActivityConfig
{
	/// <summary>
	/// InitStaticConfig replaces this; it holds zeros and null strings until Init runs or when the
	/// sheet has no rows.
	/// </summary>
	public AnimalBallStaticItem staticItem = new AnimalBallStaticItem();

	public List<AnimalBallLevelItem> levelItems = new List<AnimalBallLevelItem>();

	public List<AnimalBallUserCategoryItem> userCategoryItems = new List<AnimalBallUserCategoryItem>();

    public List<AnimalBallNpcCategoryItem> npcCategoryItems = new List<AnimalBallNpcCategoryItem>();

    public List<AnimalBallScoreItem> scoreItems = new List<AnimalBallScoreItem>();

    //活动结束时的每日排行榜奖励
    public List<AnimalBallRankAwardItem> rankAwardItems = new List<AnimalBallRankAwardItem>();

	#region static config instance

	private static AnimalBallActivityConfig _instance = null;
	/// <summary>
	/// Created lazily without locking, and Init is not called here.
	/// </summary>
	public static AnimalBallActivityConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AnimalBallActivityConfig();
			}
			return _instance;
		}
	}

	#endregion static config instance

	#region public static functions

	/// <summary>
	/// Each loader reads its own sheet and resets only its own field, so this call order does not
	/// change the result. A sheet whose dict is null is logged and leaves its field empty.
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
    /// Sorts userCategoryItems by daylyPassCount, highest first, in place. Returns the category of
    /// the first threshold the count reaches: with A at 10, B at 5 and C at 0, a count of 7 gives B
    /// and 10 gives A. A count below every threshold, or an empty list, gives "E".
    /// </summary>
    public string GetPlayerCategory(int playerCrossCount)
	{
		string result = "E";
		//对活动初始表格中的配置做降序排列，也就是说第一个以及匹配是条件当前播放通过关卡最多的
		userCategoryItems.Sort(delegate(AnimalBallUserCategoryItem item1, AnimalBallUserCategoryItem item2) {
			return item2.daylyPassCount.CompareTo(item1.daylyPassCount);
		});
		for (int i = 0; i < userCategoryItems.Count; i++)
		{
			// The int count is compared with a float threshold, so a threshold of 2.5 needs a
			// count of 3.
			if (playerCrossCount >= userCategoryItems[i].daylyPassCount)
			{
				result = userCategoryItems[i].playerCategory;
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the stored npcGroups list itself, so changes by the caller alter the config. An
	/// unknown category gives a new empty list.
	/// </summary>
	public List<string> GetNpcGroupsByPlayerCategory(string playerCValue)
	{
		List<string> result = new List<string>();
		foreach (AnimalBallUserCategoryItem item in userCategoryItems)
		{
			if (String.Equals (playerCValue, item.playerCategory))
			{
				result = item.npcGroups;
				return result;
			}
		}
		return result;
	}

    //根据宠物球自身的等级取得，所比的宠物球的数量
	public int GetBallCount(int lv)
	{
		// The first row with an equal ballLevel wins; 0 when no row matches.
		int result = 0;
		foreach (AnimalBallLevelItem item in levelItems)
		{
			if (item.ballLevel == lv)
			{
				result = item.ballCount;
				return result;
			}
		}
		return result;
	}

    //取得一个宠物球的分数
    public int GetPerBallScore()
    {
        return this.staticItem.perBallScore;
    }

    //每日获取活动步数
    public int GetOperateCount()
    {
        return this.staticItem.operateCount;
    }

    //取得一定等级所有宠物球的分数总和
    public int GetBallTotalScore(int lv)
    {
        // Same lookup as GetBallCount, but returns totalScore (ballScore plus completeScore).
        int result = 0;
        foreach (AnimalBallLevelItem item in levelItems)
        {
            if (item.ballLevel == lv)
            {
                result = item.totalScore;
                return result;
            }
        }
        return result;
    }

    public AnimalBallNpcCategoryItem GetNpcItemDataByCategory(string cateValue)
    {
        // Starts from a default struct, so an unknown category returns a null npcCategory and zero
        // in every numeric field.
        AnimalBallNpcCategoryItem result = new AnimalBallNpcCategoryItem();
        foreach (AnimalBallNpcCategoryItem item in this.npcCategoryItems)
        {
            if (String.Equals(cateValue, item.npcCategory))
            {
                result = item;
                return result;
            }
        }
        return result;
    }

    public AnimalBallScoreItem GetScoreItemByGrade(int gradeValue)
    {
        // For an unmatched grade, the default struct's list and string fields are null, not empty.
        AnimalBallScoreItem result = new AnimalBallScoreItem();
        foreach (AnimalBallScoreItem item in this.scoreItems)
        {
            if (item.grade == gradeValue)
            {
                result = item;
                return result;
            }
        }
        return result;
    }

    /* 给定一个排名，求取该排名对应的奖励列表
     */
    public List<SystemAwardItem> GetLastAwardByRank(int rankValue)
    {
        // Ranks 1, 2 and 3 need a row with that exact rank and get an empty list otherwise. Any
        // other rank takes the row with the smallest rank not below it. With rows 1, 2, 3, 10 and
        // 50, rank 7 gets row 10, rank 0 gets row 1, and rank 60 gets an empty list. The returned
        // list is the stored one, not a copy.
        List<SystemAwardItem> result = new List<SystemAwardItem>();
        if (rankValue == 1 || rankValue == 2 || rankValue == 3)
        {
            foreach (AnimalBallRankAwardItem rankItem in rankAwardItems)
            {
                if (rankItem.rank == rankValue)
                {
                    result = rankItem.awards;
                    return result;
                }
            }
        }
        //4名以及之后的排名处理
        else
        {
            // Ascending order makes the first row with rank at or above rankValue the tightest
            // bound; the sort stays in the list after this call.
            rankAwardItems.Sort(delegate(AnimalBallRankAwardItem item1, AnimalBallRankAwardItem item2) {
                return item1.rank.CompareTo(item2.rank);
            });
            for (int i = 0; i < this.rankAwardItems.Count; i++)
            {
                if (rankValue <= this.rankAwardItems[i].rank)
                {
                    result = this.rankAwardItems[i].awards;
                    return result;
                }
            }
        }
        return result;
    }
    #endregion public static functions
    /// <summary>
    /// Each row read overwrites staticItem, so when the sheet has several rows the last one
    /// enumerated wins.
    /// </summary>
    private void InitStaticConfig()
    {
        // Reset first, so a null or empty sheet leaves zeros and null strings instead of earlier
        // values.
        staticItem = new AnimalBallStaticItem();
        string sheetName = AnimalBallActivityConfigEnumsFileEnum.AnimalBallStaticConf.ToString();

        // Only the first top-level entry is read; a count other than one is logged and loading
        // goes on with whichever entry comes first.
        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
        if (configs != null)
        {
            if (configs.Count != 1)
            {
                MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
            }
            var mItor = configs.GetEnumerator();
            mItor.MoveNext();
            Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;
            if (items.Count > 0)
            {
                mItor = items.GetEnumerator();
                while (mItor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;

                    int ballMaxLvValue = item["maxLv"].i;
                    int beginLvValue = item["beginLv"].i;
                    int streakMaxValue = item["streakMax"].i;
                    int addScoreValue = item["addScore"].i;
                    string addNpcCategoryValue = item["addNpcCategory"].s;
                    int perBallScoreValue = item["perBallScore"].i;
                    // operateCount is optional and falls back to 0 through GetInt on the row
                    // object. Every other key goes through the dictionary indexer, which throws
                    // KeyNotFoundException when the key is missing.
                    int operateCountValue = mItor.Current.Value.GetInt("operateCount", 0);
                    string house_beginCutsceneValue = item["beginCutscenePath_House"].s;
                    // Read as beginCutscenePath_IsLand; the sheet column must use this exact
                    // casing.
                    string island_beginCutsceneValue = item["beginCutscenePath_IsLand"].s;
                    string downtown_beginCutsceneValue = item["beginCutscenePath_Downtown"].s;

                    staticItem = new AnimalBallStaticItem(ballMaxLvValue, beginLvValue, streakMaxValue, addScoreValue, addNpcCategoryValue, perBallScoreValue, operateCountValue,
                                                          house_beginCutsceneValue, island_beginCutsceneValue, downtown_beginCutsceneValue);
                }
            }
            else
            {
                MTDebug.LogError(sheetName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(sheetName + "::Init: Config is null");
        }
    }

	/// <summary>
	/// Every row becomes an AnimalBallLevelItem. Duplicate levels are all kept, but GetBallCount
	/// and GetBallTotalScore use the first in list order.
	/// </summary>
	private void InitLevelConfig()
	{
		string sheetName = AnimalBallActivityConfigEnumsFileEnum.AnimalBallLevelConf.ToString();

		Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
		levelItems.Clear();

		if (configs != null)
		{
			if (configs.Count != 1)
			{
				MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
			}
			var mItor = configs.GetEnumerator();
			mItor.MoveNext();
			Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

			if (items.Count > 0)
			{
				mItor = items.GetEnumerator();
				while (mItor.MoveNext())
				{
					Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;

					int lVvalue = item["level"].i;
					int ballCountValue = item["ballCount"].i;
					int ballScoreValue = item["ballScore"].i;
					int completeScoreValue = item["completeScore"].i;

					AnimalBallLevelItem abli = new AnimalBallLevelItem(lVvalue, ballCountValue, ballScoreValue, completeScoreValue);
					levelItems.Add(abli);
				}
			}
			else
			{
				MTDebug.LogError(sheetName + "::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError(sheetName + "::Init: Config is null");
		}
	}

	/// <summary>
	/// DailyPassCount is read as a float and NPCGroups as a list of strings. Rows keep sheet order
	/// until GetPlayerCategory sorts them.
	/// </summary>
	private void InitUserCategoryConfig()
	{
		string sheetName = AnimalBallActivityConfigEnumsFileEnum.AnimalBallUserCategoryConf.ToString();

		Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
		userCategoryItems.Clear();

		if (configs != null)
		{
			if (configs.Count != 1)
			{
				MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
			}
			var mItor = configs.GetEnumerator();
			mItor.MoveNext();
			Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

			if (items.Count > 0)
			{
				mItor = items.GetEnumerator();
				while (mItor.MoveNext())
				{
					Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;
					string pCValue = item["playerCategory"].s;
					// The key is DailyPassCount, spelled differently from the struct field
					// daylyPassCount.
					float dayPassCountValue = item["DailyPassCount"].f;
					List<MTJSONObject> npcGroupsValue = item["NPCGroups"].list;
					List<string> groupList = new List<string>();
					foreach (MTJSONObject groupitem in npcGroupsValue)
					{
						groupList.Add(groupitem.s);
					}
					AnimalBallUserCategoryItem abli = new AnimalBallUserCategoryItem(pCValue, dayPassCountValue, groupList);
					userCategoryItems.Add(abli);
				}
			}
			else
			{
				MTDebug.LogError(sheetName + "::Init: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError(sheetName + "::Init: Config is null");
		}
	}

    /// <summary>
    /// The row key count is stored as npcCount, and all seven keys are required.
    /// </summary>
    private void InitNpcCategoryConfig()
    {
        string sheetName = AnimalBallActivityConfigEnumsFileEnum.AnimalBallNpcDataConf.ToString();

        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
        npcCategoryItems.Clear();

        if (configs != null)
        {
            if (configs.Count != 1)
            {
                MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
            }
            var mItor = configs.GetEnumerator();
            mItor.MoveNext();
            Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

            if (items.Count > 0)
            {
                mItor = items.GetEnumerator();
                while (mItor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;
 
                    string nCate = item["npcCategory"].s;
                    int nCount = item["count"].i;
                    int refreshMn = item["refreshMin"].i;
                    int refreshMx = item["refreshMax"].i;
                    int oneLScoreMn = item["oneLevelScoreMin"].i;
                    int oneLScoreMx = item["oneLevelScoreMax"].i;
                    int refreshTm = item["refreshTime"].i;

                    //得到的结果写入表格数据结构中
                    AnimalBallNpcCategoryItem abli = new AnimalBallNpcCategoryItem(nCate, nCount, refreshMn, refreshMx, oneLScoreMn, oneLScoreMx, refreshTm);
                    npcCategoryItems.Add(abli);
                }
            }
            else
            {
                MTDebug.LogError(sheetName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(sheetName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// completeRewards and awards become SystemAwardItem lists, and completeTaskSkins and skins
    /// become string lists. Every key read here must be present in each row.
    /// </summary>
    private void InitScoreConfig()
    {
        string sheetName = AnimalBallActivityConfigEnumsFileEnum.AnimalBallScoreConf.ToString();

        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
        scoreItems.Clear();

        if (configs != null)
        {
            if (configs.Count != 1)
            {
                MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
            }
            var mItor = configs.GetEnumerator();
            mItor.MoveNext();
            Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

            if (items.Count > 0)
            {
                mItor = items.GetEnumerator();
                while (mItor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;

                    int gValue = item["grade"].i;
                    int needScoreValue = item["needScore"].i;
                    int awardTypeValue = item["awardType"].i;

                    List<SystemAwardItem> taskAwardsValue = new List<SystemAwardItem>();
                    List<MTJSONObject> completeRewardsList = item["completeRewards"].list;
                    foreach (MTJSONObject awardItemJson in completeRewardsList)
                    {
                        taskAwardsValue.Add(new SystemAwardItem(awardItemJson));
                    }

                    List<SystemAwardItem> awardsValue = new List<SystemAwardItem>();
                    List<MTJSONObject> rewardsList = item["awards"].list;
                    foreach (MTJSONObject awardItemJson in rewardsList)
                    {
                        awardsValue.Add(new SystemAwardItem(awardItemJson));
                    }

                    List<string> tskskinsValue = new List<string>();
                    List<MTJSONObject> completeTaskSkinsList = item["completeTaskSkins"].list;
                    foreach (MTJSONObject skinsItem in completeTaskSkinsList)
                    {
                        tskskinsValue.Add(skinsItem.s);
                    }
                    string tskiconValue = item["completeTaskIcon"].s;

                    List<string> skinsValue = new List<string>();
                    List<MTJSONObject> skinsList = item["skins"].list;
                    foreach (MTJSONObject skinsItem in skinsList)
                    {
                        skinsValue.Add(skinsItem.s);
                    }
                    string iconValue = item["icon"].s;

                    AnimalBallScoreItem abli = new AnimalBallScoreItem(gValue, needScoreValue, awardTypeValue, taskAwardsValue, awardsValue, tskskinsValue, tskiconValue, skinsValue, iconValue);
                    scoreItems.Add(abli);
                }
            }
            else
            {
                MTDebug.LogError(sheetName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(sheetName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Reads rank and awards from each row. The list stays in sheet order until GetLastAwardByRank
    /// sorts it for a rank outside 1 to 3.
    /// </summary>
    private void InitRankConfig()
    {
        //每日排行榜奖励表
        string sheetName = AnimalBallActivityConfigEnumsFileEnum.AnimalBallRankAwardConf.ToString();

        Dictionary<string, MTJSONObject> configs = GameConfig.Instance.GetConfig(sheetName).dict;
        rankAwardItems.Clear();

        if (configs != null)
        {
            if (configs.Count != 1)
            {
                MTDebug.LogError(sheetName + "::Init: Config should has only one object.");
            }
            var mItor = configs.GetEnumerator();
            mItor.MoveNext();
            Dictionary<string, MTJSONObject> items = mItor.Current.Value.dict;

            if (items.Count > 0)
            {
                mItor = items.GetEnumerator();
                while (mItor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = mItor.Current.Value.dict;

                    int rankValue = item["rank"].i;

                    List<SystemAwardItem> awardsValue = new List<SystemAwardItem>();
                    List<MTJSONObject> rewardsList = item["awards"].list;
                    foreach (MTJSONObject awardItemJson in rewardsList)
                    {
                        awardsValue.Add(new SystemAwardItem(awardItemJson));
                    }

                    AnimalBallRankAwardItem abli = new AnimalBallRankAwardItem(rankValue, awardsValue);
                    rankAwardItems.Add(abli);
                }
            }
            else
            {
                MTDebug.LogError(sheetName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(sheetName + "::Init: Config is null");
        }
    }
}
