/*
 * Level reward box for the duck event; it only sets the initial wait delay to 0.7 seconds and
 * otherwise defers to its base class.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class FindDucksActivityLvRewardUI : LevelAcitivityRewardBoxBeforeStarAward
{
    [SerializeField]
    private SkeletonGraphic _anim;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    protected override void SetInitWaitDelay()
    {
        _waitDelay = 0.7f;
    }
}
