/*
 * Before star awards, shows the Find Ducks level reward box whenever the shared reward check
 * allows it.
 */
using UnityEngine;

public class LevelFindDuckActivityController : LevelActivityControllerGeneric<FindDucksActivityController>
{
    public override ActivityType activityType
    {
        get { return ActivityType.DailyEvent_Ducks; }
    }

    public override bool CanShowLevelRewardUIBeforeStarAward()
    {
       return CanShowRewardUI();
    }

    public override void ShowLevelRewardUIBeforeStarAward()
    {
        base.ShowLevelRewardUIBeforeStarAward();
        PopupPanelManager.Current.ShowBox(typeof(FindDucksActivityLvRewardUI));
    }
}
