/// <summary>
/// Controller for the toy-car race: the red pieces a won level collected are its score; each
/// personal award tier the score reaches is granted on the next map visit; the other racers'
/// pillows move the cars on each map visit. When its time is up, its end panel shows on the map;
/// closed, it pays the award of the place the player's car finished, then the race closes.
/// </summary>
public class ToyCarRacingActivityController : OpeningPopupActivityController
{
    public const string ENTRY_PATH = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacingEntry.prefab";

    private ToyCarRacingActivityUserModel _userModel = new ToyCarRacingActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventtoycar.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    public override string GetActivityName()
    {
        return "玩具车赛车活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override string GetEntryPrefabPath { get { return ENTRY_PATH; } }

    public override System.Type GetEntryType { get { return typeof(ToyCarRacingActivityEntry); } }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    /// <summary>
    /// Counted when the won level has ended: the red pieces its bonus time's bombs covered (a skip)
    /// are in the level's count by then.
    /// </summary>
    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus) && LevelController.Current != null)
        {
            _userModel.score += LevelController.Current.levelLog.redElementCountForCarEvent;
            _userModel.UpdatePersonalAwardsLog();
        }
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        if (_userModel.hasJoined && GetPeriod() == ActivityPeriod.Started)
        {
            _userModel.RefreshTeams(false);
        }
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        if (_userModel.pendingAwards.Count > 0)
        {
            foreach (SystemAwardItem award in _userModel.pendingAwards)
            {
                GameManager.Instance.User.GetAward(award, TrackGotSource.ToyCarActivity);
            }
            _userModel.pendingAwards.Clear();
        }
    }

    protected override void ShowOpeningPopup()
    {
        PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI(true);
    }

    /// <summary>
    /// When the time is up, on the main map: the awards still waiting are granted and the end panel
    /// shows, once, paying the team award as it closes (on a later visit if it was not closed);
    /// the race closes after it.
    /// </summary>
    public override bool CheckActUIBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMainMapScene() && GetStatus() == ActivityStatus.Normal
            && _userModel.timeLeft <= 0)
        {
            if (!_userModel.hasShownEndPanel)
            {
                OnMapSceneShown(mapType);
                _userModel.hasShownEndPanel = true;
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowToyCarRacingEndPanel(PayTeamAwards);
                    return true;
                }
            }
            else if (_userModel.hasJoined && !_userModel.hasGotTeamAwards && PopupPanelManager.Current != null)
            {
                PayTeamAwards();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Pays once the awards of the place the player's car finished (ToyCarActivityTeamAwards' row
    /// of that place), shown in the collect view under the place's title.
    /// </summary>
    public void PayTeamAwards()
    {
        if (!_userModel.hasJoined || _userModel.hasGotTeamAwards)
        {
            return;
        }
        _userModel.hasGotTeamAwards = true;
        _userModel.RefreshTeams(false);
        int place = _userModel.GetPlace();
        System.Collections.Generic.List<System.Collections.Generic.List<SystemAwardItem>> rows = ToyCarActivityConfig.Current.teamAwards;
        if (place >= 1 && place <= rows.Count && PopupPanelManager.Current != null)
        {
            foreach (SystemAwardItem award in rows[place - 1])
            {
                award.trackSource = TrackGotSource.ToyCarActivity;
            }
            PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(rows[place - 1],
                RewardBoxSourceType.ToyCarActivity, null, string.Empty, true, "ToyCar_Place" + place));
        }
        GameManager.Instance.SaveData();
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.timeLeft <= 0 && _userModel.pendingAwards.Count == 0 && _userModel.hasShownEndPanel
            && (!_userModel.hasJoined || _userModel.hasGotTeamAwards);
    }
}
