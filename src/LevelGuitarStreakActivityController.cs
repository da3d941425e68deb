/*
 * Ties the guitar streak activity into the level's quit flow. For a quit-button press, a quit
 * without a move or a quit after failing, it asks for confirmation when an award can still be
 * earned and GetStreakCount(true) is above zero. The confirmation shows the streak's add-five
 * prompt after the base confirm.
 */
using UnityEngine;

public class LevelGuitarStreakActivityController : LevelActivityControllerGeneric<GuitarStreakActivityController>
{
    public override ActivityType activityType
    {
        get
        {
            return ActivityType.DailyEvent_GuitarStreak;
        }
    }

    public override bool CanShowQuitConfirmBox(LevelQuitSource source)
    {
        if (source == LevelQuitSource.QuitButton || source == LevelQuitSource.QuitWithoutMove || source == LevelQuitSource.GameFailedQuit)
        {
            if (CanGetAward() && controller.GetStreakCount(true) > 0)
            {
                return true;
            }
        }
        return false;
    }

    public override void ShowQuitConfirm(LevelQuitSource source)
    {
        base.ShowQuitConfirm(source);
        PopupPanelManager panelMgr = PopupPanelManager.Current;
        if (panelMgr != null)
        {
            panelMgr.ShowGuitarStreakPomptAddFive();
        }
    }
}
