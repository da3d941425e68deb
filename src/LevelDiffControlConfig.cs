/*
 * Loads the difficulty-control configuration tables into one lazily created shared instance and
 * answers queries about them during a level. Init runs seven loaders. Two fill integer lists of
 * starting steps indexed by the win and fail stop type enums. Two build item lists: win-stop items
 * tied to activities, and fail-stop items sorted by fail count. Three read the named MinMove and
 * MaxMove thresholds, plus MaxDrop in two of them. At play time the Get methods pick the item that
 * applies to the player's streak count. In cheat mode with a win or fail stop index selected in
 * the cheat box, the cheat values replace the configured ones.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using System;

/// <summary>
/// 解析LevelHardControlFileEnum中枚举的所有配置文件
/// 维护自连胜，自连败情况
/// </summary>
public class LevelDiffControlConfig
{
    #region Current
    /// <summary>
    /// Created on the first read of current; nothing here replaces or clears it, so the loaded
    /// lists and thresholds stay for the rest of the run.
    /// </summary>
    private static LevelDiffControlConfig _current;
    public static LevelDiffControlConfig current
    {
        get 
        {
            if (_current == null)
            {
                _current = new LevelDiffControlConfig();
            }
            return _current; 
        }
    }
    #endregion

    #region public methond

    /// <summary>
    /// Win-stop items in config enumeration order; each item's index equals its position here, and
    /// the cheat box's win stop index selects by that position.
    /// </summary>
    public List<ContinueWinStopAcivityItem> winStopItems = new List<ContinueWinStopAcivityItem>();

    // 记录连胜类型
    public List<int> continueWinStopType = new List<int>();
    /// <summary>
    /// Fail-stop items; InitContinueFailStopMethod sorts them by ascending continueFailCount after
    /// loading, so a list position can differ from the item's stored index, and
    /// GetEnabledTypeToEasy relies on that ascending order.
    /// </summary>
    public List<ContinueFailStopMethodItem> failMethod = new List<ContinueFailStopMethodItem>();
    // 记录连败类型
    public List<int> continueFailType = new List<int>();

    // 停止未配对连胜条件配置
    /// <summary>
    /// 触发降难度的最小操作步数
    /// </summary>
    public int continueWinStopUnpairedMinMove;

    /// <summary>
    /// 触发降难度的最大操作步数
    /// </summary>
    public int continueWinStopUnpairedMaxMove;

    /// <summary>
    /// 触发降难度的最大掉块数
    /// </summary>
    public int continueWinStopUnpairedMaxDrop;

    // 停止未配对连连败条件配置
    public int continueFailDropBombMinMove;
    public int continueFailDropBombMaxMove;

    // 停止配对连败条件配置
    public int continueFailPairMinMove;
    public int continueFailPairMaxMove;
    public int continueFailPairMaxDrop;

    #region Init

    /// <summary>
    /// Each loader reads .dict straight off GameConfig's result, so all seven configs must already
    /// be loaded there. The loaders only append to the lists and overwrite the threshold fields, so
    /// each further call adds another copy of every list entry.
    /// </summary>
    public void Init()
    {
        InitContinueWinStopType();
        InitContinueWinStopActivityItems();
        InitContinueWinStopUnpairedConfig();

        InitContinueFailStopType();
        InitContinueFailStopMethod();
        InitContinueFailStopDropConfig();
        InitContinueFailStopPairedConfig();
    }

    #endregion


    /// <summary>
    /// 通过枚举类型获取连胜类型
    /// </summary>
    /// <param name="type"></param>
    public int GetContinueWinType(DiffController.ContinueWinStopType type)
    {
        // In cheat mode with a win-stop index chosen, every type reports forceBeginRound, so the
        // cheat start step replaces all configured values.
        if (GameManager.Instance.IsCheat && LevelDiffControlCheatBox.GetWinStopIndex() > -1)
        {
            return LevelDiffControlCheatBox.forceBeginRound;
        }
        // The enum's integer value is the list position, so entry n of the type config, in
        // enumeration order, answers enum value n; an enum value past the list's end throws
        // ArgumentOutOfRangeException.
        return continueWinStopType[(int)type];
    }

    #region Activity

    /// <summary>
    /// 目前是否有活动支持自连胜
    /// </summary>
    /// <param name="activityType"></param>
    /// <returns></returns>
    public bool ActivitySupportContinueWinStop(ActivityType activityType)
    {
        // Only checks that the activity type appears in the config; unlike
        // HasAnyActivitySatisified it does not ask the activity controller anything.
        foreach (var item in winStopItems)
        {
            if (item.activityType == activityType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True as soon as one configured activity has a controller that can give awards for the
    /// current level status; the items' win counts are not consulted here.
    /// </summary>
    public bool HasAnyActivitySatisified()
    {
        foreach (var item in winStopItems)
        {
            ActivityController ac = ActivityManager.Instance.GetController(item.activityType);
            if (ac != null && ac.IsCanGetAwardsInLevel(GameManager.Instance.CurrLevelStatus))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取强制难度开关
    /// </summary>
    /// <returns></returns>
    public ContinueWinStopAcivityItem GetCheatTypeToHard()
    {
        // Returns the win-stop item the cheat box selected, but only once the level's operation
        // count has reached forceBeginRound; before that, outside cheat mode, or with an index
        // outside winStopItems, it returns null.
        if (GameManager.Instance.IsCheat)
        {
            int selectIndex = LevelDiffControlCheatBox.GetWinStopIndex();
            if (selectIndex > -1)
            {
                if (selectIndex >= 0 && selectIndex < winStopItems.Count)
                {
                    if (LevelController.Current.levelLog.OperateCount >= LevelDiffControlCheatBox.forceBeginRound)
                        return winStopItems[selectIndex];
                }
            }
        }
        return null;
    }

    public ContinueWinStopAcivityItem GetEnabledTypeToHard()    
    {
        if (GameManager.Instance.IsCheat)
        {
            int selectIndex = LevelDiffControlCheatBox.GetWinStopIndex();
            if (selectIndex > -1)
            {
                // While a cheat index is selected the configured choice is suppressed, leaving
                // GetCheatTypeToHard as the only source of an item.
                return null; 
            }
        }

        // Picks the highest continueWinCount among items whose activity can currently give awards
        // and whose count the player's entry win streak has reached, or null when none qualifies.
        ContinueWinStopAcivityItem stopItem = null;        
        foreach (var item in winStopItems)
        {
            ActivityController ac = ActivityManager.Instance.GetController(item.activityType);
            if (ac != null && ac.IsCanGetAwardsInLevel(GameManager.Instance.CurrLevelStatus) && LevelController.diffCtrler.continueWinCountEnterLevel >= item.continueWinCount)
            {
                // Example: counts 3, 5 and 8 with a streak of 6 give the item with 5; equal counts
                // keep the earlier item because the comparison is strict.
                if (stopItem == null || item.continueWinCount > stopItem.continueWinCount)
                {
                    stopItem = item;
                }
            }
        }
        return stopItem;
    }

    #endregion


    private void InitContinueWinStopType()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueWinStopTypeConfig.ToString()).dict;
        if (configDic != null)
        {
            // A root count other than one is only logged; loading continues with the first entry
            // the enumerator yields.
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig InitContinueWinStopType::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                while (itor.MoveNext())
                {
                    // Id 值是 dictionary 的key，对我们没用，我们真正需要的是下一层的dic
                    Dictionary<string, MTJSONObject> subDic = itor.Current.Value.dict;
                    // Each child adds its EnableBeginStep in enumeration order; a child without
                    // that key throws KeyNotFoundException.
                    continueWinStopType.Add(subDic["EnableBeginStep"].i);
                }
            }
        }
    }    

    private void InitContinueWinStopActivityItems()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueWinStopActivitiyConfig.ToString()).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig InitContinueWinStopActivityItems::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                // index counts children in enumeration order, so each item's index matches its
                // position in winStopItems.
                int index = 0;
                while (itor.MoveNext())
                {
                    // Id 值是 dictionary 的key，对我们没用，我们真正需要的是下一层的dic
                    Dictionary<string, MTJSONObject> subDic = itor.Current.Value.dict;
                    ContinueWinStopAcivityItem newItem = new ContinueWinStopAcivityItem(subDic, index);
                    winStopItems.Add(newItem);
                    index ++;
                }
            }
        }
    }

    /// <summary>
    /// 初始化：难度系统配置-停止未连对的连胜条件配置
    /// </summary>
    public void InitContinueWinStopUnpairedConfig()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueWinStopUnpairedConfig.ToString()).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig InitContinueWinStopUnpairedConfig::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                while (itor.MoveNext())
                {
                    string key = itor.Current.Key;
                    // Keys are matched by exact name and each known key overwrites its field with
                    // the child's Value integer; unknown keys are logged and skipped, and a key
                    // absent from the config leaves its field at its earlier value, 0 on a fresh
                    // instance.
                    if (key == "MinMove")
                    {
                        continueWinStopUnpairedMinMove = itor.Current.Value.dict["Value"].i;
                    }
                    else if (key == "MaxMove")
                    {
                        continueWinStopUnpairedMaxMove = itor.Current.Value.dict["Value"].i;
                    }
                    else if (key == "MaxDrop")
                    {
                        continueWinStopUnpairedMaxDrop = itor.Current.Value.dict["Value"].i;
                    }
                    else
                    {
                        MTDebug.LogError("LevelHardControlConfig InitContinueWinStopUnpairedConfig::Init: Key not support:" + key);
                    }
                }
            }
        }
    }

    #region Continue Fail

    #region Type
    /// <summary>
    /// 通过枚举类型获取连败类型
    /// </summary>
    /// <param name="type"></param>
    public int GetContinueFailType(DiffController.ContinueFailStopType type)
    {
        // Mirrors GetContinueWinType for fail types, keyed on the fail-stop cheat index, so a
        // win-stop cheat does not change these values.
        if (GameManager.Instance.IsCheat && LevelDiffControlCheatBox.GetFailStopIndex() > -1)
        {
            return LevelDiffControlCheatBox.forceBeginRound;
        }
        return continueFailType[(int)type];
    }
    #endregion

    #region Method
    /// <summary>
    /// 获取强制难度开关
    /// </summary>
    /// <returns></returns>
    public ContinueFailStopMethodItem GetCheatTypeToEasy()
    {
        if (GameManager.Instance.IsCheat)
        {
            int selectIndex = LevelDiffControlCheatBox.GetFailStopIndex();
            if (selectIndex > -1)
            {
                // The cheat index selects by position in the sorted failMethod list, not by the
                // item's stored index; as on the win side, the item is returned only from
                // forceBeginRound operations onward.
                if (selectIndex >= 0 && selectIndex < failMethod.Count)
                {
                    if (LevelController.Current.levelLog.OperateCount >= LevelDiffControlCheatBox.forceBeginRound)
                        return failMethod[selectIndex];
                }
            }
        }
        return null;
    }

    public ContinueFailStopMethodItem GetEnabledTypeToEasy()    
    {
        if (GameManager.Instance.IsCheat)
        {
            int selectIndex = LevelDiffControlCheatBox.GetFailStopIndex();
            if (selectIndex > -1)
            {
                // A chosen fail-stop cheat index suppresses the configured choice.
                return null;
            }
        }

        // The player's poor-experience fail count recorded on entering the level is the threshold
        // each item's continueFailCount must not exceed.
        int curControlFailCount = LevelController.diffCtrler.poorExperienceFailCountEnterLevel;
        int maxItemFailCount = -1;
        ContinueFailStopMethodItem stopItem = null;
        foreach (var item in failMethod)
        {
            // Since failMethod is sorted ascending, this ends on the last qualifying item; with
            // equal counts the later one wins because of >=. Example: counts 2, 4 and 6 with a
            // fail count of 5 give the item with 4; null if every count is above the player's.
            if (item.continueFailCount >= maxItemFailCount && curControlFailCount >= item.continueFailCount)
            {
                stopItem = item;
                maxItemFailCount = item.continueFailCount;
            }
        }
        return stopItem;
    }
    #endregion


    private void InitContinueFailStopType()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueFailStopTypeConfig.ToString()).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig ContinueFailTypeConfig::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                while (itor.MoveNext())
                {
                    // Id 值是 dictionary 的key，对我们没用，我们真正需要的是下一层的dic
                    Dictionary<string, MTJSONObject> subDic = itor.Current.Value.dict;
                    // Same pattern as the win types: one EnableBeginStep per child, in enumeration
                    // order, indexed later by the fail type enum.
                    continueFailType.Add(subDic["EnableBeginStep"].i);
                }
            }
        }
    }    

    private void InitContinueFailStopMethod()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueFailStopMethodConfig.ToString()).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig InitActivityItems::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                int index = 0;
                while (itor.MoveNext())
                {
                    // Id 值是 dictionary 的key，对我们没用，我们真正需要的是下一层的dic
                    Dictionary<string, MTJSONObject> subDic = itor.Current.Value.dict;
                    // index records the config position before the sort below reorders the list.
                    ContinueFailStopMethodItem newItem = new ContinueFailStopMethodItem(subDic, index);
                    failMethod.Add(newItem);
                    index++;
                }
            }
        }

        // Sorting ascending by continueFailCount is what lets GetEnabledTypeToEasy take the last
        // match; List.Sort is not stable, so items with equal counts may change order relative to
        // each other.
        failMethod.Sort(delegate(ContinueFailStopMethodItem x, ContinueFailStopMethodItem y)
        {
            return x.continueFailCount.CompareTo(y.continueFailCount);
        });
    }

    /// <summary>
    /// 初始化：难度系统配置-停止未连对的降难度条件配置
    /// </summary>
    public void InitContinueFailStopDropConfig()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueFailStopDropBombConfig.ToString()).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig InitContinueFailDropConfig::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                while (itor.MoveNext())
                {
                    string key = itor.Current.Key;
                    // Only MinMove and MaxMove are accepted here; any other key, MaxDrop included,
                    // is logged as unsupported.
                    if (key == "MinMove")
                    {
                        continueFailDropBombMinMove = itor.Current.Value.dict["Value"].i;
                    }
                    else if (key == "MaxMove")
                    {
                        continueFailDropBombMaxMove = itor.Current.Value.dict["Value"].i;
                    }
                    else
                    {
                        MTDebug.LogError("LevelHardControlConfig InitContinueFailDropConfig::Init: Key not support:" + key);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 初始化：难度系统配置-停止配对的降难度条件配置
    /// </summary>
    public void InitContinueFailStopPairedConfig()
    {
        Dictionary<string, MTJSONObject> configDic = GameConfig.Instance.GetConfig(LevelHardControlFileEnum.ContinueFailStopPairedConfig.ToString()).dict;
        if (configDic != null)
        {
            if (configDic.Count != 1)
                MTDebug.LogError("LevelHardControlConfig InitContinueFailPairedConfig::Init: Config should has only one object.");

            // 获取根节点
            var rootItor = configDic.GetEnumerator();
            rootItor.MoveNext();
            var root = rootItor.Current.Value.dict;
            if (root.Count > 0)
            {
                var itor = root.GetEnumerator();
                while (itor.MoveNext())
                {
                    string key = itor.Current.Key;
                    // Same key handling as the unpaired win config, filling the three paired fail
                    // thresholds.
                    if (key == "MinMove")
                    {
                        continueFailPairMinMove = itor.Current.Value.dict["Value"].i;
                    }
                    else if (key == "MaxMove")
                    {
                        continueFailPairMaxMove = itor.Current.Value.dict["Value"].i;
                    }
                    else if (key == "MaxDrop")
                    {
                        continueFailPairMaxDrop = itor.Current.Value.dict["Value"].i;
                    }
                    else
                    {
                        MTDebug.LogError("LevelHardControlConfig InitContinueFailPairedConfig::Init: Key not support:" + key);
                    }
                }
            }
        }
    }
    #endregion

    #endregion

    /// <summary>
    /// 处理停难度的自连胜配置文件,每次连胜都会清0的活动
    /// </summary>
    public class ContinueWinStopAcivityItem
    {
        /// <summary>
        /// Position in winStopItems, assigned at load time.
        /// </summary>
        public int index;
        public ActivityType activityType;
        public int continueWinCount;
        /// <summary>
        /// Public, so reading it directly skips the cheat override that checkRound applies.
        /// </summary>
        public int _checkRound;

        // 触发降难度的关卡完成度
        public float levelCompeletePercentage;

        // 触发降难度的棋盘层数百分比
        public float layerCountPercentage;

        public List<int> enableContinueWinStopType = new List<int>();

        /// <summary>
        /// Every key read here is required and a missing one throws KeyNotFoundException;
        /// ActivityType is parsed case-insensitively by Enum.Parse, which throws for a name outside
        /// the enum.
        /// </summary>
        public ContinueWinStopAcivityItem(Dictionary<string, MTJSONObject> jasonDic, int index)
        {
            this.index = index;
            string activityTypeStr = jasonDic["ActivityType"].s;
            this.continueWinCount = jasonDic["ContinueWinCount"].i;
            this._checkRound = jasonDic["CheckRound"].i;
            this.levelCompeletePercentage = jasonDic["LevelCompeletePercentage"].f;
            this.layerCountPercentage = jasonDic["LayerCountPercentage"].f;
            this.activityType = (ActivityType)Enum.Parse(typeof(ActivityType), activityTypeStr, true);
            List<MTJSONObject> list = jasonDic["EnableContinueWinType"].list;
            foreach (MTJSONObject obj in list)
            {
                enableContinueWinStopType.Add(obj.i);
            }
        }

        public int checkRound
        {
            get 
            {
                // In cheat mode with a win-stop index chosen, every item reports forceBeginRound
                // instead of its own configured round.
                if (GameManager.Instance.IsCheat && LevelDiffControlCheatBox.GetWinStopIndex() > -1)
                {
                    return LevelDiffControlCheatBox.forceBeginRound;
                }
                return _checkRound; 
            }     
        }

        public override string ToString()
        {
            string enableContinueWinStopTypeStr = string.Empty;
            // Type ids are concatenated without separators, so [1, 12] prints as 112.
            foreach (int item in enableContinueWinStopType)
            {
                enableContinueWinStopTypeStr += item.ToString();
            }
            return string.Format("[ContinueWinStopAcivityItem] (activityType:{0} continueWinCount:{1} checkRound:{2} levelCompeletePercentage:{3} layerCountPercentage{4} winType:{5})",
                                  activityType.ToString(), continueWinCount, checkRound, levelCompeletePercentage, layerCountPercentage, enableContinueWinStopTypeStr);
        }
    }

    /// <summary>
    /// 配自连对的降难度条件配置
    /// </summary>
    public class ContinueFailStopMethodItem
    {
        /// <summary>
        /// Config position before sorting, which may differ from the item's position in failMethod.
        /// </summary>
        public int index;
        public int continueFailCount;
        /// <summary>
        /// Private, unlike the win item's field, so every outside read goes through checkRound and
        /// its cheat override.
        /// </summary>
        private int _checkRound;

        // 触发降难度的关卡完成度
        public float levelCompeletePercentage;

        // 触发降难度的棋盘层数百分比
        public float layerCountPercentage;

        public List<int> enableContinueFailType = new List<int>();

        /// <summary>
        /// Same required keys as the win item except ActivityType, with EnableContinueFailType as
        /// the list; a missing key throws KeyNotFoundException.
        /// </summary>
        public ContinueFailStopMethodItem(Dictionary<string, MTJSONObject> jasonDic, int index)
        {
            this.index = index;
            this.continueFailCount = jasonDic["ContinueFailCount"].i;
            this._checkRound = jasonDic["CheckRound"].i;
            this.levelCompeletePercentage = jasonDic["LevelCompeletePercentage"].f;
            this.layerCountPercentage = jasonDic["LayerCountPercentage"].f;
            List<MTJSONObject> list = jasonDic["EnableContinueFailType"].list;
            foreach (MTJSONObject obj in list)
            {
                enableContinueFailType.Add(obj.i);
            }
        }

        public int checkRound
        {
            get 
            {
                // Keyed on the fail-stop cheat index only, so a win-stop cheat leaves this round
                // unchanged.
                if (GameManager.Instance.IsCheat && LevelDiffControlCheatBox.GetFailStopIndex() > -1)
                {
                    return LevelDiffControlCheatBox.forceBeginRound;
                }
                return _checkRound; 
            }
        }

        public override string ToString()
        {
            string enableContinueWinStopTypeStr = string.Empty;
            // As in the win item, ids are joined without separators.
            foreach (int item in enableContinueFailType)
            {
                enableContinueWinStopTypeStr += item.ToString();
            }
            return string.Format("[ContinueFailStopMethodItem] (failedCount:{0} checkRound:{1} levelCompeletePercentage:{2} layerCountPercentage{3} failType:{4})",
                                 continueFailCount, checkRound, levelCompeletePercentage, layerCountPercentage, enableContinueWinStopTypeStr);
        }
    }
}
