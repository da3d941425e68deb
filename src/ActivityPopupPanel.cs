/*
 * Base popup for one activity. When the show effect starts, it fetches the activity's controller
 * and user model. After that, each frame refreshes the countdown label and calls the subclass's
 * OnUpdate. Escape and a missing model both close it with the default hide animation for the
 * concrete panel type.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ActivityPopupPanel : PopupPanel {

    public Text timeLabel;
    protected ActivityController controller;
    protected ActivityUserModel userModel;

    private double _lastTimeLeft = -1;

    protected override void OnShowEffectStart() {
        controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(this.GetActivityType(), false);
        userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel(this.GetActivityType());

        base.OnShowEffectStart();
    }

    protected abstract ActivityType GetActivityType();

    void Update() {
        // When the model is null the panel closes unless it is already hiding, and the frame
        // stops before the label check below.
        if (userModel == null) {
            if (!this.IsHiding()) {
                ClosePanel();
            }
            return;
        }

        // The label is rewritten only when the displayed time changes. The -1 start value makes
        // the first frame with a non-negative time write it.
        if (timeLabel != null && _lastTimeLeft != userModel.timeLeftForDisplay) {
            // The displayed time is truncated to whole seconds before formatting.
            timeLabel.text = UserInfo.FormatUnlimitedTime((int) userModel.timeLeftForDisplay);
            _lastTimeLeft = userModel.timeLeftForDisplay;
        }

        OnUpdate();
    }

    protected abstract void OnUpdate();

    protected virtual void ClosePanel() {
        var animInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(this.GetType());
        HidePopupPanel(animInfo);
    }

    /// <summary>
    /// Closes the panel only when the base class allows escape, and returns whether it did.
    /// </summary>
    public override bool CanEscape() {
        if (!base.CanEscape()) {
            return false;
        }

        ClosePanel();
        return true;
    }
}
