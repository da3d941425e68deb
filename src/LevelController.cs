/*
 * Runs one level scene of a tile-swapping board game, from setup through play to win, failure or
 * quit. Awake builds the level model from a config and a seed, starts the shared Engine and
 * creates one Grid view per grid model with touch handlers. Start registers tutorial anchors and
 * sets the step to Start, and LevelDoStart runs optional ad, video-tutorial and camera-preview
 * phases before DoStart switches to Playing. Touches pick an active and a passive cell, and DoSwap
 * and OnSwapDone animate the swap and then either commit it or play it back. Every engine round
 * start and end goes through OnEngineStateChange, which picks the winning, shuffling, failing,
 * start-prop or hint path. Static state (Current, diffCtrler, _inLvTutorIndex) and Engine.Instance
 * are shared, so OnDestroy clears what Awake set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// One controller is expected per level scene: Awake overwrites the static current pointer and
/// OnDestroy sets it back to null. Static helpers such as StopHint and other classes reaching
/// LevelController.Current therefore act on the most recently awakened controller.
/// </summary>
public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Event keys sent through EventManager. DoStart raises LEVEL_DOSTART_EVENT and OnDestroy
    /// raises LEVEL_DESTROY_EVENT. SaveLevelWinData raises EVENT_LEVEL_WIN with the LevelStatus,
    /// and EndAWinningGame raises EVENT_LEVEL_COMPELETE and LEVEL_WIN_GOT_COIN with the coin
    /// reward.
    /// </summary>
    public const string LEVEL_DOSTART_EVENT = "LevelController_LEVEL_DOSTART_EVENT";
    public const string LEVEL_DESTROY_EVENT = "LevelController_LEVEL_DESTROY_EVENT";
    public const string EVENT_LEVEL_WIN = "LevelController_EVENT_LEVEL_WIN";
    public const string EVENT_LEVEL_COMPELETE = "LevelController_EVENT_LEVEL_COMPELETE";
    public const string LEVEL_WIN_GOT_COIN = "LEVEL_WIN_GOT_COIN";
    public const string LEVEL_WIN_GOT_COIN_AD = "LEVEL_WIN_GOT_COIN_AD";

    //> Cheat
    private static bool _showCheatCoord = false;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Current is null between level scenes and valid
    /// from Awake onward.
    /// </summary>
    private static LevelController current;
    public static LevelController Current {
        get { return current; }
    }

    /// <summary>
    /// Static, so the same difficulty controller outlives every level scene. Awake resets it before
    /// InitLevelData asks it for the seed and calls OnLevelBegin afterwards. The win, fail and quit
    /// paths each report their outcome to it, and OnEngineStateChange updates it once per playable
    /// round end.
    /// </summary>
    private static DiffController s_diffCtrler = new DiffController();
    public static DiffController diffCtrler {
        get { return s_diffCtrler; }
    }

    /// <summary>
    /// 当前关卡阶段
    /// </summary>
    public LevelPlayStep PlayStep {
        // Only this class changes the step. Start sets Start, DoStart sets Playing, OnLevelSucceed
        // sets JammingTime and OnLevelFail writes Ended straight into the backing field.
        // IsOperableBasically refuses all board input unless the step is Playing.
        get { return _levelPlayStep; }
        private set { _levelPlayStep = value; }
    }
    
    /// <summary>
    /// Pair currently animated as a hint. While it is non-null, CheckSwapHint does not search for a
    /// new pair. HideSwapHintAim uses it to find the active piece whose animation and z order must
    /// be reset.
    /// </summary>
    SwapablePair _swapHintPair;
    ///<summary>
    /// 当前提示的交换块
    ///</summary>
    public SwapablePair swapHintPair {
        get { return _swapHintPair; }
        set { _swapHintPair = value; }
    }
    
    /// <summary>
    /// Filled once by InitLevelMode from the targets; TargetCompeleteInRange reads it to decide
    /// which board conditions to test.
    /// </summary>
    LevelModeInfo _modeInfo;
    ///<summary>
    /// 关卡的类型
    ///</summary>
    public LevelModeInfo mode {
        get { return _modeInfo; }
    }
    
    /// <summary>
    /// First selected cell of a swap. The touch handlers set it, DoSwap and OnSwapDone read it
    /// together with the passive cell, and ClearSwapCells empties both after every swap outcome.
    /// </summary>
    CellModel _swapActiveCell;
    ///<summary>
    /// 当前准备交换的主动交换元素的格子
    ///</summary>
    public CellModel swapActiveCell {
        get { return _swapActiveCell; }
        set { _swapActiveCell = value; }
    }
    
    CellModel _swapPassiveCell;
    ///<summary>
    /// 当前准备交换的被动交换元素的格子
    ///</summary>
    public CellModel swapPassiveCell {
        get { return _swapPassiveCell; }
        set { _swapPassiveCell = value; }
    }

    /// <summary>
    /// Called after a blocked, committed or fully reverted swap and whenever an engine round
    /// starts, so no stale selection reaches the next touch.
    /// </summary>
    public void ClearSwapCells()
    {
        _swapActiveCell = null;
        _swapPassiveCell = null;
    }

    public LevelConfig conf {
        get { return _conf; }
    }

    public LevelModel level {
        get { return _level; }
    }

    /// <summary>
    /// Looks the view up by the model's current grid id. The Dictionary indexer throws when the id
    /// has no view, so this is only usable after InitGrids has run inside InitLevelView in Awake.
    /// </summary>
    public Grid currGridView {
        get { return _grids[level.currentGrid.id]; }
    }

    public float boardScale {
        get { return _boardScale; }
    }

    public QuabeRex.CameraAdapter cameraAdapter {
        get { return _cameraAdapter; }
    }

    public float uiYOffset {
        get { return _uiYOffset; }
    }

    public ElemMoveSpeedController elemMoveSpeedController {
        get { return _elemMoveSpeedController; }
    }
    
    /// <summary>
    /// Static counter, reset to zero in Start and in OnDestroy so every level begins counting from
    /// zero.
    /// </summary>
    public static int _inLvTutorIndex = 0;
    public LevelActivityManager activityManager;
    public LevelTopBar topBar;
    public LevelBottomBar bottomBar;
    public SettingsBar settingBar;
    
    /// <summary>
    /// Handle of the running CheckSwapHint loop. StopSwapHint keeps it so it can stop exactly that
    /// coroutine before another is started.
    /// </summary>
    IEnumerator _swapHintCoroutine;
    
    public Transform bgHolder;
    public Transform board;
    public GridMask gridMask;
    public GridMaskForUseProp gridMaskForUseProp;  
    public GridBorder gridBorder;
    public Transform gridsHolder;
    
    public GridCamera gridCamera;
    public AlternateFlyMobPlatform alternateFlyMobPlatform;
    
    private QuabeRex.CameraAdapter _cameraAdapter;
    private float _uiYOffset;

    private Engine _engine;
    private LevelConfig _conf;
    private LevelModel _level;
    /// <summary>
    /// Grid views keyed by GridModel.id. InitGrids fills it and currGridView and GetGridViewById
    /// read it.
    /// </summary>
    private Dictionary<int, Grid> _grids;
    /// <summary>
    /// World units per grid cell; InitBoard overwrites it with the board's x scale after the UI
    /// adapter has sized the board.
    /// </summary>
    private float _boardScale = 1f;
    public bool usedStep;

    private LevelPlayStep _levelPlayStep;

    private List<Obstacle> _swapHintObstacleViews = new List<Obstacle>();
    private List<Element> _swapHintElems = new List<Element>();

    private GameObject _selectAnim;
    
    /// <summary>
    /// Result of Engine.TrySwapping for the swap in flight. Non-null means the swap is a valid move
    /// and OnSwapDone commits it; null means the two pieces swing back.
    /// </summary>
    private SwapablePair _currPair;
    /// <summary>
    /// True from DoSwap until OnSwapDone finishes either the commit or the second, reversing call.
    /// isMoveAble rejects input while it is set, so a second swap cannot start mid-animation.
    /// </summary>
    private bool _isSwapping;
    /// <summary>
    /// Column and row delta from the active to the passive cell, e.g. (1, 0) for a swap to the
    /// right. OnSwapDone reuses it with the sign flipped for the return animation.
    /// </summary>
    private Vector2 _swapDirection;
    /// <summary>
    /// Guard for AddLevelPlayCount, so the level's PlayCount rises at most once for the life of
    /// this controller.
    /// </summary>
    private bool _isPlayCountAdded = false;
    
    /// <summary>
    /// Non-null while a shuffle animation runs. isMoveAble blocks input until OnShuffleFinished
    /// clears it.
    /// </summary>
    private ShuffleCmd _shuffleCmd;
    private ComboAnim _comboAnim;
    
    /// <summary>
    /// Time.timeSinceLevelLoad of the previous accepted touch-began, used to detect a second tap on
    /// the same cell within one second.
    /// </summary>
    private float _clickTime = 0;
    private ElemMoveSpeedController _elemMoveSpeedController;
    
    /// <summary>
    /// Bombs waiting for free board cells. GiveAddFiveAwards fills it and
    /// AddElementFromBufferToBoard drains it. It is created on the first add, so null and empty
    /// both mean nothing is waiting.
    /// </summary>
    private List<ElementModel> _elementBuffer;

    /// <summary>
    /// While true, OnTouchBegan, OnTouchMoved and OnLongPressed return at once, and OnTouchEnded
    /// still plays click feedback but never swaps.
    /// </summary>
    private bool _isShowTutor = false;
    /// <summary>
    /// 是否正在教程界面
    /// </summary>
    [HideInInspector]
    public bool inTutor = false;
    
    public bool IsShowTutor {
        get {
            return _isShowTutor;
        }
        set {
            _isShowTutor = value;
        }
    }
    
    private bool _canUsePropWhenShowTutor = false;
    public bool CanUsePropWhenShowTutor {
        get {
            return _canUsePropWhenShowTutor;
        }
        set {
            _canUsePropWhenShowTutor = value;
        }
    }

    [HideInInspector]
    public bool MustUsePropWhenShowTutor = false;

    /// <summary>
    /// OnLongPressed ignores presses while this is above zero; callers outside this class raise and
    /// lower it.
    /// </summary>
    private int _tutorReferenceCount = 0;
    public int TutorReferenceCount {
        get {
            return _tutorReferenceCount;
        }
        set {
            _tutorReferenceCount = value;
        }
    }
    
    /// <summary>
    /// Absolute Time.time deadline for the winning sequence, not a duration; zero until first set.
    /// </summary>
    private float _jammingTimeDelay = 0;

    public float jammingTimeDelay {
        get { return _jammingTimeDelay; }
        set
        {
            // Adds the current time and keeps the later of the new and the stored deadline, so the
            // deadline only moves forward. At Time.time 10, setting 0.3 gives 10.3; at 10.1,
            // setting 1.5 gives 11.6, while setting 0.1 keeps 10.3.
            _jammingTimeDelay = Mathf.Max(value + Time.time, _jammingTimeDelay);        
        }

    }

    /// <summary>
    /// Editor gizmos marking the two corners of visibilityRange, which RefreshActiveRange
    /// recomputes on every camera move.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(new Vector3(visibilityRange.xMin, visibilityRange.yMin), 0.1f);
        Gizmos.DrawSphere(new Vector3(visibilityRange.xMax, visibilityRange.yMax), 0.1f);
    }

    /// <summary>
    /// Seconds since this controller awoke, accumulated every frame by Update from Time.deltaTime.
    /// </summary>
    private float _timeCount = 0;
    public float TimeCount { get { return _timeCount; } }
    public LevelLog levelLog;
    /// <summary>
    /// Scene time snapshot taken in Awake. UpdateLevelLogInfo adds the elapsed difference to
    /// PlayTime and then moves the snapshot forward, so repeated calls never count the same span
    /// twice.
    /// </summary>
    private long _levelPlayTimeCount = 0;
    /// <summary>
    /// Timing for turning board pieces into bombs: the i-th replacement starts i * 0.1 s after the
    /// first and each animation lasts 0.5 s, e.g. the third starts at 0.2 s and ends at 0.7 s.
    /// </summary>
    private const float FORM_INTERVAL = 0.1f;
    private const float FORM_ANIM_TIME = 0.5f;

    /// <summary>
    /// Element view scaled up by a long press. OnTouchMoved and OnTouchEnded restore its saved
    /// scale and position and then clear this field.
    /// </summary>
    private Element _enlargedElement = null;
    private Vector3 _enlargedElementOrigScale = new Vector3(1, 1, 1);
    private Vector3 _enlargedElementOrigPosition = new Vector3(0, 0, 0);
    /// <summary>
    /// Amount subtracted from the enlarged element's local z while the long press lasts.
    /// </summary>
    private float _enlargeOffZ = 2;

    /// <summary>
    /// 关卡失败的原因，如果关卡失败了，根据失败的原因判定如何处理
    /// </summary>
    /// <value>The level fail reason.</value>
    private LevelFailReason _levelFailed = LevelFailReason.None;

    /// <summary>
    /// Write-only entry for setting a failure reason. MeetGameOverCondition treats any value other
    /// than None as game over even with moves left, and both +5 confirm paths reset it to None.
    /// </summary>
    public LevelFailReason LevelFailState {
        set {
            _levelFailed = value;
        }
    }

    /// <summary>
    /// Z step per raised layer used by UpView; count 1 shifts a view by -1 in z.
    /// </summary>
    private float _gridHolderZInterval = -1;

    public void UpView(Transform view, int count)
    {
        // The new z is the view's local z plus count times the interval, e.g. local z 0.5 with
        // count 1 becomes -0.5. The swap and hint code lifts pieces this way and later calls
        // currGridView.ResetItemZOrder on the same views.
        TransformUtil.SetPositionZ(view, _gridHolderZInterval * count + view.localPosition.z); 
    }

    /// <summary>
    /// The same step scaled down by 100000, so -1 becomes -0.00001.
    /// </summary>
    public float GridZInterval { get { return _gridHolderZInterval / 100000f; } }

    /// <summary>
    /// World-space rectangle covering the active cells, recomputed by RefreshActiveRange and drawn
    /// by OnDrawGizmos.
    /// </summary>
    public Rect visibilityRange = new Rect(Vector2.zero, Vector2.zero);


    public LevelUIEffContainer uiEffectContainer;

    private LevelSkinType _levelSkinType;
    public LevelSkinType levelSkinType { get { return _levelSkinType; } }

    /// <summary>
    /// Must run before InitLevelView, because InitMixedCustomersLevel hands _levelSkinType to every
    /// requirement view.
    /// </summary>
    private void InitLevelSkinType()
    {
        if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            _levelSkinType = LevelSkinType.Halloween;
        }
        else
        {
            _levelSkinType = LevelSkinType.Normal;
        }
    }

    /// <summary>
    /// The order of these calls is load-bearing. InitLevelData creates _level, which InitLevelMode,
    /// InitEngine and InitLevelView all read, and InitLevelView must build the grid views before
    /// gridCamera, gridMaskForUseProp and currGridView are used below.
    /// </summary>
    void Awake()
    {
        current = this;
        
        activityManager = new LevelActivityManager();

        // Reset runs before InitLevelData draws this level's seed from the same shared controller.
        diffCtrler.Reset();
        
        _timeCount = 0f;

        // Reads the ad reward chosen before the level and clears the cached copy at once, so the
        // reward reaches one level only. LevelDoStart consumes AddStep rewards and UseStartProps
        // consumes AutoStartProp rewards.
        adsRewardItem = GameManager.Instance.User.videoAdsModel.config.GetStartBoxActiveAward();
        GameManager.Instance.User.videoAdsModel.config.ClearStartBoxCachedReward();
        _levelPlayTimeCount = GameManager.Instance.CurrSceneTimeCount;
        
        _cameraAdapter = Camera.main.GetComponent<CameraAdapter>();
        // Design height minus the camera height in pixels, e.g. a design height of 1136 and a
        // camera 10 units tall at 100 pixels per unit give 136.
        _uiYOffset = _cameraAdapter.designHeight - _cameraAdapter.cameraSize.height * _cameraAdapter.pixelsPerUnit;

        TutorManager.CurrentSceneTutor = 0;

        gridMask.transform.localPosition = new Vector3(0, 0, 0);
        uiEffectContainer = AssetUtility.InstantiatePrefab("Level/Grid/GridUIEffectCanvasContainer").GetComponent<LevelUIEffContainer>();
        InitLevelSkinType();
        InitLevelData();
        InitLevelMode();
        
        InitEngine();
        
        InitLevelView();
        
        gridCamera.Init(level.currentGrid, boardScale);

        gridMask.Init();
        
        gridMaskForUseProp.Init(currGridView.model);

        // Only levels with an item generator manager get their unlimited jelly colors initialised
        // from the first grid.
        if (level.ItemGeneratorManager != null) level.ItemGeneratorManager.InitUnlimiteJelly(level.currentGrid);

        if (bottomBar != null) {
            bottomBar.Init();
        }

        // Keeps _isDelayDone false for the first 0.5 s, so IsOperableBasically and CheckQuitLevel
        // refuse input right after loading.
        BlockBackBtn();
        InitItween();

        // Paired with the UnbindProp call in OnDestroy; OnMoveChanged mirrors the moves count into
        // levelLog.
        ModelBinder.BindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);

        _elemMoveSpeedController = new ElemMoveSpeedController();

        // Runs after InitLevelData has replaced levelLog with a new LevelLog for this attempt.
        levelLog.InitObstacleInfo();
        
        diffCtrler.OnLevelBegin();
        
        RefreshCheatCoord();

        // Counts this main or bonus attempt as a failure up front. SaveLevelWinData resets the
        // counter to zero on a win, and ComfirmQuitGameWithoutMove takes one off again when the
        // player leaves without swapping.
        if (GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            GameManager.Instance.User.videoAdsModel.failCountLastMainLevel++;
        }

        // 初始化像素元素的重置
        ElementSoftGuideManager.Instance.ResetChecked();
    }
    
    private bool _videoTutorShowed = false;

    /// <summary>
    /// Points the engine at the current grid and frames the camera, and only then computes the
    /// active range and the target finders, which depend on it. It ends by setting the step to
    /// Start, so input stays blocked until DoStart sets Playing.
    /// </summary>
    void Start()
    {
        UIManager.Instance.CreateUIHierarchy();
        FPSHelper.Instance.StartEventRecord(SceneType.LevelScene.ToString());

        _inLvTutorIndex = 0;
        
        _engine.grid = _level.currentGrid;
        GridCamera.current.LookAtGridInitPoint(_level.currentGrid);
        // Must follow LookAtGridInitPoint, because the active range is the grid range clipped by
        // the camera viewport.
        RefreshActiveRange();
        
        InitRequirePreview();
        
        // Runs after the active range exists, so target finders start from the visible part of the
        // board.
        _engine.InitAllTargetFinders();

        Tracker.Instance.TrackLevelStart(_modeInfo, _level.seedId);
		//> prepare the UI of tutorial system.
		// tutorial UI's id will be "level"
        TutorObj curTutorObj = new TutorObj(TUTOR_LEVEL_NAME);
        // Tutorial steps look up their anchor objects by the names added to this TutorObj under
        // the id "level".
        Singleton<TutorManager>.Instance.Register(TUTOR_LEVEL_NAME, curTutorObj);
		
		GameObject text_moves = LevelTopBar.Current.GetMoveTextObj();
		GameObject target = LevelTopBar.Current.GetTargetObj();

		//> register tutorial reference object
		curTutorObj.AddObject("moves", text_moves);
		curTutorObj.AddObject("target", target);
				
		// The bottom bar is optional; prop anchors are registered only when it exists.
		if(LevelBottomBar.Current != null)
		{
			GameObject obj_spoon = LevelBottomBar.Current.GetItem(PropsType.Spoon);
			curTutorObj.AddObject("propSpoon", obj_spoon);
			GameObject obj_broom = LevelBottomBar.Current.GetItem(PropsType.Broom);
			curTutorObj.AddObject("propBroom", obj_broom);
			GameObject obj_glove = LevelBottomBar.Current.GetItem(PropsType.Glove);
			curTutorObj.AddObject("propGlove", obj_glove);
		}

        PlayStep = LevelPlayStep.Start;
        
        GamePlayTracker.Instance.StartTrackGamePlay();

        // Created once per controller, parked under the grid effects holder at 1% scale and hidden
        // until ShowCombAnim places and plays it.
        if (_comboAnim == null)
        {
            _comboAnim = AssetUtility.CreateComboAnim();
            EffectController.Current.gridEffectsHolder.AddChild(_comboAnim.transform);
            _comboAnim.transform.localPosition = Vector3.one;
            _comboAnim.transform.localScale = Vector3.one * 0.01f;
            _comboAnim.Hide();
        }

        Singleton<MaintenanceWatcher>.Instance.UpdateState();
        // In cheat builds only, runs an extra texture memory check after setup.
        if (GameManager.Instance.IsCheat)
        {
            Singleton<ResourceCheckManager>.Instance.CheckTextureInMemory();
        }
    }

    public const string TUTOR_LEVEL_NAME = "level";

    #region 动画效果

    /// <summary>
    /// Ad reward picked before the level, read in Awake. LevelDoStart uses it when it adds moves
    /// and UseStartProps when it is an auto start prop; each path sets it to null so it is applied
    /// at most once.
    /// </summary>
    public VideoAdsConfModel.RewardItem adsRewardItem = null;



    /// <summary>
    /// 关卡开始阶段
    /// </summary>
    public void LevelDoStart()
    {
        // Phase 1, extra moves from an ad. The field is cleared before use, so any later call to
        // LevelDoStart skips this phase and goes on to the checks below.
        if (adsRewardItem != null && adsRewardItem.item != null && adsRewardItem.item.type == SysteItemType.AddStep && adsRewardItem.item.subType != null)
        {
            VideoAdsConfModel.RewardItem localAdsRepor = adsRewardItem;
            adsRewardItem = null;
            // subType is an object; only a boxed int counts as a step count, any other type is
            // logged and ignored.
            if (localAdsRepor.item.subType is int)
            {
                int addStep = (int)localAdsRepor.item.subType;
                // Moves are added before the banner shows. The bonus is also kept in
                // levelLog.adsGetStepLevelStart, which OnLevelFail later copies into
                // adsStepUsedLevelStartGot.
                current.level.moves += addStep;
                current.levelLog.adsGetStepLevelStart = addStep;
                GameObject prefab = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/AutoDownloadNotBlock/StartBoxAds/LevelAddStepAds.prefab");
                if (prefab != null)
                {
                    LevelAddStepAds localLevelAddStepAds = prefab.GetComponent<LevelAddStepAds>();
                    if (localLevelAddStepAds != null)
                    {
                        // When the banner and its LevelAddStepAds script are found, the method
                        // returns here and the remaining start phases wait for another
                        // LevelDoStart call. If either is missing, the moves stay added and the
                        // method falls through.
                        prefab.transform.position = gridCamera.cameraHolder.position;
                        localLevelAddStepAds.Show(addStep);
                        return;
                    }
                    else
                    {
                        MTDebug.LogError("关卡开始面板广告加步数 关前效果 脚本未添加");
                    }
                }
            }
            else
            {
                MTDebug.LogError("关卡开始面板广告加步数子类型错误");
            }
        }

        // Phase 2, at most once per controller. When the beach or Halloween activity gives awards
        // in this level, video introductions are queued for board items whose unlock level is
        // above the player's highest level and whose video file exists locally. If any are queued,
        // the panel shows and the method returns.
        if (!_videoTutorShowed)
        {
            BeachActivityController beachController = Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent);
            HalloweenActivityController halloweenController = Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);
            bool beach_isChangeSkin = beachController != null && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.BranchLevelEvent, GameManager.Instance.CurrLevelStatus);
            if (beach_isChangeSkin)
            {
                BeachActivityUserModel beachUserModel = beachController.GetUserModel() as BeachActivityUserModel;
                if (beachUserModel == null)
                {
                    beach_isChangeSkin = false;
                }
                else
                {
                    // Beach levels only use the activity look once the wins before this level
                    // reach the user model's maximum; a missing user model turns it off.
                    beach_isChangeSkin = beachController.winCountBeforeLevel >= beachUserModel.maxWinCount;
                }
            }
            bool halloween_isChangeSkin = halloweenController != null && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, GameManager.Instance.CurrLevelStatus);
            if (beach_isChangeSkin || halloween_isChangeSkin)
            {
                var items = LevelVideoTutorialConfig.Current.GetItems(GameManager.Instance.CurrLevelStatus.Level);
                if (items != null)
                {
                    Queue<ObstaclesIntroducePanel.ObstaclePopupParams> list = new Queue<ObstaclesIntroducePanel.ObstaclePopupParams>();
                    for (int i = 0; i < items.Count; i++)
                    {
                        LevelVideoTutorialConfig.Item item = items[i];
                        if (item != null && !string.IsNullOrEmpty(item.videoPath) && item.mainUnlockLevel > GameManager.Instance.User.CurrMaxLevel)
                        {
                            AssetInfo video = AssetBundleManager.Instance.GetAssetInfo(true, item.videoPath);
                            if (video != null && video.exists)
                            {
                                ObstaclesIntroducePanel.ObstaclePopupParams param = new ObstaclesIntroducePanel.ObstaclePopupParams();
                                param.url = video.localFile;
                                param.itemConfig = item;
                                if (beach_isChangeSkin)
                                {
                                    // Beach levels open the introduction with this fixed skin id;
                                    // Halloween levels leave it unset.
                                    param.initSkinId = "BeachLevelC1_Confident_Swimwear";
                                }
                                list.Enqueue(param);
                            }
                        }
                    }
                    if (list.Count > 0)
                    {
                        // Set before the panel opens, so the next LevelDoStart call skips straight
                        // to phase 3.
                        _videoTutorShowed = true;
                        PopupPanelManager.Current.ShowObstaclesIntroducePanel(list);
                        return;
                    }
                }
            }
        }

        // Phase 3, the real start: fans, camera event hooks, then either the camera preview or
        // DoStart.
        if (currGridView.showFans)
        {
            currGridView.TryShowAllFans();
        }
        
        // Hooks are added before any preview runs, so the preview's own camera moves also refresh
        // the active range, mask items and stop hints.
        RegistCameraMove();
        
        // With a preview sequence, DoStart waits for the camera's MoveCompleteEvent, and
        // DoStartAfterCameraSequenceOver unsubscribes itself so later moves do not restart the
        // level. Without one, DoStart starts at once.
        if (_level.currentGrid.cameraInfo.HasPreview)
        {
            GridCamera.current.MoveCompleteEvent += DoStartAfterCameraSequenceOver;
            GridCamera.current.LookAtSequenceExceptFirst(_level.currentGrid.cameraInfo.cameraSequenceLevelBegin);
        }
        else
        {
            StartCoroutine(DoStart());
        }
        
        // Creates the fan direction guide only for grids that show fans.
        InitDirection();
    }
    
    /// <summary>
    /// Runs the same post-round chain as OnEngineStateChange, but only when guidance is requested,
    /// the engine round has ended and no further tutorial is queued. The first step that acts (soft
    /// guide, ring trigger, start props, cake pieces) returns, and hints start only when none of
    /// them did.
    /// </summary>
    public void OnTutorFinished(bool startGuide)
    {
        bool isRoundEnd = _engine.state == EngineState.RoundEnded;
        bool hasNextTutorial = Singleton<TutorManager>.Instance.CheckHasNextTutorial(1, level.id);
        if (startGuide && isRoundEnd && !hasNextTutorial)
        {
            // 检查是否有未消除的软引导像素
            if (ElementSoftGuideManager.Instance.CheckSoftTutorial(level)) {
                return;
            }
            // 检查是否有引爆
            if (Engine.Instance.TryRingAfterTutor()) {
                return;
            }
            // 检查是否有道具取代效应
            if (UseStartProps())
            {
                return;
            }
            if (AddBakeEventCakeToBoard())
            {
                return;
            }
            StartGuideActions();
        }
    }

    
    /// <summary>
    /// 注册相机移动后的事件
    /// 1.Start开始可马上进入游戏的时候
    /// 2.相机第一次移动完成后 OnCameraMove 迭代
    /// </summary>
    public void RegistCameraMove()
    {
        // Each call adds one more handler of each kind; OnCameraMoveDone refreshes the range and
        // items, and OnCameraMoveBegin prepares for the scroll.
        GridCamera.current.MoveStartEvent += OnCameraMoveBegin;
        GridCamera.current.MovingEvent += OnCameraMove;
        GridCamera.current.MoveCompleteEvent += OnCameraMoveDone;
    }

    /// <summary>
    /// Saves the active range before the scroll so DeleteBubbleMoveOutScreen can compare it
    /// afterwards. It then masks every item and hides nozzles and hints while the camera moves.
    /// </summary>
    void OnCameraMoveBegin(Vector3 position)
    {
        _engine.OnCameraMoveBegan();
        activeRangeBeforeCameraMove = _level.currentGrid.activeRange;
        MaskUnMaskedItems();

        HideAllNozzles();

        StopGuideActions();
    }

    void OnCameraMove(Vector3 position)
    {
        RefreshActiveRange();
    }

    /// <summary>
    /// The active range is refreshed first, because the bubble cleanup and the nozzle display that
    /// follow both test cells against the new range.
    /// </summary>
    void OnCameraMoveDone(Vector3 position)
    {
        RefreshActiveRange();
        UnMaskItemsMaskedWhenCameraMove();
        DeleteBubbleMoveOutScreen();
        level.currentGrid.OnCameraMoveFinished();
        ShowActiveNozzles();

        //最后一个view
        if (!_level.currentGrid.cameraInfo.IsScrollType)
        {
            StartGuideActions();
        }
    }
    
    /// <summary>
    /// 根据玩家可视的视野范围更新当前grid的活动区
    /// </summary>
    private void RefreshActiveRange()
    {
        // Intersects the camera viewport, in grid rows and columns, with the grid's own range to
        // get the active range, then turns that into the world rectangle visibilityRange.
        GridPosition start = GridCamera.current.viewport.start;
        GridPosition end = GridCamera.current.viewport.end;
        GridRange visibleRange = new GridRange(start.row, start.col, end.row - start.row, end.col - start.col);

        GridRange curActiveRange = Current.level.currentGrid.range.intersection(visibleRange);
        _level.currentGrid.activeRange = curActiveRange;

        float offsetY = -2;
        float deltaDevide = 0.00001f;
        // Grid cells map to world units through boardScale, one cell of margin on the low side and
        // a y shift of -2. For an active range starting at row 0 and col 0, boardScale 1, the
        // rectangle starts near x -1 and y -3. Each edge is trimmed by 0.00001.
        visibilityRange = new Rect((curActiveRange.minCol - 1) * boardScale + deltaDevide, (curActiveRange.minRow - 1) * boardScale + offsetY + deltaDevide, (curActiveRange.colSpan + 1) * boardScale - deltaDevide * 2, (curActiveRange.rowSpan + 1) * boardScale - deltaDevide * 2);
    }

    /// <summary>
    /// Runs only after the level-begin camera sequence and only when the active range changed.
    /// Every bubble obstacle in a cell that was active before the move but is not active now gets
    /// hp 0, is removed from the cell model and has its view destroyed.
    /// </summary>
    private void DeleteBubbleMoveOutScreen() {
        if (!gridCamera.isLevelBeginSequenceOver) {
            return;
        }

        if (activeRangeBeforeCameraMove == _level.currentGrid.activeRange) {
            return;
        }

        for (int i = activeRangeBeforeCameraMove.minRow; i <= activeRangeBeforeCameraMove.maxRow; i ++) {
            for (int j = activeRangeBeforeCameraMove.minCol; j <= activeRangeBeforeCameraMove.maxCol; j++) {
                if (_level.currentGrid.IsActiveCell(i, j)) {
                    continue;
                }
                CellModel cellModel = _level.currentGrid.GetCellAt(i, j);
                if (cellModel == null) {
                    continue;
                }
                if (!cellModel.HasObstacle()) {
                    continue;
                }
                if (cellModel.obstacle.type != ObstacleType.Bubble) {
                    continue;
                }

                // The model reference is kept before RemoveObstacle, because the view is looked up
                // by that model afterwards.
                ObstacleModel obstacleModel = cellModel.obstacle;
                obstacleModel.hp = 0;
                cellModel.RemoveObstacle();
                currGridView.DestroyItem(currGridView.GetObstacle(obstacleModel), true);
            }
        }
    }

    /// <summary>
    /// Masks every element and obstacle view on the whole grid, not just the active range.
    /// UnMaskItemsMaskedWhenCameraMove recomputes each flag when the move ends.
    /// </summary>
    private void MaskUnMaskedItems() {
        List<List<CellModel>> cells = _level.currentGrid.cells;

        for (int i = 0; i < cells.Count; i++) {
            List<CellModel> rows = cells[i];
            for (int j = 0; j < rows.Count; j++) {
                CellModel cellModel = rows[j];
                if (cellModel == null) {
                    continue;
                }

                if (cellModel.element != null) {
                    currGridView.GetElement(cellModel.element).isGridMasked = true;
                }

                if (cellModel.obstacle != null) {
                    currGridView.GetObstacle(cellModel.obstacle).isGridMasked = true;
                }
            }
        }
    }

    /// <summary>
    /// An obstacle or element is unmasked only when its whole range lies inside the camera
    /// viewport. Elements whose model reports IsGridUnMasked are left as they are here.
    /// </summary>
    private void UnMaskItemsMaskedWhenCameraMove() {
        List<List<CellModel>> cells = _level.currentGrid.cells;

        for (int i = 0; i < cells.Count; i++) {
            List<CellModel> rows = cells[i];
            for (int j = 0; j < rows.Count; j++) {
                CellModel cellModel = rows[j];
                if (cellModel == null) {
                    continue;
                }
                
                bool isInViewPort = true;
                if (cellModel.obstacle != null) {
                    Obstacle obstacle = currGridView.GetObstacle(cellModel.obstacle);
                    isInViewPort = GridCamera.current.viewport.IsIn(cellModel.obstacle.range);
                    obstacle.isGridMasked = !isInViewPort;
                }
                if (cellModel.element != null && !cellModel.element.IsGridUnMasked) {
                    Element element = currGridView.GetElement(cellModel.element);
                    isInViewPort = GridCamera.current.viewport.IsIn(cellModel.element.range);
                    element.isGridMasked = !isInViewPort;
                }
            }
        }
    }

    /// <summary>
    /// Active range captured by OnCameraMoveBegin and compared after the move by
    /// DeleteBubbleMoveOutScreen.
    /// </summary>
    public GridRange activeRangeBeforeCameraMove;

    /// <summary>
    /// 镜头移动结束后回调
    /// </summary>
    /// <param name="position"></param>
    private void DoStartAfterCameraSequenceOver(Vector3 position)
    {
        // Unsubscribes first, so only the end of the preview sequence starts the level and later
        // camera moves do not.
        GridCamera.current.MoveCompleteEvent -= DoStartAfterCameraSequenceOver;
        StartCoroutine(DoStart());
    }
    
    /// <summary>
    /// Waits one frame, then clears isStable, which keeps isMoveAble false until the engine marks
    /// itself stable again. It then switches to Playing and broadcasts the start event.
    /// </summary>
    IEnumerator DoStart()
    {
        yield return null;

        Engine.Instance.isStable = false;
        
        PlayStep = LevelPlayStep.Playing;
        
        QuabeRex.EventManager.ExecuteEvent(LEVEL_DOSTART_EVENT);
    }

    /// <summary>
    /// Returns null when no cell exists at that position; an empty cell passes a null model to the
    /// grid view.
    /// </summary>
    public Element GetElementView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        if (cell != null) {
            ElementModel elemModel = cell.element;
            return currGridView.GetElement(elemModel);
        }
        return null;
    }

    public Obstacle GetObstacleView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        ObstacleModel obstacleModel = cell.obstacle;
        return currGridView.GetObstacle(obstacleModel);
    }
    
    public Addition GetAdditionView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        AdditionModel additionModel = cell.addition;
        return currGridView.GetAddition(additionModel);
    }

    public JamView GetJamView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        return currGridView.GetJamView(cell);
    }

    /// <summary>
    /// 初始化所有的itween动画
    /// </summary>
    void InitItween()
    {
        string GUID = Guid.NewGuid().ToString();
        Dictionary<iTweenEvent.TweenType, Dictionary<string, Type>> dic = EventParamMappings.mappings;
        if (dic.Equals(null)) {
        }
    }

    /// <summary>
    /// Builds mode flags from the targets, then scans for clocks. This runs in Awake, before
    /// Start's RefreshActiveRange, so the clock scan sees whatever activeRange the model held at
    /// load.
    /// </summary>
    void InitLevelMode()
    {
        _modeInfo = new LevelModeInfo();
        DetermineLevelModeByTargets(_level.targets);
        DetermineLevelModeByGrid(_level.currentGrid);
    }

    /// <summary>
    /// A level can have several modes, one AddType call per matching target. Element targets
    /// outside the special subtypes count as CollectItems. Addition targets always add
    /// CollectItems, plus RedCarpet for a red carpet. Collection targets with other subtypes add
    /// nothing.
    /// </summary>
    void DetermineLevelModeByTargets(List<TargetModel> targets)
    {
        for(int i = 0; i < targets.Count; i++)
        {
            TargetModel target = targets[i];
            
            if (target.type == ItemType.Collection)
            {
                if ((CollectionType)target.subType == CollectionType.Mice)
                {
                    _modeInfo.AddType(LevelModeType.FindMice);
                }
                else if ((CollectionType)target.subType == CollectionType.Antique)
                {
                    _modeInfo.AddType(LevelModeType.FindAntique);
                }
                else if ((CollectionType)target.subType == CollectionType.Envelope)
                {
                    _modeInfo.AddType(LevelModeType.FindEnvelope);
                }
            }
            else if (target.type == ItemType.Element)
            {
                if ((ElementType)target.subType == ElementType.MusicNote)
                {
                    _modeInfo.AddType(LevelModeType.ExitMusicNote);
                }
                else if ((ElementType)target.subType == ElementType.DoorAndKey)
                {
                    _modeInfo.AddType(LevelModeType.DoorAndKey);
                }
                else if ((ElementType)target.subType == ElementType.CuckooOneDimensional)
                {
                   _modeInfo.AddType(LevelModeType.CollectCuckooClock);
                }
                else if ((ElementType)target.subType == ElementType.ToyTrain)
                {
                    _modeInfo.AddType(LevelModeType.ToyTrain);
                }
                else if ((ElementType)target.subType == ElementType.Piano)
                {
                    _modeInfo.AddType(LevelModeType.Piano);
                }
                else
                {
                    _modeInfo.AddType(LevelModeType.CollectItems);
                }
            }
            else if(target.type == ItemType.Addition)
            {
                _modeInfo.AddType(LevelModeType.CollectItems);
                if ((AdditionType)target.subType == AdditionType.RedCarpet)
                {
                    _modeInfo.AddType(LevelModeType.RedCarpet);
                }
            }
           
        }
    }

    /// <summary>
    /// Keeps the largest clock countdown value, stored in a clock element's subType. Clocks showing
    /// 5 and 8 leave maxClockCountDownNumber at 8 when it started lower.
    /// </summary>
    void DetermineLevelModeByGrid(GridModel grid)
    {
        GridRange range = grid.activeRange;

        for(int i = range.minRow; i <= range.maxRow; i++)
        {
            for(int j = range.minCol; j <= range.maxCol; j++)
            {
                CellModel c = grid.GetCellAt(i, j);
                if (c != null)
                {
                    ElementModel elem = c.element;
                    if (elem != null && elem.type == ElementType.Clock)
                    {
                        _level.maxClockCountDownNumber = Mathf.Max(_level.maxClockCountDownNumber, elem.subType);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// 展示游戏所需达成的条件
    /// </summary>
    void InitRequirePreview()
    {
        // Shows the requirement preview box and schedules the fairy entrance 0.1 s later.
        PopupPanelManager.Current.ShowLevelRequirePreviewBox();
        StartCoroutine(ShowFairyEnterEffect());
    }

    /// <summary>
    /// Undoes the Awake and InitLevelView registrations: the moves binding and both orientation
    /// listeners. It then clears the static pointer, the tutorial index and the engine's round data
    /// before broadcasting LEVEL_DESTROY_EVENT.
    /// </summary>
    void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        _level.OnDestroy();
        
        current = null;
        _inLvTutorIndex = 0;

        DeviceOrientationInfo.instance.orientationChanged.RemoveListener(DeviceOrientationChanged);
        DeviceOrientationInfo.instance.orientationChanged.RemoveListener(SetBoarPosBaseScreen);

        if (LevelRobot.Instance != null)
        {
            LevelRobot.Instance.Hide();
        }

        if (LevelDiffInfoUI.instance != null) 
        {
            LevelDiffInfoUI.instance.Hide();
        }

        Engine.ClearRoundBasedDataStatic();

        QuabeRex.EventManager.ExecuteEvent(LEVEL_DESTROY_EVENT);
    }

    
    /// <summary>
    /// Throws through the Dictionary indexer when no grid view has that id.
    /// </summary>
    public Grid GetGridViewById(int id)
    {
        return _grids[id];
    }

    /// <summary>
    /// For each entry in the grid's cleanCollections, tells the engine, starts the fly-out
    /// animation and removes the entry from the grid's collections list.
    /// </summary>
    public void CleanCollection()
    {
        List<CollectionModel> columnElements = level.currentGrid.cleanCollections;
        if (columnElements.Count > 0)
        {
            for(int i = 0; i < columnElements.Count; i++)
            {
                CollectionModel collection = columnElements[i];
                int numCollecton = collection.rowSpan * collection.colSpan;
                int score = 0;
                Engine.Instance.AddScore(numCollecton * score);

                //删除收集性道具
                Engine.Instance.OnCleanCollectionModel(collection);
                
                PlayCollectionAnim(columnElements[i]);
                
                level.currentGrid.collections.Remove(columnElements[i]);
                
            }
        }
    }

    public void PlayCollectionAnim(CollectionModel curColModel)
    {
        if (curColModel == null)
        {
            return;
        }
        int rowSpan = curColModel.rowSpan;
        int colSpan = curColModel.colSpan;
        // Centre of a multi-cell collection: a 2x3 collection at row 4, col 1 gives rowPosition
        // 4.5 and colPosition 2. timeIndex is the smaller span capped at 6, here 2.
        float rowPosition = curColModel.row + (rowSpan - 1) / 2.0f;
        float colPosition = curColModel.col + (colSpan - 1) / 2.0f;

        int score = 0;
        int timeIndex = Mathf.Min(6, rowSpan, colSpan);
        EffectController.Current.ShowElimScore(rowPosition, colPosition, score, ElementColor.None, timeIndex);

        Collection collectionView = currGridView.GetCollection(curColModel);
        if (collectionView == null)
        {
            return;
        }
        //显示物体
        collectionView.gameObject.SetActive(true);
        SpriteRenderer spriteRenderer = collectionView.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sortingLayerName = "AboveGrid";
        }

        gridMask.UnmaskGameObject(collectionView.gameObject);
        EffectController.Current.uiEffectsHolder.AddChild(collectionView.transform, true);
        collectionView.transform.SetPositionZ(0, true);
        

        // Picks the index of the last Collection target in the target list as the fly-to slot.
        // Targets [Element, Collection, Addition] give 1; with no Collection target it stays 0.
        List<TargetModel> targetModels = _level.targets;
        int curIndex = 0;
        for (int i = 0; i < targetModels.Count; i++) {
            TargetModel targetModel = targetModels[i];
            if (targetModel.type != ItemType.Collection) {
                continue;
            }
            curIndex = i;
        }

        #region 老鼠和古董花瓶的展示
        // Mice and antique vases share particle effects and a spine show animation, then fly to
        // the target slot after a short delay.
        if (curColModel.type == CollectionType.Antique || curColModel.type == CollectionType.Mice)
        {
            GameObject flyingTar = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying");
            GameObject flyingTar2 = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying2");

            flyingTar.transform.SetParent(collectionView.transform.parent);
            flyingTar.transform.localPosition = collectionView.transform.localPosition;
            flyingTar.RunActions(new MTDelayTime(2f), new MTDestroy());

            flyingTar2.transform.SetParent(collectionView.transform.parent);
            flyingTar2.transform.localPosition = collectionView.transform.localPosition;
            GameObject obj = collectionView.gameObject;
            var skeletonAnim = obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

            if (curColModel.type == CollectionType.Antique)
            {
                // 古董花瓶
                if (skeletonAnim)
                {
                    skeletonAnim.state.SetAnimation(0, "antiquebox_show", false);
                }

                // The antique waits 0.833 s for its show animation before the view and the trail
                // fly.
                collectionView.RunActions(new MTDelayTime(0.833f), new MTCallFunc(() =>
                        {
                            // 古董花瓶的动画效果
                            EffectController.Current.CollectionFlyToTargetByAnimCurve(collectionView.gameObject, curIndex, true);
                            EffectController.Current.CollectionFlyToTargetByAnimCurve(flyingTar2, curIndex, false, true, 1);
                        }
                ));
            }
            else
            {
                if (skeletonAnim)
                {
                    skeletonAnim.Skeleton.SetToSetupPose();
                    skeletonAnim.AnimationState.SetAnimation(0, "mice_show", false);
                }

                Vector3 pos = collectionView.transform.position;
                // Mice are first snapped to their cell's world position, column and row times
                // boardScale.
                pos.x = curColModel.col * LevelController.Current.boardScale;
                pos.y = curColModel.row * LevelController.Current.boardScale;
                collectionView.transform.position = pos;

                // Mice wait 0.633 s before flying.
                collectionView.RunActions(new MTDelayTime(0.633f), new MTCallFunc(() =>
                        {
                            EffectController.Current.CollectionFlyToTargetByAnimCurve(collectionView.gameObject, curIndex, true, curColModel.type != CollectionType.Antique);
                            EffectController.Current.CollectionFlyToTargetByAnimCurve(flyingTar2, curIndex, false, true, 1);
                        }
                ));
            }
        }
        #endregion
        #region 信封
        else
        {
            // Envelopes and any other collection type use a shaking scale sequence instead of a
            // spine animation.
            GameObject flyingTar2_envelope = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying2_xin");
            GameObject flyingTar_xin = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying_xin");

            flyingTar_xin.transform.SetParent(collectionView.transform.parent);
            flyingTar_xin.transform.localPosition = collectionView.transform.localPosition;
            flyingTar_xin.RunActions(new MTDelayTime(2f), new MTDestroy());

            // 显示信封的专用动画效果
            flyingTar2_envelope.transform.SetParent(collectionView.transform.parent);
            flyingTar2_envelope.transform.localPosition = collectionView.transform.localPosition;

            float animInterval = 0.1f;

            float curSca = collectionView.transform.localScale.x;

            // Larger envelopes shake with less growth: a largest span of 3 scales by 0.9, 4 by 0.8
            // and above 4 by 0.7, while smaller spans keep 1. A 4x2 envelope at scale 1 peaks at
            // 1.8 * 0.8 = 1.44 in the first step.
            int maxRowCol = Math.Max(rowSpan, colSpan);
            float subScale = 1.0f;  // 对于缩放的额外缩小系数
            if (maxRowCol == 3)
            {
                subScale = 0.9f;
            }
            else if (maxRowCol == 4)
            {
                subScale = 0.8f;
            }
            else if (maxRowCol > 4)
            {
                subScale = 0.7f;
            }

            // Each step rotates to an absolute angle near 90 degrees and scales to an absolute
            // size, while moving by a relative y offset. The seven offsets add up to 0.13 and the
            // durations to 1.0 s, so with the 0.1 s lead the shake lasts 1.1 s.
            MTSpawn screenSpawn1 = CreateCollectionShake(95, 0.2f, 1.8f * curSca * subScale, 0.24f);
            MTSpawn screenSpawn2 = CreateCollectionShake(105, 0.1f, 1.57f * curSca * subScale, -0.07f);
            MTSpawn screenSpawn3 = CreateCollectionShake(94, 0.13f, 1.4f * curSca * subScale, -0.03f);
            MTSpawn screenSpawn4 = CreateCollectionShake(80, 0.13f, 1.49f * curSca * subScale, 0.015f);
            MTSpawn screenSpawn5 = CreateCollectionShake(88, 0.17f, 1.6f * curSca * subScale, 0.005f);
            MTSpawn screenSpawn6 = CreateCollectionShake(93, 0.1f, 1.56f * curSca * subScale, -0.01f);
            MTSpawn screenSpawn7 = CreateCollectionShake(90, 0.17f, 1.5f * curSca * subScale, -0.02f);

            MTSequence action = new MTSequence(
                new MTDelayTime(animInterval),          // 整体还有延迟一下
                screenSpawn1, screenSpawn2, screenSpawn3, screenSpawn4, screenSpawn5, screenSpawn6, screenSpawn7
            );

            collectionView.RunActions(
                action,
                new MTCallFunc(() =>
                    {
                        // After the shake the envelope is set to lie at exactly 90 degrees before
                        // it flies.
                        collectionView.transform.localRotation = Quaternion.Euler(0, 0, 90);
                        // 信封的动画效果
                        EffectController.Current.CollectionFlyToTargetByAnimCurve(collectionView.gameObject, curIndex, true, curColModel.type != CollectionType.Antique, 0f, curColModel.type);
                        EffectController.Current.CollectionFlyToTargetByAnimCurve(flyingTar2_envelope, curIndex, false, true, 1f,
                            curColModel.type, true);
                    }));

            SoundManager.Instance.CollectToy();
        }
        #endregion

        // Mice are also taken off the grid view once their animation has started.
        if (curColModel.type == CollectionType.Mice) {
            currGridView.TryRemoveMouseCollection(curColModel);
        }
    }

    /// <summary>
    /// 收集信封  缩放震动动画
    /// </summary>
    /// <param name="angle">Angle.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="scale">Scale.</param>
    /// <param name="yOffset">Y offset.</param>
    private MTSpawn CreateCollectionShake(int angle, float duration, float scale, float yOffset)
    {
        // Rotation, scaling and movement share one duration and run in parallel, so each shake
        // step ends all three at once.
        MTRotateTo screenTo1 = new MTRotateTo(duration, Vector3.forward * angle);
        MTScaleTo screenScaleTo1 = new MTScaleTo(duration, scale);
        MTMoveBy screenMove1 = new MTMoveBy(duration, new Vector3(0, yOffset));

        return new MTSpawn(screenTo1, screenScaleTo1, screenMove1);
    }

    /// <summary>
    /// An editor test config takes priority over the game's level config. In normal play the seed
    /// comes from the difficulty controller for the coming attempt, PlayCount + 1, so a level
    /// played twice before asks for attempt 3.
    /// </summary>
    private void InitLevelData()
    {
        int seed = 0;
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {
            _conf = LevelEditor.LevelEditorController.testLevelConf;
            seed = LevelEditor.LevelEditorController.testLevelSeed;
        } else
        {
            int level = GameManager.Instance.currLevel;
            _conf = Singleton<GameConfig>.Instance.GetLevel(level);
            if(_conf == null)
            {
                MTDebug.LogErrorFormat("LevelController::InitLevelData: Init level<{0}> failed. The level config is not exist. Please launch game from the <Launcher> scene.", level);
                // With no config the component disables itself and returns without creating
                // _level.
                enabled = false;
                return;
            }
            int playCount = GameManager.Instance.CurrLevelStatus.PlayCount;
            seed = s_diffCtrler.GetLevelSeed(level, playCount + 1, _conf.DiffConf);
        }

        _level = new LevelModel(_conf, seed);

        // Reset for the new attempt, so AddLevelPlayCount can count it once.
        _isPlayCountAdded = false;

        levelLog = new LevelLog();
        levelLog.InitBakingEventData();
        levelLog.level = GameManager.Instance.currLevel;
        levelLog.seedId = seed;
        // Starting moves come from the config through the model; ad steps added later in
        // LevelDoStart are not part of initMoves.
        levelLog.initMoves = levelLog.currMoves = _level.moves;
        
        // Play always starts on the first grid.
        _level.SetCurrentGrid(0);
    }

    /// <summary>
    /// Collects active cells holding a jelly element with no obstacle and no dead lock, in random
    /// order. Returns an empty list when there is no current grid.
    /// </summary>
    public List<CellModel> GetAvailableJammingTimeCells()
    {
        GridModel gridModel = level.currentGrid;
        List<CellModel> availableCells = new List<CellModel>();
        if (gridModel != null)
        {
            List<List<CellModel>> cells = gridModel.cells;
            for (int rowIndex = 0; rowIndex < cells.Count; rowIndex++)
            {
                List<CellModel> rows = cells[rowIndex];
                for (int colIndex = 0; colIndex < rows.Count; colIndex++)
                {
                    CellModel cellModel = rows[colIndex];
                    if (!_level.currentGrid.IsActiveCell(rowIndex, colIndex))
                    {
                        continue;
                    }

                    if (cellModel == null || cellModel.element == null || !cellModel.element.isJelly)
                    {
                        continue;
                    }

                    if (cellModel.HasDeadLock)
                    {
                        continue;
                    }

                    if (cellModel.obstacle == null)
                    {
                        availableCells.Add(cellModel);
                    }
                }
            }
            availableCells.RandomShuffle();
        }

        return availableCells;
    }

    public void AddElementToBuffer(ElementModel model)
    {
        if(_elementBuffer == null)
        {
            _elementBuffer = new List<ElementModel>();
        }
        _elementBuffer.Add(model);
    }
    
    /// <summary>
    /// Places buffered bombs newest first: cell i receives the element at index Count - 1 - i,
    /// which is removed at once. Leftovers stay at the front of the buffer when cells run out, e.g.
    /// [H, V, Color] with two cells places Color, then V, and leaves [H].
    /// </summary>
    bool AddElementFromBufferToBoard()
    {
        if (_elementBuffer == null || _elementBuffer.Count == 0)
        {
            return false;
        }

        CellModel[] cells = GetCellsPropReplace();
        if (cells == null)
        {
            return false;
        }
        
        float interval = FORM_INTERVAL;
        float duration = FORM_ANIM_TIME;
        for (int i = 0, j = _elementBuffer.Count - 1; j > -1 && i < cells.Length; i++, j--)
        {
            _engine.ReplaceElementWithEffect(cells[i].element, _elementBuffer[j], duration, interval * i);
            _elementBuffer.RemoveAt(j);
        }

        // Clearing isStable makes the engine run again, so the new bombs are handled before input
        // resumes.
        _engine.isStable = false;

        return true;
    }

    /// <summary>
    /// 烘培活动：添加随机蛋糕片到盘面上
    /// </summary>
    /// <returns></returns>
    bool AddBakeEventCakeToBoard()
    {
        // _remainCountCake starts at -1, meaning not drawn yet. The first call draws a random
        // piece count if the baking activity gives awards in this level, else 0. Each call turns
        // up to that many normal jelly cells into cake pieces and subtracts the number used.
        if (levelLog.BakingEventCollectCompeleted())
        {
            return false;
        }
        if (_remainCountCake < 0)
        {
            _remainCountCake = 0;
            if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, GameManager.Instance.CurrLevelStatus))
            {
                _remainCountCake = BakeActivityConfig.Current.GetRandomCurLevelCakePieceCount();
            }
        }

        if (_remainCountCake <= 0)
        {
            return false;
        }

        CellModel[] cells = GetCellsEventCakeReplace();
        if (cells == null)
        {
            return false;
        }
        if (cells.Length == 0)
        {
            return false;
        }

        float interval = 0.03f;
        float duration = 0.5f;
        int replaceCount = cells.Length;
        // Uses no more cells than pieces remain: 5 pieces and 3 eligible cells place 3 now and
        // leave 2 for a later round end.
        if (_remainCountCake < replaceCount)
        {
            replaceCount = _remainCountCake;
        }
        _remainCountCake -= replaceCount;
        for (int i = 0; i < replaceCount; i++)
        {
            // The cake piece keeps the replaced jelly's subtype and color.
            ElementModel teleEleModel = new ElementModel(ElementType.BakeEventElement, cells[i].element.subType, cells[i].element.color, 1, 1, 1);
            _engine.ReplaceElementCakeEvent(cells[i].element, teleEleModel, duration, interval * i);
        }

        Engine.Instance.isStable = false;
        return true;
    }

    CellModel[] GetCellsEventCakeReplace()
    {
        return Engine.Instance.GetActiveCells(level.currentGrid, VerifyEventCakeReplace, true);
    }

    /// <summary>
    /// Only a normal jelly with no obstacle above it and no dead lock can become a cake piece.
    /// </summary>
    bool VerifyEventCakeReplace(CellModel cell)
    {
        //无物体之上的元素
        if (cell.HasObstacle())
        {
            return false;
        }

        if (!cell.HasElement())
        {
            return false;
        }

        // 普通果冻
        if (!cell.element.isNormalJelly)
        {
            return false;
        }

        if (cell.HasDeadLock)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Non-target jellies come first in the returned array and target jellies last. Callers take
    /// cells from index 0, so they replace non-target pieces before any target piece. Either list
    /// alone is returned as is when the other is null or empty.
    /// </summary>
    CellModel[] GetCellsPropReplace()
    {
        CellModel[] cells_except_targets = Engine.Instance.GetActiveCells(level.currentGrid,
            VerifyPropReplaceExceptTargets, true);
        CellModel[] cells_targets = Engine.Instance.GetActiveCells(level.currentGrid, VerifyPropReplaceTargets, true);
        if (cells_targets == null || cells_targets.Length == 0)
        {
            return cells_except_targets;
        }
        if (cells_except_targets == null || cells_except_targets.Length == 0)
        {
            return cells_targets;
        }
        CellModel[] cells =
            new CellModel[cells_except_targets.Length + cells_targets.Length];
        for (int i = 0; i < cells_except_targets.Length; i++)
        {
            cells[i] = cells_except_targets[i];
        }
        for (int i = 0; i < cells_targets.Length; i++)
        {
            cells[cells_except_targets.Length + i] = cells_targets[i];
        }
        
        return cells;
    }

    /// <summary>
    /// Accepts a jelly with no obstacle or dead lock whose type and color no longer count toward
    /// any remaining element target.
    /// </summary>
    bool VerifyPropReplaceExceptTargets(CellModel cell)
    {
        //无物体之上的元素
        if (cell.HasObstacle())
        {
            return false;
        }

        if (!cell.HasElement())
        {
            return false;
        }

        if (!cell.element.isJelly)
        {
            return false;
        }

        if (cell.HasDeadLock)
        {
            return false;
        }

        if (level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)cell.element.type, cell.element.color) > 0)
        {
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// Accepts a jelly that still counts toward a target, but only if its color is among the
    /// unlimited jelly colors of the item generator.
    /// </summary>
    bool VerifyPropReplaceTargets(CellModel cell)
    {
        //无物体之上的元素
        if (cell.HasObstacle())
        {
            return false;
        }

        if (!cell.HasElement())
        {
            return false;
        }

        if (!cell.element.isJelly)
        {
            return false;
        }

        if (cell.HasDeadLock)
        {
            return false;
        }

        if (level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)cell.element.type, cell.element.color) <= 0)
        {
            return false;
        }
        if (level.ItemGeneratorManager == null || !level.ItemGeneratorManager.countUnlimitedJelly.Contains(cell.element.color))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pending auto start props from the lucky streak and guitar streak activities, one entry per
    /// unit. Null until InitActivityAward fills them; they are not rebuilt afterwards, so entries
    /// removed on use stay removed.
    /// </summary>
    List<AutoStartPropType> _lsActivityAward = null;
    List<AutoStartPropType> _gsActivityAward = null;

    /// <summary>
    /// An award item with num 3 adds its prop type three times. Items of other kinds, or with num 0
    /// or less, add nothing.
    /// </summary>
    private void InitActivityAward()
    {
        if (_lsActivityAward == null)
        {
            _lsActivityAward = new List<AutoStartPropType>();
            List<SystemAwardItem> datas = null;
            LuckyStreakActivityController controller = Singleton<ActivityManager>.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak);
            if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_LuckyStreak, GameManager.Instance.CurrLevelStatus) && controller != null)
            {
                datas = controller.GetAwards(true);
            }
            if (datas != null && datas.Count > 0)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    SystemAwardItem item = datas[i];
                    if (item.type == SysteItemType.AutoStartProp && item.num > 0)
                    {
                        for (int j = 0; j < item.num; j++)
                        {
                            _lsActivityAward.Add((AutoStartPropType)item.subType);
                        }
                    }
                }
            }
        }
        if (_gsActivityAward == null)
        {
            _gsActivityAward = new List<AutoStartPropType>();
            List<SystemAwardItem> datas = null;
            GuitarStreakActivityController controller = Singleton<ActivityManager>.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak);
            if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_GuitarStreak, GameManager.Instance.CurrLevelStatus) && controller != null)
            {
                datas = controller.GetAwardsByStreakCount(true);
            }
            if (datas != null && datas.Count > 0)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    SystemAwardItem item = datas[i];
                    if (item.type == SysteItemType.AutoStartProp && item.num > 0)
                    {
                        for (int j = 0; j < item.num; j++)
                        {
                            _gsActivityAward.Add((AutoStartPropType)item.subType);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Counts remaining lucky streak entries of one type; the count goes to tracking after each
    /// use.
    /// </summary>
    int RemainLsActivityAward(AutoStartPropType type)
    {
        int num = 0;
        foreach (AutoStartPropType t in _lsActivityAward)
        {
            if (t == type)
            {
                num++;
            }
        }

        return num;
    }

    /// <summary>
    /// Puts start bonuses on the board at round end or after the tutorial. Guitar streak props take
    /// over completely and return at once. Otherwise lucky streak props go first, then the player's
    /// active start props, then an auto start prop ad reward. replaceCount walks the cells array so
    /// each piece lands in the next free cell with its own delay.
    /// </summary>
    bool UseStartProps()
    {
        InitActivityAward();
        CellModel[] cells = GetCellsPropReplace();
        if (cells == null || cells.Length == 0)
        {
            return false;
        }
        if (UseGuitarStartProps(cells))
        {
            Engine.Instance.isStable = false;
            return true;
        }

        int replaceCount = 0;
        if (_lsActivityAward.Count > 0)
        {
            // Walking backwards lets RemoveAt(i) drop used entries without skipping any; the loop
            // stops when no cells are left.
            for (int i = _lsActivityAward.Count - 1; i >= 0; i--)
            {
                if (cells.Length - replaceCount < 1)
                {
                    break;
                }
                AutoStartPropType type2 = _lsActivityAward[i];
                ElementModel elem2 = null;
                string s2 = UserModel.GetSystemId(SysteItemType.AutoStartProp, type2);
                switch (type2)
                {
                case AutoStartPropType.ColorBomb:
                        elem2 = new ElementModel(ElementType.Bomb, 4);
                        Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, elem2, FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                        replaceCount++;
                        _lsActivityAward.RemoveAt(i);
                        levelLog.AddAutoStartPropUsed(type2, 1);
                        Tracker.Instance.TrackUseProp(s2, RemainLsActivityAward(type2));
                        break;
                case AutoStartPropType.Line:
                        // Picks subtype 1 or 2 with equal chance, the same values the Line_H and
                        // Line_V cases use.
                        elem2 = new ElementModel(ElementType.Bomb, UnityEngine.Random.Range(0, 2) == 0 ? 1 : 2);
                        Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, elem2, FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                        replaceCount++;
                        _lsActivityAward.RemoveAt(i);
                        levelLog.AddAutoStartPropUsed(type2, 1);
                        Tracker.Instance.TrackUseProp(s2, RemainLsActivityAward(type2));
                        break;
                case AutoStartPropType.Square:
                        elem2 = new ElementModel(ElementType.Bomb, 6);
                        Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, elem2, FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                        replaceCount++;
                        _lsActivityAward.RemoveAt(i);
                        levelLog.AddAutoStartPropUsed(type2, 1);
                        Tracker.Instance.TrackUseProp(s2, RemainLsActivityAward(type2));
                        break;
                case AutoStartPropType.Line_H:
                        elem2 = new ElementModel(ElementType.Bomb, 1);
                        Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, elem2, FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                        replaceCount++;
                        _lsActivityAward.RemoveAt(i);
                        levelLog.AddAutoStartPropUsed(type2, 1);
                        Tracker.Instance.TrackUseProp(s2, RemainLsActivityAward(type2));
                        break;
                case AutoStartPropType.Line_V:
                        elem2 = new ElementModel(ElementType.Bomb, 2);
                        Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, elem2, FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                        replaceCount++;
                        _lsActivityAward.RemoveAt(i);
                        levelLog.AddAutoStartPropUsed(type2, 1);
                        Tracker.Instance.TrackUseProp(s2, RemainLsActivityAward(type2));
                        break;
                default:
                    break;
                }
            }
        }
        if (GameManager.Instance.User.activeStartProps.Count > 0)
        {
            // Iterates over a copy, so any change UseSelectedStartProp makes to the user's active
            // start props cannot disturb the loop.
            List<StartPropType> props = new List<StartPropType>();
            foreach (StartPropType curType in GameManager.Instance.User.activeStartProps)
            {
                props.Add(curType);
            }

            List<ElementModel> elems = new List<ElementModel>();
            foreach (StartPropType type in props)
            {
                elems.Clear();
                switch (type)
                {
                    case StartPropType.ColorBomb:
                        elems.Add(new ElementModel(ElementType.Bomb, 4));
                        break;
                    case StartPropType.Stripe:
                        elems.Add(new ElementModel(ElementType.Bomb, 1));
                        elems.Add(new ElementModel(ElementType.Bomb, 2));
                        break;
                    case StartPropType.Square:
                        elems.Add(new ElementModel(ElementType.Bomb, 6));
                        break;
                    default:
                        break;
                }

                // A prop needing more cells than remain is skipped and not consumed; Stripe needs
                // two.
                if (cells.Length - replaceCount < elems.Count)
                {
                    continue;
                }
                for (int i = 0; i < elems.Count; i++)
                {
                    Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, elems[i], FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                    replaceCount++;
                }

                // Consumption is logged as unlimited or normal, as reported by the user model.
                bool isUnlimit = GameManager.Instance.User.UseSelectedStartProp(type);
                if (isUnlimit)
                {
                    levelLog.AddUnlimitedStartPropUsed(type, 1);
                }
                else
                {
                    levelLog.AddStartPropUsed(type, 1);
                }
            }
        }
        if (adsRewardItem != null && adsRewardItem.item != null && adsRewardItem.item.type == SysteItemType.AutoStartProp && adsRewardItem.item.subType != null)
        {
            if (adsRewardItem.item.subType is AutoStartPropType)
            {
                List<ElementModel> rewardElements = new List<ElementModel>();
                AutoStartPropType type2 = (AutoStartPropType)adsRewardItem.item.subType;
                string s2 = UserModel.GetSystemId(SysteItemType.AutoStartProp, type2);
                switch (type2)
                {
                    case AutoStartPropType.Line:
                        rewardElements.Add(new ElementModel(ElementType.Bomb, UnityEngine.Random.Range(0, 2) == 0 ? 1 : 2));
                        break;
                    case AutoStartPropType.Square:
                        rewardElements.Add(new ElementModel(ElementType.Bomb, 6));
                        break;
                    case AutoStartPropType.Line_H:
                        rewardElements.Add(new ElementModel(ElementType.Bomb, 1));
                        break;
                    case AutoStartPropType.Line_V:
                        rewardElements.Add(new ElementModel(ElementType.Bomb, 2));
                        break;
                    case AutoStartPropType.SmallPair:
                        // SmallPair places two pieces and so needs two free cells.
                        rewardElements.Add(new ElementModel(ElementType.Bomb, 3));
                        rewardElements.Add(new ElementModel(ElementType.Bomb, 3));
                        break;
                    default:
                        Debug.LogError("ads prop not support");
                        break;
                }
                if (cells.Length - replaceCount >= rewardElements.Count)
                {
                    for (int i = 0; i < rewardElements.Count; i++)
                    {
                        Engine.Instance.ReplaceElementWithEffect(cells[replaceCount].element, rewardElements[i], FORM_ANIM_TIME, FORM_INTERVAL * replaceCount);
                        replaceCount++;
                    }
                    levelLog.AddAutoStartPropUsed(type2, 1);
                }
            }
            else
            {
                MTDebug.LogError("关卡开始面板广告关前道具子类型错误");
            }
            // The ad reward is cleared whether or not its pieces fitted, so it is applied at most
            // once.
            adsRewardItem = null;
        }
        if(replaceCount > 0)
        {
            Engine.Instance.isStable = false;
        }
        return replaceCount > 0;
    }

    /// <summary>
    /// -1 means the cake piece count has not been drawn yet; see AddBakeEventCakeToBoard.
    /// </summary>
    int _remainCountCake = -1;
    /// <summary>
    /// Hands all available cells and the whole guitar list to the engine, and returns true whenever
    /// both are non-empty.
    /// </summary>
    bool UseGuitarStartProps(CellModel[] availableCells)
    {
        if (_gsActivityAward == null || _gsActivityAward.Count == 0)
        {
            return false;
        }
        if (availableCells == null || availableCells.Length == 0)
        {
            return false;
        }
        _engine.StartGuitarCmd(availableCells, _gsActivityAward);
        return true;
    }
    #endregion

    #region 关卡视图

    void InitEngine()
    {
        // Engine is a shared singleton; the StateChangeEvent subscription is how round starts and
        // ends reach this controller.
        _engine = Engine.Instance;
        _engine.Init(_level);
        
        _engine.StateChangeEvent += OnEngineStateChange;
    }

    void InitLevelView()
    {
        // Background first, then the board and its grids, then the requirement slots, which need
        // the skin type, then the top bar.
        AddBackground();
        InitBoard();
        InitLevelRequires();
        InitBasicViews();
    }

    /// <summary>
    /// 添加背景，盘面
    /// </summary>
    void AddBackground()
    {
        // The listener handles later rotations, and the direct call applies the current
        // orientation now.
        DeviceOrientationInfo.instance.orientationChanged.AddListener(DeviceOrientationChanged);
        DeviceOrientationChanged(DeviceOrientationInfo.instance.isLandscape);
    }

    /// <summary>
    /// 根据屏幕横竖屏显示不同的背景
    /// </summary>
    /// <param name="isLandscape"></param>
    void DeviceOrientationChanged(bool isLandscape)
    {
        // Landscape shifts the background right by half the camera width, portrait shifts it down
        // by half the camera height, e.g. a camera 10 units tall puts it at y -5.
        if (isLandscape)
        {
            // 设备横屏
            bgHolder.SetPositionY(0);
            bgHolder.SetPositionX(_cameraAdapter.cameraSize.width * 0.5f);
        }
        else
        {
            // 设备竖屏
            bgHolder.SetPositionX(0);
            bgHolder.SetPositionY(_cameraAdapter.cameraSize.height * -0.5f);
        }
    }

    /// <summary>
    /// Board world y right after InitBoardScale, the base for portrait placement.
    /// </summary>
    private float _boardInitY;

    /// <summary>
    /// 初始化盘面
    /// </summary>
    void InitBoard()
    {
        //初始化盘面大小
        LevelUIAdapter.Instance.InitBoardScale(board);

        //获取盘面的对比坐标
        _boardInitY = board.transform.position.y;
        
        // RefreshActiveRange and the mice animation multiply grid coordinates by this value.
        _boardScale = board.localScale.x;
        // 设置盘面位置
        SetBoarPosBaseScreen(DeviceOrientationInfo.instance.isLandscape);
        DeviceOrientationInfo.instance.orientationChanged.AddListener(SetBoarPosBaseScreen);

        // Grids are built after the board is scaled and placed, since they become its children
        // through gridsHolder.
        InitGrids();
        InitSelectAnim();
    }

    /// <summary>
    /// 根据屏幕，修改棋盘的位置
    /// </summary>
    /// <param name="isLandscape">If set to <c>true</c> is_landscape.</param>
    private void SetBoarPosBaseScreen(bool isLandscape)
    {
        // Landscape centres the board at the origin. Portrait uses initial y - half camera height
        // + designCameraSize, e.g. initial 0, camera height 12 and design size 5 give -1.
        if (isLandscape)
        {
            // 横屏
            board.SetPositionX(0);
            board.SetPositionY(0);
        }
        else
        {
            // 竖屏
            board.SetPositionX(0);
            board.SetPositionY(_boardInitY - (_cameraAdapter.cameraSize.height * 0.5f) + _cameraAdapter.designCameraSize);
        }
    }

    void InitBasicViews()
    {
        LevelTopBar.Current.TargetScaleToHide();
    }

    /// <summary>
    /// All three slots are hidden first, so slots beyond the target count stay hidden.
    /// </summary>
    void InitLevelRequires()
    {
        for (int i = 0; i < 3; i++)
        {
            LevelTopBar.Current.GetRequireObj(i).SetActive(false);
        }

        List<TargetModel> targetModels = _level.targets;
        InitMixedCustomersLevel(targetModels);
    }

    /// <summary>
    /// 顾客关
    /// 需求
    /// 1.根据条目读取的数量修改icon
    /// 
    /// </summary>
    bool InitMixedCustomersLevel(List<TargetModel> targetModels)
    {
        // Slot i shows target i with the level skin; the method always returns true.
        for (int i = 0; i < targetModels.Count; i++) {
            TargetModel targetModel = targetModels[i];
            GameObject requireObj = LevelTopBar.Current.GetRequireObj(i);
            requireObj.SetActive(true);
            Require rv = requireObj.GetComponent<Require>();
            rv.InitView(RequireType.LevelTopBar,targetModel, _levelSkinType);
        }
        return true;
    }

    public bool HasAnyCusotmerNotFinishSatisfiedAnim()
    {
        return false;
    }

    void InitGrids()
    {
        // Keyed by GridModel.id so currGridView and GetGridViewById can find a view by id.
        _grids = new Dictionary<int, Grid>();

        List<GridModel> grids = _level.grids;
        for (int i = 0; i < grids.Count; i++)
        {
            GridModel model = grids[i];
            _grids[model.id] = AddGrid(model);
        }
    }

    public RedCarpetSmoothGrid CurRedCarpetSmoothGrid
    {
        get
        {
            return _curRedCarpetSmoothGrid;
        }
    }

    private RedCarpetSmoothGrid _curRedCarpetSmoothGrid = new RedCarpetSmoothGrid();
    
    void InitSelectAnim()
    {
        _selectAnim = AssetUtility.CreateSelectAnim();
        _selectAnim.SetActive(false);
    }

    Grid AddGrid(GridModel model)
    {
        // Each grid prefab is placed at its range's minimum column and row inside gridsHolder.
        GameObject gridObj = AssetUtility.InstantiatePrefab("Level/Grid/Grid");
        Transform gridTrans = gridObj.transform;
        gridTrans.localPosition = new Vector3(model.range.minCol, model.range.minRow, 0);
        gridsHolder.AddChild(gridTrans, false);

        int rows = model.range.rowSpan;
        int cols = model.range.colSpan;
        BoxCollider2D collider = gridObj.GetComponent<BoxCollider2D>();
        // The collider is a fixed 30 by 30 square centred on the grid's middle cell, e.g. 9 rows
        // and 9 columns give offset (4, 4). Touches in that box reach the four handlers registered
        // below.
        collider.size = new Vector2(30f, 30f);
        collider.offset = new Vector2((cols - 1) * 0.5f, (rows - 1) * 0.5f);

        TouchSimulator toucher = gridObj.GetComponent<TouchSimulator>();
        toucher.RegisterEventHandler(OnTouchBegan, OnTouchMoved, OnTouchEnded, OnLongPressed);

        Grid gridView = gridObj.GetComponent<Grid>();
        gridView.model = model;
        gridView.collider = collider;
        gridView.toucher = toucher;

        return gridView;
    }

    private DirectionGuide _dirGuide;

    /// <summary>
    /// 生成头部的菱形
    /// </summary>
    void InitDirection()
    {
        // Only fan grids get the direction guide; it is parented to the board.
        if (currGridView.showFans) {
            GameObject tempObj = AssetUtility.InstantiatePrefab("Effects/FanGuide");
            _dirGuide = tempObj.GetComponent<DirectionGuide>();
            board.AddChild(tempObj.transform, false);
        }
    }

    public void StartDirGuide()
    {
        if (_dirGuide != null)
        {
            _dirGuide.Resume();
        }
    }

    public void StopDirGuide()
    {
        if (_dirGuide != null)
        {
            _dirGuide.Pause();
        }
    }

    /// <summary>
    /// 作弊使用道具时，需要显示风扇的方向指示圆环
    /// </summary>
    public void CheatShowDirection()
    {
        // Cheat props can need the guide on grids without fans, so it is created on demand.
        if (_dirGuide == null)
        {
            GameObject tempObj = AssetUtility.InstantiatePrefab("Effects/FanGuide");
            _dirGuide = tempObj.GetComponent<DirectionGuide>();
            board.AddChild(tempObj.transform, false);
        }
        _dirGuide.CheatShowDirection();
    }
    #endregion

    #region 交互

    /// <summary>
    /// 在任何时候只要发生操作即返回false
    /// 影响的场景：当前关关卡操控，弹出关卡启动盒子时，点击继续按钮
    /// 1.主C挥手阶段
    /// 2.功夫刀具阶段
    /// 3.晾晒阶段
    /// 4.payforstep阶段
    /// </summary>
    /// <returns><c>true</c>, if operatable was ised, <c>false</c> otherwise.</returns>
    public bool IsOperatable(bool isSimulatingCheck = true)
    {
        // Needs basic operability and moves left, or no level model at all, and by default no
        // robot simulation. With 0 moves this is false even on a stable board.
        bool result = IsOperableBasically() && (_level == null || _level.moves > 0);
        if (isSimulatingCheck)
        {
            result = result && !LevelRobot.IsSimulating();
        }

        return result;
    }

    /// <summary>
    /// 只判断根本的元素是否满足操控的标准
    /// </summary>
    /// <returns><c>true</c>, if operatable basically was ised, <c>false</c> otherwise.</returns>
    public bool IsOperableBasically()
    {
        // Stable engine, no swap or shuffle running, step Playing, and the post-load delay over.
        return isMoveAble() && PlayStep == LevelPlayStep.Playing && _isDelayDone;
    }
    
    bool isMoveAble()
    {
        return _engine.isStable && !_isSwapping && _shuffleCmd == null;
    }

    private bool _isDelayDone = false;

    /// <summary>
    /// Set once the player buys extra moves; from then on each committed swap reports the moves
    /// before and after.
    /// </summary>
    public bool trackAddFiveDetail;

    private void OnTouchBegan(Vector2 point)
    {
        if (!IsOperatable())
        {
            return;
        }
        
        if (_isShowTutor)
        {
            return;
        }

        // Touch points are rounded to the nearest cell, e.g. (2.4, 3.6) gives col 2 and row 4.
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        CellModel cell = level.currentGrid.GetActiveCellAt(row, col);
        if (!Singleton<TutorManager>.Instance.IsAllowMove(cell))
        {
            return;
        }
		
		// A prop in use consumes the touch before any selection happens.
		if(LevelBottomBar.Current != null && LevelBottomBar.Current.UsingProps(cell, row, col))
        {
            return;
        }

        _selectAnim.SetActive(false);
       
       
        // A second tap on the selected cell within one second triggers its bomb, only when
        // GameConfig.HOP_TYPE is 0 and no tutorial forces a prop. During a tutorial the cell must
        // also be clickable there.
        float timeNow = Time.timeSinceLevelLoad;
        // The tutorial block will not forbid the double click action for bombs.
        if (cell != null && _swapActiveCell == cell && timeNow - _clickTime < 1f && _engine != null && GameConfig.HOP_TYPE == 0 && !Current.MustUsePropWhenShowTutor)
        {
            if(TutorManager.isTutorAct() == false || CheckCellClickableInTutor(cell))
            {
                if (_engine.TriggerBombByClick(cell))
                {
                    Singleton<TutorManager>.Instance.TutoDone();
                }
            }
        }
        // Updated on every touch that passes the checks above.
        _clickTime = timeNow;

        if (cell != null && cell.swapable)
        {
            if (_swapActiveCell != null)
            {
                // An orthogonal neighbour of the active cell becomes the passive cell. Any other
                // swapable cell becomes the new active cell, and a touch on a non-swapable or
                // missing cell clears the selection.
                if((_swapActiveCell.row == cell.row && Mathf.Abs(_swapActiveCell.col - cell.col) == 1)
                   || (_swapActiveCell.col == cell.col && Mathf.Abs(_swapActiveCell.row - cell.row) == 1)) 
                {
                    _swapPassiveCell = cell;
                }
                else
                {
                    _swapActiveCell = cell;
                }
            }
            else
            {
                _swapActiveCell = cell;
            }
        }
        else
        {
            _swapActiveCell = null;
        }
    }

    private bool CheckCellClickableInTutor(CellModel targetCell)
    {
        // Clickable in a tutorial if the tutorial allows the swapable cells next to it.
        List<CellModel> cells = Engine.Instance.GetAdjacentCells(targetCell.row, targetCell.col, 1, 0, (CellModel cell) =>cell.swapable);
        return Singleton<TutorManager>.Instance.CheckCellClickable(cells);
    }

    /// <summary>
    /// 为了展示道具不掩藏元素
    /// </summary>
    public void HideSelectAnim()
    {
        if (_selectAnim != null && _selectAnim.activeSelf)
        {
            _selectAnim.SetActive(false);
        }
        
    }

    private void OnTouchMoved(Vector2 point)
    {
        // Any movement cancels a long-press enlargement first.
        if(_enlargedElement != null) {
            _enlargedElement.transform.localScale = _enlargedElementOrigScale;
            _enlargedElement.transform.localPosition = _enlargedElementOrigPosition;
            _enlargedElementOrigScale = new Vector3(1, 1, 1);
            _enlargedElement = null;
        }
        if(!IsOperatable() || _swapActiveCell == null)
        {
            // Glove drags are only handled when normal swapping is not possible.
            if (LevelBottomBar.Current != null && LevelBottomBar.Current.ActiveProp == PropsType.Glove && HandleTouchMovedWhenUseGlove(point)) {
                return;
            }
            return;
        }
        
        if (_isShowTutor)
        {
            return;
        }

        // Dragging swaps one cell toward the pointer from the end cell, which is the passive cell
        // if set, else the active one. Vertical movement wins over horizontal: from (3, 3), a
        // pointer at row 5, col 6 targets (4, 3). The end cell itself does nothing.
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        if (!_level.currentGrid.IsActiveCell(row, col))
        {
            return;
        }
        CellModel cell;
        int endRow;
        int endCol;
        if (_swapPassiveCell != null)
        {
            endRow = _swapPassiveCell.row;
            endCol = _swapPassiveCell.col;
        }
        else
        {
            endRow = _swapActiveCell.row;
            endCol = _swapActiveCell.col;
        }
        if (Mathf.Abs(row - endRow) > 0)
        {
            row = endRow + (row > endRow ? 1 : -1);
            col = endCol;
        }
        else if (Mathf.Abs(col - endCol) > 0)
        {
            row = endRow;
            col = endCol + (col > endCol ? 1 : -1);
        }
        else
        {
            return;
        }
        cell = level.currentGrid.GetCellAt(row, col);
        if (!Singleton<TutorManager>.Instance.IsAllowMove(cell))
        {
            return;
        }
        
        if (cell != null && cell.swapable && !Current.MustUsePropWhenShowTutor)
        {
            // When a passive cell already exists it becomes the active cell and the new cell the
            // passive one, so a tap-then-drag continues from the tapped neighbour.
            if (_swapPassiveCell != null)
            {
                _swapActiveCell = _swapPassiveCell;
                _swapPassiveCell = cell;
            }
            else
            {
                _swapPassiveCell = cell;
            }

            
            DoSwap();
        }
    }

    void OnTouchEnded(Vector2 point)
    {
        if(_enlargedElement != null) {
            _enlargedElement.transform.localScale = _enlargedElementOrigScale;
            _enlargedElement.transform.localPosition = _enlargedElementOrigPosition;
            _enlargedElementOrigScale = new Vector3(1, 1, 1);
            _enlargedElement = null;
        }

        // A tap with no passive cell plays click feedback on the plank, or else on the element and
        // obstacle. This runs before the operability checks, so feedback shows even while input is
        // blocked.
        if (_swapPassiveCell == null)
        {
            int col = Mathf.FloorToInt(point.x + 0.5f);
            int row = Mathf.FloorToInt(point.y + 0.5f);
            CellModel cell = level.currentGrid.GetActiveCellAt(row, col);


            PlankModel planModel = level.currentGrid.GetPlank(row, col);
            if (planModel != null)
            {
                currGridView.GetPlank(planModel).ShowClickAnim();
            }
            else if (cell != null)
            {
                if (cell.HasElement())
                {
                    Element elementV2 = currGridView.GetElement(cell.element);
                    if (elementV2 != null)
                    {
                        elementV2.ShowClickAnim();
                        SoundManager.Instance.PlayTapOnElementSound(cell.element.type);
                    }
                }
                if (cell.HasObstacle())
                {
                    ObstacleModel obstacleModel = cell.obstacle;

                    Obstacle obstacleView = currGridView.GetObstacle(obstacleModel);
                    if (obstacleView != null) {
                        obstacleView.OnClick();
                    }
                }
            }
        }
     
        if (!IsOperatable() || _swapActiveCell == null)
        {
            return;
        }
        
        if (_isShowTutor)
        {
            return;
        }
        
        // A pending passive cell completes the swap; otherwise the selection marker moves onto the
        // active cell in the guides layer.
        if (_swapPassiveCell != null && !Current.MustUsePropWhenShowTutor)
        {
            DoSwap();
        }
        else
        {
            TransformUtil.SetPositionXY(_selectAnim.transform, _swapActiveCell.col, _swapActiveCell.row);

            if (_selectAnim.transform.parent != currGridView.GetHolder(GridHolderType.Guides))
            {
                currGridView.GetHolder(GridHolderType.Guides).AddChild(_selectAnim.transform, false);
            }
            _selectAnim.SetActive(true);
        }
    }
    
    /// <summary>
    /// 使用道具手套时，滑动屏幕的结果处理，将改变成范围内的宝石均匀的向滑动方向移动
    /// </summary>
    /// <param name="point">Position.</param>
    private bool HandleTouchMovedWhenUseGlove(Vector2 point)
    {
        // Uses the same one-step direction rule as OnTouchMoved, starting from the glove's
        // selected cell. The target must accept the glove and no border may block the pair; the
        // result is whatever UsingProps returns, else false.
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        if (!_level.currentGrid.IsActiveCell(row, col))
        {
            return false;
        }
        CellModel startCell = LevelBottomBar.Current.ActiveGlovePropCell;
        if (startCell == null)
        {
            return false;
        }

        int endRow = startCell.row;
        int endCol = startCell.col;
        if (Mathf.Abs(row - endRow) > 0)
        {
            row = endRow + (row > endRow ? 1 : -1);
            col = endCol;
        }
        else if (Mathf.Abs(col - endCol) > 0)
        {
            row = endRow;
            col = endCol + (col > endCol ? 1 : -1);
        }
        else
        {
            return false;
        }
        CellModel targetCell = level.currentGrid.GetCellAt(row, col);
        if (!Singleton<TutorManager>.Instance.IsAllowMove(targetCell))
        {
            return false;
        }
        if (targetCell != null && targetCell.CanUseProp(PropsType.Glove) && !currGridView.model.IsBorderBlock(targetCell, startCell))
        {
            return LevelBottomBar.Current.UsingProps(targetCell, row, col);
        }
        return false;
        
    }
    
    void OnLongPressed(Vector2 point)
    {
        if (!IsOperatable())
        {
            return;
        }
        
        if (_isShowTutor)
        {
            return;
        }

        // Long presses are ignored while any tutorial reference is held.
        if (_tutorReferenceCount > 0)
        {
            return;
        }
        
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        CellModel cell = level.currentGrid.GetActiveCellAt(row, col);
        if (!Singleton<TutorManager>.Instance.IsAllowMove(cell))
        {
            return;
        }
		
		if(LevelBottomBar.Current != null && LevelBottomBar.Current.UsingProps(cell, row, col))
        {
            return;
        }

        // Doubles the element's x and y scale and lowers its z by _enlargeOffZ, saving the
        // originals so the next move or release restores them.
        if (cell != null && cell.swapable)
        {
            Element elemView = GetElementView(row, col);
            if (elemView != null)
            {
                _enlargedElement = elemView;
                _enlargedElementOrigScale = elemView.transform.localScale;
                _enlargedElementOrigPosition = elemView.transform.localPosition;
                elemView.transform.localScale = new Vector3(2, 2, 1);
                elemView.transform.localPosition = new Vector3(_enlargedElementOrigPosition.x, _enlargedElementOrigPosition.y, _enlargedElementOrigPosition.z - _enlargeOffZ);
            }
        }
    }

    public void DoSwap()
    {
        // Expects both swap cells set and both holding element views.
        _swapDirection = new Vector2(_swapPassiveCell.col - _swapActiveCell.col, _swapPassiveCell.row - _swapActiveCell.row);

        Element elementViewActive = currGridView.GetElement(_swapActiveCell.element);
        Element elementViewPassive = currGridView.GetElement(_swapPassiveCell.element);

        Obstacle obstacleViewActive = currGridView.GetObstacle(_swapActiveCell.obstacle);
        Obstacle obstacleViewPassive = currGridView.GetObstacle(_swapPassiveCell.obstacle);

        // A border between the two cells stops the swap: only the bump animation plays and the
        // selection is cleared.
        if (_engine.grid.IsBorderBlock(
                _swapActiveCell.row,
                _swapActiveCell.col,
                _swapPassiveCell.row - _swapActiveCell.row,
                _swapPassiveCell.col - _swapActiveCell.col))
        {
            elementViewActive.ShowBorderBlockAnim(_swapDirection);
            if (obstacleViewActive != null)
            {
                obstacleViewActive.ShowBorderBlockAnim(_swapDirection);
            }
            ClearSwapCells();
            SoundManager.Instance.SwapFail();
            return;
        }
		
		Singleton<TutorManager>.Instance.TutoDone();
        HideSwapHintAim();
        _isSwapping = true;
        // The engine decides validity now, and OnSwapDone acts on the result once the animation
        // ends.
        _currPair = _engine.TrySwapping(_swapActiveCell, _swapPassiveCell);

        elementViewActive.ShowMoveAnim(true, _swapDirection);
        // The active piece and its obstacle move one layer up so they pass over the passive piece.
        UpView(elementViewActive.transform, 1);
        if (obstacleViewActive != null) {
            obstacleViewActive.ShowMoveAnim(true, _swapDirection);
            UpView(obstacleViewActive.transform, 1);
        }
        elementViewPassive.ShowMoveAnim(false, -_swapDirection);
        if (obstacleViewPassive != null) {
            obstacleViewPassive.ShowMoveAnim(false, -_swapDirection);
        }
        // OnSwapDone runs after GameConfig.SWAP_TIME with reverse false.
        gameObject.RunActions(new MTDelayTime(GameConfig.SWAP_TIME), new MTCallFuncO(OnSwapDone, false));
        // Effect at the midpoint of the two cells: cols 2 and 3 in row 3 give (2.5, 3) with no
        // rotation, while pairs in the same column rotate it 90 degrees.
        Vector3 tempPos = new Vector3((elementViewActive.col + elementViewPassive.col)/2f, (elementViewActive.row + elementViewPassive.row) / 2f);
        float rotation = elementViewActive.col == elementViewPassive.col ? 90 : 0;
        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/brick_change/brick_move", tempPos, 0, 0.5f, 1f, null, null, rotation);

        if (_currPair != null)
        {
            GamePlayTracker.Instance.TrackExchangeOperation(_swapActiveCell.row, _swapActiveCell.col, _swapPassiveCell.row, _swapPassiveCell.col, true);
            SoundManager.Instance.SwapAction();
        }
        else
        {
            GamePlayTracker.Instance.TrackExchangeOperation(_swapActiveCell.row, _swapActiveCell.col, _swapPassiveCell.row, _swapPassiveCell.col, false);
            SoundManager.Instance.SwapFail();
        }
    }

    void OnSwapDone(object reverse)
    {
        // The selection may have been cleared in the meantime, e.g. by a round start calling
        // ClearSwapCells; then nothing happens.
        if (_swapActiveCell == null || _swapPassiveCell == null)
        {
            return;
        }
        
        Element elementViewActive = currGridView.GetElement(_swapActiveCell.element);
        Element elementViewPassive = currGridView.GetElement(_swapPassiveCell.element);

        Obstacle obstacleViewActive = currGridView.GetObstacle(_swapActiveCell.obstacle);
        Obstacle obstacleViewPassive = currGridView.GetObstacle(_swapPassiveCell.obstacle);

        if (elementViewActive != null && elementViewPassive != null)
        {
            // View positions are traded on every call. An invalid swap reaches this twice, so the
            // pieces end where they began.
            elementViewActive.transform.SwapPositionXY(elementViewPassive.transform);
        }
        
        if (obstacleViewActive != null)
        {
            Vector3 pos = elementViewActive.transform.localPosition;
            TransformUtil.SetPositionXY(obstacleViewActive.transform, pos.x, pos.y);
        }
        
        if (obstacleViewPassive != null)
        {
            Vector3 pos = elementViewPassive.transform.localPosition;
            TransformUtil.SetPositionXY(obstacleViewPassive.transform, pos.x, pos.y);
        }

        // Second call of an invalid swap: settles the views, resets their z order, shows the hint
        // again and clears the selection.
        if ((bool)reverse)
        {
            elementViewActive.ShowStillAnim();
            if (obstacleViewActive != null)
            {
                obstacleViewActive.ShowStillAnim();
            }
            
            currGridView.ResetItemZOrder(elementViewPassive);
            elementViewPassive.ShowStillAnim();
            if (obstacleViewPassive != null)
            {
                currGridView.ResetItemZOrder(obstacleViewPassive);
                obstacleViewPassive.ShowStillAnim();
            }

            ShowSwapHintAnim();
            ClearSwapCells();

            _isSwapping = false;
        }
        else
        {
            if (_currPair != null)
            {
                elementViewActive.ShowStillAnim();
                if (obstacleViewActive != null)
                {
                    obstacleViewActive.ShowStillAnim();
                }

                if (elementViewPassive != null)
                {
                    elementViewPassive.ShowStillAnim();
                }

                if (obstacleViewPassive != null) { 
                    obstacleViewPassive.ShowStillAnim();
                }

                // Valid swap: the engine applies the pair, one move is spent and the selection
                // clears.
                _engine.DoSwapping(_currPair);
                ModelBinder.OnPropChanged(ModelPropKey.SuccessfulSwitch.ToString(), null, 0);
                _currPair = null;
                
                ClearSwapCells();

                _isSwapping = false;
                usedStep = true;
                _level.moves--;
                Engine.Instance.PlaySnowBallCountDown();
                Engine.Instance.PlayAnimalBallCountDown();
                levelLog.SwapCount++;
                if (trackAddFiveDetail) {
                    Tracker.Instance.TrackAddFiveDetail(TrackAddFiveDetailActionType.UseOneStep, _level.moves + 1, _level.moves);
                }
                // Counts the attempt once moves drop below the config value. With config 20, the
                // first swap (19) counts; with 3 ad steps (23), the fourth swap does.
                if (_level.moves < _conf.moves)
                {
                    AddLevelPlayCount();
                }
            }
            else
            {   
                // Invalid swap, first call: the pieces play back in the opposite direction, the
                // passive piece lifted, and OnSwapDone is scheduled again with reverse true.
                currGridView.ResetItemZOrder(elementViewActive);
                elementViewActive.ShowMoveAnim(false, -_swapDirection);
                if (obstacleViewActive != null)
                {
                    currGridView.ResetItemZOrder(obstacleViewActive);
                    obstacleViewActive.ShowMoveAnim(false, -_swapDirection);
                }

                elementViewPassive.ShowMoveAnim(true, _swapDirection);
                UpView(elementViewPassive.transform, 1);
                if (obstacleViewPassive != null)
                {
                    obstacleViewPassive.ShowMoveAnim(true, _swapDirection);
                    UpView(obstacleViewPassive.transform, 1);
                }

                gameObject.RunActions(new MTDelayTime(GameConfig.SWAP_TIME), new MTCallFuncO(OnSwapDone, true));

                Vector3 tempPos = new Vector3((elementViewActive.col + elementViewPassive.col) / 2.0f, (elementViewActive.row + elementViewPassive.row) / 2.0f);
                float rotation = elementViewActive.col == elementViewPassive.col ? 90 : 0;
                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/brick_change/brick_move_0", tempPos, 0, 0.5f, 1f, null, null, rotation);
            }
        }
    }
    #endregion

    #region 关卡逻辑

    #region 交换提示逻辑
    
    void StartSwapHint()
    {
        // Restarts the hint loop from scratch; no loop runs while a tutorial is active.
        StopSwapHint();
        if(TutorManager.isTutorAct()) {
            return;
        }
        _swapHintCoroutine = CheckSwapHint();
        StartCoroutine(_swapHintCoroutine);
    }

    public static void StopHint()
    {
        if(Current != null)
        {
            Current.StopSwapHint();
        }
    }

    public void StopSwapHint()
    {
        if (_swapHintCoroutine != null)
        {
            StopCoroutine(_swapHintCoroutine);
            _swapHintCoroutine = null;
        }

        HideSwapHintAim();
        _swapHintPair = null;
    }
    
    public void ShowSwapHintAnim(SwapablePair pair)
    {
        HideSwapHintAim();
        _swapHintPair = pair;
        ShowSwapHintAnim();
    }

    /// <summary>
    /// Every HINT_INTERVAL seconds, when no hint is showing and input is allowed, shows the first
    /// swapable pair in the active range. If there is none, it pulses the first bomb from
    /// GetSortedBombs instead. Bomb pulses do not set _swapHintPair, so they repeat each interval.
    /// </summary>
    IEnumerator CheckSwapHint()
    {
        while (true)
        {
            yield return new WaitForSeconds(GameConfig.HINT_INTERVAL);
            if (_swapHintPair == null && IsOperatable())
            {
                //1. 交换块交换提示
                List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(_level.currentGrid.activeRange);
                if (pairs != null && pairs.Count > 0)
                {
                    _swapHintPair = pairs[0];
                    
                    ShowSwapHintAnim();
                }
                else  // 如果没有可交换的东西，则进行点击提示
                {
                    List<CellModel> bombCells = currGridView.model.GetSortedBombs();
                    if (bombCells.Count > 0)
                    {
                        ShowBombClickHintAnim(bombCells[0]);
                    }
                }
            }
        }
    }

    void ShowSwapHintAnim()
    {
        if (_swapHintPair == null)
        {
            return;
        }
        CellModel cellA = _swapHintPair.activeCell;
        CellModel cellB = _swapHintPair.passiveCell;
                
        Element elementA = currGridView.GetElement(cellA.element);
        Element elementB = currGridView.GetElement(cellB.element);

        Obstacle obstacleA = currGridView.GetObstacle(cellA.obstacle);
        Obstacle obstacleB = currGridView.GetObstacle(cellB.obstacle);

        Vector2 swapHintDir = new Vector2(cellB.col - cellA.col, cellB.row - cellA.row);

        _swapHintElems.Clear();
        _swapHintObstacleViews.Clear();
        
        // Without match info only the passive piece is hinted. Otherwise every matched piece
        // except the passive one is hinted once, keeping the element and obstacle lists
        // index-aligned.
        if (_swapHintPair.activeMatchInfo == null)
        {
            _swapHintElems.Add(elementB);
            _swapHintObstacleViews.Add(obstacleB);
        }
        else
        {
            List<CellModel> matchCells = _swapHintPair.activeMatchInfo.matchCells;
            for (int i = 0; i < matchCells.Count; i++)
            {
                CellModel cell = matchCells[i];
                Element elem = currGridView.GetElement(cell.element);
                if (!_swapHintElems.Contains(elem) && elem != elementB)
                {
                    _swapHintElems.Add(elem);
                    _swapHintObstacleViews.Add(currGridView.GetObstacle(cell.obstacle));
                }
            }
        }

        // 特化的引导提示动画 比如： 多彩爆炸后引导玩家交换 提示动画
        if (_swapHintPair.type == SwapType.Square_Normal || _swapHintPair.type == SwapType.Striped_Normal || _swapHintPair.type == SwapType.Cross_Normal)
        {
            elementA.ShowHintAnim(Vector2.zero);
        }

        else
        {
            elementA.ShowHintAnim(swapHintDir);
            UpView(elementA.transform, 1);
            if (obstacleA != null)
            {
                obstacleA.ShowHintAnim(swapHintDir);
                UpView(obstacleA.transform, 1);
            }

            for (int i = 0; i < _swapHintElems.Count; i++)
            {
                Element elem = _swapHintElems[i];
                elem.ShowHintAnim(Vector2.zero);
                UpView(elem.transform, 1);
                Obstacle obstacle = _swapHintObstacleViews[i];
                if (obstacle != null)
                {
                    obstacle.ShowHintAnim(Vector2.zero);
                    UpView(obstacle.transform, 1);
                }
            }
        }
    }
    
    void ShowBombClickHintAnim(CellModel cell)
    {
        _swapHintElems.Clear();
        _swapHintObstacleViews.Clear();
        
        Element element = currGridView.GetElement(cell.element);
        if (element != null)
        {
            _swapHintElems.Add(element);
            element.ShowHintAnim(Vector2.zero);
            currGridView.ResetItemZOrder(element);
            UpView(element.transform, 1);
        }
    }
    
    /// <summary>
    /// Resets the active piece and every hinted piece to still animation and normal z order,
    /// walking the two parallel lists by the same index.
    /// </summary>
    void HideSwapHintAim()
    {
        if (_swapHintPair == null)
        {
            return;
        }

        CellModel cellA = _swapHintPair.activeCell;
        Element elementA = currGridView.GetElement(cellA.element);
        Obstacle obstacleA = currGridView.GetObstacle(cellA.obstacle);
        if (elementA != null)
        {
            elementA.ShowStillAnim();
            currGridView.ResetItemZOrder(elementA);
        }
        if (obstacleA != null)
        {
            obstacleA.ShowStillAnim();
            currGridView.ResetItemZOrder(obstacleA);
        }

        for (int i = 0; i < _swapHintElems.Count; i++)
        {
            Element elem = _swapHintElems[i];
            if (elem != null)
            {
                elem.ShowStillAnim();
                currGridView.ResetItemZOrder(elem);
            }

            Obstacle obstacle = _swapHintObstacleViews[i];
            if (obstacle != null)
            {
                obstacle.ShowStillAnim();
                currGridView.ResetItemZOrder(obstacle);
            }
        }
    }

    #endregion

    #region 元素变化

    /// <summary>
    /// Cheat: completes the level model, ends the engine round and runs the round-end handler,
    /// which enters jamming time.
    /// </summary>
    public void CheatShowJammingWin()
    {
        if (_level.isComplete)
        {
            return;
        }
        settingBar.OnTouchOverlay();
        _level.CheatWin();
        _engine.setCheatRoundEnd();
        OnEngineStateChange(EngineState.RoundEnded);
    }

    public void CheatLevelOverRobot()
    {
        OnEngineStateChange(EngineState.RoundEnded);
    }
    
    /// <summary>
    /// Cheat: saves the win and pays out immediately, skipping jamming time.
    /// </summary>
    public void CheatWin()
    {
        if (_level.isComplete)
        {
            return;
        }
        _level.CheatWin();
        _engine.setCheatRoundEnd();
        SaveLevelWinData();
        StartCoroutine(EndAWinningGame(0));
    }
    
    /// <summary>
    /// First round end with the level complete: sets a 0.3 s jamming deadline, enters JammingTime
    /// and saves the win at once. The next round end in JammingTime finishes through
    /// EndAWinningGame.
    /// </summary>
    void OnLevelSucceed()
    {
        jammingTimeDelay = 0.3f;
        PlayStep = LevelPlayStep.JammingTime;
        SaveLevelWinData();

        StartCoroutine(DelayShowWin());
        SoundManager.Instance.PlayJammingTimeBGM();
        settingBar.OnLevelWin();

        GameManager.Instance.GameResult = GameResult.Pass;
        GamePlayTracker.Instance.UploadGamePlayTrack(GameResult.Pass);
        GamePlayTracker.Instance.SaveGamePlayTrackToFile(GameResult.Pass);
    }

    IEnumerator DelayShowWin()
    {
        // Waits until the jammingTimeDelay deadline, e.g. deadline 12.0 at time 11.4 waits 0.6 s,
        // or 0 s if it already passed. The deadline is read once, so later pushes do not extend
        // this wait.
        levelLog.moveStepLevelBeforeJammingTime = _level.moves;

        float delayTime = 0;
        float timeStamp = Time.time;
        if (timeStamp < jammingTimeDelay)
        {
            delayTime = jammingTimeDelay - timeStamp;
        }
        yield return new WaitForSeconds(delayTime);
        
        StopGuideActions();
        PopupPanelManager.Current.ShowCongratulationTip();
        SoundManager.Instance.YouDidIt();
    }

    public void OnHideCongratulationTip()
    {
        StartCoroutine(Engine.Instance.ShowGrandFinalBoom());
    }

    PropertyViewDelayInfo<int> _starDelayInfo;
    public PropertyViewDelayInfo<int> StartDelayInfo {
        get {
            return _starDelayInfo;
        }
    }

    PropertyViewDelayInfo<int> _goldDelayInfo;
    public PropertyViewDelayInfo<int> GoldDelayInfo {
        get {
            return _goldDelayInfo;
        }
    }
    
    PropertyViewDelayInfo<int> _chirstmasGoldDelayInfo;

    
    /// <summary>
    /// level会在 ActivityManager.GetInstance().OnLevelComplete(currentLevel);曾经来回切换关卡，要读取之前的状态
    /// </summary>
    public void SaveLevelWinData()
    {
        // Cleared first so delay infos from an earlier call are not reused.
        _starDelayInfo = null;
        _goldDelayInfo = null;
        _chirstmasGoldDelayInfo = null;
        GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>().OnPassLevel();
        GameManager.Instance.User.GetDataModel<LevelBgModel>().OnLevelWin();
        if (GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.LevelReward);
        }
        LevelStatus status = GameManager.Instance.CurrLevelStatus;
        // IsPass is checked before it is set, so the pass event is logged only for the first pass.
        if (!status.IsPass)
        {
            LogEventHelper.Instance.PassLevel(status.Level);
        }
        status.IsPass = true;
        if (GameManager.Instance.CurrLevelStatus.type == LevelGroupType.Main)
        {
            // Main levels register the star with an unbounded view delay and keep it in
            // _starDelayInfo for readers of StartDelayInfo.
            _starDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, 1, true);
            GameManager.Instance.User.StarInfo.AddStar(1, TrackGotSource.PassLevel);
        }
        else if(GameManager.Instance.CurrLevelStatus.type == LevelGroupType.Bonus)
        {
            BonusDataManager.Instance.PassBonusLevel(GameManager.Instance.CurrLevelStatus.Level);
        }
        GameServerHelper.Instance.GetFunctionStatus();
        diffCtrler.OnLevelWin();
        
        ActivityManager.Instance.OnLevelWin(status);
        EventManager.ExecuteEvent(EVENT_LEVEL_WIN, status);

        if (GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            GameManager.Instance.User.videoAdsModel.failCountLastMainLevel = 0;
            GameManager.Instance.User.videoAdsModel.watchCountCurLevel = 0;
        }
        GameManager.Instance.SaveData();
    }

    IEnumerator EndAWinningGame(float delay)
    {
        // Coins, success log, completion events and saving all happen before the delay; only the
        // reward panel and the music wait for it.
        _goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, LevelTopBar.Current.CoinReward, true);
        GameManager.Instance.User.AddCash(LevelTopBar.Current.CoinReward, TrackGotSource.LevelReward);
        EventManager.ExecuteEvent(LEVEL_WIN_GOT_COIN, LevelTopBar.Current.CoinReward);
        levelLog.piggySaveMoneyCoins = LevelTopBar.Current.CoinReward;
        levelLog.CachePiggyStage();
        LevelSuccOrFail(LevelLogResult.Succ);
        EventManager.ExecuteEvent(EVENT_LEVEL_COMPELETE);
        
        ActivityManager.Instance.OnLevelComplete(GameManager.Instance.CurrLevelStatus);
        LevelSkipBar.Instance.OnJammingTimeFinish();
        GameManager.Instance.SaveData();

        yield return new WaitForSeconds(delay);
        RewardPanelController.current.Excute(RewardPanelController.ExcuteStatues.WaitingBeforeAll);
        SoundManager.Instance.PlayLevelWinBGM();
    }

    void OnEngineStateChange(EngineState state)
    {
        // Round start: hints stop, the selection clears and generators are set up; the second
        // argument is false only during the Start step.
        if (_engine.isRoundRunning)
        {
            StopGuideActions();
            ClearSwapCells();
            _level.SetupGenerators(_engine.round.isSwapDoneThisRound, PlayStep != LevelPlayStep.Start);
        } 
        else if (_engine.isRoundEnded)
        {
            // Round end: a complete level either enters jamming time or, if already there,
            // finishes the win, or restarts or stops the robot.
            elemMoveSpeedController.Reset();
            if (_level.isComplete)
            {   // 全部都消除了，关卡进行庆祝，将所有动画都播放完后再展示通关的面板
                AddLevelPlayCount();
                if (PlayStep == LevelPlayStep.JammingTime)
                {
                    if (LevelRobot.IsSimulating())
                    {
                        if (LevelRobot.Instance.HasNextLevel())
                        {
                            LevelRobot.Instance.SimRestartLv();
                        }
                        else
                        {
                            LevelRobot.Instance.Stop();
                            StartCoroutine(EndAWinningGame(0));
                        }
                    }
                    else
                    {
                        StartCoroutine(EndAWinningGame(0));
                    }


                }
                else
                {
                    OnLevelSucceed();
                }
            }
            else
            {   // 当前关卡没有全部消除
                // Both flags hold the negation: true means no swap exists, or nothing on the board
                // can be triggered.
                bool checkSwappable = !_engine.CheckSwappable();
                bool checkTriggerable = !_level.currentGrid.HasAnyTriggerableElement();
                
                if (checkSwappable && checkTriggerable)
                {

                    bool shuffled = DoShuffle();
                    if (shuffled)
                    {
                        // After a successful shuffle checkSwappable is forced false, so the block
                        // below still runs the game-over and tutorial checks in this round end.
                        checkSwappable = false;
                    }
                    else
                    {
                        if (LevelRobot.IsSimulating())
                        {
                            LevelRobot.Instance.AutoReplayCurLevel();
                            return;
                        }
                        LevelEndWithFailure();

                        // When shuffling fails both flags stay true, so the block below is
                        // skipped.
                        AddLevelPlayCount();
                        EndLevelThenShowStartBox();
                    }
                }

                // 如果可交换或可触发
                if (!(checkSwappable && checkTriggerable))
                {
                    // 如果符合了游戏失败的条件：如没有步数了。
                    if (MeetGameOverCondition())
                    {
                        if (!LevelRobot.IsSimulating())
                        {
                            OnLevelFail(); 
                        }
                    }
                    else 
                    {
                        inTutor = Singleton<TutorManager>.Instance.CheckActive(1, 0.0f, _level.id, _level.costMoves, _tutorCheckFirstTime);
                        bool hasNextTutorial = Singleton<TutorManager>.Instance.CheckHasNextTutorial(1, _level.id);
                        _tutorCheckFirstTime = false;
                        if(!inTutor && !hasNextTutorial) {
                            // The || chain stops at the first step that returns true, so at most
                            // one of soft guide, start props, buffered bombs or cake pieces runs
                            // per round end. Hints start only when none acted.
                            if (!(ElementSoftGuideManager.Instance.CheckSoftTutorial(level) || UseStartProps() || AddElementFromBufferToBoard() || AddBakeEventCakeToBoard()))
                            {
                                StartGuideActions();
                            }
                        }
                    }
                    
                    // Runs once per round end that leaves a playable board.
                    s_diffCtrler.UpdateDiffControlRound();
                }
            }
        }
    }
    
    bool _tutorCheckFirstTime = true;
    
    bool MeetGameOverCondition()
    {
        // Out of moves, or any failure reason set through LevelFailState.
        if (_level.moves <= 0)
        {
            return true;
        }
        return _levelFailed != LevelFailReason.None;
    }

    /// <summary>
    /// Finalises the log, sends level end and detail tracking, plus jelly tracking on success, and
    /// drops the offline copy of the log.
    /// </summary>
    public void LevelSuccOrFail(LevelLogResult result)
    {
        UpdateLevelLogInfo(result);
        Tracker.Instance.TrackLevelEnd(levelLog);
        Tracker.Instance.TrackLevelDetail(levelLog);
        if (result == LevelLogResult.Succ)
        {
            Tracker.Instance.TrackLevelJellyEliminate(levelLog);   
        }
        GameManager.Instance.User.OfflinelevelLog = null;
    }

    /// <summary>
    /// Tries a normal shuffle; if nothing moves, it retries once with curtain-covered cells
    /// included and resets the type to Normal if that fails too. Recursion is at most two calls
    /// deep. Success leaves a running ShuffleCmd whose completion reopens input.
    /// </summary>
    public bool DoShuffle()
    {
        List<CellModel> lstCell = _engine.Shuffle();
        if (lstCell != null && lstCell.Count > 0)
        {
            _shuffleCmd = new ShuffleCmd(lstCell);
            _shuffleCmd.DoneEvent += OnShuffleFinished;
            _shuffleCmd.Start();

            levelLog.shuffleCount++;
            Engine.Instance.round.shuffleType = ShuffleType.Normal;

            return true;
        }
        
        if (Engine.Instance.round.shuffleType == ShuffleType.Normal)
        {
            Engine.Instance.round.shuffleType = ShuffleType.ContainCellsUnderCurtains;
            return DoShuffle();
        }
        else
        {
            Engine.Instance.round.shuffleType = ShuffleType.Normal;
        }
        return false;
    }
    
    public void OnShuffleFinished(BaseCommand cmd)
    {
        // Clearing the command reopens isMoveAble; marking the engine unstable makes it check the
        // shuffled board.
        _shuffleCmd = null;
        if (GamePlayTracker.Instance == null)
        {
            MTDebug.LogError("OnShuffleFinished:GamePlayTracker.Instance is null");
        }

        if (_engine == null)
        {
            MTDebug.LogError("OnShuffleFinished:_engine is null");
        }
        Engine.Instance.isStable = false;
    }

    #endregion

    /// <summary>
    /// 生成
    /// </summary>
    /// <returns>The comb anim.</returns>
    /// <param name="animName">Animation name.</param>
    public float ShowCombAnim(string animName)
    {
        if (_comboAnim == null)
        {
            return 0;
        }
        // Centres the combo effect on the viewport, then pushes the jamming deadline by the effect
        // length. It returns that length, the value assigned, not the stored deadline.
        TransformUtil.SetPositionXY(_comboAnim.transform, this.gridCamera.viewport.centerX, this.gridCamera.viewport.centerY);
        return this.jammingTimeDelay = this._comboAnim.ShowEffect(animName);
    }

    //判断延时到一定值，屏蔽back btn.
    //由于back btn是独立的未识别渲染组建件且满足层级规则，必须通过返回面板上的控件进行控制接触
    //1.start box click动画快要结束时；
    //2.当前面板的start box后
    //但是如果，点击start box 后，展示boost，再次点击boost留下的start box，按钮就会失效
    //因此不能重置为True
    public void BlockBackBtn(float delay = 0.5f)
    {
        // Closes the input gate; DelayDone reopens it after delay seconds.
        _isDelayDone = false;
        StartCoroutine(DelayDone(delay));
    }

    IEnumerator DelayDone(float delay)
    {
        yield return new WaitForSeconds(delay);
        _isDelayDone = true;
    }

    #endregion

    /// <summary>
    /// 按C挥手后开始计算游戏关卡的时间
    /// </summary>
    void Update()
    {
        _timeCount += Time.deltaTime;
    }

	public bool CanQuitLevel() {
		// Quitting needs the user's LevelStatus level to be 5 or more.
		return GameManager.Instance.User.LevelStatus.Level >= 5;
	}
	
	/// <summary>
	/// 判断玩家当前是否可以退出关卡
	/// 
	/// </summary>
	/// <returns><c>true</c>, if quit level was checked, <c>false</c> otherwise.</returns>
	public bool CheckQuitLevel()
	{
		return _isDelayDone && IsOperatable() && CanQuitLevel();
	}
	
    /**
     * Add level play count when swap once again.
     **/
	private void AddLevelPlayCount()
	{
		// Called after the first move below the config count, on completion, and on failure when
		// no shuffle is possible. The flag keeps it to one increment per controller.
		if(!_isPlayCountAdded) {
			var status = GameManager.Instance.CurrLevelStatus;
			status.PlayCount++;
			_isPlayCountAdded = true;
		}
	}

    public bool IsPlayCountAdded {
        get {
            return _isPlayCountAdded;
        }
    }

    private void OnLevelFail()
    {
        // Writes the field directly to end play, counts the failure, and shows the +5 box 0.5 s
        // later.
        levelLog.adsStepUsedLevelStartGot = levelLog.adsGetStepLevelStart;
        _levelPlayStep = LevelPlayStep.Ended;
        levelLog.failedCount++;
        StartCoroutine(ShowAddFiveBoxWithDelay());
    }
    
    IEnumerator ShowAddFiveBoxWithDelay()
    {
        float delay = 0.5f;
        yield return new WaitForSeconds(delay);
        PopupPanelManager.Current.ShowAdd5Box(true);
    }

    /// <summary>
    /// 选择了普通关+5步
    /// 1.关卡的步数
    /// 2.关卡的状态
    /// </summary>
    /// <param name="addMovesData">Add moves data.</param>
    public void OnConfirmAddFive(AddMovesData addMovesData)
    {
        levelLog.addFiveStep ++;
        // Adds the bought moves and clears the failure. The step stays Ended until
        // OnAddFiveLevelHide switches back to Playing.
        _level.moves += addMovesData.AddMove;
        _levelFailed = LevelFailReason.None;
        trackAddFiveDetail = true;
        Tracker.Instance.TrackAddFiveDetail(TrackAddFiveDetailActionType.Buy, _level.moves - addMovesData.AddMove, _level.moves);
    }

    /// <summary>
    /// 选择了时间到了+5步
    /// </summary>
    /// <param name="step">Step</param>
    public void OnConfirmAddStep(int step)
    {
        _level.moves += step;
        _levelFailed = LevelFailReason.None;
        // Resumes at once and lets clocks count up by the same number of steps; hints start only
        // on a stable board.
        PlayStep = LevelPlayStep.Playing;
        _engine.TryTriggerClockCountUp(step);
        if (_engine.isStable)
        {
            StartGuideActions();
        }
    }
    
    /// <summary>
    /// 在付费+5界面关闭的时候调用
    /// </summary>
    public void OnAddFiveLevelHide(AddMovesData addData)
    {
        // Continues when moves remain, no failure is set and data was given: resumes, counts
        // clocks up, buffers the bonus bombs and places them. Otherwise the level ends in failure,
        // and a clock time-out first plays the clock animation and delays the failed box by 1 s.
        if (_level.moves > 0 && _levelFailed == LevelFailReason.None && addData != null)
        {
            PlayStep = LevelPlayStep.Playing;
            _engine.TryTriggerClockCountUp(addData.AddMove);
            GiveAddFiveAwards(addData.AddBoosters);
            AddElementFromBufferToBoard();
            if (_engine.isStable) {
                StartGuideActions();
            }
        }
        else
        {
            LevelEndWithFailure();
            
            float delayTime = 0f;
            if (_levelFailed == LevelFailReason.ClockTimeUp)
            {
                PlayClockTimeOverAnim();
                delayTime = 1f;
            }
            StartCoroutine(ShowFailedBox(delayTime));
        }
    }
    
    private void LevelEndWithFailure()
    {
        // Records the failure for tracking and difficulty and logs it, then shows an interstitial
        // ad on main or bonus levels.
        GameServerHelper.Instance.GetFunctionStatus();
        if (GameManager.Instance == null) {
            return;
        }
        GameManager.Instance.GameResult = GameResult.Fail;
        GamePlayTracker.Instance.UploadGamePlayTrack(GameResult.Fail);
        GamePlayTracker.Instance.SaveGamePlayTrackToFile(GameResult.Fail);
        LogEventHelper.Instance.LevelEndWithFailure();
        diffCtrler.OnLevelFailed();

        LevelSuccOrFail(LevelLogResult.Failed);
        
        //add video
        if (GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            HopVideoAds.instance.ShowInterstitial(AdsPosition.LevelFailed);    
        }
    }

    void GiveAddFiveAwards(SystemAwardItem[] boosters)
    {
        // Start props become bombs in the buffer, num times each. Stripe gives a horizontal and a
        // vertical bomb per unit, so num 2 buffers four bombs. Spoon, broom and glove props go to
        // the inventory instead, and other items buffer nothing.
        for (int j = 0; j < boosters.Length; j++)
        {
            BombType first = BombType.None;
            BombType second = BombType.None;
            SystemAwardItem item = boosters[j];
            if (item.type == SysteItemType.StartProp)
            {
                StartPropType type = (StartPropType)item.subType;
                if (type == StartPropType.Stripe)
                {
                    first = BombType.Horizontal;
                    second = BombType.Vertical;
                }
                else if (type == StartPropType.Square)
                {
                    first = BombType.Cross;
                }
                else if (type == StartPropType.ColorBomb)
                {
                    first = BombType.Color;
                }
            }
            else if (item.type == SysteItemType.Prop)
            {
                PropsType tempPropType = (PropsType)item.subType;
                if (tempPropType == PropsType.Spoon  || tempPropType == PropsType.Broom || tempPropType == PropsType.Glove)
                {
                    GameManager.Instance.User.GetAward(item, TrackGotSource.AddMoves);
                }
            }
            for (int k = 0; k < item.num; k++)
            {
                if (first != 0)
                {
                    AddElementToBuffer(ElementModel.CreateBomb(first));
                }
                   
                if (second != 0)
                {
                    AddElementToBuffer(ElementModel.CreateBomb(second));
                }
            }
        }
    }

    void PlayClockTimeOverAnim()
    {
        // Only clocks whose countdown subType is 0 or below play the time-over animation.
        CellModel[] cells = _engine.GetActiveCells(_level.currentGrid, ElementType.Clock, ElementColor.None, false, int.MaxValue);
        for (int i = 0; i < cells.Length; i++)
        {
            ElementModel elementModel = cells[i].element;
            if (elementModel.subType > 0)
            {
                continue;
            }
            Element elementView = currGridView.GetElement(elementModel);
            elementView.ShowClockElimAnim("Over_over");
        }
    }

    /// <summary>
    /// 显示闹钟动画，延迟后显示失败框
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowFailedBox(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        int failedCount = GameManager.Instance.CurrLevelStatus.PlayCount;
        int showMorePropBuyNum = 4;
        // On main or bonus levels with energy left, every fourth play count offers the prop shop
        // first: PlayCount 4 or 8 triggers it, 5 does not.
        if(GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel() && failedCount % showMorePropBuyNum == 0 && GameManager.Instance.User.EnergyStatus.Energy > 0)
        {
            TriggerMorePropBuy();
        }
        else
        {
            EndLevelThenShowStartBox();
        }
    }

    void EndLevelThenShowStartBox()
    {
        // On beach or Halloween levels where the activity gives awards and its energy is used up,
        // the player returns to the map instead of the start box.
        if(GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            BeachActivityController controller = Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent);
            if (controller != null && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.BranchLevelEvent, GameManager.Instance.CurrLevelStatus))
            {
                int energy = controller.GetCurEnergy(false);
                if (energy <= 0)
                {
                    SoundManager.Instance.PlayLevelFailBGM();
                    GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
                    return;
                }
            }
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            HalloweenActivityController controller = Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);
            if (controller != null && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, GameManager.Instance.CurrLevelStatus))
            {
                int energy = controller.GetCurEnergy(false);
                if (energy <= 0)
                {
                    SoundManager.Instance.PlayLevelFailBGM();
                    GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
                    return;
                }
            }
        }
        SoundManager.Instance.PlayLevelFailBGM();
        PopupPanelManager.Current.ShowStartBox(GameManager.Instance.currLevel, PopupPanelWayType.Normal, ShowStartBoxReason.fromCurrentFailedLevel);
    }
    
    /// <summary>
    /// 只在主线关卡中生效 
    /// </summary>
    void TriggerMorePropBuy()
    {
        // Shop type 1 or 2 with equal chance: type 1 offers a random start prop, type 2 the spoon.
        int propShopType = UnityEngine.Random.value < 0.5f ? 1 : 2;
        int awardId = 0;
        if (propShopType == 1)
        {
            StartPropType[] types = new StartPropType[] { StartPropType.ColorBomb, StartPropType.Square, StartPropType.Stripe };
            awardId = (int)types[UnityEngine.Random.Range(0, types.Length)];
        }
        else if (propShopType == 2)
        {
            awardId = (int)PropsType.Spoon;
        }

        PropBuyInfo buyInfo = new PropBuyInfo(awardId, propShopType);
        PopupPanelManager.Current.ShowMorePropBuyBox(buyInfo, PopupPanelWayType.Normal);
    }

    public void OnMorePropBuyBoxHide()
    {
        // The start box follows once the prop shop closes.
        EndLevelThenShowStartBox();
    }

    #region 作弊

    public void CheatRestart()
    {
        // Cheat: records a failure and goes straight to the start box.
        LevelEndWithFailure();
        EndLevelThenShowStartBox();
    }
    #endregion

    #region 气泡发射台

    /// <summary>
    /// Hides every nozzle view on the current grid while the camera moves.
    /// </summary>
    public void HideAllNozzles()
    {
        List<OutBubbleNozzleModel> outbubbleNozzles = level.currentGrid.outBubbleNozzles;
        if(outbubbleNozzles == null || outbubbleNozzles.Count == 0) {
            return;
        }
        
        foreach (OutBubbleNozzleModel outNozzleModel in outbubbleNozzles) {
            OutBubbleNozzle outNozzleView = currGridView.GetOutBubbleNozzle(outNozzleModel);
            if (outNozzleView != null) {
                outNozzleView.gameObject.SetActive(false);
            }
        }
    }

    private void ShowActiveNozzles()
    {
        List<OutBubbleNozzleModel> outbubbleNozzles = level.currentGrid.outBubbleNozzles;
        if(outbubbleNozzles == null || outbubbleNozzles.Count == 0) {
            return;
        }
        
        foreach (OutBubbleNozzleModel outNozzleModel in outbubbleNozzles) {
            OutBubbleNozzle outNozzleView = currGridView.GetOutBubbleNozzle(outNozzleModel);
            if (outNozzleView == null) {
                continue;
            }
            // A nozzle shows only when its target cell lies in the active range; the rest stay
            // hidden from the move-start call.
            if (level.currentGrid.IsActiveCell(outNozzleModel.targetPos.row, outNozzleModel.targetPos.col)) {
                outNozzleView.gameObject.SetActive(true);
            }
        }
    }
    
    #endregion

    /// <summary>
    /// 展示关卡开始阶段
    /// </summary>
    public void OnLevelPreviewMoveOut()
    {
        StartOpenningEffect();
    }

    /// <summary>
    /// The fairy leaves and the curtains open at once; the targets appear at 0.9 s and the moves
    /// panel at 1 s.
    /// </summary>
    void StartOpenningEffect()
    {
        ShowFairyLeftEffect();

        StartCoroutine(PullCurtain());
        StartCoroutine(ShowLevelTargetIcons());
        StartCoroutine(ShowMovesPanel());

    }

    IEnumerator PullCurtain()
    {
        Transform curtains = bgHolder.Find("CurtainView");
        if (curtains != null)
        {
            for (int i = 0; i < curtains.childCount; i++)
            {
                // Every child of the curtain holder is expected to carry a SkeletonAnimation.
                Spine.Unity.SkeletonAnimation skeletonAnim = curtains.GetChild(i).GetComponent<Spine.Unity.SkeletonAnimation>();
                skeletonAnim.state.SetAnimation(0, "open", false);
            }
        }
        
        yield return null;
    }
    
    IEnumerator ShowLevelTargetIcons()
    {
        float openDelay = 0.9f;
        yield return new WaitForSeconds(openDelay);
        LevelTopBar.Current.GetTargetObj().SetActive(true);
        int requireCount = 3;
        for (int i = 0; i < requireCount; i++)
        {
            GameObject requireView = LevelTopBar.Current.GetRequireObj(i);
            if (!requireView.activeSelf)
                continue;
            // Each visible slot pops from scale 0 to 1.2 in 0.2 s, to 0.9 in 0.1 s, then to 1 in
            // 0.1 s, 0.4 s in all.
            requireView.transform.localScale = new Vector3(0, 0, 1);
            requireView.RunActions(new MTScaleTo(0.2f, 1.2f, 1.2f, 1), new MTScaleTo(0.1f, 0.9f, 0.9f, 1), new MTScaleTo(0.1f, Vector3.one));
        }
    }

    IEnumerator ShowMovesPanel()
    {
        float openDelay = 1f;
        yield return new WaitForSeconds(openDelay);
        GameObject movesPanel = LevelTopBar.Current.GetMovesPanel();
        if (movesPanel)
        {
            movesPanel.SetActive(true);
        }
    }

    IEnumerator ShowFairyEnterEffect()
    {
        float delay = 0.1f;
        yield return new WaitForSeconds(delay);
        Transform fairyEnter = bgHolder.Find("fairyEnter");
        if (fairyEnter != null)
        {
            fairyEnter.gameObject.SetActive(true);
            Spine.Unity.SkeletonAnimation skeletonAnimation = fairyEnter.GetComponent<Spine.Unity.SkeletonAnimation>();
            skeletonAnimation.state.SetAnimation(0, "enter1", false);

            Spine.Unity.SkeletonRenderer spine_skeletonRenderer = fairyEnter.GetComponentInChildren<Spine.Unity.SkeletonRenderer>();
            if (spine_skeletonRenderer != null)
            {
                Renderer renderer = spine_skeletonRenderer.gameObject.GetComponentInChildren<Renderer>();
                if (renderer != null)
                {
                    // The fairy renders on the AboveGrid sorting layer so the board does not cover
                    // it.
                    renderer.sortingLayerName = "AboveGrid";
                }
            }
        }
    }

    void ShowFairyLeftEffect()
    {
        Transform fairyEnter = bgHolder.Find("fairyEnter");
        if (fairyEnter != null)
        {
            Spine.Unity.SkeletonAnimation skeletonAnimation = fairyEnter.GetComponent<Spine.Unity.SkeletonAnimation>();
            skeletonAnimation.state.SetAnimation(0, "enter2", false);
            // The fairy object is destroyed 2 s after its exit animation starts.
            fairyEnter.gameObject.RunActions(new MTDelayTime(2f), new MTDestroy());
        }
    }
    
    #region 三类型
    public bool TargetCompeleteCurrentScreen()
    {
        // Checks the range the current grid view's model marks as active.
        return TargetCompeleteInRange(currGridView.model.activeRange);
    }

    public bool TargetCompeleteInRange(GridRange range)
    {
        bool hasMusicNote = _modeInfo.HasType(LevelModeType.ExitMusicNote);
        bool hasEnvelope = _modeInfo.HasType(LevelModeType.FindEnvelope);
        bool hasJam = _modeInfo.HasType(LevelModeType.SprawlJam);
        bool hasTreasure = _modeInfo.HasType(LevelModeType.FindTreasure);

        // False when the level has none of the four checked modes.
        if (!hasMusicNote && !hasEnvelope && !hasJam && !hasTreasure)
        {
            return false;
        }

        GridModel gridModel = currGridView.model;
        int minRow = range.minRow;
        int maxRow = range.maxRow;
        int minCol = range.minCol;
        int maxCol = range.maxCol;
        // Every cell in the range must pass each enabled check: no music note left, no uncollected
        // envelope with an addition on it, jam present on every cell, and no waffle of subtype 1.
        // The first failing cell returns false.
        for (int i = minRow; i <= maxRow; i++) {
            for (int j = minCol; j <= maxCol; j++) {
                CellModel cellModel = gridModel.GetCellAt(i, j);
                if (cellModel == null) {
                    continue;
                }
                if (hasMusicNote && cellModel.HasElement() && cellModel.element.type == ElementType.MusicNote) {
                    return false;
                }

                if (hasEnvelope && cellModel.HasCollection() && !cellModel.collectionModel.isCollected && cellModel.HasAddition()) {
                    return false;
                }

                if (hasJam && !cellModel.hasJam) {
                    return false;
                }

                if (hasTreasure && cellModel.HasElement() && cellModel.element.type == ElementType.Waffle && cellModel.element.subType == 1) {
                    return false;
                }
            }
        }
        return true;
    }


    #endregion
    
    #region 三个提示
    public void StartGuideActions()
    {
        // Starts the swap hint loop and the idle effect loop together; StopGuideActions stops
        // both.
        StartSwapHint();
        StartIdleHint();
    }

    public void StopGuideActions()
    {
        StopSwapHint();
        StopIdleHint();
    }
    
    #region 元素闲置提示
    public void StartIdleHint()
    {
        // Restarts the idle loop from scratch; no loop runs while a tutorial is active.
        StopIdleHint();
        if(TutorManager.isTutorAct() == true) {
            return;
        }

        StartFullyIdleHint();
    }
    

    void StartFullyIdleHint()
    {
        _fullyIdle = CheckAndMakeIdleHint();
        StartCoroutine(_fullyIdle);
    }
    
    IEnumerator CheckAndMakeIdleHint()
    {
        // Collects cotton candy cells once at start. Every 3 s, with 30% chance, it plays an idle
        // effect on the next cell in turn if that cell still holds free cotton candy, then
        // advances the index, wrapping to 0. A null cell list ends the coroutine at once.
        float waitInterval = 3f;
        CellModel[] cells = Engine.Instance.GetActiveCells(level.currentGrid, VerifyFullyIdle);
        if (cells != null)
        {
            int index = 0;
            while (true)
            {
                yield return new WaitForSeconds(waitInterval);
                if (UnityEngine.Random.Range(0, 100) < 30)
                {
                    CellModel tmpCell = cells[index];
                    if (tmpCell.HasElement() && tmpCell.element.isCottonCandy && !tmpCell.HasDeadLock)
                    {
                        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/CottonCandy/CottonCandy_still", new Vector2(tmpCell.col, tmpCell.row), 0f, 1.6f, 1f, null, null, 12345);
                    }
                    
                    if (++index >= cells.Length)
                    {
                        index = 0;
                    }
                }
            }
        }
    }

    bool VerifyFullyIdle(CellModel cell)
    {
        // Accepts available cells holding cotton candy.
        if (cell.available && cell.HasElement() && cell.element.isCottonCandy)
        {
            return true;
        }
        return false;
    }
    #endregion


    public void StopIdleHint()
    {
        StopFullyIdleHint();
    }

    void StopFullyIdleHint()
    {
        if (_fullyIdle != null)
        {
            StopCoroutine(_fullyIdle);
            _fullyIdle = null;
        }
    }

    /// <summary>
    /// Handle of the running idle loop, kept so StopFullyIdleHint can stop exactly that coroutine.
    /// </summary>
    private IEnumerator _fullyIdle;

    #endregion

    #region  关卡log信息

    /// <summary>
    /// 更新关卡的log
    /// </summary>
    public void UpdateLevelLogInfo(LevelLogResult result)
    {
        // Outside the level scene nothing is updated.
        if(!GameManager.Instance.isLevelScene()) return;
        
        if (GameManager.Instance.User != null && GameManager.Instance.CurrLevelStatus != null) {
            long playTime = GameManager.Instance.CurrSceneTimeCount - _levelPlayTimeCount;
            GameManager.Instance.CurrLevelStatus.PlayTime += playTime;

            _levelPlayTimeCount = GameManager.Instance.CurrSceneTimeCount;
        }

        if(levelLog == null)
        {
            return;
        }

        // Each target is written as type.done.required, joined by ';', and completed targets
        // repeat the required count. An element target of type 1 with 3 of 10 and a complete
        // target of type 2 needing 5 give "1.3.10;2.5.5" once the trailing ';' is cut.
        string targetListString = string.Empty;
        List<TargetModel> targetModels = _level.targets;
        for(int i = 0; i < targetModels.Count; i++)
        {
            TargetModel targetModel = targetModels[i];
            if(!targetModel.isComplete)
            {
                targetListString += string.Format("{0}.{1}.{2};", (int)targetModel.type, targetModel.numElim, targetModel.numReq);
            }
            else
            {
                targetListString += string.Format("{0}.{1}.{2};", (int)targetModel.type, targetModel.numReq, targetModel.numReq);
            }
        }

        if (targetListString.Length > 0)
        {
            targetListString = targetListString.Substring(0, targetListString.Length - 1);
        }
        levelLog.targetInfo = targetListString;
        levelLog.result = result;
        levelLog.challengeCount = GameManager.Instance.CurrLevelStatus.PlayCount;
        levelLog.coinObtained = LevelTopBar.Current.CoinReward;
        levelLog.timePassed = GameManager.Instance.CurrSceneTimeCount;
        levelLog.moveStepLeft = _level.moves;
        
        levelLog.UpdateObstacleInformation();
    }

    public void OnMoveChanged(object value)
    {
        // Mirrors the moves count into the log on every moves change bound in Awake.
        if (levelLog != null)
        {
            levelLog.currMoves = _level.moves;
            levelLog.UpdateAdsStepUsedLevelStartGot();
        }
    }
    #endregion

    #region 调整速度

    public void UpdateElementMoveSpeedInfo(int unstableTimes)
    {
        // Speeds up falls after repeated unstable cycles: above 3 cycles, or 2 in jamming time,
        // each extra cycle adds 0.1, capped at 1.3, or 1.5 in jamming time. Four cycles in play
        // give 1.1, six give 1.3.
        int afterBanTimes = 3;
        float maxSpeed = 1.3f;
        if (_levelPlayStep == LevelPlayStep.JammingTime)
        {
            afterBanTimes = 2;
            maxSpeed = 1.5f;
        }
        if (unstableTimes > afterBanTimes)
        {
            float speed = 1f + 0.1f * (unstableTimes - afterBanTimes);
            speed = Mathf.Min(speed, maxSpeed);
            elemMoveSpeedController.UpdateSpeed(speed);

            // In jamming time the first cycle past the threshold also switches on the common
            // generator.
            if (unstableTimes - afterBanTimes == 1 && _levelPlayStep == LevelPlayStep.JammingTime)
            {
                LevelController.Current.level.ItemGeneratorManager.EnableCommonGenerator();
            }
        }
    }

    #endregion

    #region 退出游戏

    public void ComfirmQuitGame()
    {
        // Quitting counts as a failure for difficulty and tracking.
        GameServerHelper.Instance.GetFunctionStatus();
        GameManager.Instance.GameResult = GameResult.Quit;
        GamePlayTracker.Instance.UploadGamePlayTrack(GameResult.Quit);
        GamePlayTracker.Instance.SaveGamePlayTrackToFile(GameResult.Quit);
        LogEventHelper.Instance.LevelQuit();
        diffCtrler.OnLevelFailed();
        
        LevelSuccOrFail(LevelLogResult.QuitLevel);
 
        //直接跳入地图，面板无法处理，因为顺序为先弹出PopUpPanel，然后destory player
        BeachActivityController beachController = Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent);
        HalloweenActivityController halloweenController = Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);
        // On beach or Halloween levels where the activity gives awards, the player returns to the
        // map when the activity is not running, its controller is missing, or its energy is 1 or
        // less. Otherwise the start box offers a retry.
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.BranchLevelEvent, GameManager.Instance.CurrLevelStatus))
        {
            if (Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.BranchLevelEvent) != ActivityPeriod.Started || beachController == null || beachController.GetCurEnergy(true) <= 1)
            {
                GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
                return;
            }
        }
        else if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, GameManager.Instance.CurrLevelStatus))
        {
            if (Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Halloween_Event_A) != ActivityPeriod.Started || halloweenController == null || halloweenController.GetCurEnergy(true) <= 1)
            {
                GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
                return;
            }
        }
        PopupPanelManager.Current.ShowStartBox(GameManager.Instance.currLevel, PopupPanelWayType.Normal, ShowStartBoxReason.fromCurrentFailedLevel);
    }

    public void ComfirmQuitGameWithoutMove()
    {
        // Refunds the energy and takes back the failure count Awake added for main or bonus
        // levels.
        if (GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.LeaveLevelWithNoMoves);
            GameManager.Instance.User.videoAdsModel.failCountLastMainLevel--;
        }
        this.LevelSuccOrFail(LevelLogResult.QuitLevelWithoutSwap);
        ActivityManager.Instance.OnLevelLeaveWithoutMove(GameManager.Instance.CurrLevelStatus);
        GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
    }

    public void UserChoseQuitLevel()
    {
        // Activity confirm panels take priority. A level with no move or prop used can be left for
        // free; otherwise the normal quit confirm shows.
        LevelController level = LevelController.Current;
        if (level.CanLeaveWithoutMove())
        {
            if (LevelController.current.activityManager.TryShowQuitConfirm(LevelQuitSource.QuitWithoutMove))
            {
                return;
            }
            
            level.ComfirmQuitGameWithoutMove();
        }
        else
        {
            if (LevelController.current.activityManager.TryShowQuitConfirm(LevelQuitSource.QuitWithMoveNotShowNormalQuitConfirm))
            {
                return;
            }
            PopupPanelManager.Current.ShowQuitConfirmBox();
        }
    }

    private bool CanLeaveWithoutMove()
    {
        // usedStep is set by the first committed swap; any use of spoon, broom or glove also rules
        // out a free exit.
        return usedStep == false 
            && !levelLog.HasUsedCertainProp(PropsType.Spoon)
            && !levelLog.HasUsedCertainProp(PropsType.Broom)
            && !levelLog.HasUsedCertainProp(PropsType.Glove);
    }

    #endregion

    #region 小火车汽车活动
    /// <summary>
    /// Effect prefab path built once from the user's car id and reused afterwards.
    /// </summary>
    private string _racingEffectPath;

    public void OnCollectElementForCarEvent(ElementModel element, float delayTime = 0)
    {
        if (element == null)
        {
            return;
        }
        // Every jelly elimination with a live view is counted by color, whether or not the car
        // activity is on.
        Element elementView = Current.currGridView.GetElement(element);
        if (elementView != null && element.IsJellyOrMarkedJelly)
        {
            levelLog.AddJellyElimCount(element.color);
        }
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.ToyCarEvent, GameManager.Instance.CurrLevelStatus))
        {
            // With the toy car activity giving awards, red jelly or cake pieces are counted and
            // get the car effect.
            if (elementView != null && (elementView.element.IsJellyOrMarkedJelly || elementView.element.type == ElementType.BakeEventElement))
            {
                if (elementView.element.color == ElementColor.Red)
                {
                    levelLog.AddRedElementElimCount();
                    if (string.IsNullOrEmpty(_racingEffectPath))
                    {
                        ToyCarRacingActivityController controller = Singleton<ActivityManager>.Instance.GetController<ToyCarRacingActivityController>(ActivityType.ToyCarEvent);
                        if (controller != null)
                        {
                            if (controller.GetUserModel() != null)
                            {
                                _racingEffectPath = string.Format(
                                    "Assets/Art/AbResources/Activity/DailyEventToyCar/LevelGridEffects/actinity_Car_brick{0}.prefab",
                                    (controller.GetUserModel() as ToyCarRacingActivityUserModel).carId);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(_racingEffectPath))
                    {
                        EffectController.Current.ShowCollectJellyEffectForToyCarActivity(elementView, _racingEffectPath, delayTime);
                    }

                }
            }
        }
    }
    #endregion
    #region 灵感过关模式

    public void OnCollectEleForInspiration(ElementModel element, float delayTime = 0)
    {
        if (element == null)
        {
            return;
        }
        Element elementView = Current.currGridView.GetElement(element);
        
        // Inspiration pieces are counted, and the effect plays only when a view exists.
        if (element != null && element.hasInspiration)
        {
            levelLog.GotOneInInspiration();
            if (elementView != null)
            {
                //创建灵感特效
                Vector3 tempPos = new Vector3(elementView.transform.localPosition.x, elementView.transform.localPosition.y, elementView.transform.localPosition.z);
                EffectController.Current.ShowEffectAndDestroy( 
                    "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/common/LevelGridInspiration.prefab",
                    tempPos, 0,
                    1.4f, 1f, null, null, 12345);
            }
        }
    }

    #endregion

    #region 吐汁机活动

    /// <summary>
    /// 吐汁机活动
    /// </summary>
    /// <param name="element"></param>
    /// <param name="delayTime"></param>
    public void OnCollectElementForJuicer(ElementModel element, float delayTime = 0)
    {
        if (element == null)
        {
            return;
        }
        // Only red, yellow or green jelly eliminations with a live view show the juicer effect,
        // and only while the juicer activity gives awards.
        if (!Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.JuicerEvent, GameManager.Instance.CurrLevelStatus))
        {
            return;
        }
        Element elementView = Current.currGridView.GetElement(element);
        if (elementView == null)
        {
            return;
        }
        if (!elementView.element.IsJellyOrMarkedJelly)
        {
            return;
        }
        if (elementView.element.color != ElementColor.Red && elementView.element.color != ElementColor.Yellow && elementView.element.color != ElementColor.Green)
        {
            return;
        }
        EffectController.Current.ShowCollectJellyEffectForJuicerActivity(elementView, "Assets/Art/AbResources/Activity/JuicerEvent/LevelEffects/JuicerLevel_Effect.prefab", delayTime);
    }

    #endregion

    #region Cheat Function

    /// <summary>
    /// In cheat builds only. With the flag on, the first call creates the coordinate overlay at the
    /// grid root and later calls toggle it. With the flag off, any overlay is hidden. The static
    /// flag persists across levels, so Awake restores the overlay in each new level.
    /// </summary>
    private void RefreshCheatCoord() {
        if (!GameManager.Instance.IsCheat) {
            return;
        }

        var coordItem = FindObjectOfType<CheatItemCoord>();
        if (_showCheatCoord) {
            if (coordItem == null) {
                coordItem = AssetUtility.InstantiatePrefab("Popup/CheatShowCoord").GetComponent<CheatItemCoord>();
                var gridTrans = FindObjectOfType<Grid>().transform.root;
                coordItem.transform.position = new Vector3(gridTrans.position.x, gridTrans.position.y, -20f);
                GridModel gridModel = currGridView.model;
                coordItem.Init(gridTrans.localScale.x, gridTrans.localScale.y, gridModel.rowSpan, gridModel.colSpan);
            } else {
                coordItem.gameObject.SetActive(!coordItem.gameObject.activeSelf);
            }
        } else if (coordItem != null) {
            coordItem.gameObject.SetActive(false);
        }
    }

    public void CheatChangeCoord() {
        // Flips the static flag and applies it at once.
        _showCheatCoord = !_showCheatCoord;
        this.RefreshCheatCoord();
    }
    #endregion
}
