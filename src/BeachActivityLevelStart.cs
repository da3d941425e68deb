/*
 * Start box for beach-skinned levels. It publishes itself through the static instance from Awake
 * until OnDestroy. When the show effect begins, and the level is a beach activity level whose
 * branch-level activity controller has a user model, the level title's argument is set from that
 * model's win count and the title is refreshed. Both leaf skeletons then play "in"; the hide
 * effect plays "out" on them.
 */
using UnityEngine;
using System;
using Spine.Unity;

public class BeachActivityLevelStart : LevelStartBase
{
    public static BeachActivityLevelStart instance = null;

    [SerializeField] private SkeletonGraphic _leafLeft;
    [SerializeField] private SkeletonGraphic _leafRight;

    public override System.Type GetStartBoxType()
    {
        return typeof(BeachActivityLevelStart);
    }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Cleared after base teardown so the static reference never points at a destroyed box.
        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        LevelStatus levelStatus = QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(_levelid);
        if(levelStatus.IsBeachActivityLevel())
        {
            ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.BranchLevelEvent, false);
            if(controller!=null && controller.GetUserModel() != null)
            {
                var userModel = controller.GetUserModel() as BeachActivityUserModel;
                // Shows the number of the next win: a winCount of 2 gives the title argument "3".
                levelTitle._arg = (userModel.winCount + 1).ToString();
                levelTitle.Refresh();
            }
        }

        SpineUtil.PlayAnim(_leafLeft, "in", false, 0f);
        SpineUtil.PlayAnim(_leafRight, "in", false, 0f);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();

        SpineUtil.PlayAnim(_leafLeft, "out", false, 0f);
        SpineUtil.PlayAnim(_leafRight, "out", false, 0f);
    }

    protected override LevelSkinType GetLevelSkinType()
    {
        return LevelSkinType.Beach;
    }
}
