/*
 * Popup showing one slot per configured day, with that day's reward items and a claimed, tomorrow
 * or missed marker. When the show effect starts, it reads the trackV4 flag, disables the
 * background button for 1.5 seconds, then runs InitView and then UpdateView. InitView copies each
 * slot's claimed flag from the model and UpdateView reads it, so that order matters. The open is
 * tracked when the show effect is done and the close is tracked in Close. If trackV4 was "Yes",
 * Close then opens the promotion UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;

public class BirdLoginMainUI : PopupPanel
{
    [System.Serializable]
    public class LoginStateObj
    {
        /// <summary>
        /// Copy of the model's claimed flag for curDay; it is filled by InitView and read by
        /// UpdateView.
        /// </summary>
        public bool getState = false;

        public GameObject rewardParent;
        public GameObject tormorrowStateObj;
        public GameObject missedStateObj;
        public GameObject alreadyGetStateObj;

        /// <summary>
        /// Day number for this slot; values 1 to 5 map to the model's flags, and any other value
        /// leaves getState untouched.
        /// </summary>
        public int curDay = 1;
        public SystemAwardItemView[] awardItemViews;
    }

    public Button bgBtn;
    public SkeletonGraphic birdSpine;

    public List<LoginStateObj> loginStateList = new List<LoginStateObj>();

    private ValentineLoveGiftPanelSource openSource;
    private bool _closeOpenSaleUI;
    /// <summary>
    /// Seconds the background button stays disabled after showing; Update counts it down and
    /// restores 1.5 for the next opening.
    /// </summary>
    private float _lockTime = 1.5f;

    public void Close()
    {
        // Unity's overloaded comparison makes this false for a destroyed component.
        if (this != null && gameObject != null)
        {
            PopupPanelManager.Current.HideBirdLoginMainUI(this, PopupPanelCloseType.Close);
            Track(false);
            if (_closeOpenSaleUI)
            {
                PopupPanelManager.Current.ShowPromotionUI(PromotionBase<PromotionValentine>.Instance.AllGift, PromotionBase<PromotionValentine>.Instance.MainUIType, "AutoPop", false, true);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        bgBtn.onClick.AddListener(Close);
        // Stays off until OnShowEffectStart starts the lock countdown.
        _refreshLockTime = false;
    }

    private bool _refreshLockTime;
    private void Update()
    {
        if (_refreshLockTime)
        {
            _lockTime -= Time.unscaledDeltaTime;
            if (_lockTime <= 0)
            {
                bgBtn.enabled = true;
                _refreshLockTime = false;
                _lockTime = 1.5f;
            }
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // When "Yes", UpdateView hides every marker and Close goes on to open the promotion UI.
        _closeOpenSaleUI = string.Equals(_popupPanelAnimInfo.trackV4, "Yes");
        _lockTime = 1.5f;
        bgBtn.enabled = false;
        _refreshLockTime = true;

        InitView();
        UpdateView();
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        birdSpine.gameObject.SetActive(true);
        SpineUtil.PlayAnim(birdSpine, "in", false);
        SpineUtil.AddAnim(birdSpine, "still", true);

        // Track reads openSource, so a close before this point reports whatever value it held
        // before.
        openSource = (ValentineLoveGiftPanelSource)_popupPanelAnimInfo.data;

        Track(true);
    }

    #region Track

    private void Track(bool isOpen)
    {
        // The count of claimed days is sent as the missed number.
        int missedNum = BirdLoginController.Instance.GetUserModel().HasGotNum();
        // openDay is capped at BIRD_LOGIN_MAXDAY_COUNT.
        int day = Mathf.Min(BirdLoginController.Instance.GetUserModel().openDay, BirdLoginController.BIRD_LOGIN_MAXDAY_COUNT);

        // "1" marks opening and "2" marks closing.
        string trackOpen = isOpen ? "1" : "2";

        Tracker.Instance.TrackLovegiftPanel(trackOpen, ((int)openSource).ToString(), missedNum.ToString(), day.ToString());
    }

    #endregion Track

    #region 视图

    private void InitView()
    {
        for (int i = 0; i < loginStateList.Count; i++)
        {
            LoginStateObj state = loginStateList[i];
            List<SystemAwardItem> awardItems = ValentineSaleConfig.Instance.GetRewardsItemByDayCount(state.curDay).rewards;

            // Every view is hidden first, and the next loop stops at whichever list is shorter.
            // With 3 rewards and 4 views, views 0 to 2 show and view 3 stays hidden.
            for (int j = 0; j < state.awardItemViews.Length; j++)
            {
                state.awardItemViews[j].gameObject.SetActive(false);
            }
            for (int j = 0; j < awardItems.Count && j < state.awardItemViews.Length; j++)
            {
                SystemAwardItemView itemView = state.awardItemViews[j];
                itemView.UpdateView(awardItems[j]);
                itemView.gameObject.SetActive(true);
            }
            if (state.curDay == 1)
            {
                state.getState = BirdLoginController.Instance.GetUserModel().firstGet;
            }
            else if (state.curDay == 2)
            {
                state.getState = BirdLoginController.Instance.GetUserModel().secondGet;
            }
            else if (state.curDay == 3)
            {
                state.getState = BirdLoginController.Instance.GetUserModel().thirdGet;
            }
            else if (state.curDay == 4)
            {
                state.getState = BirdLoginController.Instance.GetUserModel().fourthGet;
            }
            else if (state.curDay == 5)
            {
                state.getState = BirdLoginController.Instance.GetUserModel().fifthGet;
            }
        }
    }

    private void UpdateView()
    {
        // When not purchased, or when opened with trackV4 "Yes", every slot shows no marker.
        if (!BirdLoginController.Instance.GetUserModel().purchaseGift || _closeOpenSaleUI)
        {
            for (int i = 0; i < loginStateList.Count; i++)
            {
                LoginStateObj state = loginStateList[i];
                state.tormorrowStateObj.SetActive(false);
                state.missedStateObj.SetActive(false);
                state.alreadyGetStateObj.SetActive(false);
            }
            return;
        }

        int sceneDay = BirdLoginController.Instance.GetUserModel().openDay;
        for (int i = 0; i < loginStateList.Count; i++)
        {
            LoginStateObj state = loginStateList[i];
            state.tormorrowStateObj.SetActive(false);
            state.missedStateObj.SetActive(false);
            state.alreadyGetStateObj.SetActive(false);

            // Claimed wins, then tomorrow when curDay is openDay plus 1, then missed when curDay
            // is before openDay; the slot equal to openDay gets none. With openDay 2, unclaimed
            // day 1 is missed, day 2 shows nothing, day 3 is tomorrow, and days 4 and 5 show
            // nothing.
            if (state.getState)
            {
                state.alreadyGetStateObj.SetActive(true);
            }
            else if ((state.curDay - 1) == sceneDay)
            {
                state.tormorrowStateObj.SetActive(true);
            }
            else if (state.curDay < sceneDay)
            {
                state.missedStateObj.SetActive(true);
            }
        }
    }

    #endregion 视图
}
