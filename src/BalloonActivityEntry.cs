using UnityEngine.UI;

/// <summary>
/// The balloon event's button on the map's side bar (BalloonActivityController.ENTRY_PATH): the time
/// left under it; a tap opens the event's box.
/// </summary>
public class BalloonActivityEntry : ActivityEntry
{
    public Text timeLabel;

    public override void UpdateView()
    {
        // With no controller the event is gone for this session, so the entry removes itself.
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A) == null)
        {
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.DailyEvent_Balloon_A) == ActivityPeriod.Started
            && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowBalloonActivityMainUI();
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Balloon_A;
    }

    protected override ActivityUserModel GetUserModel()
    {
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A);
        return controller != null ? controller.GetUserModel() : null;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
}
