/*
 * Keeps one controller per activity type in a list sorted by configured priority, builds those
 * controllers from stored and server activity configs, and passes game, level, scene, pause and
 * task events on to each of them. At start-up it reads the cached config, keeps the newest entry
 * per type and builds controllers from those entries. After each entry into the normal map it asks
 * the server for valid IDs. It then closes running activities whose IDs the server no longer
 * lists, requests details for IDs that are new or newer, and rebuilds controllers from the reply.
 * A lock flag allows only one server round trip at a time and is cleared by every success and
 * failure callback. LateUpdate refreshes controllers once the map scene has been reached, and time
 * spent paused is applied as one refresh on resume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using MTDictionary = QuabeRex.Utils.MTJSONObject;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Singleton that also serves as an order action. The ascending-priority order of _actStructList
/// decides which controller is handled first in every loop here, including the auto-show passes in
/// Execute.
/// </summary>
public class ActivityManager : QuabeRex.Singleton<ActivityManager>, IOrderAction
{
    #region variables

    public const string EVT_ACTIVITY_START_CUTSCENE_FINISH = "ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH";
    public const string EVT_ACTIVITY_PRE_START = "ActivityManager.EVT_ACTIVITY_PRE_START";
    public const string EVT_ACTIVITY_START = "ActivityManager.EVT_ACTIVITY_START";
    public const string EVT_ACTIVITY_CLOSE = "ActivityManager.EVT_ACTIVITY_CLOSE";
    public const string EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE = "ActivityManager.EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE";

    /// <summary>
    /// Stays false until the first OnReadyToEnterMapScene. Until then LateUpdate does no refresh
    /// and OnAppPause records no pause time.
    /// </summary>
    private bool _canRefresh = false;
    /// <summary>
    /// Set by OnAppPause. While true, LateUpdate skips refreshing.
    /// </summary>
    private bool _isPaused = false;
    /// <summary>
    /// Time.realtimeSinceStartup when the pause began, or when refreshing became allowed during a
    /// pause. Resume subtracts it to get the elapsed time.
    /// </summary>
    private float _pauseTime = 0;

    /// <summary>
    /// Sorted by activityPriority, ascending. Holds at most one entry per ActivityType, because
    /// GetController adds an entry only after its lookup finds none.
    /// </summary>
    private List<ActivityStruct> _actStructList = new List<ActivityStruct>();
    private ActivityConfigDataModel _confDataModel = new ActivityConfigDataModel();
    /// <summary>
    /// Assigned in OnGameInited. Its Data is keyed by the activity ID as a string.
    /// </summary>
    private ActivityUserDataModel _userDataModel;
    /// <summary>
    /// Rebuilt from scratch by each UpdateActivitiesInfo call, holding the IDs kept in that pass.
    /// RequestActivityList sends it to the server. It is null until the first update.
    /// </summary>
    private MTDictionary _localActivityIDs;
    /// <summary>
    /// One LevelStatus per level group. AddLevelStatus replaces the entry for a group rather than
    /// adding a second one.
    /// </summary>
    private Dictionary<LevelGroupType, LevelStatus> _levelStatuses = new Dictionary<LevelGroupType, LevelStatus>();

    /// <summary>
    /// Makes the non-blocking auto-show pass in Execute run once per map entry.
    /// OnFinishedEnterMapScene clears it again.
    /// </summary>
    private bool _isNoBlockAutoShowTriggered = false;
    /// <summary>
    /// Set after the catch-up refresh on resume so that the next LateUpdate, whose delta may span
    /// the pause, does not add the paused time a second time.
    /// </summary>
    private bool _isSkipFrame = false;

    /// <summary>
    /// True while a server ID or info request is in flight. Each response or failure callback
    /// clears it, and an empty follow-up request clears it too.
    /// </summary>
    private bool _isServerSyncLocked = false;

    #endregion

    #region methods

    public List<ActivityStruct> AllActivityStructs
    {
        get { return _actStructList; }
    }

    /// <summary>
    /// Order matters here. The config is deserialized before it is deduplicated, and the user data
    /// model is fetched before UpdateActivitiesInfo reads it. A serverTime of 0 skips the
    /// time-window check, so cached configs are considered even when they lie outside their window.
    /// </summary>
    public void OnGameInited()
    {
        _confDataModel.Deserialize();
        EventManager.RegisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, Reset);

        this._userDataModel = GameManager.Instance.User.GetDataModel<ActivityUserDataModel>();
        // Only the entry with the highest activityID per type reaches UpdateActivitiesInfo. For
        // example, cached A:4 and A:9 leave only A:9.
        UpdateActivitiesInfo(DeDuplicateActivities2(_confDataModel.Data.list), 0);
    }

    #region 创建活动控制器
    /// <summary>
    /// Scans the list first and returns any existing controller, whatever autoCreate says. When
    /// autoCreate is set and none exists, the switch maps the type to a concrete controller class.
    /// Feature_Spring_Sale and unmapped types produce null and add nothing.
    /// </summary>
    public ActivityController GetController(ActivityType type, bool autoCreate = false)
    {
        // find existed controllers first
        foreach (ActivityStruct item in _actStructList)
        {
            if (item.actType == type)
                return item.actController;
        }
        // Lookup-only callers, which pass false, never create controllers. The list grows only
        // through autoCreate callers such as UpdateActivitiesInfo.
        if (!autoCreate)
            return null;
        // create new controller if it's not exist
        ActivityController newController = null;
        switch (type)
        {
            case ActivityType.DailyEvent_FoodTruck_B:
                newController = new FoodTruckActivityController();
                break;
            case ActivityType.DailyEvent_Balloon_A:
                newController = new BalloonActivityController();
                break;
            case ActivityType.DailyEvent_LuckyStreak:
                newController = new LuckyStreakActivityController();
                break;
            case ActivityType.BranchLevelEvent:
                newController = new BeachActivityController();
                break;
            case ActivityType.DailyEvent_Ducks:
                newController = new FindDucksActivityController();
                break;
            case ActivityType.feature_promotion_amazon:
                newController = new AmazonFeaturePromotionController();
                break;
            case ActivityType.Apple_Feature_0801:
                newController = new IOSFeaturePromotionController();
                break;
            case ActivityType.ToyCarEvent:
                newController = new ToyCarRacingActivityController();
                break;
            case ActivityType.HappyCooking:
                newController = new BakeActivityController();
                break;
            case ActivityType.Halloween_Event_A:
                newController = new HalloweenActivityController();
                break;
            case ActivityType.Feature_Halloween_Blackcat:
                newController = new HalloweenBlackCatController();
                break;
            case ActivityType.Feature_DayofDead:
                newController = new DayOfTheDeadPromotionController();
                break;
            case ActivityType.DailyEvent_GuitarStreak:
                newController = new GuitarStreakActivityController();
                break;
            case ActivityType.ChristmasLogin:
                newController = new ChristmasLoginActivityController();
                break;
            case ActivityType.Feature_Thanksgiving_Sale:
                newController = new ThanksGivingSaleActivityController();
                break;
            case ActivityType.SnowballEvent:
                newController = new SnowBallActivityController();
                break;
            case ActivityType.BoardGame:
                newController = new BoardGameActivityController();
                break;
            case ActivityType.Feature_NewYear_Sale:
                newController = new NewYearActivityController();
                break;
            case ActivityType.Feature_Christmas_Sale:
                newController = new ChristmasSaleActivityController();
                break;
            case ActivityType.Feature_Winter_Sale:
                newController = new WinterSaleActivityController();
                break;
            case ActivityType.TimeLimitedDecor:
                newController = new TimeLimitedDecorActivityController();
                break;
            case ActivityType.ValentineSale:
                newController = new ValentineSaleActivityController();
                break;
            case ActivityType.Combination_Sofa_Sale:
                newController = new CombinationSofaSaleActivityController();
                break;
            case ActivityType.Combination_Tea_Sale:
                newController = new CombinationTeaSaleActivityController();
                break;
            case ActivityType.Combination_Clock_Sale:
                newController = new CombinationClockSaleActivityController();
                break;
            case ActivityType.Combination_Package_Sale:
                newController = new CombinationPackageSaleActivityController();
                break;
            case ActivityType.Feature_Spring_Sale:
                break;
            case ActivityType.SaveMoney_B:
                newController = new SaveMoneyActivityController();
                break;
            case ActivityType.AnimalballEvent:
                newController = new AnimalBallActivityController();
                break; 
            case ActivityType.Feature_Easter_Sale:
                newController = new EasterSaleActivityController();
                break;
            case ActivityType.MonkeyBoxSale:
                newController = new MonkeyBoxSaleController();
                break;
            case ActivityType.Feature_Mother_Sale:
                newController = new MothersDaySaleController();
                break;
            case ActivityType.Feature_Father_Sale:
                newController = new FathersDaySaleActivityController();
                break;
            case ActivityType.JuicerEvent:
                newController = new JuicerActivityController();
                break;
            case ActivityType.DailyWinEvent:
                newController = new DailyWinActivityController();
                break;
            case ActivityType.Feature_Summer_Sale:
                newController = new SummerSaleActivityController();
                break;
            case ActivityType.OpenPresent:
                newController = new OpenPresentActivityController();
                break;
            default:
                newController = null;
                break;
        }
        if (newController != null)
        {
            // The struct constructor looks up the open item, and its activityPriority drives the
            // re-sort below.
            ActivityStruct newStruct = new ActivityStruct(type, newController);
            _actStructList.Add(newStruct);
            // Re-sorted after each insert to keep ascending priority. For example, inserting
            // priority 2 into [1, 5] gives [1, 2, 5]. List.Sort is unstable, so entries with equal
            // priority may swap places.
            _actStructList.Sort((item1, item2) => item1.actOpenItem.activityPriority.CompareTo(item2.actOpenItem.activityPriority));
        }
        return newController;
    }
    /// <summary>
    /// Returns null both when no controller exists and when the controller is not of type T.
    /// </summary>
    public T GetController<T>(ActivityType type, bool autoCreate = false) where T : ActivityController
    {
        ActivityController controller = GetController(type, autoCreate);
        if (controller != null && controller is T)
            return controller as T;
        else
            return null;
    }
    #endregion 创建活动控制器

    #region IOrderAction
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Activity;
    }
    /// <summary>
    /// Runs four passes in a fixed order, and only controllers whose status is Normal or
    /// ReadyToStart take part. The non-blocking pass runs once per map entry and only in the active
    /// main map scene. The UI-blocking, then over-blocking, then begin-blocking passes each return
    /// true at the first controller that claims the slot, so an earlier (higher-priority) activity
    /// wins and later passes are skipped.
    /// </summary>
    public bool Execute()
    {
        MapType currentMapType = GameManager.Instance.User.CurrentMap;
        if (!_isNoBlockAutoShowTriggered && GameManager.Instance.IsActiveMainMapScene())
        {
            foreach (var item in _actStructList)
            {
                if (item != null && item.actController != null)
                {
                    var activityState = item.actController.GetStatus();
                    if (activityState == ActivityStatus.Normal || activityState == ActivityStatus.ReadyToStart)
                        item.actController.CheckNoBlockMapSceneAutoShow(currentMapType);
                }
            }
            // Set even when no controller showed anything, so the non-blocking checks are not
            // repeated until the next map entry.
            _isNoBlockAutoShowTriggered = true;
        }

        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
            {
                var activityState = item.actController.GetStatus();
                if (activityState == ActivityStatus.Normal || activityState == ActivityStatus.ReadyToStart)
                {
                    if (item.actController.CheckActUIBlockMapSceneAutoShow(currentMapType))
                        return true;
                }
            }
        }

        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
            {
                var activityState = item.actController.GetStatus();
                if (activityState == ActivityStatus.Normal || activityState == ActivityStatus.ReadyToStart)
                {
                    if (item.actController.CheckActOverBlockMapSceneAutoShow(currentMapType))
                        return true;
                }
            }
        }

        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
            {
                var activityState = item.actController.GetStatus();
                if (activityState == ActivityStatus.Normal || activityState == ActivityStatus.ReadyToStart)
                {
                    // The begin-blocking check applies only while the period is Started.
                    if (item.actController.GetPeriod() == ActivityPeriod.Started && item.actController.CheckActBeginBlockMapSceneAutoShow(currentMapType))
                        return true;
                }
            }
        }
        return false;
    }
    #endregion

    #region 状态保存
    /// <summary>
    /// Saves the config model and sends the user data with SerializeToServer. Both are
    /// null-checked, because _userDataModel is unset before OnGameInited.
    /// </summary>
    public void SerializeToJson()
    {
        if (_confDataModel != null)
            _confDataModel.Serialize();
        if (_userDataModel != null)
            _userDataModel.SerializeToJson(UserDataSerializeType.SerializeToServer);
    }
    #endregion


    #region 数据回调

    /// <summary>
    /// Both sides are reduced to the highest ID per type. For example, server {A:7, B:3} against
    /// local {A:5, C:2}. A (5 vs 7) and C (missing) count as closed or deleted, and their live
    /// controllers are closed if they still run those IDs. Requests then go out only for server IDs
    /// newer than the local ones, so A:7 and B:3 are requested.
    /// </summary>
    public void OnResponseActivityIDs(List<MTDictionary> serverActivityIDs, long serverTime)
    {
        Dictionary<ActivityType, int> deduplicatedActivityIds = DeDuplicateActivities(serverActivityIDs);
        Dictionary<ActivityType, int> processedLocalActivities = new Dictionary<ActivityType, int>();
        if (_confDataModel != null && _confDataModel.Data != null)
        {
            Dictionary<ActivityType, int> deduplicatedLocalIds = DeDuplicateActivities(_confDataModel.Data.list);
            foreach (var item in deduplicatedLocalIds)
            {
                var id = item.Value;
                var actType = item.Key;
                // True when the server no longer lists the type at all, or lists a different ID
                // for it.
                bool isIdMarkedAsClosedOrDeleted = !deduplicatedActivityIds.ContainsKey(actType) || deduplicatedActivityIds[actType] != id;
                if (isIdMarkedAsClosedOrDeleted)
                {
                    var actCont = GetController(actType, false);
                    // Closes the controller only if it is running this exact config ID and is not
                    // already Closed, which avoids closing a newer activity of the same type.
                    if (actCont != null && actCont.GetConfig().Id == id && actCont.GetPeriod() != ActivityPeriod.Closed)
                    {
                        if (!deduplicatedActivityIds.ContainsKey(actType))
                            MTDebug.LogToFile("#<DEDUPLICATE># actType:{0}, id:{1}", actType, id);
                        actCont.UnnormalClose(serverTime, ActivityUnnormalCloseType.Server);
                    }
                }
                // Records the local ID per type, keeping the larger one, for the comparison with
                // the server IDs below.
                if (processedLocalActivities.ContainsKey(actType))
                {
                    if (processedLocalActivities[actType] < id)
                        processedLocalActivities[actType] = id;
                }
                else
                    processedLocalActivities.Add(actType, id);
            }
        }
        // Persists the closes before the follow-up request goes out.
        SerializeToJson();

        MTDictionary activityIds = MTDictionary.CreateList();
        foreach (var kvp in deduplicatedActivityIds)
        {
            // Skipped when the local side already has this ID or a newer one. For example, local
            // A:7 against server A:7 is not requested again.
            if (processedLocalActivities.ContainsKey(kvp.Key) && processedLocalActivities[kvp.Key] >= kvp.Value)
                continue;
            MTDebug.LogToFile("#<DEDUPLICATE># request act:{0}", kvp.Key);
            activityIds.Add(kvp.Value);
        }
        // An empty request list clears the sync lock instead of calling the server.
        RequestOpenedActivitiesInfo(activityIds);
    }

    public void OnResponseActivityIDsFailed()
    {
        // Clearing the lock lets the next map entry retry the request.
        _isServerSyncLocked = false;
    }

    public void OnResponseActivitiesInfo(List<MTDictionary> activities, long serverTime)
    {
        // Controllers are rebuilt with the real server time before the lock clears, so the
        // time-window checks apply to this data.
        UpdateActivitiesInfo(activities, serverTime);
        _isServerSyncLocked = false;
    }

    public void OnResponseActivitiesInfoFailed()
    {
        _isServerSyncLocked = false;
    }

    #endregion

    #region 不同的活动出现过程
    /// <summary>
    /// Subset check on the period flags, true when the period contains no bits outside the listed
    /// set. Started, Completed and Started|Completed pass, while Closed fails. A value with no bits
    /// set also passes.
    /// </summary>
    public static bool IsStarted2Completed(ActivityPeriod period)
    {
        // Started - Completed
        return ((period & (ActivityPeriod.Started | ActivityPeriod.Completed)) == period);
    }

    /// <summary>
    /// Same subset check, with Completed_Closing added to the allowed flags.
    /// </summary>
    public static bool IsStarted2TimeUp(ActivityPeriod period)
    {
        // Started - Completed - Completed_Closing
        return ((period & (ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.Completed_Closing)) == period);
    }

    /// <summary>
    /// Same subset check, with PreStarted ahead of the Started-to-Completed_Closing flags.
    /// </summary>
    public static bool IsPreStarted2TimeUp(ActivityPeriod period)
    {
        // 活动预开始 - 活动开始 - 活动进行中
        // PreStarted  - Started - Completed - Completed_Closing
        return ((period & (ActivityPeriod.PreStarted | ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.Completed_Closing)) == period);
    }

    /// <summary>
    /// Same subset check, with Completed_Closed added. GetAllRes uses it to choose which
    /// controllers report resources.
    /// </summary>
    public static bool IsStarted2Closed(ActivityPeriod period)
    {
        // 活动开始 - 活动进行中 - 活动完成 - 活动预关闭 - 活动已关闭
        // Started - Completed - Completed_Closing - Completed_Closed
        return ((period & (ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.Completed_Closing | ActivityPeriod.Completed_Closed)) == period);
    }

    /// <summary>
    /// Same subset check, with Opened ahead of the Started-to-Completed_Closing flags.
    /// </summary>
    public static bool IsOpened2TimeUp(ActivityPeriod period)
    {
        // Opened - Started - Completed - Completed_Closing
        return ((period & (ActivityPeriod.Opened | ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.Completed_Closing)) == period);
    }
    #endregion 不同的活动出现过程

    #region 活动管理
    /// <summary>
    /// Passes the call to every controller in priority order. The level and scene handlers below
    /// follow the same pattern.
    /// </summary>
    public void OnUserLogin(bool launch)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnUserLogin(launch);
        }
    }

    public void OnLevelStart(LevelStatus levelStatus)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnLevelStart(levelStatus);
        }
    }

    public void OnLevelWin(LevelStatus levelStatus)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnLevelWin(levelStatus);
        }
    }

    public void OnLevelComplete(LevelStatus levelStatus)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnLevelCompleted(levelStatus);
        }
    }

    public void OnLevelLeaveWithoutMove(LevelStatus levelStatus)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnLevelLeavedWithoutMove(levelStatus);
        }
    }

    /// <summary>
    /// Removing first keeps Dictionary.Add from throwing when the group already has a status.
    /// </summary>
    public void AddLevelStatus(LevelGroupType type, int level)
    {
        RemoveLevelStatus(type);
        this._levelStatuses.Add(type, new LevelStatus(GameManager.Instance.User, level, type));
    }
    public void RemoveLevelStatus(LevelGroupType type)
    {
        if (this._levelStatuses.ContainsKey(type))
            this._levelStatuses.Remove(type);
    }
    public LevelStatus GetLevelStatus(LevelGroupType type)
    {
        if (!this._levelStatuses.ContainsKey(type))
            return null;
        return this._levelStatuses[type];
    }

    /// <summary>
    /// Returns the first status whose level number matches, across all groups. If two groups share
    /// a number, the result depends on dictionary enumeration order.
    /// </summary>
    public LevelStatus GetLevelStatus(int level)
    {
        foreach (var item in _levelStatuses)
        {
            if (item.Value.Level == level)
                return item.Value;
        }
        return null;
    }


    /// <summary>
    /// Only the beach and Halloween groups map to controllers. Other groups, or a controller that
    /// does not exist yet, return -1.
    /// </summary>
    public int GetNextLevelId(LevelGroupType type)
    {
        ActivityController actCtl = null;
        switch (type)
        {
            case LevelGroupType.BeachActivity:
                actCtl = GetController(ActivityType.BranchLevelEvent, false);
                break;
            case LevelGroupType.HalloweenActivity:
                actCtl = GetController(ActivityType.Halloween_Event_A, false);
                break;
        }
        if (actCtl != null)
            return actCtl.GetNextLevelId();
        return -1;
    }

    #endregion 活动管理

    #region 重要接口

    /// <summary>
    /// True when every controller passes its start condition, and also true when the list is empty.
    /// The loop stops at the first failure.
    /// </summary>
    public bool GetIsAllActivityPassed(UserModel user)
    {
        bool bResult = true;
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
            {
                bool bIsPass = item.actController.GetIsStartConditionPassed(user);
                if (!bIsPass)
                    return false;
            }
        }
        return bResult;
    }
    /// <summary>
    /// Reports Closed when no controller exists for the type. GetActivityPeriod below behaves the
    /// same way.
    /// </summary>
    public ActivityPeriod GetPeriod(ActivityType type)
    {
        var actCtl = GetController(type, false);
        if (actCtl != null)
            return actCtl.GetPeriod();
        else
            return ActivityPeriod.Closed;
    }

    /// <summary>
    /// Reports Undefined when no controller exists.
    /// </summary>
    public ActivityStatus GetStatus(ActivityType type)
    {
        var actCtl = GetController(type, false);
        if (actCtl != null)
            return actCtl.GetStatus();
        else
            return ActivityStatus.Undefined;
    }



    public ActivityConfigDataModel GetConfigDataModel()
    {
        return _confDataModel;
    }

    public ActivityUserDataModel GetUserDataModel()
    {
        return _userDataModel;
    }

    public ActivityConfig GetConfig(ActivityType activityType)
    {
        var actCtl = GetController(activityType, false);
        if (actCtl != null)
            return actCtl.GetConfig();
        return null;
    }
    public ActivityUserModel GetUserModel(ActivityType type)
    {
        var actCtl = GetController(type, false);
        if (actCtl == null)
            return null;
        return actCtl.GetUserModel();
    }
    public T GetUserModel<T>(ActivityType type) where T : ActivityUserModel
    {
        ActivityUserModel model = GetUserModel(type);
        if (model != null && model is T)
            return model as T;
        else
            return null;
    }

    /// <summary>
    /// False both when no controller exists and when its resources are not ready.
    /// </summary>
    public bool GetIsResReady(ActivityType activityType)
    {
        var actCtl = GetController(activityType, false);
        return actCtl != null && actCtl.IsResReady;
    }

    public ActivityPeriod GetActivityPeriod(ActivityType type)
    {
        var actCtl = GetController(type, false);
        if (actCtl != null)
            return (actCtl.GetPeriod());
        else
            return ActivityPeriod.Closed;
    }

    public bool IsCanGetAwardsInLevel(ActivityType type, LevelStatus levelStatus)
    {
        var actCtl = GetController(type, false);
        if (actCtl != null)
            return actCtl.IsCanGetAwardsInLevel(levelStatus);
        return false;
    }

    public bool IsNeedShowLevelAwardsUI(ActivityType type, LevelStatus levelStatus)
    {
        var actCtl = GetController(type, false);
        if (actCtl != null)
            return (actCtl.IsNeedShowLevelAwardsUI(levelStatus));
        return false;
    }

    public bool GetIsShowMapEntry(ActivityType type)
    {
        var actCtl = GetController(type, false);
        if (actCtl != null)
            return actCtl.GetIsCanShowMapEntry();
        else
            return false;
    }

    /// <summary>
    /// Finds the controller with the largest user startTime, breaking ties with the larger config
    /// OpenTime, then tests whether it is the requested type. For example, A(start 100, open 50)
    /// and B(start 100, open 80) make B the latest. If no controller beats the initial zeros, the
    /// result stays Undefined.
    /// </summary>
    public bool GetIsLatestActivity(ActivityType type)
    {
        long preOpenAt = 0;
        long startAt = 0;
        ActivityType latestOne = ActivityType.Undefined;
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
            {
                var userModel = item.actController.GetUserModel();
                var actConfig = item.actController.GetConfig();

                long tempPreOpenAt = userModel.startTime;
                long tempBeginAt = actConfig.OpenTime;
                if (tempPreOpenAt > startAt || (tempPreOpenAt == startAt && tempBeginAt > preOpenAt))
                {
                    preOpenAt = tempBeginAt;
                    startAt = tempPreOpenAt;

                    latestOne = item.actController.GetActivityType();
                }
            }
        }

        return latestOne == type;
    }

    /// <summary>
    /// int.MaxValue stands for "no controller" here. The time getters below use long.MaxValue, and
    /// the time-left getters use 0.
    /// </summary>
    public int GetConfigID(ActivityType activityType)
    {
        var actCofig = GetConfig(activityType);
        if (actCofig != null)
            return actCofig.Id;
        else
            return int.MaxValue;
    }

    public long GetConfigPreOpenTime(ActivityType activityType)
    {
        var actCofig = GetConfig(activityType);
        if (actCofig != null)
            return actCofig.PreOpenTime;
        else
            return long.MaxValue;
    }

    public long GetPreStartTime(ActivityType activityType)
    {
        var actUserModel = GetUserModel(activityType);
        if (actUserModel != null)
            return actUserModel.preStartTime;
        else
            return long.MaxValue;
    }

    public long GetConfigOpenTime(ActivityType activityType)
    {
        var actCofig = GetConfig(activityType);
        if (actCofig != null)
            return actCofig.OpenTime;
        else
            return long.MaxValue;
    }
    public long GetStartTime(ActivityType activityType)
    {
        var actUserModel = GetUserModel(activityType);
        if (actUserModel != null)
            return actUserModel.startTime;
        else
            return long.MaxValue;
    }
    public double GetTimeLeft(ActivityType activityType)
    {
        var actUserModel = GetUserModel(activityType);
        if (actUserModel != null)
            return actUserModel.timeLeft;
        else
            return 0;
    }
    public double GetTimeLeftForDisplay(ActivityType activityType)
    {
        var actUserModel = GetUserModel(activityType);
        if (actUserModel != null)
            return actUserModel.timeLeftForDisplay;
        else
            return 0;
    }

    /// <summary>
    /// Returns the config ID only while the period is within Started and Completed, and -1
    /// otherwise.
    /// </summary>
    public int GetGoingOnActivityId(ActivityType activityType)
    {
        var actCofig = GetController(activityType);
        if (actCofig != null && IsStarted2Completed(actCofig.GetPeriod()))
            return actCofig.GetConfig().Id;
        else
            return -1;
    }

    /// <summary>
    /// Looks only at configs of this type whose user data is closed and had its open cutscene
    /// triggered. It picks the largest startAt, breaking ties with the larger activityID. For
    /// example, IDs 3(startAt 10) and 4(startAt 10) pick 4. It returns [config, userData], or null
    /// when none qualifies.
    /// </summary>
    public MTDictionary[] GetLastCloseConfigAndUserData(ActivityType type)
    {
        MTDictionary lastConfig = null;
        MTDictionary lastUserData = null;
        if (_confDataModel != null && _confDataModel.Data != null && _confDataModel.Data.list != null && _userDataModel != null && _userDataModel.Data != null)
        {
            List<MTDictionary> configDicList = _confDataModel.Data.list;
            MTDictionary userDataDic = _userDataModel.Data;
            foreach (var item in configDicList)
            {
                if (item != null && item.GetString("type", string.Empty) == type.ToString())
                {
                    // User data is keyed by the activity ID as a string, the same key that
                    // UpdateActivitiesInfo uses.
                    MTDictionary tmp = userDataDic.Get(item.GetInt("activityID", 0).ToString());
                    if(tmp != null && tmp.GetBool("isClosed", false) && tmp.GetBool("isOpenCutsceneTriggered", false))
                    {
                        if (lastConfig == null)
                        {
                            lastConfig = item;
                            lastUserData = tmp;
                        }
                        else
                        {
                            if (item.GetLong("startAt", 0) > lastConfig.GetLong("startAt", 0))
                            {
                                lastConfig = item;
                                lastUserData = tmp;
                            }
                            else if (item.GetLong("startAt", 0) == lastConfig.GetLong("startAt", 0))
                            {
                                if (item.GetInt("activityID", 0) > lastConfig.GetInt("activityID", 0))
                                {
                                    lastConfig = item;
                                    lastUserData = tmp;
                                }
                            }
                        }
                    }
                }
            }
        }
        if (lastConfig != null && lastUserData != null)
            return new MTDictionary[] { lastConfig, lastUserData };
        return null;
    }

    /// <summary>
    /// Collects download resource names from controllers in Started to Completed_Closed, with no
    /// duplicates. With onlyMissing set, only names the asset bundle manager reports as missing are
    /// kept.
    /// </summary>
    public List<string> GetAllRes(bool onlyMissing)
    {
        List<string> resNames = new List<string>();
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null && IsStarted2Closed(item.actController.GetPeriod()))
            {
                var names = item.actController.GetAllDownloadResNames();
                foreach (var name in names)
                {
                    // The Contains check on a list removes names shared by several activities. The
                    // cost grows with the square of the name count.
                    if (!resNames.Contains(name))
                    {
                        if (onlyMissing)
                        {
                            if (AssetBundleManager.Instance.HasMissingAssets(true, name))
                            {
                                resNames.Add(name);
                            }
                        }
                        else
                        {
                            resNames.Add(name);
                        }
                    }
                }
            }
        }
        return resNames;
    }
    #endregion 重要接口

    #region utils
    /// <summary>
    /// Returns every cached config of the type, with the highest activityID first. For example, IDs
    /// 2, 9, 5 come back as 9, 5, 2.
    /// </summary>
    public List<MTDictionary> GetHistoryConfig(ActivityType type)
    {
        List<MTDictionary> tmpList = new List<MTDictionary>();
        MTDictionary actConfData = GetConfigDataModel().Data;
        if (actConfData != null)
        {
            for (int i = 0; i < actConfData.list.Count; i++)
            {
                MTDictionary confdata = actConfData[i];
                if (confdata.GetString("type", string.Empty) == type.ToString())
                {
                    // this config data belong to target activity type
                    tmpList.Add(confdata);
                }
            }
        }
        tmpList.Sort((x, y) =>
        {
            if (y.GetInt("activityID", -1) < x.GetInt("activityID", -1))
                return -1;
            else
                return 1;
        });
        return tmpList;
    }

    /// <summary>
    /// Maps each config ID of the type to its user data, leaving out IDs that have no user data.
    /// Returns null when the user data has no Data.
    /// </summary>
    public Dictionary<int, MTDictionary> GetAllActivityDataOfTypeDic(ActivityType type)
    {
        if (_userDataModel.Data != null)
        {
            Dictionary<int, MTDictionary> result = new Dictionary<int, MTDictionary>();
            var actConfData = QuabeRex.Singleton<ActivityManager>.Instance.GetConfigDataModel().GetAllActivityConfOfType(type);
            Dictionary<string, MTDictionary> tmpDic = _userDataModel.Data.dict;

            foreach (var item in actConfData)
            {
                var key = item.Key;
                var keyStr = key.ToString();
                MTDictionary usrData = null;
                if (tmpDic.TryGetValue(keyStr, out usrData))
                {
                    result[key] = usrData;
                }
            }
            return result;
        }
        return null;
    }

    /// <summary>
    /// Same filter as GetAllActivityDataOfTypeDic, but returns only the user data entries, in
    /// config order. IDs without user data are left out.
    /// </summary>
    public List<MTDictionary> GetAllActivityDataOfTypeList(ActivityType type)
    {
        List<MTDictionary> tmpList = new List<MTDictionary>();
        MTDictionary actConfData = GetConfigDataModel().Data;
        MTDictionary actUserData = GetUserDataModel().Data;
        if (actConfData != null && actUserData != null)
        {
            for (int i = 0; i < actConfData.list.Count; i++)
            {
                MTDictionary confdata = actConfData[i];
                if (confdata.GetString("type", string.Empty) == type.ToString())
                {
                    // this config data belong to target activity type
                    int id = confdata.GetInt("activityID", -1);
                    MTDictionary actData = actUserData.Get(id.ToString());
                    if (actData != null)
                    {
                        tmpList.Add(actData);
                    }
                }
            }
        }
        return tmpList;
    }

    /// <summary>
    /// 24-hour timestamp with literal CJK year, month and day markers, used for log output.
    /// </summary>
    public static string GetDateTimeString(DateTime d)
    {
        return d.ToString("yyyy年MM月dd日 HH:mm:ss");
    }

    #endregion

    #region 活动优先级
    /// <summary>
    /// The open item, and so the priority, is read once when the struct is built. Later config
    /// changes do not re-sort existing entries.
    /// </summary>
    public class ActivityStruct
    {
        public ActivityStruct(ActivityType typeValue, ActivityController controllerValue)
        {
            actType = typeValue;
            actController = controllerValue;
            actOpenItem = ActivityCommonConfig.Instance.GetOpenItemByActType(typeValue);
        }
        public ActivityType actType;
        public ActivityController actController;
        public ActivityOpenItem actOpenItem;
    }

    /// <summary>
    /// Returns a new list in priority order, so callers can modify it without affecting
    /// _actStructList. Null controllers are left out.
    /// </summary>
    public List<ActivityController> GetOrderAllControllers()
    {
        List<ActivityController> controllers = new List<ActivityController>();
        foreach (var item in _actStructList)
        {
            if (item.actController != null)
                controllers.Add(item.actController);
        }
        return controllers;
    }

    public ActivityStruct GetActivityStruct(ActivityType typeValue)
    {
        // Sentinel types return null without scanning.
        if (ActivityType.Undefined == typeValue || ActivityType.EnumsEnd == typeValue)
            return null;
        foreach (var item in _actStructList)
        {
            if (item.actType == typeValue)
                return item;
        }
        return null;
    }

    /// <summary>
    /// True when any activity in the given group is not closed and has a strictly smaller priority
    /// value, meaning it sorts earlier. For example, self 5 against an open group member at 3
    /// returns true, and one at 5 returns false.
    /// </summary>
    public bool GetIsHigherPriorityActOpened(int selfPriorityValue, List<ActivityType> typesValue)
    {
        foreach (var item in _actStructList)
        {
            if (typesValue.Contains(item.actType) && item.actController != null && item.actController.GetUserModel() != null)
            {
                if (!item.actController.GetUserModel().isClosed && item.actOpenItem.activityPriority < selfPriorityValue)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Passes only when no higher-priority activity in the type's conflict group is open. A type
    /// without a controller struct fails.
    /// </summary>
    public bool GetIsConflictConditionPassed(ActivityType typeValue)
    {
        ActivityStruct tmpStruct = GetActivityStruct(typeValue);
        if (tmpStruct != null)
            return !GetIsHigherPriorityActOpened(tmpStruct.actOpenItem.activityPriority, tmpStruct.actOpenItem.conflictActGroup);
        return false;
    }
    #endregion 活动优先级

    #region UpdateActStructList
    /// <summary>
    /// Pairs a raw config entry with its priority so that UpdateActivitiesInfo can process configs
    /// in priority order.
    /// </summary>
    public class ActivityCheckStruct
    {
        public ActivityCheckStruct(int priorityValue, MTDictionary objectValue)
        {
            priority = priorityValue;
            activityInfos = objectValue;
        }
        public int priority;
        public MTDictionary activityInfos;
    }

    /// <summary>
    /// Rebuilds _localActivityIDs and creates or re-initialises a controller for each config that
    /// qualifies. Time windows are compared against the local UTC clock, and serverTime only
    /// decides whether the window filter runs. Configs with closed user data are dropped unless a
    /// closed dialog is still due. Each kept config is validated before its controller is set up.
    /// </summary>
    private void UpdateActivitiesInfo(List<MTDictionary> activities, long serverTime = 0)
    {
        // Recreated even when activities is null, which empties the list sent in the next ID
        // request.
        _localActivityIDs = MTDictionary.CreateList();
        if (activities != null)
        {
            var usrDatas = _userDataModel == null ? null : _userDataModel.Data;
            long now = TimeUtil.GetUTCTimestamp();
            MTDebug.LogToFile("#<时区检测># ================");
            MTDebug.LogToFile(string.Format("#<时区检测># localTime:{0}, serverTime:{1}, time difference:{2} seconds.", now, serverTime, (now - serverTime)));
            MTDebug.LogToFile("#<时区检测># ================");
            List<ActivityCheckStruct> actList = new List<ActivityCheckStruct>();
            foreach (var item in activities)
            {
                var typeStr = item.GetString("type", string.Empty);
                if (!Enum.IsDefined(typeof(ActivityType), typeStr))
                {
                    // unknown error, ignore it
                    MTDebug.LogToFile("#<活动># ======Skip invalid activity config: [activityID: {0}, type: {1}]======", item.GetInt("activityID", 0), typeStr);
                    continue;
                }
                ActivityType actType = (ActivityType)Enum.Parse(typeof(ActivityType), typeStr);
                ActivityOpenItem tmpItem = ActivityCommonConfig.Instance.GetOpenItemByActType(actType);
                // The open item returned by the lookup is dereferenced directly for its priority.
                ActivityCheckStruct tmpStruct = new ActivityCheckStruct(tmpItem.activityPriority, item);
                actList.Add(tmpStruct);
            }
            // Processing configs in ascending priority order means higher-priority controllers are
            // created and initialised first.
            actList.Sort((item1, item2) => item1.priority.CompareTo(item2.priority));
            foreach (var item in actList)
            {
                MTDictionary tmpDic = item.activityInfos;
                var actID = tmpDic.GetInt("activityID", 0);
                var typeStr = tmpDic.GetString("type", string.Empty);
                if (!Enum.IsDefined(typeof(ActivityType), typeStr))
                {
                    MTDebug.LogToFile("#<活动># ======Skip invalid activity config: [activityID: {0}, type: {1}]======", actID, typeStr);
                    continue;
                }
                ActivityType actType = (ActivityType)Enum.Parse(typeof(ActivityType), typeStr);
                long previewStartAt = tmpDic.GetLong("previewStartAt", 0);
                long startAt = tmpDic.GetLong("startAt", 0);
                var fixdPreStartExists = previewStartAt > 0;
                var fixdStartExists = startAt > 0;
                // The window starts at previewStartAt when it is set, and otherwise at startAt.
                // For example, preview 1000 and start 2000 start the window at 1000. With both at
                // 0 the window starts at 0, which never lies in the future.
                long regStatusStrAt = fixdPreStartExists ? previewStartAt : startAt;
                long endTimeStamp = tmpDic.GetLong("endAt", 0);
                // Runs only for server data. A config with endAt 0 always counts as ended here and
                // is skipped. Skipped configs are not added to _localActivityIDs either.
                if (serverTime > 0 && (regStatusStrAt > now || endTimeStamp <= now))
                {
                    if (fixdPreStartExists)
                    {
                        if (regStatusStrAt > now)
                        {
                            MTDebug.LogToFile("#<活动># ======Skip activity not yet began: [ActivityStruct: {0}, preOpenTime:{1}, localTime:{2}]======", tmpDic.ToString(), regStatusStrAt, now);
                        }
                    }
                    else if (fixdStartExists)
                    {
                        if (startAt > now)
                        {
                            MTDebug.LogToFile("#<活动># ======Skip activity not yet began: [ActivityStruct: {0}, beginTime:{1}, localTime:{2}]======", tmpDic.ToString(), startAt, now);
                        }
                    }
                    continue;
                }

                // Null for an activity the user has never stored. That case skips the closed-state
                // checks and still creates a controller.
                MTDictionary tmpUsrDic = (usrDatas == null ? null : usrDatas.Get(actID.ToString()));
                if (tmpUsrDic != null)
                {
                    bool isActivityClosed = tmpUsrDic.GetBool("isClosed", false);
                    if (isActivityClosed)
                    {
                        long userStartTime = tmpUsrDic.GetLong("startTime", 0);
                        bool isOpenCutsceneTriggered = tmpUsrDic.GetBool("isOpenCutsceneTriggered", false);
                        bool isCloseCutsceneTriggered = tmpUsrDic.GetBool("isCloseCutsceneTriggered", false);
                        bool isCloseCutsceneFinished = tmpUsrDic.GetBool("isCloseCutsceneFinished", false);
                        // fix range [
                        if(isCloseCutsceneFinished && !isCloseCutsceneTriggered)
                        {
                            tmpUsrDic.Set("isCloseCutsceneTriggered", true, true);
                            isCloseCutsceneTriggered = true;
                        }
                        // fix range ]
                        // 延迟活动条件(对于动画来说)：只有当服务器通知活动开启过，且本地允许了活动开启动画，才显示已关闭动画   
                        bool showClosedConfirmDialog = userStartTime > 0 && isOpenCutsceneTriggered && !isCloseCutsceneTriggered;
                        // 条件既然都不满足，则跳过这个活动（什么也不做）
                        if (!showClosedConfirmDialog)
                        {
                            MTDebug.LogToFile("#<活动># ======Skip closed activity: [ActivityStruct: {0}, userStartAt: {1}, isOpenCutsceneTriggered: {2}, isCloseCutsceneTriggered: {3}]======", tmpUsrDic.ToString(), userStartTime, isOpenCutsceneTriggered.ToString(), isCloseCutsceneTriggered.ToString());
                            continue;
                        }
                    }
                    // add the local activity list to prevent deleting
                    _localActivityIDs.Add(actID);
                    // Can be true only when serverTime is 0, which is the start-up path, because
                    // out-of-window server configs were already skipped above.
                    if (regStatusStrAt > now || endTimeStamp <= now)
                    {
                        // not yet begin or is end
                        // check if need to wait for the pre start date
                        long userPreStartTime = tmpUsrDic.GetLong("preStartTime", 0);
                        long userStartTime = tmpUsrDic.GetLong("startTime", 0);
                        // The controller stays deferred until the user has recorded the fixed
                        // pre-start or start time. Once that time is recorded, an out-of-window
                        // cached activity is still rebuilt so it can finish closing.
                        var fixedPreStartNotYet = fixdPreStartExists && userPreStartTime == 0;
                        var fixedStartNotYet  =  fixdStartExists && userStartTime == 0;
                        if (fixedPreStartNotYet || fixedStartNotYet)
                        {
                            if (regStatusStrAt > now)
                            {
                                MTDebug.LogToFile("#<活动># ======Delay until activity begin: [ActivityStruct: {0}, preOpenTime:{1}, localTime:{2}]======", tmpUsrDic.ToString(), startAt, now);
                            }else if (startAt > now)
                            {
                                MTDebug.LogToFile("#<活动># ======Delay until activity begin: [ActivityStruct: {0}, beginTime:{1}, localTime:{2}]======", tmpUsrDic.ToString(), startAt, now);
                            }
                            continue;
                        }
                    }
                }
                else
                {
                    // add the local activity list to prevent deleting
                    _localActivityIDs.Add(actID);
                }

                // Invalid configs are logged as errors. Their IDs remain in _localActivityIDs.
                if (ActivityConfigValidator.IsValid(tmpDic))
                {
                    ActivityController actController = GetController(actType, true);
                    if (actController != null)
                    {
                        // Init runs before the config and user model are set, and an existing
                        // controller of the type is reused and re-initialised. tmpUsrDic may be
                        // null for a first-time activity.
                        actController.Init();
                        actController.SetConfigData(tmpDic);
                        actController.SetUserModel(tmpUsrDic, serverTime);
                    }
                }
                else
                {
                    MTDebug.LogError("#<活动># ======非法活动配置，忽略：[" + actID + " - " + actType + "]======");
                }
            }
        }
        // Saves even when activities is null, so the emptied state is persisted too.
        SerializeToJson();
    }
    #endregion

    #region 活动刷新管理

    /// <summary>
    /// Runs before the map entry animation. It notifies the controllers and enables refreshing the
    /// first time. If the app is paused at that moment, it records now as the start of the pause so
    /// the resume delta counts from here.
    /// </summary>
    void OnReadyToEnterMapScene(bool changeScene)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnReadyToEnterMapScene(GameManager.Instance.User.CurrentMap, changeScene);
        }
        if (!_canRefresh)
        {
            _canRefresh = true;
            if (_isPaused)
                _pauseTime = Time.realtimeSinceStartup;
        }
        CheckDelayOperations();
    }

    #region [single actions]
    /// <summary>
    /// Requires both models to exist. It then runs the deferred static operations of the three
    /// daily controller types and saves the result.
    /// </summary>
    void CheckDelayOperations()
    {
        //receive daliy activities
        if (_confDataModel != null && _userDataModel != null)
        {
            FoodTruckActivityController.DelayOption();
            BalloonActivityController.DelayOption();
            BeachActivityController.DelayOption();
            SerializeToJson();
        }
    }
    #endregion

    /// <summary>
    /// Server sync starts only after entry into the normal map. Clearing the flag afterwards lets
    /// Execute repeat its non-blocking auto-show pass for this entry.
    /// </summary>
    void OnFinishedEnterMapScene(bool changeScene)
    {
        if (GameManager.Instance.User.IsInNormalMap())
        {
            this.RequestActivityList();
        }

        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnFinishedEnterMapScene(GameManager.Instance.User.CurrentMap, changeScene);
        }

        _isNoBlockAutoShowTriggered = false;
    }

    private void RequestActivityList()
    {
        // A second map entry while a request is in flight sends nothing. The lock is set after the
        // call is made.
        if (!_isServerSyncLocked)
        {
            GameServerHelper.Instance.GetVaildActivityIDs(_localActivityIDs);
            _isServerSyncLocked = true;
        }
    }
    private void RequestOpenedActivitiesInfo(MTDictionary activityIDs)
    {
        // With nothing to request, the lock must be cleared here, because no response will arrive
        // to clear it.
        if (activityIDs != null && activityIDs.list != null && activityIDs.list.Count > 0)
            GameServerHelper.Instance.GetActivityInfo(activityIDs);
        else
            _isServerSyncLocked = false;
    }

    void RefreshControllers(float deltaTime)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.Refresh(deltaTime);
        }
    }

    void OnEnterLevelScene(LevelStatus levelStatus)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnEnteredLevelScene(levelStatus);
        }
        SerializeToJson();
    }

    /// <summary>
    /// Passes false here, while Reset passes true for a reset of the current user. The change is
    /// saved afterwards.
    /// </summary>
    void OnArchivingChanged()
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnArchivingChanged(false);
        }
        SerializeToJson();
    }

    #endregion 活动刷新管理

    #region Last Config
    /// <summary>
    /// Uses the same rule as GetLastCloseConfigAndUserData, latest startAt with ties broken by
    /// larger activityID, but over all cached configs of the type, whatever their user state. One
    /// ActivityConfig is overwritten as better entries appear, and each entry's startAt and
    /// activityID are compared with the OpenTime and Id deserialized so far. Returns null when the
    /// type has no config.
    /// </summary>
    public ActivityConfig GetLastActivityConfig(ActivityType type)
    {
        ActivityConfig config = null;
        if (_confDataModel != null && _confDataModel.Data != null)
        {
            string typeString = type.ToString();
            List<MTDictionary> configDicList = _confDataModel.Data.list;
            for (int i = 0; i < configDicList.Count; i++)
            {
                MTDictionary item = configDicList[i];
                if (item.GetString("type", string.Empty) == typeString)
                {
                    if (config == null)
                    {
                        config = new ActivityConfig();
                        config.DeserializeFromJson(item);
                    }
                    else
                    {
                        if (item.GetLong("startAt", 0) > config.OpenTime)
                        {
                            config.DeserializeFromJson(item);
                        }
                        else if (item.GetLong("startAt", 0) == config.OpenTime)
                        {
                            if (item.GetInt("activityID", 0) > config.Id)
                                config.DeserializeFromJson(item);
                        }
                    }
                }
            }
        }
        return config;

    }
    #endregion

    #region unity
    /// <summary>
    /// Registers the scene, archive, pause, quit, environment and task handlers. The user-reset
    /// handler is registered later, in OnGameInited.
    /// </summary>
    public void Awake()
    {
        EventManager.RegisterEvent<LevelStatus>(LoadingScene.LEVEL_SCENE_WALLPAPER_HIDED, OnEnterLevelScene);
        EventManager.RegisterEvent(UserModel.ServerOverriderEvent, OnArchivingChanged);
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnReadyToEnterMapScene);
        EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnFinishedEnterMapScene);
        EventManager.RegisterEvent(GameManager.EVENT_APP_WILL_QUIT, OnPrepareQuitGame);

        EventManager.RegisterEvent<bool>(GameManager.EVENT_APP_PAUSE, OnAppPause);

        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
    }
    /// <summary>
    /// Uses unscaledDeltaTime, so the game's time scale does not slow activity timers. Nothing runs
    /// until a map scene has been reached.
    /// </summary>
    void LateUpdate()
    {
        if (!_isPaused && _canRefresh)
        {
            if (_isSkipFrame)
                _isSkipFrame = false;
            else
                RefreshControllers(Time.unscaledDeltaTime);
        }
    }
    #endregion unity
    #region UserModel

    /// <summary>
    /// Acts only for the current user. Controllers are told with true before the list is cleared,
    /// so later GetController calls build fresh controllers. The config model is reset and saved,
    /// while the user data is only reset here.
    /// </summary>
    void Reset(UserModel userModel)
    {
        if (userModel.CurrUser)
        {
            #region Reset SubModelDate
            foreach (var item in _actStructList)
            {
                if (item != null && item.actController != null)
                    item.actController.OnArchivingChanged(true);
            }
            #endregion Reset SubModelDate

            #region Reset Data itself
            _actStructList.Clear();
            if (_confDataModel != null)
            {
                _confDataModel.Reset();
                _confDataModel.Serialize();
            }
            if (_userDataModel != null)
            {
                _userDataModel.Reset();
            }
            #endregion Reset Data itself
        }
    }
    #endregion UserModel

    #region GameManager

    /// <summary>
    /// For example, pausing at realtime 100 and resuming at 160 refreshes every controller once
    /// with 60 and skips the next frame. Mathf.Max keeps the delta from going negative. Without
    /// _canRefresh, no pause time is recorded or applied.
    /// </summary>
    void OnAppPause(bool pauseStatus)
    {
        _isPaused = pauseStatus;
        if (pauseStatus)
        {
            if (_canRefresh)
                _pauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            if (_canRefresh)
            {
                RefreshControllers(Mathf.Max(0, Time.realtimeSinceStartup - _pauseTime));
                _pauseTime = 0;
                _isSkipFrame = true;
            }
        }
    }

    #endregion GameManager

    #region DeDuplicateActivities
    /// <summary>
    /// 去重：1个活动类型1个活动id
    /// </summary>
    /// <param name="infoList"></param>
    /// <returns></returns>
    Dictionary<ActivityType, int> DeDuplicateActivities(List<MTDictionary> infoList)
	{
		// Keeps the largest activityID per type. For example, A:5, A:7, B:3 gives {A:7, B:3}.
		// Entries whose type string is not an ActivityType name are dropped, and a missing
		// activityID counts as 0.
		Dictionary<ActivityType, int> dic = new Dictionary<ActivityType, int> ();
		if (infoList != null) {
			System.Type typeDef = typeof(ActivityType);
			foreach (var item in infoList) {
				if(Enum.IsDefined(typeof(ActivityType), item.GetString("type", string.Empty))){
					ActivityType type = (ActivityType)Enum.Parse(typeDef, item.GetString("type", string.Empty));
					int id = item.GetInt("activityID", 0);
					if (dic.ContainsKey (type)) {
						dic [type] =System.Math.Max(dic[type], id);
					} else {
						dic.Add (type, id);
					}
				} else {
					// unknown error, ignore it
				}
			}
		}
		return dic;
	}

    /// <summary>
    /// Returns the config entries themselves, one per type, choosing the one with the highest
    /// activityID. Because the comparison is strict, the first of two entries with the same ID
    /// wins. Unknown types are dropped.
    /// </summary>
    List<MTDictionary> DeDuplicateActivities2(List<MTDictionary> infoList)
    {
        Dictionary<ActivityType, int> idDict = new Dictionary<ActivityType, int>();
        Dictionary<ActivityType, MTDictionary> data = new Dictionary<ActivityType, MTDictionary>();
        if (infoList != null)
        {
            System.Type typeDef = typeof(ActivityType);
            foreach (var item in infoList)
            {
                if (Enum.IsDefined(typeof(ActivityType), item.GetString("type", string.Empty)))
                {
                    ActivityType type = (ActivityType)Enum.Parse(typeDef, item.GetString("type", string.Empty));
                    int id = item.GetInt("activityID", 0);
                    if (idDict.ContainsKey(type))
                    {
                        int oldId = idDict[type];
                        if (id > oldId)
                        {
                            idDict[type] = id;
                            data[type] = item;
                        }
                    }
                    else
                    {
                        idDict.Add(type, id);
                        data.Add(type, item);
                    }
                }
                else
                {
                    // unknown error, ignore it
                }
            }
        }
        List<MTDictionary> ret = new List<MTDictionary>();
        foreach (var item in data)
        {
            ret.Add(item.Value);
        }
        return ret;
    }


    #endregion DeDuplicateActivities

    #region Other
    /// <summary>
    /// Gives each controller a chance to act before the app quits. Nothing is saved here.
    /// </summary>
    void OnPrepareQuitGame()
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnPrepareQuitGame();
        }
    }
    void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnHopEnvStatusChanged(status);
        }
    }

    /// <summary>
    /// Passes the finished task ID to every controller. Each controller decides whether the task
    /// concerns it.
    /// </summary>
    void OnTaskFinished(string taskId)
    {
        foreach (var item in _actStructList)
        {
            if (item != null && item.actController != null)
                item.actController.OnTaskFinished(taskId);
        }
    }

    #endregion Other

    #endregion

}
