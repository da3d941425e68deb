using QuabeRex.Utils;

/// <summary>
/// Controller for the baking event: cake pieces drop in levels; a won level in which the pieces
/// of a cake were all collected bakes that cake, and its group's awards are granted.
/// </summary>
public class BakeActivityController : OpeningPopupActivityController
{
    public const string ENTRY_PATH = "Assets/Art/AbResources/Activity/HappyCooking/HappyCookingEntry.prefab";

    /// <summary>Cake group the cheat panel forces for the next levels; 0 for none.</summary>
    public int cakeGroupForCheat;

    private BakeActivityUserModel _userModel = new BakeActivityUserModel();

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "happycooking.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
    }

    public override string GetActivityName()
    {
        return "烘焙活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override string GetEntryPrefabPath { get { return ENTRY_PATH; } }

    /// <summary>Its badge is on the level start box and the win screen (BakeActivityLevelEntry).</summary>
    public override System.Type GetEntryType { get { return typeof(BakeActivityLevelEntry); } }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override ActivityEntryType GetActivityEntryType()
    {
        return ActivityEntryType.LevelStart;
    }

    /// <summary>Spine skin of the cake the current level bakes; empty before one is drawn.</summary>
    public string GetLevelCakeSkin()
    {
        int group = BakeActivityConfig.Current.curLevelCakeGroup;
        return group > 0 ? string.Format("cake_{0}", group) : string.Empty;
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus) && LevelController.Current != null
            && LevelController.Current.levelLog.BakingEventCollectCompeleted())
        {
            long now = TimeUtil.GetUTCTimestamp();
            if (TimeManager.IsCrossDay(now, _userModel.lastCakeTime))
            {
                _userModel.cakesCountOneDay = 0;
                _userModel.hasAlertedMaxCakeCount = false;
            }
            _userModel.lastCakeTime = now;
            _userModel.cakesCountOneDay++;
            _userModel.totalCakesCount++;
            foreach (SystemAwardItem award in BakeActivityConfig.Current.GetAwards(BakeActivityConfig.Current.curLevelCakeGroup))
            {
                GameManager.Instance.User.GetAward(award, TrackGotSource.LevelReward);
            }
        }
    }

    protected override void ShowOpeningPopup()
    {
        PopupPanelManager.Current.ShowBakeActivityIntroUI(true, false);
    }

    protected override bool GetIsCanClose()
    {
        return _userModel.timeLeft <= 0;
    }
}
