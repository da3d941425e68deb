/*
 * Maps level numbers to a difficulty type and difficulty types to a coin reward rate, loaded from
 * two tables by Init. A level's rate is found in two steps, level to type and then type to rate.
 * At each step a missing entry logs an error and falls back, first to LevelHardType.Normal and
 * then to CoinRateBaseValue.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class HardLevelConfig
{
    /// <summary>
    /// Rates are relative to this base. A rate below it is logged as a config error but still
    /// stored, and the base is also returned for a type with no row.
    /// </summary>
    public const int CoinRateBaseValue = 100;
    static HardLevelConfig _instance;
    Dictionary<int , LevelHardType> _hardLevelDic = new Dictionary<int, LevelHardType>();
    Dictionary<LevelHardType , int> _coinRewardRate = new Dictionary<LevelHardType, int>();

   public static HardLevelConfig Instance
    {
        get{
            if(_instance == null){
				_instance = new HardLevelConfig();
			}
			return _instance;
        }
    }

    public void Init()
    {
        InitHardLevelConf();
        InitHardLevelCommonConf();
    }

    void InitHardLevelConf()
    {
        string fileName = HardLevelConfEnumsFileEnum.HardLevelConf.ToString();
        Dictionary<string, MTJSONObject> levelConfigDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(fileName).dict;
        _hardLevelDic.Clear();
        if (levelConfigDict != null)
		{
			if (levelConfigDict.Count != 1)
			{
				MTDebug.LogError(fileName + "::Init: Config should has only one object.");
			}
			var enumerator = levelConfigDict.GetEnumerator();
			enumerator.MoveNext();
			Dictionary<string, MTJSONObject> itemsDict = enumerator.Current.Value.dict;
			if (itemsDict.Count > 0)
			{
				enumerator = itemsDict.GetEnumerator();;
				while (enumerator.MoveNext())
				{
					Dictionary<string , MTJSONObject> item = enumerator.Current.Value.dict;
                    // Every row needs "level", while "hardLevelType" is optional and defaults to
                    // 0.
                    int level = item["level"].i;
                    int hardType = 0;
                    if (item.ContainsKey("hardLevelType"))
                    {
                        hardType = item["hardLevelType"].i;
                    }

                    // For duplicate levels the first row wins and later rows are only logged.
                    if (_hardLevelDic.ContainsKey(level))
                    {
                         MTDebug.LogError(string.Format("{0}::Init. level {1} repeat", fileName, level));
                    }
                    else
                    {
                        // Types are capped at 1: a 3 becomes 1, while 0 stays 0 and negative
                        // values pass through unchanged.
                        hardType = Mathf.Min(1, hardType);
                        _hardLevelDic.Add(level, (LevelHardType)hardType);
                    }
                    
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

    void InitHardLevelCommonConf()
    {
        string fileName = HardLevelConfEnumsFileEnum.HardLevelCommonConf.ToString();
        Dictionary<string, MTJSONObject> levelConfigDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(fileName).dict;
        _coinRewardRate.Clear();
        if (levelConfigDict != null)
        {
            if (levelConfigDict.Count != 1)
            {
                MTDebug.LogError(fileName + "::Init: Config should has only one object.");
            }
            var enumerator = levelConfigDict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> itemsDict = enumerator.Current.Value.dict;
            if (itemsDict.Count > 0)
            {
                enumerator = itemsDict.GetEnumerator(); ;
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> item = enumerator.Current.Value.dict;
                    // Both fields are read without a presence check, unlike the optional type in
                    // the level table.
                    int hardType = item["hardLevelType"].i;
                    int coinRate = item["coinRewardRate"].i;
                    if (coinRate < CoinRateBaseValue)
                    {
                        MTDebug.LogError(string.Format("难关配置错误,难关类型：{0},金币倍数:{1},", hardType, coinRate));
                    }
                    // For duplicate types the first rate is kept and later rows are only logged.
                    if (_coinRewardRate.ContainsKey((LevelHardType)hardType))
                    {
                        MTDebug.LogError(string.Format("{0}::Init. hardLevelType {1} repeat", fileName, hardType));
                    }
                    else
                    {
                        _coinRewardRate.Add((LevelHardType)hardType, coinRate);
                    }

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
    /// 获取难关类型
    /// </summary>
    public LevelHardType GetHardType(int level)
    {
        if (!_hardLevelDic.ContainsKey(level))
        {
            MTDebug.LogError(string.Format("关卡{0}在_hardLevelDic配置里找不到" , level));
            // Unknown levels log an error and are treated as Normal, so the caller still gets a
            // usable type.
            return LevelHardType.Normal;
        }
        return _hardLevelDic[level];
    }

    /// <summary>
    /// 获取难关金币倍数
    /// </summary>
    public int GetLevelCoinRewardRateByLevel(int level)
    {
        // Level 12 mapped to type 1 with rate 150 returns 150; an unmapped level returns Normal's
        // rate, or 100 when Normal has no row.
        return GetLevelCoinRewardRateByHardType(GetHardType(level));
    }

    public int GetLevelCoinRewardRateByHardType(LevelHardType hardType)
    {
        if (!_coinRewardRate.ContainsKey(hardType))
        {
            MTDebug.LogError("指定的难度类型对应的配置不存在，难度：" + hardType);
            return HardLevelConfig.CoinRateBaseValue;
        }
        return _coinRewardRate[hardType];
    }

}
