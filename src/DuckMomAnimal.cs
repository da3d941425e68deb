/*
 * Moves a duck along waypoint paths built from child transforms, shows the Spine clip facing one
 * of four diagonal directions, plays a feedback clip and a sound when tapped, and runs from a
 * Player-tagged collider. Update drives a small state machine: each timed state counts _lastTime
 * down, then RandomNextAction picks Walk or Still, advances or switches the target waypoint and
 * calls SetState, which starts the clip and sets the next countdown. Taps and trigger entries
 * break into this cycle with ClickFeedBack and Run. Init must place the duck before Update moves
 * it, and any environment status other than Normal hides and freezes it.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using QuabeRex.Actions;

public class DuckMomAnimal : MapSortingOrderItem
{
    /// <summary>
    /// The values matter. RandomNextAction draws an int between Walk (3) and Still (5) through
    /// GetHashCode, which for an int-based enum is the underlying value, so Walk, Run and Still
    /// must stay consecutive at the end.
    /// </summary>
    public enum DuckState
    {
        Hide = 0x1,
        ClickFeedBack = 0x2,
        Walk = 0x3,
        Run = 0x4,
        Still = 0x5
    }

    #region Reference property
    public GameObject duckObj;
    /// <summary>
    /// duck碰撞盒子
    /// </summary>
    public GameObject duckCollider;
    /// <summary>
    /// 向左上动画
    /// </summary>
    public SkeletonAnimation duckLeftUp;
    /// <summary>
    /// 向右上动画
    /// </summary>
    public SkeletonAnimation duckRightUp;
    /// <summary>
    /// 向右下动画
    /// </summary>
    public SkeletonAnimation duckRight;
    /// <summary>
    /// 向左下动画
    /// </summary>
    public SkeletonAnimation duckLeft;
    /// <summary>
    /// 当前动画
    /// </summary>
    private SkeletonAnimation CurrentAnim
    {
        get { return _currentAnim; }
        // Shows only the clip object equal to value and hides the other three. For example,
        // assigning duckRight activates its GameObject and deactivates those of duckLeft,
        // duckLeftUp and duckRightUp.
        set
        {
            duckLeft.gameObject.SetActive(duckLeft == value);
            duckLeftUp.gameObject.SetActive(duckLeftUp == value);
            duckRight.gameObject.SetActive(duckRight == value);
            duckRightUp.gameObject.SetActive(duckRightUp == value);
            _currentAnim = value;
        }
    }

    /// <summary>
    /// Flat list of every waypoint child, filled by AutoFindDuckPoints and read only by the editor
    /// check CheckDuckPointVaild; movement at runtime reads _duckPaths instead.
    /// </summary>
    public Transform[] _duckPoints;

    /// <summary>
    /// 可行走路径
    /// </summary>
    public DuckPath[] _duckPaths;
    /// <summary>
    /// Wrapped in a serializable struct so the inspector can show an array of waypoint arrays;
    /// AutoFindDuckPaths fills it from children named by path and point index.
    /// </summary>
    [System.Serializable]
    public struct DuckPath
    {
        public Transform[] path;
    }

    /// <summary>
    /// 当前所在的路径的下标
    /// </summary>
    private int _currentPathIndex;
    private SkeletonAnimation _currentAnim;

    #endregion
    #region Anim

    /// <summary>
    /// 点击反馈动画名
    /// </summary>
    private const string _feedBackAnim = "dianji";
    /// <summary>
    /// 站立动画名
    /// </summary>
    private const string _stillAnim = "moren";
    /// <summary>
    /// 正常行走动画名
    /// </summary>
    private const string _walkAnim = "zou";
    /// <summary>
    /// 点击触发跑动画名
    /// </summary>
    private const string _runAnim = "xiaopao";
    #endregion

    /// <summary>
    /// 切换路径的概率
    /// </summary>
    private float _changePathRate = 0.2f;
    /// <summary>
    /// 发现其他路径点的半径
    /// </summary>
    public float _foundRadius = 2f;
    /// <summary>
    /// Speeds in world units per second. SetState divides the distance to the target by these to
    /// get the travel time, and Update steps by speed times deltaTime along _moveDir.
    /// </summary>
    private float _speed = 1f;
    private float _runSpeed = 2f;
    /// <summary>
    /// 动画过段显示FeedBack的时长
    /// </summary>
    private float _clickFeedBackAnimTime = 2f;
    /// <summary>
    /// 动画过段显示Still的时长
    /// </summary>
    private float _stillAnimTime = 6.3f;
    /// <summary>
    /// Index of the waypoint being walked to, or last reached, within
    /// _duckPaths[_currentPathIndex].path.
    /// </summary>
    private int _nextPosIndex;
    /// <summary>
    /// Unit direction of travel in Walk and Run. OnTriggerEnter also uses it as scratch space while
    /// comparing candidates, then resets it before running.
    /// </summary>
    private Vector3 _moveDir;
    ///<summary>
    /// 当前点剩余时间
    /// </summary>
    private float _lastTime;

    /// <summary>
    /// Hide has no case in Update, so nothing moves until InitDuckMom calls RandomNextAction.
    /// </summary>
    private DuckState _currentState = DuckState.Hide;
    /// <summary>
    /// While true, Update returns at once, so all countdowns and movement stop where they are.
    /// </summary>
    private bool _isPause;

    /// <summary>
    /// Skips all setup when no map is loaded. Handlers are registered before Init, and the current
    /// status is applied last, so a duck created while the status is not Normal starts hidden.
    /// </summary>
    void Start()
    {
        if (MapManager.Current == null)
        {
            return;
        }
        QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        // A finished map change puts the duck back at the first point of path 0.
        QuabeRex.EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);

        Init();
        OnHopEnvStatusChange(HopEnvController.Current.Status);
    }

    private void OnMapChange()
    {
        InitDuckMom();
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        QuabeRex.EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
    }

    /// <summary>
    /// Hooks the tap handler on duckCollider, then places the duck through InitDuckMom.
    /// </summary>
    public void Init()
    {
        if (MapManager.Current == null)
        {
            return;
        }
        EventTriggerListener listener = EventTriggerListener.Get(duckCollider);
        listener.onDown += OnPointerDown;
        InitDuckMom();
    }

    void InitDuckMom()
    {
        // Shows the left-up clip first so CurrentAnim is set before its skeleton data is read
        // below.
        CurrentAnim = duckLeftUp;
        // Reads the real clip lengths from the Spine skeleton data, replacing the field defaults,
        // so feedback and idle each last one full play of their clips.
        _clickFeedBackAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_feedBackAnim).Duration;
        _stillAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_stillAnim).Duration;
        this._currentPathIndex = 0;
        _nextPosIndex = 0;
        // Starts at the first point of the first path; an empty _duckPaths, or a path 0 without
        // points, throws here.
        duckObj.transform.position = _duckPaths[_currentPathIndex].path[_nextPosIndex].position;
        // On the first call _currentState is still Hide, so the first draw is never rerolled.
        RandomNextAction();
    }

    private void OnHopEnvStatusChange(HopEnvStatus status)
    {
        // Any status other than Normal hides duckObj and freezes the duck's timers.
        SetPause(status != HopEnvStatus.Normal);
    }
    /// <summary>
    /// 设置暂停
    /// </summary>
    /// <param name="pause"></param>
    void SetPause(bool pause)
    {
        _isPause = pause;
        duckObj.SetActive(!_isPause);
    }
    /// <summary>
    /// 修改Duck状态
    /// </summary>
    /// <param name="state"></param>
    void SetState(DuckState state)
    {
        // Re-entering the same state, other than Run, does not restart the clip or the timer, so
        // tapping during feedback does not extend it.
        if (state == _currentState && state != DuckState.Run)
        {
            return;
        }
        _currentState = state;
        switch (_currentState)
        {
            // Leaves _moveDir and the position alone, and Update's ClickFeedBack case only counts
            // down, so the duck stands still while this clip plays.
            case DuckState.ClickFeedBack:
                CurrentAnim.AnimationState.SetAnimation(0, _feedBackAnim, true);
                _lastTime = _clickFeedBackAnimTime;
				SoundManager.Instance.PlaySoundBundle("Assets/Art/AbResources/Activity/DailyEventFindingDucks/Mamma_Duck_Quack_Ver_1.wav", 0, 1, false);
                break;
            case DuckState.Still:
                CurrentAnim.AnimationState.SetAnimation(0, _stillAnim, true);
                _lastTime = _stillAnimTime;
                break;
            case DuckState.Walk:
                CurrentAnim.AnimationState.SetAnimation(0, _walkAnim, true);
                // Travel time is distance over speed. For example, a target 3 units away takes 3
                // seconds at _speed 1, after which Update snaps to the waypoint.
                _lastTime = (_duckPaths[_currentPathIndex].path[_nextPosIndex].position - duckObj.transform.position).magnitude / _speed;
                break;
            case DuckState.Run:
                CurrentAnim.AnimationState.SetAnimation(0, _runAnim, true);
                // The same 3 units take 1.5 seconds at _runSpeed 2. Run may re-enter itself, so a
                // second trigger recomputes this time for the new target.
                _lastTime = (_duckPaths[_currentPathIndex].path[_nextPosIndex].position - duckObj.transform.position).magnitude / _runSpeed;
                break;
            default:
                // Hide, and any other value, gets no clip and a zero timer.
                _lastTime = 0;
                break;
        }
    }

    void Update()
    {
        if (_isPause)
        {
            return;
        }
        if (MapManager.Current == null)
        {
            return;
        }
        // Hide has no case here, so a hidden-state duck stays idle until something calls SetState
        // or RandomNextAction.
        switch (_currentState)
        {
            case DuckState.ClickFeedBack:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0)
                {
                    RandomNextAction();
                }
                break;
            case DuckState.Walk:
                // Stepping by speed times deltaTime along a unit vector covers the distance
                // SetState measured in about _lastTime seconds.
                duckObj.transform.position += _speed * Time.deltaTime * _moveDir;
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0)
                {
                    // With an index past the end of the path, the snap and the next action are
                    // skipped for this frame.
                    if (_nextPosIndex >= _duckPaths[_currentPathIndex].path.Length)
                    {
                        return;
                    }
                    // Snapping to the waypoint removes the overshoot of the last frame's step, so
                    // the next leg starts exactly from the point.
                    duckObj.transform.position = _duckPaths[_currentPathIndex].path[_nextPosIndex].position;
                    RandomNextAction();
                }
                break;
            case DuckState.Run:
                // Same as Walk but at _runSpeed. On arrival the duck goes back to the random Walk
                // and Still cycle.
                duckObj.transform.position += _runSpeed * Time.deltaTime * _moveDir;
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0)
                {
                    if (_nextPosIndex >= _duckPaths[_currentPathIndex].path.Length)
                    {
                        return;
                    }
                    duckObj.transform.position = _duckPaths[_currentPathIndex].path[_nextPosIndex].position;
                    RandomNextAction();
                }
                break;
            case DuckState.Still:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0)
                {
                    RandomNextAction();
                }
                break;
        }
    }

    /// <summary>
    /// 随机下一动作
    /// </summary>
    void RandomNextAction()
    {
        // Draws a value in the range from Walk to Still and rerolls while it equals the current
        // state, so a duck that just walked does not walk again at once. Any draw other than Walk,
        // including Run, takes the Still branch.
        int actionType = MTRandom.GetRandomInt(DuckState.Walk.GetHashCode(), DuckState.Still.GetHashCode());
        while (actionType == this._currentState.GetHashCode())
        {
            actionType = MTRandom.GetRandomInt(DuckState.Walk.GetHashCode(), DuckState.Still.GetHashCode());
        }
        if (actionType == DuckState.Walk.GetHashCode())
        {
            // Advances to the next waypoint and wraps to the first after the last, so each path is
            // walked as a loop. For example, with 4 points, index 3 goes to 0.
            if (_nextPosIndex == _duckPaths[_currentPathIndex].path.Length - 1)
            {
                _nextPosIndex = 0;
            }
            else
            {
                _nextPosIndex++;
            }
            float rate = MTRandom.GetRandomFloat(0, 1);
            // A draw at or below _changePathRate (0.2) tries to switch to another path.
            if (rate <= _changePathRate)
            {
                // Collects every point on the other paths that lies within _foundRadius of the
                // duck's current position, keeping path and point indices in parallel lists. The
                // chosen point becomes the walk target itself, so the duck steps over to that
                // path.
                List<int> pathsIndex = new List<int>();
                List<int> nextPosIndex = new List<int>();
                for (int i = 0; i < _duckPaths.Length; i++)
                {
                    if (i == this._currentPathIndex)
                    {
                        continue;
                    }
                    for (int j = 0; j < _duckPaths[i].path.Length; j++)
                    {
                        if ((duckObj.transform.position - _duckPaths[i].path[j].position).magnitude <= _foundRadius)
                        {
                            pathsIndex.Add(i);
                            nextPosIndex.Add(j);
                        }
                    }
                }
                // If no other path is close enough, the point already advanced to on the current
                // path is kept.
                if (pathsIndex.Count > 0)
                {
                    int newindex = MTRandom.GetRandomInt(0, pathsIndex.Count - 1);
                    this._currentPathIndex = pathsIndex[newindex];
                    _nextPosIndex = nextPosIndex[newindex];
                }
            }
            // Leaves the state unchanged when the index is beyond the path's points.
            if (_nextPosIndex >= _duckPaths[_currentPathIndex].path.Length)
            {
                return;
            }

            // Order matters: UpdateAnimDir picks the facing clip from this direction, and SetState
            // then starts the walk animation on that newly chosen clip.
            _moveDir = (_duckPaths[_currentPathIndex].path[_nextPosIndex].position - duckObj.transform.position).normalized;
            UpdateAnimDir();
            SetState(DuckState.Walk);
        }
        else
        {
            SetState(DuckState.Still);
        }
    }
    /// <summary>
    /// 根据移动方向 获取所用动画
    /// </summary>
    void UpdateAnimDir()
    {
        // Turns the direction by -45 degrees about the up axis so the four diagonals fall into x/z
        // quadrants. For example, moving along +x gives about (0.71, 0, 0.71), so duckRightUp;
        // moving along +z gives about (-0.71, 0, 0.71), so duckLeftUp. The y part plays no role in
        // the choice.
        Vector3 newRoundDir = RotateRound(_moveDir, Vector3.zero, Vector3.up, -45f);
        if (newRoundDir.x >= 0)
        {
            if (newRoundDir.z >= 0)//右上
            {
                CurrentAnim = duckRightUp;
            }
            else//右下
            {
                CurrentAnim = duckRight;
            }
        }
        else
        {
            if (newRoundDir.z >= 0)//左上
            {
                CurrentAnim = duckLeftUp;
            }
            else//左下
            {
                CurrentAnim = duckLeft;
            }
        }
    }

    /// <summary>
    /// 点中鸭子碰撞盒子
    /// </summary>
    private void OnPointerDown(GameObject go)
    {
        // Goes through SetState, whose same-state check keeps a second tap from restarting the
        // feedback. When the feedback ends, a new random action is chosen.
        SetState(DuckState.ClickFeedBack);
    }
    public void OnTriggerEnter(Collider other)
    {
        if (MapManager.Current == null)
        {
            return;
        }
        // Only colliders tagged Player make the duck run; any other trigger is ignored.
        if (other.tag.CompareTo("Player") == 0)
        {
            // Direction from the duck to the player. A candidate target counts only if its own
            // direction is more than 45 degrees away from this one.
            Vector3 obstacleDir = other.transform.position - duckObj.transform.position;
            // The current target is the first candidate. If it lies toward the player, maxDis
            // stays 0 and any valid candidate further than zero replaces it.
            this._moveDir = _duckPaths[_currentPathIndex].path[_nextPosIndex].position - duckObj.transform.position;
            float maxDis = 0;
            if (IsVaildDir(obstacleDir, _moveDir))
            {
                maxDis = _moveDir.magnitude;
            }
            //可前进方向2个，优先前进方向
            if (_nextPosIndex == 0) //是第一个点
            {
                // At index 0 the previous point wraps to the last point of the path, matching the
                // loop that RandomNextAction walks.
                this._moveDir = _duckPaths[_currentPathIndex].path[_duckPaths[_currentPathIndex].path.Length - 1].position - duckObj.transform.position;
                if (IsVaildDir(_moveDir, obstacleDir))
                {
                    if (_moveDir.magnitude > maxDis)
                    {
                        _nextPosIndex = _duckPaths[_currentPathIndex].path.Length - 1;
                        maxDis = _moveDir.magnitude;
                    }
                }
            }
            else
            {
                this._moveDir = _duckPaths[_currentPathIndex].path[_nextPosIndex - 1].position - duckObj.transform.position;
                if (IsVaildDir(_moveDir, obstacleDir))
                {
                    if (_moveDir.magnitude > maxDis)
                    {
                        _nextPosIndex = _nextPosIndex - 1;
                        maxDis = _moveDir.magnitude;
                    }
                }
            }
            // Points on other paths are candidates too, but only within _foundRadius. Across all
            // candidates the farthest valid one wins; if none is valid, the current target is kept
            // and the duck still runs to it.
            for (int i = 0; i < _duckPaths.Length; i++)
            {
                if (i == _currentPathIndex)
                {
                    continue;
                }
                for (int j = 0; j < _duckPaths[i].path.Length; j++)
                {
                    this._moveDir = _duckPaths[i].path[j].position - duckObj.transform.position;
                    if (IsVaildDir(_moveDir, obstacleDir))
                    {
                        if (_moveDir.magnitude > maxDis)
                        {
                            if (_moveDir.magnitude <= _foundRadius)
                            {
                                _currentPathIndex = i;
                                _nextPosIndex = j;
                                maxDis = _moveDir.magnitude;
                            }
                        }
                    }
                }
            }

            // Replaces the scratch vector with the unit direction to the winning point before the
            // clip is chosen and Run starts.
            _moveDir = (_duckPaths[_currentPathIndex].path[_nextPosIndex].position - duckObj.transform.position).normalized;

            UpdateAnimDir();
            SetState(DuckState.Run);
        }
    }

    /// <summary>
    /// 是不是有效的方向，即方向夹角大于45°
    /// </summary>
    /// <param name="obstacleDir">障碍物方向</param>
    /// <param name="moveDir">移动方向</param>
    /// <returns></returns>
    bool IsVaildDir(Vector3 obstacleDir, Vector3 moveDir)
    {
        // Vector3.Angle gives the same result for either argument order, so callers may pass the
        // two directions either way. The threshold 90 / 2 is integer division and gives 45
        // degrees.
        float angle = Vector3.Angle(moveDir.normalized, obstacleDir.normalized);
        return angle > 90 / 2;
    }

    #region 编辑器
    /// <summary> 
    /// 自动挂上DuckPoint点
    /// </summary>
    [ContextMenu("自动挂上DuckPoint")]
    public void AutoFindDuckPoints()
    {
        // Needs a child named DuckPoint; without it Find returns null and the next line throws.
        Transform point = transform.Find("DuckPoint");
        int count = point.childCount;
        // Replaces the array with the direct children of DuckPoint in sibling order, then rebuilds
        // the paths from the same children.
        _duckPoints = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            _duckPoints[i] = point.GetChild(i);
        }

        AutoFindDuckPaths();
    }

    /// <summary>
    /// Upper bounds on how many paths, and how many points per path, the name search tries.
    /// </summary>
    const int MaxPathCount = 10;
    const int MaxPointCount = 20;
    /// <summary>
    /// 自动补全DuckPath
    /// </summary>
    void AutoFindDuckPaths()
    {
        // Paths come from children named path_point. For example, children 0_0, 0_1, 0_2, 1_0 and
        // 1_1 give two paths of 3 and 2 points. The search stops at the first missing path_0, so
        // after a missing 1_0 a later 2_0 is ignored; tmpList[i] stays valid because the list
        // grows by one for each i reached.
        List<List<Transform>> tmpList = new List<List<Transform>>();
        Transform point = transform.Find("DuckPoint");
        for (int i = 0; i < MaxPathCount; i++)
        {
            Transform childFind = point.Find(i+"_0");
            if (childFind == null)
            {
                break;
            }
            tmpList.Add(new List<Transform>());
            tmpList[i].Add(childFind);

            // Points stop at the first missing index, so a path holds at most 20 points, in name
            // order.
            for (int j = 1; j < MaxPointCount; j++)
            {
                childFind = point.Find(i+"_"+j);
                if (childFind == null)
                {
                    break;
                }
                tmpList[i].Add(childFind);
            }
        }
        // Copies the lists into new arrays, replacing whatever paths were set before.
        _duckPaths = new DuckPath[tmpList.Count];
        for (int i = 0; i < tmpList.Count; i++)
        {
            _duckPaths[i].path = new Transform[tmpList[i].Count];
            for (int j = 0; j < tmpList[i].Count; j++)
            {
                _duckPaths[i].path[j] = tmpList[i][j];
            }
        }
    }


    /// <summary>
    /// 检查DuckPoint是否有效
    /// </summary>
    [ContextMenu("检查DuckPoint的有效性")]
    public void CheckDuckPointVaild()
    {
        CheckDuckPoints(_duckPoints);
    }
    void CheckDuckPoints(Transform[] points)
    {
        // Counts, for each point, how many other points lie within _foundRadius, and logs an error
        // when there is at most one, so every point needs two or more neighbours. Every pair is
        // compared, so the cost grows with the square of the point count.
        for (int i = 0; i < points.Length; i++)
        {
            int vaildCount = 0;
            for (int j = 0; j < points.Length; j++)
            {
                if (i == j)
                {
                    continue;
                }
                if ((points[i].position - points[j].position).magnitude <= _foundRadius)
                {
                    vaildCount++;
                }
            }
            if (vaildCount <= 1)
            {
                Debug.LogErrorFormat("index{0}， 点{1}周围仅有{2}个有效点", i, points[i].name, vaildCount);
            }
        }
    }
    #endregion

    /// <summary>
    /// 旋转
    /// </summary>
    /// <param name="position">旋转前的向量</param>
    /// <param name="center">旋转中心</param>
    /// <param name="axis">旋转轴</param>
    /// <param name="angle">旋转角度</param>
    /// <returns>旋转后的向量</returns>
    public static Vector3 RotateRound(Vector3 position, Vector3 center, Vector3 axis, float angle)
    {
        // Rotates the offset from center about axis, then adds center back. With center at zero,
        // as in UpdateAnimDir, this just turns a direction.
        Vector3 point = Quaternion.AngleAxis(angle, axis) * (position - center);//旋转后的向量
        Vector3 resultPoint = center + point;
        return resultPoint;
    }
    public override Vector3 CheckPositon()
    {
        // Reports this component's own transform position, while Update moves duckObj's transform.
        return transform.position; 
    }

    public override void SetOrder(int order)
    { 

    }
}
