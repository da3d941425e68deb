/*
 * Map entry button for the truck event: it registers itself as the static Instance while alive,
 * takes its user model from the controller on each view update, and opens the main UI when tapped.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class FoodTruckActivityEntry : ActivityEntry {
    public static FoodTruckActivityEntry Instance { get; private set; }

    protected override void Awake () {
        base.Awake ();
        Instance = this;
    }

    /// <summary>
    /// Without a controller the activity is gone, so the entry destroys itself.
    /// </summary>
    public override void UpdateView ()
    {
        ActivityController showController = ActivityManager.Instance.GetController (ActivityType.DailyEvent_FoodTruck_B);
        if (showController != null) {
            _userModel = showController.GetUserModel ();
        } else {
            DestroyEntry ();
        }
    }

    /// <summary>
    /// Taps are ignored unless the entry is in Stay state and the activity is Started.
    /// </summary>
    public override void OnClick ()
    {
        if (state != State.Stay) {
            return;
        }
        if (ActivityManager.Instance.GetPeriod (ActivityType.DailyEvent_FoodTruck_B) == ActivityPeriod.Started) {
            PopupPanelManager.Current.ShowFoodTruckActivityMainUI ();
        }
    }

    public override ActivityType GetActivityType ()
    {
        return ActivityType.DailyEvent_FoodTruck_B;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel() {
        return timeLabel;
    }

    private ActivityUserModel _userModel;
    public Text timeLabel;

    void OnDestroy () {
        Instance = null;
    }
}
