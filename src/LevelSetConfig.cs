/*
 * Holds general level settings read from the LevelSetConf config in one lazily created shared
 * instance. Init clears the lists and restores defaults through Reset. It then hands each child
 * key of the config's first root entry, with its Value node, to InitValue, which matches the key
 * against LevelSetConfEnum names or the background prefix and stores the result. Later getters
 * read the stored lists: bomb rewards by bomb type, a random skip reward from a two-value range,
 * and the jamming bomb order.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex.Actions; 

public class LevelSetConfig
{
    private static LevelSetConfig _instance;

    public static LevelSetConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSetConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reset does not restore PassLevelReward, IsColorBombTirggerByBomb, SkipOpenLevel or the two
    /// unlock levels, so a reload whose config lacks one of these keys keeps the value from the
    /// previous load.
    /// </summary>
    public int PassLevelReward { get; private set; }
    public bool OpenTutor { get; private set; }
    /// <summary>
    /// Settable from outside; Reset puts it back to 60 on each Init.
    /// </summary>
    public int MaxOpenedLevel { get; set; }
    public bool IsColorBombTirggerByBomb { get; private set; }

    public int LevelBoardInterval { get; private set; }

    public int SkipOpenLevel { get; private set; }

    public int ContinueWinStopUnlockLevel = 0;
    public int ContinueFailedStopUnlockLevel = 0;

    /// <summary>
    /// Reset runs first so that calling Init again does not append lists twice. _jammingBombOrder
    /// and _skipRandomReward are also cleared by Reset before each reload.
    /// </summary>
    public void Init()
    {
        Reset();
        
        string configName = "LevelSetConf";
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(configName).dict;
        if (configDic != null)
        {
            // Only the first root entry the enumerator yields is read, with no check on the root
            // count; each child must contain the Value key, or the indexer throws.
            var itor = configDic.GetEnumerator();
            itor.MoveNext();
            var item = itor.Current.Value.dict;
            itor = item.GetEnumerator();
            while (itor.MoveNext())
            {
                string key = itor.Current.Key;
                var value = itor.Current.Value.dict;
                InitValue(key, value[KeyLevelSetConfEnum.Value.ToString()]);
            }
        }
        else
        {
            MTDebug.LogError("LevelSetConfig::Init: Config is null.");
        }
    }

    #region rebate
    // -----------------破损奖励-------------------
    private List<int> _bombRewardList = new List<int>();
    #endregion
    #region Hint & Color Bomb

    private const string BgPrefixName = "BackgroundNumber";
    public const string BgDefaultKey = "default";
    public const string BgDefaultPath = "Level/Bg/LevelBg";
    public const string BgBeachActivityPath = "Assets/Art/AbResources/Activity/BeachPartyEvent/LevelBg/LevelBg.prefab";
    public const string BgHalloweenActivityPath = "Assets/Art/AbResources/Activity/HalloweenEvent/LevelBg/LevelBg.prefab";
    // key:levelId  value:BgPath
    public Dictionary<string, string> BgPathDict = new Dictionary<string, string>();
    #endregion

    /// <summary>
    /// 将LevelSetConfig所有默认值重置
    /// </summary>
    private void Reset()
    {
        _bombRewardList.Clear();
        _jammingBombOrder.Clear();
        _skipRandomReward.Clear();
        
        OpenTutor = true;                   // 打开新手教程
        MaxOpenedLevel = 60;                // 最后一个开放关卡
        LevelBoardInterval = 0;              // 每个章棋盘之间的间隔

        BgPathDict.Clear();
    }

    /// <summary>
    /// 根据key值填写value
    /// </summary>
    /// <param name="?"></param>
    /// <param name="?"></param>
    private void InitValue(string key, MTJSONObject jsonData)
    {
        // Keys that match no branch are ignored without logging.
        if (key == LevelSetConfEnum.PassLevelReward.ToString())
        {
            PassLevelReward = jsonData.i;
        }
        else if (key == LevelSetConfEnum.BombReward.ToString())
        {
            foreach (MTJSONObject item in jsonData.list)
            {
                _bombRewardList.Add(item.i);
            }
        }
        else if (key == LevelSetConfEnum.hintInterval.ToString())
        {
            // Writes the static GameConfig.HINT_INTERVAL, so this setting lives outside this
            // instance.
            GameConfig.HINT_INTERVAL = jsonData.i;
        }
        else if (key == LevelSetConfEnum.OpenTutor.ToString())
        {
            // Any non-zero integer enables it.
            OpenTutor = jsonData.i == 0 ? false : true;
        }
        else if (key == LevelSetConfEnum.maxOpenedLevel.ToString())
        {
            MaxOpenedLevel = jsonData.i;
        }
        else if (key == LevelSetConfEnum.IsColorBombTirggerByBomb.ToString())
        {
            IsColorBombTirggerByBomb = jsonData.i == 0 ? false : true;
        }
        else if (key == LevelSetConfEnum.ContinueWinStopUnlockLevel.ToString())
        {
            this.ContinueWinStopUnlockLevel = jsonData.i;
        }
        else if (key == LevelSetConfEnum.ContinueFailedStopUnlockLevel.ToString())
        {
            this.ContinueFailedStopUnlockLevel = jsonData.i;
        }
        else if (key == LevelSetConfEnum.BoardInterval.ToString())
        {
            this.LevelBoardInterval = jsonData.i;
        }
        else if (key.StartsWith(BgPrefixName))
        {
            // Example: key BackgroundNumber12 with a non-empty path maps "12" to that path; a key
            // equal to the bare prefix adds nothing. Each config key is distinct and Reset clears
            // the dictionary first, so Add meets no repeated level within one load.
            int i = BgPrefixName.Length;
            if (!string.IsNullOrEmpty(jsonData.s) && i < key.Length)
            {
                string level = key.Substring(i, key.Length - i);
                BgPathDict.Add(level, jsonData.s);
            }
            // The default entry is written whenever any background key appears, even one that
            // added no level, and is absent if the config has no such key.
            BgPathDict[BgDefaultKey] = BgDefaultPath;
        }
        else if (key == LevelSetConfEnum.JammingBombOrder.ToString())
        {
            foreach (MTJSONObject item in jsonData.list)
            {
                _jammingBombOrder.Add(item.i);
            }
        }
        else if (key == LevelSetConfEnum.SkipRandomReward.ToString())
        {
            foreach (MTJSONObject item in jsonData.list)
            {
                _skipRandomReward.Add(item.i);
            }
        }
        else if (key == LevelSetConfEnum.SkipOpenLevel.ToString())
        {
            this.SkipOpenLevel = jsonData.i;
        }
    }

    public int GetBombReward(int bombType)
    {
        // The list order must be color, cross, line (horizontal, vertical or either), square, so
        // Square needs four entries; other bomb types return 0, and a shorter list throws on the
        // indexer.
        switch ((BombType)bombType)
        {
            case BombType.Color:
                return _bombRewardList[0];
            case BombType.Cross:
                return _bombRewardList[1];
            case BombType.Horizontal:
            case BombType.Vertical:
            case BombType.HorOrVer:
                return _bombRewardList[2];
            case BombType.Square:
                return _bombRewardList[3];
        }
        return 0;
    }

    public int GetBombReward(BombType bombType)
    {
        return GetBombReward((int)bombType);
    }

    private List<int> _skipRandomReward = new List<int>();
    //磁场随机奖励范围
    public int GetRandomSkipReward()
    {
        // Needs at least two entries; the first and second are passed as the two bounds to
        // MTRandom.GetRandomInt.
        return MTRandom.GetRandomInt(_skipRandomReward[0], _skipRandomReward[1]);
    }

    private List<int> _jammingBombOrder = new List<int>();
    /// <summary>
    /// 获取干扰块生成优先级排序
    /// </summary>
    public List<BombType> GetJammingBombOrder()
    {
        // Builds a new list on each call, so callers can change it without affecting the stored
        // order.
        var ret = new List<BombType>();
        foreach (var type in _jammingBombOrder)
        {
            ret.Add((BombType)type);
        }
        return ret;
    }
}
