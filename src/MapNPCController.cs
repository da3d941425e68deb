/*
 * Runs one map NPC, or a pair of them, through a small state machine. A walking route starts with
 * StartMove: the NPC is placed at a random end of path and walks each leg for distance divided by
 * moveSpeed seconds in Update. At the far end it fades out over hindingAnimTime, then hides and
 * tells the MapNPCManager to release its names. StartStill and StartSpecialStill instead pin one
 * or two NPCs at an idle point in a looping pose, which lasts until Reset. The NPC objects come
 * from the manager's pool, so this controller only borrows them between a start call and the hide.
 */
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween;
using UnityEngine;
using CinemaDirector;
using QuabeRex.Actions;
using MTRandom = QuabeRex.Actions.MTRandom;

public class MapNPCController : MonoBehaviour
{
    public Transform[] path;//路径的所有点，要求至少2个点
    /// <summary>
    /// Idle points for the still modes. AutoAddPathPoints fills them from this object's hierarchy,
    /// and CheckIdlePathVaild or CheckSpecialPathVaild checks them before the manager picks one.
    /// </summary>
    public MapNPCIdlePoint[] idlePath;
    /// <summary>
    /// Task conditions passed to the user's IsAllActive; an empty string adds no condition.
    /// </summary>
    public string activeTask;
    public string unActiveTask;
    /// <summary>
    /// 活动期间将不刷新出来
    /// </summary>
    public ActivityType[] unActiveActivitys;
    /// <summary>
    /// Units per second; it also divides each leg's length to give that leg's duration.
    /// </summary>
    public float moveSpeed = 10;
    public float rotateSpeed = 100;
    public float hindingAnimTime = 1;
    public string moveAnimName = string.Empty;
    public string sitStillAnimName = string.Empty;
    public string standStillName = string.Empty;
    public string chatStillName = string.Empty;
    /// <summary>
    /// True while walking from the last point toward index 0.
    /// </summary>
    private bool _isReverse = false;
    /// <summary>
    /// Index of the path point currently being walked toward.
    /// </summary>
    private int _currentIndex = 0;
    private MapNPCObject _NPCObj = null;
    /// <summary>
    /// Set only for a chat idle point, where this NPC stands at the second position.
    /// </summary>
    private MapNPCObject _NPCObj2 = null;
    private MapNPCManager _manager = null;
    /// <summary>
    /// Unit walking direction during a leg. For idle points it only carries the facing handed to
    /// UpdateAnimDir.
    /// </summary>
    private Vector3 _moveDir = Vector3.zero;
    /// <summary>
    /// Seconds left in the current leg or in the fade.
    /// </summary>
    private float _lastTime = 0;
    /// <summary>
    /// Starts at Hide, so SetState(Hide) on a never-started controller returns before touching the
    /// null _NPCObj. This is what lets the manager Reset every controller on refresh.
    /// </summary>
    private ActionState _currentState = ActionState.Hide;
    private bool _isPause;
    /// <summary>
    /// Empty when no NPC is attached; MapNPCManager.UnActivePath treats that as nothing to release.
    /// </summary>
    public string NPCName
    {
        get
        {
            if (_NPCObj == null)
                return string.Empty;

            return _NPCObj.name;
        }
    }
    public string NPCName2
    {
        get
        {
            if (_NPCObj2 == null)
                return string.Empty;

            return _NPCObj2.name;
        }
    }

    public ActionState CurrentState { get { return _currentState; } }

    /// <summary>
    /// Any listed activity that has started and has its resources ready blocks this route;
    /// Undefined entries are ignored. Otherwise the result comes from the user's IsAllActive, with
    /// zero or one task in each list. With no user, nothing spawns.
    /// </summary>
    public bool IsActive()
    {
        if (GameManager.Instance.User == null)
            return false;

        if (unActiveActivitys.Length > 0)
        {
        
            for (int i = 0; i < unActiveActivitys.Length; i++)
            {
                if (unActiveActivitys[i] == ActivityType.Undefined)
                    continue;

                if (ActivityManager.Instance.GetActivityPeriod(unActiveActivitys[i]) == ActivityPeriod.Started && ActivityManager.Instance.GetIsResReady(unActiveActivitys[i]))
                    return false;
            }
        }

        var activeTasks = new List<string>();
        var unActiveTasks = new List<string>();
        if (!string.IsNullOrEmpty(activeTask))
            activeTasks.Add(activeTask);
        if (!string.IsNullOrEmpty(unActiveTask))
            unActiveTasks.Add(unActiveTask);

        return GameManager.Instance.User.IsAllActive(activeTasks, unActiveTasks);
    }

    [ContextMenu("Move")]
    public void Move()
    {
        if (!CheckPathVaild())
            return;

        _NPCObj.SetVisible(true);

        // A draw of 0 starts forward from the first point; any other draw starts backward from the
        // last.
        int start = MTRandom.GetRandomInt(0, 1);
        if (start == 0)
        {
            _currentIndex = 0;
            _isReverse = false;
        }
        else
        {
            _currentIndex = path.Length - 1;
            _isReverse = true;
        }

        // Teleports the NPC to the start point so the first leg is measured from there.
        _NPCObj.transform.position = path[_currentIndex].position;

        // Runs before SetState so the first leg's timer, direction and facing are set. After
        // CheckPathVaild the path has at least two points, so this always advances rather than
        // starting the fade.
        MoveToNextPos();

        // If the state is already GoStraigth, SetState ignores this call; MoveToNextPos has
        // already played the move animation.
        SetState(ActionState.GoStraigth);
    }
    public void StartMove(MapNPCObject npc, MapNPCManager manager)
    {
        _NPCObj = npc;
        // Cleared so the Hide at the route's end releases only the walker's name.
        _NPCObj2 = null;
        _manager = manager;
        Move();
    }
    public void StartStill(MapNPCIdlePoint idlePoint, MapNPCManager manager, MapNPCObject npc1, MapNPCObject npc2 = null)
    {
        _NPCObj = npc1;
        _NPCObj2 = npc2;
        _manager = manager;
        Still(idlePoint);
    }

    public void StartSpecialStill(MapNPCIdlePoint idlePoint, MapNPCManager manager, MapNPCObject npc1)
    {
        _NPCObj = npc1;
        _manager = manager;
        Still(idlePoint, idlePoint.specialAnimName);
    }
    /// <summary>
    /// A still path needs at least two points and a special path at least one. In both checks, a
    /// null entry or a chat point missing a stand transform fails the check and logs its index.
    /// </summary>
    public bool CheckIdlePathVaild()
    {
        if (idlePath == null || idlePath.Length <= 1)
        {
            MTDebug.LogError("idlePath's length <= 1 !!");
            return false;
        }

        for (int i = 0; i < idlePath.Length; i ++ )
        {
            if (idlePath[i] == null)
            {
                MTDebug.LogError(string.Format("idlePath's index [{0}] is null!", i));
                return false;
            }
            else if (!idlePath[i].CheckPointVaild())
            {
                MTDebug.LogError(string.Format("idlePath's index [{0}] is inVaild!", i));
                return false;
            }
        }
        return true;
    }
    public bool CheckSpecialPathVaild()
    {
        if (idlePath == null || idlePath.Length < 1)
        {
            MTDebug.LogError("special idlePath's length < 1 !!");
            return false;
        }

        for (int i = 0; i < idlePath.Length; i++)
        {
            if (idlePath[i] == null)
            {
                MTDebug.LogError(string.Format("special idlePath's index [{0}] is null!", i));
                return false;
            }
            else if (!idlePath[i].CheckPointVaild())
            {
                MTDebug.LogError(string.Format("special idlePath's index [{0}] is inVaild!", i));
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Hides the NPC and releases its names through the manager, unless the controller is already
    /// in Hide.
    /// </summary>
    public void Reset()
    {
        SetState(ActionState.Hide);
    }
    /// <summary>
    /// Update returns early while paused, so the leg and fade timers freeze. Resuming calls
    /// SetVisible(true), which also resets every facing to full opacity.
    /// </summary>
    public void SetPause(bool isPause)
    {
        if (_isPause == isPause)
            return;

        _isPause = isPause;

        if (_NPCObj != null)
        {
            _NPCObj.SetVisible(!_isPause);
        }
        if (_NPCObj2 != null)
        {
            _NPCObj2.SetVisible(!_isPause);
        }
    }
    [ContextMenu("自动挂上路线点")]
    public void AutoAddPathPoints()
    {
        // Every direct child becomes a path point, in hierarchy order. Idle points come from
        // GetComponentsInChildren, which includes this object and deeper descendants; idlePath is
        // kept as it is when none are found.
        int childCount = transform.childCount;
        path = new Transform[childCount];
        for (int i = 0; i < childCount; i++ )
        {
            path[i] = transform.GetChild(i);
        }

        MapNPCIdlePoint[] components = GetComponentsInChildren<MapNPCIdlePoint>();
        if (components.Length > 0)
        {
            idlePath = new MapNPCIdlePoint[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                idlePath[i] = components[i];
            }
        }
    }

    private void PlayMoveAim()
    {
        _NPCObj.PlayAnim(moveAnimName, true);
    }
    /// <summary>
    /// Each branch sets the facing before PlayAnim, because PlayAnim acts on CurrentAnim and
    /// SetAnimType is what selects it. A point type with no branch leaves the state unchanged.
    /// </summary>
    private void Still(MapNPCIdlePoint idlePoint, string specialAnimName = "")
    {
        _NPCObj.SetVisible(true);
        if(idlePoint.PointType == MapNPCIdlePoint.IdlePointType.IdleSit)
        {
            _moveDir = idlePoint.transform.forward;
            UpdateAnimDir(_NPCObj);
            _NPCObj.PlayAnim(sitStillAnimName, true);
            _NPCObj.transform.position = idlePoint.transform.position;
            SetState(ActionState.SitStill);
        }
        else if(idlePoint.PointType == MapNPCIdlePoint.IdlePointType.IdleStand)
        {
            _moveDir = idlePoint.transform.forward;
            UpdateAnimDir(_NPCObj);
            _NPCObj.PlayAnim(standStillName, true);
            _NPCObj.transform.position = idlePoint.transform.position;
            SetState(ActionState.StandStill);
        }
        else if (idlePoint.PointType == MapNPCIdlePoint.IdlePointType.IdleSpecial)
        {
            _moveDir = idlePoint.transform.forward;
            UpdateAnimDir(_NPCObj);
            _NPCObj.PlayAnim(specialAnimName, true);
            _NPCObj.transform.position = idlePoint.transform.position;
            SetState(ActionState.SpecialStill);
        }
        else if(idlePoint.PointType == MapNPCIdlePoint.IdlePointType.IdleChat)
        {
            // The pair face each other: the first NPC stands at ChatStandPos1 facing
            // ChatStandPos2, and the second does the reverse. _moveDir is not normalized here,
            // because UpdateAnimDir reads only the signs of its rotated result.
            _moveDir = idlePoint.ChatStandPos2.position - idlePoint.ChatStandPos1.position;
            UpdateAnimDir(_NPCObj);
            _NPCObj.PlayAnim(chatStillName, true);
            _NPCObj.transform.position = idlePoint.ChatStandPos1.position;

            _moveDir = idlePoint.ChatStandPos1.position - idlePoint.ChatStandPos2.position;
            UpdateAnimDir(_NPCObj2);
            _NPCObj2.PlayAnim(chatStillName, true);
            _NPCObj2.transform.position = idlePoint.ChatStandPos2.position;

            SetState(ActionState.ChatStill);
        }
    }
    /// <summary>
    /// Beyond GoStraigth's move animation, only Hide and Hiding have enter actions. The still
    /// states just record the state, and nothing in Update advances them.
    /// </summary>
    private void SetState(ActionState state)
    {
        if (state == _currentState)
            return;

        _currentState = state;
        switch(_currentState)
        {
            case ActionState.Hide:
                _NPCObj.SetVisible(false);
                if(_manager != null)
                    _manager.UnActivePath(this);
                break;
            case ActionState.GoStraigth:
                PlayMoveAim();
                break;
            case ActionState.TurnAround:
                break;
            case ActionState.Hiding:
                // Reuses the leg timer as the fade countdown that Update reads.
                _lastTime = hindingAnimTime;

                var fadeOut = new QuabeRex.Actions.MTFadeOut(hindingAnimTime);
                _NPCObj.RunAction(fadeOut);
                break;
        }
    }
    /// <summary>
    /// Steps the index one point in the walking direction; at the last point in that direction it
    /// starts the fade instead. Each leg is measured from the NPC's actual position, so any
    /// overshoot from the previous frame is folded into the next leg. Example: NPC at (0,0,0), next
    /// point at (20,0,0), moveSpeed 10 gives _lastTime 2 s and _moveDir (1,0,0).
    /// </summary>
    private void MoveToNextPos()
    {
        if(_isReverse)
        {
            if(_currentIndex <= 0)
            {
                SetState(ActionState.Hiding);
                return;
            }
            else
            {
                _currentIndex--;
            }
        }
        else
        {
            if(_currentIndex >= path.Length - 1)
            {
                SetState(ActionState.Hiding);
                return;
            }
            else
            {
                _currentIndex++;
            }
        }

        _lastTime = (path[_currentIndex].position - _NPCObj.transform.position).magnitude / moveSpeed;
        _moveDir = (path[_currentIndex].position - _NPCObj.transform.position).normalized;
        UpdateAnimDir(_NPCObj);
        PlayMoveAim();
    }

    void Update()
    {
        if (_isPause)
            return;

        switch (_currentState)
        {
            case ActionState.GoStraigth:
                _lastTime -= Time.deltaTime;
                // Moves at constant speed and switches legs only once the timer runs out, without
                // snapping to the point.
                _NPCObj.transform.position += _moveDir * moveSpeed * Time.deltaTime;
                if(_lastTime <= 0)
                {
                    MoveToNextPos();
                }
                
                break;
            case ActionState.TurnAround:
                break;
            case ActionState.Hiding:
                _lastTime -= Time.deltaTime;
                // Alpha is hindingAnimTime times the seconds left, clamped at 0. With the default
                // of 1 it falls from 1 to 0; for example, 0.5 s left gives 0.5.
                _NPCObj.CurrentAnim.gameObject.SetTransparent(Mathf.Max(hindingAnimTime * _lastTime, 0));

                if (_lastTime <= 0)
                {
                    SetState(ActionState.Hide);
                }
                break;
            case ActionState.Hide:
                break;
        }
    }
    private bool CheckPathVaild()
    {
        // Only Move calls this; two points are needed so a route has at least one leg.
        if (path.Length <= 1)
        {
            MTDebug.LogError("Path's length <= 1 !!");
            return false;
        }

        for (int i = 0; i < path.Length; i++)
        {
            if (path[i] == null)
            {
                MTDebug.LogError(string.Format("path's index [{0}] is null!", i));
                return false;
            }
        }
        return true;
    }

    private void UpdateAnimDir(MapNPCObject npc)
    {
        // Passes _moveDir through RotateRound about the up axis with -45, then picks a facing from
        // the signs of the result. x≥0 and z≥0 gives RightUp, x≥0 and z<0 gives Right, x<0 and z≥0
        // gives LeftUp, and x<0 and z<0 gives Left; a zero component counts as non-negative.
        Vector3 vec = DuckMomAnimal.RotateRound(_moveDir, Vector3.zero, Vector3.up, -45);
        if (vec.x >= 0)
        {
            if(vec.z >= 0)
            {
                npc.SetAnimType(MapNPCObject.NPCAnimType.NPCRightUp);
            }
            else
            {
                npc.SetAnimType(MapNPCObject.NPCAnimType.NPCRight);
            }
        }
        else
        {
            if (vec.z >= 0)
            {
                npc.SetAnimType(MapNPCObject.NPCAnimType.NPCLeftUp);
            }
            else
            {
                npc.SetAnimType(MapNPCObject.NPCAnimType.NPCLeft);
            }
        }
    }

    /// <summary>
    /// Hide is the state the manager looks for when choosing a free walking route.
    /// </summary>
    public enum ActionState
    {
        Hide,
        GoStraigth,
        TurnAround,
        SitStill,
        StandStill,
        ChatStill,
        SpecialStill,
        Hiding,
    }
}
