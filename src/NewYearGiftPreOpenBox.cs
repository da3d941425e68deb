/*
 * Preview popup shown before the PromotionNewYear sale opens. Awake wires the confirm button,
 * writes the promotion's OpenLevel into the description text when that child and component exist,
 * and subscribes to the promotion's state-changed event. Update counts down with
 * GetPreOpenLeftTime and closes at zero. A TimeUp period from ActivityManager also closes the
 * popup, and Close removes the subscription.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class NewYearGiftPreOpenBox : PopupPanel {
    private IGameIapItem _iapItem;

    [SerializeField]
    private Button _confirmButton;

    [SerializeField]
    private Text _textTimeLeft;

    private int _lastTimeLeft = -1;

    protected override void Awake() {
        base.Awake();
        _confirmButton.onClick.AddListener(Close);

        // Both the child path and its UITextLanguage are optional; if either is missing, the text
        // is left as it is.
        Transform tfLevel = base.transform.Find("Content/Text/DesText");
        if (tfLevel != null) {
            UITextLanguage uiText = tfLevel.GetComponent<UITextLanguage>();
            if (uiText != null) {
                uiText.arg = PromotionNewYear.Instance.OpenLevel.ToString();
            }
        }

        EventManager.RegisterEvent(PromotionNewYear.EVENT_STATE_CHANGED, OnStateChanged);
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        var iapItem = _popupPanelAnimInfo.data as IGameIapItem[];
        if (iapItem != null && iapItem.Length > 0) {
            _iapItem = iapItem[0];
            // Tracking happens only when an item was passed in. OnHideEffectStart tracks only
            // if _iapItem was set.
            Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapId);
        }
    }

    protected override void OnHideEffectStart() {
        base.OnHideEffectStart();
        if (_iapItem != null) {
            Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapId);
        }
    }

    private void Update() {
        int timeLeft = PromotionNewYear.Instance.GetPreOpenLeftTime();
        if (timeLeft > 0) {
            if (_lastTimeLeft != timeLeft) {
                // The text is rewritten only when the integer value changes; -1 forces the first
                // write.
                _textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        } else {
            Close();
        }
    }

    /// <summary>
    /// This undoes the registration made in Awake. There is no purchase guard, so this always asks
    /// the manager to hide the panel.
    /// </summary>
    public void Close() {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionNewYear.Instance.PreopenUIType);
        EventManager.UnregisterEvent(PromotionNewYear.EVENT_STATE_CHANGED, OnStateChanged);
    }

    void OnStateChanged() {
        ActivityPeriod activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_NewYear_Sale);
        // Only a TimeUp period closes the popup.
        if (activityPeriod == ActivityPeriod.TimeUp) {
            Close();
        }
    }
}
