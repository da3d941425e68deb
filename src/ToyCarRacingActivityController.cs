/// <summary>
/// Controller for the toy-car race: the red pieces a won level collected are its score; each
/// personal award tier the score reaches is granted on the next map visit.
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

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus) && LevelController.Current != null)
        {
            _userModel.score += LevelController.Current.levelLog.redElementCountForCarEvent;
            _userModel.UpdatePersonalAwardsLog();
        }
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        if (_userModel.pendingAwards.Count > 0)
        {
            foreach (SystemAwardItem award in _userModel.pendingAwards)
            {
                GameManager.Instance.User.GetAward(award, TrackGotSource.LevelReward);
            }
            _userModel.pendingAwards.Clear();
        }
    }

    protected override void ShowOpeningPopup()
    {
        PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI(true);
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.timeLeft <= 0 && _userModel.pendingAwards.Count == 0;
    }
}
