/*
 * Shows a popup with the snowball activity's remaining time and its play and close buttons. Awake
 * fetches the controller and user model once. Update closes the panel when the model is missing or
 * timeLeft is at or below zero, and otherwise redraws the label only when the value changes.
 * Showing stores a source string from the popup data and subscribes to the activity-close event,
 * which starting the hide effect unsubscribes. All close paths run through ClosePanel.
 */
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class SnowBallActivityTutoUI : PopupPanel
{
    public Text timeLabel;
    public HighLightButton playBtn;
    public HighLightButton closeBtn;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no instance exists.
    /// </summary>
    public static SnowBallActivityTutoUI Instance { get; private set; }
    private SnowBallActivityController _controller;
    private SnowBallActivityUserModel _userModel;
    private string _source;
    /// <summary>
    /// Starts at -1 so the first Update with a positive timeLeft always writes the label.
    /// </summary>
    private double _lastTimeLeft = -1.0f;

    public void ClosePanel()
    {
        // The IsHiding check stops repeated close requests from tracking and hiding a second time,
        // since Update can call this every frame.
        if (!this.IsHiding() && PopupPanelManager.Current != null)
        {
            if (_controller != null)
            {
                Tracker.Instance.TrackSnowBallPanel("1", _source, _controller.GetConfig().Id.ToString());
            }
            PopupPanelManager.Current.HideSnowBallActivityTutoUI(this);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;

        // The controller can be null here. _userModel then stays null, and Update and the show
        // callbacks close the panel. The play button still dereferences _controller.
        _controller = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<SnowBallActivityUserModel>();
        }
    }

    void Start()
    {
        playBtn.onClick.AddListener(() =>
        {
            // Sends "2" here and then, through ClosePanel, "1" as well. The panel is closed before
            // the start box for the current play level is opened.
            Tracker.Instance.TrackSnowBallPanel("2", _source, _controller.GetConfig().Id.ToString());
            ClosePanel();
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromSnowBallActivity);
        });

        closeBtn.onClick.AddListener(ClosePanel);
    }

    void Update()
    {
        if (_userModel == null || _userModel.timeLeft <= 0.0f)
        {
            ClosePanel();
        }
        else
        {
            if (_lastTimeLeft != _userModel.timeLeft)
            {
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
                _lastTimeLeft = _userModel.timeLeft;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        if (_userModel == null)
        {
            ClosePanel();
        }
        else
        {
            if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
            {
                // Popup data must be a string when present; otherwise _source keeps its previous
                // value.
                _source = (string)_popupPanelAnimInfo.data;
            }


            // Paired with the unregister in OnHideEffectStart. The handler only closes the panel
            // while it is active and not already hiding.
            EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        }
    }

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone ();

        if (_userModel == null)
        {
            ClosePanel();
        }
	}

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        else
        {
            ClosePanel();
            return true;
        }
    }

    void OnActivityClosed(ActivityType typeValue)
    {
        if (typeValue == ActivityType.SnowballEvent && this.gameObject.activeInHierarchy && !IsHiding())
        {
            ClosePanel();
        }
    }
}
