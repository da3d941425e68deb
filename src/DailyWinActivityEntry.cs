/*
 * Entry button for the daily-win activity that holds itself as the static Instance while alive.
 * Each view update takes the user model from the activity manager's controller, and the entry
 * destroys itself when no controller exists. The base class reads that model and the time label
 * through the two protected overrides. A click opens the main panel only while the event period is
 * Started.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using UnityEngine.Events;
using Spine.Unity;

public class DailyWinActivityEntry : ActivityEntry
{
    public static DailyWinActivityEntry Instance { get; private set; }

    public Text timeLabel;

    ActivityUserModel _userModel = null;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public override void UpdateView()
    {
        var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyWinEvent);
        if (controller != null)
        {
            _userModel = controller.GetUserModel();
        }
        else
        {
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.DailyWinEvent) == ActivityPeriod.Started)
        {
            if (PopupPanelManager.Current != null)
            {
                // Open type 3 is passed on; the main panel tracks it, and only type 4 makes it
                // reopen the level start box.
                PopupPanelManager.Current.ShowDailyWinActivityMainUI(3);
            }
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyWinEvent;
    }

    //~ Abstract function implementation ~//
    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
}
