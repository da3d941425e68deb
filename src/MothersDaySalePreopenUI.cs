/*
 * Preview popup shown before the PromotionMothersDay promotion opens. It counts down with
 * GetPreOpenLeftTime, puts the promotion's OpenLevel into its info text, and tracks show and hide
 * for the item from the popup data or the default Gift. The confirm button, the close button,
 * countdown expiry and a TimeUp state change all lead to Close. Close also unregisters the
 * state-changed handler added in Awake.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class MothersDaySalePreopenUI : PopupPanel {
    public Button confirmBtn;
    public Button closeBtn;
    public Text textTimeLeft;
    public UITextLanguage infoText;

    private IGameIapItem _iapItem;
    private int _lastTimeLeft = -1;

    public void Close() {
        PopupPanelManager.Current.HidePromotionUI(this, PopupPanelCloseType.Close, PromotionMothersDay.Instance.PreopenUIType);
        // This undoes the registration made in Awake, so OnStateChanged stops firing once the
        // panel hides.
        EventManager.UnregisterEvent("PromotionMothersDay.StateChanged", OnStateChanged);
    }

    protected override void Awake() {
        base.Awake();
        confirmBtn.onClick.AddListener(Close);
        closeBtn.onClick.AddListener(Close);

        EventManager.RegisterEvent("PromotionMothersDay.StateChanged", OnStateChanged);
    }

    void Update() {
        int timeLeft = PromotionMothersDay.Instance.GetPreOpenLeftTime();
        if (timeLeft > 0) {
            if (_lastTimeLeft != timeLeft) {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        } else {
            // The countdown has no purchase guard, so the panel closes as soon as the remaining
            // time is zero or less.
            Close();
        }
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        var iapItem = _popupPanelAnimInfo.data as IGameIapItem[];
        if (iapItem != null && iapItem.Length > 0) {
            _iapItem = iapItem[0];
        } else {
            _iapItem = PromotionMothersDay.Instance.Gift;
        }

        // "0" is tracked on show and "1" in OnHideEffectStart, both for the same _iapItem.
        Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapId);

        infoText.arg = PromotionMothersDay.Instance.OpenLevel.ToString();
    }

    protected override void OnHideEffectStart() {
        base.OnHideEffectStart();
        Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapId);
    }

    private void OnStateChanged() {
        ActivityPeriod activityPeriod = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Mother_Sale);
        // Only the TimeUp period closes the panel; any other state change leaves it open.
        if (activityPeriod == ActivityPeriod.TimeUp) {
            Close();
        }
    }
}
