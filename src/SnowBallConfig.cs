/*
 * Defines serializable value types for the snowball activity's tables: static settings, per-level
 * scores, player and NPC categories, score grades and rank rewards. Each constructor only assigns
 * its arguments. The list-taking constructors copy every element into a new list, so later changes
 * to the caller's list are not reflected. A struct created without a constructor keeps its lists
 * null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 雪球关卡静态配置
/// </summary>
[Serializable]
public struct SnowBallStaticItem
{
	public int snowMaxLv;
	public int beginLv;
	public int streakMax;
	public int addScore;
	public string addNpcCategory;
	public int perSnowScore;
	public int operateCount;
	public string beginCutScenePath;

	public SnowBallStaticItem(int snowMaxLvValue,
		int beginLvValue,
		int streakMaxValue,
		int addScoreValue,
		string addNpcCategoryValue,
		int perSnowScoreValue,
		int operateCountValue,
		string beginCutscenePathValue)
	{
		snowMaxLv = snowMaxLvValue;
		beginLv = beginLvValue;
		streakMax = streakMaxValue;
		addScore = addScoreValue;
		addNpcCategory = addNpcCategoryValue;
		perSnowScore = perSnowScoreValue;
		operateCount = operateCountValue;
		beginCutScenePath = beginCutscenePathValue;
	}
}

/// <summary>
/// 雪球关卡动态配置
/// </summary>
[Serializable]
public struct SnowBallLevelItem
{
	public int snowLevel;
	public int snowCount;
	public int snowScore;
	public int completeScore;
	public int totalScore;

	public SnowBallLevelItem(int snowLevelValue,
		int snowCountValue,
		int snowScoreValue,
		int completeScoreValue)
	{
		snowLevel = snowLevelValue;
		snowCount = snowCountValue;
		snowScore = snowScoreValue;
		completeScore = completeScoreValue;
		// totalScore is computed once here. For example, snowScore 30 plus completeScore 20 gives
		// 50. Changing either field later does not update it.
		totalScore = snowScore + completeScore;
	}
}

/// <summary>
/// 用户类型配置
/// </summary>
[Serializable]
public struct SnowBallUserCategoryItem
{
	public string playerCategory;
	public float daylyPassCount;
	public List<string> npcGroups;

	public SnowBallUserCategoryItem(string playerCategoryValue,
		float daylyPassCountValue,
		List<string> npcGroupsValue)
	{
		playerCategory = playerCategoryValue;
		daylyPassCount = daylyPassCountValue;
		// The groups are copied into a fresh list. A null npcGroupsValue makes the foreach throw
		// NullReferenceException.
		npcGroups = new List<string>();
		foreach (string tmpStr in npcGroupsValue)
		{
			npcGroups.Add(tmpStr);
		}
	}
}

/// <summary>
/// Npc配置
/// </summary>
[Serializable]
public struct SnowBallNpcCategoryItem
{
	public string npcCategory;
	public int npcCount;
	public int refreshMin;
	public int refreshMax;
	public int oneLevelScoreMin;
	public int oneLevelScoreMax;
	public int refreshTime;

	public SnowBallNpcCategoryItem(string npcCategoryValue,
		int npcCountValue,
		int refreshMinValue,
		int refreshMaxValue,
		int oneLevelScoreMinValue,
		int oneLevelScoreMaxValue,
		int refreshTimeValue)
	{
		npcCategory = npcCategoryValue;
		npcCount = npcCountValue;
		refreshMin = refreshMinValue;
		refreshMax = refreshMaxValue;
		oneLevelScoreMin = oneLevelScoreMinValue;
		oneLevelScoreMax = oneLevelScoreMaxValue;
		refreshTime = refreshTimeValue;
	}
}

/// <summary>
/// 奖励等级配置
/// </summary>
[Serializable]
public struct SnowBallScoreItem
{
	public int grade;
	public int needScore;
	public int awardType;
	public List<SystemAwardItem> completeTaskAwards;
	public List<SystemAwardItem> awards;
	/// <summary>
	/// Each list field keeps the reference to its own list, so copies of this struct share the same
	/// list instances.
	/// </summary>
	public List<string>  completeTaskSkins; 
	public string completeTaskIconPrefab;
	public List<string>  skins; 
	public string  iconPrefab;

	public SnowBallScoreItem(int gradeValue, 
		int needScoreValue,
		int awardTypeValue,
		List<SystemAwardItem> completeTaskAwardsValue, 
		List<SystemAwardItem> awardsValue,
		List<string>  completeTaskSkinsValue, 
		string completeTaskIconPrefabValue,
		List<string>  skinsValue,
		string  iconPrefabValue)
	{
		grade = gradeValue;
		needScore = needScoreValue;
		awardType = awardTypeValue;
		// All four list arguments are copied element by element, and each must be non-null or its
		// foreach throws.
		completeTaskAwards = new List<SystemAwardItem>();
		foreach (SystemAwardItem tmpstr in completeTaskAwardsValue)
		{
			completeTaskAwards.Add(tmpstr);
		}
		awards = new List<SystemAwardItem>();
		foreach (SystemAwardItem tmpstr in awardsValue)
		{
			awards.Add(tmpstr);
		}
		completeTaskSkins = new List<string>();
		foreach (string tmpstr in completeTaskSkinsValue)
		{
			completeTaskSkins.Add(tmpstr);
		}
		completeTaskIconPrefab = completeTaskIconPrefabValue;
		skins = new List<string>();
		foreach (string tmpstr in skinsValue)
		{
			skins.Add(tmpstr);
		}
		iconPrefab = iconPrefabValue;
	}
}

/// <summary>
/// 排名奖励配置
/// </summary>
[Serializable]
public struct SnowBallRankAwardItem
{
	public int rank;
	public List<SystemAwardItem> awards;

	public SnowBallRankAwardItem(int rankValue,
		List<SystemAwardItem> awardsValue)
	{
		rank = rankValue;
		// The rewards are copied into a new list, so a caller that reuses its awards list after
		// construction does not change this rank's rewards.
		awards = new List<SystemAwardItem>();
		foreach (SystemAwardItem tmpstr in awardsValue)
		{
			awards.Add(tmpstr);
		}
	}
}
