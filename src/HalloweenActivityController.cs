/*
 * Runs a four-period Halloween event with its own map, levels that cost energy, and per-period
 * reward boxes, on top of the shared ActivityController lifecycle. Level callbacks save the win
 * count, total wins and energy before each attempt, charge one energy up front, and then restore
 * or keep those values depending on the result. _lastLevelRes carries that result into the next
 * map load, where the map UI, result cutscenes and gift view are chosen. When the final level of a
 * period is won, the period's awards are granted at once and kept in _awardsCache until the gift
 * view closes and the period advances. Refresh counts down energy recovery and the leave timer,
 * and sets a daily flag that opens the main UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using QuabeRex;

/// <summary>
/// Concrete controller for the Halloween event; the base class calls these overrides during map
/// loading, level play, refresh ticks and closing.
/// </summary>
public class HalloweenActivityController : ActivityController
{
	/// <summary>
	/// Period indexes run from 0 to PERIOD_AMOUNT - 1; code elsewhere in this class treats period 3
	/// as the last one.
	/// </summary>
	public const int PERIOD_AMOUNT = 4;
    /// <summary>
    /// Energy is refilled to this value after recovery. A win does not change energy, so only a
    /// loss or running out lowers it.
    /// </summary>
    public const int MAX_ENERGY_COUNT = 3;

    public const string CHANCE_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_BuyCandies.prefab";
    public const string PRE_INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreEventInfoPopup.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenInfoPopup.prefab";
	public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenIntroPopup.prefab";
    public const string STATUS_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenAwardBox.prefab";
    public const string MAP_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/MapUIHalloween_Normal.prefab";
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenEventEntry.prefab";
    public const string ENERGY_PROP_VIEW_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenCandyInfo.prefab";
    /// <summary>
    /// {0} is filled with period + 1, so each period opens its own box prefab.
    /// </summary>
    public const string TREASURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/pumpkinbox{0}.prefab";
    public const string LEVEL_START = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreLevelPopup.prefab";
    public const string OBSTACLE_INTRODUCE_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenObstacleIntroductionsPopup.prefab";
    public const string LEVEL_TARGET_PREVIEW = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenLevelRequirePreview.prefab";
    public const string PROMPT_QUIT_LEVEL_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_AttemptsLostPopup.prefab";
    public const string LEVEL_ADD_FIVE = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_Add5.prefab";

    /// <summary>
    /// Event names that OnInited subscribes to and OnClosed unsubscribes from, so entering and
    /// leaving the map can be triggered through EventManager.
    /// </summary>
    public const string ENTERY_ACTIVITY_MAP = "EnteryHalloweenActivityMap";
    public const string LEAVE_ACTIVITY_MAP = "LeaveHalloweenActivityMap";

    /// <summary>
    /// Binding key for energy count, next to the one that Refresh uses to publish seconds left
    /// until recovery.
    /// </summary>
    public const string ENERGY_COUNT_PROP_KEY = "HalloweenActivity.energyCount";
    public const string ENERGY_RECOVER_SEC_PROP_KEY = "HalloweenActivity.energyRrecoverSec";

    private const string _CUTSCENE_START_ACTIVITY_MAP = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_Intro.prefab";

    private const string _CUTSCENE_CLOSE_HOUSE = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_End.prefab";
    private const string _CUTSCENE_CLOSE_ISLAND = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_End_Island.prefab";

    /// <summary>
    /// {0} is period + 1. {1} is either the win count reached or the word "Complete" for the
    /// end-of-period cutscene.
    /// </summary>
    private const string _CUTSCENE_LEVEL_COMPLETE_TEMPLETE = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_Stage{0}_{1}.prefab";
    /// <summary>
    /// Persisted progress: period, winCount, totalWinCount, energyLeft, recovery start time and
    /// cutscene flags.
    /// </summary>
    private HalloweenActivityUserModel _userModel = new HalloweenActivityUserModel();

    /// <summary>
    /// Delay entries added to the gold and energy property views when awards are granted. The gift
    /// view receives them, and ClearDelayInfos removes them.
    /// </summary>
    private PropertyViewDelayInfo<int> _currGoldDelayInfo;
    private PropertyViewDelayInfo<EnergyStruct> _currEnergyDelayInfo;
    /// <summary>
    /// Awards for a finished period. They stay non-null from granting until the gift view closes;
    /// this both triggers the gift view and stops GetIsCanClose.
    /// </summary>
    private List<SystemAwardItem> _awardsCache;
    /// <summary>
    /// True once the cached awards have been granted. This stops SendAwards from granting them
    /// twice and lets CheckShowOpenGiftView show the box.
    /// </summary>
    private bool _hasGotAwardsCache;
    private const string _CUTSCENE_STAGE_FAIL_TEMPLETE = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_Fail{0}.prefab";
    /// <summary>
    /// Makes the level-result cutscene check run at most once per Halloween map load. It is reset
    /// in OnReadyToShowMapScene.
    /// </summary>
    private bool _isCheckedLevelResCutscene;

    /// <summary>
    /// Snapshots taken in OnLevelStarted before energy is charged; -1 means no level is in
    /// progress. Win and leave handlers rebuild the model from them.
    /// </summary>
    private int _winCountBeforeLevel = -1;
    private int _totalWinCountBeforeLevel = -1;
    private int _energyLeftBeforeLevel = -1;

    /// <summary>
    /// Result of the last Halloween level: -1 means none since entering the map, 0 means left
    /// without a move, 2 means started (and kept as a loss), 1 means won.
    /// </summary>
    private int _lastLevelRes = -1;

    private HalloweenActivityEnergyPropertyView _energyPropView;

    /// <summary>
    /// Countdown set in OnClosed and reduced by delta in Refresh. While it is above zero, a closed
    /// event does not force the alert or leave.
    /// </summary>
    private float _leaveHalloweenSceneAfterTimeUpCDSec;
    private bool _isActivityCloseAlerted;
    
    /// <summary>
    /// Set by Refresh when a day boundary passes and consumed by CheckActUIBlockMapSceneAutoShow,
    /// which opens the main UI once.
    /// </summary>
    private bool _isNeedAutoShowActivityMainUI;

    public override ActivityType GetActivityType()
    {
        return ActivityType.Halloween_Event_A;
    }
    public override string GetActivityName()
    {
        return "万圣节活动";
    }

    protected override string[] GetDownloadResNames()
    {
        // Fixed bundle and video names, followed by any room bundles registered under the
        // "Halloween" key.
        List<string> list = new List<string>(new string[]{
            "halloweenevent.ab",
			"halloween_intro_cauldron.mp4",
			"halloween_intro_ghosts.mp4",
			"halloween_intro_gravestone_bat.mp4",
			"halloween_intro_lantern.mp4",
            "halloweenprefab.ab",
        });
        if (RoomAbInfo.roomAbs.ContainsKey("Halloween"))
        {
            list.AddRange(RoomAbInfo.roomAbs["Halloween"]);
        }
        return list.ToArray();
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override Type GetEntryType
    {
        get { return typeof(HalloweenActivityEntry); }
    }
    public override string GetEntryPrefabPath
    {
        get { return ENTRY_PREFAB; }
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }
    /// <summary>
    /// Off the Halloween map nothing needs to load, so this counts as ready. On it, readiness waits
    /// until the map controller exists.
    /// </summary>
    protected override bool GetIsMapItemsReady()
    {
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            return HalloweenActivityMapController.Current != null;
        }
        return true;
    }

    /// <summary>
    /// Clears all per-session state before subscribing. If an energy view survived from an earlier
    /// run, it is torn down so ShowEnergyPropertyView can build a fresh one.
    /// </summary>
    protected override void OnInited()
    {
        _winCountBeforeLevel = -1;
        _totalWinCountBeforeLevel = -1;
        _energyLeftBeforeLevel = -1;

        ClearDelayInfos();
        _awardsCache = null;
        _hasGotAwardsCache = false;

        _lastLevelRes = -1;

        _isCheckedLevelResCutscene = false;

        if (_energyPropView != null)
        {
            ResetEnergyPropertyView();
        }

        _leaveHalloweenSceneAfterTimeUpCDSec = 0;
        _isActivityCloseAlerted = false;
        EventManager.RegisterEvent(ENTERY_ACTIVITY_MAP, EnteryHalloweenMap);
        EventManager.RegisterEvent(LEAVE_ACTIVITY_MAP, LeaveHalloweenMap);
    }

    /// <summary>
    /// Loaded progress may already hold a finished period whose awards were never granted, so that
    /// is settled straight after loading.
    /// </summary>
    protected override void OnUserModelDeserialized()
    {
        CheckForReissueAwards();
    }

    /// <summary>
    /// Prepares the Halloween map from _lastLevelRes before it is shown. Coming from another map
    /// scene rather than a level means there is no level result, so the result is cleared.
    /// </summary>
    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        ClearDelayInfos();
        if (mapType == MapType.Halloween)
        {
            if (GameManager.Instance.LastSceneType == SceneType.MapScene)
            {
                _lastLevelRes = -1;
            }
            
            if (HalloweenActivityMapUI.Instance == null)
            {
                UIManager.Instance.AddToHolder(UIHolderType.HUD, AssetUtility.InstantiatePrefab(MAP_UI_PREFAB).transform);
            }
            ShowEnergyPropertyView();
            // After a win the view is built with winCount - 1; OnMapSceneShown then calls
            // OnLevelWin to move it on. For example, winCount 3 builds the view at 2.
            if (_lastLevelRes == 1)
            {
                HalloweenActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount - 1);
            }
            else
            {
                // A loss that used the last energy has already reset winCount to 0, so the level
                // status is pointed back at GetNextLevelId, the period's first level.
                if (_lastLevelRes == 2 && _userModel.energyLeft == 0)
                {
                    LevelStatus levelStatus = ActivityManager.Instance.GetLevelStatus(LevelGroupType.HalloweenActivity);
                    if (levelStatus != null)
                    {
                        levelStatus.Reset(GetNextLevelId());
                    }
                }
                HalloweenActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }

            if (GetPeriod() == ActivityPeriod.Started)
            {
                ActivityManager.Instance.AddLevelStatus(LevelGroupType.HalloweenActivity, GetNextLevelId());
            }

            _isCheckedLevelResCutscene = false;
        }

        _isNeedAutoShowActivityMainUI = false;
        // Outside the normal status, and once the close cutscene is done on the main map, the base
        // finish handler runs.
        if (GetStatus() != ActivityStatus.Normal && IsEverythingFinished())
        {
            OnEverythingFinshed();
        }
    }

    /// <summary>
    /// Completes the deferred win display and records that the player has earned the map
    /// decoration, which OnClosed checks. Tracking sends "0" for a plain entry and "1" after a
    /// level.
    /// </summary>
    protected override void OnMapSceneShown(MapType mapType)
    {
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            if (_lastLevelRes == 1)
            {
                HalloweenActivityMapUI.Instance.OnLevelWin();
                _userModel.hasGotHalloweenMapDeco = true;
            }
            Tracker.Instance.TrackEnterHalloweenMap(_lastLevelRes == -1 ? "0" : "1");
        }
    }


    /// <summary>
    /// Both delay entries belong to the current scene's UserInfo. They are dropped when a map scene
    /// loads and after reissued awards, so stale held amounts do not carry over.
    /// </summary>
    private void ClearDelayInfos()
    {
        if (UserInfo.Current != null)
        {
            if (_currGoldDelayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(_currGoldDelayInfo);
                _currGoldDelayInfo = null;
            }
            if (_currEnergyDelayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
                _currEnergyDelayInfo = null;
            }
        }
    }
    
    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
            return _CUTSCENE_CLOSE_HOUSE;
        if (mapType == MapType.Island)
            return _CUTSCENE_CLOSE_ISLAND;
        return null;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        if (cutscenePath == _CUTSCENE_START_ACTIVITY_MAP)
        {
            _userModel.isHalloweenSceneOpenCutsceneFinished = true;
        }
        else if (cutscenePath == string.Format(_CUTSCENE_LEVEL_COMPLETE_TEMPLETE, _userModel.period + 1, HalloweenActivityConfig.Current.GetLevels(_userModel.period).Count))
        {
            _userModel.SetPeriodCompleteCutsceneFinished(_userModel.period);
        }
        else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
        }
    }

    /// <summary>
    /// Returns true, which blocks other map auto-shows, while granted awards are still cached.
    /// ShowOpenGiftView is called on each such check until the view closes and clears the cache.
    /// </summary>
    private bool CheckShowOpenGiftView()
    {
        if (_awardsCache != null && _hasGotAwardsCache)
        {
            ShowOpenGiftView();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grants each cached award once. Diamonds, energy and unlimited energy also get a delay entry
    /// with a float.MaxValue duration; a later entry of the same kind replaces the stored
    /// reference. The period is then recorded as rewarded.
    /// </summary>
    private void SendAwards()
    {
        if (_awardsCache != null && !_hasGotAwardsCache)
        {
            foreach (SystemAwardItem item in _awardsCache)
            {
                item.trackSource = TrackGotSource.HalloweenActivity;
                GameManager.Instance.User.GetAward(item, TrackGotSource.HalloweenActivity);
                if (item.type == SysteItemType.Diamond)
                {
                    PropertyViewDelayInfo<int> currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num);
                    _currGoldDelayInfo = currGoldDelayInfo;
                }
                else if (item.type == SysteItemType.Energy)
                {
                    PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0));
                    _currEnergyDelayInfo = currEnergyDelayInfo;
                }
                else if (item.type == SysteItemType.UnlimitEnergy)
                {
                    PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num));
                    _currEnergyDelayInfo = currEnergyDelayInfo;
                }
            }
            _hasGotAwardsCache = true;
            _userModel.SetGotPeriodAwards(_userModel.period);

            Tracker.Instance.TrackGotHalloweenRewards((_userModel.period + 1).ToString());
        }
    }

    /// <summary>
    /// Builds the period's pumpkin box under the Effect holder, then hands it to the gift view
    /// together with the awards and delay entries. It listens for the close event to move the event
    /// on.
    /// </summary>
    private void ShowOpenGiftView()
    {
        GameObject boxObj = AssetUtility.InstantiatePrefab(string.Format(TREASURE_BOX_PREFAB, _userModel.period + 1));
        if (boxObj != null)
        {
            boxObj.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect) as Transform);
            boxObj.transform.localPosition = Vector3.zero;
            boxObj.transform.localEulerAngles = Vector3.zero;
            boxObj.transform.localScale = Vector3.one;

            SkeletonGraphic skeletonGraphic = boxObj.GetComponent<SkeletonGraphic>();
            // Zero mix times make the box switch between these named animations without blending.
            skeletonGraphic.AnimationState.Data.DefaultMix = 0;
            skeletonGraphic.AnimationState.Data.SetMix("strike", "still1", 0);
            skeletonGraphic.AnimationState.Data.SetMix("still1", "shou", 0);

            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(
                _awardsCache, boxObj.transform, _currGoldDelayInfo, _currEnergyDelayInfo));
            EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
    }

    /// <summary>
    /// Only a close from this event counts. It clears the cache, which also lets the event close,
    /// and for periods 0–2 it moves to the next period with winCount reset.
    /// </summary>
    private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        if (sourceType == RewardBoxSourceType.HalloweenActivity)
        {
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
            _awardsCache = null;
            if (_userModel.period < 3)
            {
                _userModel.period += 1;
                _userModel.winCount = 0;
                HalloweenActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }
        }
    }

    /// <summary>
    /// Plays the map intro cutscene once per save and marks the level-result check as done, so both
    /// do not queue in the same pass.
    /// </summary>
    private bool CheckHalloweenMapIntroCutscenePlay()
    {
        if (!_userModel.isHalloweenSceneOpenCutsceneFinished && GetIsMapItemsReady())
        {
            PlayCutscene(_CUTSCENE_START_ACTIVITY_MAP, CutsceneStartType.Event);
            _userModel.isHalloweenSceneOpenCutsceneTriggered = true;
            _isCheckedLevelResCutscene = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true on the first check of each map load even when no cutscene matches, so that pass
    /// blocks the later checks once.
    /// </summary>
    private bool CheckLevelResCutscenePlay()
    {
        if (!_isCheckedLevelResCutscene && GetIsMapItemsReady())
        {
            if (_lastLevelRes == 1)
            {
                // Reaching the level count means the period is finished: the end-of-period
                // cutscene is tried instead of a numbered stage cutscene.
                if (_userModel.winCount == HalloweenActivityConfig.Current.GetLevels(_userModel.period).Count)
                {
                    CheckPeriodCompleteCutscenePlay();
                }
                else
                {
                    PlayCutscene(string.Format(_CUTSCENE_LEVEL_COMPLETE_TEMPLETE, _userModel.period + 1, _userModel.winCount), CutsceneStartType.Event);
                }
            }
            else if (_lastLevelRes == 2 && _userModel.energyLeft == 0)
            {
                PlayCutscene(string.Format(_CUTSCENE_STAGE_FAIL_TEMPLETE, _userModel.period + 1), CutsceneStartType.Event);
                EventManager.ExecuteEvent("SHOW_HALLOWEEN_SKIN_EVENT", _userModel.period, _userModel.lastWinCount);
            }
            _isCheckedLevelResCutscene = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The loop only matches i == period. It plays the "Complete" cutscene for the current period
    /// once, marking it finished straight away, and only while energy remains.
    /// </summary>
    private bool CheckPeriodCompleteCutscenePlay()
    {
        if (_userModel.energyLeft > 0)
        {
            for (int i = 0; i < PERIOD_AMOUNT; i++)
            {
                if (_userModel.period == i && !_userModel.GetIsPeriodCompleteCutsceneFinished(i))
                {
                    PlayCutscene(string.Format(_CUTSCENE_LEVEL_COMPLETE_TEMPLETE, i + 1, "Complete"), CutsceneStartType.Event);
                    _userModel.SetPeriodCompleteCutsceneFinished(i);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// On the first check after the event starts, the open cutscene flags are set directly and the
    /// start setup runs once. It never blocks the auto-show.
    /// </summary>
    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        if (GetPeriod() == ActivityPeriod.Started)
        {
            if (!GetUserModel().isOpenCutsceneTriggered || !GetUserModel().isOpenCutsceneFinished)
            {
                GetUserModel().isOpenCutsceneTriggered = true;
                GetUserModel().isOpenCutsceneFinished = true;

                CheckUnlockCharacters();
                RefreshResidentElements();

                Tracker.Instance.TrackOpenHalloween();
            }
        }
        return false;
    }

    public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Map auto-shows are handled in priority order, one per call: intro cutscene, level-result
    /// cutscene, gift view, auto-leave after completion, close alert then leave, and the daily main
    /// UI. Each returns true when it acts.
    /// </summary>
    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            if (mapType == MapType.Halloween)
            {
                if (CheckHalloweenMapIntroCutscenePlay())
                {
                    return true;
                }
                if (CheckLevelResCutscenePlay())
                {
                    return true;
                }
                if (CheckShowOpenGiftView())
                {
                    return true;
                }
                if (_userModel.isCompleted && !_userModel.isAutoLeaveAfterCompleteTriggered)
                {
                    LeaveHalloweenMap();
                    _userModel.isAutoLeaveAfterCompleteTriggered = true;
                    return true;
                }
                // Once the event has closed and the countdown has run out, the first pass shows
                // the alert and a later pass leaves the map.
                if (_userModel.isClosed && _leaveHalloweenSceneAfterTimeUpCDSec <= 0)
                {
                    if (_isActivityCloseAlerted)
                    {
                        LeaveHalloweenMap();
                    }
                    else
                    {
                        ShowCloseAlert();
                    }
                    return true;
                }
            }
            if (_isNeedAutoShowActivityMainUI)
            {
                PopupPanelManager.Current.ShowHalloweenActivityMainUI();
                // Saving the refresh time as the last auto-show time stops Refresh from raising
                // the flag again until the next day boundary.
                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                _isNeedAutoShowActivityMainUI = false;
                return true;
            }
        }
        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return levelStatus.IsHalloweenActivityLevel();
    }

    /// <summary>
    /// On entry to a Halloween level, a finished period left from earlier play is settled before
    /// the level counts.
    /// </summary>
    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
        if (IsLevelTypeAvailable(levelStatus))
        {
            CheckForReissueAwards();
        }
    }

    /// <summary>
    /// Charges energy before the result is known, so quitting mid-level still costs an attempt.
    /// Snapshots let a win or a leave without a move undo the charge.
    /// </summary>
    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.AddLevelPlayCount(levelStatus.Level, 1);
            _userModel.lastWinCount = _userModel.winCount;
            _winCountBeforeLevel = _userModel.winCount;
            _totalWinCountBeforeLevel = _userModel.totalWinCount;
            _energyLeftBeforeLevel = _userModel.energyLeft;
            _userModel.energyLeft--;
            // Using the last energy wipes the period's progress and starts the recovery timer. For
            // example, energy 1, winCount 2 and total 5 becomes energy 0, winCount 0 and total 3.
            if (_userModel.energyLeft == 0)
            {
                _userModel.totalWinCount -= _userModel.winCount;
                _userModel.winCount = 0;
                _userModel.energyRecoverStartTime = _userModel.lastRefreshTime;
            }
            // Tracks a challenge only at the period's first level, when it is the first play of
            // that level or energy was full.
            if (_winCountBeforeLevel == 0)
            {
                if (_userModel.GetLevelPlayCount(levelStatus.Level) == 1 || _energyLeftBeforeLevel == MAX_ENERGY_COUNT)
                {
                    Tracker.Instance.TrackHalloweenChallenge(GetNextLevelId(), (_userModel.period + 1).ToString());
                }
            }
            // Kept as a loss unless a win or a leave without a move replaces it.
            _lastLevelRes = 2;
        }
    }

    /// <summary>
    /// Rebuilt from the snapshots, so a win never costs energy. From the example above, a win gives
    /// winCount 3, total 6 and energy 1 again.
    /// </summary>
    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.winCount = _winCountBeforeLevel + 1;
            _winCountBeforeLevel = -1;
            _userModel.totalWinCount = _totalWinCountBeforeLevel + 1;
            _totalWinCountBeforeLevel = -1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;
            // Winning the period's last level grants its awards now. The box is shown later on the
            // map; in period 3 the whole event is marked completed.
            if (_userModel.winCount == HalloweenActivityConfig.Current.GetLevels(_userModel.period).Count)
            {
                _awardsCache = HalloweenActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                SendAwards();
                if (_userModel.period == 3)
                {
                    _userModel.isCompleted = true;
                }
            }
            _lastLevelRes = 1;
        }
    }

    /// <summary>
    /// Leaving without a move restores all three snapshots, so the attempt is free.
    /// </summary>
    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.winCount = _winCountBeforeLevel;
            _winCountBeforeLevel = -1;
            _userModel.totalWinCount = _totalWinCountBeforeLevel;
            _totalWinCountBeforeLevel = -1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;
            _lastLevelRes = 0;
        }
    }

    /// <summary>
    /// The leave countdown runs every frame, while recovery and the daily check run only when the
    /// base refresh reports an update.
    /// </summary>
    public override bool Refresh(float delta)
    {
        if (_leaveHalloweenSceneAfterTimeUpCDSec > 0)
        {
            _leaveHalloweenSceneAfterTimeUpCDSec -= delta;
        }

        if (base.Refresh(delta))
        {
            // A recovery start time above zero means recovery is running. For example, with 3600
            // recovery seconds and 1000 elapsed, 2600 is published; at 0 or below, energy refills
            // to MAX_ENERGY_COUNT.
            if (_userModel.energyLeft == 0 && _userModel.energyRecoverStartTime > 0)
            {
                int leftSec = HalloweenActivityConfig.Current.energyRecoverSec - (int)(_userModel.lastRefreshTime - _userModel.energyRecoverStartTime);
                if (leftSec <= 0)
                {
                    _userModel.energyRecoverStartTime = 0;
                    _userModel.energyLeft = MAX_ENERGY_COUNT;
                    Tracker.Instance.TrackHalloweenGotEnergy(MAX_ENERGY_COUNT.ToString(), "0", (_userModel.period + 1).ToString());
                }
                else
                {
                    ModelBinder.OnPropChanged(ENERGY_RECOVER_SEC_PROP_KEY, leftSec);
                }
            }


            if (GameManager.Instance.IsActiveMainMapScene()
                && !_isNeedAutoShowActivityMainUI
                && GetPeriod() == ActivityPeriod.Started
                && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime))
            {
                _isNeedAutoShowActivityMainUI = true;
            }
            
            return true;
        }
        return false;
    }

    /// <summary>
    /// Closing waits until time is up and no granted awards are still waiting for their gift view.
    /// </summary>
    protected override bool GetIsCanClose()
    {
        return _userModel.timeLeft <= 0 && _awardsCache == null;
    }

    protected override void OnClosed(bool byServer)
    {
        // A player who never got the map decoration is given the close cutscene as triggered and
        // finished, along with the unlock and resident refresh.
        if (!_userModel.hasGotHalloweenMapDeco)
        {
            _userModel.isCloseCutsceneTriggered = true;
            _userModel.isCloseCutsceneFinished = true;

            CheckUnlockCharacters();
            RefreshResidentElements();
        }

        // A player still on the Halloween map gets a countdown before the forced leave, and any
        // open event popups are hidden.
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            _leaveHalloweenSceneAfterTimeUpCDSec = 5;
            if (HalloweenActivityBuyEnergyUI.instance != null && HalloweenActivityBuyEnergyUI.instance.gameObject.activeInHierarchy && !HalloweenActivityBuyEnergyUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityBuyEnergyUI(HalloweenActivityBuyEnergyUI.instance);
            }
            if (HalloweenActivityIntroUI.instance != null && HalloweenActivityIntroUI.instance.gameObject.activeInHierarchy && !HalloweenActivityIntroUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityIntroUI(HalloweenActivityIntroUI.instance);
            }
            if (HalloweenActivityMainUI.instance != null && HalloweenActivityMainUI.instance.gameObject.activeInHierarchy && !HalloweenActivityMainUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityMainUI(HalloweenActivityMainUI.instance);
            }
            if (HalloweenActivityStatusUI.instance != null && HalloweenActivityStatusUI.instance.gameObject.activeInHierarchy && !HalloweenActivityStatusUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityStatusUI(HalloweenActivityStatusUI.instance);
            }
        }
        EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryHalloweenMap);
        EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveHalloweenMap);
    }

    /// <summary>
    /// Counts as finished only after the close cutscene flag is set and the main map scene is
    /// active.
    /// </summary>
    protected override bool IsEverythingFinished()
    {
        return _userModel.isCloseCutsceneFinished && GameManager.Instance.IsMainMapScene();
    }

    /// <summary>
    /// During a level the model has already been charged and may have been reset, so the pre-level
    /// snapshot is the value to show.
    /// </summary>
    public int GetTotalWinCount(bool isPlayingLevel)
    {
        if (isPlayingLevel)
        {
            return _totalWinCountBeforeLevel;
        }
        return _userModel.totalWinCount;
    }

    public int GetCurEnergy(bool isPlayingLevel)
    {
        if (isPlayingLevel)
        {
            return _energyLeftBeforeLevel;
        }
        return _userModel.energyLeft;
    }

    /// <summary>
    /// If winCount has reached the period's level count, the awards are granted if still owed. The
    /// delay entries and cache are then dropped, so no gift view follows. The period then advances
    /// with surplus wins carried over, or, in period 3, the event is marked completed.
    /// </summary>
    private void CheckForReissueAwards()
    {
        List<int> levelList = HalloweenActivityConfig.Current.GetLevels(_userModel.period);
        if (_userModel.winCount >= levelList.Count)
        {
            if (!_userModel.GetIsGotPeriodAwards(_userModel.period))
            {
                _awardsCache = HalloweenActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                SendAwards();
                ClearDelayInfos();
                _awardsCache = null;
            }
            if (_userModel.period < 3)
            {
                _userModel.period += 1;
                _userModel.winCount -= levelList.Count;
            }
            else
            {
                _userModel.isCompleted = true;
            }
        }
    }

    /// <summary>
    /// Only starts the loading screen when not already on the Halloween map; the map change runs as
    /// its callback.
    /// </summary>
    private void EnteryHalloweenMap()
    {
        if (GameManager.Instance.User.CurrentMap != MapType.Halloween)
        {
            LoadingTips.Instance.Show(true, GotoHalloweenMap, LoadingAnimBase.LoadingAnimType.HalloweenAnim);
        }
    }

    /// <summary>
    /// A fresh map entry has no level result, so the result cutscenes and the delayed win view are
    /// skipped.
    /// </summary>
    private void GotoHalloweenMap()
    {
        HopEnvController.Current.ChangeMap(MapType.Halloween.ToString(), null, HopEnvStatus.HalloweenMap, HopEnvController.Current.Status);
        ShowEnergyPropertyView();
        _lastLevelRes = -1;
    }

    /// <summary>
    /// Also made again when the Halloween map scene is loaded anew (after a level): the view went with the old scene's UserInfo.
    /// </summary>
    private void ShowEnergyPropertyView()
    {
        // Does nothing if the view already exists, so repeated map loads do not stack copies.
        if (_energyPropView != null)
        {
            return;
        }
        _energyPropView = GameObject.Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(ENERGY_PROP_VIEW_PREFAB)).GetComponent<HalloweenActivityEnergyPropertyView>();
        if (_energyPropView != null)
        {
            // The view takes the standard energy view's parent and first sibling slot, the
            // standard view is hidden, and UserInfo is pointed at the new view.
            _energyPropView.transform.SetParent(UserInfo.Current.energyPropertyView.transform.parent);
            _energyPropView.transform.localPosition = Vector3.zero;
            _energyPropView.transform.localScale = Vector3.one;
            _energyPropView.transform.localEulerAngles = Vector3.zero;
            _energyPropView.GetComponent<RectTransform>().SetSiblingIndex(0);
            UserInfo.Current.energyPropertyView.gameObject.SetActive(false);

            UserInfo.Current.SetCurrEnergyPropertyView(_energyPropView);
        }
    }

    private void OnPrepareLeaveHalloweenMap()
    {
        CheckForReissueAwards();
    }

    /// <summary>
    /// Settles finished periods before leaving, then returns to the last map behind the loading
    /// screen.
    /// </summary>
    private void LeaveHalloweenMap()
    {
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            OnPrepareLeaveHalloweenMap();
            LoadingTips.Instance.Show(true, GotoHomeMap, LoadingAnimBase.LoadingAnimType.HalloweenAnim);
        }
    }

    private void GotoHomeMap()
    {
        ResetEnergyPropertyView();

        HopEnvController.Current.ChangeMap(GameManager.Instance.User.LastMap.ToString(), null, HopEnvStatus.Normal, HopEnvStatus.None);

    }

    /// <summary>
    /// Restores the standard energy view only if UserInfo still points at this view, then destroys
    /// it.
    /// </summary>
    private void ResetEnergyPropertyView()
    {
        if (_energyPropView != null)
        {
            if (UserInfo.Current != null && UserInfo.Current.energyPropertyView == _energyPropView)
            {
                UserInfo.Current.SetCurrEnergyPropertyView(null);
                UserInfo.Current.energyPropertyView.gameObject.SetActive(true);
            }

            GameObject.Destroy(_energyPropView.gameObject);
            _energyPropView = null;
        }
    }




    /// <summary>
    /// The next level is the one at index winCount. Past the end it is the first level of the next
    /// period, or in period 3 the last level again. For example, winCount 5 of 5 in period 1 gives
    /// period 2's level 0.
    /// </summary>
    public override int GetNextLevelId()
    {
        List<int> levels = HalloweenActivityConfig.Current.GetLevels(_userModel.period);
        int nextLevelIndex = _userModel.winCount;
        if (nextLevelIndex >= levels.Count)
        {
            if (_userModel.period == 3)
            {
                nextLevelIndex = levels.Count - 1;
            }
            else
            {
                levels = HalloweenActivityConfig.Current.GetLevels(_userModel.period + 1);
                nextLevelIndex = 0;
            }
        }
        return levels[nextLevelIndex];
    }

    /// <summary>
    /// Marks the alert as shown, so the next auto-show pass leaves the map instead of alerting
    /// again.
    /// </summary>
    private void ShowCloseAlert()
    {
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.content = LangConfig.Current.GetLangByKey("Halloween_Event_End");
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_HalloweenActivityClose, alertInfo, AlertType.OK);

        _isActivityCloseAlerted = true;
    }

    public void CheatWinLevelInMapScene()
    {
    }

    public void CheatLoseLevelInMapScene()
    {
    }
}
