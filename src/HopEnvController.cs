/*
 * Loads and switches the map scene, and runs the environment status, friend visits, skin previews
 * and character-animation routing on top of it. Awake registers event handlers and starts
 * LoadMap(true, OnMapLoadFinished), and only that callback shows the UI through InitScene. GotoMap
 * unloads the old map and starts two coroutines: LoadMap writes progress into _loadMapProcess
 * through SetProcess, and OnProcess reads it to drive the loading screen. The Status setter
 * updates LastStatus, the top UserInfo parameters, camera operability and map pause, then
 * broadcasts the change. A visit is a state machine in _visitStep: StartVisit starts it, and
 * TryVisitNextStep and RespondVisitEnd (fed by the server's visit event) advance it. A skin
 * preview saves the original skins in _previewOrigalSkins and puts them back in EndPreviewSkins.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using QuabeRex;
using QuabeRex.Utils;

public class HopEnvController : MonoBehaviour
{
    /// <summary>
    /// Event keys broadcast through EventManager. StatusUpdateEvent carries the new status from the
    /// Status setter, and InitFinishedEvent fires from InitScene(true) after
    /// MapManager.Current.Init.
    /// </summary>
    public static string StatusUpdateEvent = "HopEnvControllerStatusUpdateEvent";
    public static string InitFinishedEvent = "HopEnvControllerInitFinishedEvent";
    /// <summary>
    /// MapChangeStartEvent fires at the top of GotoMap. MapChangeFinishedEvent fires from
    /// OnLoadingFinishedBeforeAnim, and only when it is told no scene change took place.
    /// </summary>
    public static string MapChangeFinishedEvent = "MapChangeFinishedEvent";
    public static string MapChangeStartEvent = "MapChangeStartEvent";

    /// <summary>
    /// Raised before and after the loading screen's exit, each with a flag saying whether a scene
    /// change was involved. The map-switch path in OnProcess passes false to both.
    /// </summary>
    public static string BeforeEnterMapAnimEvent = "BeforeEnterMapAnimEvent";
    public static string AfterEnterMapAnimEvent = "AfterEnterMapAnimEvent";

    /// <summary>
    /// Assigned in Awake, so Current returns the instance that woke last, or null before any has
    /// woken.
    /// </summary>
    private static HopEnvController _current;

    /// <summary>
    /// Handed to each loaded MapManager in LoadMap. UpdateOperable switches its input on and off,
    /// and visits and previews move its view.
    /// </summary>
    public MapCamera mapCamera;
    /// <summary>
    /// uiRoot and uiOverlayRoot are shown and hidden together by InitScene. uiRoot also becomes the
    /// UIManager canvas and the HUD bubble parent.
    /// </summary>
    public Canvas uiRoot;
    public Canvas uiOverlayRoot;

    public static HopEnvController Current
    {
        get { return _current; }
    }

    // Loading Anim is finished
    private bool _loadingAnimIsFinished = false;

    #region HopEnvController做Visit动作时的数据
    /// <summary>
    /// Filled in by RespondVisitEnd. It is ServerRandom when the returned vid is not among the
    /// player's friends, and LocalRandom when no vid is available.
    /// </summary>
    private VisitFriendType _visitFriendType;
    /// <summary>
    /// Status to restore when a visit ends. None means TryVisitNextStep falls back to LastStatus.
    /// </summary>
    private HopEnvStatus _visitBackStatus;
    /// <summary>
    /// Id sent to the server when a visit starts. An empty id produces a locally generated visit
    /// instead of a failure.
    /// </summary>
    private string _visitId = string.Empty;
    private string _visitFbId = string.Empty;
    private string _visitFbName = string.Empty;
    /// <summary>
    /// Visit state machine: -1 idle, 0 requesting, 1 loading screen done and waiting for data, 2
    /// visiting, 3 leaving, 4 restoring the own map, -2 data failed, -3 failure being reported.
    /// </summary>
    private int _visitStep = -1;
    /// <summary>
    /// Model shown during a visit. LoadMap and step 1 bind it to the MapManager in place of the
    /// player's own user.
    /// </summary>
    private UserModel _visitUserModel;
    /// <summary>
    /// Set when the visited data is newer than this client can show. The failure step then offers
    /// an update box instead of a network error.
    /// </summary>
    private bool _visitHightDataVersion = false;
    #endregion

    #region 一些外部作用代码的设置
    /// <summary>
    /// Receives the vfbId of a visited user whose data was too new. ResetVisitInfo does not clear
    /// it.
    /// </summary>
    public string hightFriendFbid = string.Empty;
    /// <summary>
    /// Written only by the Status setter. It holds the value from before the latest assignment,
    /// even when the same status is assigned twice.
    /// </summary>
    private HopEnvStatus _lastStatus;
    private HopEnvStatus _status;

    // 找皮肤显示那个新挖出的材料地图 并且将其设置为热灾
    public string newOpenMap = string.Empty;
    #endregion

    // 当前地图中的可见区域
    private MapManager _mapManager;

// start 用于统计玩家实际停留在场景中的时间

    private long _currMapTimeStart = 0;
    /// <summary>
    /// Accumulated stay time on the current map, in the unit TimeUtil.GetUTCTimestamp returns.
    /// _currMapTimeStart holds the start of the running segment, or 0 while paused.
    /// </summary>
    private long _currMapTimeCount = 0;
    /// <summary>
    /// Reading this property folds the running segment into the total and restarts the segment at
    /// now, so the read has a side effect. Example: start 100, count 20, read at 130 gives 50 and
    /// moves the start to 130.
    /// </summary>
    public long CurrMapTimeCount
    {
        get
        {
            if (_currMapTimeStart > 0)
            {
                SetMapTimeStatus(1);
            }
            return _currMapTimeCount;
        }
    }


    /// <summary>
    /// Forwards to GameManager. The answer depends on the user's current map, not on this object's
    /// Status.
    /// </summary>
    public bool IsActivityMap()
    {
        return GameManager.Instance.IsActivityMap();
    }

    // 判断当前地图是不是单纯的惊喜活动地图:恐怖万圣节的那个光是收集不能兑换的物品的但不是商店建筑的活动
    public bool IsTimeLimitedDecorMap()
    {
        // Forwards to GameManager. InitScene and LoadMap use it to pick the decor-map branch after
        // the beach and Halloween checks.
        return GameManager.Instance.IsTimeLimitedDecorMap();
    }
    // 参观模式
    public bool IsVisitAction
    {
        // True in every visit state except idle, so the failure steps -2 and -3 and the leaving
        // steps 3 and 4 also count as visiting.
        get { return _visitStep != -1; }
    }
    public string VisitId
    {
        get { return _visitId; }
    }
    public string VisitFbId
    {
        get { return _visitFbId; }
    }
    public string VisitFbName
    {
        get { return _visitFbName; }
    }
    /// <summary>
    /// Returns 0 while no visit model exists, for example before the server data arrives or after
    /// ResetVisitInfo.
    /// </summary>
    public int VisitAvatarId
    {
        get
        {
            if (_visitUserModel == null)
            {
                return 0;
            }
            return _visitUserModel.avataId;
        }
    }
    public VisitFriendType VisitFriendType
    {
        get
        {
            return _visitFriendType;
        }
    }
    public HopEnvStatus VisitBackStatus
    {
        get { return _visitBackStatus; }
        set { _visitBackStatus = value; }
    }

    // 在预览时创建Fake的用户数据，伪装成不同版本的用户数据的key
    private string _fakeSkinKey = string.Empty;
    /// <summary>
    /// Must be set before the visit data arrives. A non-empty key makes RespondVisitEnd ignore the
    /// server vid and call GenerateVisit with this key. It also stops the camera moves on entering
    /// and leaving, and ResetVisitInfo clears it.
    /// </summary>
    public void SetFakeSkinKey(string key)
    {
        _fakeSkinKey = key;
    }

    // 当前的地图状态
    public HopEnvStatus LastStatus
    {
        get { return _lastStatus; }
    }


    /// <summary>
    /// UpdateOperable treats these three statuses like Normal, both for camera input and for
    /// keeping the map unpaused.
    /// </summary>
    public bool IsActivityStatus //判断当前地图是不是节日活动地图：目前分为峨眉海滩节地图，南瓜活动地图
    {
        get
        { // 与活动有关  修改的界面内容//
            return (Status == HopEnvStatus.BeachPartyMap || Status == HopEnvStatus.HalloweenMap ||Status == HopEnvStatus.TimeLimitedDecorMap);
        }
    }

    public HopEnvStatus Status
    {
        get { return _status; }
        set
        {
            // The previous value is stored first, so LastStatus is correct when TryVisitNextStep
            // restores it after a visit.
            _lastStatus = _status;
            _status = value;
            // Visit and Cutscene hide the base user info with null parameters. TimeLimitedDecorMap
            // uses the normal parameters, and the two other activity maps use the activity
            // parameters.
            if (UserInfo.Current != null)
            {
                if (_status == HopEnvStatus.Visit || _status == HopEnvStatus.Cutscene)
                {
                    UserInfo.Current.SetBase(null);
                }
                else
                {
                    if (IsActivityStatus) // 与活动有关  修改的界面内容//
                    {
                        if (_status == HopEnvStatus.TimeLimitedDecorMap)
                        {
                            UserInfo.Current.SetBase(_userInfoParams); // 填色界面的做法//1-26 修改
                        }
                        else
                        {
                            UserInfo.Current.SetBase(_activityUserInfoParams);
                        }
                    }
                    else
                    {
                        UserInfo.Current.SetBase(_userInfoParams);
                    }
                }
            }
            // Operability and pause are recomputed before the event is sent, so StatusUpdateEvent
            // handlers already see the updated camera and pause state.
            UpdateOperable();
            EventManager.ExecuteEvent<HopEnvStatus>(StatusUpdateEvent, _status);
        }
    }

    #region HopEnvController做Preview实际皮肤动作时的数据
    /// <summary>
    /// Maps each previewed object to the skin index it had before the preview, so EndPreviewSkins
    /// can restore it. StartPreviewSkins clears it each time it runs.
    /// </summary>
    private Dictionary<MapEnviromentObject, int> _previewOrigalSkins;

    // 结束预览后调用
    private System.Action _previewSkinEndCallback;

    // 预览统计的Source
    private string _previewSkinTrackSource;

    // 16-10-19此bind皮肤统计新增过的key
    private string _previewSkinTrackSkins;
    #endregion

    /// <summary>
    /// Non-empty while a skin is picked in the editor panel. In Editer status this blocks camera
    /// input.
    /// </summary>
    private string _editerSkinId = string.Empty;
    /// <summary>
    /// Only the id is kept. The other parameters exist so the method matches the signature of
    /// SkinCustomizePanel.UpdateEditerSkinEvent.
    /// </summary>
    public void UpdateEditerSkin(string id, SkinCustomizePanelEntry entry, int selectedIndex, bool allowCancel)
    {
        _editerSkinId = id;
        UpdateOperable();
    }

    /// <summary>
    /// Recomputes operability only when GameManager reports an active map scene. The tutorial
    /// handler below applies the same guard.
    /// </summary>
    public void OnUIBoxOverlayInfoChangedEvent()
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            UpdateOperable();
        }
    }

    public void OnTuorialStart(string tutorialId)
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            UpdateOperable();
        }
    }

    /// <summary>
    /// Camera input needs no overlay box, no blocking cutscene and no running tutorial. On top of
    /// that the status must be Normal, Visit, an activity map, or Editer with no skin picked. For
    /// example, Editer with a picked skin gives no input and a paused map.
    /// </summary>
    public void UpdateOperable()
    {
        bool operable = !UIBoxOverlay.HasBox() &&
                        !CutsceneManager.Current.Has(CutsceneStartType.Block) &&
                        TutorialManager.Current.Tutorial == null;
        if (operable)
            operable = Status == HopEnvStatus.Normal || Status == HopEnvStatus.Visit ||
                       IsActivityStatus ||
                       (Status == HopEnvStatus.Editer && _editerSkinId == string.Empty);
        mapCamera.Operable = operable;
        var mgr = MapManager.Current;
        if (mgr != null)
        {
            // The map pauses for any status other than Normal or an activity map, and whenever a
            // box is open. A visit therefore keeps the camera movable but freezes the map.
            mgr.SetPause((Status != HopEnvStatus.Normal && !IsActivityStatus) || UIBoxOverlay.HasBox());
        }
    }

    /// <summary>
    /// With false, only the two canvases are hidden, which Awake does before the map exists. With
    /// true, it picks the status from the current map, wires the UI, starts the music, initialises
    /// MapManager.Current and registers the order actions.
    /// </summary>
    public void InitScene(bool value)
    {
        uiRoot.gameObject.SetActive(value);
        uiOverlayRoot.gameObject.SetActive(value);
        // Beach party and Halloween are checked first, so they win even if the decor-map check
        // would also pass. Every other map starts as Normal.
        if (value)
        {
            // HopEnvController中初始化的地图及背景音乐 是活动地图则使用活动地图方式//
            if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
            {
                Status = HopEnvStatus.BeachPartyMap;
            }
            else if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
            {
                Status = HopEnvStatus.HalloweenMap;
            }
            else if(IsTimeLimitedDecorMap())
            {
                Status = HopEnvStatus.TimeLimitedDecorMap;
            }
            else
            {
                Status = HopEnvStatus.Normal;
            }
            FPSHelper.Instance.StartEventRecord(SceneType.MapScene.ToString());
            UIManager.Instance.SetCanvas(uiRoot);
            // 设置UI的Parent
            UIManager.Instance.GetHolderByType(UIHolderType.HUD).SetBubbleParent(uiRoot);
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
            // Reparents the map through TransformUtil with a null parent, the same call LoadMap
            // makes for non-initial loads. On the initial load the map was placed under this
            // object.
            TransformUtil.AddChild(null, MapManager.Current.transform, false);
            MapManager.Current.Init();
            // Fired after MapManager.Current.Init, so listeners find the map initialised.
            EventManager.ExecuteEvent(InitFinishedEvent);
            MaintenanceWatcher.Instance.UpdateState();
            // Every InitScene(true) registers this whole list again. Singleton instances are
            // passed as they are, and the other actions are new objects on each call.
            OrderActionManager.RegisterAction(new OrderActionFacebookConnectAward());
            OrderActionManager.RegisterAction(new OrderActionPurchaseNotice());
            // 还是注册为活动类型处理任务的行为//
            OrderActionManager.RegisterAction(ActivityManager.Instance);
            OrderActionManager.RegisterAction(new OrderActionUnlockProp());
            OrderActionManager.RegisterAction(new OrderActionTaskUpdateShow());
            OrderActionManager.RegisterAction(new OrderActionEvaluationBox());
            OrderActionManager.RegisterAction(new OrderActionVersonUpdateMailBox());
            OrderActionManager.RegisterAction(new OrderActionDailyBonus());
            OrderActionManager.RegisterAction(new OrderActionUserSyncChoose());
            OrderActionManager.RegisterAction(new OrderActionDeepLinkAward());
            OrderActionManager.RegisterAction(PromotionManager.Instance);
            OrderActionManager.RegisterAction(new OrderActionImportantMsg());
            OrderActionManager.RegisterAction(CrossMapTaskManager.Instance);
            OrderActionManager.RegisterAction(new OrderActionChristmasOverCutscene());
            OrderActionManager.RegisterAction(new OrderActionUnlockPropUnlimited());
            OrderActionManager.RegisterAction(new OrderActionEditSkin());
            OrderActionManager.RegisterAction(BirdLoginController.Instance);
            OrderActionManager.RegisterAction(new OrderActionValentineColdDownAward());
            OrderActionManager.RegisterAction(PromotionMonkeySaleBox.Instance);
        }
    }
    public void OnLoadingFinished(bool changeScene)
    {
        // Called from the LoadingTips hide callback in OnProcess, after the loading screen has
        // gone.
        EventManager.ExecuteEvent<bool>(AfterEnterMapAnimEvent, changeScene);
    }
    public void OnLoadingFinishedBeforeAnim(bool changeScene)
    {
        EventManager.ExecuteEvent<bool>(BeforeEnterMapAnimEvent, changeScene);
        // MapChangeFinishedEvent is sent only when no scene change took place, which is always the
        // case on the GotoMap path.
        if(!changeScene)
        {
            EventManager.ExecuteEvent(MapChangeFinishedEvent);
        }       
        // Recomputed because the status and the map may have changed while the loading screen
        // covered the view.
        UpdateOperable();
    }

    /// <summary>
    /// Marks the change as MapChange, so LeaveMapTrack reports "1" and EnterMapTrack reports "2"
    /// for this switch.
    /// </summary>
    public void ChangeMap(string mapName, System.Action callBack = null, HopEnvStatus successStatus = HopEnvStatus.None, HopEnvStatus faildStatus = HopEnvStatus.None)
    {
        GameManager.Instance.MapChangeActionType = TrackChangeMapActionType.MapChange;
        System.Type t  = typeof(MapType);
        // Enum.Parse is case-sensitive and throws for a name that is not a MapType member, so
        // mapName must match a member exactly.
        MapType type = (MapType)System.Enum.Parse(t, mapName);
        GotoMap(callBack, type, successStatus, faildStatus);

    }


    /// <summary>
    /// Does not change the map itself. It hands GotoMap to LoadingTips.Show as the callback of the
    /// map-switch animation, so the old map stays in place until LoadingTips calls back.
    /// </summary>
    public void GotoMapWithLoadingAnim(System.Action callBack = null, MapType mapType = MapType.House, HopEnvStatus successStatus = HopEnvStatus.None, HopEnvStatus faildStatus = HopEnvStatus.None)
    {
        System.Action asyncMapCallBack = () =>
        {
            GotoMap(callBack, mapType, successStatus, faildStatus);
        };
        LoadingTips.Instance.Show(true, asyncMapCallBack, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);

    }

    /// <summary>
    /// Order matters. OnProcess is started first, UnLoadMap runs while CurrentMap still names the
    /// old map so the leave tracking reports it, and CurrentMap is set to the new map before
    /// LoadMap reads it.
    /// </summary>
    public void GotoMap(System.Action callBack = null, MapType mapType = MapType.House, HopEnvStatus successStatus = HopEnvStatus.None, HopEnvStatus faildStatus = HopEnvStatus.None)
    {
        // 设置新的HopEnv的側重点地图
        if (successStatus != HopEnvStatus.None)
            Status = successStatus; //切换地图时需要的点集，必须在Loading之前清楚点信息,可设置newopenmap
        // The successStatus is applied before this event fires, so listeners already see the new
        // status.
        EventManager.ExecuteEvent(MapChangeStartEvent);

        // Must be reset before OnProcess starts, because OnProcess reads its first value
        // immediately and finishes only once the progress reaches 1.
        _loadMapProcess = 0.0f;
        // 进度动画
        StartCoroutine(OnProcess(callBack));
        UnLoadMap(mapType);
        GameManager.Instance.User.CurrentMap = mapType;
        // faildStatus is applied only if LoadMap redirects away from the requested map.
        // successStatus was already set above whatever LoadMap decides.
        var status = faildStatus;
        StartCoroutine(LoadMap(false, null, status));
    }

    /// <summary>
    /// Written by SetProcess when there is no loading scene and polled by OnProcess. The two
    /// coroutines share it with no other link between them.
    /// </summary>
    private float _loadMapProcess;
    /// <summary>
    /// Checks the progress once per frame and pushes each change to LoadingTips. When the progress
    /// reaches 1, it hides the screen, initialises the new map and sends the before-animation
    /// event. callBack and OnLoadingFinished wait for the hide callback.
    /// </summary>
    IEnumerator OnProcess(System.Action callBack)
    {
        // Without a LoadingTips instance it stops at once, so callBack never runs and the map is
        // not initialised here.
        if (LoadingTips.Instance == null) yield break;
        float lastProcess = _loadMapProcess;
        while (lastProcess < 1.0f)
        {
            // Only changed values are sent, so LoadingTips does not get the same progress every
            // frame.
            if (_loadMapProcess.CompareTo(lastProcess) != 0)
            {
                LoadingTips.Instance.SetProgress(_loadMapProcess);
                lastProcess = _loadMapProcess;
            }
            yield return null;
        }
        // Sets the bar to exactly 1 before hiding, even if the last polled value was sent while
        // the loop was exiting.
        LoadingTips.Instance.SetProgress(1);
        LoadingTips.Instance.Hide(()=>
        {
            if (callBack != null)
                callBack();
            OnLoadingFinished(false);
        });
        // Runs in the same frame as the Hide request, so the map is initialised and the
        // before-animation event sent before the hide callback fires OnLoadingFinished.
        MapManager.Current.Init();
        UpdateOperable();
        OnLoadingFinishedBeforeAnim(false);

    }

    /// <summary>
    /// Decides which map to load, instantiates its prefab and places it in the scene. It then binds
    /// the user and the camera and waits on MapManager.LoadResouce, which reports progress through
    /// SetProcess and receives onLoadedCallback.
    /// </summary>
    public IEnumerator LoadMap(bool isInit = false, System.Action onLoadedCallback = null, HopEnvStatus faildStatus = HopEnvStatus.None)
    {
        // The frame yields around UnloadUnusedAssets let a Destroy from UnLoadMap take effect at
        // the end of the frame before unused assets are released.
        yield return null;
        Resources.UnloadUnusedAssets();
        yield return null;
        // Only the first load after the launcher restores the last map. When that map cannot be
        // entered, House is used instead.
        if (isInit && (GameManager.Instance.LastSceneType == SceneType.LauncherScene))		// loadScene除去第一次在launcher界面
        {
            // 读取上次退出的地图
            if (!CanEnterMap(GameManager.Instance.User.LastMap.ToString()))      // 默认加载的地图去向的地图默认为HouseMap，若上上次退出的地图未解锁分钱上次退出的地图
            {
                // 返回默认地图
                GameManager.Instance.User.CurrentMap = MapType.House;
            }
            else
            {
                // 返回上次地图
                GameManager.Instance.User.CurrentMap = GameManager.Instance.User.LastMap; ;
            }
        }

        // 因为节日活动时间到可能还需要走其他if逻辑，所以需要一个变量判断有没有走节日活动时间到这个if逻辑
        bool isSucceed = true;
        // An expired or unstarted beach event removes the cached unlock resources of that map's
        // areas. It then falls back to the top map, or to House if that cannot be entered either.
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
        {
            // The check goes through ActivityManager.IsStarted2TimeUp with the period of the
            // branch level event. The Halloween branch does the same with its own event period.
            ActivityPeriod period = ActivityManager.Instance.GetPeriod(ActivityType.BranchLevelEvent);
            if (!ActivityManager.IsStarted2TimeUp(period))
            {
                // 只用ž挖矿的情况需要将挖矿场景加载到静态区域
                AreaConfig areaConfig = AreaConfig.Current;
                foreach (var item in areaConfig.items)
                {
                    if (item.MapType == MapType.BeachParty.ToString())
                    {
                        GameManager.Instance.RemoveCachedObject(item.UnlockResourcePath());
                    }
                }
                GameManager.Instance.User.CurrentMap = GameManager.Instance.User.CurrentTopMap();
                if (!CanEnterMap(GameManager.Instance.User.CurrentMap.ToString()))      // 默认加载的地图去向的地图默认为HouseMap，若上上次退出的地图未解锁分钱上次退出的地图
                {
                    // 返回默认地图
                    GameManager.Instance.User.CurrentMap = MapType.House;
                }
                // Clearing isSucceed lets faildStatus below replace whatever status GotoMap set
                // for the requested map.
                isSucceed = false;
            }
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            ActivityPeriod period = ActivityManager.Instance.GetPeriod(ActivityType.Halloween_Event_A);
            if (!ActivityManager.IsStarted2TimeUp(period))
            {
                GameManager.Instance.User.CurrentMap = GameManager.Instance.User.CurrentTopMap();
                if (!CanEnterMap(GameManager.Instance.User.CurrentMap.ToString()))      // 默认加载的地图去向的地图默认为HouseMap，若上上次退出的地图未解锁分钱上次退出的地图
                {
                    // 返回默认地图
                    GameManager.Instance.User.CurrentMap = MapType.House;
                }
                isSucceed = false;
            }
        }
        else if (IsTimeLimitedDecorMap())
        {
            // 会进入这个if逻辑，说明是万圣节的特殊地图，附带检查这个地图能不能进去 有没有进去的柄后台停留在这个地图中重新进入跳转 001_012
            TimeLimitedDecorHouseUserDataModel timeLimitedDecorHouseDataModel;
            // The decor map uses its own data model to decide entry, not CanEnterMap. CanEnterMap
            // applies only to the fallback map.
            timeLimitedDecorHouseDataModel = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>() as TimeLimitedDecorHouseUserDataModel;
            string currentMapString = GameManager.Instance.User.CurrentMap.ToString();
            if (!timeLimitedDecorHouseDataModel.CanEnterHouseScene(currentMapString))
            {
                // 上上次退出的地图未解锁分钱上次退出的地图,返回当前城镇。 跳转一个通用界面
                GameManager.Instance.User.CurrentMap = GameManager.Instance.User.CurrentTopMap();
                if (!CanEnterMap(GameManager.Instance.User.CurrentMap.ToString()))
                {
                    GameManager.Instance.User.CurrentMap = MapType.House;
                }
                isSucceed = false;
            }
        }
        else
        {
            // The ordinary branch checks LastMap instead of CurrentMap. On failure it moves to
            // CurrentTopMap without the House fallback the other branches apply.
            if (!CanEnterMap(GameManager.Instance.User.LastMap.ToString()))      // 默认加载的地图去向的地图默认为HouseMap，若上上次退出的地图未解锁分钱上次退出的地图
            {
                // 默认加载的地图去向的地图默认为HouseMap，若上上次退出的地图未解锁分钱上次退出的地图
                GameManager.Instance.User.CurrentMap = GameManager.Instance.User.CurrentTopMap();

                isSucceed = false;
            }
        }

        // 因为要兼容一些跳转进入其他地图出bug的行为，所以要做判断。
        // 但是update之后，很谨慎地调整了逻辑，发现只有节日活动时间到会进这个if逻辑
        // 按道理应该不存在这个问题宝宝使用faildStatus的判断后来删除，只留一个谨慎判断而已
        if (!isSucceed && faildStatus != HopEnvStatus.None)
            Status = faildStatus;


        //设置打开地图类型
        if (!GameManager.Instance.isLauncherScene())
        {
            // Enter tracking is skipped while the launcher scene is still current. It reports the
            // map that was finally chosen, after any redirect.
            EnterMapTrack(GameManager.Instance.User.CurrentMap.ToString());
        }

        string currentMapName = GameManager.Instance.User.CurrentMap.ToString();

        // The path is built from the map name. For example, House gives
        // Assets/Art/AbResources/HopEnv/Default/HouseDefault/HopEnv.prefab.
        string mapResourcePath = "Assets/Art/AbResources/HopEnv/Default/" + currentMapName + "Default/HopEnv.prefab";
        GameObject mapMGO = AssetUtility.InstantiatePrefab(mapResourcePath,true,true,true);
        // On failure the coroutine ends without calling onLoadedCallback or sending any progress
        // after the reset to 0.
        if (mapMGO == null)
        {
            MTDebug.LogError(string.Format("[HopEnvController] LoadMap: {0}.Default.prefab加载失败！", currentMapName));
            yield break;
        }
        // The instance is renamed so it no longer carries the "(Clone)" suffix Unity adds.
        mapMGO.name = "HopEnv";

        // A switch places the map at the scene level and starts its music here. The initial load
        // keeps the map under this object, and InitScene later reparents it and starts the music.
        if (!isInit) //场景切换中（不回到UI场景，也不加载到初始化场景），一直保持着Loading界面，不会变亮，无需做动画
        {
            TransformUtil.AddChild(null, mapMGO.transform, false);
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
        }
        else
        {
            TransformUtil.AddChild(this.transform, mapMGO.transform, false); //保持场景层级的整洁性 (加载地图预制体作Hopenv的子节点显示，为了保持场景层级的整洁 )
        }
        // 添加组件
        _mapManager = mapMGO.GetComponent<MapManager>();
        // 加载中设置User
        if (_status == HopEnvStatus.Visit && _visitUserModel != null)
        {
            _mapManager.User = _visitUserModel;
        }
        else
        {
            _mapManager.User = GameManager.Instance.User;
        }
        _mapManager.mapCamera = mapCamera;
        // Makes the main camera render a depth texture for the map's rendering.
        Camera.main.depthTextureMode = DepthTextureMode.Depth;

        // The coroutine finishes only when LoadResouce finishes, and LoadResouce is given both the
        // progress sink and the loaded callback.
        yield return _mapManager.LoadResouce(SetProcess, onLoadedCallback);

    }

    /// <summary>
    /// Reports the stay time through CurrMapTimeCount, which folds in the running segment. It then
    /// restarts the timer at zero. isChange is "1" only for MapChange.
    /// </summary>
    public void LeaveMapTrack(string mapType)
    {
        string isChange = "0";
        switch (GameManager.Instance.MapChangeActionType)
        {
            case TrackChangeMapActionType.MapChange:
                isChange = "1";
                break;
            default:
                isChange = "0";
                break;
        }
        // The timer is reset after the report, so the time recorded on the next map starts from
        // this moment.
        Tracker.Instance.TrackLeavelMap(CurrMapTimeCount, isChange, mapType);
        SetMapTimeStatus(-1);
    }

    /// <summary>
    /// The codes here differ from LeaveMapTrack: Login gives "0", MapChange gives "2", and every
    /// other action type gives "1".
    /// </summary>
    public void EnterMapTrack(string mapType)
    {

        string mapChangeActionType = "0";
        switch (GameManager.Instance.MapChangeActionType)
        {
            case TrackChangeMapActionType.Login:
                mapChangeActionType = "0";
                break;
            case TrackChangeMapActionType.MapChange:
                mapChangeActionType = "2";
                break;
            default:
                mapChangeActionType = "1";
                break;
        }
        Tracker.Instance.TrackEnterMap(mapChangeActionType, mapType);
    }

    /// <summary>
    /// A locked map returns false, and lockTipCallBack runs only when popUpAlert is true and a
    /// callback is given. Missing unlock assets also return false, with a download box shown only
    /// when popUpAlert is true.
    /// </summary>
    public bool CanEnterMap(string mapType, bool popUpAlert = false, System.Action lockTipCallBack = null)
    {
        if (!IsMapAreaUnlock(mapType))
        {
            if (popUpAlert && lockTipCallBack != null)
            {
                lockTipCallBack();
            }
            return false;
        }

        // IsMapAreaUnlock has already confirmed that mapEntrance contains this key.
        AreaItem area = AreaConfig.Current.mapEntrance[mapType];
        // 检查区域资源有没有随包产生 (未开门且未解锁时删除依赖。)
        if (area.HasUnlockMissingAsset())
        {
            if (popUpAlert)
            {
                PopupPanelManager.Current.ShowResourcesDownloadBox();
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// A map name missing from mapEntrance counts as locked. Otherwise the area's IsActive check
    /// against the player's own user decides, even during a visit.
    /// </summary>
    public bool IsMapAreaUnlock(string mapType)
    {
        if (!AreaConfig.Current.mapEntrance.ContainsKey(mapType))
        {
            return false;
        }

        AreaItem area = AreaConfig.Current.mapEntrance[mapType];
        if (!area.IsActive(GameManager.Instance.User))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// With a loading scene, map progress fills the last 40% of the bar: 0 becomes 0.6, 0.5 becomes
    /// 0.8 and 1 becomes 1.0. Otherwise the raw value goes to _loadMapProcess for OnProcess.
    /// </summary>
    private void SetProcess(float progress)
    {
        if (GameManager.Instance.HasLoadingScene)
        {
            LoadingTips.Instance.SetProgress(0.6f + (1.0f - 0.6f) * progress);
        }
        else
        {
            _loadMapProcess = progress;
        }
    }

    /// <summary>
    /// Tracks leaving the map that CurrentMap still names, destroys the current map if there is one
    /// and stops the music. The music is stopped even when no map existed.
    /// </summary>
    public void UnLoadMap(MapType nextMapType)
    {
        LeaveMapTrack(GameManager.Instance.User.CurrentMap.ToString());
        //初始化时，没有上一个MapManager，故需要判定下，防止报错
        if (_mapManager != null && _mapManager.gameObject != null)
        {

            //如果下一个地图中包含挖矿区域，那么需要将之前的挖矿区域转成非静态类型（即非静态区域可能是今天挖矿未开始且区域未解锁的情况）
            if (AreaConfig.IsActivityMap(nextMapType))
            {
                // 切换到地图类型为BeachPartyMap或者HalloweenMap才需要清除挖矿区域
                foreach (var mapArea in MapManager.Current.mapArea)
                {
                    mapArea.Value.CashGameObject();
                }
            }
            // Cutscenes are stopped before the map goes away.
            CutsceneManager.Current.StopAllCutScene();
            // 删除前空
            Destroy(_mapManager.gameObject);
            // Cleared right away, because Destroy only takes effect at the end of the frame and
            // MapManager.Current would otherwise still point at the dying map; the dying map stops
            // updating too, as its characters and points read MapManager.Current.
            _mapManager.enabled = false;
            MapManager.Current = null;
            _mapManager = null;
        }
        SoundManager.Instance.StopBGMusic();
    }

    /// <summary>
    /// Sets the singleton first, so handlers and the initial load can already reach Current.
    /// </summary>
    void Awake()
    {
        _current = this;

        // Each of these seven registrations has a matching unregistration in OnDestroy.
        EventManager.RegisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.RegisterEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
        EventManager.RegisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTaskEvent);
        EventManager.RegisterEvent<string>(TutorialManager.TutorialStartEvent, OnTuorialStart);
        EventManager.RegisterEvent<string>(CutsceneManager.EventCutsceneTrigger, OnEventCutSceneTrigger);
        EventManager.RegisterEvent<bool>(SkinPreviewUI.ActiveUpdateEvent, OnPreviewActived);
        // The initial load runs as a coroutine. OnMapLoadFinished later shows the UI, so the
        // canvases stay hidden until then.
        StartCoroutine(LoadMap(true, OnMapLoadFinished));
        // 这个地方初始化一下静态量
        SetMapTimeStatus(-1);

        InitScene(false);
    }

    /// <summary>
    /// Removes the same seven handlers Awake added, with the same event keys and types.
    /// </summary>
    void OnDestroy()
    {
        EventManager.UnregisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.UnregisterEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
        EventManager.UnregisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTaskEvent);

        EventManager.UnregisterEvent<string>(TutorialManager.TutorialStartEvent, OnTuorialStart);
        EventManager.UnregisterEvent<string>(CutsceneManager.EventCutsceneTrigger, OnEventCutSceneTrigger);
        EventManager.UnregisterEvent<bool>(SkinPreviewUI.ActiveUpdateEvent, OnPreviewActived);
    }

    /// <summary>
    /// Arriving from the launcher, it makes the map scene active and keeps the UI hidden, so
    /// InitScene(true) is left to the loading-in step. Otherwise it shows the UI and requests the
    /// friend list.
    /// </summary>
    private void OnMapLoadFinished()
    {
        // 如果地图是从LauncherScene初始化过来的
        bool needOnLoadingFinished = true;
        if (GameManager.Instance.isLauncherScene())
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneType.MapScene.ToString()));
            // 从launcher载入的数据，需要在LoadingIn时加载
            needOnLoadingFinished = false;
        }
        InitScene(needOnLoadingFinished);
        if (needOnLoadingFinished)
        {
            GameServerHelper.Instance.GetFriendList(false);
        }

        GameServerHelper.Instance.GetFavoriteFriend();
        GameServerHelper.Instance.GetFunctionStatus();
        GameServerHelper.Instance.GetIncentiveAdsConfig();
        // The flag is true only when arriving from the launcher, so the mail request can tell a
        // game start from other map loads.
        MailManager.current.RequestMailList(!needOnLoadingFinished);//游戏启动时重置时间
        MailManager.current.canShowMsg = true;

        //当前场景切换完成，需要做内存检查以防内存泄漏
        if (GameManager.Instance.IsCheat)
        {
            ResourceCheckManager.Instance.CheckTextureInMemory();
        }
    }

    /// <summary>
    /// Stores the MapType of the first map entrance whose activeTask matches the new task. If none
    /// matches, newOpenMap keeps its previous value.
    /// </summary>
    private void OnNewTaskEvent(string task)
    {
        foreach (var item in AreaConfig.Current.mapEntrance)
        {
            if (item.Value.activeTask == task)
            {
                newOpenMap = item.Value.MapType;
                break;
            }
        }
    }
    /// <summary>
    /// Applies the character and fun-fact unlock lists from the cutscene's event config entry to
    /// the player's own character data.
    /// </summary>
    private void OnEventCutSceneTrigger(string eventCutsceneName)
    {
        EventConfigItem item = EventConfig.Current.GetConfigItem(eventCutsceneName);

        if (item.unlockCharactors.Length >= 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockCharactors(item.unlockCharactors);
        }
        if (item.unlockFacts.Length >= 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockFunFacts(item.unlockFacts);
        }

    }

    /// <summary>
    /// _visitUserInfoParams is shown and hidden around a visit. _activityUserInfoParams is used for
    /// the beach party and Halloween statuses, and _userInfoParams for every other status,
    /// including the decor map.
    /// </summary>
    private UserInfoParams _visitUserInfoParams = new UserInfoParams(false);
    private UserInfoParams _activityUserInfoParams = new UserInfoParams(true, true, true, true, false); // 节日活动模式下的参数；叶子显示与否
    private UserInfoParams _userInfoParams = new UserInfoParams(true);

    void CheckAddAutoShowStartCallOnce()
    {
    }

    /// <summary>
    /// Each call acts on the current _visitStep and may move it on. Loading-screen callbacks and
    /// RespondVisitEnd call back into it, so one visit passes through here several times.
    /// </summary>
    private void TryVisitNextStep()
    {
        // 加载个人数据完毕
        if (_visitStep == 0)
        {
            // Sends the visit request and then shows the loading screen. The callback moves 0 to 1
            // only if a failure has not already changed the step, and then re-enters this method.
            GameServerHelper.Instance.CurrUserVisit(_visitId);
            _loadingAnimIsFinished = false;
            LoadingTips.Instance.Show(false, () =>
            {
                if (_visitStep == 0)
                {
                    _visitStep++;
                }
                TryVisitNextStep();
                // Set only after the re-entry has run, so RespondVisitEnd, which waits on this
                // flag, sees the final step.
                _loadingAnimIsFinished = true;
            }, LoadingAnimBase.LoadingAnimType.LoadingAnim);
        }
        // 加载个数据失败
        else if (_visitStep == -2)
        {
            // The step becomes -3 before Hide, so the hide callback re-enters this method in the
            // reporting branch, not the -2 branch again.
            _visitStep = -3;
            LoadingTips.Instance.Hide(() =>
            {
                TryVisitNextStep();
            });
        }
        else if (_visitStep == -3)
        {
            if (_visitHightDataVersion)
            {
                PopupPanelManager.Current.ShowUpdateGameBox();
            }
            else
            {
                // 您当前网络连接不可靠，恢复正常后再试一次。
                PopupPanelManager.Current.ShowNetworkDisconnectivityBox("NetworkError", null);
            }
            // ResetVisitInfo returns the machine to idle and saves the data.
            ResetVisitInfo();
        }
        else if (_visitStep == 1) // 解析好个人数据，且房间还在
        {
            // Step 1 with no model yet does nothing. RespondVisitEnd calls this method again once
            // it has built the model.
            if (_visitUserModel != null)
            {
                _visitStep++;
                // 设置当前主场景所有区域显示进入好友数据
                MapManager.Current.User = _visitUserModel;
                if (_visitFriendType == VisitFriendType.FacebookFriend)
                {
                    // Only Facebook friends trigger the map resource download check for the
                    // visited model.
                    GameManager.Instance.UpdateMapResouceAssetsDownloader(_visitUserModel, 0);
                }
                // 设置HopEnv环境
                Status = HopEnvStatus.Visit;
                UserInfo.Current.Show(_visitUserInfoParams);
                LoadingTips.Instance.Hide(null);
                SoundManager.Instance.PlaySocialBGM();
                if (string.IsNullOrEmpty(_fakeSkinKey))
                {
                    mapCamera.ViewViewPoint(MapManager.Current.visitMapCameraViewPoint);
                }
            }
        }
        else if (_visitStep == 3)
        {
            // Moves 3 to 4 before showing the screen, so the callback passed to Show runs the
            // restore branch.
            _visitStep++;

            LoadingTips.Instance.Show(false, TryVisitNextStep, LoadingAnimBase.LoadingAnimType.LoadingAnim);
        }
        else if (_visitStep == 4)
        {
            // Switches the map back to the player's own user before the status change, which puts
            // the normal UI parameters back.
            MapManager.Current.User = GameManager.Instance.User;
            if (_visitBackStatus == HopEnvStatus.None)
            {
                Status = LastStatus;
            }
            else
            {
                Status = _visitBackStatus;
            }
            UserInfo.Current.Hide(_visitUserInfoParams);

            mapCamera.SetOrthographicSizeToDefault();
            if (string.IsNullOrEmpty(_fakeSkinKey))
            {
                // Centres on the character keyed "C1". That entry must exist in Charactors.
                mapCamera.ViewPosition(MapManager.Current.Charactors["C1"].transform.position, -1f);
            }
            LoadingTips.Instance.Hide(null);
            ResetVisitInfo();
            SoundManager.Instance.PlayMapBGM(GameManager.Instance.User.CurrentMap);
        }
    }

    /// <summary>
    /// Waits until the loading callback has finished, then checks whether step 1 is waiting. A
    /// visit that has an id but no data fails. Otherwise it builds the model from the vid in the
    /// data or makes a local random one, and resumes the machine if needed.
    /// </summary>
    private IEnumerator RespondVisitEnd(MTJSONObject json)
    {
        // 排队
        while (!_loadingAnimIsFinished)
        {
            yield return null;
        }
        //如果try next step在这里并没有到达if(_visitStep == 1)
        bool tryVisitNextStep = _visitStep == 1;
        // 若未生成id，请求失败了（发现是因为网络不好导致的偶尔发生的一次性失败错误）
        if (!string.IsNullOrEmpty(_visitId) && json == null)
        {
            // 未获取好用户信息
            _visitStep = -2;
            if (tryVisitNextStep)
            {
                TryVisitNextStep();
            }
            yield break;
        }
        // Cleared and then re-read from the data, so a visit with a fake skin key or empty data
        // always ends as a local random visit.
        _visitId = string.Empty;

        // 找到了数据
        if (string.IsNullOrEmpty(_fakeSkinKey) && json != null && json.count > 0)
        {
            _visitId = json.GetString("vid", string.Empty);
        }

        if (!string.IsNullOrEmpty(_visitId))
        {

            // 设定参观类型
            int dataVersion = json.GetInt("dataVersion", 0);
            _visitUserModel = UserModel.Create(false, json, UserDataDeserializeType.Local);
            if (HasHighVersionData(_visitUserModel, dataVersion))
            {
                // Too-new data follows the same failure path as missing data, but the version flag
                // makes the report show an update box.
                _visitStep = -2;
                _visitHightDataVersion = true;
                hightFriendFbid = json.GetString("vfbId", string.Empty);
                if (tryVisitNextStep)
                {
                    TryVisitNextStep();
                }
                yield break;
            }
            _visitFbId = json.GetString("vfbId", string.Empty);
            _visitFbName = json.GetString("vfbName", string.Empty);
            // 远程"发现notice中的新皮肤的状况，也要考虑到参观的灵活性"
            _visitUserModel.UpdateNoticeSkin(GameManager.Instance.User);

            // A vid not found among the player's friends counts as ServerRandom. Friends of type
            // FriendType.MM count as DefaultFriend, and other friends count as FacebookFriend.
            FriendModel friendModel = GameManager.Instance.User.GetFriendModel(_visitId);
            if (friendModel == null)
            {
                _visitFriendType = VisitFriendType.ServerRandom;
            }
            else
            {
                if (friendModel.isFriendType(FriendType.MM))
                {
                    _visitFriendType = VisitFriendType.DefaultFriend;
                }
                else
                {
                    // 因为不是缓存数据其他的随机数据也可以mm？？
                    _visitFriendType = VisitFriendType.FacebookFriend;
                }
            }
        }
        else
        {
            // 随机数据
            _visitFriendType = VisitFriendType.LocalRandom;
            // Builds a visit model from the player's own user and the fake skin key. The Facebook
            // id and name are cleared so no stale values remain from an earlier visit.
            _visitUserModel = GameManager.Instance.User.GenerateVisit(GameManager.Instance.User, _fakeSkinKey);
            _visitFbId = string.Empty;
            _visitFbName = string.Empty;
        }

        // The second argument records whether this visit was a fake skin preview.
        Tracker.Instance.TrackVisitFriends(_visitFriendType, !string.IsNullOrEmpty(_fakeSkinKey));

        if (tryVisitNextStep)// 为了解决设定书评了error之后，TryVisitNextStep就不会被调用了
        {
            TryVisitNextStep();
        }
    }

    // 设置这些
    private void ResetVisitInfo()
    {
        _visitStep = -1;
        _fakeSkinKey = string.Empty;
        _visitBackStatus = HopEnvStatus.None; //reset
        _visitUserModel = null;
        _visitHightDataVersion = false;
        GameManager.Instance.SaveData();
    }

    // 参观action
    public void StartVisit(string id)
    {
        if (_visitStep != -1)
        {
            return;
        }

        if (!string.IsNullOrEmpty(id) && !NetworkStatus.Instance.IsConnectivityWithFailedNotice()) return;

        _visitStep = 0; // 开始
        _visitId = id;
        TryVisitNextStep();
    }


    #region Preview

    /// <summary>
    /// Records the tracking source and callback, then lets the furniture or object routine change
    /// the skins. It focuses the camera on the first changed object and builds the tracking string.
    /// It returns false when no object can be focused.
    /// </summary>
    public bool StartPreviewSkins(bool isFurniture, List<string> skins, System.Action callBack, string trackSource, string tips = "")
    {
        _previewSkinTrackSource = trackSource;
        _previewSkinEndCallback = callBack;
        _previewSkinTrackSkins = string.Empty;
        // With no map there is nothing to preview. The callback has already been stored but is not
        // called.
        if (MapManager.Current == null)
        {
            MTDebug.LogError("StartPreviewSkins : MapManager.Current is null!");
            return false;
        }

        if (_previewOrigalSkins == null)
        {
            _previewOrigalSkins = new Dictionary<MapEnviromentObject, int>();
        }
        // The stored originals are cleared before the new preview records its own, so
        // EndPreviewSkins restores only this preview's objects.
        _previewOrigalSkins.Clear();

        // 显示的视角
        MapEnviromentObject focusObj = null;

        // 先检查
        if (isFurniture)
        {
            if (!PreviewFurniture(isFurniture, skins, callBack, trackSource, out focusObj, tips))
            {
                return false;
            }
        }
        else
        {
            if (!PreviewNonFurniture(isFurniture, skins, callBack, trackSource, out focusObj))
            {
                return false;
            }
        }


        // A null focus means nothing was changed. For example, a non-furniture list whose objects
        // are all missing from this map returns false here.
        if (focusObj != null)
        {
            // 使得视角聚焦于要变化的皮肤物件
            if (mapCamera != null)
            {
                // The camera view point of the object's indicator is preferred. Without one, the
                // camera centres on the object's position.
                if (MapManager.Current.Indicators.ContainsKey(focusObj.id))
                {
                    MapIndicatorObject indicator = MapManager.Current.Indicators[focusObj.id];
                    mapCamera.ViewViewPoint(indicator._cameraViewPoint);
                }
                else
                {
                    mapCamera.ViewPosition(focusObj.transform.position, 0f);
                }
            }

            // 增加统计源地址
            if (isFurniture)
            {
                // Builds "id.index" entries joined by ";". For example, skin keys that resolve to
                // ("sofa", 2) and ("lamp", 0) give "sofa.2;lamp.0".
                for (int i = 0; i < skins.Count; i++)
                {
                    string sID;
                    int index;
                    SkinInfoItem.GetItemKeyByKey(skins[i], out sID, out index);
                    SkinItem skinItem = SkinConfig.Current.GetSkinItem(sID);
                    if (skinItem == null)
                    {
                        continue;
                    }

                    if (string.IsNullOrEmpty(_previewSkinTrackSkins))
                    {
                        _previewSkinTrackSkins = sID + "." + index;
                    }
                    else
                    {
                        _previewSkinTrackSkins += ";" + sID + "." + index;
                    }
                }
            }
            else
            {
                // For map objects, the raw ids are joined by ";" without any index.
                for (int i = 0; i < skins.Count; i++)
                {
                    if (string.IsNullOrEmpty(_previewSkinTrackSkins))
                    {
                        _previewSkinTrackSkins = skins[i];
                    }
                    else
                    {
                        _previewSkinTrackSkins = _previewSkinTrackSkins + ";" + skins[i];
                    }
                }
            }
            PopupPanelManager.Current.ShowSkinPreviewBox(tips);
            // "1" marks the start of a preview. EndPreviewSkins sends "2" with the same source and
            // skin string.
            Tracker.Instance.TrackSkinsPreview("1", _previewSkinTrackSource, _previewSkinTrackSkins);
        }
        else
        {
            return false;
        }

        _previewSkinEndCallback = callBack;
        return true;
    }

    /// <summary>
    /// For each skin key, it resolves the skin item and its area. If the area is on another map, it
    /// offers a switch and restarts the preview there. Otherwise it records each placed object's
    /// original and target skin, then applies the targets after a short delay.
    /// </summary>
    private bool PreviewFurniture(bool isFurniture, List<string> skins, System.Action callBack, string trackSource, out MapEnviromentObject focusObj, string tips = "")
    {
        focusObj = null;
        AreaItem errorAreaItem = null;
        Dictionary<MapEnviromentObject, int> dicSkins = new Dictionary<MapEnviromentObject, int>();
        for (int i = 0; i < skins.Count; i++)
        {
            string sID;
            int index;
            // Splits each key into a skin id and an index. The index is the skin applied in the
            // preview.
            SkinInfoItem.GetItemKeyByKey(skins[i], out sID, out index);
            SkinItem skinItem = SkinConfig.Current.GetSkinItem(sID);
            if (skinItem == null)
            {
                MTDebug.LogError("StartPreviewSkins : skinItem = null, id : " + sID);
                return false;
            }

            Dictionary<int, SkinInfoItem> skinInfos = SkinConfig.Current.GetSkinInfoItemsBySkinID(sID);
            if (skinInfos.Count == 0)
            {
                MTDebug.LogError(string.Format("StartPreviewSkins : skinInfos's count = 0, skinId : {0}, skininfoId :{1}", sID, skinItem.skinInfoID));
                return false;
            }
            var enumerator = skinInfos.GetEnumerator();
            enumerator.MoveNext();
            // The area comes from the location of the first entry the enumerator yields, and that
            // area decides which map the skin belongs to.
            AreaItem area = AreaConfig.Current.GetItem(enumerator.Current.Value.location);
            if (area == null)
            {
                MTDebug.LogError("StartPreviewSkins : area = null, skinId : " + sID);
                return false;
            }
            // 这个地方要检查地图类型
            if (area.MapType != GameManager.Instance.User.CurrentMap.ToString())
            {
                AlertInfo alertInfo = new AlertInfo();
                alertInfo.content = string.Format(LangConfig.Current.GetLangByKey("Snowball_Preview_Confirmation"), LangConfig.Current.GetLangByKey("Name." + area.MapType));
                // Confirming switches maps behind the loading animation and then re-runs the whole
                // preview with the same arguments. Cancelling only runs callBack.
                alertInfo.onEnsure = () =>
                {
                    MapType type = MapConfig.Str2MapType(area.MapType);
                    if (type != MapType.InValid)
                        GotoMapWithLoadingAnim(() => StartPreviewSkins(isFurniture, skins, callBack, trackSource, tips), type);
                    else
                    {
                        MTDebug.LogError(string.Format("区域[{0}]的maptype:[{1}]配置错误！", area.id, area.MapType));
                    }
                };
                alertInfo.onCancel = () =>
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                };
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertInfo, AlertType.YesAndNo);

                // Returns false at the first skin on another map, and the remaining skins are not
                // checked.
                return false;
            }

            for (int j = 0; j < skinItem.objs.Count; j++)
            {
                MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(skinItem.objs[j]);
                // Only objects that exist on this map and already have a skin index of 0 or more
                // take part. Other objects mark the area for the lock message.
                if (obj != null && obj.CurrentSkinIndex >= 0)
                {
                    // The original index comes from the current map user's skin status for this
                    // skin id, not from the object itself.
                    int currSkinIndex = MapManager.Current.User.GetSkinStatus(sID, true).CurrSkin;


                    // 不论焦点不焦点，各自储存
                    _previewOrigalSkins.Add(obj, currSkinIndex);
                    dicSkins.Add(obj, index);

                    // 焦点设定
                    if (focusObj == null)
                    {
                        focusObj = obj;
                    }
                }
                else
                {
                    errorAreaItem = area;
                }
            }
        }

        // Nothing recorded means every object was missing or unskinned. The alert names the last
        // such area, or uses an empty name, and confirming it runs callBack.
        if (_previewOrigalSkins.Count == 0)
        {
            AlertInfo alertInfo = new AlertInfo();
            if (errorAreaItem != null)
            {
                alertInfo.content = string.Format(LangConfig.Current.GetLangByKey("previewSkin_Lock_tips"), LangConfig.Current.GetLangByKey("Name." + errorAreaItem.id));
            }
            else
            {
                alertInfo.content = string.Format(LangConfig.Current.GetLangByKey("previewSkin_Lock_tips"), string.Empty);
            }
            alertInfo.onEnsure = () =>
            {
                if (callBack != null)
                {
                    callBack();
                }
            };
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertInfo, AlertType.OK);

            return false;
        }

        //皮肤切换的及其暗影的表现不应该显示瞬间刷新的表现，而是延迟0.5秒让玩家先看清切换前的记程后皮肤和暗影家具都生长完毕
        StartCoroutine(DelayShowPreviewSkins(dicSkins));

        return true;
    }

    /// <summary>
    /// Here the list holds map object ids, not skin keys. Each found object previews skin index 1,
    /// and missing objects are skipped without an alert.
    /// </summary>
    private bool PreviewNonFurniture(bool isFurniture, List<string> objids, System.Action callBack, string trackSource, out MapEnviromentObject focusObj)
    {
        focusObj = null;
        Dictionary<MapEnviromentObject, int> dicSkins = new Dictionary<MapEnviromentObject, int>();
        for (int i = 0; i < objids.Count; i++)
        {
            MapObjectItem mapObjItem = MapObjectConfig.Current.GetItem(objids[i]);
            if (mapObjItem == null)
            {
                MTDebug.LogError("The mapObject is null!! id : " + objids[i]);
                return false;
            }

            // The area of the object's config entry decides which map the object belongs to, and
            // the check works the same way as for furniture.
            AreaItem area = AreaConfig.Current.GetItem(mapObjItem.areaId);
            // 这个地方要检查地图类型
            if (area.MapType != GameManager.Instance.User.CurrentMap.ToString())
            {
                AlertInfo alertInfo = new AlertInfo();
                alertInfo.content = string.Format(LangConfig.Current.GetLangByKey("Snowball_Preview_Confirmation"), LangConfig.Current.GetLangByKey("Name." + area.MapType));
                alertInfo.onEnsure = () =>
                {
                    MapType type = MapConfig.Str2MapType(area.MapType);
                    if (type != MapType.InValid)
                        GotoMapWithLoadingAnim(() => StartPreviewSkins(isFurniture, objids, callBack, trackSource), type);
                    else
                    {
                        MTDebug.LogError(string.Format("区域[{0}]的maptype:[{1}]配置错误！", area.id, area.MapType));
                    }
                };
                alertInfo.onCancel = () =>
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                };
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertInfo, AlertType.YesAndNo);

                // Returns false at the first object on another map, and the remaining ids are not
                // checked.
                return false;
            }
            MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(objids[i]);
            if (obj != null)
            {
                int currSkinIndex = obj.CurrentSkinIndex;
                // 不论焦点不焦点，各自储存
                _previewOrigalSkins.Add(obj, currSkinIndex);
                // The target index is always 1, whatever the object's current index.
                dicSkins.Add(obj, 1);
                // 焦点设定
                if (focusObj == null)
                {
                    focusObj = obj;
                }
            }
        }

        //皮肤切换的及其暗影的表现不应该显示瞬间刷新的表现，而是延迟0.5秒让玩家先看清切换前的记程后皮肤和暗影家具都生长完毕
        StartCoroutine(DelayShowPreviewSkins(dicSkins));

        return true;
    }

    /// <summary>
    /// Waits delayTime seconds (0.5 by default) before applying the target skins. For each one it
    /// also plays the change animation and marks the new skin with the selection effect that
    /// EndPreviewSkins cancels.
    /// </summary>
    private IEnumerator DelayShowPreviewSkins(Dictionary<MapEnviromentObject, int> skins,float delayTime = 0.5f)
    {
        if (skins == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(delayTime);
        var enumerator = skins.GetEnumerator();
        while (enumerator.MoveNext())
        {
            MapEnviromentObject skin = enumerator.Current.Key;
            skin.SetSkin(enumerator.Current.Value);
            MapObjectSeletedEffect.Selected(skin.CurrSkin);
            skin.PlayChangeSkinAnim(false);
        }
    }

    /// <summary>
    /// Shows or hides the map object stored under this fixed key. It returns quietly when there is
    /// no map, no object table or no such object.
    /// </summary>
    public void SetIEntranceCloudVisiable(bool isActive)
    {
        //IMEntrancecloud1//6-25重命名entrancecloud
        string entrancecloudName = "IMEntrancecloud1";
        // Uses the map this controller loaded, not MapManager.Current. UnLoadMap clears both
        // together.
        if (_mapManager == null)
        {
            return;
        }
        if (_mapManager.MapObjects == null)
        {
            return;
        }
        if (!_mapManager.MapObjects.ContainsKey(entrancecloudName))
        {
            return;
        }
        _mapManager.MapObjects[entrancecloudName].gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Only deactivation matters. Each close of the preview UI ends the preview.
    /// </summary>
    private void OnPreviewActived(bool isActive)
    {
        if (!isActive)
        {
            EndPreviewSkins();
        }
    }

    /// <summary>
    /// Puts back every recorded original skin, cancels the selection effects, runs the stored
    /// callback and sends the end-of-preview tracking. The originals stay stored until the next
    /// StartPreviewSkins clears them.
    /// </summary>
    private void EndPreviewSkins()
    {
        if (_previewOrigalSkins != null)
        {
            var enumerator = _previewOrigalSkins.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Unity objects destroyed since the preview started, for example by a map switch,
                // compare equal to null and are skipped.
                if (enumerator.Current.Key == null)
                {
                    continue;
                }
                enumerator.Current.Key.SetSkin(enumerator.Current.Value);
                if (enumerator.Current.Key != null)
                {
                    if (enumerator.Current.Key.CurrSkin != null)
                    {
                        MapObjectSeletedEffect.Cancel(enumerator.Current.Key.CurrSkin);
                    }
                }
            }
        }

        if (_previewSkinEndCallback != null)
        {
            _previewSkinEndCallback();
        }
        Tracker.Instance.TrackSkinsPreview("2", _previewSkinTrackSource, _previewSkinTrackSkins);
    }

    #endregion

    #region 参观好友基本接口

    /// <summary>
    /// Runs the response as a coroutine so it can wait for the loading animation before touching
    /// the visit state.
    /// </summary>
    private void OnVisitInitEnd(MTJSONObject json)
    {
        StartCoroutine(RespondVisitEnd(json));
    }


    /// <summary>
    /// Returns true when the sender's data version is above the player's own. Otherwise it returns
    /// true if any in-use skin with a known group and skin infos has no info entry for its current
    /// skin index. Example: own version 5 and visited version 6 gives true at once.
    /// </summary>
    private bool HasHighVersionData(UserModel data, int dataVersion)
    {
        if (dataVersion > GameManager.Instance.User.DataVersion)
        {
            return true;
        }

        Dictionary<string, SkinStatus> dicSkinStatus = data.GetAllSkinStatuss();
        var enumerator = dicSkinStatus.GetEnumerator();
        while (enumerator.MoveNext())
        {
            // Skins with a negative real index are not in use and are not checked.
            if (enumerator.Current.Value.GetRealCurrSkinIndex() < 0)
            {
                continue;
            }
            // Skins missing from the skin config's groups or skin infos are skipped, not treated
            // as too new.
            if (SkinConfig.Current.GetGroupIdBySkinId(enumerator.Current.Key) == null)
            {
                continue;
            }
            Dictionary<int, SkinInfoItem> skinInfos = SkinConfig.Current.GetSkinInfoItemsBySkinID(enumerator.Current.Key);
            if (skinInfos.Count == 0)
            {
                continue;
            }

            SkinItem skinItem = SkinConfig.Current.GetSkinItem(enumerator.Current.Key);
            SkinInfoItem skinInfoItem = SkinConfig.Current.GetSkinInfoItem(skinItem.skinInfoID, enumerator.Current.Value.CurrSkin);
            if (skinInfoItem == null)
            {
                return true;
            }
        }

        return false;
    }


    #endregion

    public void FinishedVisit()
    {
        _visitStep = 3;// 会跳过一帧
        // Step 3 shows the loading screen, and that screen's callback runs step 4, which restores
        // the player's own map.
        TryVisitNextStep();
    }

    /// <summary>
    /// A negative value resets the total to 0 and starts timing now. Zero adds the running segment
    /// and pauses, and a positive value adds the segment and restarts it now. Example: start 100,
    /// pause at 160 adds 60; a later positive value at 200 adds nothing and starts at 200.
    /// </summary>
    public void SetMapTimeStatus(int value)
    {
        // The timestamp is taken once, so the segment that is added and the new start use the same
        // moment.
        long timeStamp = TimeUtil.GetUTCTimestamp(true);
        if (value < 0)
        {
            // 初始状态
            _currMapTimeCount = 0;
            _currMapTimeStart = timeStamp;
        }
        else if (value == 0)
        {
            // 离开地图
            if (_currMapTimeStart > 0)
            {
                _currMapTimeCount += (timeStamp - _currMapTimeStart);
            }
            _currMapTimeStart = 0;
        }
        else
        {
            // 进入地图统计新的开始//场景地图重新加载之前时间存储起来了//新场景时间从这得到
            if (_currMapTimeStart > 0)
            {
                _currMapTimeCount += (timeStamp - _currMapTimeStart);
            }
            _currMapTimeStart = timeStamp;
        }
    }


    //这个方法用于播放角色尼普能,尼克，安娜的惊喜马上表现那套动画
    public static void LoadAnimBeforePlayCharactorAnim(Animator animator, string animName)
    {
        if (animator == null)
        {
            return;
        }
        if (MapManager.Current == null)
        {
            //这个表示还不是在HopEnv所在的场合中不具备存在目标MapOverride
            return;
        }
        // The controller object is looked up by name and created if absent. DontDestroyOnLoad
        // keeps it alive across scene loads.
        if (MapManager.Current.overrideAnimatorsController == null)
        {
            GameObject go = GameObject.Find("MapCharactorAnimatorOverridesController");
            if (go != null)
            {
                MapManager.Current.overrideAnimatorsController = go.GetComponent<MapCharactorAnimatorOverridesController>();
                DontDestroyOnLoad(go);
            }
            else
            {
                go = new GameObject("MapCharactorAnimatorOverridesController");
                MapManager.Current.overrideAnimatorsController = go.AddComponent<MapCharactorAnimatorOverridesController>();
                DontDestroyOnLoad(go);
            }
        }
        if (MapManager.Current.overrideAnimatorsController == null)
        {
            MTDebug.LogError("[HopEnvContorller]尝试创建overrideAnimatorsController失败");
            return;
        }
        MapManager.Current.overrideAnimatorsController.BeforePlayCharactorAnim(animator, animName);

    }
    /// <summary>
    /// Without a map the animation plays directly on the animator. With a map, the call goes
    /// through the same lazily found or created override controller.
    /// </summary>
    public static void PlayCharactorAnim(Animator animator, string animName, int layer = -1, float normalizedTime = Mathf.NegativeInfinity)
    {
        // 碰到暂停地图的时候animator可能会报null，所以直接在这里把null打出来。
        if (animator == null)
        {
            // 已经报在内部出去了 所以这里直接返回
            return;
        }

        if (MapManager.Current == null)
        {
            //这个表示还不是在HopEnv所在的场合中不具备存在目标MapOverride
            animator.Play(animName,layer,normalizedTime);
            return;
        }
        if (MapManager.Current.overrideAnimatorsController == null)
        {
            GameObject go = GameObject.Find("MapCharactorAnimatorOverridesController");
            if (go != null)
            {
                MapManager.Current.overrideAnimatorsController = go.GetComponent<MapCharactorAnimatorOverridesController>();
                DontDestroyOnLoad(go);
            }
            else
            {
                go = new GameObject("MapCharactorAnimatorOverridesController");
                MapManager.Current.overrideAnimatorsController = go.AddComponent<MapCharactorAnimatorOverridesController>();
                DontDestroyOnLoad(go);
            }
        }
        if (MapManager.Current.overrideAnimatorsController == null)
        {
            MTDebug.LogError("[HopEnvContorller]尝试创建overrideAnimatorsController失败");
            return;
        }
        MapManager.Current.overrideAnimatorsController.PlayCharactorAnim(animator, animName, layer, normalizedTime);
        
    }
    /// <summary>
    /// Same routing as PlayCharactorAnim, but with a cross-fade. Without a map, Animator.CrossFade
    /// runs directly with the given duration, layer and time.
    /// </summary>
    public static void CrossFadeCharactorAnim(Animator animator, string animName, float transitionDuration, int layer = -1,float normailzeTime = 0.0f)
    {
        if (animator == null)
        {
            return;
        }
        if (MapManager.Current == null)
        {
            //这个表示还不是在HopEnv所在的场合中不具备存在目标MapOverride
            animator.CrossFade(animName, transitionDuration, layer, normailzeTime);
            return;
        }
        if (MapManager.Current.overrideAnimatorsController == null)
        {
            GameObject go = GameObject.Find("MapCharactorAnimatorOverridesController");
            // A controller found by name is only bound here. DontDestroyOnLoad is applied only
            // when this method creates the object.
            if (go == null)
            {
                go = new GameObject("MapCharactorAnimatorOverridesController");
                MapManager.Current.overrideAnimatorsController = go.AddComponent<MapCharactorAnimatorOverridesController>();
                DontDestroyOnLoad(go);
            }
            else
            {
                MapManager.Current.overrideAnimatorsController = go.GetComponent<MapCharactorAnimatorOverridesController>();
            }
        }
        if (MapManager.Current.overrideAnimatorsController == null)
        {
            MTDebug.LogError("[HopEnvContorller]尝试创建overrideAnimatorsController失败");
            return;
        }
        MapManager.Current.overrideAnimatorsController.CrossFadeCharactorAnim(animator, animName, transitionDuration, layer);
    }
}
