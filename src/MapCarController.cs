/*
 * Drives one car object along a list of path points, rounding each interior corner with a
 * quadratic Bezier curve. On first start the hand-placed points in path are expanded into
 * completePath, which adds two generated "rotatePos" points around every interior corner.
 * MoveToNextPos walks that list and sets up either a straight segment or a turn, and Update
 * advances the car each frame until the end of the list. Reaching the end, or Reset, moves the
 * state to Hide, which deactivates the car and hands its name back to the owning MapCarManager.
 * Blocking cutscenes and ChangePause share one pause flag that freezes the motion and hides the
 * car.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using CinemaDirector;

/// <summary>
/// Map car controller.
/// </summary>
public class MapCarController : MonoBehaviour
{
    /// <summary>
    /// Only Hide has side effects in SetState, and Update acts only on GoStraigth and TurnAround;
    /// nothing in this class sets Hiding.
    /// </summary>
    public enum ActionState
    {
        Hide = 0,
        GoStraigth = 1,
        TurnAround = 2,
        Hiding = 3
    }

    // 路线上的点
    public Transform[] path;

    // 完整的路线
    public List<Transform> completePath;

    // 是否是跳过的活动
    public ActivityType[] unActiveActivitys;

    // 车速
    public float moveSpeed = 10f;

    // 拐弯半径
    public float rotateRadius = 2f;

    // 是否已经初始化拐弯关键位置
    private bool _hasInitPath = false;

    // 倒序行驶
    private bool _isReverse = false;

    // 拐弯开始位置
    private Vector3 _rotateStartPos;

    // 拐弯中间位置
    private Vector3 _rotateMiddlePos;

    // 拐弯结束位置
    private Vector3 _rotateEndPos;

    // 直线行驶方向
    private Vector3 _moveDir;

    // 当前阶段剩余时间
    private float _lastTime = 0f;

    // 拐弯时间
    private float _rotateTime = 0f;

    // 当前车辆位置的索引
    private int _currentIndex = 0;

    // 汽车Obj
    private GameObject _carObj;

    // 当前所属Manager
    private MapCarManager _manager;

    // 当前状态
    private ActionState _currentState = ActionState.Hide;

    // 是否暂停
    private bool _isPause = false;

    // 汽车的名字
    public string CarName
    {
        get
        {
            // An empty name is ignored by the manager's UnActivePath, so a controller that never
            // received a car releases nothing.
            if (_carObj == null)
            {
                return string.Empty;
            }

            return _carObj.name;
        }
    }

    /// <summary>
    /// 当前的状态
    /// </summary>
    public ActionState CurrentState
    {
        get
        {
            return _currentState;
        }
    }

    /// <summary>
    /// 开始移动.
    /// </summary>
    [ContextMenu("Move")]
    public void Move()
    {
        // A path that fails validation returns before the car is shown or the state changes.
        if (!CheckPathVaild())
        {
            return;
        }

        if (_carObj == null)
        {
            MTDebug.LogError("_carObj is null!");
            return;
        }

        // Corner points are generated only on the first call, and later runs reuse the same
        // completePath.
        InitRotateKeyPos();

        _carObj.SetActive(true);

        // 随机起始位置和方向
        int startType = QuabeRex.Actions.MTRandom.GetRandomInt(0, 1);

        startType = 0;

        // Branch 0 starts at the first entry and drives forward; the other branch starts at the
        // last entry and drives the list in reverse.
        if (startType == 0)
        {
            _currentIndex = 0;
            _isReverse = false;
        }
        else
        {
            _currentIndex = completePath.Count - 1;
            _isReverse = true;
        }

        // 设置位置

        _carObj.transform.position = completePath[_currentIndex].position;

        // MoveToNextPos sets the first target and timer while the state is still Hide. With a
        // freshly built completePath the first entry is path[0], not a "rotatePos", so the run
        // opens with a straight segment.
        MoveToNextPos();

        SetState(ActionState.GoStraigth);
    }

    /// <summary>
    /// 开始行驶.
    /// </summary>
    /// <param name="car">Car.</param>
    public void StartMove(GameObject car, MapCarManager manager)
    {
        _carObj = car;
        _manager = manager;
        Move();
    }

    /// <summary>
    /// 获取车辆是否在活动中
    /// </summary>
    /// <returns></returns>
    public bool IsActive()
    {
        // 看用户是否已初始化
        if (GameManager.Instance.User == null)
        {
            return false;
        }

        // An empty list means no activity blocks this route. Undefined entries are skipped; any
        // other listed activity that has started and whose resources are ready turns the route
        // off, and the manager then skips its route pair.
        if (unActiveActivitys.Length > 0)
        {
            for (int i = 0; i < unActiveActivitys.Length; i++)
            {
                // 全部活动要做检查
                if (unActiveActivitys[i] == ActivityType.Undefined)
                {
                    continue;
                }

                if (ActivityManager.Instance.GetActivityPeriod(unActiveActivitys[i])
                    == ActivityPeriod.Started && ActivityManager.Instance.GetIsResReady(unActiveActivitys[i]))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 重置.
    /// </summary>
    public void Reset()
    {
        SetState(ActionState.Hide);
    }

    /// <summary>
    /// 设置状态
    /// </summary>
    /// <param name="state">State.</param>
    private void SetState(ActionState state)
    {
        // Repeating the current state does nothing, so Hide releases the car to the manager only
        // once per run.
        if (state == _currentState)
        {
            return;
        }

        _currentState = state;

        switch (_currentState)
        {
            case ActionState.GoStraigth:
                break;
            case ActionState.TurnAround:
                break;
            case ActionState.Hiding:
                break;
            case ActionState.Hide:
                // Removing the car's name from the manager's active list is what lets the manager
                // start a new pair once that list is empty.
                _carObj.SetActive(false);
                if (_manager != null)
                {
                    _manager.UnActivePath(this);
                }
                break;
        }
    }

    /// <summary>
    /// 移动到下个位置
    /// </summary>
    /// <param name="rotateComplete">If set to <c>true</c> rotate complete.</param>
    private void MoveToNextPos(bool rotateComplete = false)
    {
        // needRotate looks at the point just reached, before the index moves, so arriving at a
        // generated corner entry point starts a turn.
        bool needRotate = completePath[_currentIndex].name == "rotatePos";

        if (_isReverse)
        {
            if (_currentIndex <= 0)
            {
                SetState(ActionState.Hide);
                return;
            }

            _currentIndex--;
        }
        else
        {
            if (_currentIndex >= completePath.Count - 1)
            {
                SetState(ActionState.Hide);
                return;
            }

            _currentIndex++;
        }

        // Worked example, forward on p0,p1,p2, which gives completePath [p0, in, p1, out, p2].
        // Reaching in (index 1) moves the index to 2, so start=1, middle=2 (p1) and end=3, and the
        // index jumps to 3. The curve runs from in to out with p1 as its control point. When the
        // turn ends, Update calls this again with rotateComplete true, so reaching out does not
        // start a second turn and a straight segment to p2 begins.
        if (needRotate && !rotateComplete)
        {
            // 获取拐弯的起始位置和结束位置
            int startIndex = _currentIndex;
            int middleIndex = _currentIndex;
            int endIndex = _currentIndex;

            if (_isReverse)
            {
                startIndex = _currentIndex + 1;
                endIndex = _currentIndex - 1;
                _currentIndex--;
            }
            else
            {
                startIndex = _currentIndex - 1;
                endIndex = _currentIndex + 1;
                _currentIndex++;
            }

            // Any index outside completePath ends the run with Hide rather than reading out of
            // range.
            if (_currentIndex < 0 || _currentIndex > completePath.Count - 1)
            {
                MTDebug.LogError(string.Format("The _currentIndex :[{0}] is out of the completePath range : [{1}].", _currentIndex, completePath.Count));
                SetState(ActionState.Hide);
                return;
            }

            if (startIndex < 0 || startIndex > completePath.Count - 1)
            {
                MTDebug.LogError(string.Format("The startIndex :[{0}] is out of the completePath range : [{1}].", startIndex, completePath.Count));
                SetState(ActionState.Hide);
                return;
            }

            if (endIndex < 0 || endIndex > completePath.Count - 1)
            {
                MTDebug.LogError(string.Format("The endIndex :[{0}] is out of the completePath range : [{1}].", endIndex, completePath.Count));
                SetState(ActionState.Hide);
                return;
            }

            // The turn lasts as long as driving the straight line from the car to the exit point
            // at moveSpeed; for example, a 3-unit chord at speed 10 gives 0.3 s. _moveDir is set
            // here, but during the turn Update steers by the curve.
            _rotateTime = (completePath[endIndex].position - _carObj.transform.position).magnitude / moveSpeed;
            _lastTime = _rotateTime;
            _moveDir = (completePath[endIndex].position - _carObj.transform.position).normalized;

            _rotateStartPos = completePath[startIndex].position;
            _rotateMiddlePos = completePath[middleIndex].position;
            _rotateEndPos = completePath[endIndex].position;

            SetState(ActionState.TurnAround);
        }
        else
        {
            // Duration is distance over speed, so 20 units at moveSpeed 10 gives 2 s. The distance
            // is measured from the car's actual position, so any overshoot from the last frame is
            // absorbed into this segment.
            _lastTime = (completePath[_currentIndex].position - _carObj.transform.position).magnitude / moveSpeed;
            _moveDir = (completePath[_currentIndex].position - _carObj.transform.position).normalized;

            _carObj.transform.forward = _moveDir;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // Registration here and removal in OnDestroy must stay paired, so that a destroyed
        // controller stops receiving cutscene events.
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(
            CutsceneManager.CutsceneStartEvent,
            OnCutSceneStart
        );

        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(
            CutsceneManager.CutsceneFinishEvent,
            OnCutSceneFinished
        );
    }

    /// <summary>
    /// 结束时销毁
    /// </summary>
    private void OnDestroy()
    {
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(
            CutsceneManager.CutsceneStartEvent,
            OnCutSceneStart
        );

        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(
            CutsceneManager.CutsceneFinishEvent,
            OnCutSceneFinished
        );
    }

    /// <summary>
    /// Cutscene开始
    /// </summary>
    /// <param name="cutscene"></param>
    /// <param name="startType"></param>
    private void OnCutSceneStart(Cutscene cutscene, CutsceneStartType startType)
    {
        // 只关注阻塞动画
        if (!CutsceneStartType.Block.Has(startType))
        {
            return;
        }

        // 处于移动中或拐弯中就暂停
        if (_currentState == ActionState.GoStraigth || _currentState == ActionState.TurnAround)
        {
            // Only a moving car is paused and hidden; a car already in Hide is left alone.
            _isPause = true;
            if (_carObj != null)
            {
                _carObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Cutscene完成
    /// </summary>
    /// <param name="cutscene"></param>
    /// <param name="startType"></param>
    private void OnCutSceneFinished(Cutscene cutscene, CutsceneStartType startType)
    {
        // 只关注阻塞动画
        if (!CutsceneStartType.Block.Has(startType))
        {
            return;
        }

        // The pause flag is cleared whatever the state, but the car is shown again only if its run
        // has not ended.
        _isPause = false;
        if (_carObj != null && _currentState != ActionState.Hide)
        {
            _carObj.SetActive(true);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // While paused, _lastTime does not drain, so the segment resumes with the time it had
        // left.
        if (_isPause)
        {
            return;
        }

        switch (_currentState)
        {
            case ActionState.GoStraigth:

                // A segment ends when its timer runs out, not by comparing positions.
                _lastTime = _lastTime - Time.deltaTime;

                _carObj.transform.position = _carObj.transform.position + _moveDir * moveSpeed * Time.deltaTime;

                if (_lastTime <= 0)
                {
                    // 切换到下个点
                    MoveToNextPos();
                }

                break;
            case ActionState.TurnAround:
                _lastTime = _lastTime - Time.deltaTime;
                // When the timer runs out, MoveToNextPos(true) sets up the straight segment that
                // follows the corner before the state returns to GoStraigth.
                if (_lastTime <= 0)
                {
                    // 切换到下个点
                    MoveToNextPos(true);

                    // 切换移动方向
                    SetState(ActionState.GoStraigth);
                }
                else
                {
                    // 采用贝塞尔曲线行程拐弯
                    Vector3 lastPos = _carObj.transform.position;
                    // t runs from 0 to 1 as the timer drains; for example, _rotateTime 0.4 and
                    // _lastTime 0.1 give t = 0.75. The car then faces along its movement since the
                    // previous frame.
                    _carObj.transform.position = Bezier(_rotateStartPos, _rotateMiddlePos, _rotateEndPos, 1f - (_lastTime / _rotateTime));
                    _carObj.transform.forward = _carObj.transform.position - lastPos;
                }
                break;
            case ActionState.Hiding:
                break;
            case ActionState.Hide:
                break;
        }
    }

    /// <summary>
    /// 贝塞尔曲线
    /// </summary>
    /// <returns>The bezier.</returns>
    /// <param name="p0">P0.</param>
    /// <param name="p1">P1.</param>
    /// <param name="p2">P2.</param>
    /// <param name="t">The thet[0 - 1].</param>
    private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        // Quadratic Bezier built from two linear interpolations: t=0 gives p0, t=1 gives p2, and
        // p1 bends the curve without being passed through. At t=0.5 the result is 0.25*p0 + 0.5*p1
        // + 0.25*p2.
        Vector3 q0 = (1 - t) * p0 + t * p1;
        Vector3 q1 = (1 - t) * p1 + t * p2;
        return (1 - t) * q0 + t * q1;
    }

    /// <summary>
    /// 检测线路是否合法
    /// </summary>
    /// <returns><c>true</c>, if path vaild was checked, <c>false</c> otherwise.</returns>
    private bool CheckPathVaild()
    {
        // At least two points are required, and every entry must be non-null.
        if (path.Length <= 1)
        {
            MTDebug.LogError("Path\'s length <= 1 !!");

            return false;
        }

        for (int i = 0; i < path.Length; i++)
        {
            if (path[i] == null)
            {
                MTDebug.LogError(string.Format("path\'s index [{0}] is null!", i));

                return false;
            }
        }

        bool isValid = true;

        // Segments from i to i+1 are checked for i up to Length-3, so with four points that means
        // 0-1 and 1-2. The loop keeps going after a failure so that every short segment is logged.
        for (int i = 0; i < path.Length - 2; i++)
        {
            if ((path[i].position - path[i + 1].position).magnitude < rotateRadius)
            {
                MTDebug.LogError(
                    string.Format("Path distance between index [{0}] with index [{1}] is less than rotateRadius",
                        i, i + 1));

                isValid = false;
            }
        }

        return isValid;
    }

    /// <summary>
    /// 初始化拐弯的关键位置
    /// </summary>
    private void InitRotateKeyPos()
    {
        if (_hasInitPath)
        {
            return;
        }

        if (completePath == null)
        {
            completePath = new List<Transform>();
        }

        // The result for n points has 3n-4 entries, and 2 points give just [p0,p1]. Each interior
        // point is wrapped by a "rotatePos" entry placed rotateRadius back toward the previous
        // point and another placed rotateRadius ahead toward the next point.
        completePath.Add(path[0]);

        for (int i = 0; i < path.Length - 2; i++)
        {
            GameObject point = new GameObject();
            // MoveToNextPos compares against this exact name to decide when a turn starts.
            point.name = "rotatePos";
            // Generated points share the parent of the path point before the corner.
            point.transform.parent = path[i].parent;
            point.transform.position = path[i + 1].position +
                (path[i].position - path[i + 1].position).normalized * rotateRadius;
            completePath.Add(point.transform);
            completePath.Add(path[i + 1]);

            GameObject point2 = new GameObject();
            point2.name = "rotatePos";
            point2.transform.parent = path[i].parent;
            point2.transform.position = path[i + 1].position +
                (path[i + 2].position - path[i + 1].position).normalized * rotateRadius;
            completePath.Add(point2.transform);
        }

        completePath.Add(path[path.Length - 1]);

        _hasInitPath = true;
    }

    /// <summary>
    /// 自动挂上线路点
    /// </summary>
    [ContextMenu("自动挂上路线点")]
    public void AutoAddPathPoints()
    {
        // Path order follows child order in the hierarchy, and any existing path array is
        // replaced.
        int len = transform.childCount;
        path = new Transform[len];

        for (int i = 0; i < len; i++)
        {
            path[i] = transform.GetChild(i);
        }
    }

    /// <summary>
    /// 暂停/开始
    /// </summary>
    [ContextMenu("切换暂停状态")]
    public void ChangePause()
    {
        // This flag is shared with the cutscene handlers, so a blocking cutscene finishing also
        // clears a manual pause.
        _isPause = !_isPause;

        if (_isPause)
        {
            if (_carObj != null)
            {
                _carObj.SetActive(false);
            }
        }
        else
        {
            if (_carObj != null && _currentState != ActionState.Hide)
            {
                _carObj.SetActive(true);
            }
        }
    }
}
