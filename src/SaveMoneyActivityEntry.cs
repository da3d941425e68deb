/*
 * Map entry icon for the piggy bank. It registers itself as the static Instance and redraws on the
 * state-change event. ShowAnimation restarts the coin flight animation and starts a 2-second
 * timer. When the timer ends, Update runs the given callback and clears isPlayingAnim. A click
 * opens the main UI only while the entry is settled, the activity has started and no fly score is
 * pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;


public class SaveMoneyActivityEntry : PromotionEntry
{
    public static SaveMoneyActivityEntry Instance
    {
        get;
        private set;
    }

    public bool     isPlayingAnim   = false;

    public GameObject entryState1;
    public GameObject entryState2;

    public Text     textTimeObj     = null;

    public Text flyText = null;
    public GameObject animatorObj = null;

    private bool _canUpdateTween = false;
    private System.Action _tweenOverAction = null;
    /// <summary>
    /// Countdown in seconds for the flight animation, reset to 2 on each ShowAnimation.
    /// </summary>
    private float _tweenTime = 2.0f;

    public void ShowAnimation(int flyScoreValue,System.Action actionValue)
    {
        isPlayingAnim = true;
        if (flyText != null)
        {
            flyText.text = string.Format("+{0}",flyScoreValue);
        }
        _tweenOverAction = null;
        if (actionValue != null)
        {
            _tweenOverAction = actionValue;
        }
        if (animatorObj != null)
        {
            // Turning the object off and on restarts its animation from the beginning even if it
            // is already playing.
            animatorObj.SetActive(false);
            animatorObj.SetActive(true);
            _tweenTime = 2.0f;
            // Without an animatorObj the timer never starts, so the callback is not run and
            // isPlayingAnim stays true.
            _canUpdateTween = true;
        }
    }
    
    protected override void Awake()
    {
        isPlayingAnim = false;
        _canUpdateTween = false;
        _tweenOverAction = null;

        base.Awake();
        // Instance is set before UpdateView runs, so the view can be redrawn through it from the
        // first frame.
        Instance = this;

        UpdateView();
        
        EventManager.RegisterEvent("SaveMoneyActivity.StateChange", UpdateView);
    }
    
    protected override void Update()
    {
        base.Update();
        if (_canUpdateTween)
        {
            _tweenTime -= Time.deltaTime;
            if (_tweenTime <= 0f)
            {
                if (_tweenOverAction != null)
                {
                    _tweenOverAction();
                }
                isPlayingAnim   = false;
                _canUpdateTween = false;
            }
        }
    }
    /// <summary>
    /// Disabling the entry drops any pending callback, so it will not run later.
    /// </summary>
    private void OnDisable()
    {
        isPlayingAnim = false;
        _canUpdateTween = false;
        _tweenOverAction = null;
    }
    private void OnDestroy()
    {
        // The unregister here pairs with the register in Awake, so a destroyed entry stops
        // receiving the event.
        Instance = null;
        EventManager.UnregisterEvent("SaveMoneyActivity.StateChange", UpdateView);
    }

    #region implement

    protected override Text timeText
    {
        get
        {
            return textTimeObj;
        }
    }

    protected override IPromotion _promotion
    {
        get
        {
            return PromotionSaveMoney.Instance;
        }
    }

    public override void OnClick()
    {
		// Clicks are ignored unless the entry is in its Stay state.
		if (state != State.Stay) {
            return;
		}

        if (PromotionSaveMoney.Instance.controller != null)
        {
            Tracker.Instance.TrackPiggyClick2(((SaveMoneyActivityController)PromotionSaveMoney.Instance.controller).GetPigState().ToString(),((SaveMoneyActivityUserModel)PromotionSaveMoney.Instance.userModel).timeLeft.ToString() ,PromotionSaveMoney.Instance.controller.GetConfig().Id.ToString());
        }
        
        if (PromotionSaveMoney.Instance.controller != null && PopupPanelManager.Current != null && PromotionSaveMoney.Instance.controller.GetPeriod()==ActivityPeriod.Started)
        {
            //还在增加值的时候，不弹个界面了= =
            if (((SaveMoneyActivityController)PromotionSaveMoney.Instance.controller).FlyScore != 0)
            {
                return;
            }
            if (PopupPanelManager.Current != null)
            {
                PopupPanelManager.Current.ShowSaveMoneyMainUI(PromotionSaveMoney.Instance.Gift,0,"ClickBtn", false);
            }
        }
    }

    /// <summary>
    /// Redraws only while the promotion can show. If the listed purchase exists, the entry is
    /// destroyed. Otherwise it shows state 2 after the second target and state 1 before it.
    /// </summary>
    public override void UpdateView()
    {
        if (_promotion.CanShow)
        {
            _leftTime = -1;
            
            //第二档付费完之后就取消入口，统一在取消的时候处理
            if (PromotionSaveMoney.Instance.userModel.PurchasedIAPKeys.Contains("com.matchington.mansion.savingpot499"))
            {
                DestroyEntry();
                return;
            }
            
            //入口状态计算
            if (((SaveMoneyActivityUserModel)PromotionSaveMoney.Instance.userModel).secondTargetArrive)
            {
                entryState1.SetActive(false);
                entryState2.SetActive(true);
            }
            else
            {
                entryState1.SetActive(true);
                entryState2.SetActive(false);
            }

            // This hides the flight animation on every redraw, but the timer in Update keeps
            // running, so the callback still fires.
            animatorObj.SetActive(false);
        }
    }

    #endregion
}
