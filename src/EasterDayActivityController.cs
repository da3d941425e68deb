/*
 * Runs the Easter egg-collecting event. Its status comes from the user model: Closed if isClosed
 * is set, Started while timeLeft is positive, Opened otherwise. Eggs are found on the map or
 * awarded on main and bonus level wins, and every fifth egg grants unlimited energy for an hour.
 * Init subscribes to the map-egg and hop-environment events and Close unsubscribes them. Refresh
 * is polled with frame deltas: it keeps timeLeft in step with the UTC clock, closes the event when
 * time runs out, and on the map refreshes the entry and respawns eggs each new local day. The
 * opening cutscene must finish before the entry, decorations or level eggs appear.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

using System;
using CinemaDirector;
using Spine.Unity;

/// <summary>
/// 复活节活动管理类
/// </summary>
public class EasterDayActivityController : IActivityController
{
    /// <summary>
    /// Eggs needed for one energy reward; it is also the length of the user model's skin array,
    /// which AddEgg indexes by the current count.
    /// </summary>
    public const int MAX_EGG = 5;
    /// <summary>
    /// ENEGY_TIME is a const, so it already holds 3600 when this static initializer runs, even
    /// though it is declared below.
    /// </summary>
    public static SystemAwardItem ENEGY_AWARD_ITEM = new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME);
    public const int ENEGY_TIME = 3600;
    /// <summary>
    /// Random skins for eggs that come from level wins or AddOneAgg; eggs found on the map bring
    /// their own skin.
    /// </summary>
    private static string[] _EGG_SKINS = new string[] {"1", "2", "3", "4", "5" };

    /// <summary>
    /// 地图扔的彩蛋
    /// </summary>
    public const string MAP_EGG_PREFAB = "Activity/EasterDay/Mapegg";
    /// <summary>
    /// 关卡飞出彩蛋
    /// </summary>
    public const string LV_REWARD_UI_PREFAB = "Activity/EasterDay/LvRewardsEggInfo";

    private const string _AB_NAME = "";
    private const string _CUTSCENE_OPEN = "E_EasterStart";
    private const string _CUTSCENE_CLOSE = "E_EasterEnd";

    /// <summary>
    /// Set when the energy reward is granted; non-null means the energy view still holds that
    /// delay, which ClearEnergy drops on scene entry.
    /// </summary>
    public PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy;

    private ActivityConfig _config = new ActivityConfig();
    private EasterDayActivityUserModel _userModel = new EasterDayActivityUserModel();
    private bool _isDownloadingRes;
    /// <summary>
    /// Fractional seconds carried between Refresh calls so that timeLeft only ever drops by whole
    /// seconds.
    /// </summary>
    private float _deltaBuff;
    private bool _isPlayingCutScene;
    /// <summary>
    /// Set by OnLevelWin and consumed once by ShowLevelReward.
    /// </summary>
    private bool _needShowLevelRewardUI;
    private bool _isInited;
    /// <summary>
    /// True from a map find until its flight lands, and reset on entering the map scene.
    /// </summary>
    private bool _isEntryPlayingAnim;
    public EasterDayActivityController()
    {
    }

    public ActivityType GetActivityType()
    {
        return ActivityType.EasterDay;
    }

    public bool IsResReady
    {
        get;private set;
    }

    /// <summary>
    /// 是否显示入口
    /// </summary>
    public bool HasMapEntry
    {
        get { return true; }
    }
    /// <summary>
    /// 关卡按钮装饰
    /// </summary>
    public bool HasLvBtnDeco
    {
        get { return true; }
    }

    public void Init()
    {
        // Guards against registering the handlers twice; Close clears it so a later Init can
        // register them again.
        if (!_isInited)
        {
            EventManager.RegisterEvent<UnityEngine.Vector3, string>("MapEggManager.FoundAnEggInMapEvent", FoundAnEggInMap);
            EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            _isInited = true;
            // Resources count as ready at once; Refresh returns early while this is false.
            IsResReady = true;
        }
    }
    /// <summary>
    /// 获取活动状态
    /// </summary>
    public ActivityStatus GetActivityStatus()
    {
        // isClosed outranks remaining time. A non-positive timeLeft on an open event, such as
        // before OpenTime, reads as Opened.
        if (_userModel.isClosed)
        {
            return ActivityStatus.Closed;
        }

        if (_userModel.timeLeft > 0)
        {
            return ActivityStatus.Started;
        }

        return ActivityStatus.Opened;
    }

    public ActivityStatus GetActivityStatusInLevel()
    {
        return GetActivityStatus();
    }

    public bool GetIsShowAwardsInLevel ()
    {
        // Same gate as OnLevelWin plus IsResReady: started, opening cutscene done, and the current
        // level is a main or bonus level.
        return GetActivityStatusInLevel() == ActivityStatus.Started
            && _userModel.isOpenCutsceneFinished
            && IsResReady
            && GameManager.Instance.CurrLevelStatus != null
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel();
    }

    /// <summary>
    /// 是否显示入口 
    /// </summary>
    public bool GetIsCanShowMapEntry()
    {
        var status = GetActivityStatus();

        return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady;
    }

    /// <summary>
    /// 显示关卡按钮装饰
    /// </summary>
    public bool GetIsCanShowLvBtnDeco()
    {
        var status = GetActivityStatus();

        return status == ActivityStatus.Started && _userModel.isOpenCutsceneFinished && IsResReady;
    }
    /// <summary>
    /// 获取活动配置
    /// </summary>
    public ActivityConfig GetConfig()
    {
        return _config;
    }

    /// <summary>
    /// 获取活动用户对象
    /// </summary>
    public ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public T GetUserModel<T>() where T : ActivityUserModel
    {
        // Returns null when T is not compatible with the Easter user model.
        if (_userModel is T)
        {
            return (T)(ActivityUserModel)_userModel;
        }
        return null;
    }

    /// <summary>
    /// 初始化配置信息
    /// </summary>
    /// <param name="data"></param>
    public void SetConfigData(MTJSONObject data)
    {
        _config.DeserializeFromJson(data);

        // Config can arrive while the map is already active, so eggs are spawned here instead of
        // waiting for OnEnteredMapScene.
        if (GameManager.Instance.IsActiveMapScene())
        {
            InitMapEggs();
        }
    }
    /// <summary>
    /// 登录初始化数据
    /// </summary>
    public void SetUserModelData(MTJSONObject data, long serverTime)
    {
        _userModel.DeserializeFromJson(data);
        // CheckOpen does not read serverTime; it compares the local UTC timestamp with the config
        // times.
        CheckOpen(serverTime);
    }

    private void CheckOpen(long serverTime)
    {
        if (_userModel.isClosed)
        {
            _userModel.timeLeft = 0;
        }
        else
        {
            // lastRefreshTime never moves backward: it takes the later of the stored value and the
            // current clock.
            _userModel.lastRefreshTime = Math.Max(_userModel.lastRefreshTime, TimeUtil.GetUTCTimestamp(refresh: true));

            if (_userModel.lastRefreshTime < _config.OpenTime)
            {
                _userModel.timeLeft = 0;
            }
            else
            {
                // For example, CloseTime 10000 and lastRefreshTime 9400 give 600 seconds left; a
                // time past CloseTime gives a non-positive value, which is not Started.
                _userModel.timeLeft = _config.CloseTime - _userModel.lastRefreshTime;
            }
        }
    }

    /// <summary>
    /// 发现彩蛋，飞向按钮
    /// </summary>
    /// <param name="ScreenPos"></param>
    private void FoundAnEggInMap(UnityEngine.Vector3 ScreenPos, string EggSkinName)
    {
        AddEgg(EggSkinName);

        PropertyViewDelayInfo<int> delayInfo = null;

        // AddEgg has already run. The fifth egg moves the count 4→5, and then ClearEggs leaves
        // eggsCount 0 and lastEggsCount 5, so this branch catches the egg that completed a set.
        if (_userModel.eggsCount == 0 && _userModel.lastEggsCount == MAX_EGG)
        {
            // The counter shows eggsCount minus each pending delay value, so 0 - (-4) keeps
            // showing 4 until the flight lands. A normal find, such as a count of 3, shows 3 - 1 =
            // 2.
            delayInfo = EasterDayActivityEntryEggCounter.Instance.AddDelayInfo(float.MaxValue, -4, true);
        }
        else
        {
            delayInfo = EasterDayActivityEntryEggCounter.Instance.AddDelayInfo(float.MaxValue, 1, true);
        }

        var eggFly = EasterDayActivityMapEggFly.Create(EggSkinName);
        eggFly.Play(ScreenPos, OnMapEggFlyComplete, delayInfo);

        Tracker.Instance.TrackGetEasterEgg(TrackEasterDayGetEggType.Map);

        _isEntryPlayingAnim = true;
    }

    private void OnMapEggFlyComplete(EasterDayActivityMapEggFly target, object delayInfo)
    {
        var info = (PropertyViewDelayInfo<int>)delayInfo;
        // A negative delay marks the set-completing egg. The energy popup appears only if the
        // reward delay has not been cleared by a scene change.
        if (info.Value < 0)
        {
            if (delayInfoEnergy != null)
            {
                PopupPanelManager.Current.ShowEasterDayMapEnegyUI();
            }
        }

        // Removing the delay lets the counter show the real count, and UpdateView then shakes the
        // icon and redraws the bar.
        EasterDayActivityEntryEggCounter.Instance.RemoveDelayInfo(info);
        EasterDayActivityEntryEggCounter.Instance.UpdateView();

        _isEntryPlayingAnim = false;
    }

    private void AddEgg(string skin)
    {
        _userModel.AddEgg(skin);

        // Checked after the increment, so the reward fires on the fifth egg; ClearEggs then resets
        // the count for the next set.
        if (_userModel.eggsCount == MAX_EGG)
        {
            // The delay is kept so that ClearEnergy can remove it later and the map popup can tell
            // that a reward is pending.
            delayInfoEnergy = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, ENEGY_TIME), true);
            GameManager.Instance.User.GetAward(ENEGY_AWARD_ITEM, TrackGotSource.EventEasterDayActivity);

            _userModel.ClearEggs();

            Tracker.Instance.TrackGetEasterRewards();
        }
    }

    void UpdateBtnStatus()
    {
        // Visibility is decided by ActivityManager. Each UI object is null-checked because it
        // exists only while its scene object is alive.
        var bShow = ActivityManager.Instance.GetIsShowMapEntry(GetActivityType());
        if (bShow)
        {
            if (EasterDayActivityEntry.Instance != null)
            {
                EasterDayActivityEntry.Instance.Show();
            }
        }
        else
        {
            if (EasterDayActivityEntry.Instance != null)
            {
                EasterDayActivityEntry.Instance.Hide(false);
            }
        }

        UpdateLvBtnDecoStatus();

        if(EasterDayActivityEntryEggCounter.Instance !=null)
        {
            EasterDayActivityEntryEggCounter.Instance.UpdateProgressBar();
        }
    }

    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // Eggs are toggled only while the event is started: the Visit status hides them and any
        // other status shows them.
        if (GetActivityStatus() == ActivityStatus.Started && MapEggManager.instance != null)
        {
            if (status == HopEnvStatus.Visit)
            {
                MapEggManager.instance.HideEggs();
            }
            else
            {
                MapEggManager.instance.ShowEggs();
            }
        }

    }

    public void ClearEggs()
    {
        _userModel.ClearEggs();
    }
    public void OnReadyToEnterMapScene()
    {
    }
    public void OnEnteredMapScene()
    {
        // Drops any pending energy display delay before the map UI is refreshed.
        ClearEnergy();

        UpdateBtnStatus();
        InitMapEggs();
        _isEntryPlayingAnim = false;
    }
    
    private void InitMapEggs()
    {
        // Spawns only when no manager exists, so the calls from both SetConfigData and
        // OnEnteredMapScene create one set of map eggs.
        if (MapEggManager.instance == null)
        {
            var prefab = Resources.Load<GameObject>(MAP_EGG_PREFAB);
            var obj = GameObject.Instantiate(prefab);
            obj.transform.SetParent(MapManager.Current.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            
            // Applies the current environment status so new eggs start hidden or shown correctly
            // instead of waiting for the next change event.
            OnHopEnvStatusChanged(HopEnvController.Current.Status);
        }
    }

    public void OnEnteredLevelScene()
    {
        ClearEnergy();
    }

    private void ClearEnergy()
    {
        if (delayInfoEnergy != null)
        {
            UserInfo.Current.energyPropertyView.RemoveDelayInfo(delayInfoEnergy);
            delayInfoEnergy = null;
        }
    }
    /// <summary>
    /// 轮询刷新活动
    /// </summary>
    public bool Refresh(float delta)
    {
        // While not running, it only rechecks opening if the last refresh was before OpenTime, so
        // the event starts once the clock passes OpenTime.
        if (_userModel.timeLeft <= 0)
        {
            if (_userModel.lastRefreshTime < _config.OpenTime)
            {
                CheckOpen(0);
            }
            return false;
        }

        // Example: deltas of 0.4, 0.4 and 0.4 reach 1.2 on the third call, which takes 1 second
        // off timeLeft and keeps 0.2.
        _deltaBuff += delta;

        if (_deltaBuff < 1)
        {
            return false;
        }

        int deltaU = (int)_deltaBuff;

        _deltaBuff -= deltaU;
        _userModel.timeLeft -= deltaU;

        var changeTime = TimeUtil.GetUTCTimestamp(refresh: true);

        // On the first tick, the tracked time adopts the clock.
        if (_userModel.lastRefreshTime == 0)
        {
            _userModel.lastRefreshTime = changeTime;
        }
        else
        {
            _userModel.lastRefreshTime += deltaU;
        }

        // If the real clock is more than 1 second ahead, for example 300 seconds after a pause,
        // both values jump by the gap so timeLeft follows wall time.
        var delayTime = changeTime - _userModel.lastRefreshTime;

        if (delayTime > 1)
        {
            _userModel.lastRefreshTime += delayTime;
            _userModel.timeLeft -= delayTime;
        }

        // Running out of time closes the event naturally.
        if (_userModel.timeLeft <= 0)
        {
            // time left
            Close(false);
            return false;
        }
        if (!IsResReady)
        {
            return false;
        }

        if (!IsResReady && !_isDownloadingRes && AssetBundleManager.Instance.HasMissingAssets(false, _AB_NAME))
        {
            EventManager.RegisterEvent<AssetInfo>(AssetBundleManager.DownloadMissingAssetComplete, OnAssetDownloadComplete);
            AssetBundleManager.Instance.SetMissingAssetsHighestPriority(false, _AB_NAME);
            AssetBundleManager.Instance.DownloadMissingAssets(false, _AB_NAME);

            _isDownloadingRes = true;

            return false;
        }

        if (!GameManager.Instance.IsActiveMapScene())
        {
            return false;
        }

        UpdateBtnStatus();

        // Once per local day, the map eggs are hidden, regenerated and shown again, and
        // lastPutEggsTime records when this happened.
        if (TimeManager.IsCrossDayLocal(_userModel.lastPutEggsTime, strictMode: false))
        {
            _userModel.lastPutEggsTime = TimeUtil.GetUTCTimestamp(refresh: true);

            MapEggManager.instance.HideEggs();

            //原来的彩蛋消失，重新生成一批新的
            MapEggManager.instance.Refresh();

            MapEggManager.instance.ShowEggs();
        } 

        return true;
    }

    public bool CheckMapSceneAutoShow(MapType mapType)
    {
        // Cutscenes auto-play only on these two map types.
        if (mapType == MapType.SpringValley || mapType == MapType.Island)
        {
            // The opening cutscene plays once while time remains; _isPlayingCutScene blocks a
            // second start until OnCutsceneFinished runs.
            if (!_userModel.isOpenCutsceneFinished && !_isPlayingCutScene && _userModel.timeLeft > 0)
            {
                _isPlayingCutScene = true;

                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(_CUTSCENE_OPEN, CutsceneStartType.Event, overrideExistingMessages: true);

                Tracker.Instance.TrackOpenEaster();

                CheckUnlockCharacters();

                return true;
            }
            else if (_userModel.timeLeft <= 0 && (_userModel.isClosed || _userModel.lastRefreshTime >= _config.OpenTime) && !_isPlayingCutScene && !_userModel.isCloseCutsceneFinished)
            {
                _isPlayingCutScene = true;

                // The flag is set before playing, so the closing cutscene is never offered again.
                _userModel.isCloseCutsceneFinished = true;

                EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
                CutsceneManager.Current.Play(_CUTSCENE_CLOSE, CutsceneStartType.Event, overrideExistingMessages: true);

                return true;
            }
        }

        return false;
    }

    public void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        // nothing to do now.
    }

    public bool CheckFinalMapSceneAutoShow(MapType mapType)
    {
        return false;
    }

    public void AddOneAgg()
    {
        // The integer Random.Range excludes its maximum, so the index falls in 0..4.
        AddEgg(_EGG_SKINS[UnityEngine.Random.Range(0, _EGG_SKINS.Length)]);
    }

    public void OnLevelStart()
    {

    }
    public void OnLevelWin()
    {
        // Only qualifying wins give an egg, with the same conditions as GetIsShowAwardsInLevel
        // apart from IsResReady.
        if (GetActivityStatusInLevel() == ActivityStatus.Started 
            && _userModel.isOpenCutsceneFinished
            && GameManager.Instance.CurrLevelStatus != null
            && GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            AddEgg(_EGG_SKINS[UnityEngine.Random.Range(0, _EGG_SKINS.Length)]);
            _needShowLevelRewardUI = true;

            Tracker.Instance.TrackGetEasterEgg(TrackEasterDayGetEggType.Level);
        }
    }

    public void OnLevelComplete()
    {
      

    }
    public void OnLevelLeaveWithoutMove()
    {

    }

    /// <summary>
    /// 检查是否显示关卡结算UI
    /// </summary>
    public bool ShowLevelReward()
    {
        // One-shot: returns true once after a qualifying win, then false until the next one.
        if (_needShowLevelRewardUI)
        {
            _needShowLevelRewardUI = false;
            return true;
        }
        return false;
    }

    private void OnAssetDownloadComplete(AssetInfo assetInfo)
    {
        if (assetInfo.name == AssetBundleManager.Instance.policyName + "-")
        {
            EventManager.UnregisterEvent<AssetInfo>(AssetBundleManager.DownloadMissingAssetComplete, OnAssetDownloadComplete);

            _isDownloadingRes = false;
            IsResReady = true;
        }
    }

    private void OnCutsceneFinished(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        // Unregisters first, because each cutscene start registers this handler again.
        EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

        if (cutscene.name == _CUTSCENE_OPEN)
        {
            _userModel.isOpenCutsceneFinished = true;
            _isPlayingCutScene = false;
            UpdateBtnStatus();

            // The main panel opens only if the event has not closed in the meantime; the
            // start-finished event is broadcast in either case.
            if (GetActivityStatus() != ActivityStatus.Closed)
            {
                PopupPanelManager.Current.ShowEasterDayActivityMainUI(true);
            }

            EventManager.ExecuteEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH, GetActivityType());
        }
        else if (cutscene.name == _CUTSCENE_CLOSE)
        {
            _isPlayingCutScene = false;
            UpdateBtnStatus();
        }
    }
    /// <summary>
    /// Start()在创建完成前后调用
    /// </summary>
    public void Start()
    {
    }
    /// <summary>
    /// 关闭，包括自然关闭和杀死
    /// </summary>
    public void Close(bool byServer)
    {
        // Runs once. Later calls, including Kill's, do nothing after isClosed is set.
        if (!_userModel.isClosed)
        {
            _userModel.timeLeft = 0;

            if (MapEggManager.instance != null)
            {
                MapEggManager.instance.HideEggs();
                MapEggManager.instance.Reset();
            }
            EventManager.UnregisterEvent<UnityEngine.Vector3, string>("MapEggManager.FoundAnEggInMapEvent", FoundAnEggInMap);
            EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
            _isInited = false;

            _userModel.isClosed = true;
            UpdateBtnStatus();

            // EasterDayActivityEntry listens for this to clear its counter's pending delays.
            EventManager.ExecuteEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, ActivityType.EasterDay);
        }
    }

    public void Kill()
    {
        if (!_userModel.isClosed)
        {
            Close(false);
            // Setting these after closing means CheckMapSceneAutoShow will not play the closing
            // cutscene for a killed event.
            _userModel.isCloseCutsceneFinished = true;
            _userModel.hasSentMail = true;
        }
    }
    public void OnArchivingChanged()
    {
    }
    /// <summary>
    /// 暂停
    /// </summary>
    public void Pause()
    {
    }
    public void Resume()
    {
    }

    public bool IsPaused()
    {
        return false;
    }

    /// <summary>
    /// Called when the opening cutscene starts; here it does nothing.
    /// </summary>
    public virtual void CheckUnlockCharacters()
    {
    }

    public bool IsEntryPlayingAnim()
    {
        return _isEntryPlayingAnim;
    }

    public  void UpdateLvBtnDecoStatus()
    {
        if (EasterDayActivityLvBtnDeco.Instance != null)
        {
            EasterDayActivityLvBtnDeco.Instance.UpdateView();
        }
    }

    public int GetLevelId ()
    {
        return -1;
    }

    public void OnUserLogin()
    {
    }
    public void OnPrepareQuitGame()
    {
    }
}
