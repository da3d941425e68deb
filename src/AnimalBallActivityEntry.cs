using UnityEngine.UI;

/// <summary>
/// Map button for the animal-ball event (AnimalBallActivityController.ICON_PREFAB), as its snowball
/// sibling's: the time left; a tap opens the how-to before a first score, the rank box after.
/// </summary>
public class AnimalBallActivityEntry : ActivityEntry
{
    public Text timeLabel;
    AnimalBallActivityController _controller;
    AnimalBallActivityUserModel _userModel;

    public override void UpdateView()
    {
        _controller = ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
        _userModel = _controller == null ? null : _controller.GetUserModel() as AnimalBallActivityUserModel;
        if (_userModel == null)
        {
            DestroyEntry();
        }
    }

    public override void OnClick()
    {
        if (state != State.Stay || _controller == null || _userModel == null || PopupPanelManager.Current == null
            || _controller.GetPeriod() != ActivityPeriod.Started)
        {
            return;
        }
        if (_userModel.playerScore == 0)
        {
            PopupPanelManager.Current.ShowAnimalBallActivityTutoUI("1");
        }
        else
        {
            PopupPanelManager.Current.ShowAnimalBallActivityMainUI(3);
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.AnimalballEvent;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
}
