/*
 * Main Halloween popup that closes itself on any frame where the activity's user model is missing
 * or its time has run out. The model is fetched when the show effect starts. The OK button hides
 * the panel and enters the activity map, while other closes go through ClosePanel, and each path
 * sends a different tracking code.
 */
using QuabeRex;

public class HalloweenActivityMainUI : PopupPanel
{
    private ActivityUserModel _userModel;

    public static HalloweenActivityMainUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.Halloween_Event_A);
        Tracker.Instance.TrackHalloweenPanel("0");
    }

    void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        if (_userModel.timeLeft <= 0)
        {
            ClosePanel();
        }
    }

    public void OnOkBtnClocked()
    {
        PopupPanelManager.Current.HideHalloweenActivityMainUI(this);
        EventManager.ExecuteEvent("EnteryHalloweenActivityMap");
        Tracker.Instance.TrackHalloweenPanel("2");
    }

    public void ClosePanel()
    {
        // The IsHiding guard keeps the per-frame Update checks from hiding the panel and tracking
        // more than once.
        if (IsHiding() == false)
        {
            Tracker.Instance.TrackHalloweenPanel("1");
            PopupPanelManager.Current.HideHalloweenActivityMainUI(this);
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
