/*
 * Popup that shows the time-limited decor activity's rules with a live countdown. The activity
 * controller is fetched lazily from the activity manager and cached until the panel finishes
 * hiding. When the show effect starts, it fills the countdown and subscribes to the
 * activity-closed event, but only if the activity has started. When the show effect ends, it
 * closes itself if the controller is missing or the activity is not running. Hiding drops the
 * subscription and the cached references.
 */
using UnityEngine;

public class TimeLimitedDecorActivityRuleUI : PopupPanel
{
    [SerializeField]
    private TimeText _textActivityCountdown;
    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                // The lookup runs only while the cache is null, so a null result is retried on the
                // next access.
                _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    public static void OpenView()
    {
        PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityRuleUI));
        if (info != null)
        {
            PopupPanelManager.Current.ShowBox(info);
        }
    }

    public void CloseView()
    {
        // Prevents a second hide from starting when the closed event and the escape path both call
        // this during one hide.
        if (IsHiding())
        {
            return;
        }
        PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityRuleUI));
        if (info != null)
        {
            HidePopupPanel(info);
        }
    }

    private void RefreshView()
    {
        if (controller != null)
        {
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }

    private void RegisterEvents()
    {
        // Unregistering first keeps repeated calls from attaching the handler twice.
        UnregisterEvents();
        QuabeRex.EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
    }
    private void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void OnActivityClosed()
    {
        CloseView();
    }

    private void ClearView()
    {
        UnregisterEvents();
        _houseDataModel = null;
        _controller = null;
    }
    void Update()
    {
        // The countdown is updated every frame only while the panel is fully shown, not during its
        // show or hide animation.
        if (IsShowingOrHiding())
        {
            return;
        }
        if(controller != null)
        {
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // RefreshView's own null check is redundant here. The period check stops a closed activity
        // from registering handlers.
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            RefreshView();
            RegisterEvents();
        }
    }
    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // This runs after the show animation, so a panel opened for a finished activity appears
        // briefly and then closes.
        if (controller == null || controller.GetPeriod() != ActivityPeriod.Started)
        {
            CloseView();
        }
    }
    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
    }
    protected override void OnHideEffectDone()
    {
        // Cleared before the base hide finishes, so a later open fetches a fresh controller and
        // leaves no stale event handler.
        ClearView();
        base.OnHideEffectDone();
    }
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape is consumed by starting this panel's own close.
        CloseView();
        return true;
    }
}
