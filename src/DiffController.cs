/*
 * Supplies per-level random seeds and adjusts difficulty while a qualifying level is running.
 * OnLevelBegin takes snapshots of the user's max level and the persisted counters. Each round,
 * UpdateDiffControlRound refreshes the poor-experience state and then runs UpdateToHardDiff
 * followed by UpdateToEasyDiff. Those two pick a win-stop or fail-stop config item, latch drop
 * flags as the operation count reaches configured rounds, and run countdowns that open drops only
 * on some rounds. The drop code reports counts back through the count setters, which can close a
 * drop for the rest of the round. OnLevelWin, OnLevelFailed and Reset update the counters kept in
 * LevelDiffModel and clear the per-level state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 难度控制控制器，
/// 关卡刚开始时，进行初始化
/// 关卡运行中，在特殊时机，调用本类接口，以控制关卡难度
/// </summary>
public class DiffController
{
    /// <summary>
    /// Holds one entry per level. The first call for a level builds it from that call's diffConf,
    /// and later calls reuse it even if they pass a different diffConf. Reset does not clear this
    /// dictionary.
    /// </summary>
    private Dictionary<int, LevelDiffInfo> _lvDiffInfos = new Dictionary<int, LevelDiffInfo>();//以关卡为key，经过频控的种子，放在字典内

    private int _userMaxLevelEnterLevel;//用户进入 过关时的最大关卡
    public int continueWinCountEnterLevel;//用户进入过关时的连赢次数


    /// <summary>
    /// Any value of 0 or above makes GetLevelSeed return it directly and skip all per-level seed
    /// logic. The default -1 leaves normal seeding on.
    /// </summary>
    public int debugSeed = -1;

    /// <summary>
    /// 关卡运行中时，使用此接口，获取某关卡的随机种子
    /// </summary>
    /// <param name="level">关卡数</param>
    /// <param name="diffFactor">难度系数</param>
    /// <param name="diffConf">关卡的难度种子配置</param>
    public int GetLevelSeed(int level, int diffFactor, string diffConf)
    {
        if (debugSeed > -1)
        {
            return debugSeed;
        }

        if (!_lvDiffInfos.ContainsKey(level))
        {
            _lvDiffInfos.Add(level, new LevelDiffInfo(diffConf));
        }

        // The segment is updated on every call, so the returned seed can change between calls for
        // the same level as diffFactor changes.
        _lvDiffInfos[level].UpdateCurrSegment(diffFactor);
        return _lvDiffInfos[level].currSeed;
    }

    /// <summary>
    /// 服务器开关
    /// </summary>
    public bool serverOn
    {
        get
        {
            // Read live from the user data model on each access. Every enable getter and
            // IsWinStopOn/IsFailStopOn AND their result with this, so turning it off hides the
            // flags without clearing the internal state.
            return QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<LevelDiffModel>().hardControlServerOpen;
        }
    }

    /// <summary>
    /// Gate checked by every entry point. It is true for main or bonus levels, and for other levels
    /// only when cheat mode and the cheat box's test-level switch are both on. A null level status
    /// gives false.
    /// </summary>
    private bool LevelStatueSatisfied()
    {
        if (QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus == null)
            return false;
        return QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel() || (QuabeRex.Singleton<GameManager>.Instance.IsCheat && LevelDiffControlCheatBox.openInTestLevel && QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus.IsOtherLevel());
    }

    public void OnLevelBegin()
    {
        // Taken before the gate, so every unlock-level comparison later in the level uses the max
        // level as it was on entry.
        _userMaxLevelEnterLevel = QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel;
        if (!LevelStatueSatisfied())
            return;

        // The persisted streak is zeroed on entry and is only written back by a qualifying win.
        // For example, entering with 3 wins and winning without props stores 4; failing or
        // quitting leaves 0.
        poorExperienceFailCountEnterLevel = poorExperienceFailCount;
        if (_userMaxLevelEnterLevel >= LevelSetConfig.Current.ContinueWinStopUnlockLevel && LevelDiffControlConfig.current.HasAnyActivitySatisified())
        {
            continueWinCountEnterLevel = continueWinCount;
            continueWinCount = 0;

        }
    }
    public  void OnLevelFailed()
    {
        if (!LevelStatueSatisfied())
            return;
        // The poor-experience state is re-evaluated at the moment of failure, so a fail can still
        // change the persisted poor-experience count.
        if (_userMaxLevelEnterLevel >= LevelSetConfig.Current.ContinueFailedStopUnlockLevel)
        {
            LevelController.Current.levelLog.UpdateObstacleInformation();
            TryUpdatePoorExperienceMidLevel();
        }

    }

    /// <summary>
    /// Poor experience means 10 or more obstacle layers remain, or more than 5 targets remain and
    /// they are over 10% of the total. For example, 6 targets left at 12% gives true, while 6
    /// targets left at 8% gives false.
    /// </summary>
    private bool IsPoorExperience()
    {
        LevelController.Current.levelLog.UpdateObstacleInformation();
        if (LevelController.Current.levelLog.levelEndRemainObstacleLayers >= 10)
        {
            return true;
        }
        int remainTargeCount = LevelController.Current.level.GetRemainTargetsAll();
        float targetRemainPercentage = LevelController.Current.level.GetRemainPercentageTargetsAll();
        if (remainTargeCount > 5 && targetRemainPercentage > 0.1f)
        {
            return true;
        }
        return false;
    }

    public void OnLevelWin()
    {
        if (!LevelStatueSatisfied())
            return;

        // The streak only grows past the unlock level, while some activity is satisfied, and when
        // no prop was used. It increments from the entry snapshot rather than from the zeroed
        // stored value.
        if (_userMaxLevelEnterLevel >= LevelSetConfig.Current.ContinueWinStopUnlockLevel && LevelDiffControlConfig.current.HasAnyActivitySatisified() && !UsedProp())
        {
            continueWinCountEnterLevel += 1;
            continueWinCount = continueWinCountEnterLevel;
        }
        // Any win clears the fail tracking: the tracking value becomes -1 and both the entry
        // snapshot and the persisted poor-experience count return to 0.
        continueFailCountForTrack = -1;
        poorExperienceFailCountEnterLevel = 0;
        poorExperienceFailCount = 0;
    }
    /// <summary>
    /// Per-round driver. The obstacle refresh comes first so that the poor-experience check and the
    /// easy-mode layer percentage use current data. The hard side is evaluated before the easy
    /// side.
    /// </summary>
    public void UpdateDiffControlRound()
    {
        if (!LevelStatueSatisfied())
            return;

        LevelController.Current.levelLog.UpdateObstacleInformation();
        if (_userMaxLevelEnterLevel >= LevelSetConfig.Current.ContinueFailedStopUnlockLevel)
        {
            TryUpdatePoorExperienceMidLevel();
        }
        UpdateToHardDiff();
        UpdateToEasyDiff();
    }
    /// <summary>
    /// Clears only per-level state. _lvDiffInfos, debugSeed and the counters persisted in
    /// LevelDiffModel are left as they are.
    /// </summary>
    public void Reset()
    {

        continueWinCountEnterLevel = 0;
        #region ContinueWinStop
        _unpairedDropEnableRemainsRound = 0;
        _unpairedDropEnableThisRound = false;
        _unpairedDropCountThisRound = 0;
        _enableWinStopBlockDropBomb = false;
        _enableWinStopFlatDrop = false;
        _enableWinStopDropUnpair = false;
        _continueWinStopItem = null;
        #endregion
        #region Continue Faile stop
        _pairedDropEnableRemainsRound = 0;
        _pairedDropEnableThisRound = false;
        _pairedDropCountThisRound = 0;
        poorExperienceInMidLevelLastStatues = false;

        _enableFailStopDropTilt = false;
        _enableFailStopDropBomb = false;
        _enableFailStopDropPaired = false;

        _continueFailStopItem = null;

        generatedBombLastRound = false;

        _bombDropEnableThisRound = false;
        _bombDropThisRoundDisableCuzCountEnough = false;
        _bombDropEnableRemainsRound = 0;
        _bombDropCountThisRound = 0;

        continueFailCountForTrack = 0;
        poorExperienceFailCountEnterLevel = 0;
        #endregion
        _userMaxLevelEnterLevel = 0;
    }

    #region ContinueWinStopData

    /// <summary>
    /// 用户的连赢次数，保存在用户数据中
    /// </summary>
    public static int continueWinCount {
        // Static, but it reads and writes the current user's data model, so the value follows
        // whichever user the GameManager holds.
        set {
            QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<LevelDiffModel>().continueWinCount = value;
        }
        get {
            return QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<LevelDiffModel>().continueWinCount;
        }
    }
    /// <summary>
    /// Any one of these counts as prop use: add-five-time, Spoon, a start prop, Broom or Glove. A
    /// win with any of them does not extend the streak.
    /// </summary>
    private bool UsedProp()
    {
        return LevelController.Current.levelLog.addFiveTime > 0 || LevelController.Current.levelLog.HasUsedCertainProp(PropsType.Spoon) ||
            LevelController.Current.levelLog.HasUsedStartProp() || LevelController.Current.levelLog.HasUsedCertainProp(PropsType.Broom) || LevelController.Current.levelLog.HasUsedCertainProp(PropsType.Glove);
    }
    /// <summary>
    /// 根据关卡，是否使用道具对连赢次数进行调整
    /// </summary>
    public int continueWinCountForTrack
    {
        get
        {
            // Returns -1 when no activity is satisfied, 0 when a prop was used, and otherwise the
            // streak snapshot taken on entry.
            if (!LevelDiffControlConfig.current.HasAnyActivitySatisified())
                return -1;
            if (UsedProp())
            {
                return 0;
            }
            else
            {
                return continueWinCountEnterLevel;
            }
        }
    }
    /// <summary>
    /// The values are cast to int (0, 1, 2) and looked up in the item's enableContinueWinStopType
    /// list, so reordering them changes which config entries match.
    /// </summary>
    public enum ContinueWinStopType
    {
        DropBlockBomb,
        DropFlatDrop,
        DropUnpaired
    }

    /// <summary>
    /// 对于需要进行条件判定的方块，都有一个根据剩余回合计数器，
    /// 在要第几回合使用
    /// </summary>
    private int _unpairedDropEnableRemainsRound;

    /// <summary>
    /// 未配对掉落距下次使能的剩余回合数
    /// </summary>
    public int unpairedDropEnableRemainsRound
    {
        get {
            return _unpairedDropEnableRemainsRound;
        }
    }
    /// <summary>
    /// 本回合是否能使用未配对掉落，
    /// 调用未配对掉落使能时，会设置一次，
    /// 用户掉落未配对方块后，又会设置一次
    /// </summary>
    private bool _unpairedDropEnableThisRound;
    public bool unpairedDropEnableThisRound
    {
        get {
            return _unpairedDropEnableThisRound;
        }
    }

    private int _unpairedDropCountThisRound;
    /// <summary>
    /// 本回合未配对方块掉落的总数，每回合重新开始计数，
    /// 如果超过配置的最大掉落数，则本回合不出此方块
    /// </summary>
    public int unpairedDropCountThisRound
    {
        get {
            return _unpairedDropCountThisRound;
        }
        set {
            _unpairedDropCountThisRound = value;
            // The cap is strict and only applies while unpaired drops are enabled. With a max of
            // 3, setting the count to 4 turns unpaired drops off for the rest of the round.
            if (_enableWinStopDropUnpair && _unpairedDropCountThisRound > LevelDiffControlConfig.current.continueWinStopUnpairedMaxDrop)
            {
                _unpairedDropEnableThisRound = false;
            }
        }
        
    }
    private bool _enableWinStopBlockDropBomb;
    public bool enableWinStopBlockDropBomb
    {
        get {
            return _enableWinStopBlockDropBomb && serverOn;
        }

    }
    private bool _enableWinStopFlatDrop;
    public bool enableWinStopFlatDrop
    {
        get {
            return _enableWinStopFlatDrop && serverOn;
        }

    }
    private bool _enableWinStopDropUnpair;

    public bool enableWinStopDropUnpair
    {
        get {
            // All three must be true: the latched level flag, the per-round countdown window, and
            // the server switch.
            return _enableWinStopDropUnpair && _unpairedDropEnableThisRound && serverOn;
        }

    }

    /// <summary>
    /// True once a win-stop item has been chosen for this level, which only Reset clears, and while
    /// the server switch is on.
    /// </summary>
    public bool IsWinStopOn()
    {
        return _continueWinStopItem != null && serverOn;
    }

    private LevelDiffControlConfig.ContinueWinStopAcivityItem _continueWinStopItem;
    public int WinStopEnabledConfigIndex()
    {
        if (_continueWinStopItem == null)
        {
            return 0;
        }
        // Returns 0 when no item is chosen; otherwise a non-negative index maps to 1 to 3. For
        // example, index 4 gives 4 % 3 + 1 = 2.
        return _continueWinStopItem.index % 3 + 1;
    }
    /// <summary>
    /// Meant to run once per round. It returns early before the unlock level or outside qualifying
    /// levels, leaving any flags already set unchanged.
    /// </summary>
    public void UpdateToHardDiff()
    {

        if (_userMaxLevelEnterLevel < LevelSetConfig.Current.ContinueWinStopUnlockLevel)
            return;
        if (!LevelStatueSatisfied())
            return;
        // Every round starts with unpaired drops off. The branch below turns them back on only in
        // the round where the counter runs out.
        _unpairedDropEnableThisRound = false;//新回合开始时，应该是不能进行未配对的，直到突破难度变化计数器进行设置

        // A cheat-selected item takes precedence. Once an item is chosen it stays for the rest of
        // the level, because nothing here sets it back to null except Reset.
        if (_continueWinStopItem == null)
        {
            _continueWinStopItem = LevelDiffControlConfig.current.GetCheatTypeToHard();
        }
        if(_continueWinStopItem == null)
        {
            LevelDiffControlConfig.ContinueWinStopAcivityItem item = LevelDiffControlConfig.current.GetEnabledTypeToHard();
            if (item == null)
                return;
            // Here the operation count is compared to checkRound as is. The easy side compares
            // OperateCount + 1.
            if (LevelController.Current.levelLog.OperateCount >= item.checkRound)
            {
                // The item is adopted when completion is at or above the configured percentage, or
                // when the remaining-layer percentage is below its threshold.
                if (LevelController.Current.level.GetTargetCompletePercentageAll() >= item.levelCompeletePercentage ||
                    LevelController.Current.levelLog.PercentageRemainObstacleLayers < item.layerCountPercentage)
                {
                    _continueWinStopItem = item;
                }
            }
        }
        if (_continueWinStopItem == null)
            return;

        // Each flag latches once true and is not re-checked afterward. The + 1 turns it on one
        // round early: with a configured round of 5, it becomes true when OperateCount is 4.
        if (!_enableWinStopBlockDropBomb && _continueWinStopItem.enableContinueWinStopType.Contains((int)ContinueWinStopType.DropBlockBomb))
        {
            _enableWinStopBlockDropBomb = LevelController.Current.levelLog.OperateCount + 1 >= LevelDiffControlConfig.current.GetContinueWinType(ContinueWinStopType.DropBlockBomb);
        }
        if (!_enableWinStopFlatDrop && _continueWinStopItem.enableContinueWinStopType.Contains((int)ContinueWinStopType.DropFlatDrop))
        {
            _enableWinStopFlatDrop = LevelController.Current.levelLog.OperateCount + 1 >= LevelDiffControlConfig.current.GetContinueWinType(ContinueWinStopType.DropFlatDrop);
        }

        if (!_enableWinStopDropUnpair && _continueWinStopItem.enableContinueWinStopType.Contains((int)ContinueWinStopType.DropUnpaired))
        {
            _enableWinStopDropUnpair = LevelController.Current.levelLog.OperateCount + 1 >= LevelDiffControlConfig.current.GetContinueWinType(ContinueWinStopType.DropUnpaired);
        }

        // The countdown starts at 0, so the first decrement reaches -1 and opens the window
        // immediately. It then reloads with Random.Range(min, max + 1), whose int upper bound is
        // exclusive, so min 2 and max 4 gives 2 to 4 rounds.
        if (_enableWinStopDropUnpair)
        {
            _unpairedDropEnableThisRound = false;
            _unpairedDropEnableRemainsRound--;
            if (_unpairedDropEnableRemainsRound <= 0)
            {//新一轮设置管理变量
                _unpairedDropEnableThisRound = true;
                _unpairedDropEnableRemainsRound = UnityEngine.Random.Range(LevelDiffControlConfig.current.continueWinStopUnpairedMinMove, LevelDiffControlConfig.current.continueWinStopUnpairedMaxMove + 1);
            }
        }

        // Clears this round's unpaired drop count so the cap in the setter applies per round.
        _unpairedDropCountThisRound = 0;
    }

	#endregion
	#region ContinueFaiStopData

    /// <summary>
    /// 用户体验差的失败次数，保存在用户数据中
    /// </summary>
    public static int poorExperienceFailCount
    {
        set
        {
            QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<LevelDiffModel>().poorExperienceFailCount = value;
        }
        get
        {
            return QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<LevelDiffModel>().poorExperienceFailCount;
        }
    }

    /// <summary>
    /// 进入关卡时的体验差失败次数
    /// </summary>
    public int poorExperienceFailCountEnterLevel;

    /// <summary>
    /// 用于统计的连败次数
    /// </summary>
    public int continueFailCountForTrack;


    /// <summary>
    /// 关卡中上一次是否为体验差，用于体验差次数的增减
    /// </summary>
    private bool poorExperienceInMidLevelLastStatues;

    /// <summary>
    /// tile使能，说明此回合可以掉落tile
    /// </summary>
    private bool _enableFailStopDropTilt;
    /// <summary>
    /// 炸弹掉落使能，否则生成方块不掉落炸弹
    /// </summary>
    private bool _enableFailStopDropBomb;
    /// <summary>
    /// 配对掉落使能
    /// </summary>
    private bool _enableFailStopDropPaired;

    /// <summary>
    /// 对于需要进行条件判定的方块，都有一个根据剩余回合计数器，
    /// 在要第几回合使用
    /// </summary>
    private int _pairedDropEnableRemainsRound;
    /// <summary>
    /// 配对掉落距下次使能的剩余回合数
    /// </summary>
    public int pairedDropEnableRemainsRound
    {
        get {
            return _pairedDropEnableRemainsRound;
        }
    }

    /// <summary>
    /// 本回合是否能使用配对掉落，
    /// 每回合更新时设置一次，
    /// 掉落数量超过上限后会关闭
    /// </summary>
    private bool _pairedDropEnableThisRound;

    public bool pairedDropEnableThisRound
    {
        get {
            return _pairedDropEnableThisRound;
        }
        set {
            _pairedDropEnableThisRound = value;
        }
    }

    /// <summary>
    /// 本回合配对方块掉落的总数，每回合清0，
    /// 超过配置的最大掉落数后，本回合不出此方块
    /// </summary>
    private int _pairedDropCountThisRound;

    public int pairedDropCountThisRound
    {
        get {
            return _pairedDropCountThisRound;
        }
        set {
            _pairedDropCountThisRound = value;
            // Strict cap that is only checked while paired drops are enabled. Exceeding
            // continueFailPairMaxDrop closes paired drops until the next countdown window.
            if (enableFailStopDropPaired && _pairedDropCountThisRound > LevelDiffControlConfig.current.continueFailPairMaxDrop)
            {
                _pairedDropEnableThisRound = false;
            }
        }
    }
    /// <summary>
    /// 上轮是否生成炸弹，用于炸弹判定回合压缩
    /// </summary>
    public bool generatedBombLastRound;

    /// <summary>
    /// 对于需要进行条件判定的方块，都有一个根据剩余回合计数器，
    /// 在要第几回合使用
    /// </summary>
    private int _bombDropEnableRemainsRound;

    /// <summary>
    /// 炸弹掉落距下次使能的剩余回合数
    /// </summary>
    public int bombDropEnableRemainsRound
    {
        get {
            return _bombDropEnableRemainsRound;
        }
    }

    /// <summary>
    /// 本回合是否能使用炸弹掉落，
    /// 每回合更新时设置一次，
    /// 掉落数量达到5个后会关闭
    /// </summary>
    private bool _bombDropEnableThisRound;
    public bool bombDropEnableThisRound
    {
        get {
            return _bombDropEnableThisRound;
        }
        set {
            _bombDropEnableThisRound = value;
        }
    }

    /// <summary>
    /// 本回合炸弹掉落使能因掉落数量足够而关闭
    /// </summary>
    private bool _bombDropThisRoundDisableCuzCountEnough;

    /// <summary>
    /// 本回合炸弹掉落的总数，每回合清0，
    /// 如果已经掉落5个，则本回合不出此方块
    /// </summary>
    private int _bombDropCountThisRound;

    public int bombDropCountThisRound
    {
        get {
            return _bombDropCountThisRound;
        }
        set {
            _bombDropCountThisRound = value;
            // Applies only when bombs are the active fail-stop drop and paired drops are not
            // enabled. Reaching 5 closes bombs for this round and marks the cause so the next
            // round can reopen them.
            if (_bombDropEnableThisRound && !enableFailStopDropPaired && enableFailStopDropBomb && _bombDropCountThisRound >= 5)
            {
                _bombDropThisRoundDisableCuzCountEnough = true;
                _bombDropEnableThisRound = false;
            }
        }
    }

    #region Fail Stop
    public bool enableFailStopDropTilt
    {
        get {
            return _enableFailStopDropTilt && serverOn;
        }

    }
    public bool enableFailStopDropBomb
    {
        get {
            return _enableFailStopDropBomb && serverOn && _bombDropEnableThisRound;
        }

    }
    public bool enableFailStopDropPaired
    {
        get {
            return _enableFailStopDropPaired && serverOn && _pairedDropEnableThisRound;
        }

    }
    #endregion

    public enum ContinueFailStopType
    {
        DropTile,
        DropBomb,
        DropPaired
    }

    /// <summary>
    /// True once a fail-stop item has been chosen for this level, and while the server switch is
    /// on.
    /// </summary>
    public bool IsFailStopOn()
    {
        return _continueFailStopItem != null && serverOn;
    }
    private LevelDiffControlConfig.ContinueFailStopMethodItem _continueFailStopItem;

    public int FailStopEnabledConfigIndex()
    {
        if (_continueFailStopItem == null)
        {
            return 0;
        }
        // Returns 0 when no item is chosen, otherwise the item index plus 1.
        return _continueFailStopItem.index + 1;
    }
    /// <summary>
    /// Changes the persisted count only when the state flips. Entering the poor state adds 1 and
    /// leaving it subtracts 1, so a level that is poor at round 8 and recovers at round 12 nets 0.
    /// An initStepContainBoardAddStepEle value of 0 or too few operations counts as not poor.
    /// </summary>
    private void TryUpdatePoorExperienceMidLevel()
    {
        bool poorExperienceInMidLevelStatues = false;
        if (LevelController.Current.levelLog.initStepContainBoardAddStepEle != 0 &&
            LevelController.Current.levelLog.OperateCount >= LevelController.Current.levelLog.usedStepForPoorExperience &&
            IsPoorExperience())
        {
            poorExperienceInMidLevelStatues = true;
        }
        if (poorExperienceInMidLevelStatues != poorExperienceInMidLevelLastStatues)
        {
            poorExperienceInMidLevelLastStatues = poorExperienceInMidLevelStatues;
            if (poorExperienceInMidLevelStatues)
            {
                poorExperienceFailCount++;
                continueFailCountForTrack = poorExperienceFailCount;
            }
            else
            {
                poorExperienceFailCount--;
                continueFailCountForTrack = 0;
            }
        }
    }
    /// <summary>
    /// Mirrors UpdateToHardDiff for the fail side, with its own unlock level. Unlike the hard side,
    /// it does not reset the per-round enable flag before the early returns.
    /// </summary>
    public void UpdateToEasyDiff()
    {
        if (_userMaxLevelEnterLevel < LevelSetConfig.Current.ContinueFailedStopUnlockLevel)
            return;
        if (!LevelStatueSatisfied())
            return;


        if (_continueFailStopItem == null)
        {
            _continueFailStopItem = LevelDiffControlConfig.current.GetCheatTypeToEasy();
        }
        if (_continueFailStopItem == null)
        {
            LevelDiffControlConfig.ContinueFailStopMethodItem item = LevelDiffControlConfig.current.GetEnabledTypeToEasy();
            if (item == null)
                return;
            // Uses OperateCount + 1, so a checkRound of 6 is reached when OperateCount is 5.
            if (LevelController.Current.levelLog.OperateCount +1 >= item.checkRound)
            {
                // The item is adopted when completion is below the configured percentage, or when
                // the remaining-layer percentage is at or above its threshold.
                if (LevelController.Current.level.GetTargetCompletePercentageAll() < item.levelCompeletePercentage ||
                    LevelController.Current.levelLog.PercentageRemainObstacleLayers >= item.layerCountPercentage)
                {
                    _continueFailStopItem = item;
                }
            }
        }
        if (_continueFailStopItem == null)
            return;

        if (!_enableFailStopDropTilt && _continueFailStopItem.enableContinueFailType.Contains((int)ContinueFailStopType.DropTile))
        {
            _enableFailStopDropTilt = LevelController.Current.levelLog.OperateCount + 1 >= LevelDiffControlConfig.current.GetContinueFailType(ContinueFailStopType.DropTile);
        }
        if (!_enableFailStopDropBomb && _continueFailStopItem.enableContinueFailType.Contains((int)ContinueFailStopType.DropBomb))
        {
            _enableFailStopDropBomb = LevelController.Current.levelLog.OperateCount + 1 >= LevelDiffControlConfig.current.GetContinueFailType(ContinueFailStopType.DropBomb);
        }

        if (!_enableFailStopDropPaired && _continueFailStopItem.enableContinueFailType.Contains((int)ContinueFailStopType.DropPaired))
        {
            _enableFailStopDropPaired = LevelController.Current.levelLog.OperateCount + 1 >= LevelDiffControlConfig.current.GetContinueFailType(ContinueFailStopType.DropPaired);
        }

        // Paired drops take priority. While they are enabled, the bomb countdown and the bomb
        // window are not updated at all.
        if (_enableFailStopDropPaired)
        {
            _pairedDropEnableThisRound = false;
            _pairedDropEnableRemainsRound--;
            if (_pairedDropEnableRemainsRound <= 0)
            {//新一轮设置管理变量
                _pairedDropEnableThisRound = true;
                _pairedDropEnableRemainsRound = UnityEngine.Random.Range(LevelDiffControlConfig.current.continueFailPairMinMove, LevelDiffControlConfig.current.continueFailPairMaxMove + 1);
            }
        }
        else if (_enableFailStopDropBomb)
        {
            _bombDropEnableThisRound = false;
            // If bombs were closed last round for hitting the cap of 5 and no bomb was generated
            // last round, they reopen at once without using the countdown.
            if (_bombDropThisRoundDisableCuzCountEnough && !generatedBombLastRound)
            {
                _bombDropEnableThisRound = true;
            }
            else
            {
                _bombDropEnableRemainsRound--;
                // Same countdown scheme as paired drops: it fires immediately on the first round
                // and then reloads with an inclusive random range between the configured min and
                // max.
                if (_bombDropEnableRemainsRound <= 0)
                {//新一轮设置管理变量
                    _bombDropEnableThisRound = true;
                    _bombDropEnableRemainsRound = UnityEngine.Random.Range(LevelDiffControlConfig.current.continueFailDropBombMinMove, LevelDiffControlConfig.current.continueFailDropBombMaxMove + 1);
                }
            }
        }
        // These per-round values are cleared after the enable decisions because the reopen check
        // above reads them from the previous round. The drop code then sets them again during the
        // new round.
        _bombDropThisRoundDisableCuzCountEnough = false;

        _pairedDropCountThisRound = 0;
        _bombDropCountThisRound = 0;
        generatedBombLastRound = false;
    }

    #endregion
}
