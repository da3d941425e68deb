using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays animations on track 0 of a spine (UI SkeletonGraphic or world SkeletonAnimation).
/// PlayAnim replaces what plays and returns the animation's length in seconds; AddAnim queues
/// after it. A null spine is skipped and gives 0; for an array of spines each one plays and the
/// longest length is given.
/// </summary>
public static class SpineUtil
{
    public static float PlayAnim(SkeletonGraphic spine, string animName, bool loop = false, float delay = 0f)
    {
        return spine != null ? Play(spine.AnimationState, animName, loop, delay) : 0f;
    }

    public static float PlayAnim(SkeletonAnimation spine, string animName, bool loop = false, float delay = 0f)
    {
        return spine != null ? Play(spine.AnimationState, animName, loop, delay) : 0f;
    }

    public static float AddAnim(SkeletonGraphic spine, string animName, bool loop = false, float delay = 0f)
    {
        return spine != null ? Add(spine.AnimationState, animName, loop, delay) : 0f;
    }

    public static float AddAnim(SkeletonAnimation spine, string animName, bool loop = false, float delay = 0f)
    {
        return spine != null ? Add(spine.AnimationState, animName, loop, delay) : 0f;
    }

    public static float PlayAnim(SkeletonGraphic[] spines, string animName, bool loop = false, float delay = 0f)
    {
        float length = 0f;
        if (spines != null)
        {
            foreach (SkeletonGraphic spine in spines)
            {
                length = Mathf.Max(length, PlayAnim(spine, animName, loop, delay));
            }
        }
        return length;
    }

    public static float AddAnim(SkeletonGraphic[] spines, string animName, bool loop = false, float delay = 0f)
    {
        float length = 0f;
        if (spines != null)
        {
            foreach (SkeletonGraphic spine in spines)
            {
                length = Mathf.Max(length, AddAnim(spine, animName, loop, delay));
            }
        }
        return length;
    }

    public static void SetSkin(SkeletonGraphic spine, string skinName)
    {
        if (spine != null)
        {
            spine.Skeleton.SetSkin(skinName);
            spine.Skeleton.SetToSetupPose();
        }
    }

    private static float Play(Spine.AnimationState state, string animName, bool loop, float delay)
    {
        TrackEntry entry = state.SetAnimation(0, animName, loop);
        if (entry == null)
        {
            return 0f;
        }
        entry.Delay = delay;
        return entry.Animation.Duration;
    }

    private static float Add(Spine.AnimationState state, string animName, bool loop, float delay)
    {
        TrackEntry entry = state.AddAnimation(0, animName, loop, delay);
        return entry != null ? entry.Animation.Duration : 0f;
    }
}
