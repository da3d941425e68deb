/*
 * Runs a login activity of up to 14 daily rewards. OnStarted and CheckNoBlockMapSceneAutoShow
 * compute how many days are unlocked (mayGetCount). A qualifying level win claims the next day by
 * raising alreadyGetCount and setting isCanUpdateProgress. The map auto-show checks then open the
 * tutorial UI, the calendar, or a day cutscene the player has not yet seen. The start and close
 * cutscenes are chosen by map, by whether task T_IMEntranceEnterGate is finished and by whether
 * all days were claimed. Finishing any close cutscene opens the award list built in OnInited. The
 * map decoration object is created, shown or destroyed according to the activity period.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;

public class ChristmasLoginActivityController : ActivityController
{
    public const string LEVEL_START_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/CharstmasStartBox.prefab";
    public const string UI_LEVEL_CONGRADULATIONS = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLogincongratulation.prefab";
    public const string LEVEL_ADD_FIVE = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginAdd5.prefab";
    public const string PREOPEN_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginMain.prefab";
    public const string TIPS_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginMain.prefab";
    public const string LOGIN_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginCalendar.prefab";
    public const string ENTRY_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginEntry.prefab";
    /// <summary>
    /// Raised on pre-start, start and close, after a start cutscene while started, and on each
    /// non-blocking map check, so listeners can refresh.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "ChristmasLoginActivityController.StateChanged";
    public const string CHRISTMAS_MAP_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasMap.prefab";

    /// <summary>
    /// Number of daily rewards; it caps mayGetCount and selects the all-claimed close cutscenes and
    /// the calendar's all-done text.
    /// </summary>
    public const int MAX_GET_COUNT = 14;
    /// <summary>
    /// Passed as the third argument of the unlimited-energy award in OnInited.
    /// </summary>
    public const int ENEGY_TIME = 7200;

    /// <summary>
    /// Set when a start cutscene finishes while the period is Started;
    /// CheckActUIBlockMapSceneAutoShow uses it once to open the tutorial UI.
    /// </summary>
    private bool _isCanShowTutoUI = false;
    private ChristmasLoginActivityUserModel _userModel = new ChristmasLoginActivityUserModel();
    /// <summary>
    /// Fixed reward list filled in OnInited and given to the collect-awards view after any close
    /// cutscene.
    /// </summary>
    private List<SystemAwardItem> _awardsConf = new List<SystemAwardItem>();

    // --------- Public Method ---------
    public bool IsCanGetAward()
    {
        // True only when the period is started, the status is normal and fewer days are claimed
        // than unlocked; 3 claimed of 5 gives true, 5 of 5 gives false.
        if (_userModel == null)
        {
            return false;
        }
        if (GetPeriod() != ActivityPeriod.Started)
        {
            return false;
        }
        if (GetStatus() != ActivityStatus.Normal)
        {
            return false;
        }
        if (_userModel.alreadyGetCount >= _userModel.mayGetCount)
        {
            return false;
        }
        return true;
    }

    // 可领取的奖励是第几天的
    public int GetAwardDay()
    {
        if (!IsCanGetAward())
        {
            return -1; // Fail
        }

        // Days are 1-based, so with 3 days claimed the claimable reward is day 4.
        return _userModel.alreadyGetCount + 1;
    }

    public bool CanShow()
    {
        // Shown in the pre-start or started period, and only once the resources are ready.
        return ((GetPeriod() == ActivityPeriod.PreStarted || GetPeriod() == ActivityPeriod.Started)
               && QuabeRex.Singleton<ActivityManager>.Instance != null
               && IsResReady);
    }

    public ChristmasLoginItem GetXmasLoginConfigItemByDay(int dayValue)
    {
        // If no config entry matches the day, a new default item is returned instead of null, so
        // callers read its fields directly.
        ChristmasLoginItem configItem = new ChristmasLoginItem();
        for (int i = 0; i < ChristmasLoginConfig.Instance.configItems.Count; i++)
        {
            if (ChristmasLoginConfig.Instance.configItems[i].day == dayValue)
            {
                configItem = ChristmasLoginConfig.Instance.configItems[i];
                break;
            }
        }
        return configItem;
    }

    public string GetWillPlayCutScenePath(int dayValue)
    {
        string willPlayCutsceneName;
        // A house map uses houseCutscene. An island map uses the unlock or lock variant, depending
        // on whether T_IMEntranceEnterGate is finished. Any other map returns null, which callers
        // treat as nothing to play.
        if (GameManager.Instance.User.CurrentMap == MapType.House)
        {
            willPlayCutsceneName = GetXmasLoginConfigItemByDay(dayValue).houseCutscene;
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                willPlayCutsceneName = GetXmasLoginConfigItemByDay(dayValue).islandUnlockCutscene;
            }
            else
            {
                willPlayCutsceneName = GetXmasLoginConfigItemByDay(dayValue).islandLockCutscene;
            }
        }
        else
        {
            return null;
        }
        // The config holds only a cutscene name; the full asset path is built from the folder plus
        // the .prefab suffix.
        return "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/" + willPlayCutsceneName + ".prefab";
    }

    // 不存在共用的UI或者地图item
    public override bool ContainsMapEntry()
    {
        return false;
    }

    // --------- Override Method ---------
    protected override string[] GetDownloadResNames()
    {
        // Download list: the activity bundle, the entrance prefab bundle, then every bundle listed
        // for the IMEntrance room.
        List<string> downloadNameList = new List<string>();
        downloadNameList.Add("christmasloginactivity.ab");
        downloadNameList.Add("imentranceprefab.ab");
        string[] iMEntranceAbs = RoomAbInfo.roomAbs["IMEntrance"];

        for (int i = 0; i < iMEntranceAbs.Length; i++)
        {
            downloadNameList.Add(iMEntranceAbs[i]);
        }
        return downloadNameList.ToArray();
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.ChristmasLogin;
    }

    public override string GetActivityName()
    {
        return "圣诞登录活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        // Returns null; the entry is described by the GetEntryType and GetEntryPrefabPath
        // properties below.
        return null;
    }

    public override System.Type GetEntryType { get { return typeof(ChristmasLoginActivityEntry); } }

    public override ActivityEntryType GetActivityEntryType()
    {
        return ActivityEntryType.Normal;
    }

    public override string GetEntryPrefabPath { get { return ENTRY_UI_PREFAB; } }

    // 检查地图上的活动资源是否已经被加载
    protected override bool GetIsMapItemsReady()
    {
        // Ready once a ChristmasActivityMapController exists; UpdateMapItemsStatus tries to bring
        // that about by instantiating CHRISTMAS_MAP_PREFAB.
        return (ChristmasActivityMapController.Current != null);
    }

    // 获取开始剧情的prefab路径
    // 参数表示当前所在的是哪个地图
    protected override string GetStartCutscenePath(MapType mapType)
    {
        // Same map and task branching as GetWillPlayCutScenePath, but the paths come from the
        // common config.
        if (mapType == MapType.House)
        {
            return ChristmasLoginCommonConfig.Current.cutsceneBeginHouse;
        }
        else if (mapType == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                return ChristmasLoginCommonConfig.Current.cutsceneBeginIsland;
            }
            else
            {
                return ChristmasLoginCommonConfig.Current.cutsceneBeginIslandLock;
            }
        }
        else
        {
            return null;
        }
    }

    // 获取结束剧情的prefab路径
    // 参数表示当前所在的是哪个地图
    protected override string GetCloseCutscenePath(MapType mapType)
    {
        // Six endings: house, island with the gate task finished, or island without it, each
        // crossed with whether exactly MAX_GET_COUNT days were claimed. On an island with the gate
        // done, 14 claimed days gives cutsceneEndIslandUnlockAll and 13 gives
        // cutsceneEndIslandNoUnlockAll.
        if (mapType == MapType.House)
        {
            // 最后一天的登录奖励
            if (_userModel != null && _userModel.alreadyGetCount == MAX_GET_COUNT)
            {
                return ChristmasLoginCommonConfig.Current.cutsceneEndHouseUnlockAll;
            }
            return ChristmasLoginCommonConfig.Current.cutsceneEndHouseNoUnlockAll;
        }
        else if (mapType == MapType.Island)
        {
            // 岛屿入口已解锁
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                if (_userModel != null && _userModel.alreadyGetCount == MAX_GET_COUNT)
                {
                    return ChristmasLoginCommonConfig.Current.cutsceneEndIslandUnlockAll;
                }
                return ChristmasLoginCommonConfig.Current.cutsceneEndIslandNoUnlockAll;
            }
            else
            {
                if (_userModel != null && _userModel.alreadyGetCount == MAX_GET_COUNT)
                {
                    return ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandUnlockAll;
                }
				return ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandNoUnlockAll;
            }
        }
        else
        {
            return null;
        }
    }


    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        // Uses IsCanGetAwardsInLevel, the same test OnLevelWined applies before it advances
        // progress.
        return IsCanGetAwardsInLevel(levelStatus);
    }

    protected override void OnInited()
    {
        // Cleared first so that calling init again does not duplicate the awards.
        _awardsConf.Clear();
        
         _awardsConf.Add(new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME));
        _awardsConf.Add(new SystemAwardItem(SysteItemType.StartProp, StartPropType.Square, 1));
        _awardsConf.Add(new SystemAwardItem(SysteItemType.StartProp, StartPropType.ColorBomb, 1));
        _awardsConf.Add(new SystemAwardItem(SysteItemType.StartProp, StartPropType.Stripe, 1));

        foreach (SystemAwardItem rewardItem in _awardsConf)
        {
            // Each award is tagged so tracking credits it to this activity.
            rewardItem.trackSource = TrackGotSource.ChristmasLoginActivity;
        }
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Outside the main map, or while visiting, the decoration is hidden but kept.
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (ChristmasActivityMapController.Current != null)
            {
                ChristmasActivityMapController.Current.gameObject.SetActive(false);
            }
            return;
        }
        // Between start and close, until the close cutscene has finished, make sure the decoration
        // exists; DontDestroyOnLoad keeps it across scene loads.
        if (ActivityManager.IsStarted2Closed(GetPeriod()) && _userModel.isCloseCutsceneFinished != true)
        {
            if (ChristmasActivityMapController.Current == null)
            {
                GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(ChristmasLoginActivityController.CHRISTMAS_MAP_PREFAB);
                if (prefab != null)
                {
                    GameObject map = UnityEngine.Object.Instantiate(prefab);
                    map.name = "ChristmasMap";
                    UnityEngine.Object.DontDestroyOnLoad(map);
                }
                else
                {
                    MTDebug.LogError(ChristmasLoginActivityController.CHRISTMAS_MAP_PREFAB + " has downloaded but load failed!");
                }
            }
            if (ChristmasActivityMapController.Current != null)
            {
                // Made visible only after the opening cutscene has been triggered.
                ChristmasActivityMapController.Current.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
            }
        }
        else
        {
            if (ChristmasActivityMapController.Current != null)
            {
                // Outside that window the decoration is destroyed immediately rather than hidden.
                UnityEngine.Object.DestroyImmediate(ChristmasActivityMapController.Current.gameObject);
            }
        }
    }

    protected override void OnPreStarted()
    {
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    protected override void OnStarted()
    {
        // Stores the remaining time as the over-cutscene time in ChristmasOverModel, then
        // recomputes the unlocked days.
        GameManager.Instance.User.GetDataModel<ChristmasOverModel>().SetOverCutsceneTime((long)_userModel.timeLeft);
        _userModel.mayGetCount = GetAlreadyOpenDay();

        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        // Reset at level start; only a qualifying win in this level sets it again.
        _userModel.isCanUpdateProgress = false;
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // A win claims one day only if level awards apply and unlocked days remain. With 4 of 6
        // claimed, the count becomes 5, is copied into ChristmasOverModel and tracked, and the
        // flag makes the calendar pop up on the map.
        if (IsCanGetAwardsInLevel(levelStatus)
            && _userModel.alreadyGetCount < _userModel.mayGetCount)
        {
            _userModel.alreadyGetCount++;
            _userModel.isCanUpdateProgress = true;

            GameManager.Instance.User.GetDataModel<ChristmasOverModel>().SetProgress(_userModel.alreadyGetCount);

            Tracker.Instance.TrackChristmasDecoration(_userModel.alreadyGetCount.ToString(), _userModel.mayGetCount.ToString(), _userModel.timeLeft.ToString());
        }
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        // Refreshes mayGetCount each time the map runs this check, then notifies listeners.
        _userModel.mayGetCount = GetAlreadyOpenDay();
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        // 开启剧情后展示教学UI
        if (_isCanShowTutoUI
            && PopupPanelManager.Current != null)
        {
            _isCanShowTutoUI = false;
            PopupPanelManager.Current.ShowChristmasLoginActivityPreUI(false);
            return true;
        }

        // 进度更新后展示日历界面
        if (_userModel.isCanUpdateProgress
            && GameManager.Instance.IsActiveMainMapScene())
        {
            _userModel.isCanUpdateProgress = false;
            // true marks a forced popup, so the calendar disables its buttons and plays the stamp
            // animation for the new day.
            PopupPanelManager.Current.ShowChristmasLoginActivityMainUI(true);
            return true;
        }

        // 如果miss了剧情，补充一个
        if (CheckMissCutscene()
            && GameManager.Instance.IsActiveMainMapScene())
        {
            // Uses the last claimed day; with 5 claimed it plays day 5's cutscene and marks index
            // 4 as finished.
            string missedCutsceneName = GetWillPlayCutScenePath(_userModel.alreadyGetCount);
            if (string.IsNullOrEmpty(missedCutsceneName))
            {
                return false;
            }
            PlayCutscene(missedCutsceneName, CutsceneStartType.Event);
            _userModel.cutsceneFinishStateList[_userModel.alreadyGetCount - 1] = true;

            return true;
        }
        return false;
    }

    public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        // 结束剧情
        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        // 开始剧情
        if (CheckPlayStartCutscene() != null)
        {
            return true;
        }

        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // After any start cutscene, and only while started, the tutorial UI is armed for the next
        // map check.
        if (cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneBeginHouse
           || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneBeginIsland
           || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneBeginIslandLock)
        {
            if (GetPeriod() == ActivityPeriod.Started)
            {
                _isCanShowTutoUI = true;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }

        // Any of the six close cutscenes ends with the fixed award panel.
        if (cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndHouseUnlockAll
            || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndHouseNoUnlockAll
            || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndIslandUnlockAll
            || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndIslandNoUnlockAll
            || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandUnlockAll
            || cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandNoUnlockAll)
        {
            //show reward panel
            CollectAwardsView.CollectAwardsViewData viewData = new CollectAwardsView.CollectAwardsViewData(
                _awardsConf,
                RewardBoxSourceType.ChristmasLoginActivity,
                null,
                string.Empty,
                true,
                string.Empty,
                string.Empty,
                string.Empty,
				true);

            PopupPanelManager.Current.ShowCollectAwardsView(viewData);
        }
    }

    protected override bool GetIsCanClose()
    {
        // The activity can close once the remaining time is zero or below.
        return _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    // -------------- Private Method --------------
    // 获取当前已经开放的天数
    private int GetAlreadyOpenDay()
    {
        int diffDayCount;
        bool isCrossDay = false;
        // The day gap between lastRefreshTime and the configured open time comes back in
        // diffDayCount.
        isCrossDay = TimeManager.IsCrossDay(_userModel.lastRefreshTime, Singleton<ActivityManager>.Instance.GetConfigOpenTime(ActivityType.ChristmasLogin),3, out diffDayCount);

        if (isCrossDay == true)
        {
            // The opening day counts as day 1: a gap of 5 unlocks 6 days, and a gap of 20 is
            // capped at 14. No day crossing gives 1.
            int canOpenMapCount = diffDayCount + 1;
            return Math.Min(canOpenMapCount, MAX_GET_COUNT);
        }
        else
        {
            return 1;
        }
    }


    private bool CheckMissCutscene()
    {
        bool isMiss = false;

        // With nothing claimed no cutscene is owed; this check also keeps the index below from
        // being -1.
        if (_userModel.alreadyGetCount <= 0)
        {
            return false;
        }
        // 印章剧情播过了
        if (_userModel.cutsceneFinishStateList[_userModel.alreadyGetCount - 1])
        {
            isMiss = false;
        }
        else
        {
            isMiss = true;
        }

        return isMiss;
    }
}
