/*
 * Hooks the juicer activity into the level flow. A quit confirmation is shown only when an award
 * is still obtainable and the player quits at the first chance or after failing. A juicer reward
 * box is shown before the star award when the activity manager reports it is needed for the
 * current level status.
 */
using UnityEngine;

public class LevelJuicerActivityController : LevelActivityControllerGeneric<JuicerActivityController> {
    public override ActivityType activityType {
        get { return ActivityType.JuicerEvent; }
    }

    public override bool CanShowQuitConfirmBox(LevelQuitSource source) {
        if (CanGetAward()) {
            if (source == LevelQuitSource.FirstChancetoQuit || source == LevelQuitSource.GameFailedQuit) {
                return true;
            }
        }
        return false;
    }

    public override bool CanShowLevelRewardUIBeforeStarAward() {
        return QuabeRex.Singleton<ActivityManager>.Instance.IsNeedShowLevelAwardsUI(ActivityType.JuicerEvent, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus);
    }

    public override void ShowQuitConfirm(LevelQuitSource source) {
        JuicerLevelQuitConfirm.Show();
    }

    public override void ShowLevelRewardUIBeforeStarAward() {
        // The base display runs first, then the juicer reward box is queued.
        base.ShowLevelRewardUIBeforeStarAward();
        PopupPanelManager.Current.ShowBox(typeof(JuicerLevelReward));
    }
}
