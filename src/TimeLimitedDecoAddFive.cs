/*
 * Quit-confirm popup for the time-limited decor activity. When the controller exists and awards
 * can be earned in the current level status, the description shows the level log's inspiration
 * count.
 */
using UnityEngine;

public class TimeLimitedDecoAddFive : LevelActivityQuitConfirm
{
    [SerializeField] UITextLanguage _des;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        TimeLimitedDecorActivityController ctr = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (ctr != null && QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.TimeLimitedDecor, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus)) {
            _des.arg = LevelController.Current.levelLog.inspiration.ToString();
        }
    }
}
