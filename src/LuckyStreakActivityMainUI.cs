/*
 * Shows the lucky streak popup. Awake fills the streak labels once. Each show reads the open type
 * from the popup data, picks the chat bubble text for the current streak and moves the highlight
 * onto the matching reward slot. Update redraws the countdown and closes the panel when time runs
 * out, and the activity-close event also closes it. Closing tracks the panel, hides it, and
 * reopens the level start box when the panel was opened from there.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckyStreakActivityMainUI : PopupPanel {
    public Text timeLabel;
    public UITextLanguage chatBubbleLabel;
    public GameObject chatBubble;
    public Text[] streakLabels;
    public RectTransform[] streakGifts;
    public RectTransform highlight;

    private ActivityController _controller;
    private LuckyStreakActivityUserModel _userModel;
    private double _lastTimeLeft = -1;

    private int _openType = -1;        //0:ShowOpenCurtain, 1:ShowStartBox, 2:Click Carriage

    protected override void Awake() {
        base.Awake();

        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_LuckyStreak, false);
        if (_controller != null) {
            _userModel = _controller.GetUserModel<LuckyStreakActivityUserModel>();
        }

        // Labels are numbered 1..N from one shared language key; the last also gets "+" because
        // that slot covers its count and every longer streak.
        for (int i = streakLabels.Length; i >= 1; i--) {
            streakLabels[i - 1].text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + i;
        }

        streakLabels[streakLabels.Length - 1].text += "+";
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        if (_userModel == null) {
            ClosePanel();
        } else {
            // The popup data must be an integer string, either "0", "1" or "2" as noted above;
            // int.Parse throws on anything else.
            _openType = int.Parse(_popupPanelAnimInfo.data.ToString());

            // Paired with the unregister in OnHideEffectStart, so the handler is live only while
            // the panel is shown.
            QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
            // Chooses the text: streak 0 uses "A", 1 uses "B" and 2 or more uses "B_Plural", with
            // the count passed as the argument.
            if (_userModel.streakCount > 0) {
                if (_userModel.streakCount > 1) {
                    chatBubbleLabel._arg = _userModel.streakCount.ToString();
                    chatBubbleLabel.langKeyTail = "B_Plural";
                } else {
                    chatBubbleLabel._arg = _userModel.streakCount.ToString();
                    chatBubbleLabel.langKeyTail = "B";
                }
            } else {
                chatBubbleLabel.langKeyTail = "A";
            }

            // Kept hidden at zero scale until OnShowEffectDone scales it in over 0.3 seconds.
            chatBubble.transform.localScale = Vector3.zero;
            chatBubble.SetActive(false);

            if (highlight != null) {
                highlight.gameObject.SetActive(_userModel.streakCount > 0);
                if (_userModel.streakCount > 0) {
                    // Example: a streak of 8 is capped to 6 and highlights slot index 5.
                    // streakGifts needs at least MAX_STREAK_COUNT entries.
                    highlight.SetParent(streakGifts[Mathf.Min(_userModel.streakCount, LuckyStreakActivityController.MAX_STREAK_COUNT) - 1]);
                    highlight.anchoredPosition = new Vector2(14, 0);
                }
            }
        }
    }

    protected override void OnShowEffectDone() {
        base.OnShowEffectDone();
        chatBubble.SetActive(true);
        CurveTemplate chatBubbleScale = AssetUtility.CreateCurveTemplate("ChatBubble_Scale");
        chatBubbleScale.target = chatBubble.transform;
        chatBubbleScale.info.duration = 0.3f;
        chatBubbleScale.isExecute = true;
    }

    void Update() {
        if (_userModel == null || _userModel.timeLeft <= 0) {
            ClosePanel();
        } else {
            // Redraws the label only when the remaining time has changed.
            if (_lastTimeLeft != _userModel.timeLeft) {
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);

                _lastTimeLeft = _userModel.timeLeft;
            }
        }
    }

    protected override void OnHideEffectStart() {
        base.OnHideEffectStart();
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    void OnActivityClosed(ActivityType type) {
        if (type == ActivityType.DailyEvent_LuckyStreak) {
            if (gameObject.activeInHierarchy && !IsHiding()) {
                ClosePanel();
            }
        }
    }

    public void ClosePanel() {
        // Calls made while the panel is already hiding do nothing, so tracking and the start box
        // run once.
        if (!IsHiding()) {
            if (_controller != null) {
                Tracker.Instance.TrackLSPanel("1", (string)_popupPanelAnimInfo.data, _controller.GetConfig().Id.ToString());
            }

            PopupPanelManager.Current.HideLuckyStreakActivityMainUI(this);
            if (_openType == 1) {
                PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromLuckyStreakActivity);
            }
        }
    }

    /// <summary>
    /// Escape goes through ClosePanel, so tracking and reopening the start box still happen.
    /// </summary>
    public override bool CanEscape() {
        if (!base.CanEscape()) {
            return false;
        }

        ClosePanel();
        return true;
    }
}
