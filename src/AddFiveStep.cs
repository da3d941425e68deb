/*
 * Shows the paid extra-moves offer that opens when a level runs out of moves, sliding in and out
 * on custom curves. Awake builds the slide curves. OnShowEffectStart reads whether the level just
 * failed, fills in the level targets and the price, and starts the slide-down. When the slide-down
 * ends, a ten-second display countdown begins. A purchase takes the cash, hands addMovesData to
 * LevelController and closes with OK. The close and turntable paths set closeTemp so the hide does
 * not report back to the level, and confirmed blocks further input after a purchase.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class AddFiveStep : PopupPanel {
    public Text moneyCostLabel;
    public Text LabelCountdown;
    public Require[] Requires;
    private AddMovesData addMovesData;
    public GameObject Add5Info;
    public GameObject Add5Icon;
    public GameObject Add10Icon;
    public SkeletonGraphic CatSpine;
    
    /// <summary>
    /// Slide-in and slide-out curves, both moving mainContent by the same vertical distance extraY.
    /// </summary>
    private CurveTemplate slideDown;
    private CurveTemplate slideUp;
    private float extraY;
    private bool confirmed;
    private bool showFromLevelFailed;
    private bool closeTemp;

    private void InitCurve() {
        // The distance grows with the camera size so the panel starts fully off screen, e.g.
        // orthographicSize 5 gives 5 * 100 + 670 = 1170.
        extraY = Camera.main.orthographicSize * 100f + 670;
        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.6f;
        slideDown.info.distanceY = extraY;
        slideUp.info.distanceY = extraY;
        slideDown.target = mainContent;
        slideUp.target = mainContent;
        // When each curve finishes, the base show or hide completion logic runs.
        slideDown.endCallBack = () => OnShowEffectDone();
        slideUp.endCallBack = () => OnHideEffectDone();
    }

    /// <summary>
    /// Returns DIY for every way type, and the motion comes from the curves started in
    /// OnShowEffectStart and OnHideEffectStart.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType) {
        return PopupEffectType.DIY;
    }
    
    protected override void PlayShowEffectSound() { SoundManager.Instance.PopupWindowDown(); }
    protected override void PlayHideEffectSound() { SoundManager.Instance.PopupWindowUp(); }

    protected override void Awake() {
        InitCurve();
        base.Awake();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    private void CloseSelf() {
        // Unity's overloaded null check also catches a destroyed panel, so a late call on a dead
        // or inactive popup does nothing.
        if (this == null || gameObject == null || !gameObject.activeInHierarchy) {
            return;
        }
        PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
    }
    
    protected override void OnShowEffectStart() {
        closeTemp = false;
        // The show data must be a boxed bool, or this cast throws.
        showFromLevelFailed = (bool) _popupPanelAnimInfo.data;
        UpdateRequires();
        // This sets addMovesData, which OnAdd5Moves and OnHideEffectDone pass to the level later.
        UpdateFailedTime();
        slideDown.isExecute = true;
        if (showFromLevelFailed) {
            SoundManager.Instance.StopBGMusic();
        }
        base.OnShowEffectStart();
        // With a mix of zero, still_1 plays once and then cuts straight to looping still_2 with no
        // blend.
        CatSpine.AnimationState.Data.DefaultMix = 0f;
        CatSpine.AnimationState.SetAnimation(0, "still_1", false);
        CatSpine.AnimationState.AddAnimation(0, "still_2", true, 0f);
    }

    protected override void OnShowEffectDone() {
        base.OnShowEffectDone();
        if (showFromLevelFailed && SoundManager.Instance != null) {
            SoundManager.Instance.PlayAdd5MovesBGM();
        }
        // StartCoroutine needs an active GameObject, so the countdown is skipped if the panel was
        // hidden during the slide.
        if (this != null && gameObject != null && gameObject.activeInHierarchy) {
            StartCoroutine(Countdown());
        }
    }
    
    protected override void OnHideEffectStart() {
        slideUp.isExecute = true;
        base.OnHideEffectStart();
    }

    protected override void OnHideEffectDone() {
        base.OnHideEffectDone();
        // closeTemp is true after the quit-confirm or turntable path, and then the level is not
        // told the panel closed.
        if (!closeTemp && LevelController.Current != null) {
            LevelController.Current.OnAddFiveLevelHide(addMovesData);
        }
    }

    /// <summary>
    /// The back key is handled as a press on the close button whenever the base class allows
    /// escape.
    /// </summary>
    public override bool CanEscape() {
        if (!base.CanEscape()) return false;
        OnClose();
        return true;
    }

    public void OnClose() {
        // Input is ignored while the panel is animating or after a purchase.
        if (IsShowingOrHiding() || confirmed) return;
        // Both branches close the panel, but when the quit confirmation appears, closeTemp keeps
        // OnHideEffectDone from notifying the level.
        if (LevelController.Current.activityManager.TryShowQuitConfirm(LevelQuitSource.GameFailedQuit)) {
            closeTemp = true;
            PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
        }
        else {
            PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
        }
    }

    public void OnTurplate()
    {
        closeTemp = true;
        PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
    }

    public void OnAdd5Moves() {
        if (IsShowingOrHiding() || confirmed) {
            return;
        }
        int cost = addMovesData.Cost;
        // With too little cash the diamond shop opens and this panel stays up, so the player can
        // buy again afterwards.
        if (cost > GameManager.Instance.User.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.AddFiveStep, null, null),false);
        }
        else
        {
            GameManager.Instance.User.ReduceCash(cost, UseCashSourceType.AddFiveMoves, "-1");
            SoundManager.Instance.AddFiveStep();
            SoundManager.Instance.PlayLevelContinue();
            LogEventHelper.Instance.AddFiveSteps();
            LevelController.Current.levelLog.addFiveTime++;
            PlayAdd5Animation();
            // After a purchase, every later tap on buy or close is ignored.
            confirmed = true;
        }
    }
    
    private void PlayAdd5Animation() {
        // The level applies the moves first. The step label is then forced to 0 so the top bar can
        // animate the new moves flying in from Add5Icon over 0.8 s. The panel closes with OK and
        // closeTemp false, so OnAddFiveLevelHide also runs.
        LevelController.Current.OnConfirmAddFive(addMovesData);
        LevelTopBar.Current.StepLeftLabel.text = "0";
        LevelTopBar.Current.PlayAdd5Animation(Add5Icon.transform.position, 0.8f);
        PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.OK);
    }
    
    #region 自身逻辑

    /// <summary>
    /// Shows 10 down to 0, one value per second, which is eleven values. It only updates the label
    /// and triggers nothing when it ends.
    /// </summary>
    private IEnumerator Countdown() {
        var t = 10;
        var second = new WaitForSeconds(1f);
        while (t >= 0) {
            LabelCountdown.text = t.ToString();
            yield return second;
            t--;
        }
    }

    public void UpdateRequires() {
        var targets = LevelController.Current.level.targets;
        // Requires needs at least as many entries as the level has targets. Any extra entries are
        // hidden by the next loop.
        for (int i = 0; i < targets.Count; i++) {
            Requires[i].gameObject.SetActive(true);
            Requires[i].InitView(RequireType.LevelAddFive, targets[i], LevelController.Current.levelSkinType);
        }

        for (int i = targets.Count; i < Requires.Length; i++) {
            Requires[i].gameObject.SetActive(false);
        }
    }

    private void UpdateFailedTime() {
        var failedCount = LevelController.Current.levelLog.failedCount;
        var adsTimes = LevelController.Current.levelLog.addFiveAdsGotStepAwardTimes;
        // The price tier is failures minus ad-rewarded retries, e.g. 3 failures and 1 ad reward
        // look up tier 2.
        addMovesData = AddMovesConfig.Instance.GetAddMovesData(failedCount - adsTimes);
        moneyCostLabel.text = string.Format("{0}", addMovesData.Cost);
        if (Add10Icon != null) {
            // The larger icon is shown whenever the tier grants other than five moves.
            Add10Icon.SetActive(addMovesData.AddMove != 5);
        }
        else {
            MTDebug.LogError(" Add10Icon null"); 
        }
        
        float totalPlusSize = 0;
        var awardItem = Add5Info.transform.Find("AwardItem").gameObject;
        var plusText = Add5Info.transform.Find("PlusText").gameObject;
        if (addMovesData.AddBoosters.Length == 0) {
            plusText.SetActive(false);
            awardItem.SetActive(false);
        }
        else {
            bool hasItem = false;
            for (int i = 0; i < addMovesData.AddBoosters.Length; i++) {
                SystemAwardItem item = addMovesData.AddBoosters[i];
                // Zero-count boosters are skipped. The first one shown reuses the template item
                // and later ones are clones under the same parent.
                if (item.num == 0) continue;
                GameObject ts = null;
                if (hasItem) {
                    ts = GameObject.Instantiate(awardItem, awardItem.transform.parent);
                }
                else {
                    ts = awardItem;
                    hasItem = true;
                }
                var img = ts.transform.Find("Content/Image").GetComponent<Image>();
                img.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);
                img.SetNativeSize();
                // A count of 1 hides the number label entirely.
                if (item.num == 1) {
                    ts.transform.Find("Content/num").gameObject.SetActive(false);
                }
                else {
                    var numText = ts.transform.Find("Content/num").GetComponent<Text>();
                    numText.text = item.numToString();
                    numText.resizeTextForBestFit = true;
                }
            }
            
            // Width is the plus sign plus one item width per booster entry, e.g. 40 + 100 * 2 =
            // 240.
            float p = plusText.GetComponent<RectTransform>().sizeDelta.x;
            totalPlusSize += p;
            float s = awardItem.GetComponent<RectTransform>().sizeDelta.x;
            totalPlusSize += s * addMovesData.AddBoosters.Length;
            
        }
        var rectTransform = Add5Info.GetComponent<RectTransform>();
        // Shifting left by half the extra width centres the row, e.g. 240 wide moves it to x =
        // -120. With no boosters it goes to x = 0.
        rectTransform.anchoredPosition = new Vector2(-totalPlusSize/2, rectTransform.anchoredPosition.y);
    }

    #endregion
}
