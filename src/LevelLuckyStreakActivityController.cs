/*
 * Adds the lucky streak to the level quit flow. A confirmation appears for first-chance, no-move
 * or failed quits, but only when an award is obtainable and a streak exists; the add-five prompt
 * is shown after the base behaviour.
 */
using UnityEngine;

public class LevelLuckyStreakActivityController : LevelActivityControllerGeneric<LuckyStreakActivityController> {
    public override ActivityType activityType {
        get { return ActivityType.DailyEvent_LuckyStreak; }
    }

    public override bool CanShowQuitConfirmBox(LevelQuitSource source) {
        if (source == LevelQuitSource.FirstChancetoQuit || source == LevelQuitSource.QuitWithoutMove || source == LevelQuitSource.GameFailedQuit) {
            // Passing true reads the streak stashed before the level, because OnLevelStarted sets
            // the live count to 0.
            if (CanGetAward() && controller.GetStreakCount(true) > 0) {
                return true;
            }
        }
        return false;
    }
    
    public override void ShowQuitConfirm(LevelQuitSource source) {
        base.ShowQuitConfirm(source);
        var as_p = PopupPanelManager.Current;
        if (as_p != null) {
            as_p.ShowLuckyStreakPomptAddFive();
        }
    }
}
