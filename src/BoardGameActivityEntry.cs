/*
 * Map entry button for the activity. It keeps a static Instance while alive and fetches the
 * controller and user model again on each UpdateView. It destroys itself when no controller is
 * returned. A click opens the main UI only in the Stay state and only while the activity is in its
 * Started period.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.UI;

public class BoardGameActivityEntry : ActivityEntry
{
    public static BoardGameActivityEntry Instance { get; private set; }

    public Text timeLabel;

    private ActivityController _controller;
    private BoardGameActivityUserModel _model;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void UpdateView()
    {
        _controller = ActivityManager.Instance.GetController(ActivityType.BoardGame, false);
        if (_controller == null)
        {
            _model = null;
            DestroyEntry();
        }
        else
        {
            _model = _controller.GetUserModel<BoardGameActivityUserModel>();
        }
    }

    public override void OnClick()
    {
        // Clicks in any other entry state are ignored before the base click handling runs.
        if (state != State.Stay)
        {
            return;
        }
        base.OnClick();
        if (_controller != null && _controller.GetPeriod() == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowBoardGameActivityMainUI(false);
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.BoardGame;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _model;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }

    private void OnDestroy()
    {
        // Clears the static reference so that other code does not reach a destroyed entry.
        Instance = null;
    }
}
