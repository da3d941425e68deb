/*
 * Map entry button for the Halloween activity. UpdateView refreshes the progress bar from the user
 * model and caches that model for GetUserModel, or removes the entry when no controller or user
 * model exists. A click opens the activity map only when the entry is idle and the activity period
 * passes IsStarted2Completed.
 */
using QuabeRex;

public class HalloweenActivityEntry : ActivityEntry {
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text _timeLabel;
    [UnityEngine.SerializeField]
    private MaskedProgressBar _progressBar;

    private ActivityController _controller;
    private HalloweenActivityUserModel _userModel;

    public override void UpdateView()
    {
        _controller = Singleton<ActivityManager>.Instance.GetController(ActivityType.Halloween_Event_A, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<HalloweenActivityUserModel>();
            if (_userModel != null)
            {
                // The float cast makes this a fraction, so 12 wins over 40 levels gives 0.3 rather
                // than integer division's 0.
                _progressBar.SetValueImmedia((float)_userModel.totalWinCount / HalloweenActivityConfig.Current.levelCount);
            }
            else
            {
                DestroyEntry();
            }
        }
        else
        {
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        // Clicks in any state other than Stay are ignored entirely, including the base handling.
        if (state != MapButtonEntry.State.Stay)
            return;
        base.OnClick();

        if (ActivityManager.IsStarted2Completed(Singleton<ActivityManager>.Instance.GetPeriod(this.GetActivityType())))
        {
            QuabeRex.EventManager.ExecuteEvent("EnteryHalloweenActivityMap");
        }
    }

    protected override void ShowPreOpenPopup()
    {
        PopupPanelManager.Current.ShowHalloweenActivityPreIntroUI();
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Halloween_Event_A;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override UnityEngine.UI.Text GetTimeLabel()
    {
        return _timeLabel;
    }
}
