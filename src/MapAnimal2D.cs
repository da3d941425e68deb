/*
 * Map animal driven by a Spine SkeletonAnimation, filling in the animation hooks of MapAnimalBase.
 * Durations are read from the skeleton data by animation name, using the name arrays in the base
 * class. When the direction changes, the move direction decides between the up and down move
 * animations and whether the skeleton is mirrored horizontally.
 */
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

public class MapAnimal2D : MapAnimalBase
{
    [SerializeField]
    private SkeletonAnimation _anim;
    [SerializeField]
    protected string _moveUpAnimName;
    [SerializeField]
    protected string _moveDownAnimName;

    public override void CheckReference()
    {
        // Stops and logs at the first missing reference; the base check runs only when all three
        // are set.
        if (_anim == null)
        {
            MTDebug.LogError("_anim is null!!");
            return;
        }
        if (string.IsNullOrEmpty(_moveUpAnimName))
        {
            MTDebug.LogError("_moveUpAnimName is empty!!");
            return;
        }
        if (string.IsNullOrEmpty(_moveDownAnimName))
        {
            MTDebug.LogError("_moveDownAnimName is empty!!");
            return;
        }

        base.CheckReference();
    }

    protected override void PlayAnim(string name, bool isLoop)
    {
        if (_anim != null)
        {
            // Plays on track 0, replacing whatever animation is running there.
            _anim.AnimationState.SetAnimation(0, name, isLoop);
        }
    }

    protected float GetAnimDuration(string anim)
    {
        // Looks the animation up by name in the skeleton data and returns its length in seconds.
        return _anim.skeletonDataAsset.GetSkeletonData(true).FindAnimation(anim).Duration;
    }

    protected override float GetClickAnimDuration(int index)
    {
        // A missing array or an out-of-range index logs an error and gives a duration of 0.
        if (_clickAnimName == null || index < 0 || index >= _clickAnimName.Length)
        {
            MTDebug.LogError(string.Format("_clickAnimName index {0} is null!", index));
            return 0f;
        }
        return GetAnimDuration(_clickAnimName[index]);
    }

    protected override float GetIdleAnimDuration(int index)
    {
        if (_idleAnimNames == null || index < 0 || index >= _idleAnimNames.Length)
        {
            MTDebug.LogError(string.Format("_idleAnimNames index {0} is null!", index));
            return 0f;
        }
        return GetAnimDuration(_idleAnimNames[index]);
    }

    protected override void UpdateAnimDir()
    {
        base.UpdateAnimDir();
        // The move direction is passed through DuckMomAnimal.RotateRound with the up axis and -45
        // degrees. A non-negative x plays the up animation and mirrors the skeleton with x scale
        // -1; a negative x plays the down animation at normal scale.
        var newDir = DuckMomAnimal.RotateRound(_moveDir, Vector3.zero, Vector3.up, -45f);
        if (newDir.x >= 0)
        {
            PlayAnim(_moveUpAnimName, true);
            _anim.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            PlayAnim(_moveDownAnimName, true);
            _anim.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
