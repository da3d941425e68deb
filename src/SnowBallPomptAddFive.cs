/*
 * Quit-confirm popup for the snowball activity. If an award can still be claimed, it plays a Spine
 * transition down one snow level, loops the lower level, and shows the total score in the
 * description.
 */
using UnityEngine;

public class SnowBallPomptAddFive : LevelActivityQuitConfirm
{
    [SerializeField] Spine.Unity.SkeletonGraphic _awardAnim;
    [SerializeField] UITextLanguage _des;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        LevelSnowBallActivityController ctr = LevelController.Current.activityManager.GetLevelActivityController<LevelSnowBallActivityController>(ActivityType.SnowballEvent);
        if (ctr != null && ctr.CanGetAward()) {
            int lv = ctr.controller.GetSnowLevel(true);
            if (lv > SnowBallActivityConfig.Instance.staticItem.snowMaxLv) lv = SnowBallActivityConfig.Instance.staticItem.snowMaxLv;
            // The level is capped at snowMaxLv first; e.g. level 3 plays "lv3Tolv2" once, then
            // queues "lv2" looping.
            _awardAnim.AnimationState.SetAnimation(0, "lv" + lv.ToString() + "Tolv" + (lv - 1).ToString(), false);
            _awardAnim.AnimationState.AddAnimation(0, "lv" + (lv - 1).ToString(), true, 0);

            _des.arg = ctr.controller.GetTotalScore(true).ToString();
        }
    }
}
