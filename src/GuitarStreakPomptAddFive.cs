/*
 * Quit confirm for the guitar streak event; on show it picks the award icon skin from the streak
 * count when an award can be claimed.
 */
using RSG;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuitarStreakPomptAddFive : LevelActivityQuitConfirm
{
    public UITextLanguage text;
    [SerializeField]
    private SkeletonGraphic _awardIconAnim;
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        var con = LevelController.Current.activityManager.GetLevelActivityController<LevelGuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak);
        if (con != null && con.CanGetAward())
        {
            // The skin runs from dj1 to dj3: a streak of 0 clamps to dj1 and a streak of 5 clamps
            // to dj3.
            _awardIconAnim.Skeleton.SetSkin("dj" + Mathf.Clamp(con.controller.GetStreakCount(true), 1, 3));
        }
    }
}
