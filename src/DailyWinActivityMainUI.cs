/*
 * Popup where the daily-win paper balance is spent on one of four configured rewards. Awake
 * fetches the controller and model and disables the buttons. OnShowEffectStart reads the open
 * type, starts the Spine loops and draws from the cached count. OnShowEffectDone counts up to the
 * real balance and then enables the affordable buttons. An exchange deducts the cost through a
 * counting animation, then shows the awards popup, commits the new balance and redraws.
 * _isAnimBlocking locks input throughout, and each action sends a tracking event with code 0 to 3.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex.Utils;

public class DailyWinActivityMainUI : PopupPanel
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no panel instance is alive.
    /// </summary>
    public static DailyWinActivityMainUI Instance { get; private set; }

    public Text titleLabel;
    public Text timeLabel;
    
    public Button closeBtn;

    public SkeletonGraphic catSpine;
    public SkeletonGraphic catFootSpine;
    public SkeletonGraphic cloudSpine;

    /// <summary>
    /// State one or two shows when no paper is held, chosen by whether maxLevelCount exceeds 1;
    /// state three shows when any paper is held.
    /// </summary>
    public UITextLanguage cloudTextStateOne;
    public UITextLanguage cloudTextStateTwo;

    public GameObject cloudTextStateThree;

    public SkeletonGraphic paperSpine;
    public CountingNumber paperCountText;

    /// <summary>
    /// Shown only when paperCount is zero; its two text variants are chosen by whether levelWinGet
    /// exceeds 1.
    /// </summary>
    public GameObject noPaperRightNotifyObj;
    public UITextLanguage noPaperNotifyTextStateOne;
    public UITextLanguage noPaperNotifyTextStateTwo;
    public SkeletonGraphic noPaperPicSpine;

    /// <summary>
    /// Shown instead of the no-paper notice whenever paperCount is above zero.
    /// </summary>
    public GameObject hasPaperRightNotifyObj;

    public HintNotify hintNotifyObj;
    public Button hintBtn;
    
    /// <summary>
    /// Slot N (1 to 4) reads rewardsItems[N-1]: the amount of its first award and its needCount;
    /// while paperCount is below needCount the button is grayed and its cost text loses its
    /// shadows.
    /// </summary>
    public Text firstRewardNum;
    public Text firstRewardNeedPaperText;
    public Button firstRewardGetBtn;

    public Text secondRewardNum;
    public Text secondRewardNeedPaperText;
    public Button secondRewardGetBtn;

    public Text thirdRewardNum;
    public Text thirdRewardNeedPaperText;
    public Button thirdRewardGetBtn;

    public Text fourthRewardNum;
    public Text fourthRewardNeedPaperText;
    public Button fourthRewardGetBtn;

    /// <summary>
    /// Hidden on every RefreshAllView and shown only during an exchange, where it plays flying_N
    /// for reward N.
    /// </summary>
    public SkeletonGraphic paperFlySpine;

    DailyWinActivityController _controller = null;
    DailyWinActivityUserModel _userModel = null;

    /// <summary>
    /// True while a count animation runs; ClosePanel, the hint and reward handlers and CanEscape
    /// check it, and only the ChangeTo callbacks clear it again.
    /// </summary>
    bool _isAnimBlocking = false;

    /// <summary>
    /// Last timeLeft written to timeLabel. It starts at -1, so the first Update with time remaining
    /// always formats the label.
    /// </summary>
    double _lastTimeLeft = -1;
    /// <summary>
    /// Taken from the popup data when shown and -1 before that; 4 means the panel was opened from
    /// the level start icon, 3 from the activity entry.
    /// </summary>
    int _openType = -1;

    /// <summary>
    /// Ignored while hiding or animating. The close is tracked only if model, controller and config
    /// exist, but the panel hides either way; for open type 4 the start box for the current play
    /// level is shown after this panel is hidden.
    /// </summary>
    public void ClosePanel()
    {
        if (IsHiding() || _isAnimBlocking)
        {
            return;
        }

        if (PopupPanelManager.Current != null)
        {
            //埋点 0-打开 1-兑换 2-提示 3-关闭
            if (_userModel != null && _controller != null && _controller.GetConfig() != null)
            {
                Tracker.Instance.TrackDailyWinPanel("3", _openType.ToString(),"-1", _userModel.paperCount.ToString(), _userModel.timeLeft.ToString(),
                    _controller.GetConfig().Id.ToString());
            }

            PopupPanelManager.Current.HideDailyWinActivityMainUI(this);
            if (_openType == 4)
            {
                PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromDailyWinActivity);
            }
        }
    }

    /// <summary>
    /// Controller and model are resolved once here; if either is null, Update and the show
    /// callbacks close the panel. Buttons start disabled so nothing is clickable until
    /// OnShowEffectDone enables them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        _isAnimBlocking = false;
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<DailyWinActivityController>(ActivityType.DailyWinEvent);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<DailyWinActivityUserModel>();
        }
        DisableAllBtns();
    }

    /// <summary>
    /// Listeners are added once. The reward buttons map to ids 1 to 4 for ExchangeRewards, and the
    /// hint button tracks action 2 before forwarding to the hint notify unless an animation is
    /// running.
    /// </summary>
    void Start()
    {
        closeBtn.onClick.AddListener(() =>
            {
                ClosePanel();
            });

        hintBtn.onClick.AddListener(() =>
            {
                if (_isAnimBlocking)
                {
                    return;
                }
                //埋点 0-打开 1-兑换 2-提示 3-关闭
                Tracker.Instance.TrackDailyWinPanel("2", _openType.ToString(),"-1", _userModel.paperCount.ToString(), _userModel.timeLeft.ToString(),
                    _controller.GetConfig().Id.ToString());
                hintNotifyObj.OnBtnClick(); 
            });

        firstRewardGetBtn.onClick.AddListener(() =>
            {
                ExchangeRewards(1);
            });

        secondRewardGetBtn.onClick.AddListener(() =>
            {
                ExchangeRewards(2);
            });

        thirdRewardGetBtn.onClick.AddListener(() =>
            {
                ExchangeRewards(3);
            });

        fourthRewardGetBtn.onClick.AddListener(() =>
            {
                ExchangeRewards(4);
            });
    }

    /// <summary>
    /// Runs every frame: it closes the panel if the model or controller is missing, otherwise shows
    /// the countdown while timeLeft is positive and the title once it reaches zero.
    /// </summary>
    void Update()
    {
        if (_userModel == null || _controller == null)
        {
            ClosePanel();
            return;
        }

        if (_userModel.timeLeft > 0)
        {
            titleLabel.gameObject.SetActive(false);
            timeLabel.gameObject.SetActive(true);

            // The label is rewritten only when timeLeft changes, so a value of 125.0 seen on many
            // frames is formatted once; the double is truncated to whole seconds.
            if (_lastTimeLeft != _userModel.timeLeft)
            {
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
                _lastTimeLeft = _userModel.timeLeft;
            }
        }
        else
        {
            titleLabel.gameObject.SetActive(true);
            timeLabel.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _isAnimBlocking = false;
        Instance = null;
    }

    /// <summary>
    /// Runs as the show effect begins, before OnShowEffectDone. Buttons are disabled again here,
    /// and each intro animation plays once and then queues its looping still state.
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        if (_userModel == null || _controller == null)
        {
            ClosePanel();
            return;
        }

        // The popup data must be a boxed int here, since an unboxing cast to int accepts nothing
        // else.
        _openType = (int)_popupPanelAnimInfo.data;
        DisableAllBtns();
        //大饼持续循环播放
        paperSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(paperSpine, "still", true, 0 );
        //提示弹窗事件id
        hintNotifyObj.SetActId(_controller.GetConfig().Id);
        //猫猫持续循环播放
        catSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(catSpine, "in", false, 0);
        SpineUtil.AddAnim(catSpine, "still", true, 0);
        //猫猫脚持续循环播放
        catFootSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(catFootSpine, "in", false, 0);
        SpineUtil.AddAnim(catFootSpine, "still", true, 0);
        //猫猫云朵持续循环播放
        cloudSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(cloudSpine, "in", false, 0);
        SpineUtil.AddAnim(cloudSpine, "still", true, 0);

        // The number shown comes from uiCachePaperCount, while the notices and button graying
        // follow paperCount; OnShowEffectDone later brings the number up to date.
        RefreshAllView();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        //首次打开时自动弹出提示
        if (_userModel.hasOpenMainPanel == false)
        {
            hintNotifyObj.AutoShowObj();
        }
        _userModel.hasOpenMainPanel = true;

        //如果缓存的吗不一样播放播放开奖动画
        if (_userModel.paperCount != _userModel.uiCachePaperCount)
        {
            _isAnimBlocking = true;
            paperSpine.AnimationState.Data.DefaultMix = 0;
            SpineUtil.PlayAnim(paperSpine, "strike_1", false, 0);
            SpineUtil.AddAnim(paperSpine, "still", true, 0);

            paperCountText.ChangeTo(_userModel.uiCachePaperCount, _userModel.paperCount, 0.6f, () =>
                {
                    _isAnimBlocking = false;
                    ActiveBtnAfterSthDone();
                    _userModel.uiCachePaperCount = _userModel.paperCount;
                });
        }
        else
        {
            _isAnimBlocking = false;
            ActiveBtnAfterSthDone();
            _userModel.uiCachePaperCount = _userModel.paperCount;
        }

        //埋点 0-打开 1-兑换 2-提示 3-关闭
        Tracker.Instance.TrackDailyWinPanel("0", _openType.ToString(),"-1", _userModel.paperCount.ToString(), _userModel.timeLeft.ToString(),
            _controller.GetConfig().Id.ToString());
    }

    /// <summary>
    /// Back-key handling: while an animation runs it returns true without closing; otherwise it
    /// asks the base class and closes the panel when the base allows it.
    /// </summary>
    public override bool CanEscape()
    {
        //处于兑换动画中，按返回键无效
        if (_isAnimBlocking)
        {
            return true;
        }

        if (base.CanEscape() == false)
        {
            return false;
        }

        ClosePanel();
        return true;
    }

    #region privite
    /// <summary>
    /// Only the Button components are disabled, so the buttons stay visible but ignore clicks.
    /// </summary>
    void DisableAllBtns()
    {
        closeBtn.enabled = false;
        hintBtn.enabled = false;
        firstRewardGetBtn.enabled = false;
        secondRewardGetBtn.enabled = false;
        thirdRewardGetBtn.enabled = false;
        fourthRewardGetBtn.enabled = false;
    }

    /// <summary>
    /// All cloud and notice nodes are switched off first and then the ones matching paperCount are
    /// switched on, so repeated refreshes after an exchange leave no stale state. The reward slots
    /// need at least four rewardsItems, each with at least one reward.
    /// </summary>
    void RefreshAllView()
    {
        //刷新取整数部分
        paperCountText.gameObject.GetComponent<Text>().text = _userModel.uiCachePaperCount.ToString();

        //先关闭所有的cloud相关节点
        cloudTextStateOne.gameObject.SetActive(false);
        cloudTextStateTwo.gameObject.SetActive(false);
        cloudTextStateThree.SetActive(false);

        noPaperRightNotifyObj.SetActive(false);

        hasPaperRightNotifyObj.SetActive(false);

        if (_userModel.paperCount > 0)
        {
            cloudTextStateThree.SetActive(true);
            hasPaperRightNotifyObj.SetActive(true);
        }
        else
        {
            noPaperNotifyTextStateOne.gameObject.SetActive(false);
            noPaperNotifyTextStateTwo.gameObject.SetActive(false);
            noPaperRightNotifyObj.SetActive(true);
            noPaperPicSpine.AnimationState.Data.DefaultMix = 0;
            SpineUtil.PlayAnim(noPaperPicSpine, "in", false, 0);
            SpineUtil.AddAnim(noPaperPicSpine, "still", true, 0);

            if (DailyWinActivityConfig.Instance.staticItem.maxLevelCount > 1)
            {
                cloudTextStateTwo._arg = DailyWinActivityConfig.Instance.staticItem.maxLevelCount.ToString();
                cloudTextStateTwo.gameObject.SetActive(true);
            }
            else
            {
                cloudTextStateOne._arg = DailyWinActivityConfig.Instance.staticItem.maxLevelCount.ToString();
                cloudTextStateOne.gameObject.SetActive(true);
            }

            if (DailyWinActivityConfig.Instance.staticItem.levelWinGet > 1)
            {
                noPaperNotifyTextStateTwo._arg = DailyWinActivityConfig.Instance.staticItem.levelWinGet.ToString();
                noPaperNotifyTextStateTwo.gameObject.SetActive(true);
            }
            else
            {
                noPaperNotifyTextStateOne._arg = DailyWinActivityConfig.Instance.staticItem.levelWinGet.ToString();
                noPaperNotifyTextStateOne.gameObject.SetActive(true);
            }
        }

        firstRewardNum.text = DailyWinActivityConfig.Instance.rewardsItems[0].rewards[0].numToString();
        firstRewardNeedPaperText.text = DailyWinActivityConfig.Instance.rewardsItems[0].needCount.ToString();
        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[0].needCount)
        {
            firstRewardGetBtn.image.material = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Material>(
                "Assets/Art/AbResources/Activity/DailyWin/UIGray.mat");
            // Unaffordable slots get the gray material loaded from the asset bundle and lose their
            // cost-text shadows; affordable slots get a null material and their shadows back.
            if (firstRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && firstRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in firstRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = false;
                }
            }
        }
        else
        {
            firstRewardGetBtn.image.material = null;
            if (firstRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && firstRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in firstRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = true;
                }
            }
        }

        secondRewardNum.text = DailyWinActivityConfig.Instance.rewardsItems[1].rewards[0].numToString();
        secondRewardNeedPaperText.text = DailyWinActivityConfig.Instance.rewardsItems[1].needCount.ToString();
        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[1].needCount)
        {
            secondRewardGetBtn.image.material = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Material>(
                "Assets/Art/AbResources/Activity/DailyWin/UIGray.mat");
            if (secondRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && secondRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in secondRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = false;
                }
            }
        }
        else
        {
            secondRewardGetBtn.image.material = null;
            if (secondRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && secondRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in secondRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = true;
                }
            }
        }

        thirdRewardNum.text = DailyWinActivityConfig.Instance.rewardsItems[2].rewards[0].numToString();
        thirdRewardNeedPaperText.text = DailyWinActivityConfig.Instance.rewardsItems[2].needCount.ToString();
        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[2].needCount)
        {
            thirdRewardGetBtn.image.material = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Material>(
                "Assets/Art/AbResources/Activity/DailyWin/UIGray.mat");
            if (thirdRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && thirdRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in thirdRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = false;
                }
            }
        }
        else
        {
            thirdRewardGetBtn.image.material = null;
            if (thirdRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && thirdRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in thirdRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = true;
                }
            }
        }

        fourthRewardNum.text = DailyWinActivityConfig.Instance.rewardsItems[3].rewards[0].numToString();
        fourthRewardNeedPaperText.text = DailyWinActivityConfig.Instance.rewardsItems[3].needCount.ToString();
        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[3].needCount)
        {
            fourthRewardGetBtn.image.material = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Material>(
                "Assets/Art/AbResources/Activity/DailyWin/UIGray.mat");
            if (fourthRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && fourthRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in fourthRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = false;
                }
            }
        }
        else
        {
            fourthRewardGetBtn.image.material = null;
            if (fourthRewardNeedPaperText.gameObject.GetComponents<Shadow>() != null && fourthRewardNeedPaperText.gameObject.GetComponents<Shadow>().Length > 0)
            {
                foreach (Shadow sd in fourthRewardNeedPaperText.gameObject.GetComponents<Shadow>())
                {
                    sd.enabled = true;
                }
            }
        }
        // Hides the fly animation that a finished exchange left active.
        paperFlySpine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Close and hint are always enabled here, and each reward button only when paperCount reaches
    /// its needCount; e.g. with needCounts 1, 3, 5, 10 and 4 paper, only the first two buttons are
    /// enabled.
    /// </summary>
    void ActiveBtnAfterSthDone()
    {
        closeBtn.enabled = true;
        hintBtn.enabled = true;
        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[0].needCount)
        {
            firstRewardGetBtn.enabled = false;
        }
        else 
        {
            firstRewardGetBtn.enabled = true;
        }

        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[1].needCount)
        {
            secondRewardGetBtn.enabled = false;
        }
        else
        {
            secondRewardGetBtn.enabled = true;
        }

        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[2].needCount)
        {
            thirdRewardGetBtn.enabled = false;
        }
        else
        {
            thirdRewardGetBtn.enabled = true;
        }

        if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[3].needCount)
        {
            fourthRewardGetBtn.enabled = false;
        }
        else
        {
            fourthRewardGetBtn.enabled = true;
        }
    }

    /// <summary>
    /// rewardIds picks slot 1 to 4. Other ids and unaffordable slots return before any state,
    /// animation or tracking changes.
    /// </summary>
    void ExchangeRewards(int rewardIds)
    {
        if (_isAnimBlocking)
        {
            return;
        }

        if (rewardIds != 1 && rewardIds != 2 && rewardIds != 3 && rewardIds != 4)
        {
            return;
        }

        int needCostCount = 0;

        switch (rewardIds)
        {
            case 1:
                {
                    if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[0].needCount)
                    {
                        return;
                    }
                    needCostCount = DailyWinActivityConfig.Instance.rewardsItems[0].needCount;
                    break;
                }
            case 2:
                {
                    if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[1].needCount)
                    {
                        return;
                    }
                    needCostCount = DailyWinActivityConfig.Instance.rewardsItems[1].needCount;
                    break;
                }
            case 3:
                {
                    if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[2].needCount)
                    {
                        return;
                    }
                    needCostCount = DailyWinActivityConfig.Instance.rewardsItems[2].needCount;
                    break;
                }
            case 4:
                {
                    if (_userModel.paperCount < DailyWinActivityConfig.Instance.rewardsItems[3].needCount)
                    {
                        return;
                    }
                    needCostCount = DailyWinActivityConfig.Instance.rewardsItems[3].needCount;
                    break;
                }

        }

        // From here on the exchange is committed: buttons stay locked and _isAnimBlocking stays
        // true until the counting callback.
        DisableAllBtns();
        _isAnimBlocking = true;

        //埋点 0-打开 1-兑换 2-提示 3-关闭
        Tracker.Instance.TrackDailyWinPanel("1", _openType.ToString(),rewardIds.ToString(), _userModel.paperCount.ToString(), _userModel.timeLeft.ToString(),
            _controller.GetConfig().Id.ToString());

        catSpine.AnimationState.Data.DefaultMix = 0;
        // The strike animations play once and then loop still, while the fly animation is left on
        // its last frame until RefreshAllView hides it.
        SpineUtil.PlayAnim(catSpine, "strike");
        SpineUtil.AddAnim(catSpine, "still", true, 0);

        catFootSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(catFootSpine, "strike");
        SpineUtil.AddAnim(catFootSpine, "still", true, 0);

        paperFlySpine.gameObject.SetActive(true);
        paperFlySpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(paperFlySpine, "flying_" + rewardIds.ToString());

        //播放音效
        SoundManager.Instance.PlayDailyWinPaperSound(0);

        // For example, 7 paper and a needCount of 5 leave 2; the model keeps 7 until the 1.2
        // second count animation finishes.
        int finalPaperCount = _userModel.paperCount - needCostCount;
        //奖励
        List<SystemAwardItem> awardItems = new List<SystemAwardItem>();
        // The tracking string marks the chosen slot with a 1 in its position, e.g. slot 3 gives
        // 0.0.1.0.
        string trackStr = string.Empty;
        if (rewardIds == 1)
        {
            trackStr = "1.0.0.0";
            awardItems = DailyWinActivityConfig.Instance.rewardsItems[0].rewards;
        }
        else if (rewardIds == 2)
        {
            trackStr = "0.1.0.0";
            awardItems = DailyWinActivityConfig.Instance.rewardsItems[1].rewards;
        }
        else if (rewardIds == 3)
        {
            trackStr = "0.0.1.0";
            awardItems = DailyWinActivityConfig.Instance.rewardsItems[2].rewards;
        }
        else
        {
            trackStr = "0.0.0.1";
            awardItems = DailyWinActivityConfig.Instance.rewardsItems[3].rewards;
        }

        // The config's own award items are tagged with DailyWin as their source before they go to
        // the awards popup.
        foreach (var rew in awardItems)
        {
            rew.trackSource = TrackGotSource.DailyWin;
        }

        paperSpine.AnimationState.Data.DefaultMix = 0;
        SpineUtil.PlayAnim(paperSpine, "strike_2", false, 0);
        SpineUtil.AddAnim(paperSpine, "still", true, 0);

        // In the callback the awards popup opens first, then both paperCount and the cache take
        // the new balance, and the view and buttons are refreshed before input is unlocked and the
        // reward is tracked.
        paperCountText.ChangeTo(_userModel.paperCount, finalPaperCount, 1.2f, () =>
            {
                //界面奖励弹窗
                var data = new CollectAwardsView.CollectAwardsViewData(awardItems, RewardBoxSourceType.DailyWinActivity, null, "DailyWin_Reward_Text2", true, "DailyWin_Reward_Text1", string.Empty, string.Empty, true);
                PopupPanelManager.Current.ShowCollectAwardsView(data);

                _userModel.paperCount = finalPaperCount;
                _userModel.uiCachePaperCount = finalPaperCount;
                RefreshAllView();
                ActiveBtnAfterSthDone();
                _isAnimBlocking = false;

                //埋点
                Tracker.Instance.TrackDailyWinRewards("0", trackStr, needCostCount.ToString(), finalPaperCount.ToString(), _userModel.timeLeft.ToString(),
                    _controller.GetConfig().Id.ToString());
            });
    }

    #endregion
}
