/*
 * Shows the savings-pig popup and runs its count-up animation. On show, it reads the IAP item and
 * two tracking values from the panel's animation info. It then sets the notify text, the
 * buy-button state, the Spine poses and a static progress bar, all from the money count the UI
 * last displayed (uiRecordMoneyCount). When the show effect ends, LightSpineComplete animates the
 * bar and counter from that count to curMoneyCount and stores curMoneyCount back, so the next
 * opening animates only new savings. Buying goes through SolreTraManager with this panel as
 * listener, and while _purchasing is set, Close and escape do nothing. Awake fetches the
 * controller and model, and Update closes the panel if no model was found.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using Spine.Unity;

public class SaveMoneyActivityMainUI : PopupPanel, SolreTraManagerPurchaseListener
{
    public Button purchaseBtn;
    public Button closeBtn;
    public Button infoBtn;
    public GameObject loadingImage;
    public CountingNumber numberText;
    public Text textTimeLeft;
    public SkeletonGraphic curtainSpine;
    public SkeletonGraphic lightSpine;
    public ScaleProgressBar progress;
    public GameObject firstPercentFullObj;
    public GameObject secondPercentFullObj;
    public Text firstTargetText;
    public SkeletonGraphic firstOkSpine;
    public Text secondTargetText;
    public SkeletonGraphic secondOkSpine;
    public SkeletonGraphic pigSpine;
    public Text priceText;
    public UITextLanguage noEnoughFirstNotifyText;
    public GameObject enoughFirstNotifyText;
    public GameObject enoughSecondNotifyText;

    /// <summary>
    /// Set on each show from the panel's animation data; its iapId is matched against purchase
    /// callbacks so that only this item's events are handled.
    /// </summary>
    private IGameIapItem _iapItem;
    private string _source;
    /// <summary>
    /// Copied from trackV3 on show; values 1 and 2 hold back a pig or check pose so that
    /// LightSpineComplete can play the transition into the next stage.
    /// </summary>
    private int _openType;
    private bool _purchasing;
    private SaveMoneyActivityController _controller;
    private SaveMoneyActivityUserModel _userModel;

    private int _firstTargetCount;
    private int _secondTargetCount;

    /// <summary>
    /// Widths read from the RectTransforms on each show. The bar is drawn as a first segment
    /// covering 0..first target and a second segment covering first..second target, both divided by
    /// the full width to get a 0..1 fill.
    /// </summary>
    private float _progressFullLength;
    private float _firstPercentProgressLength;
    private float _secondPercentProgressLength;

    /// <summary>
    /// Degrees per second added to the spinner's z angle while it is visible; the negative value
    /// makes the angle decrease.
    /// </summary>
    private float _loadingAngleSpeed = -200f;

    /// <summary>
    /// Last whole-second value written to textTimeLeft; starting at -1 makes the first Update
    /// normally write the text.
    /// </summary>
    private int _lastTimeLeft = -1;

    public void Close()
    {
        // Ignored while a purchase is pending; the this != null check uses Unity's
        // destroyed-object equality. Tracks action "2" before hiding.
        if (!_purchasing && this != null && gameObject != null)
        {
            Tracker.Instance.TrackPiggyBankPanel2("2", _openType.ToString(), _controller.GetPigState().ToString(), _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());
            PopupPanelManager.Current.HideSaveMoneyMainUI(this, PopupPanelCloseType.Close);
        }
    }

    public void Purchase()
    {
        if (!_purchasing)
        {
            // Logs the buy attempt, then passes this panel as listener so that OnPurchaseStarted
            // and OnPurchaseFinished are called back here.
            Tracker.Instance.Track("giftBox", new string[] { "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapId });
            SolreTraManager.Instance.PurchaseItem(_iapItem.iapId, PaySourceVia.SaveMoneyBox.ToString(), this);
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // Shows the spinner in place of the buy button and disables info and close, so the panel
        // cannot be dismissed while the store is busy.
        if (key == _iapItem.iapId)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
            infoBtn.enabled = false;
            closeBtn.enabled = false;
        }
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (this != null && gameObject != null && key == _iapItem.iapId)
        {
            // _purchasing must be cleared before the Close call below, because Close does nothing
            // while it is set. The result prompt is shown first, and then this panel hides.
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);
            purchaseBtn.enabled = true;
            infoBtn.enabled = true;
            closeBtn.enabled = true;
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem, null));

            Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Tracks action "1". Before the first target the button is gray but still enabled, so a
        // click opens the notify popup instead of buying.
        purchaseBtn.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackPiggyBankPanel2("1", _openType.ToString(), _controller.GetPigState().ToString(), _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());

            if (!_userModel.firstTargetArrive)
            {
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowSaveMoneyNotifyUI();
                }
            }
            else
            {
                // All three buttons are disabled before the purchase starts so that repeated
                // clicks do nothing; OnPurchaseFinished enables them again.
                purchaseBtn.enabled = false;
                infoBtn.enabled = false;
                closeBtn.enabled = false;
                Purchase();
            }
        });

        closeBtn.onClick.AddListener(() =>
        {
            Close();
        });

        infoBtn.onClick.AddListener(() =>
        {
            // Closes first, then tracks action "3" and opens the info popup.
            Close();

            Tracker.Instance.TrackPiggyBankPanel2("3", _openType.ToString(), _controller.GetPigState().ToString(), _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());

            if (PopupPanelManager.Current != null)
            {
                PopupPanelManager.Current.ShowSaveMoneyInfoUI("YES");
            }
        });

        // If the controller is missing, _userModel stays null and the next Update closes the
        // panel.
        _controller = ActivityManager.Instance.GetController<SaveMoneyActivityController>(ActivityType.SaveMoney_B, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel() as SaveMoneyActivityUserModel;
        }
    }

    private void Update()
    {
        // Spins the loading image only while it is active, that is, between purchase start and
        // finish.
        if (loadingImage.activeSelf)
        {
            Vector3 curAngle = loadingImage.transform.localEulerAngles;
            curAngle.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = curAngle;
        }

        if (_userModel == null)
        {
            Close();
            return;
        }

        var timeLeft = (_userModel != null) ? (int)_userModel.timeLeft : 0;
        // Rewrites the countdown text only when the whole-second value changes; negative values
        // are shown as 0.
        if (_lastTimeLeft != timeLeft)
        {
            textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
            _lastTimeLeft = timeLeft;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        SoundManager.Instance.PlaySaveMoneyLightSound();

        // These widths feed every progress formula below and in LightSpineComplete, so they must
        // be read before any progress call.
        _progressFullLength = progress.mainImage.GetComponent<RectTransform>().sizeDelta.x;
        _firstPercentProgressLength = firstPercentFullObj.GetComponent<RectTransform>().sizeDelta.x;
        _secondPercentProgressLength = secondPercentFullObj.GetComponent<RectTransform>().sizeDelta.x;

        // Panel data is expected to be an IGameIapItem; _purchasing is reset so that the buttons
        // start usable on each show.
        _iapItem = _popupPanelAnimInfo.data as IGameIapItem;
        _openType = _popupPanelAnimInfo.trackV3;
        _source = _popupPanelAnimInfo.trackV4;
        _purchasing = false;
        priceText.text = _iapItem.priceString;
        loadingImage.gameObject.SetActive(false);

        // Exactly one of three notices is shown: the missing first-target count, the second-target
        // notice, or the first-target notice.
        if (!_userModel.firstTargetArrive)
        {
            noEnoughFirstNotifyText._arg = SaveMoneyConfig.Instance.staticItem.firstTargetCount.ToString();
            noEnoughFirstNotifyText.gameObject.SetActive(true);
            enoughFirstNotifyText.SetActive(false);
            enoughSecondNotifyText.SetActive(false);
        }
        else
        {
            if (_userModel.secondTargetArrive)
            {
                enoughFirstNotifyText.SetActive(false);
                noEnoughFirstNotifyText.gameObject.SetActive(false);
                enoughSecondNotifyText.SetActive(true);
            }
            else
            {
                enoughFirstNotifyText.SetActive(true);
                noEnoughFirstNotifyText.gameObject.SetActive(false);
                enoughSecondNotifyText.SetActive(false);
            }
        }

        // Before the first target the button is gray but enabled, so clicks reach the notify
        // popup. With openType 1 it is gray and disabled until the counting animation in
        // LightSpineComplete finishes.
        if (!_userModel.firstTargetArrive)
        {
            ImageUtil.SetImageGray(purchaseBtn.transform.Find("Content").GetComponent<Image>(), true);
            purchaseBtn.enabled = true;
        }
        else
        {
            if (_openType == 1)
            {
                ImageUtil.SetImageGray(purchaseBtn.transform.Find("Content").GetComponent<Image>(), true);
                purchaseBtn.enabled = false;
            }
            else
            {
                ImageUtil.SetImageGray(purchaseBtn.transform.Find("Content").GetComponent<Image>(), false);
                purchaseBtn.enabled = true;
            }
        }

        // Stops any breathing effect left from a previous showing; LightSpineComplete restarts it
        // when needed.
        purchaseBtn.gameObject.GetComponent<UIElementEffect>().StopAllActions();
        purchaseBtn.gameObject.SetActive(true);

        // The counter starts at the last displayed count, not the current one; LightSpineComplete
        // counts it up.
        numberText.gameObject.GetComponent<Text>().text = _userModel.uiRecordMoneyCount.ToString();

        SpineUtil.PlayAnim(curtainSpine, "strike", false);
        SpineUtil.AddAnim(curtainSpine, "still");

        _firstTargetCount = SaveMoneyConfig.Instance.staticItem.firstTargetCount;
        _secondTargetCount = SaveMoneyConfig.Instance.staticItem.secondTargetCount;

        // With openType 1 the pig stays at stage 1, and with openType 2 at stage 2, even after the
        // targets are reached, so that strike_1_2 or strike_2_3 can play later.
        if (!_userModel.firstTargetArrive)
        {
            SpineUtil.PlayAnim(pigSpine, "still_1");
        }
        else
        {
            if (_openType == 1)
            {
                SpineUtil.PlayAnim(pigSpine, "still_1");
            }
            else if (_openType == 2)
            {
                SpineUtil.PlayAnim(pigSpine, "still_2");
            }
            else
            {
                if (!_userModel.secondTargetArrive)
                {
                    SpineUtil.PlayAnim(pigSpine, "still_2");
                }
                else
                {
                    SpineUtil.PlayAnim(pigSpine, "still_3");
                }
            }
        }

        // openType 1 leaves the first check unticked and openType 2 leaves the second unticked, so
        // that LightSpineComplete can play their strike animation.
        if (_userModel.firstTargetArrive)
        {
            if (_openType == 1)
            {
                SpineUtil.PlayAnim(firstOkSpine, "still_0", false);
            }
            else
            {
                SpineUtil.PlayAnim(firstOkSpine, "still_1", false);
            }
        }
        else
        {
            SpineUtil.PlayAnim(firstOkSpine, "still_0", false);
        }

        if (_userModel.secondTargetArrive)
        {
            if (_openType == 2)
            {
                SpineUtil.PlayAnim(secondOkSpine, "still_0", false);
            }
            else
            {
                SpineUtil.PlayAnim(secondOkSpine, "still_1", false);
            }
        }
        else
        {
            SpineUtil.PlayAnim(secondOkSpine, "still_0", false);
        }

        firstTargetText.text = _firstTargetCount.ToString();
        secondTargetText.text = _secondTargetCount.ToString();

        // Worked example with full width 600, first segment 200, second segment 400, targets 100
        // and 300, and 200 recorded: (200 + (200-100)/(300-100)*400)/600 ≈ 0.667. Counts at or
        // above the second target fill the bar completely.
        if (_userModel.firstTargetArrive && _userModel.secondTargetArrive)
        {
            if (_userModel.uiRecordMoneyCount < _secondTargetCount)
            {
                float targetProgressLength = (float)Mathf.Max(0, _userModel.uiRecordMoneyCount - _firstTargetCount) / (_secondTargetCount - _firstTargetCount);
                var currentProgress = (_firstPercentProgressLength + targetProgressLength * _secondPercentProgressLength) /
                    _progressFullLength;

                progress.SetNoAnimProgress(currentProgress);
            }
            else
            {
                progress.SetNoAnimProgress(1f);
            }

        }
        else if (!_userModel.firstTargetArrive)
        {
            // Before the first target the count is scaled over the first segment only. For
            // example, 50 of 100 with segment 200 of 600 gives 50/100*200/600 ≈ 0.167.
            var currentProgress = (float)(_userModel.uiRecordMoneyCount) / _firstTargetCount *
                _firstPercentProgressLength / _progressFullLength;

            progress.SetNoAnimProgress(currentProgress);
        }
        else
        {
            // The first target is flagged but the recorded count is still below it, so the bar
            // stays inside the first segment; otherwise the two-segment formula applies.
            if (_userModel.uiRecordMoneyCount < _firstTargetCount)
            {
                var currentProgress = (float)(_userModel.uiRecordMoneyCount) / _firstTargetCount *
                    _firstPercentProgressLength / _progressFullLength;

                progress.SetNoAnimProgress(currentProgress);
            }
            else
            {
                var targetProgressLength = (float)Mathf.Max(0, _userModel.uiRecordMoneyCount - _firstTargetCount) /
                    (_secondTargetCount - _firstTargetCount);
                var currentProgress = (_firstPercentProgressLength + targetProgressLength * _secondPercentProgressLength) /
                    _progressFullLength;

                progress.SetNoAnimProgress(currentProgress);
            }
        }

        SpineUtil.PlayAnim(lightSpine, "strike", false);
        SpineUtil.AddAnim(lightSpine, "still");
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        // Starts the count-up once the popup is fully shown, then tracks the show as action "0".
        LightSpineComplete();

        Tracker.Instance.TrackPiggyBankPanel2("0", _openType.ToString(), _controller.GetPigState().ToString(), _userModel.timeLeft.ToString(), _controller.GetConfig().Id.ToString());
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        // Refuses escape during a purchase; otherwise closes through Close (which tracks the
        // event) and reports the escape as handled.
        if (!base.CanEscape())
        {
            return false;
        }

        if (_purchasing)
        {
            return false;
        }

        Close();

        return true;
    }

    private void LightSpineComplete()
    {
        // Animates only when the model's money differs from what was last displayed; otherwise it
        // just sets the final poses.
        if (_userModel.uiRecordMoneyCount != _userModel.curMoneyCount)
        {
            if (!_userModel.firstTargetArrive)
            {
                // Still before the first target: the bar tweens within the first segment over 1.2
                // s, and both checks are reset to unticked when it ends.
                var targetProgress = (float)(_userModel.curMoneyCount) / _firstTargetCount *
                     _firstPercentProgressLength / _progressFullLength;

                progress.SetAnimProgress(targetProgress, 1.2f, 0f, () =>
                {
                    SpineUtil.PlayAnim(firstOkSpine, "still_0", false);
                    SpineUtil.PlayAnim(secondOkSpine, "still_0", false);
                });
            }
            else
            {
                if (!_userModel.secondTargetArrive)
                {
                    SpineUtil.PlayAnim(secondOkSpine, "still_0", false);

                    // The first target was crossed since the last display. The bar fills exactly
                    // to the end of the first segment (1.5 s), then the first check ticks, with a
                    // strike for openType 1. After that, the bar continues into the second segment
                    // (0.5 s after a 0.2 s delay).
                    if (_userModel.uiRecordMoneyCount < _firstTargetCount)
                    {
                        var targetProgress = 1f * _firstPercentProgressLength / _progressFullLength;

                        progress.SetAnimProgress(targetProgress, 1.5f, 0f, () =>
                        {
                            if (_openType == 1)
                            {
                                SpineUtil.PlayAnim(firstOkSpine, "strike", false);
                                SpineUtil.AddAnim(firstOkSpine, "still_1", false);
                            }
                            else
                            {
                                SpineUtil.PlayAnim(firstOkSpine, "still_1", false);
                            }

                            var targetProgressLength = (float)Mathf.Max(0, _userModel.curMoneyCount - _firstTargetCount) / (_secondTargetCount - _firstTargetCount);
                            var lastProgress = (_firstPercentProgressLength + targetProgressLength * _secondPercentProgressLength) / _progressFullLength;

                            progress.SetAnimProgress(lastProgress, 0.5f, 0.2f);
                        });
                    }
                    else
                    {
                        // The display was already past the first target, so the bar tweens
                        // straight to its two-segment position.
                        SpineUtil.PlayAnim(firstOkSpine, "still_1", false);

                        var targetProgressLength = (float)Mathf.Max(0, _userModel.curMoneyCount - _firstTargetCount) / (_secondTargetCount - _firstTargetCount);
                        var targetProgress = (_firstPercentProgressLength + targetProgressLength * _secondPercentProgressLength) / _progressFullLength;

                        progress.SetAnimProgress(targetProgress, 1.2f, 0f);
                    }
                }
                else
                {
                    SpineUtil.PlayAnim(firstOkSpine, "still_1", false);

                    var targetProgressLength = (float)Mathf.Max(0, _userModel.curMoneyCount - _firstTargetCount) / (_secondTargetCount - _firstTargetCount);
                    // Min caps the fill at 1, since curMoneyCount may exceed the second target and
                    // push the ratio past 1. The second check ticks when the tween ends, with a
                    // strike for openType 2.
                    var targetProgress = Mathf.Min(1f, (_firstPercentProgressLength + targetProgressLength * _secondPercentProgressLength) / _progressFullLength);

                    progress.SetAnimProgress(targetProgress, 1.2f, 0f, () =>
                    {
                        if (_userModel.secondTargetArrive)
                        {
                            if (_openType == 2)
                            {
                                SpineUtil.PlayAnim(secondOkSpine, "strike", false);
                                SpineUtil.AddAnim(secondOkSpine, "still_1", false);
                            }
                            else
                            {
                                SpineUtil.PlayAnim(secondOkSpine, "still_1", false);
                            }
                        }
                    });
                }
            }

            SoundManager.Instance.PlaySaveMoneyCountingNumberSound();
            // The counter tweens over the same 1.2 s as the bar. When it finishes, the buy button
            // is enabled again (gray if the first target is still missing) and the pig transition
            // plays for openType 1 or 2. The button breathes once for openType 1 and keeps looping
            // once the second target is reached.
            numberText.ChangeTo(_userModel.uiRecordMoneyCount, _userModel.curMoneyCount, 1.2f, () =>
            {
                if (_userModel.firstTargetArrive)
                {
                    ImageUtil.SetImageGray(purchaseBtn.transform.Find("Content").GetComponent<Image>(), false);
                    purchaseBtn.enabled = true;
                }
                else
                {
                    ImageUtil.SetImageGray(purchaseBtn.transform.Find("Content").GetComponent<Image>(), true);
                    purchaseBtn.enabled = true;
                }

                if (_openType == 1)
                {
                    SpineUtil.PlayAnim(pigSpine, "strike_1_2", false);
                    SpineUtil.AddAnim(pigSpine, "still_2");
                    SoundManager.Instance.PlaySaveMoneyCoinsDropSound();

                    purchaseBtn.gameObject.GetComponent<UIElementEffectCurveTemplateAction>().info.loop = false;
                    purchaseBtn.gameObject.GetComponent<UIElementEffect>().ShowBreathe();
                }
                else if (_openType == 2)
                {
                    SpineUtil.PlayAnim(pigSpine, "strike_2_3", false);
                    SpineUtil.AddAnim(pigSpine, "still_3");
                    SoundManager.Instance.PlaySaveMoneyCoinsDropSound();
                }

                if (_userModel.secondTargetArrive)
                {
                    purchaseBtn.gameObject.GetComponent<UIElementEffectCurveTemplateAction>().info.loop = true;
                    purchaseBtn.gameObject.GetComponent<UIElementEffect>().ShowBreathe();
                }
            });
        }
        else
        {
            // There is no new money, so the check poses are set straight to their final state
            // without animation.
            if (_userModel.firstTargetArrive)
            {
                SpineUtil.PlayAnim(firstOkSpine, "still_1", false);
            }
            else
            {
                SpineUtil.PlayAnim(firstOkSpine, "still_0", false);
            }

            if (_userModel.secondTargetArrive)
            {
                SpineUtil.PlayAnim(secondOkSpine, "still_1", false);
            }
            else
            {
                SpineUtil.PlayAnim(secondOkSpine, "still_0", false);
            }

            if (_userModel.secondTargetArrive)
            {
                purchaseBtn.gameObject.GetComponent<UIElementEffectCurveTemplateAction>().info.loop = true;
                purchaseBtn.gameObject.GetComponent<UIElementEffect>().ShowBreathe();
            }
        }

        // Runs right away, before the tweens finish, so that the next showing starts from the
        // current count.
        _userModel.uiRecordMoneyCount = _userModel.curMoneyCount;
    }
}
