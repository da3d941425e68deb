/*
 * Runs a time-limited house-decoration activity. The first house id in the activity config is the
 * default house, and its per-player state sits in the shared house data model, which is fetched
 * lazily. Inspiration earned in a level is counted in the level win and completion hooks and held
 * in _lastLevelWinAddedInspiration. The map-scene hooks then animate that amount and reset it.
 * Cutscene and closing flags live in the activity user model, are rebuilt from house state after
 * deserialization or archiving, and decide whether the map scene's automatic display is blocked by
 * a mail popup, a close cutscene or a give-up prompt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// Activity controller whose shared state is the user model's flags, the lazily resolved house data
/// model and the inspiration pending animation from the last won level.
/// </summary>
public class TimeLimitedDecorActivityController : ActivityController
{
    public const string LEVEL_INSPIRATION_EFFECT = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/LevelGridInspiration.prefab";
    public const string LEVEL_QUIT_CONFIRM = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedGiveUp.prefab";

    private TimeLimitedDecorActivityUserModel _userModel = new TimeLimitedDecorActivityUserModel();
    /// <summary>
    /// Inspiration awarded by the most recent level, waiting to be animated. It is zeroed when a
    /// level starts and when the matching map scene plays its animation.
    /// </summary>
    private int _lastLevelWinAddedInspiration = 0;
    /// <summary>
    /// Set when the decor feedback box hides, and true only if the default house had every object
    /// unlocked at that moment. It gates the close cutscene on the decor map.
    /// </summary>
    private bool _playedHouseCompleteFeedBack = false;

    private TimeLimitedDecorHouseUserDataModel _houseDataModel = null;
    /// <summary>
    /// Resolved from the current user on first access and cached, so the same data model instance
    /// serves every later call.
    /// </summary>
    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    public TimeLimitedDecorActivityController() : base() { }

    /// <summary>
    /// Records whether the feedback that just finished followed full completion of the default
    /// house.
    /// </summary>
    private void OnDecorFeedBackFinished()
    {
        _playedHouseCompleteFeedBack = GetDefaultHouseInfo().UnlockedAllObjs();
    }

    /// <summary>
    /// Reacts only to the default house's key. It then unsubscribes itself and marks both
    /// open-cutscene flags done before unlocking characters and refreshing residents, the same
    /// steps CheckActBeginBlockMapSceneAutoShow takes.
    /// </summary>
    private void OnGotHouseKey(string houseId)
    {
        if (houseId == GetDefaultHouseInfo().config.houseId)
        {
            EventManager.UnregisterEvent<string>("TLDActivity.GotHouseKey", OnGotHouseKey);   //只会触发一次
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
            CheckUnlockCharacters();
            RefreshResidentElements();
        }
    }

    public override Type GetEntryType
    {
        get
        {
            return typeof(TimeLimitedDecorActivityEntry);
        }
    }

    public override string GetEntryPrefabPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/TimeLimitedEntry.prefab";
        }
    }

    /// <summary>
    /// Each handler is unregistered before it is registered, so calling OnInited more than once
    /// does not stack a second subscription.
    /// </summary>
    protected override void OnInited()
    {
        _playedHouseCompleteFeedBack = false;
        EventManager.UnregisterEvent("TimeLimitedDecorFeedback_Box_Hide_event", OnDecorFeedBackFinished);
        EventManager.RegisterEvent("TimeLimitedDecorFeedback_Box_Hide_event", OnDecorFeedBackFinished);
        EventManager.UnregisterEvent<string>("TLDActivity.GotHouseKey", OnGotHouseKey);
        EventManager.RegisterEvent<string>("TLDActivity.GotHouseKey", OnGotHouseKey);
    }

    /// <summary>
    /// Always lists the two common bundles. When a default house exists, it adds every room bundle
    /// of the map whose MapType name matches the house id, compared case-insensitively. Enum.Parse
    /// throws if the id names no MapType member.
    /// </summary>
    protected override string[] GetDownloadResNames()
    {
        List<string> list = new List<string>();
        list.Add("timelimiteddecoractivitycommon.ab");
        list.Add("timelimiteddecoractivitymoodtexture.ab");

        string houseId = string.Empty;
        if (GetConfig().UnlockHouseIds != null && GetConfig().UnlockHouseIds.Length > 0)
        {
            houseId = GetConfig().UnlockHouseIds[0];
            MapType mapType = (MapType)Enum.Parse(typeof(MapType), houseId, true);
            list.AddRange(AreaConfig.GetAllNeedRoomAbs(mapType));   //AreaConfig的初始化需要能访问到AB包
        }
        return list.ToArray();
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.TimeLimitedDecor;
    }

    public override string GetActivityName()
    {
        return "限时装饰活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    /// <summary>
    /// Returns null when the cutscene config has no name for this house, map and completion state,
    /// so callers can treat a missing cutscene as no close cutscene.
    /// </summary>
    protected override string GetCloseCutscenePath(MapType mapType)
    {
        string cutsceneName = TimeLimitedDecorActivityCutsceneConf.Instance.GetCutsceneName(GetConfig().UnlockHouseIds[0], mapType, IsAllHouseObjsUnlocked());
        if (string.IsNullOrEmpty(cutsceneName))
        {
            return null;
        }
        return string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/Cutscenes/{0}.prefab", cutsceneName);
    }

    protected override void OnUserModelDeserialized()
    {
        InitActivityHouse();
    }

    /// <summary>
    /// Brings the default house and the activity flags into line with saved house data. It creates
    /// the house entry if absent and backfills a zero unlock time with the activity open time. A
    /// house with its key becomes the last visited one.
    /// </summary>
    private void InitActivityHouse()
    {
        if (GetConfig().UnlockHouseIds.Length > 0)
        {
            string houseId = GetConfig().UnlockHouseIds[0];
            TimeLimitedDecorHouseInfo houseInfo = houseDataModel.GetHouseInfo(houseId);
            if (houseInfo == null)
            {
                houseInfo = houseDataModel.AddUnlockHouse(houseId, GetConfig().OpenTime);
            }

            if (houseInfo != null)
            {
                if (houseInfo.unlockedTimestamp == 0)
                {
                    houseInfo.unlockedTimestamp = GetConfig().OpenTime;
                }

                if (houseInfo.gotHouseKey)
                {
                    houseDataModel.lastVisitedHouseId = houseId;
                }
            }
        }

        // Owning the key means the open cutscene has already happened, so both open flags are
        // forced on.
        TimeLimitedDecorHouseInfo defaultHouseInfo = GetDefaultHouseInfo();
        if (defaultHouseInfo != null && defaultHouseInfo.gotHouseKey)
        {
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
        }

        // A fully decorated house that is not yet closed closes the activity as completed, with
        // every cutscene flag set. The isClosed check keeps the inspiration clear from repeating
        // on later loads.
        if (defaultHouseInfo != null && defaultHouseInfo.UnlockedAllObjs() && !_userModel.isClosed)
        {
            _userModel.isClosed = true;
            _userModel.isCompleted = true;
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
            _userModel.isCloseCutsceneFinished = true;
            _userModel.isCloseCutsceneTriggered = true;
            houseDataModel.ClearInspiration();  ///活动完成了 清空活动产出的Inspiration
        }

        // After a close, reaching the main map counts as having triggered the close cutscene, so
        // CheckActOverBlockMapSceneAutoShow will not try it again.
        if (_userModel.isClosed && GameManager.Instance.IsMainMapScene())
        {
            _userModel.isCloseCutsceneTriggered = true;
        }
    }

    /// <summary>
    /// Archiving can change saved house data, so the house state and flags are rebuilt afterwards
    /// just as after deserialization.
    /// </summary>
    protected override void OnActivityArchivingHandled()
    {
        base.OnActivityArchivingHandled();
        InitActivityHouse();
    }

    /// <summary>
    /// Only matters when returning to the decor map with unspent win inspiration. The delay info
    /// handle is kept so OnMapSceneShown can remove it before playing the gain animation.
    /// </summary>
    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        if (_lastLevelWinAddedInspiration > 0 && GameManager.Instance.IsTimeLimitedDecorMap())  
        {
            houseDataModel.TryCreateInspirationPropertyView();
            
            TimeLimitedDecoActivityInspirationPropertyView inspiration = UserInfo.Current.currShowingStarPropertyView as TimeLimitedDecoActivityInspirationPropertyView;
            if (inspiration != null)
            {
                _addInspirationDelayInfo = inspiration.AddDelayInfo(float.MaxValue, _lastLevelWinAddedInspiration, false,false);//添加一个属性可以保持关卡胜利到进入地图这段时间里的属性view持续显示
            }
        }
    }

    /// <summary>
    /// Handle to the open-ended delay added in OnReadyToShowMapScene, or null when none is pending.
    /// </summary>
    PropertyViewDelayInfo<int> _addInspirationDelayInfo; 
    /// <summary>
    /// The pending amount is consumed only on the main map or the decor map. Any other scene leaves
    /// it for a later show, and each branch resets it to zero after starting its animation.
    /// </summary>
    protected override void OnMapSceneShown(MapType mapType) 
    {
        if (GameManager.Instance.IsMainMapScene())
        {
            // 主地图播放特效，飞向初始位置
            if (_lastLevelWinAddedInspiration > 0)
            {
                if (TimeLimitedDecorActivityEntry.Instance != null)
                {
                    TimeLimitedDecorActivityEntry.Instance.PlayAddInspirationAnim(_lastLevelWinAddedInspiration);
                }
                _lastLevelWinAddedInspiration = 0;
            }
        }
        else if (GameManager.Instance.IsTimeLimitedDecorMap())
        {
            // 限时装饰地图播放特效，从界面层飞到属性层
            if (_lastLevelWinAddedInspiration > 0)
            {
                TimeLimitedDecoActivityInspirationPropertyView inspiration = UserInfo.Current.currShowingStarPropertyView as
                    TimeLimitedDecoActivityInspirationPropertyView;
                if (inspiration != null)
                {
                    if(_addInspirationDelayInfo != null)
                    {
                        inspiration.RemoveDelayInfo(_addInspirationDelayInfo);
                        _addInspirationDelayInfo = null;
                    }
                    inspiration.PlayAddInspirationAnim(_lastLevelWinAddedInspiration);
                }

                _lastLevelWinAddedInspiration = 0;
            }
        }
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        _lastLevelWinAddedInspiration = 0;
    }

    /// <summary>
    /// Stores the level's inspiration as the amount already granted, so OnLevelCompleted can add
    /// only what arrives afterwards.
    /// </summary>
    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _lastLevelWinAddedInspiration = LevelController.Current.levelLog.inspiration;
            houseDataModel.AddInspiration(_lastLevelWinAddedInspiration, AddInspirationSource.LevelWin);
        }
    }

    /// <summary>
    /// Grants only the inspiration gained since the win. For example, a level log of 12 after a win
    /// that granted 10 adds 2 and moves the stored amount to 12. If the win granted nothing, the
    /// whole 12 is added.
    /// </summary>
    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        int nCoinNumber = LevelController.Current.levelLog.inspiration - _lastLevelWinAddedInspiration;   ///额外获得的灵感
        if (nCoinNumber > 0 && IsCanGetAwardsInLevel(levelStatus))
        {
            _lastLevelWinAddedInspiration = LevelController.Current.levelLog.inspiration;
            houseDataModel.AddInspiration(nCoinNumber, AddInspirationSource.LevelWin);
        }
    }

    /// <summary>
    /// While the open cutscene has been triggered and the activity is not fully finished, the
    /// cached download list is kept. Otherwise it is cleared so the new config can rebuild it.
    /// </summary>
    public override void SetConfigData(MTJSONObject data)
    {
        base.SetConfigData(data);
        if (GetUserModel().isOpenCutsceneTriggered && !IsEverythingFinished())
        {
            return;
        }
        _downloadResNames = null;  ///服务器传的配置变动导致resNames有变化时
    }

    #region Event Handles
    /// <summary>
    /// Starting the activity clears inspiration left over from earlier runs.
    /// </summary>
    protected override void OnStarted()
    {
        houseDataModel.ClearInspiration();  ///清空灵感数量
    }

    /// <summary>
    /// On the main map during the Started period, it returns true only when the key is missing and
    /// a popup manager exists, after opening the mail view. Once the key is owned, any unset
    /// open-cutscene flag is completed in place and display continues.
    /// </summary>
    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        TimeLimitedDecorHouseInfo houseInfo = GetDefaultHouseInfo();
        if (houseInfo != null)
        {
            if (GameManager.Instance.IsMainMapScene())
            {
                if (!houseInfo.gotHouseKey && PopupPanelManager.Current != null && GetPeriod() == ActivityPeriod.Started)
                {
                    TimeLimitedDecorActivityOpenMailUI.OpenView();   //打开打开邮件界面
                    return true;
                }
                else if (houseInfo.gotHouseKey && GetPeriod() == ActivityPeriod.Started)
                {
                    if (!_userModel.isOpenCutsceneTriggered || !_userModel.isOpenCutsceneFinished)  //由邮件中打开钥匙触发 限时装饰新建角色可能刷新过于频繁导致角色重建
                    {
                        _userModel.isOpenCutsceneTriggered = true;
                        _userModel.isOpenCutsceneFinished = true;
                        CheckUnlockCharacters();
                        RefreshResidentElements();
                        return false;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when the scene's automatic display must wait for a close cutscene or the
    /// give-up prompt. Every other case returns false.
    /// </summary>
    public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        TimeLimitedDecorHouseInfo houseInfo = GetDefaultHouseInfo();
        if (houseInfo != null)
        {
            if (GameManager.Instance.IsMainMapScene())  ///退回主地图时
            {
                if (!houseInfo.UnlockedAllObjs() && CheckPlayCloseCutscene() != null)   //有关闭演出
                {
                    return true;
                }
            }
            else if (GameManager.Instance.IsTimeLimitedDecorMap())  ///切换地图到活动地图(材质还未最终加载完成)
            {
                ActivityPeriod period = GetPeriod();
                ActivityStatus status = GetStatus();
                ActivityUserModel userModel = GetUserModel();

                // Requires a closed period, normal status, an untriggered close cutscene and ready
                // map items. The close cutscene then plays for a finished house only after its
                // feedback has played, and an unfinished house gets the give-up prompt instead.
                if (period == ActivityPeriod.Closed && status == ActivityStatus.Normal && !userModel.isCloseCutsceneTriggered && GetIsMapItemsReady())  ///不管有没有玩过操作的演出都触发一次关闭演出
                {
                    if (houseInfo.UnlockedAllObjs())    //客户端的数据记录中的物品都解锁了
                    {
                        if (_playedHouseCompleteFeedBack)   //已经反馈过 播放演出
                        {
                            string closePath = GetCloseCutscenePath(GameManager.Instance.User.CurrentMap);
                            if (!string.IsNullOrEmpty(closePath))
                            {
                                if (PlayCutscene(closePath, CutsceneStartType.Event) != null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        TimeLimitedDecoActivityEndPromptUI.OpenView();  ///弹框询问是否放弃
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Closing is allowed when time runs out or every house is done. Only the second case marks the
    /// activity completed.
    /// </summary>
    protected override bool GetIsCanClose()
    {
        if (_userModel.timeLeft <= 0)   //限时到
        {
            return true;
        }
        else if (IsAllHouseObjsUnlocked())  //所有装饰物品获得(玩家手动放弃或者解锁了所有物品)
        {
            _userModel.isCompleted = true;
            return true;
        }

        return false;
    }

    protected override void OnClosed(bool byServer)
    {
        houseDataModel.ClearInspiration();  ///清空灵感数量
        EventManager.ExecuteEvent("TLDActivity.Closed");
    }

    /// <summary>
    /// Houses without saved info are skipped, so they do not block the result. An empty house list
    /// yields true. For example, with houses A and B where only A has info and A is full, the
    /// result is true.
    /// </summary>
    public bool IsAllHouseObjsUnlocked()
    {
        ActivityConfig config = GetConfig();
        bool unlockAll = true;
        for (int i = 0; i < config.UnlockHouseIds.Length; i++)
        {
            string houseId = config.UnlockHouseIds[i];
            TimeLimitedDecorHouseInfo houseInfo = houseDataModel.GetHouseInfo(houseId);
            if (houseInfo != null && !houseInfo.UnlockedAllObjs())
            {
                unlockAll = false;
                break;
            }
        }
        return unlockAll;
    }
    #endregion

    #region Util Methods
    /// <summary>
    /// Returns null when the config lists no houses or the data model has no entry for the first
    /// one. Callers here null-check the result before use.
    /// </summary>
    public TimeLimitedDecorHouseInfo GetDefaultHouseInfo()
    {
        ActivityConfig config = GetConfig();
        if (config.UnlockHouseIds != null && config.UnlockHouseIds.Length > 0)
        {
            return houseDataModel.GetHouseInfo(config.UnlockHouseIds[0]);
        }
        return null;
    }

    /// <summary>
    /// Ordinal, case-sensitive comparison. A null house list yields false.
    /// </summary>
    public bool IsHouseOfActivity(string houseId)
    {
        ActivityConfig config = GetConfig();
        if (config.UnlockHouseIds != null)
        {
            for (int i = 0; i < config.UnlockHouseIds.Length; i++)
            {
                if (config.UnlockHouseIds[i].Equals(houseId, StringComparison.Ordinal))
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion

    #region api
    /// <summary>
    /// Plays the gain animation only if the currently shown star property view is the inspiration
    /// view. Otherwise it does nothing.
    /// </summary>
    public void PlayAddInspiration(int inspirationNum)
    {
        TimeLimitedDecoActivityInspirationPropertyView inspiration = UserInfo.Current.currShowingStarPropertyView as
            TimeLimitedDecoActivityInspirationPropertyView;
        if (inspiration != null)
        {
            inspiration.PlayAddInspirationAnim(inspirationNum);
        }
    }
    #endregion
}

public class TimeLimitedDecorActivityUserModel : ActivityUserModel
{
    public TimeLimitedDecorActivityUserModel() : base() { }

    /// <summary>
    /// Passes clear as true once the activity has closed and its close cutscene has been triggered,
    /// whatever the caller requested.
    /// </summary>
    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        return base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
    }

    public override void Reset()
    {
        base.Reset();
    }
}

/// <summary>
/// Per-house player state: the key, unlocked object ids, clean-task flag and display count. It also
/// holds that house's object config items, filtered once at construction.
/// </summary>
public class TimeLimitedDecorHouseInfo
{
    private bool _gotHouseKey = false;
    private long _unlockedTimestamp = 0;
    private List<string> _unlockedObjIds = new List<string>();
    private bool _finishedCleanTask = false;
    private int _lastDisplayObjCount = 0;  ///离开地图时上一回合保存起来用于动画

    private TimeLimitedDecorActivityHouseConfItem _config = null;
    private Dictionary<string, TimeLimitedDecorActivityObjConfItem> _allObjConfItemDict = new Dictionary<string, TimeLimitedDecorActivityObjConfItem>();
    private List<TimeLimitedDecorActivityObjConfItem> _allObjConfItems = new List<TimeLimitedDecorActivityObjConfItem>();

    /// <summary>
    /// Takes every object config item whose houseId matches this house. A repeated objectId keeps
    /// the last item in the dictionary while the list holds all entries, and TotalObjCount counts
    /// the list.
    /// </summary>
    public TimeLimitedDecorHouseInfo(TimeLimitedDecorActivityHouseConfItem config)
    {
        _config = config;

        List<TimeLimitedDecorActivityObjConfItem> arr = TimeLimitedDecorActivityObjConf.Instance.objConfItems;
        for (int i = 0; i < arr.Count; i++)
        {
            TimeLimitedDecorActivityObjConfItem item = arr[i];
            if (item.houseId.Equals(_config.houseId))
            {
                _allObjConfItemDict[item.objectId] = item;
                _allObjConfItems.Add(item);
            }
        }
    }

    public long unlockedTimestamp
    {
        get { return _unlockedTimestamp; }
        set { _unlockedTimestamp = value; }
    }

    public bool finishedCleanTask
    {
        get { return _finishedCleanTask; }
        set { _finishedCleanTask = value; }
    }

    /// <summary>
    /// True only when the key is owned, objects remain locked, the activity controller exists and
    /// is in the Started period, and this house belongs to it.
    /// </summary>
    public bool isOpen
    {
        get
        {
            if (gotHouseKey && !UnlockedAllObjs())
            {
                TimeLimitedDecorActivityController activityCtrl = ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
                if (activityCtrl != null)
                {
                    if (activityCtrl.GetPeriod() == ActivityPeriod.Started && _config != null && activityCtrl.IsHouseOfActivity(_config.houseId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public TimeLimitedDecorActivityHouseConfItem config
    {
        get { return _config; }
    }

    public List<string> unlockedObjIds
    {
        get { return _unlockedObjIds; }
    }

    public List<TimeLimitedDecorActivityObjConfItem> allObjConfItems
    {
        get { return _allObjConfItems; }
    }

    public bool gotHouseKey
    {
        get
        {
            return _gotHouseKey;
        }
        set
        {
            if (_gotHouseKey != value)
            {
                _gotHouseKey = value;
            }
        }
    }

    public int lastDisplayObjCount
    {
        get { return _lastDisplayObjCount; }
        set { _lastDisplayObjCount = value; }
    }

    /// <summary>
    /// Compares counts only. A house with no configured objects and nothing unlocked counts as
    /// fully unlocked.
    /// </summary>
    public bool UnlockedAllObjs()
    {
        return UnlockedObjCount() == TotalObjCount();
    }

    public bool HasObj(string objId)
    {
        return _allObjConfItemDict.ContainsKey(objId);
    }

    /// <summary>
    /// Accepts only ids configured for this house and not yet unlocked, and returns whether the
    /// list changed. Deserialization relies on this to drop unknown and duplicate ids.
    /// </summary>
    public bool AddUnlockObj(string objId)  ///死物品
    {
        if (HasObj(objId) && !_unlockedObjIds.Contains(objId))
        {
            _unlockedObjIds.Add(objId);
            return true;
        }
        return false;
    }

    public bool IsObjUnlocked(string objId)
    {
        return _unlockedObjIds.Contains(objId);
    }

    public int UnlockedObjCount() 
    {
        return unlockedObjIds.Count ; 
    }

    public int TotalObjCount()
    {
        return _allObjConfItems.Count;
    }

    public TimeLimitedDecorActivityObjConfItem GetObjConfItem(string objId)
    {
        TimeLimitedDecorActivityObjConfItem item = null;
        _allObjConfItemDict.TryGetValue(objId, out item);
        return item;
    }

    /// <summary>
    /// Unknown objects cost int.MaxValue, a value no int amount exceeds.
    /// </summary>
    public int GetObjCost(string objId)
    {
        TimeLimitedDecorActivityObjConfItem item = GetObjConfItem(objId);
        if (item != null)
        {
            return item.cost;
        }
        return int.MaxValue;
    }

    /// <summary>
    /// Ids, timestamp and key are always written. The clean-task flag and display count are added
    /// only for the Phone serialize type.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject houseInfo = MTJSONObject.CreateDict();
        MTJSONObject unlockedObjIds = MTJSONObject.CreateList();
        houseInfo.Add("unlockedObjIds", unlockedObjIds);
        houseInfo.Add("unlockedTimestamp", unlockedTimestamp);
        houseInfo.Add("gotHouseKey", gotHouseKey);
        for (int i = 0; i < _unlockedObjIds.Count; i++)
        {
            unlockedObjIds.Add(_unlockedObjIds[i]);
        }
        if (type == UserDataSerializeType.Phone)
        {
            houseInfo.Add("finishedCleanTask", finishedCleanTask);
            houseInfo.Add("lastDisplayObjCount", lastDisplayObjCount);
        }
        return houseInfo;
    }

    /// <summary>
    /// A null payload resets the house. Otherwise unlocked ids are replaced through AddUnlockObj,
    /// and a missing timestamp keeps the current value.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject houseInfoJson, UserDataDeserializeType type)
    {
        if (houseInfoJson != null)
        {
            unlockedObjIds.Clear();
            MTJSONObject ids = houseInfoJson.Get("unlockedObjIds");
            if (ids != null)
            {
                List<MTJSONObject> idList = ids.list;
                if (idList != null)
                {
                    for (int j = 0; j < idList.Count; j++)
                    {
                        AddUnlockObj(idList[j].s);
                    }
                }
            }

            unlockedTimestamp = houseInfoJson.GetLong("unlockedTimestamp", unlockedTimestamp);
            // Any unlocked object implies the key was obtained, even when the saved flag is false
            // or absent.
            gotHouseKey = houseInfoJson.GetBool("gotHouseKey", false) || UnlockedObjCount() > 0;
            if (type == UserDataDeserializeType.Normal)
            {
                finishedCleanTask = houseInfoJson.GetBool("finishedCleanTask", false);
                // A missing display count defaults to the unlocked count, so no pending progress
                // animation is assumed.
                lastDisplayObjCount = houseInfoJson.GetInt("lastDisplayObjCount", UnlockedObjCount()) ;
            }

            if (UnlockedObjCount() > 0)
            {
                finishedCleanTask = true;  ///容错 有解锁的东西 将清理的那个东西view清理掉
            }
        }
        else
        {
            Reset();
        }
    }

    public void Reset()
    {
        gotHouseKey = false;
        finishedCleanTask = false;
        unlockedTimestamp = 0;
        lastDisplayObjCount = 0;
        unlockedObjIds.Clear();
    }

    /// <summary>
    /// With isLast, one unlocked object is subtracted to give the progress before the latest
    /// unlock. For example, 3 of 10 gives 0.2 instead of 0.3, and 0 unlocked gives -0.1. A house
    /// with no configured objects returns 0.
    /// </summary>
    public float GetProgress(bool isLast)
    {
        if (_allObjConfItems == null || _unlockedObjIds == null || _allObjConfItems.Count == 0)
        {
            return 0f;
        }
        if (isLast)
        {
            return (_unlockedObjIds.Count - 1f) / _allObjConfItems.Count;
        }
        return (float)_unlockedObjIds.Count /  _allObjConfItems.Count;
    }
}
