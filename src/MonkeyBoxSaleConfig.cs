/*
 * Loads three tables for the box sale: common values, weighted award entries and furniture entries
 * with UTC validity windows. Init builds new lists and then reads the common, weight and furniture
 * tables in that order, each from GameConfig. The readers return silently on a null config. They
 * log and stop when the top level does not hold exactly one object. The weights and furnitures
 * properties hand out copies, and they throw if read before Init because the lists are still null.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using System;

/// <summary>
/// 大礼包配置
/// </summary>
public class MonkeyBoxSaleConfig
{
    // 权重表
    public struct MonkeyBoxSaleWeight
    {
        private int _index;
        public int index { get { return _index; } }

        private int _type;
        public int type { get { return _type; } }

        private int _subType;
        public int subType { get { return _subType; } }

        private int _count;
        public int count { get { return _count; } }

        private int _weight;
        public int weight { get { return _weight; } }

        private int _minTime;
        public int minTime { get { return _minTime; } }

        private int _weightRatio;
        public int weightRatio { get { return _weightRatio; } }

        private int _maxTime;
        public int maxTime { get { return _maxTime; } }

        public MonkeyBoxSaleWeight(int type, int subType, int count, int weight, int minTime,
                int weightRatio, int maxTime, int index)
        {
            this._type = type;
            this._subType = subType;
            this._count = count;
            this._weight = weight;
            this._minTime = minTime;
            this._weightRatio = weightRatio;
            this._maxTime = maxTime;
            this._index = index;
        }
    }

    // 家具表
    public struct MonkeyBoxSaleFurniture
    {
        public string ID; // 家具ID 与家具表的ID对应
        public long timeFrom; // 生效时间点
        public long timeTo; // 失效时间点
        public bool canPreview; // 是否可以在模拟建造显示
        public int weight; // 权重

        public MonkeyBoxSaleFurniture(string ID, long timeFrom, long timeTo, bool canPreview, int weight)
        {
            this.ID = ID;
            this.timeFrom = timeFrom;
            this.timeTo = timeTo;
            this.canPreview = canPreview;
            this.weight = weight;
        }
    }

    private static MonkeyBoxSaleConfig _instance;
    private List<MonkeyBoxSaleWeight> _weights;
    private List<MonkeyBoxSaleFurniture> _furnitures;

    public MonkeyBoxSaleConfig() { }

    public static MonkeyBoxSaleConfig Instance
    {
        get
        {
            if (_instance == null)
                _instance = new MonkeyBoxSaleConfig();

            return _instance;
        }
    }

    /// <summary>
    /// Each read builds a new list, so callers cannot add or remove entries in the internal list.
    /// The struct elements are copied by value.
    /// </summary>
    public List<MonkeyBoxSaleWeight> weights
    {
        get { return new List<MonkeyBoxSaleWeight>(_weights); }
    }

    public List<MonkeyBoxSaleFurniture> furnitures
    {
        get { return new List<MonkeyBoxSaleFurniture>(_furnitures); }
    }

    /// <summary>
    /// These three values are set only by ReadCommonConf. They keep their previous values if a
    /// later Init finds no matching rows.
    /// </summary>
    public int maxBuyTimes { get; private set; }
    public SystemAwardItem defaultAward { get; private set; }
    public SystemAwardItem goldAward { get; private set; }

    public void Init()
    {
        _weights = new List<MonkeyBoxSaleWeight>();
        _furnitures = new List<MonkeyBoxSaleFurniture>();
        ReadCommonConf(MonkeyBoxSaleConfigEnumsFileEnum.MonkeyBoxSaleCommon.ToString());
        ReadWeightConf(MonkeyBoxSaleConfigEnumsFileEnum.MonkeyBoxSaleWeight.ToString());
        ReadFurnitureConf(MonkeyBoxSaleConfigEnumsFileEnum.MonkeyBoxSaleFurniture.ToString());
    }

    private void ReadWeightConf(string confName)
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(confName);
        Dictionary<string, MTJSONObject> dict = config.dict;
        if (dict == null)
            return;

        if (dict.Count != 1)
        {
            MTDebug.LogError("MonkeyBoxSaleConfig::ReadWeightConf: Config should has only one object.");
            return;
        }

        Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> dict2 = enumerator.Current.Value.dict;

        List<int> indexs = new List<int>();
        if (dict2.Count > 0)
        {
            enumerator = dict2.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Current.Key;

                // Row keys must be integers, because int.Parse throws FormatException for any
                // other key and aborts Init. A duplicate index is only logged, and the row is
                // still added.
                int index = int.Parse(key);
                if (indexs.Contains(index))
                {
                    MTDebug.LogErrorFormat("权重表的DonOutPut不能有重复值！重复索引 -> {0}", index);
                }
                else
                {
                    indexs.Add(index);
                }

                MTJSONObject jsonValue = enumerator.Current.Value;
                // Any missing column is read as 0.
                MonkeyBoxSaleWeight weight = new MonkeyBoxSaleWeight(jsonValue.GetInt("Type", 0), jsonValue.GetInt("SubType", 0), jsonValue.GetInt("Count", 0)
                    , jsonValue.GetInt("Weight", 0), jsonValue.GetInt("MinTime", 0), jsonValue.GetInt("WeightRatio", 0),
                    jsonValue.GetInt("MaxTime", 0), index);
                _weights.Add(weight);
            }
        }
    }

    private void ReadFurnitureConf(string confName)
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(confName);
        Dictionary<string, MTJSONObject> dict = config.dict;
        if (dict == null)
            return;

        if (dict.Count != 1)
        {
            MTDebug.LogError("MonkeyBoxSaleConfig::ReadFurnitureConf: Config should has only one object.");
            return;
        }

        Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> dict2 = enumerator.Current.Value.dict;

        List <string> furnitureKeys = new List<string>();
        if (dict2.Count > 0)
        {
            enumerator = dict2.GetEnumerator();
            while (enumerator.MoveNext())
            {
                MTJSONObject jsonValue = enumerator.Current.Value;

                // ID
                string furnitureID = jsonValue.GetString("ID", string.Empty);
                if (furnitureKeys.Contains(furnitureID))
                {
                    MTDebug.LogErrorFormat("家具ID重复 -> {0}", furnitureID);
                }
                else
                {
                    furnitureKeys.Add(furnitureID);
                }

                string timeFromString = jsonValue.GetString("TimeFrom", string.Empty);
                string timeToString = jsonValue.GetString("TimeTo", string.Empty);

                long timeFrom, timeTo;
                // Convert.ToDateTime throws on an empty or unparsable string, so a missing
                // TimeFrom or TimeTo fails here. The error logs both strings and is rethrown,
                // which stops Init with _furnitures holding only the rows read so far.
                try
                {
                    DateTime convertDate = Convert.ToDateTime(timeFromString);
                    timeFrom = (long)TimeUtil.GetUTCTimestamp(convertDate);
                    convertDate = Convert.ToDateTime(timeToString);
                    timeTo = (long)TimeUtil.GetUTCTimestamp(convertDate);
                }
                catch (Exception)
                {
                    MTDebug.LogErrorFormat("时间转换错误 -> {0} , {1}", timeFromString, timeToString);
                    throw;
                }

                // Only the value 1 enables preview. For example, 0, 2 or a missing column all give
                // false.
                bool canPreview = jsonValue.GetInt("CanPreview", 0) == 1;
                var weight = jsonValue.GetInt("Weight", 0);
                var furnitureItem = new MonkeyBoxSaleFurniture(furnitureID, timeFrom, timeTo, canPreview, weight);
                _furnitures.Add(furnitureItem);
            }
        }
    }

    private void ReadCommonConf(string confName)
    {
        MTJSONObject config = Singleton<GameConfig>.Instance.GetConfig(confName);
        Dictionary<string, MTJSONObject> dict = config.dict;
        if (dict == null)
            return;

        if (dict.Count != 1)
        {
            MTDebug.LogError("MonkeyBoxSaleConfig::ReadCommonConf: Config should has only one object.");
            return;
        }

        Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
        enumerator.MoveNext();
        Dictionary<string, MTJSONObject> dict2 = enumerator.Current.Value.dict;

        if (dict2.Count > 0)
        {
            enumerator = dict2.GetEnumerator();
            while (enumerator.MoveNext())
            {
                MTJSONObject jsonValue = enumerator.Current.Value;
                string key = enumerator.Current.Key;
                // Keys are matched exactly and unknown keys are ignored. Each value is read from
                // that row's v0 column.
                if (key.Equals("MaxBuyTimes"))
                {
                    maxBuyTimes = jsonValue.GetInt("v0", 0);
                }
                else if (key.Equals("DefaultAward"))
                {
                    defaultAward = new SystemAwardItem(jsonValue.Get("v0"));
                }
                else if (key.Equals("Gold"))
                {
                    goldAward = new SystemAwardItem(jsonValue.Get("v0"));
                }
            }
        }
    }
}
