/*
 * Pre-launch popup for the Halloween activity that shows whether the player meets its level and
 * task conditions. When the show effect starts, it checks both conditions through the activity
 * controller and config, sets each checkmark, derives a status code, tracks it as shown and
 * subscribes to activity start and close events. Either event, or an escape, runs ClosePanel,
 * which unsubscribes, hides the panel and tracks the same status as closed.
 */
using QuabeRex;

public class HalloweenActivityPreIntroUI : PopupPanel {

    public UnityEngine.GameObject levelCheckMark;
    public UnityEngine.GameObject taskCheckMark;

    private string _status;

    public static HalloweenActivityPreIntroUI instance {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", this.OnActivityStarted);
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // The manager and the controller may each be absent; in either case both conditions stay
        // false and the status is "0".
        var controller = Singleton<ActivityManager>.Instance != null ?
            Singleton<ActivityManager>.Instance.GetController(ActivityType.Halloween_Event_A, false) :
            null;
        var config = controller != null ? controller.GetConfig() : null;
        bool isLevelConditionPassed = false;
        bool isTaskConditionPassed = false;
        if (controller != null && config != null)
        {
            isLevelConditionPassed = controller.GetIsLevelConditionPassed(config.Level);
            isTaskConditionPassed = controller.GetIsTaskConditionPassed(config.Tasks);
            // The level condition wins: both passed gives "1", only the task gives "2" and neither
            // gives "0", while the checkmarks still show each condition on its own.
            if (isLevelConditionPassed)
            {
                _status = "1";
            }
            else if (isTaskConditionPassed)
            {
                _status = "2";
            }
            else
            {
                _status = "0";
            }
        }
        else
        {
            _status = "0";
        }

        levelCheckMark.SetActive(isLevelConditionPassed);
        taskCheckMark.SetActive(isTaskConditionPassed);

        Tracker.Instance.TrackBeforeHalloween("1", _status);

        // These listeners are removed in ClosePanel, which runs when either event fires, and in
        // OnDestroy.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", this.OnActivityStarted);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
    }

    /// <summary>
    /// The activity type is ignored, so the start or close of any activity closes this panel.
    /// </summary>
    void OnActivityStarted(ActivityType activityType)
    {
        this.ClosePanel();
    }

    void OnActivityClosed(ActivityType activityType)
    {
        this.ClosePanel();
    }

    public void ClosePanel()
    {
        if (IsHiding() == false)
        {
            EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", this.OnActivityStarted);
            EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
            PopupPanelManager.Current.HideHalloweenActivityPreIntroUI(this);
            // Tracking code "2" reuses the status computed when the panel was shown.
            Tracker.Instance.TrackBeforeHalloween("2", _status);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
