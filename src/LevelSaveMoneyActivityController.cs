/// <summary>
/// Adds the save-money activity to the level flow. When CanShowRewardUI allows it, the base step
/// runs and then the piggy level reward box opens before the star award.
/// </summary>
public class LevelSaveMoneyActivityController : LevelActivityControllerGeneric<SaveMoneyActivityController>
{
    public override bool CanShowLevelRewardUIBeforeStarAward()
    {
        return CanShowRewardUI();
    }
    public override void ShowLevelRewardUIBeforeStarAward()
    {
        base.ShowLevelRewardUIBeforeStarAward();
        PopupPanelManager.Current.ShowBox(typeof(PiggyLevelReward));
    }

    public override ActivityType activityType { get { return ActivityType.SaveMoney_B; } }
}
