/*
 * Moves the board camera and tracks which grid cells it shows. GridViewport turns a fractional
 * top-left offset into a centre and an integer cell window, then answers visibility queries
 * against every grid in the level. GridCamera is a MonoBehaviour singleton that moves cameraHolder
 * in one of two ways. A traced Transform, when set, takes priority: the camera follows it each
 * frame, clamped to a centre range. Otherwise the camera runs a queue of CameraMoveController
 * runs. Each run follows a polyline of camera points with an accelerate–cruise–decelerate profile
 * and updates the grid's current camera target as it passes points. When a run finishes, the next
 * one starts after a configured wait, and the start, moving and complete events fire around all of
 * this.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class GridViewport
{
    private float _offsetX;
    private float _offsetY;
    private GridSize _totalSize = new GridSize(0, 0);
    private GridSize _size = new GridSize(0, 0);
    private float _centerX;
    private float _centerY;
    private GridPosition _start;
    private GridPosition _end;

    /// <summary>
    /// Total size covers every grid in the level: the largest maxRow and maxCol plus one, so that
    /// counts include row and column 0. Uses the current grid's camera counts for the initial
    /// offset.
    /// </summary>
    public GridViewport(GridSize size)
    {
        var grids = LevelController.Current.level.grids;
        for (var i = 0; i < grids.Count; ++i)
        {
            var rowSpan = grids[i].range.maxRow;
            _totalSize.rowSpan = rowSpan > _totalSize.rowSpan ? rowSpan : _totalSize.rowSpan;

            var colSpan = grids[i].range.maxCol;
            _totalSize.colSpan = colSpan > _totalSize.colSpan ? colSpan : _totalSize.colSpan;
        }
        ++_totalSize.rowSpan;
        ++_totalSize.colSpan;

        _size = size;
        SetOffset(0, 0);
    }


    /// <summary>
    /// Same total-size rule as above, but only for the given grid, with explicit camera counts
    /// because the level's current grid may not be set up yet.
    /// </summary>
    public GridViewport(GridModel grid, GridSize size, float offsetX, float offsetY, int cameraRowCount, int cameraColCount)
    {
        var rowSpan = grid.range.maxRow;
        _totalSize.rowSpan = rowSpan > _totalSize.rowSpan ? rowSpan : _totalSize.rowSpan;

        var colSpan = grid.range.maxCol;
        _totalSize.colSpan = colSpan > _totalSize.colSpan ? colSpan : _totalSize.colSpan;

        ++_totalSize.rowSpan;
        ++_totalSize.colSpan;

        _size = size;
        SetOffset(offsetX, offsetY, cameraRowCount, cameraColCount);
    }

    public GridSize totalSize => _totalSize;
    public GridSize size => _size;
    public float offsetX => _offsetX;
    public float offsetY => _offsetY;
    public float centerX => _centerX;
    public float centerY => _centerY;
    public GridPosition start => _start;
    public GridPosition end => _end;

    public void SetOffset(float offsetX, float offsetY)
    {
        SetOffset(offsetX, offsetY, LevelController.Current.level.currentGrid.cameraRowCount, LevelController.Current.level.currentGrid.cameraColCount);
    }

    /// <summary>
    /// Offsets are rounded to two decimals. The centre is the offset plus half the camera span
    /// minus half a cell: with cameraColCount 9 and offsetX 2, centerX = 2 + 4.5 − 0.5 = 6.
    /// </summary>
    private void SetOffset(float offsetX, float offsetY, int cameraRowCount, int cameraColCount)
    {
        _offsetX = Mathf.RoundToInt(offsetX * 100) / 100f;
        _offsetY = Mathf.RoundToInt(offsetY * 100) / 100f;
        _centerX = _offsetX + cameraColCount * 0.5f - 0.5f;
        _centerY = _offsetY + cameraRowCount * 0.5f - 0.5f;

        //保证视口滚动对齐网格
        _start.row = Mathf.FloorToInt(_offsetY);
        _start.col = Mathf.FloorToInt(_offsetX);
        // End is exclusive and uses the ceiling, so a fractional offset includes the partly shown
        // row. Example: offsetY 1.3 with rowSpan 9 gives rows 1 to 10.
        _end.row = Mathf.CeilToInt(_offsetY) + _size.rowSpan;
        _end.col = Mathf.CeilToInt(_offsetX) + _size.colSpan;
    }

    /// <summary>
    /// Checking the two opposite corners is enough because the range is an axis-aligned rectangle.
    /// </summary>
    public bool IsIn(GridRange range)
    {
        if (IsIn(range.minRow, range.minCol) && IsIn(range.maxRow, range.maxCol))
        {
            return true;
        }
        return false;
    }
    
    public bool IsIn(int row, int col)
    {
        return row >= _start.row && row < _end.row && col >= _start.col && col < _end.col;
    }

    /// <summary>
    /// Tests the neighbour cell one step along dir; the components are truncated to int.
    /// </summary>
    public bool IsIn(int row, int col, Vector2 dir)
    {
        return IsIn((int)dir.y + row, (int)dir.x + col);
    }

    /// <summary>
    /// True only for a cell inside the window where at least one grid has a cell there that is not
    /// a shaft.
    /// </summary>
    public bool IsCellValid(int row, int col)
    {
        if (IsIn(row, col))
        {
            var grids = LevelController.Current.level.grids;
            for (var i = 0; i < grids.Count; ++i)
            {
                var cell = grids[i].GetCellAt(row, col);
                if (cell != null && !cell.isShaft)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// dir方向的边缘是否可见
    /// </summary>
    public bool IsVisableAt(int row, int col, Vector2 dir)
    {
        // Both the cell and its neighbour along dir must be in the window before any grid is asked
        // about edge visibility.
        if (IsIn(row, col) && IsIn(row, col, dir))
        {
            var grids = LevelController.Current.level.grids;
            for (var i = 0; i < grids.Count; ++i)
            {
                if (grids[i].IsVisibleAt(row, col, dir))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Checks only the four diagonal directions.
    /// </summary>
    public bool HasVisableAngle(int row, int col)
    {
        var legalDirs = new[]
            { DirectionUtil.dirToV2(Direction.RightUp), DirectionUtil.dirToV2(Direction.LeftUp), DirectionUtil.dirToV2(Direction.RightDown), DirectionUtil.dirToV2(Direction.LeftDown) };
        for (var i = 0; i < legalDirs.Length; ++i)
        {
            if (IsVisableAt(row, col, legalDirs[i]))
            {
                return true;
            }
        }
        return false;
    }
}

public class GridCamera : MonoBehaviour
{
    #region move controller

    public class CameraMoveController
    {
        /// <summary>
        /// A path vertex: pos is the board-scaled position, direction is the unit vector toward the
        /// next vertex (zero on the last), and beginLength is the path distance from the start to
        /// this vertex.
        /// </summary>
        public struct Node
        {
            public GridCameraPointConfig pointConfig;
            public Vector3 pos;
            public Vector3 direction;
            public float beginLength;

            public Node(GridCameraPointConfig pointConfig, Vector3 direction, float beginLength)
            {
                this.pointConfig = pointConfig;
                pos = pointConfig.posScaledWithBoard;
                this.direction = direction;
                this.beginLength = beginLength;
            }
        }

        /// <summary>
        /// The normal order is NotStarted → HeadWaiting → Moving → TailWaing → Over. Init can set
        /// Over directly for paths with fewer than two points, and ImmediatelyOver can do so at any
        /// time.
        /// </summary>
        public enum State
        {
            NotStarted,
            HeadWaiting,
            Moving,
            TailWaing,
            Over
        }

        public State state;
        public float headWaitTime;
        public float tailWaitTime;

        /// <summary>
        /// When set, Start jumps straight to Over, so UpdatePos keeps returning the position Init
        /// stored.
        /// </summary>
        public readonly bool immediatelyOver;

        private float a = 12; //匀变速加速度
        private float maxSpeed = 10; //含匀变速的最大速度
        private float justEaseMaxLength = 8; //匀加速（减速）路程的上限
        private float length; //总长
        private float curLength; //当前长度
        
        private bool justEase; //是否是只有匀加速阶段
        private float easeTime; //匀变速（加速或减速）时间
        private float passTime; //已经过时间
        private float totalTime; //总时间

        private Vector3 _curPos;

        private LinkedListNode<Node> curNode;
        private LinkedList<Node> nodes = new LinkedList<Node>();

        public System.Action overCallBack;

        public CameraMoveController(bool immediatelyOver = false)
        {
            this.immediatelyOver = immediatelyOver;
            // Replaces the initial 8 with maxSpeed² / a = 100 / 12 ≈ 8.33. This is the distance
            // needed to accelerate to maxSpeed and brake back to rest, each half being v² / 2a.
            justEaseMaxLength = maxSpeed * maxSpeed / a;
        }

        public GridCameraPointConfig GetEndPoint()
        {
            return nodes.Last.Value.pointConfig;
        }

        /// <summary>
        /// Rebuilds the path and timing from scratch, so a controller can be reused. Zero points
        /// ends at once; one point only records that position and ends, which gives an instant
        /// jump.
        /// </summary>
        public void Init(List<GridCameraPointConfig> poss)
        {
            length = 0;
            nodes = new LinkedList<Node>();
            
            curLength = 0;

            justEase = false;
            easeTime = 0;
            passTime = 0;
            totalTime = 0;

            _curPos = Vector3.zero;

            if (poss.Count == 0)
            {
                state = State.Over;
                return;
            }
            if (poss.Count == 1)
            {
                nodes.AddLast(new Node(poss[0], Vector3.zero, 0));
                curNode = nodes.First;
                _curPos = curNode.Value.pos;
                state = State.Over;
                return;
            }
            if (poss.Count == 2)
            {
                // The two-point case stores the end vertex with beginLength equal to the segment
                // length, matching what the general branch produces.
                nodes.AddLast(new Node(poss[0], (poss[1].posScaledWithBoard - poss[0].posScaledWithBoard).normalized, length));
                nodes.AddLast(new Node(poss[1], Vector3.zero, (poss[1].posScaledWithBoard - poss[0].posScaledWithBoard).magnitude));
                length += (poss[1].posScaledWithBoard - poss[0].posScaledWithBoard).magnitude;
            }
            else
            {
                nodes.AddLast(new Node(poss[0], (poss[1].posScaledWithBoard - poss[0].posScaledWithBoard).normalized, length));
                length += (poss[1].posScaledWithBoard - poss[0].posScaledWithBoard).magnitude;
                for (var i = 1; i < poss.Count - 1; i++)
                {
                    var dir = poss[i + 1].posScaledWithBoard - poss[i].posScaledWithBoard;
                    nodes.AddLast(new Node(poss[i], dir.normalized, length));
                    length += dir.magnitude;
                }
                nodes.AddLast(new Node(poss[poss.Count - 1], Vector3.zero, length));
            }
            curNode = nodes.First;
            _curPos = curNode.Value.pos;
            justEase = length <= justEaseMaxLength;
            // Short paths use a triangle profile: each half covers length / 2 = ½·a·t², so t =
            // √(length / a). Example: length 3 gives t = 0.5 s and a 1 s total.
            if (justEase)
            {
                easeTime = Mathf.Sqrt(length / a) * 2;
                totalTime = easeTime;
            }
            else
            {
                // Long paths use a trapezoid profile: the accelerate and brake phases take
                // maxSpeed / a each (≈ 0.83 s, 1.67 s together), and the rest is cruising.
                // Example: length 18.33 adds 10 / 10 = 1 s, for ≈ 2.67 s in all.
                easeTime = justEaseMaxLength * 2 / maxSpeed;
                totalTime = easeTime + (length - justEaseMaxLength) / maxSpeed;
            }

            state = State.NotStarted;
        }

        public void Init(params GridCameraPointConfig[] poss)
        {
            Init(new List<GridCameraPointConfig>(poss));
        }

        public void ImmediatelyOver()
        {
            state = State.Over;
        }

        /// <summary>
        /// Controllers are started only by GridCamera, when they reach the head of its queue.
        /// headWaitTime is left as the caller set it.
        /// </summary>
        public void Start()
        {
            state = State.HeadWaiting;
            if (immediatelyOver)
            {
                ImmediatelyOver();
            }
        }

        public bool IsOver()
        {
            return state == State.Over;
        }

        public void OverNotification()
        {
            if (overCallBack != null)
            {
                overCallBack();
            }
        }

        #region private part

        /// <summary>
        /// Maps elapsed time to distance along the path: the braking phase mirrors the accelerating
        /// one measured from the end. The cruise phase starts at half the ease distance and grows
        /// at maxSpeed.
        /// </summary>
        private void UpdateMoving(float deltaTime)
        {
            passTime += deltaTime;
            if (justEase)
            {
                if (passTime * 2 < totalTime)
                {
                    curLength = 0.5f * a * passTime * passTime;
                }
                else
                {
                    curLength = length - 0.5f * a * (totalTime - passTime) * (totalTime - passTime);
                }
            }
            else
            {
                if (passTime < easeTime * 0.5f)
                {
                    curLength = 0.5f * a * passTime * passTime;
                }
                else if (passTime >= totalTime - easeTime * 0.5)
                {
                    curLength = length - (totalTime - passTime) * (totalTime - passTime) * a * 0.5f;
                }
                else
                {
                    curLength = justEaseMaxLength * 0.5f + (passTime - easeTime * 0.5f) * maxSpeed;
                }
            }
            // The current node must be advanced before interpolating, because the offset below is
            // measured from that node's beginLength.
            RefreshCurNode(curLength);
            if (passTime >= totalTime)
            {
                // At or past the total time the position snaps to the last vertex, so rounding
                // never leaves the camera short of the target.
                _curPos = nodes.Last.Value.pos;
                state = State.TailWaing;
            }
            else
            {
                _curPos = curNode.Value.pos + curNode.Value.direction * (curLength - curNode.Value.beginLength);
            }
        }

        #endregion

        /// <summary>
        /// Advances the state machine by deltaTime and returns the current camera position; in
        /// NotStarted and Over it returns the stored position unchanged.
        /// </summary>
        public Vector3 UpdatePos(float deltaTime)
        {
            switch (state)
            {
                case State.HeadWaiting:
                    headWaitTime -= deltaTime;
                    if (headWaitTime <= 0)
                    {
                        state = State.Moving;
                    }
                    break;
                case State.TailWaing:
                    tailWaitTime -= deltaTime;
                    if (headWaitTime <= 0)
                    {
                        state = State.Over;
                    }
                    break;
                case State.Moving:
                    UpdateMoving(deltaTime);
                    break;
            }
            return _curPos;
        }

        /// <summary>
        /// Moves forward past every vertex whose beginLength has been reached, recursing so that
        /// one large step can cross several short segments. Each crossing refreshes the camera id.
        /// </summary>
        private void RefreshCurNode(float curLength)
        {
            if (curNode.Next == null)
            {
                return;
            }
            if (curLength >= curNode.Next.Value.beginLength)
            {
                curNode = curNode.Next;
                RefreshCurCameraId();
                RefreshCurNode(curLength);
            }
        }

        /// <summary>
        /// Points the grid's current camera target at the vertex being headed toward; this is
        /// skipped on the last vertex and when the current vertex's id is not positive.
        /// </summary>
        public void RefreshCurCameraId()
        {
            if (curNode.Next != null)
            {
                if (curNode.Value.pointConfig.predefinedId > 0)
                {
                    LevelController.Current.level.currentGrid.cameraInfo.curCameraTarget = curNode.Next.Value.pointConfig.predefinedId;
                }
            }
        }
    }

    #endregion

    #region Members

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so only the most recently awakened instance is
    /// reachable through current.
    /// </summary>
    private static GridCamera s_current;

    public static GridCamera current => s_current;

    public Transform cameraHolder;

    //当前或者目标点位置
    private Vector2 curOrTargetCameraPos;

    #endregion

    #region events

    public event MoveHandler MoveStartEvent;

    public event MoveHandler MovingEvent;

    public event MoveHandler MoveCompleteEvent;
    public event MoveHandler MoveCompleteEventLevelBegin;

    private void Awake()
    {
        s_current = this;
    }

    #endregion

    #region screenshot

    /// <summary>
    /// The first call stacks every camera target id. Each call then pops one id and jumps to it
    /// without animation, so ids come back in reverse key order. It returns 0 once the stack is
    /// empty.
    /// </summary>
    public int UpdateForScreenShot()
    {
        if (cameraIds is null)
        {
            cameraIds = new Stack<int>();
            var ids = LevelController.Current.level.currentGrid.cameraTargets.Keys;
            foreach (var id in ids)
            {
                cameraIds.Push(id);
            }
        }
        //已经完成
        if (cameraIds.Count == 0)
        {
            return 0;
        }
        var curId = cameraIds.Pop();
        LookAt(curId, true);
        return curId;
    }

    #endregion

    #region state

    public bool isMoving => _isMoving;
    private bool _isMoving;

    public GridViewport viewport => _viewport;
    private GridViewport _viewport;

    public bool isLevelBeginSequenceOver => _isLevelBeginSequenceOver;
    private bool _isLevelBeginSequenceOver;

    #endregion

    #region Init

    /// <summary>
    /// Must run before any look-at or trace call, because it creates the viewport and the trace
    /// clamp range. The offset inverts SetOffset's centre formula, which puts the first level-begin
    /// point (sign removed) at the viewport centre.
    /// </summary>
    public void Init(GridModel grid, float scale)
    {
        LevelUIAdapter.Instance.InitCameraPos();

        this.scale = scale;

        var levelBeginEffectPointConfig = grid.cameraTargets[Mathf.Abs(grid.cameraInfo.cameraSequenceLevelBegin[0])];
        var viewportPos = levelBeginEffectPointConfig.pos;
        var offsetX = viewportPos.x / LevelController.Current.boardScale - grid.cameraColCount * 0.5f + 0.5f;
        var offsetY = viewportPos.y / LevelController.Current.boardScale - grid.cameraRowCount * 0.5f + 0.5f;
        _viewport = new GridViewport(grid, new GridSize(grid.cameraRowCount, grid.cameraColCount), offsetX, offsetY,
            grid.cameraRowCount, grid.cameraColCount);

        InitCameraCenterLimitRange();
    }

    private float scale = 1f;

    #endregion

    #region look into specific camare-position

    /// <summary>
    /// The move starts from wherever the queue will end, or from the grid's current target if the
    /// queue is empty. The start event fires only when the queue was empty, and the new move is
    /// queued behind any running ones.
    /// </summary>
    public void LookAt(int cameraTarget, bool immediately)
    {
        var from = GetCameraEndPoint();

        var grid = LevelController.Current.level.currentGrid;
        var target = grid.cameraTargets[cameraTarget];

        if (moveCtls.Count == 0)
        {
            CallMoveStartEvent();
        }
        var moveCtl = new CameraMoveController(immediately);
        if (immediately)
        {
            // A single-point Init plus immediatelyOver makes the camera snap to the target on the
            // next Update.
            moveCtl.Init(target);
        }
        else
        {
            moveCtl.Init(from, target);
        }

        moveCtls.AddLast(moveCtl);
        StartSequenceIfNotStarted();
    }

    public void LookAtGridInitPoint(GridModel grid)
    {
        LookAt(Mathf.Abs(grid.cameraInfo.cameraSequenceLevelBegin[0]), true);
    }

    //除第一个之外的走向
    public void LookAtSequenceExceptFirst(int[] targetIds)
    {
        // Entry 0 is skipped, so it is assumed the camera already stands there, for example after
        // LookAtGridInitPoint. With zero or one entries nothing is queued and the level-begin flag
        // is never set.
        if (targetIds is null || targetIds.Length <= 1)
        {
            return;
        }
        var targets = new GridCameraPointConfig[targetIds.Length - 1];
        for (var i = 1; i < targetIds.Length; i++)
        {
            var cameraTarget = targetIds[i];
            targets[i - 1] = LevelController.Current.level.currentGrid.cameraTargets[Mathf.Abs(cameraTarget)];
            // The keyPointStop mark is written onto the shared point configs, so it also affects
            // later LookAtSequence calls that use the same points.
            targets[i - 1].keyPointStop = cameraTarget < 0;
        }
        LookAtSequence(targets);

        // Only the last segment's completion marks the level-begin sequence as over and raises its
        // event.
        moveCtls.Last.Value.overCallBack = () =>
        {
            _isLevelBeginSequenceOver = true;
            CallMoveOverLevelBeginEvent();
        };
    }

    /// <summary>
    /// Shrinks the current grid's range by 4 cells on each side. A dimension too small for that
    /// collapses to a single value, (span − 1) / 2 truncated. Example: rows 0..6 give min 4 and max
    /// 2, which collapses to 3.
    /// </summary>
    private void InitCameraCenterLimitRange()
    {
        var grid = LevelController.Current.currGridView.model;

        var range = grid.range;
        var halfColSpan = (range.colSpan - 1) / 2f;
        var halfRowSpan = (range.rowSpan - 1) / 2f;
        var minRow = range.minRow + 4;
        var maxRow = range.maxRow - 4;
        var minCol = range.minCol + 4;
        var maxCol = range.maxCol - 4;

        if (maxRow < minRow)
        {
            maxRow = (int)halfRowSpan;
            minRow = (int)halfRowSpan;
        }
        if (maxCol < minCol)
        {
            maxCol = (int)halfColSpan;
            minCol = (int)halfColSpan;
        }

        cameraCenterLimitRange = new GridRange(minRow, minCol, maxRow - minRow + 1, maxCol - minCol + 1);
    }

    #endregion

    /// <summary>
    /// Replacing a traced transform first finishes the old trace, which fires the complete event,
    /// before the start event for the new one.
    /// </summary>
    public void SetTracedTran(Transform trans)
    {
        if (tracedTrans != null)
        {
            ClearTracedTrans();
        }
        tracedTrans = trans;

        CallMoveStartEvent();
    }

    private Stack<int> cameraIds;

    #region Trace

    private Transform tracedTrans;

    /// <summary>
    /// Applies one last follow step so the camera ends at the traced position, then fires the
    /// complete event.
    /// </summary>
    public void ClearTracedTrans()
    {
        if (tracedTrans == null)
        {
            return;
        }

        TraceUpdate();
        tracedTrans = null;

        CallMoveOverEvent();
    }

    private GridRange cameraCenterLimitRange;

    #region private part

    private void TraceUpdate()
    {
        if (tracedTrans != null)
        {
            if (!cameraHolder.transform.position.Equals(tracedTrans))
            {
                var pos = tracedTrans.localPosition;
                var x = pos.x;
                var y = pos.y;
                // The traced local position is treated as grid units: it is clamped to the centre
                // range and only then multiplied by scale into board space.
                x = Mathf.Clamp(x, cameraCenterLimitRange.minCol, cameraCenterLimitRange.maxCol);
                y = Mathf.Clamp(y, cameraCenterLimitRange.minRow, cameraCenterLimitRange.maxRow);
                UpdateCameraPosAndViewport(new Vector3(x * scale, y * scale, cameraHolder.transform.position.z));
                CallMovingEvent();
            }
        }
    }

    #endregion

    #endregion

    private void OnDestroy()
    {
        s_current = null;
    }

    #region private part

    /// <summary>
    /// Acts only on a head controller that has not started, so calls made while a move is running
    /// just queue. It also caches the run's end position for the IsCurrentOrTarget queries.
    /// </summary>
    private void StartSequenceIfNotStarted()
    {
        var first = moveCtls.First.Value;
        if (first != null && first.state == CameraMoveController.State.NotStarted)
        {
            first.Start();
            first.RefreshCurCameraId();

            var endPoint = first.GetEndPoint();
            curOrTargetCameraPos = new Vector2(endPoint.posScaledWithBoard.x, endPoint.posScaledWithBoard.y);
        }
    }

    /// <summary>
    /// Compares against the end of the running move, not the live camera position.
    /// </summary>
    public bool IsCurrentOrTargetPosScaled(Vector2 pos)
    {
        return curOrTargetCameraPos.Equals(pos);
    }

    public bool InCurrentOrTargetPosNotScaled(Vector2 pos)
    {
        return IsCurrentOrTargetPosScaled(pos * scale);
    }

    private void Update()
    {
        // Tracing takes priority: queued moves stay paused while a transform is traced.
        if (tracedTrans != null)
        {
            TraceUpdate();
            return;
        }

        if (moveCtls.Count == 0)
        {
            return;
        }
        var first = moveCtls.First.Value;

        //调试用的变化
        var speedScale = 1f;

        // speedScale stays 1 here; the queued move's returned position drives the camera and the
        // viewport.
        UpdateCameraPosAndViewport(first.UpdatePos(Time.deltaTime * speedScale));
        if (first.IsOver())
        {
            //从队列中移除
            if (moveCtls.Count == 0)
            {
                MTDebug.LogError("this should not happend!!");
            }
            else if (moveCtls.Count == 1)
            {
                // The last run is finishing, so the queue empties and the complete event fires
                // once for the whole chain.
                moveCtls.Clear();
                CallMoveOverEvent();
            }
            else
            {
                // The next run starts only after the configured head wait, and it updates the
                // camera id and the cached target right away.
                moveCtls.RemoveFirst();
                var moveCtl = moveCtls.First.Value;
                moveCtl.headWaitTime = CommonConfig.cameraWaitTime;
                moveCtl.Start();
                moveCtl.RefreshCurCameraId();

                var endPoint = moveCtl.GetEndPoint();
                curOrTargetCameraPos = new Vector2(endPoint.posScaledWithBoard.x, endPoint.posScaledWithBoard.y);
            }
            // The finished run's callback fires after the queue has advanced, so code in the
            // callback sees the next run already started.
            first.OverNotification();
        }
        else
        {
            CallMovingEvent();
        }
    }

    #region 默认视角走向方式：序列

    private LinkedList<CameraMoveController> moveCtls = new LinkedList<CameraMoveController>();

    #endregion

    /// <summary>
    /// The z passed in is discarded. The viewport offset is the inverse of its centre formula,
    /// computed from the unscaled position.
    /// </summary>
    private void UpdateCameraPosAndViewport(Vector3 newPos)
    {
        cameraHolder.position = new Vector3(newPos.x, newPos.y, 0);
        _viewport.SetOffset(newPos.x / scale - LevelController.Current.level.currentGrid.cameraColCount * 0.5f + 0.5f,
            newPos.y / scale - LevelController.Current.level.currentGrid.cameraRowCount * 0.5f + 0.5f);
    }

    private Vector3 GetPositionFromVector2(Vector2 pos)
    {
        return new Vector3(pos.x, pos.y, cameraHolder.position.z);
    }

    /// <summary>
    /// Chains moves: a new path begins at the end of the last queued controller, not at the
    /// camera's live position.
    /// </summary>
    private GridCameraPointConfig GetCameraEndPoint()
    {
        if (moveCtls.Count > 0)
        {
            return moveCtls.Last.Value.GetEndPoint();
        }
        var cameraTarget = LevelController.Current.level.currentGrid.cameraInfo.curCameraTarget;
        return LevelController.Current.level.currentGrid.cameraTargets[cameraTarget];
    }

    #endregion

    #region look into specific camare-position

    /// <summary>
    /// Splits the path into one controller per key stop. Each new segment begins at the previous
    /// one's end, because GetCameraEndPoint then returns the controller just added. Example: [A,
    /// B*, C] with B a key stop queues (current, A, B) and (B, C).
    /// </summary>
    public void LookAtSequence(GridCameraPointConfig[] positions)
    {
        if (moveCtls.Count == 0)
        {
            CallMoveStartEvent();
        }
        var nodes = new List<GridCameraPointConfig>();
        nodes.Add(GetCameraEndPoint());
        for (var i = 0; i < positions.Length; i++)
        {
            nodes.Add(positions[i]);
            if (positions[i].keyPointStop || i == positions.Length - 1)
            {
                var newMoveCtl = new CameraMoveController(false);
                newMoveCtl.Init(nodes.ToArray());
                moveCtls.AddLast(newMoveCtl);
                nodes.Clear();
                nodes.Add(GetCameraEndPoint());
            }
        }
        StartSequenceIfNotStarted();
    }

    #endregion

    #region notify

    public delegate void MoveHandler(Vector3 position);

    private void CallMoveStartEvent()
    {
        _isMoving = true;
        if (MoveStartEvent != null)
        {
            MoveStartEvent(cameraHolder.position);
        }
    }

    private void CallMovingEvent()
    {
        if (MovingEvent != null)
        {
            MovingEvent(cameraHolder.position);
        }
    }

    private void CallMoveOverEvent()
    {
        _isMoving = false;
        if (MoveCompleteEvent != null)
        {
            MoveCompleteEvent(cameraHolder.position);
        }
    }

    private void CallMoveOverLevelBeginEvent()
    {
        if (MoveCompleteEventLevelBegin != null)
        {
            MoveCompleteEventLevelBegin(cameraHolder.position);
        }
    }

    #endregion
}
