/*
 * A map entry button for the login activity. UpdateView fetches the controller and its user model,
 * and the entry destroys itself if no controller exists. A click opens the preview UI before the
 * start and the calendar after it. The static Instance points to the entry most recently awakened
 * until that entry is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class ChristmasLoginActivityEntry : ActivityEntry
{
    public Text timeLabel;

    public static ChristmasLoginActivityEntry Instance
    {
        get;
        private set;
    }

    private ActivityUserModel _userModel;

    private ActivityController _controller;

    protected override void Awake()
    {
        base.Awake();
        // The entry most recently awakened becomes Instance; OnDestroy clears it.
        Instance = this;
    }

    // -Override Method-
    public override void UpdateView()
    {
        _controller = Singleton<ActivityManager>.Instance.GetController(ActivityType.ChristmasLogin);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel();
        }
        else
        {
            // Without a controller the entry removes itself.
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        // A click does something only in the Stay state and only with a controller found by
        // UpdateView.
        if (state == State.Stay && _controller != null)
        {
            // 活动预告界面
            if (_controller.GetPeriod() == ActivityPeriod.PreStarted)
            {
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowChristmasLoginActivityPreUI(true);
                }
            }
            else // 活动开始界面
            {
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowChristmasLoginActivityMainUI(false);
                }
            }
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.ChristmasLogin;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
