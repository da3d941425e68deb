/*
 * Base state machine for a pedestrian that is told to walk from one point to another. Move stores
 * the endpoints and direction, shows the object and switches to Moving, whose hook lets a subclass
 * run the actual motion and later set Done. IsIdle reports Init or Done, which the owning area
 * uses to hide and reuse the pedestrian.
 */
using UnityEngine;
using QuabeRex.Actions;

/// <summary>
/// 行人类型基类
/// </summary>
public class PedestrianObjectBase : MonoBehaviour
{
    public enum Status
    {
        Init,
        Moving,             //移动状态
        TurnAround,         //转身状态
        Done,               //移动完成状态
    }


    //是否永远行进下去
    public bool isInfinite = false;
    public float moveSpeed = 1.0f;

    protected Status _currentState = Status.Init;
    protected Vector3 _startPos;
    protected Vector3 _desPos;
    protected Vector3 _dir;

    public bool IsIdle()
    {
        return _currentState == Status.Init || _currentState == Status.Done;
    }

    public void SetVisiable(bool isVisiable)
    {
        this.gameObject.SetActive(isVisiable);
    }


    public void Move(Vector3 startPos, Vector3 desPos)
    {
        _startPos = startPos;
        _desPos = desPos;
        SetVisiable(true);
        _dir = _desPos - _startPos;
        // If the state were already Moving, ChangeStatus would ignore this call and the subclass
        // hook would not run, so callers move only idle pedestrians.
        ChangeStatus(Status.Moving);
    }


    private void Update()
    {
        StatusUpdate();
    }

    private void OnDestroy()
    {
        this.gameObject.StopAllActions();
    }

    private void StatusUpdate()
    {
        switch(_currentState)
        {
            case Status.Moving:
                break;

            case Status.TurnAround:
                break;
        }
    }




    protected virtual void OnChangeToMoveStatus()
    {

    }
    protected virtual void OnChangeToTurnAroundStatus()
    {

    }


    protected void ChangeStatus(Status status)
    {
        if(status == _currentState)
        {
            return;
        }

        _currentState = status;

        // Done and Init have no hook; reaching Done only makes IsIdle true.
        switch(_currentState)
        {
            case Status.Moving:
                OnChangeToMoveStatus();
                break;
            case Status.TurnAround:
                OnChangeToTurnAroundStatus();
                break;
        }
    }


    protected virtual void PlayAnim(string anim, bool isLoop)
    {

    }
}
