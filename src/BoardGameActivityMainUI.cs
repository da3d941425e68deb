/*
 * Runs the board game activity popup. It builds a ring of board cells from config, moves the
 * player piece by dice rolls and steps through a small state machine whose current step is kept in
 * UserModel.Step. A roll picks a number and plays the dice Spine, and when its "1_1" animation
 * completes a coroutine walks the piece cell by cell. Award, random and roll paths here finish
 * through AutoRool, which resets the step to None and arms a countdown that Update turns into the
 * next TryRool. Because the step lives in the user model, OnShowEffectDone resumes an unfinished
 * Award, Move, Rool or RandomAnim step when the panel opens again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using System;
using Spine.Unity;
using UnityEngine.UI;
using QuabeRex.Utils;
using Facebook.Unity;

public class BoardGameActivityMainUI : PopupPanel
{
    [Tooltip("LeftBottom根节点")]
    [SerializeField]
    Transform _LeftBottomRoot;

    [Tooltip("LeftUp根节点")]
    [SerializeField]
    Transform _LeftUpRoot;

    [Tooltip("RightBottom根节点")]
    [SerializeField]
    Transform _RightBottomRoot;

    [Tooltip("RightUp根节点")]
    [SerializeField]
    Transform _RightUpRoot;

    BoardGameActivityCellBase[] _cells;

    /// <summary>
    /// Layout distances used by AddCellToHolder: a corner occupies the first slot of a side, and
    /// each following side slot is twice SIDE_HALF_WIDTH wide.
    /// </summary>
    const float CORNER_HALF_WIDTH = 78.4f;
    const float SIDE_HALF_WIDTH = 66f;

    [Tooltip("滚轴动画")]
    [SerializeField]
    ScrollAnimMask _scrollAnimMask;

    [Tooltip("UI元素根节点")]
    [SerializeField]
    GameObject _UIRoot;

    /// <summary>
    /// _UIIsActive is the visibility the UI root should have. _playUIAnim marks that this
    /// visibility changed and still has to be played by Update.
    /// </summary>
    bool _UIIsActive = false;
    bool _playUIAnim = false;

    [Tooltip("活动倒计时")]
    [SerializeField]
    Text _timeLabel;

    [Tooltip("棋子")]
    [SerializeField]
    BoardGameActivityCheer _cheer;

    [Tooltip("Jack金币Spine")]
    [SerializeField]
    SkeletonGraphic _jackCoinSpine;

    [Tooltip("Jack金币文本")]
    [SerializeField]
    UITextLanguage _jackCoinText;

    [Tooltip("添加Jack金币文本")]
    [SerializeField]
    Text _addJackCoinText;
    /// <summary>
    /// Spine level shown for the current jackpot, kept so AddJackCoin can tell whether a gain
    /// crosses into a new level.
    /// </summary>
    int _jackCoinLevel;

    [Tooltip("骰子Spine")]
    [SerializeField]
    SkeletonGraphic _roolSpine;

    /// <summary>
    /// Holders for runs of grouped award cells, which are animated in and out together with the
    /// panel.
    /// </summary>
    List<BoardGameActivityCellGroupAwardHolder> _shardCellHolders = new List<BoardGameActivityCellGroupAwardHolder>();

    /// <summary>
    /// Seconds until the next automatic roll. Any negative value means none is pending, and IsIdel
    /// requires that.
    /// </summary>
    float _autoRollTimeLeft = -1f;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
    /// </summary>
    public static BoardGameActivityMainUI Current { get; private set; }

    public BoardGameActivityController Controller { get; private set; }
    public BoardGameActivityUserModel UserModel { get; private set; }
    public bool IsAutoShow { get; private set; }

    /// <summary>
    /// The setter writes the step into the user model and recomputes the UI visibility, so every
    /// step change can schedule a show or hide of the UI root.
    /// </summary>
    public BoardGameActivtyStep CurrBoardGameActivtyStep
    {
        get
        {
            return UserModel.Step;
        }
        private set
        {
            UserModel.Step = value;
            UpdateUI();
        }
    }

    /// <summary>
    /// True only when the panel is not animating, no step is running, no automatic roll is pending
    /// and this panel's overlay info is the latest one on UIBoxOverlay. TryRool, CanEscape and the
    /// auto-close in Update all wait for this.
    /// </summary>
    public bool IsIdel
    {
        get
        {
            return !IsShowingOrHiding()
                && CurrBoardGameActivtyStep == BoardGameActivtyStep.None
                && _autoRollTimeLeft < 0
                && UIBoxOverlay.Current.LastUIBoxOverlayInfo == _uiBoxOverlayInfo;
        }
    }

    /// <summary>
    /// Once set, Update closes the panel on the first frame it is idle, and clears the flag.
    /// </summary>
    public bool MarkAutoClose { get; private set; }

    public void ShowIntroUI()
    {
        PopupPanelManager.Current.ShowBoardGameActivityIntroUI();
    }

    /// <summary>
    /// FinishRool runs first and resets the step to None, so a later show does not resume a
    /// half-finished step. Game data is saved before the panel is hidden.
    /// </summary>
    public void ClosePanel()
    {
        FinishRool();

        QuabeRex.Singleton<GameManager>.Instance.SaveData();
        PopupPanelManager.Current.HideBoardGameActivityMainUI(this);

        Tracker.Instance.TrackBoardGameBoardgamePanel((int)BoardGameActivityPanelAction.Close, IsAutoShow, Controller.UnitId());
    }

    public void OnPlayClick()
    {
        QuabeRex.Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromGameBoardActivity);

        Tracker.Instance.TrackBoardGameBoardgamePanel((int)BoardGameActivityPanelAction.Start, IsAutoShow, Controller.UnitId());
    }

    /// <summary>
    /// Only sets a flag for the board game activity. The actual close is deferred to Update so it
    /// never interrupts a running step.
    /// </summary>
    void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.BoardGame)
        {
            MarkAutoClose = true;
        }
    }

    /// <summary>
    /// A refusal from the base is passed on unchanged. Otherwise true is returned in every case,
    /// but the panel is closed only when it is idle.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        if (IsIdel)
        {
            ClosePanel();
        }

        return true;
    }

    /// <summary>
    /// Always DIY, because the show and hide effects are driven by the scroll mask in
    /// OnShowEffectStart and OnHideEffectStart.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.DIY;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // The show data must be a bool that says whether the panel was opened automatically. An
        // automatically opened panel also marks itself to close again once it is idle.
        IsAutoShow = (bool)_popupPanelAnimInfo.data;
        MarkAutoClose = MarkAutoClose || IsAutoShow;

        Tracker.Instance.TrackBoardGameBoardgamePanel((int)BoardGameActivityPanelAction.Show, IsAutoShow, Controller.UnitId());

        // The mask calls OnShowAnimUpdate while it runs and OnShowEffectDone at the end. Cells
        // must exist before InitCheer, which places the piece on one of them.
        _scrollAnimMask.OpenAnim(OnShowAnimUpdate, OnShowEffectDone);
        InitCells();
        InitJackCoin();
        InitRool();
        InitCheer();

        _UIRoot.SetActive(false);
        _cheer.ShowAnim();

        foreach (var sCell in _shardCellHolders)
        {
            sCell.ShowAnim();
        }
    }

    /// <summary>
    /// Fires once near the end of the opening scroll. On the tick that crosses the point 0.2s
    /// before the end, the previous time count was still outside that window and the current one is
    /// inside it. Example: TimeLength 1.0, LastTimeCount 0.75 and TimeCount 0.85 give 0.25 &gt; 0.2
    /// and 0.15 &lt; 0.2, so the UI is shown. This happens only with no step pending and HasRoll
    /// false.
    /// </summary>
    void OnShowAnimUpdate()
    {
        if (_scrollAnimMask.TimeLength - _scrollAnimMask.LastTimeCount > 0.2f
            && _scrollAnimMask.TimeLength - _scrollAnimMask.TimeCount < 0.2f
            && UserModel.Step == BoardGameActivtyStep.None
            && !UserModel.HasRoll)
        {
            PlayUIAnim(true);
        }
    }

    /// <summary>
    /// Resumes whichever step was stored. On the very first open the start cell's arrival is
    /// triggered once and InitAward is set, and any other case schedules an automatic roll.
    /// </summary>
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        if (UserModel.Step == BoardGameActivtyStep.Award)
        {
            PlayAwardAnim();
        }
        else if (UserModel.Step == BoardGameActivtyStep.Move)
        {
            PlayCheerMoveAnim(false);
        }
        else if (UserModel.Step == BoardGameActivtyStep.Rool)
        {
            PlayRoolAnim();
        }
        else if (UserModel.Step == BoardGameActivtyStep.RandomAnim)
        {
            PlayRandomAnim();
        }
        else if (!UserModel.InitAward)
        {
            _cells[0].OnArrived(true);
            UserModel.InitAward = true;
        }
        else
        {
            AutoRool();
        }
    }

    /// <summary>
    /// Mirrors the show effect: the mask closes and calls OnHideEffectDone at the end, while the
    /// piece, the UI root and the grouped cells animate out.
    /// </summary>
    protected override void OnHideEffectStart()
    {
        _scrollAnimMask.CloseAnim(null, OnHideEffectDone);
        _cheer.HideAnim();

        PlayUIAnim(false);

        foreach (var sCell in _shardCellHolders)
        {
            sCell.HideAnim();
        }

        base.OnHideEffectStart();
    }

    /// <summary>
    /// Controller and UserModel are fetched before base.Awake and before any handler is registered,
    /// because IsIdel, Update and the handlers all dereference them. The close flag starts from the
    /// model's isClosed.
    /// </summary>
    protected override void Awake()
    {
        Current = this;

        Controller = (BoardGameActivityController)QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.BoardGame);
        UserModel = (BoardGameActivityUserModel)Controller.GetUserModel();
        MarkAutoClose = UserModel.isClosed;

        base.Awake();

        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateUI);
        EventManager.RegisterEvent(BoardGameActivityUserModel.ADD_ROLL, TryRool);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    /// <summary>
    /// Stopping coroutines can interrupt MoveCheer. The piece index in the model stays at its
    /// starting value then, because MoveCheer writes it only on arrival.
    /// </summary>
    protected override void OnDestroy()
    {
        StopAllCoroutines();
        Current = null;

        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateUI);
        EventManager.UnregisterEvent(BoardGameActivityUserModel.ADD_ROLL, TryRool);
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

        base.OnDestroy();
    }

    /// <summary>
    /// Each frame this refreshes the countdown label, advances the automatic-roll timer, applies a
    /// pending auto-close and plays a pending UI show or hide, in that order.
    /// </summary>
    void Update()
    {
        if (UserModel == null)
        {
            return;
        }

        UpdateTimeLabel();

        if (_autoRollTimeLeft > 0)
        {
            _autoRollTimeLeft -= Time.deltaTime;
            // The timer is reset to -1 before TryRool so that IsIdel can be true. If the panel is
            // still busy, TryRool does nothing and this roll is dropped.
            if (_autoRollTimeLeft <= 0)
            {
                _autoRollTimeLeft = -1f;
                TryRool();

                UpdateUI();
            }
        }

        if (MarkAutoClose && IsIdel)
        {
            MarkAutoClose = false;
            ClosePanel();
        }

        // A pending UI animation waits until no automatic roll is armed and the panel is not
        // animating.
        if (_playUIAnim && _autoRollTimeLeft < 0 && !IsShowingOrHiding())
        {
            PlayUIAnim(_UIIsActive);
        }
    }

    /// <summary>
    /// Walks the grid in index order. Runs of consecutive GroupAward cells are collected and turned
    /// into one holder, which is built when the next non-GroupAward cell appears. The side of the
    /// first cell in a run is used for the whole run. A run that reaches the last index is
    /// flushed after the loop.
    /// </summary>
    public void InitCells()
    {
        var config = BoardGameActivityConfig.Current;
        _cells = new BoardGameActivityCellBase[config.GridCount];

        var shareCellConfigs = new List<BoardGameActivityGridConfig>();
        var shareCellSideType = BoardGameActivitySideType.LeftBottom;
        for (int i = 0; i < _cells.Length; i++)
        {
            var cellConfig = config.GetGridConfig(i);

            var canCreateCell = true;
            if (shareCellConfigs.Count > 0)
            {
                if (cellConfig.CellType == BoardGameActivtyCellType.GroupAward)
                {
                    canCreateCell = false;

                    shareCellConfigs.Add(cellConfig);
                }
                else
                {
                    // Flushing a run does not clear canCreateCell, so the current non-group cell
                    // is still created in the block below.
                    CreateCellGroupAwardHolder(shareCellSideType, shareCellConfigs);
                }
            }

            if (canCreateCell)
            {
                // Side number is the integer quotient. Example: with GridSideCount 7, index 9
                // gives side value 1 and index 14 gives side value 2.
                var sideType = (BoardGameActivitySideType)(i / config.GridSideCount);

                if (cellConfig.CellType == BoardGameActivtyCellType.GroupAward)
                {
                    shareCellSideType = sideType;

                    shareCellConfigs.Add(cellConfig);
                }
                else
                {
                    CreateCell(cellConfig, sideType);
                }
            }
        }

        if (shareCellConfigs.Count > 0)
        {
            CreateCellGroupAwardHolder(shareCellSideType, shareCellConfigs);
        }
    }

    /// <summary>
    /// Copies the world position of the cell. A null transform or an out-of-range index only logs
    /// an error.
    /// </summary>
    public void SetTransformToCellPos(int index, Transform transform)
    {
        if (transform == null || index < 0 || index > _cells.Length - 1)
        {
            MTDebug.LogError("[BoardGameActivityMainUI]GetCellPos: index = " + index + ", cells.Length = " + _cells.Length + ", transform = " + transform);
            return;
        }

        transform.position = _cells[index].transform.position;
    }

    /// <summary>
    /// Returns null, after logging an error, for an out-of-range index.
    /// </summary>
    public BoardGameActivityCellBase GetCell(int index)
    {
        if (index < 0 || index > _cells.Length - 1)
        {
            MTDebug.LogError("[BoardGameActivityMainUI]GetCell: index = " + index + ", cells.Length = " + _cells.Length);
            return null;
        }

        return _cells[index];
    }

    /// <summary>
    /// Parents a cell or holder under the corner root of its side and lays it out along the line
    /// from that root toward the next corner root. Left sides insert as first sibling and right
    /// sides as last sibling, which sets their draw order. count is the number of slots the object
    /// spans.
    /// </summary>
    void AddCellToHolder(Transform tf, BoardGameActivitySideType sideType, int index, int count)
    {
        var sideCount = BoardGameActivityConfig.Current.GridSideCount;
        var indexInSide = index - (int)sideType * sideCount;
        var direction = Vector3.one;

        if (sideType == BoardGameActivitySideType.LeftBottom)
        {
            direction = _LeftUpRoot.localPosition - _LeftBottomRoot.localPosition;

            tf.SetParent(_LeftBottomRoot);
            tf.SetAsFirstSibling();
        }
        else if (sideType == BoardGameActivitySideType.LeftUp)
        {
            direction = _RightUpRoot.localPosition - _LeftUpRoot.localPosition;

            tf.SetParent(_LeftUpRoot);
            tf.SetAsFirstSibling();
        }
        else if (sideType == BoardGameActivitySideType.RightUp)
        {
            direction = _RightBottomRoot.localPosition - _RightUpRoot.localPosition;

            tf.SetParent(_RightUpRoot);
            tf.SetAsLastSibling();
        }
        else if (sideType == BoardGameActivitySideType.RightBottom)
        {
            direction = _LeftBottomRoot.localPosition - _RightBottomRoot.localPosition;

            tf.SetParent(_RightBottomRoot);
            tf.SetAsLastSibling();
        }

        tf.localEulerAngles = Vector3.zero;
        tf.localScale = Vector3.one;

        // The first index of a side is the corner and sits on the root itself.
        if (indexInSide == 0)
        {
            tf.localPosition = Vector3.zero;
        }
        else
        {
            direction = direction / direction.magnitude;
            // Puts the object at the middle of its slots. Example: indexInSide 1 with count 1
            // gives 78.4 + 1*66 = 144.4. A group starting at indexInSide 1 with count 3 gives 78.4
            // + 3*66 = 276.4, which is the centre of slots 1 to 3 (144.4, 276.4, 408.4).
            tf.localPosition = direction * (CORNER_HALF_WIDTH + (indexInSide * 2 + count - 2) * SIDE_HALF_WIDTH);
        }
    }

    /// <summary>
    /// A cell is a corner when its index is a multiple of GridSideCount. The prefab name combines
    /// cell type, side and Corner or Side, and NormalAward cells also add the award type or prop
    /// subtype, as in "NormalAward_{side}_Side_Prop_{subType}".
    /// </summary>
    void CreateCell(BoardGameActivityGridConfig config, BoardGameActivitySideType sideType)
    {
        bool isCorner = config.Index % BoardGameActivityConfig.Current.GridSideCount == 0;
        var cType = isCorner ? "Corner" : "Side";

        BoardGameActivityCellBase cell;
        var name = string.Empty;
        if (config.CellType == BoardGameActivtyCellType.NormalAward)
        {
            if (config.Award.type == SysteItemType.StartProp)
            {
                name = string.Format("NormalAward_{0}_{1}_StartProp_{2}", sideType, cType, config.Award.subType);
            }
            else if (config.Award.type == SysteItemType.Prop)
            {
                name = string.Format("NormalAward_{0}_{1}_Prop_{2}", sideType, cType, config.Award.subType);
            }
            else
            {
                name = string.Format("NormalAward_{0}_{1}_{2}", sideType, cType, config.Award.type);
            }
        }
        else
        {
            name = string.Format("{0}_{1}_{2}", config.CellType, sideType, cType);
        }

        var obj = AssetUtility.InstantiatePrefab(string.Format("Assets/Art/AbResources/Activity/BoardGame/Board/{0}.prefab", name), true, true, true);
        cell = obj.GetComponent<BoardGameActivityCellBase>();

        cell.Init(config, sideType, isCorner);
        _cells[config.Index] = cell;

        AddCellToHolder(obj.transform, sideType, config.Index, 1);
    }

    /// <summary>
    /// The prefab is chosen by side and run length, the holder receives the shared _cells array,
    /// and its position is centred on the run starting at the first config's index. Clearing the
    /// list afterwards lets InitCells start the next run with the same instance.
    /// </summary>
    void CreateCellGroupAwardHolder(BoardGameActivitySideType sideType, List<BoardGameActivityGridConfig> shareCellConfigs)
    { 
        BoardGameActivityCellGroupAwardHolder cell;
        var obj = AssetUtility.InstantiatePrefab(string.Format("Assets/Art/AbResources/Activity/BoardGame/Board/{0}.prefab", string.Format("GroupAward_{0}_{1}", sideType.ToString(), shareCellConfigs.Count)), true, true, true);
        cell = obj.GetComponent<BoardGameActivityCellGroupAwardHolder>();
        cell.Init(sideType, shareCellConfigs, _cells);

        AddCellToHolder(obj.transform, sideType, shareCellConfigs[0].Index, shareCellConfigs.Count);

        shareCellConfigs.Clear();

        _shardCellHolders.Add(cell);
    }

    /// <summary>
    /// Returns without change when no overlay exists. The pending flag is toggled rather than set,
    /// so two opposite changes before the next Update cancel out. Example: hide then show in one
    /// frame leaves _playUIAnim false and plays nothing.
    /// </summary>
    void UpdateUI()
    {
        var lastActive = _UIIsActive;

        if (UIBoxOverlay.Current == null)
        {
            return;
        }

        _UIIsActive = CurrBoardGameActivtyStep == BoardGameActivtyStep.None
            && UIBoxOverlay.Current.LastUIBoxOverlayInfo == _uiBoxOverlayInfo;

        if (_UIIsActive != lastActive)
        {
            _playUIAnim = !_playUIAnim;
        }
    }

    /// <summary>
    /// Reactivates the root that OnShowEffectStart hid, clears the pending flag and plays show or
    /// hide on every UIElementEffect below it.
    /// </summary>
    public void PlayUIAnim(bool show)
    {
        _UIRoot.SetActive(true);

        _playUIAnim = false;
        var effetList = _UIRoot.GetComponentsInChildren<UIElementEffect>();
        foreach (var effect in effetList)
        {
            if (show)
            {
                effect.ShowAnim();
            }
            else
            {
                effect.HideAnim();
            }
        }
    }

    void UpdateTimeLabel()
    {
        if (_timeLabel != null)
        {
            _timeLabel.text = UserInfo.FormatUnlimitedTime((int)UserModel.timeLeftForDisplay);
        }
    }

    /// <summary>
    /// Needs _cells built first, because it snaps the piece onto the stored index.
    /// </summary>
    void InitCheer()
    {
        var userInfo = Singleton<GameManager>.Instance.User;
        _cheer.Init(userInfo.fbId, userInfo.avataId);

        SetTransformToCellPos(UserModel.CurrIndex, _cheer.transform);
    }

    /// <summary>
    /// The route event is tracked before the new roll number is stored.
    /// </summary>
    void SetRoolNum(int roolNum, bool randomRool, string source)
    {
        Tracker.Instance.TrackBoardGameBoardRoute(UserModel.Policy, randomRool, source, UserModel.GetActiveRollCount(), UserModel.JackCoin, Controller.UnitId());

        UserModel.RoolNum = roolNum;
    }

    /// <summary>
    /// A roll below 1 leaves nothing to move, so an automatic roll is scheduled instead. Fresh
    /// rolls pass true, which adds the destination cell's pool to the jackpot and waits 0.7s.
    /// Resuming on show passes false, so the pool is not added twice.
    /// </summary>
    void PlayCheerMoveAnim(bool addJackCoin)
    {
        if (UserModel.RoolNum < 1)
        {
            AutoRool();
            return;
        }

        float delayTime = -1f;
        if (addJackCoin)
        {
            delayTime = 0.7f;

            GotArrivedJackCoin();
        }

        CurrBoardGameActivtyStep = BoardGameActivtyStep.Move;
        StartCoroutine(MoveCheer(delayTime));
    }

    /// <summary>
    /// Marks the destination and then steps one cell at a time, wrapping with the modulo. Example:
    /// GridCount 28, CurrIndex 26 and RoolNum 4 give target 2, passing 27, 0 and 1. Passed cells
    /// get OnArrived(false). The last cell gets OnArrived(true) after the finish animation, and
    /// only then is the index saved to the model.
    /// </summary>
    IEnumerator MoveCheer(float delayTime)
    {
        int currIndex = UserModel.CurrIndex;
        int moveStep = UserModel.RoolNum;

        int targetIndex = (currIndex + moveStep) % BoardGameActivityConfig.Current.GridCount;
        _cells[targetIndex].OnBeTarget();

        if (delayTime > 0)
        {
            yield return new WaitForSeconds(delayTime);
        }

        while (moveStep > 0)
        {
            moveStep -= 1;
            var isArrived = moveStep == 0;

            int nextIndex = (currIndex + 1) % BoardGameActivityConfig.Current.GridCount;

            var cell = _cells[currIndex];
            var nextCell = _cells[nextIndex];

            // Move returns the duration of its animation, and the wait below uses it before the
            // piece snaps onto the next cell.
            var moveTimeLength = _cheer.Move(cell.SideType, nextCell.SideType);
            currIndex = nextIndex;

            yield return new WaitForSeconds(moveTimeLength);

            SetTransformToCellPos(currIndex, _cheer.transform);

            if (isArrived)
            {
                yield return new WaitForSeconds(_cheer.MoveFinished());
                UserModel.CurrIndex = currIndex;

                nextCell.OnArrived(true);
            }
            else
            {
                nextCell.OnArrived(false);
            }
        }
    }

    /// <summary>
    /// The setter keeps the model and the jackpot label in step.
    /// </summary>
    public int JackCoin
    {
        get
        {
            return UserModel.JackCoin;
        }
        set
        {
            UserModel.JackCoin = value;
            _jackCoinText.arg = value.ToString();
        }
    }

    /// <summary>
    /// A zero default mix makes Spine switch animations without blending. Reassigning JackCoin
    /// refreshes the label from the model.
    /// </summary>
    void InitJackCoin()
    {
        _jackCoinLevel = BoardGameActivityConfig.Current.GetJackCoinSpineLevel(JackCoin);
        _jackCoinSpine.AnimationState.Data.defaultMix = 0f;
        SpineUtil.PlayAnim(_jackCoinSpine, string.Format("still_{0}", _jackCoinLevel));

        JackCoin = UserModel.JackCoin;
        _addJackCoinText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the same destination formula as MoveCheer while the model still holds the starting
    /// index, so it has to run before the move starts, as PlayCheerMoveAnim does.
    /// </summary>
    void GotArrivedJackCoin()
    {
        int currIndex = (UserModel.CurrIndex + UserModel.RoolNum) % BoardGameActivityConfig.Current.GridCount;
        AddJackCoin(_cells[currIndex].ArrivedAddPool());
    }

    /// <summary>
    /// For a gain, the strike animation name depends on whether the Spine level changes. Example:
    /// coin 5 at level 2 gives "strike5_2", while a level change from 2 to 3 gives "strike5_2_3",
    /// and the still loop of the new level is queued after it. A zero or negative change only
    /// switches to the still loop.
    /// </summary>
    void AddJackCoin(int coin)
    {
        var lastLevel = _jackCoinLevel;
        JackCoin += coin;

        _jackCoinLevel = BoardGameActivityConfig.Current.GetJackCoinSpineLevel(JackCoin);
        if (coin > 0)
        {
            _addJackCoinText.gameObject.SetActive(true);
            _addJackCoinText.text = string.Format("+{0}", coin);

            var animator = _addJackCoinText.gameObject.GetComponent<Animator>();
            animator.Play("AndText_5_10");

            if (_jackCoinLevel == lastLevel)
            {
                SpineUtil.PlayAnim(_jackCoinSpine, string.Format("strike{0}_{1}", coin, _jackCoinLevel));
                SpineUtil.AddAnim(_jackCoinSpine, string.Format("still_{0}", _jackCoinLevel));
            }
            else
            {
                SpineUtil.PlayAnim(_jackCoinSpine, string.Format("strike{0}_{1}_{2}", coin, lastLevel, _jackCoinLevel));
                SpineUtil.AddAnim(_jackCoinSpine, string.Format("still_{0}", _jackCoinLevel));
            }
        }
        else
        {
            SpineUtil.PlayAnim(_jackCoinSpine, string.Format("still_{0}", _jackCoinLevel));
        }
    }

    /// <summary>
    /// Pays the whole jackpot as one diamond award, then subtracts it all, leaving the jackpot at
    /// zero.
    /// </summary>
    public void GotJackCoin()
    {
        GotAward(new SystemAwardItem(SysteItemType.Diamond, 0, JackCoin), BoardGameActivityAwardSource.JackPot);

        AddJackCoin(-JackCoin);
    }

    /// <summary>
    /// The award and the Award step are stored before the animation, so a panel reopened at this
    /// point replays it through OnShowEffectDone.
    /// </summary>
    public void GotAward(SystemAwardItem award, BoardGameActivityAwardSource source)
    {
        award.trackSource = TrackGotSource.BoardGameActivity;

        UserModel.AwardItem = award;
        CurrBoardGameActivtyStep = BoardGameActivtyStep.Award;
        Tracker.Instance.TrackBoardGameGotBoardRewards(UserModel.Policy, UserModel.GetActiveRollCount(), source, award, Controller.UnitId());

        PlayAwardAnim();
    }

    /// <summary>
    /// FinishRool clears the award and the step as soon as the collect view is shown, so reopening
    /// will not grant it again. Progress then waits for the view's close event.
    /// </summary>
    void PlayAwardAnim()
    {
        if (UserModel.AwardItem == null)
        {
            AutoRool();
        }
        else
        {
            var sItems = new List<SystemAwardItem>(1);
            sItems.Add(UserModel.AwardItem);

            PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(sItems, RewardBoxSourceType.BoardGameActivity, 
                null, string.Empty, true, string.Empty, string.Empty, "Assets/Art/AbResources/Activity/BoardGame/BoardGameActivitySystemAwardItemView.prefab", true));

            FinishRool();

            EventManager.RegisterEvent<RewardBoxSourceType>("COLLECT_AWARDS_VIEW_CLOSED", OnAwardAnimFinish);
        }
    }

    /// <summary>
    /// Close events from other award sources are ignored. The handler unregisters itself and then
    /// schedules the next roll after 1.5s.
    /// </summary>
    void OnAwardAnimFinish(RewardBoxSourceType type)
    {
        if (type != RewardBoxSourceType.BoardGameActivity)
        {
            return;
        }

        EventManager.UnregisterEvent<RewardBoxSourceType>("COLLECT_AWARDS_VIEW_CLOSED", OnAwardAnimFinish);
        AutoRool(1.5f);
    }

    /// <summary>
    /// Picks a random-cell result. A policy forced for this roll count takes precedence, otherwise
    /// a weighted result is drawn, and cheat settings override both. A result with a cutscene is
    /// resolved through the model. An AddMove result stores its move count as the roll, so the move
    /// runs after the random view closes.
    /// </summary>
    public void Random()
    {
        var config = BoardGameActivityConfig.Current;
        var rollCount = UserModel.GetRollCount();
        var forceConfig = config.GetForceConfigPolicy(UserModel.Policy, rollCount);
        var randomRool = true;
        if (forceConfig != null)
        {
            randomRool = false;
            UserModel.RandomGridConfig = config.GetRandomGridResult(forceConfig.RandomId);
            if (UserModel.RandomGridConfig != null && UserModel.RandomGridConfig.Cutscene > 0)
            {
                UserModel.RandomGridConfig = UserModel.GetCutsceneRandomGridConfig(UserModel.RandomGridConfig);
            }
        }

        if (CheatPanel.gameBoardRoolNum != 0)
        {
            randomRool = false;
        }

        // Also covers a forced policy whose result lookup returned null.
        if (UserModel.RandomGridConfig == null)
        {
            UserModel.RandomGridConfig = BoardGameActivityConfig.Current.GetRandomGridResult();
            if (UserModel.RandomGridConfig.Cutscene > 0)
            {
                UserModel.RandomGridConfig = UserModel.GetCutsceneRandomGridConfig(null);
            }
        }

        if (!string.IsNullOrEmpty(CheatPanel.gameBoardRandomRes))
        {
            UserModel.RandomGridConfig = config.GetRandomGridResult(CheatPanel.gameBoardRandomRes);
        }

        CurrBoardGameActivtyStep = BoardGameActivtyStep.RandomAnim;
        if (UserModel.RandomGridConfig.Award != null)
        {
            Tracker.Instance.TrackBoardGameGotBoardRewards(UserModel.Policy, UserModel.GetActiveRollCount(), BoardGameActivityAwardSource.Random, UserModel.RandomGridConfig.Award, Controller.UnitId());
        }
        else if (UserModel.RandomGridConfig.Cutscene > 0)
        {
            Tracker.Instance.TrackBoardGameGotBoardRewards(UserModel.Policy, UserModel.GetActiveRollCount(), BoardGameActivityAwardSource.Random, BoardGameActivityConfig.Current.GetCutscene(UserModel.RandomGridConfig.Cutscene, Singleton<GameManager>.Instance.User.CurrentMap, Singleton<GameManager>.Instance.User), Controller.UnitId());
        }
        else if (UserModel.RandomGridConfig.AddMove > 0)
        {
            SetRoolNum(UserModel.RandomGridConfig.AddMove, randomRool, "AddMove");
        }

        PlayRandomAnim();
    }

    /// <summary>
    /// A missing result just schedules a roll. Otherwise the random view is shown and the flow
    /// continues in OnRandomAnimFinish.
    /// </summary>
    void PlayRandomAnim()
    {
        if (UserModel.RandomGridConfig == null)
        {
            AutoRool();
        }
        else
        {
            PopupPanelManager.Current.ShowBoardGameActivityRandomView();
            EventManager.RegisterEvent("BoardGameActivityRandomView_VIEW_CLOSED", OnRandomAnimFinish);
        }
    }

    /// <summary>
    /// Checks Award, then AddMove, then Cutscene. A cutscene result is handed to the controller and
    /// the panel is closed.
    /// </summary>
    void OnRandomAnimFinish()
    {
        EventManager.UnregisterEvent("BoardGameActivityRandomView_VIEW_CLOSED", OnRandomAnimFinish);

        if (UserModel.RandomGridConfig.Award != null)
        {
            Singleton<GameManager>.Instance.User.GetAward(UserModel.RandomGridConfig.Award, TrackGotSource.BoardGameActivity);

            AutoRool();
        }
        else if (UserModel.RandomGridConfig.AddMove > 0)
        {
            PlayCheerMoveAnim(true);
        }
        else if (UserModel.RandomGridConfig.Cutscene > 0)
        {
            Controller.AutoPlayCutsceneType = UserModel.RandomGridConfig.Cutscene;
            ClosePanel();
        }
        else
        {
            AutoRool();
        }
    }

    /// <summary>
    /// Grants a roll from the Rerool source and spends it right away.
    /// </summary>
    public void Rerool()
    {
        UserModel.AddRoll(BoardGameActivityRollSource.Rerool);
        Rool();
    }

    /// <summary>
    /// Nothing happens when UseRoll reports no roll available. Without a forced roll number,
    /// weights[i] belongs to the cell i+1 steps ahead, so adding one to the chosen slot gives a
    /// roll from 1 to 6. Example: CurrIndex 10 with GridCount 28 weighs cells 11 to 16.
    /// </summary>
    public void Rool()
    {
        var rollSource = UserModel.UseRoll();
        if (rollSource == BoardGameActivityRollSource.None)
        {
            return;
        }

        var config = BoardGameActivityConfig.Current;

        var rollCount = UserModel.GetRollCount();
        var rollNum = 0;
        var forceConfig = config.GetForceConfigPolicy(UserModel.Policy, rollCount);
        var randomRool = false;
        if (forceConfig != null)
        {
            rollNum = forceConfig.RollNum;
        }

        if (rollNum == 0)
        {
            randomRool = true;

            var weights = new int[6];
            var index = UserModel.CurrIndex;
            for (int i = 0; i < 6; i++)
            {
                index = (index + 1) % config.GridCount;
                weights[i] = config.GetRandomRoolWeight(_cells[index].CellType());
            }

            rollNum = MathUtil.RandomByWeight(weights) + 1;
        }

        if (CheatPanel.gameBoardRoolNum != 0)
        {
            randomRool = false;
            rollNum = CheatPanel.gameBoardRoolNum;
        }

        SetRoolNum(rollNum, randomRool, rollSource.ToString());

        CurrBoardGameActivtyStep = BoardGameActivtyStep.Rool;
        
        PlayRoolAnim();
    }

    /// <summary>
    /// Dice completions are routed to OnRoolAnimComplete, and the dice stay hidden until a roll.
    /// </summary>
    void InitRool()
    {
        _roolSpine.AnimationState.Complete += OnRoolAnimComplete;
        _roolSpine.gameObject.SetActive(false);
    }

    /// <summary>
    /// A roll below 1 is not animated. Otherwise the skin named after the roll number is applied,
    /// "1_1" plays and "1_2" is queued after it.
    /// </summary>
    void PlayRoolAnim()
    {
        if (UserModel.RoolNum < 1)
        {
            AutoRool();
        }
        else
        {
            _roolSpine.gameObject.SetActive(true);

            _roolSpine.Skeleton.SetSkin(UserModel.RoolNum.ToString());
            SpineUtil.PlayAnim(_roolSpine, "1_1");
            SpineUtil.AddAnim(_roolSpine, "1_2", false, 2f);
        }
    }

    /// <summary>
    /// Only completion of the "1_1" animation starts the move. Other animations on this skeleton
    /// are ignored.
    /// </summary>
    void OnRoolAnimComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name.Contains("1_1"))
        {
            PlayCheerMoveAnim(true);
        }
    }

    /// <summary>
    /// Arms the countdown that Update turns into TryRool after timeLength seconds. It also resets
    /// the step, which makes the panel count as busy until the countdown runs out.
    /// </summary>
    public void AutoRool(float timeLength = 1f)
    {
        _autoRollTimeLeft = timeLength;
        FinishRool();
    }

    /// <summary>
    /// Also handles the ADD_ROLL event, so a granted roll starts right away only when the panel is
    /// idle.
    /// </summary>
    public void TryRool()
    {
        if (IsIdel)
        {
            Rool();
        }
    }

    /// <summary>
    /// Clears roll, random result and award, and returns to None through the setter, which also
    /// recomputes the UI visibility.
    /// </summary>
    void FinishRool()
    {
        UserModel.RoolNum = 0;
        UserModel.RandomGridConfig = null;
        UserModel.AwardItem = null;

        CurrBoardGameActivtyStep = BoardGameActivtyStep.None;
    }
}
