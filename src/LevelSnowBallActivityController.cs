/*
 * Snowball event hook for a level: it reports the activity type, decides whether quitting needs a
 * confirmation, adds a snowball popup to that confirmation and names the level-win reward prefab.
 */
using UnityEngine;

public class LevelSnowBallActivityController : LevelActivityControllerGeneric<SnowBallActivityController>
{
    public override ActivityType activityType
    {
        get
        {
            return ActivityType.SnowballEvent;
        }
    }

    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        // Only these three quit sources can prompt, and only when an award is obtainable and
        // GetSnowLevel(true) is above zero.
        if (source == LevelQuitSource.ESCQuit ||
            source == LevelQuitSource.QuitWithoutMove ||
            source == LevelQuitSource.GameFailedQuit)
        {
            if (CanGetAward())
            {
                if (controller.GetSnowLevel(true) > 0) return true;
            }
        }
        return false;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        base.ShowQuitConfirm(source);

        PopupPanelManager instance = PopupPanelManager.Current;
        if (instance != null)
        {
            instance.ShowSnowBallPomptAddFive();
        }
    }

    protected override string GetLevelRewardUIPath()
    {
        return "Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelWinSnowBall.prefab";
    }
}
