/*
 * Runs the lifecycle of one timed activity from a deserializable config and a per-user model. From
 * these it derives the current period (pre-opened, pre-started, opened, started, time-up,
 * completed, closed) and a runtime status. Config and user data come in through SetConfigData and
 * SetUserModel, and both call UpdatePeriod. UpdatePeriod checks the asset bundles, starts
 * downloads and stamps start or pre-start times once the conditions and the time window pass.
 * Refresh ticks the countdowns in whole seconds and calls Close when time runs out, while
 * PlayCutscene and OnCutsceneComplete flip the opening and closing cutscene flags. Data received
 * mid-run is parked and applied by OnEverythingFinshed after the close cutscene finishes.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

using CinemaDirector;
using QuabeRex;
using BestHTTP;
using QuabeRex.Utils;

/// <summary>
/// 活动控制器基类.
/// </summary>
public abstract class ActivityController
{
    // FB头像活动图片信息
    public const string FB_HEAD_PORTRAIT_AB_NAME = "facebookheadportrait.ab";
    /// <summary>
    /// Static, so one array is shared by every controller; InitLocalFBHeadPicPathes fills it once,
    /// and it stays null until an activity whose download list holds FB_HEAD_PORTRAIT_AB_NAME
    /// passes its conditions with resources ready.
    /// </summary>
    public static string[] FB_HEAD_PIC_PATHES = null;
    /// <summary>
    /// The {0} slot gets a bundle asset name with its folder and .png extension removed, so an
    /// entry ending in "/abc.png" yields this template with abc in place of {0}.
    /// </summary>
    public const string FB_HEAD_PIC_PATH_TEMPLETE = "Assets/Art/AbResources/Activity/FacebookHeadPortrait/{0}.png";


    /// <summary>
    /// Nothing is set up here; Init must run before GetStatus reports anything other than
    /// Undefined.
    /// </summary>
    protected ActivityController()
    {}

    #region properties

    /// <summary>
    /// 配置数据, 可序列化
    /// </summary>
    private ActivityConfig _config = new ActivityConfig();

    /// <summary>
    /// 下载过程中记录下的特殊资源名
    /// </summary>
    protected string[] _downloadResNames;

    /// <summary>
    /// 资源是否正在下载
    /// </summary>
    private bool _isDownloadingRes;

    /// <summary>
    /// 时间戳计算缓存
    /// </summary>
    private float _deltaBuff = 0f;

    /// <summary>
    /// 资源是否就绪
    /// </summary>
    private bool _isDownloadResReady;

    /// <summary>
    /// 是否已经初始化
    /// </summary>
    private bool _isInited = false;

    /// <summary>
    /// 存接下来的活动配置数据
    /// </summary>
    private MTJSONObject _nextActivityConfig = null;

    /// <summary>
    /// 存接下来的活动个人数据
    /// </summary>
    private MTJSONObject _nextActivityUserData = null;

    /// <summary>
    /// 存接下来的时间戳
    /// </summary>
    private long _nextActivityServerTime = 0;

    /// <summary>
    /// 过关时活动所处的时期
    /// </summary>
    private ActivityPeriod _periodWhenLevelStart;

    /// <summary>
    /// 过关时活动所处的状态
    /// </summary>
    private ActivityStatus _statusWhenLevelStart;
    /// <summary>
    /// Set by OnLevelWin and cleared by OnLevelStart and OnReadyToEnterMapScene;
    /// IsNeedShowLevelAwardsUI requires it to be true.
    /// </summary>
    private bool _isLevelWin;

    /// <summary>
    /// 是否正在播放动画
    /// </summary>
    public bool isPlayingCutscene
    {
        // Set true by PlayCutscene and cleared either when playback fails to start or when
        // OnCutsceneComplete sees the matching path; while it is true, GetStatus reports Cutscene.
        get;
        private set;
    }

    /// <summary>
    /// 当前正在播放的动画的路径
    /// </summary>
    public string curPlayingCutscene
    {
        // Holds the path given to PlayCutscene so that OnCutsceneComplete can ignore finish events
        // from other cutscenes.
        get;
        private set;
    }

    /// <summary>
    /// 资源是否就绪
    /// </summary>
    public virtual bool IsResReady
    {
        // Returns the cached flag written by UpdatePeriod, DownloadRes or OnResDownloadComplete;
        // reading it does not recheck the bundle cache.
        get { return _isDownloadResReady; }
    }

    /// <summary>
    /// 在网络状态或wifi状态发生变化时的响应
    /// </summary>
    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // Skipped while resources are missing; RefreshResidentElements applies the same guard
        // before it calls UpdateMapItemsStatus.
        if (this.IsResReady)
        {
            this.UpdateMapItemsStatus(status);
        }
    }

    /// <summary>
    /// 任务内容变化时，则改变活动阶段
    /// </summary>
    public void OnTaskFinished(string taskId)
    {
        // The relevant task list depends on the period: PreStartTasks while PreOpened, Tasks while
        // Opened or PreStarted. In every other period tasks stays null and the call does nothing.
        ActivityPeriod period = this.GetPeriod();
        string[] tasks = null;
        if (period == ActivityPeriod.PreOpened)
        {
            tasks = this._config.PreStartTasks;
        }
        else if (period == ActivityPeriod.Opened || period == ActivityPeriod.PreStarted)
        {
            tasks = this._config.Tasks;
        }

        if (tasks != null)
        {
            // Only the first match triggers a period update and refresh; the break means duplicate
            // ids in the list cause no extra work.
            foreach (var item in tasks)
            {
                if (item == taskId)
                {
                    this.UpdatePeriod();
                    this.RefreshResidentElements();
                    break;
                }
            }
        }
    }

    #endregion

    #region 基础方法

    /// <summary>
    /// 从子类获取需要下载的资源名
    /// </summary>
    /// <returns>各种资源对应的AssetBundle名</returns>
    protected abstract string[] GetDownloadResNames();

    /// <summary>
    /// 获取活动类型
    /// </summary>
    public abstract ActivityType GetActivityType();

    /// <summary>
    /// 获取活动名
    /// </summary>
    public abstract string GetActivityName();

    /// <summary>
    /// 获取用户数据
    /// </summary>
    public abstract ActivityUserModel GetUserModel();
    
    /// <summary>
    /// 获取用户数据
    /// </summary>
    public T GetUserModel<T>() where T : ActivityUserModel
    {
        // Returns null instead of throwing when the subclass model is not of type T.
        if (this.GetUserModel() is T)
            return (T)GetUserModel();
        return null;
    }

    /// <summary>
    /// 获取地图图标组件类型
    /// </summary>
    public abstract Type GetEntryType { get; }

    /// <summary>
    /// 获取地图图标预设路径
    /// </summary>
    public abstract string GetEntryPrefabPath { get; }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // The guard makes repeated calls harmless; OnArchivingChanged and OnEverythingFinshed
        // clear _isInited first so that OnInited runs again.
        if (!this._isInited)
        {
            this._deltaBuff = 0;
            this._isInited = true;
            this.OnInited();
        }
    }

    /// <summary>
    /// 获取配置数据, 可序列化
    /// </summary>
    public ActivityConfig GetConfig()
    {
        return this._config;
    }

    /// <summary>
    /// 获取前置显示活动预计条件
    /// </summary>
    /// <returns></returns>
    public bool GetIsPreStartConditionPassed()
    {
        // Pre-start needs IsNeedPreOpen plus all three checks against the pre-open settings; level
        // and tasks are read from GameManager.Instance.User because no user model is passed.
        if (this._config.IsNeedPreOpen)
        {
            if (this.GetIsTimeConditionPassed(this._config.PreOpenTime)
            && this.GetIsLevelConditionPassed(this._config.PreStartLevel)
            && this.GetIsTaskConditionPassed(this._config.PreStartTasks))
            {
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// 获取活动开始条件
    /// </summary>
    /// <param name="userModelValue">玩家信息数据，可选用IHopManager新的await用户信息</param>
    /// <returns></returns>
    public bool GetIsStartConditionPassed(UserModel usermodelValue = null)
    {
        // usermodelValue lets callers check level and tasks against a user model other than
        // GameManager.Instance.User; the time check does not use it. The checks run left to right
        // and stop at the first failure.
        if (this.GetIsTimeConditionPassed(this._config.OpenTime)
            && this.GetIsLevelConditionPassed(this._config.Level, usermodelValue)
            && this.GetIsTaskConditionPassed(this._config.Tasks, usermodelValue))
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// 获得时间条件是否通过
    /// </summary>
    public bool GetIsTimeConditionPassed(long timeCondition)
    {
        // Equality counts as reached: with timeCondition 1000, a now of 999 fails and a now of
        // 1000 passes.
        long now = TimeUtil.GetUTCTimestamp(true);
        
        if (now < timeCondition)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 获得玩家等级条件是否通过
    /// </summary>
    /// <param name="userModelValue">玩家信息数据，可选用IHopManager新的await用户信息</param>
    public bool GetIsLevelConditionPassed(int levelCondition, UserModel userModelValue = null)
    {
        // Without a GameManager there is no user to check, so the condition fails rather than
        // passes.
        if (GameManager.Instance == null)
        {
            return false;
        }
        UserModel userDataModel = null;
        if (userModelValue != null)
        {
            userDataModel = userModelValue;
        }
        else
        {
            userDataModel = GameManager.Instance.User;
        }
        if (userDataModel == null)
        {
            return false;
        }
        // Passes when CurrMaxLevel >= levelCondition; for example, a condition of 20 passes at 20
        // and fails at 19.
        if (userDataModel.CurrMaxLevel < levelCondition)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 获取任务条件是否通过
    /// </summary>
    /// <param name="userModelValue">玩家信息数据，可选用IHopManager新的await用户信息</param>
    public bool GetIsTaskConditionPassed(string[] taskCondition, UserModel userModelValue = null)
    {
        if (GameManager.Instance == null)
        {
            return false;
        }
        UserModel userDataModel = null;
        if (userModelValue != null)
        {
            userDataModel = userModelValue;
        }
        else
        {
            userDataModel = GameManager.Instance.User;
        }
        if (userDataModel == null)
        {
            return false;
        }
        // A null task list passes, and so does an empty one. Otherwise every listed task must have
        // status Finish.
        if (taskCondition != null)
        {
            foreach (var item in taskCondition)
            {
                TaskInfo taskInfo = userDataModel.GetTaskInfo(item);
                if (taskInfo.Status != TaskStatus.Finish)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 活动状态
    /// </summary>
    public ActivityPeriod GetPeriod()
    {

        // The order matters. Closed overrides everything. Next, an unset startTime maps to a
        // pre-start period or Opened. A started activity can then be Completed. Otherwise the time
        // left decides between TimeUp and Started.
        if (this.GetUserModel().isClosed)
            return ActivityPeriod.Closed;

        if (this.GetUserModel().startTime == 0)
        {
            // With pre-open enabled, a zero preStartTime means PreOpened and a stamped one means
            // PreStarted. Opened is returned only when pre-open is not needed.
            if (this._config.IsNeedPreOpen)
            {
                if (this.GetUserModel().preStartTime == 0)
                    return ActivityPeriod.PreOpened;
                else
                    return ActivityPeriod.PreStarted;
            }
            else
                return ActivityPeriod.Opened;
        }
        else
        {
            if (this.GetUserModel().isCompleted)
            {
                return ActivityPeriod.Completed;
            }
        }

        // Reached only when startTime is set and the activity is not completed.
        if (this.GetUserModel().timeLeft <= 0)
            return ActivityPeriod.TimeUp;

        return ActivityPeriod.Started;
    }

    /// <summary>
    /// 获取过关时活动所处的时期
    /// </summary>
    public ActivityPeriod GetPeriodWhenLevelStart()
    {
        return _periodWhenLevelStart;
    }

    /// <summary>
    /// 获取过关时活动所处的状态
    /// </summary>
    public ActivityStatus GetStatusWhenLevelStart()
    {
        return _statusWhenLevelStart;
    }

    /// <summary>
    /// 获取运行状态
    /// </summary>
    public ActivityStatus GetStatus()
    {
        // The checks run in priority order. An uninitialized controller reports Undefined even
        // while downloading, and a playing cutscene masks ReadyToStart.
        if (!this._isInited)
            return ActivityStatus.Undefined;

        if (!this.IsResReady)
            return ActivityStatus.DownloadingRes;

        if (this.isPlayingCutscene)
            return ActivityStatus.Cutscene;

        // ReadyToStart means resources are ready but the opening cutscene has not finished; the
        // status becomes Normal once isOpenCutsceneFinished is set.
        if (!this.GetUserModel().isOpenCutsceneFinished)
            return ActivityStatus.ReadyToStart;
        
        return ActivityStatus.Normal;
    }

    /// <summary>
    /// 过关开始回调
    /// </summary>
    public void OnLevelStart(LevelStatus levelStatus)
    {
        // Snapshots the period and status at level start. IsCanGetAwardsInLevel reads these
        // snapshots instead of the live values, so period changes during the level do not change
        // award eligibility.
        this._periodWhenLevelStart = this.GetPeriod();
        this._statusWhenLevelStart = this.GetStatus();
        _isLevelWin = false;
        this.OnLevelStarted(levelStatus);
    }

    /// <summary>
    /// 过关成功回调
    /// </summary>
    public void OnLevelWin(LevelStatus levelStatus)
    {
        _isLevelWin = true;
        OnLevelWined(levelStatus);
    }

    /// <summary>
    /// 非正常形式关闭
    /// </summary>
    /// <param name="serverTime"></param>
    /// <param name="closeTypeValue"></param>
    public void UnnormalClose(long serverTime, ActivityUnnormalCloseType closeTypeValue)
    {
        // Does nothing for an activity that is already closed.
        if (!GetUserModel().isClosed)
        {
            switch (closeTypeValue)
            {
                case ActivityUnnormalCloseType.Server:
                    // For a server close, the tracker code depends on whether time remained or the
                    // configured close time still lies in the future.
                    if (GetUserModel().timeLeft > 0 || GetConfig().CloseTime > TimeUtil.GetUTCTimestamp(true))
                    {
                        Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "1");
                    }
                    else
                    {
                        Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "0");
                    }
                    break;
                case ActivityUnnormalCloseType.Conflict:
                    Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "5");
                    break;
                default:
                    MTDebug.LogError("#<活动># ======活动非正常关闭,且类型非法，id:" + GetConfig().Id + " type:" + GetConfig().Type + "======传入类型：" + closeTypeValue.ToString());
                    break;
            }

            // With both countdowns zeroed, the default GetIsCanClose returns true, and the flag
            // lets Refresh run Close later on the active map scene.
            this.GetUserModel().isServerCallClose = true;
            this.GetUserModel().preStartTimeLeft = 0;
            this.GetUserModel().timeLeft = 0;

            // The time-up moment is pinned to the last refresh time, not to the current clock.
            this.GetUserModel().timeUpTime = this.GetUserModel().lastRefreshTime;
            // If the opening cutscene has been triggered, closing is left to Refresh through
            // isServerCallClose; otherwise Close runs at once.
            if (!GetUserModel().isOpenCutsceneTriggered)
            {
                this.Close();
            }
        }
    }

    /// <summary>
    /// archiving改变后
    /// </summary>
    public void OnArchivingChanged(bool isLocalReset = false)
    {

        // When the start conditions fail after an archive change, the user model is reset and Init
        // is forced to rerun. The current config is then fed back through SetConfigData and a null
        // user model through SetUserModel, so UpdatePeriod re-evaluates from the reset state.
        if (!GetIsStartConditionPassed())
        {
            Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "2");
            this.GetUserModel().Reset();
            this._isInited = false;
            this.Init();
            // Round-trips the config through JSON; if the opening cutscene is still flagged as
            // triggered and not everything is finished, SetConfigData parks the data in
            // _nextActivityConfig instead of applying it.
            SetConfigData(_config.SerializeToJson()); // 强制刷新配置文件
            SetUserModel(null, 0);
        }

        OnActivityArchivingHandled();
    }

    /// <summary>
    /// 播放剧情动画
    /// </summary>
    public Cutscene PlayCutscene(string cutscenePath, CutsceneStartType startType = CutsceneStartType.Event)
    {
        // A null or empty path returns null without touching any state.
        if (!string.IsNullOrEmpty(cutscenePath))
        {
            this.isPlayingCutscene = true;
            this.curPlayingCutscene = cutscenePath;

            // When the path matches the start or close path, the matching trigger flag is set
            // before playback, then characters are unlocked and entries refreshed. The base path
            // getters return null, so a non-empty path matches neither unless a subclass overrides
            // them.
            if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                this.GetUserModel().isOpenCutsceneTriggered = true;
                CheckUnlockCharacters();
                this.RefreshResidentElements();
            }
            else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                this.GetUserModel().isCloseCutsceneTriggered = true;
                CheckUnlockCharacters();
                this.RefreshResidentElements();
            }

            // If Play returns null, the playing flags are rolled back, but any trigger flag set
            // above stays set.
            Cutscene startCutscene = CutsceneManager.Current.Play(cutscenePath, startType, true, false);
            if (startCutscene != null)
            {
                this.OnCutsceneStarted(startCutscene.path, startCutscene.name);
                // Paired with the unregister in OnCutsceneComplete, which runs only for the finish
                // event of curPlayingCutscene.
                QuabeRex.EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneComplete);
            }
            else
            {
                this.isPlayingCutscene = false;
                this.curPlayingCutscene = null;
                this.RefreshResidentElements();
            }
            
            return startCutscene;
        }
        return null;
    }

    /// <summary>
    /// 准备退出游戏
    /// </summary>
    public void OnPrepareQuitGame()
    {
        // Applies only to a started activity whose opening cutscene was triggered. Without a close
        // cutscene trigger, isClosed is cleared; with one, the close cutscene is marked finished.
        if (this.GetUserModel().startTime > 0 && this.GetUserModel().isOpenCutsceneTriggered)
        {
            if (!this.GetUserModel().isCloseCutsceneTriggered)
            {
                this.GetUserModel().isClosed = false;
            }
            else
            {
                this.GetUserModel().isCloseCutsceneFinished = true;
            }
        }
    }
    
    /// <summary>
    /// 获取标签
    /// </summary>
    public string GetSignature()
    {
        // For config Id 12 and activity name X, the bracketed part reads "[12 - X]".
        return string.Format("<活动>[{0} - {1}]", GetConfig().Id, GetActivityName());
    }


    /// <summary>
    /// 获取所有需要下载的资源AB名
    /// </summary>
    public string[] GetAllDownloadResNames()
    {
        // "config.ab" is always appended last: subclass names {"a.ab","b.ab"} become
        // {"a.ab","b.ab","config.ab"}, and null becomes {"config.ab"}. A new array is built, so
        // the subclass array itself is not changed.
        string[] resNams = GetDownloadResNames();
        if (resNams == null)
        {
            resNams = new string[] { "config.ab" };
        }
        else
        {
            string[] names = new string[resNams.Length + 1];
            Array.Copy(resNams, names, resNams.Length);
            names[resNams.Length] = "config.ab";
            resNams = names;
        }
        return resNams;
    }

    /// <summary>
    /// 接收配置数据
    /// </summary>
    public virtual void SetConfigData(MTJSONObject data)
    {
        // Mid-run (opening cutscene triggered and IsEverythingFinished false), new config is
        // parked for OnEverythingFinshed; otherwise it is deserialized at once.
        if (this.GetUserModel().isOpenCutsceneTriggered && !this.IsEverythingFinished())
        {
            this._nextActivityConfig = data;
        }
        else
        {
            this._config.DeserializeFromJson(data); 
        }
    }

    /// <summary>
    /// 接收用户数据
    /// </summary>
    public virtual void SetUserModel(MTJSONObject data, long serverTime)
    {
        // Uses the same parking rule as SetConfigData, keeping the data and server time together
        // for OnEverythingFinshed.
        if (this.GetUserModel().isOpenCutsceneTriggered && !this.IsEverythingFinished())
        {
            this._nextActivityUserData = data;
            this._nextActivityServerTime = serverTime;
        }
        else
        {
            this.GetUserModel().DeserializeFromJson(data);
            // A started activity whose opening cutscene was triggered is reopened unless its close
            // cutscene was also triggered.
            if(this.GetUserModel().startTime > 0 && this.GetUserModel().isOpenCutsceneTriggered)
            {
                if(!this.GetUserModel().isCloseCutsceneTriggered)
                    this.GetUserModel().isClosed = false;
            }

            this.OnUserModelDeserialized();

            // A triggered close cutscene is treated as finished after a reload, which lets
            // IsEverythingFinished become true.
            if (GetUserModel().isCloseCutsceneTriggered)
            {
                this.GetUserModel().isCloseCutsceneFinished = true;
            }
        
            // Recomputing the period after deserializing can stamp start times or begin downloads.
            this.UpdatePeriod();
            this.RefreshResidentElements();
        }
    }

    /// <summary>
    /// 强制更新时期
    /// </summary>
    protected virtual void UpdatePeriod()
    {
        // The resource list is built once and then cached for the life of the controller.
        if (this._downloadResNames == null)
        {
            this._downloadResNames = this.GetAllDownloadResNames();
        }

        // Readiness is recomputed from the bundle cache on every call, including for closed
        // activities.
        this._isDownloadResReady = !AssetBundleManager.Instance.HasMissingAssets(true, this._downloadResNames);

        // Closed activities skip all the period logic below; only the readiness flag above is
        // refreshed.
        if (!this.GetUserModel().isClosed)
        {
            if(GameManager.Instance.User != null)
            {
                // A conflicting activity that has started is closed with the Conflict type whether
                // or not time remains; one that never started is left unchanged. In both cases the
                // method returns here.
                bool isConditionPassed = ActivityManager.Instance.GetIsConflictConditionPassed(GetActivityType());
                if(!isConditionPassed)
                {
                    if (this.GetUserModel().timeLeft > 0 && this.GetUserModel().startTime > 0)
                    {
                        UnnormalClose(0, ActivityUnnormalCloseType.Conflict);
                    }
                    else if (this.GetUserModel().startTime > 0 && this.GetUserModel().timeLeft <= 0)
                    {
                        UnnormalClose(0, ActivityUnnormalCloseType.Conflict);
                    }
                    else
                        return;
                    return;
                }

                // Both conditions are computed; when both pass, the start branch below takes
                // precedence over pre-start.
                bool isPreStartConditionPassed = this.GetIsPreStartConditionPassed();
                bool isStartConditionPassed = this.GetIsStartConditionPassed();
                if(isPreStartConditionPassed || isStartConditionPassed)
                {
                    // Missing resources send control to DownloadRes. Its completion path calls
                    // UpdatePeriod again, which then reaches the timing logic.
                    if (this.IsResReady)
                    {
                        // The shared head picture paths are built from the first matching bundle
                        // name only.
                        if (_downloadResNames != null)
                        {
                            foreach (string downloadResName in _downloadResNames)
                            {
                                if (downloadResName == FB_HEAD_PORTRAIT_AB_NAME)
                                {
                                    InitLocalFBHeadPicPathes(downloadResName);
                                    break;
                                }
                            }
                        }

                        // Start and pre-start times are stamped only on the main map scene.
                        if (GameManager.Instance.IsMainMapScene())
                        {
                            long now = TimeUtil.GetUTCTimestamp(true);
        
                            if (isStartConditionPassed)
                            {
                                if (this.GetUserModel().startTime == 0)
                                {
                                    // The start is stamped only inside the configured window
                                    // [OpenTime, CloseTime).
                                    if (this._config.OpenTime <= now && this._config.CloseTime > now)
                                    {
                                        this.GetUserModel().startTime = now;
                                        this.GetUserModel().lastRefreshTime = now;

                                        // 优先取时长
                                        if (this._config.Duration >= 0)
                                        {
                                            // A non-negative Duration is in minutes and takes
                                            // precedence, so Duration 30 gives 30 *
                                            // SECONDS_PER_MIN. A negative one falls back to the
                                            // span up to CloseTime: CloseTime 5000 with a start of
                                            // 3000 gives 2000.
                                            this.GetUserModel().timeLeft = this._config.Duration * (long)TimeUtil.SECONDS_PER_MIN;
                                        }
                                        else
                                        {
                                            this.GetUserModel().timeLeft = this._config.CloseTime - this.GetUserModel().startTime;
                                        }
                                            
                                        // The start event and OnStarted fire only once, because
                                        // this branch requires a zero startTime, which was just
                                        // stamped.
                                        EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_START", GetActivityType());
                                        this.OnStarted();
                                        
                                        // 获取当前开启的活动
                                        StringBuilder passIds = new StringBuilder();
                                        // Collects the ids of every open activity, each followed
                                        // by a dot; ids 3 and 7 give "3.7." before the trim below.
                                        foreach (var activity in ActivityManager.Instance.AllActivityStructs)
                                        {
                                            if (activity.actController != null && activity.actController.GetUserModel() != null && !activity.actController.GetUserModel().isClosed)
                                            {
                                                passIds.Append(activity.actController.GetConfig().Id);
                                                passIds.Append('.');
                                            }
                                        }
                                        // Drops the dot appended after the last id.
                                        string passIdsString = passIds.ToString().Substring(0, passIds.ToString().Length - 1);
                                        Tracker.Instance.TrackActivityOpen(this.GetConfig().Type,this.GetConfig().Id.ToString(),passIdsString);
                                    }

                                }
                                else
                                {
                                    // lastRefreshTime never moves backwards, even if the clock
                                    // reads earlier.
                                    this.GetUserModel().lastRefreshTime = Math.Max(this.GetUserModel().lastRefreshTime, now);

                                    // 优先取时长
                                    if (this._config.Duration >= 0)
                                    {
                                        // This step can only lower timeLeft. It takes the smaller
                                        // of the stored value and the duration budget minus
                                        // elapsed time: a budget of 600 with 200 elapsed gives
                                        // 400, while a stored 350 stays 350.
                                        this.GetUserModel().timeLeft = Math.Min(this.GetUserModel().timeLeft, this._config.Duration * TimeUtil.SECONDS_PER_MIN - (this.GetUserModel().lastRefreshTime - this.GetUserModel().startTime));
                                    }
                                    else
                                    {
                                        // Without a duration, timeLeft follows CloseTime directly
                                        // and grows if CloseTime moves later.
                                        this.GetUserModel().timeLeft = this._config.CloseTime - this.GetUserModel().lastRefreshTime;
                                    }

                                    if (this.GetUserModel().timeLeft <= 0)
                                    {
                                        if(this.GetUserModel().timeUpTime == 0)
                                        {
                                            // timeUpTime is back-dated by the overshoot:
                                            // lastRefreshTime 1000 with timeLeft -50 gives 950. A
                                            // value that is already set is kept.
                                            this.GetUserModel().timeUpTime = this.GetUserModel().lastRefreshTime + (long)this.GetUserModel().timeLeft;
                                        }
                                        this.GetUserModel().timeLeft = 0;
                                    }
                                }
                                // CheckUnlockCharacters unlocks nothing until the opening cutscene
                                // has been triggered.
                                this.CheckUnlockCharacters();
                            }
                            else if (isPreStartConditionPassed)
                            {
                                bool sendPreStartEvent = false;

                                // Pre-start is stamped once inside [PreOpenTime, CloseTime), and
                                // its countdown runs toward OpenTime.
                                if (this.GetUserModel().preStartTime == 0)
                                {
                                    if (this._config.PreOpenTime <= now && this._config.CloseTime > now)
                                    {
                                        this.GetUserModel().preStartTime = now;
                                        this.GetUserModel().lastRefreshTime = now;
                                        this.GetUserModel().preStartTimeLeft = this._config.OpenTime - now;
                                        sendPreStartEvent = true;
                                    }
                                }
                                else
                                {
                                    this.GetUserModel().lastRefreshTime = Math.Max(this.GetUserModel().lastRefreshTime, now);
                                    this.GetUserModel().preStartTimeLeft = this._config.OpenTime - this.GetUserModel().lastRefreshTime;
                                }

                                // Once the pre-start countdown reaches OpenTime, it is reset to
                                // the time left until CloseTime, or to 0 if none remains;
                                // lastRefreshTime 900 with CloseTime 1000 gives 100.
                                if (this.GetUserModel().preStartTime > 0 && this.GetUserModel().preStartTimeLeft <= 0)
                                {
                                    this.GetUserModel().preStartTimeLeft = 0;
                                    if (this.GetUserModel().lastRefreshTime < this._config.CloseTime)
                                    {
                                        this.GetUserModel().preStartTimeLeft = this._config.CloseTime - this.GetUserModel().lastRefreshTime;
                                    }
                                }

                                // The pre-start event fires only on the call that stamped
                                // preStartTime, after the countdown fields are final.
                                if (sendPreStartEvent)
                                {
                                    EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_PRE_START", GetActivityType());
                                    OnPreStarted();  
                                }
                                
                            }
                        }
                    }
                    else
                        this.DownloadRes();
                }
            }
        }
    }

    /// <summary>
    /// 资源下载完成回调
    /// </summary>
    protected virtual void OnResDownloadCompleted()
    {
        // Order: the event fires first, then UpdatePeriod runs with resources ready and can stamp
        // times, then entries are refreshed.
        EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE", GetActivityType());
        this.UpdatePeriod();
        this.RefreshResidentElements();
    }
    
    /// <summary>
    /// 是否能在关卡内领取相关奖励
    /// </summary>
    public virtual bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {
        // Only levels accepted by IsLevelTypeAvailable qualify, and only when the activity was
        // Started and Normal at level start.
        if (this.IsLevelTypeAvailable(levelStatus))
        {
            return this._periodWhenLevelStart == ActivityPeriod.Started && this._statusWhenLevelStart == ActivityStatus.Normal;
        }
        return false;
    }

    /// <summary>
    /// 获取活动图标实例
    /// </summary>
    public virtual ActivityEntry GetEntry()
    {
        // Returns null when there is no entry controller, no entry of GetEntryType, or an entry
        // that is not an ActivityEntry.
        if (MapButtonEntryController.Instance == null)
            return null;
        MapButtonEntry entry = MapButtonEntryController.Instance.GetEntry(GetEntryType);
        // Uses the Unity object truth test, which is false for destroyed objects as well as for
        // null.
        if (entry)
            return entry as ActivityEntry;
        return null;
    }

    /// <summary>
    /// Base controllers use the Normal entry; UpdateEntryStatus skips its event only for
    /// LevelStart.
    /// </summary>
    public virtual ActivityEntryType GetActivityEntryType()
    {
        // 默认返回为普通活动入口
        return ActivityEntryType.Normal;
    }

    /// <summary>
    /// 是否需要显示该关卡的奖励界面
    /// </summary>
    public virtual bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        // Requires a win since the last level start as well as award eligibility from the start
        // snapshot.
        return this._isLevelWin && this.IsCanGetAwardsInLevel(levelStatus);
    }
        
    /// <summary>
    /// 能否显示地图图标
    /// </summary>
    public virtual bool GetIsCanShowMapEntry()
    {
        // The entry needs ContainsMapEntry, an entry type and a prefab path. Beyond that,
        // PreStarted needs ReadyToStart, periods accepted by ActivityManager.IsStarted2TimeUp need
        // Normal or Cutscene, and every other period hides the entry.
        bool isCanShow = this.ContainsMapEntry();
        ActivityPeriod period = this.GetPeriod();
        ActivityStatus status = this.GetStatus();

        isCanShow = isCanShow && this.GetEntryType != null && !string.IsNullOrEmpty(this.GetEntryPrefabPath);
        if (period == ActivityPeriod.PreStarted)
        {
            isCanShow = isCanShow && status == ActivityStatus.ReadyToStart;
        }
        else if (ActivityManager.IsStarted2TimeUp(period))
        {
            isCanShow = isCanShow && (status == ActivityStatus.Normal || status == ActivityStatus.Cutscene);
        }
        else
        {
            isCanShow = false;
        }
        
        return isCanShow;
    }
    
    /// <summary>
    /// 准备进入主地图场景
    /// </summary>
    public virtual void OnReadyToEnterMapScene(MapType mapType, bool changeScene)
    {
        // Clears the level snapshot so that a previous level's win and period are not read on the
        // map.
        this._isLevelWin = false;
        this._periodWhenLevelStart = ActivityPeriod.Undefined;
        this._statusWhenLevelStart = ActivityStatus.Undefined;
        UpdatePeriod();
        //活动存在没播放开场动画直接被关闭时，补充开场动画已播且结束的数据bug
        if (changeScene && GameManager.Instance.LastSceneType == SceneType.LauncherScene && 
            GetUserModel().timeLeft <= 0 && GetUserModel().startTime > 0 
            && GetUserModel().isOpenCutsceneTriggered && !GetUserModel().isOpenCutsceneFinished)
        {
            // On the first map entry after the launcher, a started activity with no time left,
            // whose opening cutscene was triggered but never finished, is marked finished, so its
            // status can leave ReadyToStart.
            GetUserModel().isOpenCutsceneFinished = true;
        }

        // The subclass hook runs after UpdatePeriod, so it sees the recomputed period.
        this.OnReadyToShowMapScene(mapType);
        this.RefreshResidentElements();
    }

    /// <summary>
    /// 已经进入主地图场景
    /// </summary>
    public virtual void OnFinishedEnterMapScene(MapType mapType, bool changeScene)
    {
        // UpdatePeriod stamps times only when IsMainMapScene is true, so running it again once the
        // scene is shown gives that step another chance.
        UpdatePeriod();
        this.OnMapSceneShown(mapType);
        this.RefreshResidentElements();
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public virtual bool Refresh(float delta)
    {
        // Returns true only when a started activity ticked on the active map scene and cannot
        // close yet; every other path returns false.
        if (!this.IsResReady)
            return false;

        if (this.GetUserModel().isClosed)
            return false;

        // A server-requested close waits until GetIsCanClose passes and the active map scene is
        // loaded.
        if (this.GetUserModel().isServerCallClose && this.GetIsCanClose() && GameManager.Instance.IsActiveMapScene())
        {
            this.Close();
            return false;
        }
            
        // Nothing ticks until UpdatePeriod has stamped a refresh time.
        if (this.GetUserModel().lastRefreshTime <= 0)
            return false;
        this._deltaBuff += delta;
        // Frame deltas accumulate until at least one whole second has passed, and the fraction
        // carries over: 0.6 + 0.6 gives 1.2, which ticks 1 and keeps 0.2.
        if (this._deltaBuff < 1f)
            return false;
        
        int accum = (int)this._deltaBuff;
        this._deltaBuff -= accum;
        
        // 比较实际的时间 校正时间
        this.GetUserModel().lastRefreshTime += accum;
        long now = TimeUtil.GetUTCTimestamp(true);
        // After adding accum, if the wall clock is still ahead by one or more, the gap is added as
        // well, so time spent while ticks were not running is counted. A clock that is behind is
        // ignored.
        long delta2 = now - this.GetUserModel().lastRefreshTime;
        if (delta2 >= 1)
        {
            this.GetUserModel().lastRefreshTime += delta2;
        }
        
        long preStartTime = this.GetUserModel().preStartTime;
        long startTime = this.GetUserModel().startTime;
        
        if (startTime > 0)
        {
            if (this.GetUserModel().timeLeft > 0)
            {
                // The countdown loses the same amount that lastRefreshTime gained; accum 1 with
                // delta2 4 removes 5.
                this.GetUserModel().timeLeft -= accum;
                if (delta2 >= 1)
                {
                    this.GetUserModel().timeLeft -= delta2;
                }

                if (this.GetUserModel().timeLeft <= 0)
                {
                    // Clamped to 0, with time-up stamped at the current refresh time.
                    this.GetUserModel().timeLeft = 0;
                    this.GetUserModel().timeUpTime = this.GetUserModel().lastRefreshTime;
                }
            }
        }
        else
        {
            if (preStartTime > 0)
            {
                // Once the pre-start countdown hits 0, UpdatePeriod gets a chance to start the
                // activity. If the period is still PreStarted with nothing left, the window has
                // passed and the activity closes.
                if (this.GetUserModel().preStartTimeLeft <= 0)
                {
                    this.UpdatePeriod();
                    if (this.GetPeriod() == ActivityPeriod.PreStarted && this.GetUserModel().preStartTimeLeft <= 0)
                    {
                        this.GetUserModel().timeUpTime = this.GetUserModel().lastRefreshTime;
                        this.Close();
                    }
                    else
                    {
                        this.RefreshResidentElements();
                    }
                }
                else
                {
                    this.GetUserModel().preStartTimeLeft -= accum;
                    if (delta2 >= 1)
                    {
                        this.GetUserModel().preStartTimeLeft -= delta2;
                    }
                        
                    if (this.GetUserModel().preStartTimeLeft <= 0)
                    {
                        this.GetUserModel().preStartTimeLeft = 0;
                    }
                }
                // Pre-started and not-yet-stamped activities return false here without reaching
                // the close check.
                return false;
            }
            else
            {
                return false;
            }
        }
        
        // Closing is deferred until the active map scene is loaded.
        if (!GameManager.Instance.IsActiveMapScene())
        {
            return false;
        }
        
        // 倒计时结束  准备关闭
        if (this.GetIsCanClose())
        {
            // The default GetIsCanClose closes once timeLeft has reached 0.
            this.Close();
            return false;
        }

        return true;
    }

    /// <summary>
    /// 是否包含地图入口
    /// </summary>
    public virtual bool ContainsMapEntry()
    {
        // Returning false in a subclass hides the map entry and stops UpdateEntryStatus from
        // sending its event.
        return true;
    }

    #endregion

    #region virtual basic methods

    /// <summary>
    /// 更新地图元素的状态
    /// </summary>
    protected virtual void UpdateMapItemsStatus(HopEnvStatus status)
    {
    }

    /// <summary>
    /// 获取主地图元素是否加载完成
    /// </summary>
    protected virtual bool GetIsMapItemsReady()
    {
        // Defaults to true, so the cutscene checks do not wait on map items.
        return true;
    }

    /// <summary>
    /// 初始化的相应事件
    /// </summary>
    protected virtual void OnInited()
    {
    }

    /// <summary>
    /// 处理完用户信息合并
    /// </summary>
    protected virtual void OnUserModelDeserialized()
    {
    }

    /// <summary>
    /// 判断是否适配所有类型的关卡
    /// </summary>
    public virtual bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Cheat mode also accepts other level kinds; a null levelStatus is never available.
        if (GameManager.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        else
        {
            return levelStatus != null && levelStatus.IsMainOrBonusLevel();
        }
    }

    /// <summary>
    /// 准备显示主地图时的响应事件
    /// </summary>
    protected virtual void OnReadyToShowMapScene(MapType mapType)
    {
    }

    /// <summary>
    /// 已经进入主地图场景时的响应
    /// </summary>
    protected virtual void OnMapSceneShown(MapType mapType)
    {
    }

    /// <summary>
    /// 预热的响应事件
    /// </summary>
    protected virtual void OnPreStarted()
    {
    }

    /// <summary>
    /// 开始的响应事件
    /// </summary>
    protected virtual void OnStarted()
    {
    }
    
    /// <summary>
    /// 已经进入关卡情况的处理
    /// </summary>
    public virtual void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    /// <summary>
    /// 过关开始的响应事件
    /// </summary>
    protected virtual void OnLevelStarted(LevelStatus levelStatus)
    {
    }

    /// <summary>
    /// 过关成功回调
    /// </summary>
    protected virtual void OnLevelWined(LevelStatus levelStatus)
    {
    }

    /// <summary>
    /// 过关全服
    /// </summary>
    public virtual void OnLevelCompleted(LevelStatus levelStatus)
    {
    }

    /// <summary>
    /// 关卡内没有移动退出了或者战败了
    /// </summary>
    public virtual void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }
    
    /// <summary>
    /// T2关卡过场或T3结算无block的情况
    /// </summary>
    /// <param name="mapType"></param>
    public virtual void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
    }

    /// <summary>
    /// T2关卡过场或T3结算，会block的弹窗状况
    /// </summary>
    /// <param name="mapType"></param>
    /// <returns></returns>
    public virtual bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        return false;
    }
    
    /// <summary>
    /// T2关卡过场或T3结算，会block的需要活动结束时再show的弹窗状况
    /// </summary>
    /// <param name="maptype"></param>
    /// <returns></returns>
    public virtual bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        return false;
    }
        
    /// <summary>
    /// 检测活动在生命周期结束后，活动开始时开场动画的检测
    /// </summary>
    public abstract bool CheckActBeginBlockMapSceneAutoShow(MapType maptype);
    
    /// <summary>
    /// 处理存档变化后回调
    /// </summary>
    protected virtual void OnActivityArchivingHandled()
    {
    
    }

    /// <summary>
    /// 获取下一关卡关id
    /// </summary>
    public virtual int GetNextLevelId()
    {
        // The base class reports -1, meaning there is no next level id.
        return -1;
    }
    #endregion

    #region  cutscene & effect & reward & entry
    
    /// <summary>
    /// 是否需要播放开始动画
    /// </summary>
    protected virtual bool IsNeedPlayStartCutscene()
    {
        // True only when Started, still ReadyToStart, map items are ready, the active main map is
        // shown and a path exists. The base path is null, so this stays false unless a subclass
        // supplies one.
        ActivityPeriod period = this.GetPeriod();
        ActivityStatus status = this.GetStatus();
        ActivityUserModel userData = this.GetUserModel();
        string cutscenePath = GetStartCutscenePath(GameManager.Instance.User.CurrentMap);
        return period == ActivityPeriod.Started && status == ActivityStatus.ReadyToStart
        && (this.GetIsMapItemsReady()) && GameManager.Instance.IsActiveMainMapScene() && !string.IsNullOrEmpty(cutscenePath);
    }

    /// <summary>
    /// 是否需要播放结束动画
    /// </summary>
    protected virtual bool IsNeedPlayCloseCutscene()
    {
        ActivityPeriod period = this.GetPeriod();
        ActivityStatus status = this.GetStatus();
        ActivityUserModel userData = this.GetUserModel();
        string cutscenePath = GetCloseCutscenePath(GameManager.Instance.User.CurrentMap);
        // Needs the Closed period with Normal status and no earlier trigger; PlayCutscene sets the
        // trigger, so this turns false once playback is attempted.
        return period == ActivityPeriod.Closed && status == ActivityStatus.Normal
        && !userData.isCloseCutsceneTriggered
        && (this.GetIsMapItemsReady()) && GameManager.Instance.IsActiveMainMapScene() && !string.IsNullOrEmpty(cutscenePath);
    }

    /// <summary>
    /// 动画开始回调
    /// </summary>
    protected virtual void OnCutsceneStarted(string cutscenePath, string cutsceneName)
    {
    }

    /// <summary>
    /// 动画完成回调
    /// </summary>
    protected virtual void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
    }

    /// <summary>
    /// 获取开始动画路径
    /// </summary>
    protected virtual string GetStartCutscenePath(MapType mapType)
    {
        // A null path means there is no start cutscene; both PlayCutscene matching and
        // IsNeedPlayStartCutscene treat it as absent.
        return null;
    }

    /// <summary>
    /// 获取结束动画路径
    /// </summary>
    protected virtual string GetCloseCutscenePath(MapType mapType)
    {
        return null;
    }
    #endregion

    #region  status specified handlers
    /// <summary>
    /// 玩家登入
    /// </summary>
    /// <param name="launch">用户是否在launcher场景登录</param>
    public virtual void OnUserLogin(bool launch)
        {}
    #endregion

    #region  conditions specified handlers
    /// <summary>
    /// 活动是否可以关闭
    /// </summary>
    protected virtual bool GetIsCanClose()
    {
        // Refresh uses this check for both server-requested and timer-driven closes.
        return this.GetUserModel().timeLeft <= 0;
    }
    
    /// <summary>
    /// 活动关闭
    /// </summary>
    protected virtual void OnClosed(bool byServer)
    {
        // Marks both close flags, so IsEverythingFinished is already true when Close checks it and
        // calls OnEverythingFinshed. An override that skips this leaves that step to
        // OnCutsceneComplete.
        this.GetUserModel().isCloseCutsceneTriggered = true;
        this.GetUserModel().isCloseCutsceneFinished = true;
        CheckUnlockCharacters();
        this.RefreshResidentElements();
    }
    
    /// <summary>
    /// 活动是否已经结束
    /// </summary>
    protected virtual bool IsEverythingFinished()
    {
        // SetConfigData and SetUserModel use this to decide whether to park incoming data or apply
        // it.
        return this.GetUserModel().isCloseCutsceneFinished;
    }
    #endregion

    /// <summary>
    /// Starts downloading the cached resource list. When the list is empty or nothing is missing,
    /// it marks resources ready and runs the completion path synchronously, which calls
    /// UpdatePeriod again.
    /// </summary>
    private void DownloadRes()
    {
        if (this._downloadResNames != null 
            && this._downloadResNames.Length > 0 
            && AssetBundleManager.Instance.HasMissingAssets(true, this._downloadResNames))
        {
            // Unregistering first means a repeated call during a download leaves only one handler
            // registered.
            if (this._isDownloadingRes)
            {
                EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
            }
            EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
            // Priority is raised before the download is requested.
            AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, this._downloadResNames);
            AssetBundleManager.Instance.DownloadMissingAssets(true, this._downloadResNames);
            this._isDownloadingRes = true;
        }
        else
        {
            this._isDownloadResReady = true;
            this.OnResDownloadCompleted();
        }
    }

    /// <summary>
    /// Runs for each finished asset. It waits until nothing in the list is missing, then
    /// unregisters, marks ready and completes. If the activity closed in the meantime, it only
    /// unregisters.
    /// </summary>
    private void OnResDownloadComplete(AssetInfo assetInfo)
    {
        if (!this.GetUserModel().isClosed)
        {
            if (this._downloadResNames == null || this._downloadResNames.Length == 0 || !AssetBundleManager.Instance.HasMissingAssets(true, this._downloadResNames))
            {
                EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
                this._isDownloadingRes = false;
                this._isDownloadResReady = true;
                this.OnResDownloadCompleted();
            }
        }
        else
        {
            this._isDownloadingRes = false;
            EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnResDownloadComplete);
        }
    }

    /// <summary>
    /// 初始化本地头像图片路径
    /// </summary>
    /// <param name="assetFileName"></param>
    private void InitLocalFBHeadPicPathes(string assetFileName)
    {
        // The array is static, so it is built once and later activities reuse it.
        if (FB_HEAD_PIC_PATHES == null)
        {
            // The bundle file is read from the Current folder under the local assets path.
            string locallyRootPath = Path.Combine(AssetBundleManager.Instance.localAssetsPath, "Current");
            string filePath = Path.Combine(locallyRootPath, assetFileName);
            AssetBundle assetBundle = AssetBundle.LoadFromFile(filePath);
            if (assetBundle != null)
            {
                string[] allAssetsPath = assetBundle.GetAllAssetNames();
                int allAssetsLenth = allAssetsPath.Length;
                FB_HEAD_PIC_PATHES = new string[allAssetsLenth];
                for (int i = 0; i < allAssetsLenth; i++)
                {
                    string fileName = allAssetsPath[i];
                    // Strips the folder and extension: "dir/sub/pic.png" gives startIndex 8,
                    // endIndex 11 and the name "pic".
                    int startIndex = fileName.LastIndexOf('/') + 1;
                    int endIndex = fileName.LastIndexOf(".png");
                    fileName = fileName.Substring(startIndex, endIndex - startIndex);
                    FB_HEAD_PIC_PATHES[i] = string.Format(FB_HEAD_PIC_PATH_TEMPLETE, fileName);
                }

                // Unload(true) releases the bundle together with its loaded assets; only the path
                // strings are kept.
                assetBundle.Unload(true);
            }
        }
    }

    /// <summary>
    /// 更新图标的状态 - 发送活动是否开启事件
    /// </summary>
    private void UpdateEntryStatus()
    {
        // The event carries the entry type, its visibility and its prefab path; LevelStart entries
        // get no event.
        if (this.ContainsMapEntry())
        {
            ActivityEntryType type = this.GetActivityEntryType();
            if (type != ActivityEntryType.LevelStart)
            {
                EventManager.ExecuteEvent("ON_ENTRY_STAGE_CHANGED", this.GetEntryType, this.GetIsCanShowMapEntry(),this.GetEntryPrefabPath);
            }
        }
    }

    protected void RefreshResidentElements()
    {
        // Map items and entries are updated only when resources are ready and a map scene is
        // loaded.
        if (this.IsResReady && GameManager.Instance.isMapScene())
        {
            this.UpdateMapItemsStatus(HopEnvController.Current.Status);
            this.UpdateEntryStatus();
        }
    }

    /// <summary>
    /// isClosed is set first, so a second call, or one reached again through the hooks, does
    /// nothing.
    /// </summary>
    private void Close()
    {
        if (!this.GetUserModel().isClosed)
        {
            this.GetUserModel().isClosed = true;
            // Without an opening cutscene, both close flags are set, so no close cutscene plays
            // and IsEverythingFinished can be true right away.
            if (!GetUserModel().isOpenCutsceneTriggered)
            {
                this.GetUserModel().isCloseCutsceneTriggered = true;
                this.GetUserModel().isCloseCutsceneFinished = true;
            }
            this.RefreshResidentElements();
            this.OnClosed(GetUserModel().isServerCallClose);
            EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_CLOSE", GetActivityType());

            // Only local closes are tracked here; server closes were tracked in UnnormalClose.
            if (!GetUserModel().isServerCallClose)
            {
                if (GetUserModel().timeLeft > 0)
                {
                    Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "4");
                }
                else
                {
                    Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "0");
                }
            }

            // Checked after OnClosed, whose base version marks the close cutscene finished.
            if (this.IsEverythingFinished())
            {
                this.OnEverythingFinshed();
            }
        }
    }
    
    protected void CheckUnlockCharacters()
    {
        // Nothing unlocks before the opening cutscene is triggered.
        if (GetUserModel() == null || !GetUserModel().isOpenCutsceneTriggered)
        {
            return;
        }
        
        // UnlockCharacters and UnlockFunFacts are read through Length, so the config needs arrays
        // here, possibly empty ones.
        if (GetConfig().UnlockCharacters.Length > 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockCharactors(GetConfig().UnlockCharacters);
        }
        if (GetConfig().UnlockFunFacts.Length > 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockFunFacts(GetConfig().UnlockFunFacts);
        }
    }

    #region cutscene

    /// <summary>
    /// Returns the started cutscene, or null when no cutscene is needed or playback failed.
    /// </summary>
    protected Cutscene CheckPlayStartCutscene()
    {
        if (this.IsNeedPlayStartCutscene())
        {
            return PlayCutscene(GetStartCutscenePath(GameManager.Instance.User.CurrentMap), CutsceneStartType.Event);
        }
        return null;
    }

    protected Cutscene CheckPlayCloseCutscene()
    {
        if (this.IsNeedPlayCloseCutscene())
        {
            return PlayCutscene(GetCloseCutscenePath(GameManager.Instance.User.CurrentMap), CutsceneStartType.Event);
        }
        return null;
    }

    private void OnCutsceneComplete(Cutscene cutscene, CutsceneStartType startType)
    {
        // Ignores finish events for other cutscenes or when nothing is playing; the handler stays
        // registered until its own path finishes.
        if (this.isPlayingCutscene && this.curPlayingCutscene == cutscene.path)
        {
            this.isPlayingCutscene = false;
            this.curPlayingCutscene = null;
            EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneComplete);
            if (cutscene.path == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                // Finishing the start cutscene moves GetStatus from ReadyToStart to Normal.
                this.GetUserModel().isOpenCutsceneFinished = true;
                this.RefreshResidentElements();
                EventManager.ExecuteEvent("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH", GetActivityType());
                this.OnCutsceneCompleted(cutscene.path, cutscene.name);
            }
            else if (cutscene.path == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                this.GetUserModel().isCloseCutsceneFinished = true;
                this.RefreshResidentElements();
                this.OnCutsceneCompleted(cutscene.path, cutscene.name);
                // A finished close cutscene ends the lifecycle and applies any parked data.
                if (this.IsEverythingFinished())
                {
                    OnEverythingFinshed();
                }
            }
            else
            {
                this.OnCutsceneCompleted(cutscene.path, cutscene.name);
            }
        }
    }
    #endregion

    /// <summary>
    /// Clears _isInited and saves through ActivityManager. Parked config is applied before parked
    /// user data, so SetUserModel's UpdatePeriod runs against the new config. Without parked
    /// config, the controller stays uninitialized until Init is called again.
    /// </summary>
    protected void OnEverythingFinshed()
    {
        this._isInited = false;
        ActivityManager.Instance.SerializeToJson();
        if (this._nextActivityConfig != null)
        {
            // 重置
            this.GetUserModel().Reset();
            this.Init();
            this.SetConfigData(this._nextActivityConfig);
            this.SetUserModel(this._nextActivityUserData, this._nextActivityServerTime);

            // Cleared after use so a later finish does not apply the same data twice.
            this._nextActivityConfig = null;
            this._nextActivityUserData = null;
            this._nextActivityServerTime = 0;
        }
    }
}
