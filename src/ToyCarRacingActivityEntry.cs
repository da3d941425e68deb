using UnityEngine.UI;

/// <summary>
/// The toy-car race's button on the map's side bar (ToyCarRacingActivityController.ENTRY_PATH): the time
/// left under it; a tap opens the choice of a car until one is chosen, then the race's box.
/// </summary>
public class ToyCarRacingActivityEntry : ActivityEntry
{
    public Text timeLabel;

    public override void UpdateView()
    {
        // With no controller the race is gone for this session, so the entry removes itself.
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent) == null)
        {
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        ToyCarRacingActivityUserModel model = GetUserModel() as ToyCarRacingActivityUserModel;
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.ToyCarEvent) == ActivityPeriod.Started
            && model != null && PopupPanelManager.Current != null)
        {
            if (model.hasJoined)
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityMainUI();
            }
            else
            {
                PopupPanelManager.Current.ShowToyCarRacingActivitySelectTeamUI();
            }
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    protected override ActivityUserModel GetUserModel()
    {
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent);
        return controller != null ? controller.GetUserModel() : null;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
}
