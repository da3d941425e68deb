/*
 * Walks a 2D Spine pedestrian in a straight line and shows either an up-facing or a down-facing
 * skeleton depending on direction. On entering Moving it tweens the object from start to
 * destination at moveSpeed and reports Done when the tween ends. The move animation plays on both
 * skeletons, so whichever one is shown is already animated.
 */
using UnityEngine;
using QuabeRex.Actions;
using Spine.Unity;


/// <summary>
/// 2D行人类型
/// </summary>
public class PedestrianObject2D : PedestrianObjectBase
{
    [Tooltip("向下移动的动画名")]
    [SerializeField]
    private SkeletonAnimation _moveDownAnim;

    [Tooltip("向上移动的动画名")]
    [SerializeField]
    private SkeletonAnimation _moveUpAnim;

    [Tooltip("移动动画名")]
    [SerializeField]
    private string _moveAnimName;


    /// <summary>
    ///播放动画
    /// </summary>
    protected override void PlayAnim(string anim, bool isLoop)
    {
        base.PlayAnim(anim, isLoop);
        if(_moveUpAnim != null && _moveUpAnim.AnimationState != null)
        {
            _moveUpAnim.AnimationState.SetAnimation(0, anim, isLoop);
        }

        if (_moveDownAnim != null && _moveDownAnim.AnimationState != null)
        {
            _moveDownAnim.AnimationState.SetAnimation(0, anim, isLoop);
        }
    }

    protected override void OnChangeToMoveStatus()
    {
        base.OnChangeToMoveStatus();

        float distance = (_desPos - _startPos).magnitude;
        // The duration keeps the speed constant; for example, a 6-unit walk at moveSpeed 2 takes 3
        // seconds.
        float time = distance / moveSpeed;

        this.transform.position = _startPos;
        this.gameObject.RunActions(new MTMoveTo(time, _desPos, true), new MTCallFunc(() =>
        {
            ChangeStatus(Status.Done);
        }));

        PlayAnim(_moveAnimName, true);

        // Walking toward negative z shows the down skeleton; zero or positive z, including a walk
        // along x only, shows the up skeleton.
        _moveDownAnim.gameObject.SetActive(_dir.z < 0);
        _moveUpAnim.gameObject.SetActive(_dir.z >= 0);

    }
    protected override void OnChangeToTurnAroundStatus()
    {
        base.OnChangeToTurnAroundStatus();
    }

    private void OnDestroy()
    {
        this.gameObject.StopAllActions();
    }
}
