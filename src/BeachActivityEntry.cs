using UnityEngine.UI;

/// <summary>
/// The beach event's button on the map's side bar (BeachActivityController.ENTRY_PATH): the time
/// left under it; a tap goes to the beach map, and there opens the event's main box.
/// </summary>
public class BeachActivityEntry : ActivityEntry
{
    public Text timeLabel;

    public override void UpdateView()
    {
        // With no controller the event is gone for this session, so the entry removes itself.
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.BranchLevelEvent) == null)
        {
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.BranchLevelEvent) == ActivityPeriod.Started
            && PopupPanelManager.Current != null)
        {
            if (GameManager.Instance.User.CurrentMap != MapType.BeachParty)
            {
                QuabeRex.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent).EnterBeachMap();
            }
            else
            {
                PopupPanelManager.Current.ShowBeachActivityMainUI();
            }
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.BranchLevelEvent;
    }

    protected override ActivityUserModel GetUserModel()
    {
        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.BranchLevelEvent);
        return controller != null ? controller.GetUserModel() : null;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
}
