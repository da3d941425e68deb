/*
 * Shows the guitar streak popup: a fixed title and text, a countdown of the activity's remaining
 * time, a streak label capped at 3, and three award slots. The slots' Spine animations move the
 * highlight from the slot last shown to the current streak. The count stored in mainUiRecordCount
 * drives the still pose set in OnShowEffectStart. OnShowEffectDone plays the transition and then
 * stores the new count, so each change animates once. The buttons stay disabled until then.
 * Closing tracks the panel, hides it and, when it was opened with data "1", opens the level start
 * box.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class GuitarStreakActivityMainUI : PopupPanel
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static GuitarStreakActivityMainUI Instance { get; private set; }
    public Text titleLabel;
    public Text infoText;
    public Text timeLabel;
    public GameObject streakParent;
    public UITextLanguage streakLabel;
    public HighLightButton okBtn;
    public HighLightButton closeBtn;
    public SkeletonGraphic firstAward;
    public SkeletonGraphic secondAward;
    public SkeletonGraphic thirdAward;

    private GuitarStreakActivityController _controller = null;
    private GuitarStreakActivityUserModel _userModel = null;
    private bool _isUpdateAnim;
    /// <summary>
    /// Starts at -1 so the first Update with time left always writes the label.
    /// </summary>
    private double _lastTimeLeft = -1;

    /// <summary>
    /// Parsed from the panel data in OnShowEffectStart; GuitarStreakLevelEntry opens the panel with
    /// "1", which makes closing open the level start box.
    /// </summary>
    private int _openType = -1;

    public void ClosePanel()
    {
        // Update, both buttons, Escape and the activity-closed event can all call this, so a panel
        // that is already hiding returns at once.
        if (this.IsHiding()) return;
        if (PopupPanelManager.Current == null) return;
        okBtn.enabled = true;
        closeBtn.enabled = true;
        _isUpdateAnim = false;
        // Tracks the close with action "1". The OK button tracks "2" just before calling here, so
        // an OK press records both.
        if (_userModel != null && _controller != null && _controller.GetConfig() != null)
        {
            Tracker.Instance.TrackMSPanel("1", (string)_popupPanelAnimInfo.data, _userModel.timeLeft.ToString(), _userModel.streakCount.ToString(), _controller.GetConfig().Id.ToString());
        }
        PopupPanelManager.Current.HideGuitarStreakActivityMainUI(this);
        if (_openType == 1)
        {
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromGuitarStreakActivity);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // The controller or user model can be null; Update and the show hooks then close the panel
        // at once.
        _controller = ActivityManager.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<GuitarStreakActivityUserModel>();
        }
        // Kept disabled until the show effect and any award transition finish in OnShowEffectDone.
        okBtn.enabled = false;
        closeBtn.enabled = false;
        //title 策划要求是固定的
        titleLabel.text = LangConfig.Current.GetLangByKey("MusicStreak_BasePop_Title");
        infoText.text = LangConfig.Current.GetLangByKey("MusicStreak_BasePop_Content");
    }

    void Start()
    {
        okBtn.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackMSPanel("2", (string)_popupPanelAnimInfo.data, _userModel.timeLeft.ToString(), _userModel.streakCount.ToString(), _controller.GetConfig().Id.ToString());
            ClosePanel();
        });
        closeBtn.onClick.AddListener(ClosePanel);
    }

    void Update()
    {
        // Closes as soon as the activity's time runs out or no user model exists.
        if (_userModel == null || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
        // The label is reformatted only when timeLeft changes, not every frame.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        SoundManager.Instance.PlayGuitarSound();
        // The panel data must be a numeric string, since int.Parse throws on anything else.
        _openType = int.Parse((string)_popupPanelAnimInfo.data);
        okBtn.enabled = false;
        closeBtn.enabled = false;
        _userModel.isFirstOpened = true;
        // Records the round count at the time this popup was shown.
        _userModel.mainUiRecordRoundCount = _userModel.roundCount;
        //注册关闭事件
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        // Capped at 3 to match the three award slots and the label key tails.
        int curStreakCount = Mathf.Min(_userModel.streakCount, 3);
        //如果当前局 == 0,就不用显示了
        if (curStreakCount > 0)
        {
            streakLabel.langKeyTail = curStreakCount.ToString();
            streakParent.SetActive(true);
        }
        else
        {
            streakParent.SetActive(false);
        }
        // Starting pose: slot N (1 to 3) loops still_1, where N is the count recorded at the last
        // showing; 0 leaves all slots unlit.
        switch (_userModel.mainUiRecordCount)
        {
            case 0:
                firstAward.AnimationState.SetAnimation(0, "still_0", false);
                secondAward.AnimationState.SetAnimation(0, "still_0", false);
                thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                break;
            case 1:
                firstAward.AnimationState.SetAnimation(0, "still_1", true);
                secondAward.AnimationState.SetAnimation(0, "still_0", false);
                thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                break;
            case 2:
                firstAward.AnimationState.SetAnimation(0, "still_0", false);
                secondAward.AnimationState.SetAnimation(0, "still_1", true);
                thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                break;
            case 3:
                firstAward.AnimationState.SetAnimation(0, "still_0", false);
                secondAward.AnimationState.SetAnimation(0, "still_0", false);
                thirdAward.AnimationState.SetAnimation(0, "still_1", true);
                break;
        }
        _isUpdateAnim = true;
        // When the recorded count already equals the capped streak, no transition is needed. For
        // example, record 2 and streak 5 give 2 = 2, so OnShowEffectDone only enables the buttons.
        if (_userModel.mainUiRecordCount == curStreakCount)
        {
            _isUpdateAnim = false;
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        if (!_isUpdateAnim)
        {
            okBtn.enabled = true;
            closeBtn.enabled = true;
            return;
        }
        // Transition: the slot for the new count plays strike_1 and then loops still_1, the slot
        // lit before plays strike_2, and the remaining slot snaps to still_0 with DefaultMix 0 so
        // it changes without blending.
        int curStreakCount = Mathf.Min(_userModel.streakCount, 3);
        switch (curStreakCount)
        {
            // Streak back to 0. The record can't also be 0 here, because equal counts skip the
            // transition, so the lit slot is 1, 2, or else 3, and that slot plays strike_2.
            case 0:
                if (_userModel.mainUiRecordCount == 1)
                {
                    firstAward.AnimationState.SetAnimation(0, "strike_2", false);
                    secondAward.AnimationState.Data.DefaultMix = 0f;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    thirdAward.AnimationState.Data.DefaultMix = 0f;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 2)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0f;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    secondAward.AnimationState.SetAnimation(0, "strike_2", false);
                    thirdAward.AnimationState.Data.DefaultMix = 0f;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else
                {
                    firstAward.AnimationState.Data.DefaultMix = 0f;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    secondAward.AnimationState.Data.DefaultMix = 0f;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    thirdAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
            case 1:
                firstAward.AnimationState.SetAnimation(0, "strike_1", false);
                // Setting the mix to 0 before queuing still_1 lets the loop follow strike_1
                // without a blend.
                firstAward.AnimationState.Data.DefaultMix = 0;
                firstAward.AnimationState.AddAnimation(0, "still_1", true, 0f);
                // With record 0 there is no lit slot to dim; with record 2 or 3, that slot plays
                // strike_2.
                if (_userModel.mainUiRecordCount == 0)
                {
                    secondAward.AnimationState.Data.DefaultMix = 0f;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    thirdAward.AnimationState.Data.DefaultMix = 0f;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 2)
                {
                    secondAward.AnimationState.SetAnimation(0, "strike_2", false);
                    thirdAward.AnimationState.Data.DefaultMix = 0f;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else
                {
                    secondAward.AnimationState.Data.DefaultMix = 0f;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    thirdAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
            case 2:
                secondAward.AnimationState.SetAnimation(0, "strike_1", false);
                secondAward.AnimationState.Data.DefaultMix = 0;
                secondAward.AnimationState.AddAnimation(0, "still_1", true, 0f);
                if (_userModel.mainUiRecordCount == 0)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0f;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    thirdAward.AnimationState.Data.DefaultMix = 0f;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 1)
                {
                    firstAward.AnimationState.SetAnimation(0, "strike_2", false);
                    thirdAward.AnimationState.Data.DefaultMix = 0f;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else
                {
                    firstAward.AnimationState.Data.DefaultMix = 0f;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    thirdAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
            case 3:
                thirdAward.AnimationState.SetAnimation(0, "strike_1", false);
                thirdAward.AnimationState.Data.DefaultMix = 0;
                thirdAward.AnimationState.AddAnimation(0, "still_1", true, 0f);
                if (_userModel.mainUiRecordCount == 0)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0f;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    secondAward.AnimationState.Data.DefaultMix = 0f;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 1)
                {
                    firstAward.AnimationState.SetAnimation(0, "strike_2", false);
                    secondAward.AnimationState.Data.DefaultMix = 0f;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else
                {
                    firstAward.AnimationState.Data.DefaultMix = 0f;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    secondAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
        }
        // Stores the shown count, so the next opening starts from this pose and skips the
        // transition if nothing changed.
        _userModel.mainUiRecordCount = curStreakCount;
        okBtn.enabled = true;
        closeBtn.enabled = true;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    /// <summary>
    /// Escape is handled only when the base allows it, closing through ClosePanel and reporting
    /// true.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;
        ClosePanel();
        return true;
    }

    private void OnActivityClosed(ActivityType typeValue)
    {
        // Reacts only to this activity's close, and only while the panel is active in the
        // hierarchy and not already hiding.
        if (typeValue == ActivityType.DailyEvent_GuitarStreak && gameObject.activeInHierarchy && !IsHiding())
        {
            ClosePanel();
        }
    }
}
