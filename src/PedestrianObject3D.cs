/*
 * Walks a 3D pedestrian driven by an Animator in a straight line between two points. On entering
 * Moving it places the object at the start and tweens it to the destination over distance divided
 * by moveSpeed. It marks itself Done at the end, plays the move state and turns to face the
 * direction of the walk.
 */
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// 3D行人类型
/// </summary>
public class PedestrianObject3D : PedestrianObjectBase
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private string _moveAnimName;

    [SerializeField]
    private string _rotateAnimName;

    [SerializeField]
    private float _rotateSpeed;

    protected override void OnChangeToMoveStatus()
    {
        base.OnChangeToMoveStatus();

        float distance = (_desPos - _startPos).magnitude;
        float time = distance / moveSpeed;

        this.transform.position = _startPos;
        this.gameObject.RunActions(new MTMoveTo(time, _desPos, true), new MTCallFunc(() => 
        {
            ChangeStatus(Status.Done);
        }));

        PlayAnim(_moveAnimName, true);
        // Points the model along the walk vector so it faces where it is going.
        this.gameObject.transform.forward = _dir;

    }

    private void OnDestroy()
    {
        this.gameObject.StopAllActions();
    }

    protected override void OnChangeToTurnAroundStatus()
    {
        base.OnChangeToTurnAroundStatus();
    }

    protected override void PlayAnim(string anim, bool isLoop)
    {
        base.PlayAnim(anim, isLoop);
        if(_animator == null)
        {
            MTDebug.LogError("_animator is null!");
            return;
        }
        // Plays the Animator state named anim. isLoop is not passed on, so looping depends on that
        // state's own settings.
        _animator.Play(anim);
    }

}
