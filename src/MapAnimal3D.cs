using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Map animal driven by an Animator. Durations come from inspector arrays that must line up with
/// the name arrays in MapAnimalBase. When moving, it turns the whole object to face the move
/// direction and plays a single move state.
/// </summary>
public class MapAnimal3D : MapAnimalBase
{
    [SerializeField]
    protected Animator _anim;
    [SerializeField]
    protected float[] _clickAnimDurations;
    [SerializeField]
    protected float[] _idleAnimDurations;
    [SerializeField]
    protected string _moveAnim;

    public override void CheckReference()
    {
        if (_anim == null)
        {
            MTDebug.LogError("_anim is null !!");
            return;
        }
        // Idle durations must match idle names one to one; click durations must match click names
        // only when click names exist.
        if (_idleAnimDurations.Length != _idleAnimNames.Length)
        {
            MTDebug.LogError("_idleAnimDurations.Length is not equal _idleAnimNames.Length");
            return;
        }

        if (_clickAnimName != null && _clickAnimName.Length > 0)
        {
            if (_clickAnimDurations == null || _clickAnimDurations.Length != _clickAnimName.Length)
            {
                MTDebug.LogError("_clickAnimDurations.Length != _clickAnimName.Length");
                return;
            }
        }

        base.CheckReference();
    }

    protected override void PlayAnim(string name, bool isLoop)
    {
        // isLoop is not used; with Animator.Play, looping comes from the animator state's own
        // setup.
        _anim.Play(name);
    }

    protected override float GetIdleAnimDuration(int index)
    {
        // An out-of-range index logs an error and gives a duration of 0.
        if (index < 0 || index >= _idleAnimDurations.Length)
        {
            MTDebug.LogError("The index is invaild! index = " + index);
            return 0;
        }

        return _idleAnimDurations[index];
    }

    protected override float GetClickAnimDuration(int index)
    {
        if (index < 0 || index >= _clickAnimDurations.Length)
        {
            MTDebug.LogError("The index is invaild! index = " + index);
            return 0;
        }
        return _clickAnimDurations[index];
    }

    protected override void UpdateAnimDir()
    {
        base.UpdateAnimDir();

        // Rotates the whole object to face the move direction, instead of mirroring it as the 2D
        // version does.
        transform.forward = _moveDir;
        PlayAnim(_moveAnim, true);
    }

    protected override void OnStateUpdate()
    {
        base.OnStateUpdate();
    }
}
