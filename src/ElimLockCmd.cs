/*
 * Eliminates a lock element and animates the same-colour chain obstacles linked to it. Start
 * lowers the hp of each obstacle the chain controller reports as connected, and sets the animation
 * pacing from how many there are. Update then spreads outward from the lock one frontier at a
 * time. Crossing steps animate the links to unvisited chain neighbours and queue them; base steps
 * animate the chains on the current cells. When a crossing step finds no new cells, Done removes
 * the dead chain obstacles on cells flagged for breaking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;

/// <summary>
/// Holds the direction a chain animation travels into a cell, and whether it breaks rather than
/// shakes.
/// </summary>
public class ChainAnimInfo
{
    public Vector2 direction;
    public bool breakAnim;

    public ChainAnimInfo(Vector2 dir, bool playBreak)
    {
        direction = dir;
        breakAnim = playBreak;
    }
}

public class ElimLockCmd : ElimElementCmd
{
    private float _timeCount;
    private float _interval;
    /// <summary>
    /// Bounds of the connected-obstacle count used to interpolate the pacing.
    /// </summary>
    private const int breakMaxCell = 25;
    private const int breakMinCell = 2;
    private const float break1to2_min = 0.1f;
    private const float break2to1_min = 0.08f;
    /// <summary>
    /// The _max intervals apply at breakMaxCell and are shorter than the _min ones, so large chains
    /// animate faster.
    /// </summary>
    private const float break1to2_max = 0.02f;
    private const float break2to1_max = 0.01f;

    private float break1to2;
    private float break2to1;

    private ChainController _chainController;

    /// <summary>
    /// Lists the visited cells, each with whether its chain obstacle may be removed in Done.
    /// </summary>
    private Dictionary<CellModel, bool> _affectedCells;
    private List<KeyValuePair<CellModel, ChainAnimInfo>> _currentAffectedCells;
    private List<KeyValuePair<CellModel, ChainAnimInfo>> _nextAffectedCells;

    /// <summary>
    /// Stores the direction and break flag for the lock's direct chain neighbours. It is read when
    /// the seed cell, which has no incoming info, is crossed.
    /// </summary>
    private Dictionary<CellModel, ChainAnimInfo> _startAnimInfos;
    private Vector2[] _directions;
    private bool _isCrossing;
    private GridModel _grid;
    private int _batch;
    private ElementColor _elemColor;

    private List<ChainView> _affectedChainView;

    public ElimLockCmd(ElementModel element, int targetIndex)
        : base(element, targetIndex)
    {
        _chainController = LevelController.Current.currGridView.chainController;

        _affectedCells = new Dictionary<CellModel, bool>();
        _currentAffectedCells = new List<KeyValuePair<CellModel, ChainAnimInfo>>();
        _nextAffectedCells = new List<KeyValuePair<CellModel, ChainAnimInfo>>();

        _startAnimInfos = new Dictionary<CellModel, ChainAnimInfo>();
        _directions = Engine.SIDE_DIRECTIONS;
        _grid = LevelController.Current.level.currentGrid;

        _elemColor = element.color;
    }

    public override void Start()
    {
        base.Start();

        BreakObstacles();

        PrepareElim();
    }

    private void BreakObstacles()
    {
        HashSet<CellModel> obs = _chainController.GetConnectedObstacles(_element);
        foreach (CellModel each in obs)
        {
            each.obstacle.hp--;
        }

        // InverseLerp clamps to 0..1. For example, 13 obstacles give (13-2)/23 ≈ 0.478, so
        // break1to2 ≈ 0.1 - 0.08×0.478 ≈ 0.062 s. Two or fewer give 0.1/0.08 s, and 25 or more
        // give 0.02/0.01 s.
        float cellNumRate = Mathf.InverseLerp(breakMinCell, breakMaxCell, obs.Count);
        break1to2 = Mathf.Lerp(break1to2_min, break1to2_max, cellNumRate);
        break2to1 = Mathf.Lerp(break2to1_min, break2to1_max, cellNumRate);
    }

    private void PrepareElim()
    {
        // The lock's own cell seeds the walk with null info, which tells PlayAnimOnCrossingCell to
        // read neighbour info from _startAnimInfos.
        CellModel cmd = _grid.GetActiveCellAt(_element.row, _element.col);
        _affectedCells.Add(cmd, false);
        _currentAffectedCells.Add(new KeyValuePair<CellModel, ChainAnimInfo>(cmd, null));
        _isCrossing = true;

        _interval = break1to2;
        _timeCount = 0;
        _batch = 0;


        for (int i = 0; i < _directions.Length; i++)
        {
            Vector2 dir = _directions[i];
            CellModel next = _grid.GetCellAt(cmd.row + (int)dir.y, cmd.col + (int)dir.x);
            if (next != null && next.HasObstacle() && next.obstacle.type == ObstacleType.Chain && next.obstacle.color == _element.color)
            {
                // A chain already dead after BreakObstacles is flagged to break; the others only
                // shake.
                bool breakAnimAtStart = next.obstacle.isDead;
                _startAnimInfos.Add(next, new ChainAnimInfo(dir, breakAnimAtStart));
            }
        }

    }

    public override void Update(float deltaTime)
    {
        _timeCount += deltaTime;
        // Each tick handles one batch. Crossing ticks are spaced by break1to2 and base ticks by
        // break2to1.
        if (_timeCount > _interval)
        {
            _batch++;
            foreach (KeyValuePair<CellModel, ChainAnimInfo> each in _currentAffectedCells)
            {
                if (_isCrossing)
                {
                    PlayAnimOnCrossingCell(each.Key, each.Value);
                }
                else
                {
                    PlayAnimOnBaseCell(each.Key, each.Value);
                }
            }
            if (_isCrossing)
            {
                // The queued frontier becomes current. A cell already visited keeps the break flag
                // it was first given.
                if (_nextAffectedCells.Count > 0)
                {
                    _currentAffectedCells.Clear();
                    for (int i = 0; i < _nextAffectedCells.Count; i++)
                    {
                        _currentAffectedCells.Add(_nextAffectedCells[i]);
                        if (_affectedCells.ContainsKey(_nextAffectedCells[i].Key) == false)
                        {
                            _affectedCells.Add(_nextAffectedCells[i].Key, _nextAffectedCells[i].Value.breakAnim);
                        }
                    }
                    _nextAffectedCells.Clear();
                }
                else
                {
                    // Done is reached only after a crossing step that queued nothing, so at least
                    // one crossing step always runs.
                    Done();
                }
            }
            _isCrossing = !_isCrossing;
            _interval = _isCrossing ? break1to2 : break2to1;
            _timeCount = 0f;
            return;
        }
    }

    private void PlayAnimOnBaseCell(CellModel cell, ChainAnimInfo info)
    {
        ChainView view = _chainController.GetChainViewByPos(cell.pos, cell.pos);
        PlayChainAnimByObstacle(view, info.direction, info.breakAnim);
    }

    private void PlayAnimOnCrossingCell(CellModel cell, ChainAnimInfo info)
    {
        ChainAnimInfo anim = info;

        for (int i = 0; i < _directions.Length; i++)
        {
            Vector2 dir = _directions[i];
            CellModel next = _grid.GetCellAt(cell.row + (int)dir.y, cell.col + (int)dir.x);
            if (next != null
                && (_affectedCells.ContainsKey(next) == false))
            {
                if (next.HasObstacle()
                    && next.obstacle.type == ObstacleType.Chain
                    && next.obstacle.color == _element.color)
                {
                    if (info == null)
                    {
                        // Only the seed has null info. Every other cell passes its own incoming
                        // info to all its neighbours, so the break flag carries outward from the
                        // lock.
                        anim = _startAnimInfos[next];
                    }
                    ChainView targetView = _chainController.GetChainViewByPos(cell.pos, next.pos);
                    bool playBreak = anim.breakAnim;
                    // Links touching the lock, in batch 1, always play break, while the queued
                    // flag still follows the obstacle's state.
                    if (_batch == 1)
                    {
                        playBreak = true;
                    }
                    PlayChainAnimByObstacle(targetView, dir, playBreak);
                    _nextAffectedCells.Add(new KeyValuePair<CellModel, ChainAnimInfo>(next, new ChainAnimInfo(dir, anim.breakAnim)));
                }
                else if (next.HasElement() && next.element.type == ElementType.Lock)
                {
                    ChainView targetView = _chainController.GetChainViewByPos(cell.pos, next.pos);
                    if (targetView != null)
                    {
                        PlayChainAnimByObstacle(targetView, dir, false);
                    }
                }
            }
        }
    }

    private void PlayChainAnimByObstacle(ChainView view, Vector2 dir, bool breakAnim)
    {
        // A positive x or negative y direction plays the animation reversed.
        bool reverse = dir.x > 0 || dir.y < 0;
        if (breakAnim)
        {
            view.PlayBreakAnim(reverse);
        }
        else
        {
            view.PlayShakeAnim(reverse);
        }
    }

    /// <summary>
    /// Only visited cells flagged for break whose obstacle is dead are cleared, and a cell left
    /// empty is reopened for receiving.
    /// </summary>
    private void ClearObstacles()
    {
        foreach (KeyValuePair<CellModel, bool> each in _affectedCells)
        {
            CellModel cell = each.Key;
            bool breakAnim = each.Value;
            if (breakAnim && cell.HasObstacle())
            {
                if (cell.obstacle.isDead)
                {
                    cell.RemoveObstacle();
                    if (cell.HasElement() == false)
                    {
                        Engine.Instance.SetCellAllowReceive(cell);
                    }
                }
            }
        }
    }

    protected override void Done()
    {
        ClearObstacles();
        base.Done();
    }
}
