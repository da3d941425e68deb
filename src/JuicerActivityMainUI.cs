/*
 * Runs the juicer activity's main popup. When its show effect starts it fetches the activity
 * controller and user model, builds the order cards, juice slots, milestone reward boxes and
 * progress bar, and subscribes to activity events. A make-juice action starts a chain of animation
 * callbacks: squeezing, juice badges, order completion, new-order slide-in, progress bar, then a
 * reward gift. Most steps set the controller's juicerProcessingState before handing off, and
 * FinishAllAnimations returns it to None. ClosePanel refuses to close while that state is not
 * None, while the tutorial is unshown or while a guide step is active. Event subscriptions made on
 * show are removed there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using QuabeRex;
using QuabeRex.Actions;

public class JuicerActivityMainUI : PopupPanel
{
    #region 自定义类
    /// <summary>
    /// One milestone reward box: its check-mark spine plus a tooltip that shows the box's rewards,
    /// with a small show/hide state machine ticked by the outer panel. It is serializable so the
    /// outer inspector array supplies its references. Init must run before any click, because
    /// ShowCountRewardBubble reads _controller without a null check.
    /// </summary>
    [System.Serializable]
    class LevelReward
    {
        /// <summary>
        /// Show and Hide are resting states. AnimationIn lasts from ShowRewards until the Dialog_in
        /// curve's end callback, and isPanelShowing counts it as showing, so a tooltip that is
        /// still scaling in already ignores repeat clicks and is included in outside-click closing.
        /// </summary>
        enum PanelState
        {
            Show = 0,
            Hide = 1,
            AnimationIn,
            AnimationOut,
        }

        /// <summary>
        /// Seconds the tooltip stays open before OnUpdate closes it. The countdown is set in
        /// ShowRewards but only ticks once the in-curve has finished and the state is Show.
        /// </summary>
        const float REWARDS_SHOW_TIME = 4.0f;
        /// <summary>
        /// Background width is EACH_GRID_WIDTH per reward plus PANEL_BORDER_WIDTH; for 3 rewards
        /// the grid is 345 and the background 405.
        /// </summary>
        const int EACH_GRID_WIDTH = 115; //每个格子宽度
        const int PANEL_BORDER_WIDTH = 60; //面板左右两边留的宽度

        [SerializeField]
        SkeletonGraphic _rewardSpine = null;

        [SerializeField]
        SkeletonGraphic _checkSpine = null;

        [SerializeField]
        private RectTransform _rewardBg = null;

        [SerializeField]
        private RectTransform _rewardGrid = null;

        public bool isPanelShowing //是否是展示状态
        {
            get
            {
                return _panelState == PanelState.AnimationIn || _panelState == PanelState.Show;
            }
        }

        private PanelState _panelState = PanelState.Hide;
        private float _panelTimer = 0;
        private int _index;
        /// <summary>
        /// -1 means no check animation has been applied yet, so the first SetCheckState call never
        /// hits the early return.
        /// </summary>
        private int _rewardState = -1;
        
        private JuicerActivityController _controller;

        public void Init(int index, JuicerActivityController controller)
        {
            _index = index;
            _controller = controller;
        }

        public void SetCheckState(int state)
        {
            // Re-applying the current state returns early so the looping still animation is not
            // restarted.
            if(_rewardState == state)
            {
                return;
            }

            // 0 is unclaimed, 1 is claimed (both still poses) and 2 plays the strike used by
            // PlayRewardCheckAnim for a freshly claimed milestone. Any other value plays nothing
            // but is still stored as the current state.
            switch(state)
            {
                case 0:
                    {
                        SpineUtil.PlayAnim(_checkSpine, "still_0");
                        break;
                    }
                case 1:
                    {
                        SpineUtil.PlayAnim(_checkSpine, "still_1");
                        break;
                    }
                case 2:
                    {
                        SpineUtil.PlayAnim(_checkSpine, "strike");
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            _rewardState = state;
        }

        public void OnRewardClicked()
        {
            ShowRewards();
        }

        void ShowRewards()
        {
            // Opens only from a hidden or closing state, so clicking an open tooltip neither
            // reopens it nor resets its timer.
            if (_panelState == PanelState.Hide || _panelState == PanelState.AnimationOut)
            {
                // Tracking action codes: "0" for opening; HideRewards sends "1" when closed by an
                // outside click and "2" when closed by timeout.
                ShowCountRewardBubble("0", _index);
                _rewardBg.gameObject.SetActive(true);
                CurveTemplate info_curve = AssetUtility.CreateCurveTemplate("Dialog_in");
                _rewardBg.transform.localScale = Vector3.one;
                info_curve.target = _rewardBg.transform;
                info_curve.info.duration = 0.3f;
                info_curve.isExecute = true;
                // OnPanelShowDone switches to Show, which is when OnUpdate starts counting
                // REWARDS_SHOW_TIME down.
                info_curve.endCallBack = OnPanelShowDone;

                _panelTimer = REWARDS_SHOW_TIME;
                _panelState = PanelState.AnimationIn;
            }
        }

        void OnPanelShowDone()
        {
            _panelState = PanelState.Show;
        }

        public void OnUpdate()
        {
            // Counts down only in Show. The outer RewardPanelAutoClose calls this only while at
            // least one tooltip is showing.
            if (_panelState == PanelState.Show)
            {
                _panelTimer -= Time.deltaTime;
                if (_panelTimer <= 0)
                {
                    HideRewards(true);
                }
            }
        }

        /// <summary>
        /// isAutoClose:true是自动关闭 false是点击任务栏背景关闭
        /// </summary>
        public void HideRewards(bool isAutoClose)
        {
            // An already hidden tooltip returns here without tracking or animation. That is why
            // the outer panel can call HideRewards(false) on every tooltip and still only report
            // the one that was open.
            if (_panelState == PanelState.Hide || _panelState == PanelState.AnimationOut)
            {
                return;
            }
            ShowCountRewardBubble(isAutoClose ? "2" : "1", _index);

            // The state becomes Hide before the out-curve runs, so isPanelShowing turns false
            // immediately and ShowRewards will accept a new click during the fade-out.
            _panelState = PanelState.Hide;
            CurveTemplate info_curve = AssetUtility.CreateCurveTemplate("Dialog_out");
            info_curve.target = _rewardBg.transform;
            info_curve.info.duration = 0.3f;
            info_curve.isExecute = true;
            info_curve.endCallBack = OnPanelHideDone;
            // A second tracking call with the same action code, adding the activity config's level
            // group and id.
            if(_controller != null)
            {
                string action = isAutoClose ? "2" : "1";
                Tracker.Instance.TrackBeachPartyRewardPanel(action, _index, _controller.GetConfig().LevelGroup, _controller.GetConfig().Id);
            }
        }

        void OnPanelHideDone()
        {
            _panelState = PanelState.Hide;
            _rewardBg.gameObject.SetActive(false);
        }

        /// <summary>
        /// Instantiates one item view per reward under the grid, using goldPrefab for Diamond and
        /// UnlimitEnergy and progPrefab for every other type. It then moves the background to posX,
        /// keeping y and z, and resizes background and grid to the reward count.
        /// </summary>
        public void InitPanel(List<SystemAwardItem> rewards, GameObject progPrefab, GameObject goldPrefab, float posX)
        {
            GameObject goPrefab = null;
            for (int i = 0; i < rewards.Count; i++)
            {
                goPrefab = null;
                if (rewards[i].type == SysteItemType.Diamond || rewards[i].type == SysteItemType.UnlimitEnergy)
                {
                    goPrefab = goldPrefab;
                }
                else
                {
                    goPrefab = progPrefab;
                }
                GameObject award = GameObject.Instantiate(goPrefab,_rewardGrid);
                award.GetComponent<SystemAwardItemView>().UpdateView(rewards[i]);
            }
            Vector3 rPosition = _rewardBg.localPosition;
            _rewardBg.localPosition = new Vector3(posX, rPosition.y, rPosition.z);

            // 调整_rewardBg和_rewardGrid的宽度
            Vector2 rewardBgSizeDelta = _rewardBg.sizeDelta;
            // Example with 2 rewards: background 115*2+60 = 290, grid 230, leaving 30 on each
            // side.
            rewardBgSizeDelta.x = EACH_GRID_WIDTH * rewards.Count + PANEL_BORDER_WIDTH;
            _rewardBg.sizeDelta = rewardBgSizeDelta;
            Vector2 rewardGridSizeDelta = _rewardGrid.sizeDelta;
            rewardGridSizeDelta.x = EACH_GRID_WIDTH * rewards.Count;
            _rewardGrid.sizeDelta = rewardGridSizeDelta;
            // The tooltip starts inactive; ShowRewards activates it and OnPanelHideDone
            // deactivates it again.
            _rewardBg.gameObject.SetActive(false);
        }

        /// <summary>
        /// 点击任务奖励打点
        /// </summary>
        void ShowCountRewardBubble(string action, int index)
        {
            // The milestone index is reported 1-based, so _index 0 is sent as "1".
            Tracker.Instance.TrackRewardsTips(action, ActivityType.JuicerEvent.ToString(), (index + 1).ToString(), _controller.GetConfig().Id.ToString());
        }
    }
    #endregion
    #region 类变量

    /// <summary>
    /// Tag checked on the frontmost raycast hit in CheckIsCLickOnUnblockedUI. A mouse release on an
    /// object with this tag leaves open reward tooltips alone.
    /// </summary>
    const string BLOCK_TAG = "RaycastReciever";

    /* 界面打开原因
     * 
     * FromScene：1.点击活动按钮
     * FromEntry：2.各个条件触发打开
     * AfterXXXAutoShow：3，4.开始播放动画自动打开，控制动画播放时序（暂时没发现有什么差异，都走流程）
     * AfterSpecialNpcReward：5.此类型打开，如果播放完奖励动画后还有npc等待，界面直接继续播放动画即可，不会关闭
     * AfterJuiceCountReward：6 播放进度条动画时打开领奖界面，此类型为播放完奖励动画后还有剩余订单则继续播放其他动画
     */
    public enum OpenSource
    {
        /// <summary>
        /// The value arrives through _popupPanelAnimInfo.data and is cast in OnShowEffectStart. The
        /// first four sources build the UI and play the initial element animation.
        /// AfterSpecialNpcReward and AfterJuiceCountReward skip both steps.
        /// </summary>
        FromScene,
        FromEntry,
        AfterFlyPillowAutoShow,
        AfterTutoUIAutoShow,
        AfterSpecialNpcReward,
        AfterJuiceCountReward,
    }
    #endregion

    #region Inspector 相关类变量

    [SerializeField]
    SkeletonGraphic _charactor = null;

    [SerializeField]
    Text _activityTimeLabel = null;

    [SerializeField]
    JuicerActivityMainUINpcOrder[] _npcOrders = null;

    [SerializeField]
    JuicerActivityMainUIJuiceElement[] _juiceElements = null;

    [SerializeField]
    GameObject _btnMakeJuice = null;

    [SerializeField]
    SkeletonGraphic _btnMakeJuiceSpine = null;

    [SerializeField]
    GameObject _btnMakeJuiceMask = null;

    [SerializeField]
    Button[] _rewardsBox = null;

    [SerializeField]
    Text[] _ordersCountNeeded = null;

    [SerializeField]
    LevelReward[] _rewards = null;

    [SerializeField]
    Text _ordersCount = null;

    [SerializeField]
    GameObject _mask = null;

    [SerializeField]
    GameObject _progPrefab = null;

    [SerializeField]
    GameObject _goldPrefab = null;

    [SerializeField]
    ScaleProgressBar _juiceRewardProgress = null;

    #endregion

    #region 其它类变量

    JuicerActivityUserModel _userModel = null;

    JuicerActivityController _controller = null;

    /// <summary>
    /// Used in InitRewards to place boxes along the bar: x = -480 + juiceCount / maxOrdersCount *
    /// 960. For example, juiceCount 30 with a maximum of 60 gives x = 0, the bar's middle.
    /// </summary>
    float _progressFullLength = 960f; //进度条长度，与订单数量是正相关
    /// <summary>
    /// Slot positions of the order cards, top to bottom. Card i of _npcOrders is meant to sit at
    /// slot i, and the moves in OnOrderCompletedAnimCompleted index this array with i-1, i+1 and
    /// Length-1, so at most three cards are supported.
    /// </summary>
    Vector2[] _orderUIPostions = new Vector2[3] { new Vector2(-5, 200f), new Vector2(-5, -14), new Vector2(-5, -228) };
    //订单初始位置，顶层的订单棒向下推时从此位置弹出
    Vector2 _orderInitialPostion = new Vector2(-5, -308);

    float _rewardBoxStartX = -480f; //任务箱子最左边位置

    /// <summary>
    /// False until the show effect finishes, so Update's time-out close cannot fire during the
    /// opening animation.
    /// </summary>
    bool _isShown = false;

    /// <summary>
    /// Last whole-second value written to the time label. It starts at -1 so the first Update
    /// always writes the label.
    /// </summary>
    int _lastTimeLeft = -1;

    OpenSource _openSource = OpenSource.FromEntry;
    #endregion

    #region UI 逻辑
    protected override void OnShowEffectStart()
    {
        // Reset first so Update ignores the time-out while the show effect plays.
        _isShown = false;
        base.OnShowEffectStart();
        _controller = ActivityManager.Instance.GetController<JuicerActivityController>(ActivityType.JuicerEvent, false);
        _userModel = ActivityManager.Instance.GetUserModel<JuicerActivityUserModel>(ActivityType.JuicerEvent);
        // These subscriptions are undone in ClosePanel. They are made before the null-model check
        // below, so the early ClosePanel call has matching registrations to remove.
        EventManager.RegisterEvent("JuicerActivity.OnJuiceMakenEvent", HandleOnJuiceMaken);
        EventManager.RegisterEvent<OpenSource>("JuicerActivity.OnJuiceRewardBoxTaken", HandleOnJuiceRewardBoxTaken);
        EventManager.RegisterEvent<int>("JuicerActivity.OnJuiceNewGuideStepChange", HandleOnNewGuideStepChange);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", HandleOnActivityClosed);
        // With no user model, ClosePanel's guard cannot block because it requires both controller
        // and model, so the panel closes at once.
        if(_userModel == null)
        {
            ClosePanel();
            return;
        }
        _openSource = (OpenSource)_popupPanelAnimInfo.data;
        if(_openSource == OpenSource.AfterTutoUIAutoShow || _openSource == OpenSource.AfterFlyPillowAutoShow || _openSource == OpenSource.FromEntry
            || _openSource == OpenSource.FromScene)
        {
            // Without animation, the progress bar jumps to the current completed count and the
            // label shows that count directly.
            ShowJuiceCountProgress(false);
            // InitJuicerOrderUI may ask the controller to generate missing orders before cards
            // read npcDataProcessing. InitRewards uses _controller, so the controller must already
            // be fetched.
            InitJuicerOrderUI();
            InitRewards();
            InitJuicerElementsUI();
            CheckMakeJuiceButtonStatus();
            // Until the tutorial has been shown, the mask blocks input; HandleOnNewGuideStepChange
            // lifts it when a guide step arrives.
            if(!_userModel.isTutoShown)
            {
                _mask.SetActive(true);
            }
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        _isShown = true;
        // The controller may process new orders only after the show effect; ClosePanel turns this
        // off again.
        _controller.canHandleNewOrder = true;
        switch(_openSource)
        {
            case OpenSource.FromScene:
            case OpenSource.FromEntry:
            case OpenSource.AfterFlyPillowAutoShow:
            case OpenSource.AfterTutoUIAutoShow:
            {
                // For normal openings, elements collected since the last view are counted up and
                // the controller checks for order changes. The reward-return sources skip this
                // because they continue a sequence that is already running.
                PlayElementsCountChangeAnim();
                _controller.CheckJuicerNpcOrdersChange(false);
                break;
            }
            default:
            {
                break;
            }
        }
        // Tracking action codes used by this panel: "0" open, "1" make-juice click, "2" reward box
        // click, "3" intro, "4" close.
        TrackJuicerActivityMainUI("0");
        SpineUtil.PlayAnim(_charactor, "moren_2");
        // This handler is removed once moren_2 completes, and again in ClosePanel in case the
        // panel closes before then.
        _charactor.AnimationState.Complete += OnCharactorAnimComplete;
    }

    void OnCharactorAnimComplete(TrackEntry trackEntry)
    {
        if(trackEntry.animation.name.Contains("moren_2"))
        {
            _charactor.AnimationState.Complete -= OnCharactorAnimComplete;
            // After the one-shot greeting, the character loops moren_1.
            SpineUtil.PlayAnim(_charactor, "moren_1", true);
        }
    }

    void CheckMakeJuiceButtonStatus()
    {
        // The button loops the strike animation only when juice can be made and no sequence is
        // running; otherwise it loops still.
        if (_controller.CanMakeJuice() && _controller.juicerProcessingState == JuicerActivityController.JuicerProcessingState.None)
        {
            SpineUtil.PlayAnim(_btnMakeJuiceSpine, "strike", true);
        }
        else
        {
            SpineUtil.PlayAnim(_btnMakeJuiceSpine, "still", true);
        }
    }

    void TrackJuicerActivityMainUI(string action, string juiceCountRewardId = "")
    {
        // Trigger code: "1" for FromEntry, "2" for FromScene, "0" for the auto-show and
        // reward-return sources.
        string trigger = "0";
        if (_openSource == OpenSource.FromEntry)
        {
            trigger = "1";
        }
        else if (_openSource == OpenSource.FromScene)
        {
            trigger = "2";
        }
        string elements = JuicerActivityController.GetTrackElementsString(_userModel.elementsData);
        Tracker.Instance.TrackJuicerActivityMainUI(action, trigger, elements, juiceCountRewardId, 
                                            _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());
    }
    
    void InitJuicerOrderUI()
    {
        // If there are fewer model orders than cards, the mismatch is logged and the controller
        // generates more orders. The loop below indexes npcDataProcessing[i] for every card, so it
        // depends on that list being filled by then.
        if(_userModel.npcDataProcessing.Count < _npcOrders.Length)
        {
            MTDebug.LogErrorFormat(Color.red, "***********榨汁机活动******** 订单数量不足，先补齐！ 当前订单数量:{0}", _userModel.npcDataProcessing.Count);
            _controller.GenerateEnoughOrders();
        }
        for (int i = 0; i < _npcOrders.Length; ++i)
        {
            _npcOrders[i].Init(_userModel.npcDataProcessing[i]);
        }
    }

    void InitJuicerElementsUI()
    {
        for(int i = 0; i < _juiceElements.Length; ++i)
        {
            _juiceElements[i].Init(_userModel);
        }
    }

    void PlayElementsCountChangeAnim()
    {
        // Nothing to animate when there is no recent collection. The dictionary is set to null
        // afterwards so the count-up plays only once.
        if(_controller.lastCollectedElements == null || _controller.lastCollectedElements.Count == 0)
        {
            return;
        }
        for (int i = 0; i < _juiceElements.Length; ++i)
        {
            if(_controller.lastCollectedElements.ContainsKey(_juiceElements[i].elementColor))
            {
                ElementColor color = _juiceElements[i].elementColor;
                int newCount = _userModel.elementsData[color];
                // Animates from the pre-collection count to the current one. For example, 7 red
                // held with 3 just collected counts from 4 to 7.
                _juiceElements[i].PlayElementsCountChangeAnim(newCount - _controller.lastCollectedElements[color], newCount, false);
            }
        }
        _controller.lastCollectedElements = null;
    }

    #region 通用行为响应
    public void OnCloseBtnClicked()
    {
        ClosePanel();
    }

    void Update()
    {
        // Without a user model the panel keeps trying to close instead of updating.
        if(_userModel == null)
        {
            ClosePanel();
            return;
        }
        if(_activityTimeLabel != null)
        {
            // The label is rewritten only when the whole-second value changes; negative time is
            // shown as 0.
            if(_lastTimeLeft != (int)_userModel.timeLeft)
            {
                _lastTimeLeft = (int)_userModel.timeLeft;
                if (_lastTimeLeft < 0)
                {
                    _lastTimeLeft = 0;
                }
                _activityTimeLabel.text = UserInfo.FormatUnlimitedTime(_lastTimeLeft);
            }
        }
        // Once time runs out after the show effect and no sequence is running, the panel closes
        // only if the tutorial is done and no guide step is active. Either way it returns early,
        // so tooltip handling stops. While a sequence runs, it falls through so tooltips keep
        // working.
        if(_userModel.timeLeft <= 0 && _isShown)
        {
            if(_controller.juicerProcessingState == JuicerActivityController.JuicerProcessingState.None)
            {
                if (_userModel.isTutoShown && _controller.newGuideStep == JuicerActivityController.NewGuideStep.None)
                {
                    ClosePanel();
                }
                return;
            }
            
        }
        RewardPanelAutoClose();// 奖励ui自动关闭
    }

    public void ClosePanel()
    {
        // Closing is refused while a juice sequence runs, while the tutorial is unshown or while a
        // guide step is active. Calls from Update, FinishAllAnimations and the close button are
        // therefore ignored until the flow is idle.
        if (_controller != null && _userModel != null
            && (_controller.juicerProcessingState != JuicerActivityController.JuicerProcessingState.None
            || !_userModel.isTutoShown || _controller.newGuideStep != JuicerActivityController.NewGuideStep.None))
        {
            return;
        }
        // Each reward box's UIElementEffect has its hideAction cleared before the effect is
        // stopped.
        for(int i = 0; i < _rewardsBox.Length; i++)
        {
            _rewardsBox[i].GetComponent<UIElementEffect>().hideAction = null;
            _rewardsBox[i].GetComponent<UIElementEffect>().StopEffect();
        }
        if (_controller != null)
        {
            _controller.canHandleNewOrder = false;
        }
        _charactor.AnimationState.Complete -= OnCharactorAnimComplete;
        EventManager.UnregisterEvent("JuicerActivity.OnJuiceMakenEvent", HandleOnJuiceMaken);
        EventManager.UnregisterEvent<OpenSource>("JuicerActivity.OnJuiceRewardBoxTaken", HandleOnJuiceRewardBoxTaken);
        EventManager.UnregisterEvent<int>("JuicerActivity.OnJuiceNewGuideStepChange", HandleOnNewGuideStepChange);
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", HandleOnActivityClosed);
        
        if (_controller != null && _userModel != null)
        {
            TrackJuicerActivityMainUI("4");
        }
        // Data is saved on every close that passes the guard, including repeated calls while
        // already hiding.
        GameManager.Instance.SaveData();
        // The IsHiding check keeps a repeated ClosePanel call, for example from Update or
        // CanEscape, from requesting a second hide.
        if (!IsHiding())
        {
            PopupPanelManager.Current.HideJuicerActivityMainUI(this);
        }
    }

    /// <summary>
    /// When the base class allows escape, this calls ClosePanel and reports true even if
    /// ClosePanel's guard kept the panel open.
    /// </summary>
    public override bool CanEscape()
    {
        bool canEscape = base.CanEscape();
        if (!canEscape)
        {
            return false;
        }
        ClosePanel();
        return true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
    }
    #endregion

    #region 开始制作果汁按钮

    public void OnClickMakeJuice()
    {
        // During the JuicePanel guide step the button ignores clicks; that step also shows
        // _btnMakeJuiceMask. A click in the JuiceButtonShowLevel step ends the guide.
        if(_controller.newGuideStep == JuicerActivityController.NewGuideStep.JuicePanel)
        {
            return;
        }
        if(_controller.newGuideStep == JuicerActivityController.NewGuideStep.JuiceButtonShowLevel)
        {
            _controller.newGuideStep = JuicerActivityController.NewGuideStep.None;
        }
        TrackJuicerActivityMainUI("1");
        // If juice cannot be made, the panel closes and the add-star box opens. If ClosePanel's
        // guard refuses, both popups may be open at once.
        if(_controller.CanMakeJuice())
        {
            _controller.MakeJuice();
            CheckMakeJuiceButtonStatus();
        }
        else
        {
            ClosePanel();
            PopupPanelManager.Current.ShowAddStarBox("Assets/Art/AbResources/Activity/JuicerEvent/UI/Juicer_AddStarBox.prefab");
        }
    }

    /// <summary>
    /// Starts the display sequence after the controller has made juice, with the mask blocking
    /// input until FinishAllAnimations. With used elements it starts from the squeeze. With none,
    /// it jumps to the progress bar in cheat mode when orders were completed, and otherwise to
    /// order completion.
    /// </summary>
    void HandleOnJuiceMaken()
    {
        _mask.SetActive(true);
        if (_controller.makeJuiceData.usedElements.Count > 0)
        {
            PlayMakingJuiceAnim();
        }
        else
        {
            if(GameManager.Instance.IsCheat && _controller.makeJuiceData.completedOrdersCount > 0)
            {
                ShowJuiceCountProgress(true, OnJuiceCountProgressAnimCompleted);
            }
            else
            {
                PlayOrderCompletedAnim();
            }
        }
    }

    //播放榨果汁动画，多个果汁槽播放同样的动画需要等待所有动画全部结束
    void PlayMakingJuiceAnim()
    {
        _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.MakingJuice;
        // Only the first slot that squeezes gets the completion callback, so
        // OnMakingJuiceAnimCompleted runs once per sequence rather than once per slot.
        bool isCallback = false;
        for (int i = 0; i < _juiceElements.Length; ++i)
        {
            ElementColor color = _juiceElements[i].elementColor;
            if (_controller.makeJuiceData.usedElements.ContainsKey(color) && _controller.makeJuiceData.usedElements[color] > 0)
            {
                if (!isCallback)
                {
                    _juiceElements[i].onMakingJuiceAnimCompleted = OnMakingJuiceAnimCompleted;
                    isCallback = true;
                }
                _juiceElements[i].PlayMakeJuiceAnim(_controller.makeJuiceData.usedElements[color]);
            }
        }
    }

    void OnMakingJuiceAnimCompleted()
    {
        // The used elements are cleared once the squeeze has shown them, then the juice badges on
        // the receiving orders play.
        _controller.makeJuiceData.usedElements.Clear();
        PlayJuiceMakenAnim();
    }
    
    //显示可点击果汁角标
    void PlayJuiceMakenAnim()
    {
        _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.JuicesMaken;
        System.Action callback = OnJuicesMakenAnimCompleted;
        // Each order that received juice is matched to its card by orderID. Only the card for the
        // first order (i == 0) gets the callback that advances the sequence.
        for (int i = 0; i < _controller.makeJuiceData.npcOrders.Count; ++i)
        {
            for(int j = 0; j < _npcOrders.Length; ++j)
            {
                if (_npcOrders[j].npcData.orderID == _controller.makeJuiceData.npcOrders[i].orderID)
                {
                    _npcOrders[j].PlayJuiceMakenAnim(i == 0 ? callback : null);
                }
            }
        }
    }

    void OnJuicesMakenAnimCompleted()
    {
        // The juice count is cleared once the badges have played.
        _controller.makeJuiceData.juicesCount = 0;
        PlayOrderCompletedAnim();
    }

    /// <summary>
    /// Handles one queued order per call: it plays completion on the first queued order that has a
    /// card, then returns. OnOrderCompletedAnimCompleted removes that order and calls back here, so
    /// the queue drains one order at a time. When the queue is empty it moves on to the progress
    /// bar if any order was completed, or finishes.
    /// </summary>
    void PlayOrderCompletedAnim()
    {
        if (_controller.makeJuiceData.npcOrders.Count > 0)
        {
            _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.CheckingOrderCompleted;
            for (int i = 0; i < _controller.makeJuiceData.npcOrders.Count; ++i)
            {
                for(int j = 0; j < _npcOrders.Length; ++j)
                {
                    if(_npcOrders[j].npcData.orderID == _controller.makeJuiceData.npcOrders[i].orderID)
                    {
                        _npcOrders[j].PlayOrderCompletedAnim(OnOrderCompletedAnimCompleted);
                        return;
                    }
                }
            }
        }
        else
        {
            if (_controller.makeJuiceData.completedOrdersCount > 0)
            {
                PlayOrdersCountProgressAnim();
            }
            else
            {
                FinishAllAnimations();
            }
        }
    }

    /// <summary>
    /// Removes the finished order from the queue, along with the entry at the same index in
    /// makenJuiceIndexList, which runs parallel to it. A partly filled order just continues the
    /// queue. A fully completed order has its card reused for the next order in newNpcOrders, and
    /// the cards are rearranged.
    /// </summary>
    void OnOrderCompletedAnimCompleted(JuicerActivityMainUINpcOrder uiOrder)
    {
        for (int j = 0; j < _controller.makeJuiceData.npcOrders.Count; ++j)
        {
            if (_controller.makeJuiceData.npcOrders[j].orderID == uiOrder.npcData.orderID)
            {
                _controller.makeJuiceData.npcOrders.RemoveAt(j);
                if(j < _controller.makeJuiceData.makenJuiceIndexList.Count)
                {
                    _controller.makeJuiceData.makenJuiceIndexList.RemoveAt(j);
                }
                break;
            }
        }
        if (!uiOrder.npcData.IsCompleted())
        {
            PlayOrderCompletedAnim();
            return;
        }
        if(_controller.makeJuiceData.newNpcOrders.Count == 0)
        {
            MTDebug.LogErrorFormat("榨汁机活动播放动画数据出错！");
            FinishAllAnimations();
            return;
        }
        _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.GeneratingNewOrder;
        JuicerActivityUserModel.JuiceNpc newOrder = _controller.makeJuiceData.newNpcOrders[0];
        _controller.makeJuiceData.newNpcOrders.RemoveAt(0);
        int curOrderIdx = -1;
        for(int i = 0; i < _npcOrders.Length; ++i)
        {
            if(_npcOrders[i] == uiOrder)
            {
                curOrderIdx = i;
                break;
            }
        }
        if(curOrderIdx == -1)
        {
            MTDebug.LogErrorFormat("榨汁机活动播放动画数据出错！未找到此订单UI orderID={0}", uiOrder.npcData.orderID);
            FinishAllAnimations();
            return;
        }

        uiOrder.Init(newOrder);

        // newOrderIdx is the slot the reused card moves to. A special NPC goes just below the
        // other special NPCs, which are counted here; any other order goes to the bottom slot.
        int newOrderIdx = 0;
        int[] orderOrder = new int[_npcOrders.Length]; //标记每个UI的新位置
        if(newOrder.IsSpecialNpc())
        {
            for(int i = 0; i < _npcOrders.Length; ++i)
            {
                if(_npcOrders[i] == uiOrder)
                {
                    continue;
                }
                if(_npcOrders[i].npcData.IsSpecialNpc()) //特殊npc
                {
                    ++newOrderIdx;
                    if(i > curOrderIdx)
                    {
                        // Example: card 2 completes, the new order is special, card 0 is special
                        // and card 1 is not. Card 0 stays, card 1 moves down to slot 2 and the new
                        // card takes slot 1, so orderOrder becomes [0,2,1].
                        _npcOrders[i].gameObject.RunAction(new MTMoveTo(0.3f, _orderUIPostions[i - 1], false));
                        orderOrder[i] = i - 1;
                    }
                    else
                    {
                        orderOrder[i] = i;
                    }
                }
                else
                {
                    if(i < curOrderIdx)
                    {
                        _npcOrders[i].gameObject.RunAction(new MTMoveTo(0.3f, _orderUIPostions[i + 1], false));
                        orderOrder[i] = i + 1;
                    }
                    else
                    {
                        orderOrder[i] = i;
                    }
                }
            }
        }
        else
        {
            // Example for a normal new order: card 1 completes. Card 0 stays, card 2 moves up to
            // slot 1 and the reused card goes to slot 2, so orderOrder becomes [0,2,1].
            newOrderIdx = _npcOrders.Length - 1;
            for(int i = 0; i < _npcOrders.Length; ++i)
            {
                if(i <= curOrderIdx)
                {
                    orderOrder[i] = i;
                }
                else
                {
                    _npcOrders[i].gameObject.RunAction(new MTMoveTo(0.3f, _orderUIPostions[i - 1], false));
                    orderOrder[i] = i - 1;
                }
            }
        }
        // orderOrder maps each card's old array index to its new slot. SyncOrderUIPosition then
        // reorders _npcOrders so array index matches slot again.
        orderOrder[curOrderIdx] = newOrderIdx;
        SyncOrderUIPosition(orderOrder);

        MTFiniteTimeAction firstAnim = null;
        MTFiniteTimeAction secondAnim = null;
        // At the bottom slot, the card starts below the visible slots, rises 20 units past its
        // slot while fading in, then settles in 0.1 s. Elsewhere it appears in place, scaling from
        // 0.5 to 1.2 and back to 1.
        if (newOrderIdx == _npcOrders.Length - 1)
        {
            uiOrder.transform.localPosition = _orderInitialPostion;
            Vector2 firstPos = _orderUIPostions[_npcOrders.Length - 1];
            firstPos.y += 20;
            firstAnim = new MTMoveToAndFadeIn(0.5f, firstPos, false);
            secondAnim = new MTMoveTo(0.1f, _orderUIPostions[_npcOrders.Length - 1], false);
        }
        else
        {
            uiOrder.transform.localPosition = _orderUIPostions[newOrderIdx];
            uiOrder.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            firstAnim = new MTScaleToAndFadeIn(0.5f, new Vector3(1.2f, 1.2f, 1));
            secondAnim = new MTScaleTo(0.1f, new Vector3(1, 1, 1));
        }
        uiOrder.PlayAppearAnim(firstAnim, secondAnim, OnNewOrderAnimCompleted);
    }

    void OnNewOrderAnimCompleted(JuicerActivityMainUINpcOrder uiOrder)
    {
        // When the new card has appeared, the sequence continues with the next queued order.
        PlayOrderCompletedAnim();
    }

    /// <summary>
    /// Copies the array first, then writes old card i into index curOrder[i]. curOrder must be a
    /// permutation of the indices, otherwise one card would be duplicated and another lost.
    /// </summary>
    void SyncOrderUIPosition(int[] curOrder)
    {
        JuicerActivityMainUINpcOrder[] tempUIs = new JuicerActivityMainUINpcOrder[_npcOrders.Length];
        for (int i = 0; i < _npcOrders.Length; ++i)
        {
            tempUIs[i] = _npcOrders[i];
        }
        for(int i = 0; i < curOrder.Length; ++i)
        {
            _npcOrders[curOrder[i]] = tempUIs[i];
        }
    }
    #endregion

    #region 进度条达到奖励

    //果汁订单进度条奖励动画
    void PlayOrdersCountProgressAnim()
    {
        _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.OrdersCountProgress;
        ShowJuiceCountProgress(true, OnJuiceCountProgressAnimCompleted);
    }

    void ShowJuiceCountProgress(bool anim, System.Action onAnimCompleted = null)
    {
        // The counter starts from the count before this sequence's completions. The bar targets
        // the current total over maxOrdersCount, clamped to 1. For example, a total of 12 with 2
        // new and a maximum of 60 moves the bar to 0.2 and counts the label from 10 to 12 over 1.2
        // s.
        int beforeCount = _userModel.completedOrdersCount - _controller.makeJuiceData.completedOrdersCount;
        float beforePercent = (float)_userModel.completedOrdersCount / JuicerActivityConfig.Current.globalConfig.maxOrdersCount;
        if (beforePercent > 1)
        {
            beforePercent = 1;
        }
        if (anim)
        {
            _juiceRewardProgress.SetAnimProgress(beforePercent, 1.2f, 0, onAnimCompleted);
            _ordersCount.GetComponent<CountingNumber>().ChangeTo(beforeCount, _userModel.completedOrdersCount, 1.2f, null);
        }
        else
        {
            _juiceRewardProgress.SetNoAnimProgress(beforePercent);
            _ordersCount.text = _userModel.completedOrdersCount.ToString();
        }
    }

    void OnJuiceCountProgressAnimCompleted()
    {
        // Zeroing the batch count makes later progress displays start from the real total.
        // countRewardIndex of -1 means no milestone was reached. Otherwise the gift view opens and
        // the sequence waits in SendingJuiceCountReward until the reward-taken event arrives.
        _controller.makeJuiceData.completedOrdersCount = 0;
        if (_controller.makeJuiceData.countRewardIndex != -1) //达到了任务
        {
            _controller.makeJuiceData.countRewardIndex = -1;
            _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.SendingJuiceCountReward;
            List<SystemAwardItem> list = _userModel.GetLastJuiceCountReward();
            _controller.ShowOpenGiftView(-1, list);
        }
        else //没有达到任务
        {
            FinishAllAnimations();
        }
    }
    #endregion

    #region 领取果汁奖励，收集宝石动画
    /// <summary>
    /// Fires after a reward gift is claimed. For a milestone reward it strikes the newest claimed
    /// box and ends the sequence. For any other source it resumes order completion from the first
    /// card whose special NPC order is complete; if none is found, nothing further happens here.
    /// </summary>
    void HandleOnJuiceRewardBoxTaken(OpenSource source)
    {
        if (source == OpenSource.AfterJuiceCountReward)
        {
            PlayRewardCheckAnim();
            FinishAllAnimations();
        }
        else
        {
            for (int i = 0; i < _npcOrders.Length; ++i)
            {
                if (_npcOrders[i].npcData.IsSpecialNpc() && _npcOrders[i].npcData.IsCompleted())
                {
                    _npcOrders[i].PlayOrderCompletedAnim(OnOrderCompletedAnimCompleted);
                    return;
                }
            }
        }
    }
    
    #endregion

    #region 动画结束
    //整个流程播放结束，可以开始下一组播放
    void FinishAllAnimations()
    {
        // The state goes back to None before the max-orders check, so the ClosePanel call below is
        // blocked only by the tutorial or a guide step.
        _controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.None;
        _controller.RemoveAllDelayInfos();
        if (_controller.CheckMaxOrdersCount())//订单数达到上限时，活动关闭
        {
            ClosePanel();
            return;
        }
        CheckMakeJuiceButtonStatus();
        // Reorders the cards to the model's order before the mask is lifted.
        SyncUIOrderWithUserData();
        _mask.SetActive(false);
        if (!_userModel.isTutoShown)
        {
            // During the tutorial, announces that this view has finished showing, passing the
            // panel's name.
            EventManager.ExecuteEvent<string>("UI_VIEW_SHOW_FINISHED", name);
        }
    }

    void SyncUIOrderWithUserData()
    {
        // Swaps cards so card n holds the model's order n, matched by orderID. Only the array
        // order changes; cards are not moved on screen.
        for (int n = 0; n < _userModel.npcDataProcessing.Count; ++n)
        {
            for (int i = 0; i < _npcOrders.Length; ++i)
            {
                if (_userModel.npcDataProcessing[n].orderID == _npcOrders[i].npcData.orderID)
                {
                    if (n != i) //UIOrder需要重新排序
                    {
                        JuicerActivityMainUINpcOrder tempOrder = _npcOrders[n];
                        _npcOrders[n] = _npcOrders[i];
                        _npcOrders[i] = tempOrder;
                    }
                    break;
                }
            }
        }
    }
    #endregion

    #endregion

    #region 引导

    void HandleOnNewGuideStepChange(int step)
    {
        // Any guide step lifts the input mask. The make-juice button mask is shown only in the
        // JuicePanel step. Reaching EmptyJuicer marks the tutorial as shown and saves, which later
        // lets ClosePanel's guard pass.
        if(_mask.activeInHierarchy)
        {
            _mask.SetActive(false);
        }
        _controller.newGuideStep = (JuicerActivityController.NewGuideStep)step;
        bool active = _controller.newGuideStep == JuicerActivityController.NewGuideStep.JuicePanel;
        if(_btnMakeJuiceMask.activeInHierarchy != active)
        {
            _btnMakeJuiceMask.SetActive(active);
        }
        if(_controller.newGuideStep == JuicerActivityController.NewGuideStep.EmptyJuicer && !_userModel.isTutoShown)
        {
            _userModel.isTutoShown = true;
            GameManager.Instance.SaveData();
        }
    }
    #endregion

    #region 活动关闭

    void HandleOnActivityClosed(ActivityType activityType)
    {
        if(activityType != ActivityType.JuicerEvent)
        {
            return;
        }
        // A close event that arrives during a juice sequence is ignored, and this handler does not
        // retry it.
        if(_controller.juicerProcessingState != JuicerActivityController.JuicerProcessingState.None)
        {
            return;
        }
        ClosePanel();
    }
    #endregion

    #region 活动按钮介绍
    public void OnClickIntro()
    {
        TrackJuicerActivityMainUI("3");
        PopupPanelManager.Current.ShowJuicerActivityIntroUI(JuicerActivityIntroUI.OpenSource.FromMainUIIntroBtn);
    }
    #endregion

    #region 任务箱子

    /// <summary>
    /// For each milestone i, this sets the needed-count label, slides box i along the bar in
    /// proportion to its juiceCount and builds its tooltip. juiceRewards, _ordersCountNeeded and
    /// _rewardsBox must have at least as many entries as _rewards.
    /// </summary>
    void InitRewards()
    {
        for (int i = 0; i < _rewards.Length; i++)
        {
            _rewards[i].Init(i, _controller);
            JuicerActivityConfig.JuicerRewardConf juiceReward = JuicerActivityConfig.Current.juiceRewards[i];
            _ordersCountNeeded[i].text = juiceReward.juiceCount.ToString();
            float posX = _rewardBoxStartX + (float)juiceReward.juiceCount / JuicerActivityConfig.Current.globalConfig.maxOrdersCount * _progressFullLength;
            Vector3 position = _rewardsBox[i].transform.localPosition;
            _rewardsBox[i].transform.localPosition = new Vector3(posX, position.y, position.z);
            _rewardsBox[i].GetComponent<UIElementEffect>().ChangePosition(_rewardsBox[i].transform.localPosition);

            List<SystemAwardItem> rewards = JuicerActivityConfig.Current.GetJuiceCountReward(i);
            if (i == _rewards.Length - 1)
            {
                // Only the last tooltip is shifted 85 units to the right; the box itself keeps its
                // bar position.
                posX += 85; //偏移面板的位置，使最后一个任务面板居中
            }
            _rewards[i].InitPanel(rewards, _progPrefab, _goldPrefab, posX);
        }
        UpdateRewardsState();
    }

    void UpdateRewardsState()
    {
        if (_userModel != null)
        {
            // Loops over the model's flags and indexes _rewards with them, so _rewards needs at
            // least as many entries: claimed boxes get state 1, the rest state 0.
            for (int i = 0; i < _userModel.rewardsTakenFlag.Length; ++i)
            {
                if (_userModel.rewardsTakenFlag[i])
                {
                    _rewards[i].SetCheckState(1);
                }
                else
                {
                    _rewards[i].SetCheckState(0);
                }
            }
        }
    }

    void OnRewardsBtnClicked(int index)
    {
        // Claimed milestones ignore clicks. Otherwise the clicked tooltip opens and every other
        // open one closes with the click-out action.
        if (_userModel.rewardsTakenFlag[index])
        {
            return;
        }
        TrackJuicerActivityMainUI("2", index.ToString());
        for (int i = 0; i < _rewards.Length; i++)
        {
            if (index == i)
            {
                _rewards[i].OnRewardClicked();
            }
            else
            {
                _rewards[i].HideRewards(false);
            }
        }
    }

    /// <summary>
    /// Finds which reward box was clicked by comparing GameObjects; a GameObject that matches no
    /// box is ignored.
    /// </summary>
    public void OnClickJuiceCountReward(GameObject go)
    {
        for (int i = 0; i < _rewardsBox.Length; i++)
        {
            if (_rewardsBox[i].gameObject == go)
            {
                OnRewardsBtnClicked(i);
                break;
            }
        }
    }

    public void RewardPanelAutoClose()
    {
        // Acts only while some tooltip is showing. A mouse release whose frontmost hit lacks
        // BLOCK_TAG hides all tooltips and skips the timers this frame; otherwise each tooltip's
        // timer ticks.
        bool isCurRewardOpened = false;
        for (int i = 0; i < _rewards.Length; i++)
        {
            if (_rewards[i].isPanelShowing)
            {
                isCurRewardOpened = true;
                break;
            }
        }

        // 任务奖励Panel显示，此时点击任务栏背景，则关闭，反之则任务奖励panel自动关闭
        if (isCurRewardOpened)
        {
            if (Input.GetMouseButtonUp(0))
            {
                if (CheckIsCLickOnUnblockedUI(Input.mousePosition))
                {
                    for (int i = 0; i < _rewards.Length; i++)
                    {
                        _rewards[i].HideRewards(false);
                    }
                    return;
                }
            }

            for(int i = 0; i < _rewards.Length; i++)
            {
                _rewards[i].OnUpdate();
            }
        }
    }

    /// <summary>
    /// Returns false only when the frontmost UI hit carries BLOCK_TAG; no event system or no hit
    /// counts as unblocked. EventSystem.RaycastAll sorts its results, so index 0 is the frontmost
    /// hit.
    /// </summary>
    public bool CheckIsCLickOnUnblockedUI(Vector2 screenPos)
    {
        if (UnityEngine.EventSystems.EventSystem.current != null)
        {
            UnityEngine.EventSystems.PointerEventData pointerData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            pointerData.position = new Vector2(screenPos.x, screenPos.y);
            List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, raycastResults);
            if (raycastResults.Count > 0)
            {
                if (raycastResults[0].gameObject.CompareTag(BLOCK_TAG))
                {
                    return false;
                }
            }
        }
        return true;
    }

    //播放奖励领取动画
    public void PlayRewardCheckAnim()
    {
        // Scans from the highest milestone down and strikes only the highest-indexed claimed one.
        for (int i = _userModel.rewardsTakenFlag.Length - 1; i >= 0; i--)
        {
            if (_userModel.rewardsTakenFlag[i])
            {
                _rewards[i].SetCheckState(2);
                break;
            }
        }
    }

    #endregion
}
