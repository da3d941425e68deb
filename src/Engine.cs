using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The board's engine: it holds the current grid, runs the rounds and changes the cells' models.
/// A round starts when the board is made unstable (a swap, a prop, a bomb); each frame it runs the
/// Commander's commands, moves elements down their streams into empty cells, lets the generators
/// drop new ones and, once nothing moves, eliminates the matches; when no match is left the round
/// ends and the board is stable. StateChangeEvent tells LevelController of the round's start and
/// end.
/// </summary>
public class Engine : Singleton<Engine>
{
    public delegate bool CellFilter(CellModel cell);

    /// <summary>The four neighbours, as (col, row) steps.</summary>
    public static readonly Vector2[] SIDE_DIRECTIONS = new Vector2[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };

    /// <summary>The plain colours a level may use when nothing else says which.</summary>
    static readonly ElementColor[] DEFAULT_COLORS = new ElementColor[] {
        ElementColor.Red, ElementColor.Blue, ElementColor.Green, ElementColor.Yellow, ElementColor.Purple, ElementColor.Brown };

    const int MATCH_SCORE = 20;

    public event Action<EngineState> StateChangeEvent;

    public GridModel grid;
    public RoundInfo round = new RoundInfo();

    private LevelModel _level;
    private Commander _commander = new Commander();
    private EngineState _state = EngineState.Created;
    private bool _isStable = true;
    private bool _cheatRoundEnd;
    private int _matchCount;
    private ElimChecker _elimChecker = new ElimChecker();
    private Dictionary<ElementModel, Vector2> _moveDoneElements = new Dictionary<ElementModel, Vector2>();
    private Dictionary<ElementModel, ElementModel> _delayBornElements = new Dictionary<ElementModel, ElementModel>();
    private HashSet<CellModel> _sideElimCells = new HashSet<CellModel>();
    private HashSet<CellModel> _elimedThisStep = new HashSet<CellModel>();
    private HashSet<ElementModel> _firedBombs = new HashSet<ElementModel>();
    private List<KeyValuePair<GridPosition, Vector2[]>> _sideShakes = new List<KeyValuePair<GridPosition, Vector2[]>>();
    private List<TargetFinder> _targetFinders = new List<TargetFinder>();

    #region state

    public EngineState state
    {
        get { return _state; }
    }

    public bool isRoundRunning
    {
        get { return _state == EngineState.RoundRunning; }
    }

    public bool isRoundEnded
    {
        get { return _state == EngineState.RoundEnded; }
    }

    /// <summary>
    /// False while the board still changes. Setting it false starts a round on the next frame.
    /// </summary>
    public bool isStable
    {
        get { return _isStable; }
        set { _isStable = value; }
    }

    public Commander Commander
    {
        get { return _commander; }
    }

    /// <summary>How many matches the current round has eliminated so far (the combo).</summary>
    public int matchCount
    {
        get { return _matchCount; }
    }

    /// <summary>Elements that ended a move this frame, with the direction they moved in.</summary>
    public Dictionary<ElementModel, Vector2> MoveDoneElements
    {
        get { return _moveDoneElements; }
    }

    public void Init(LevelModel level)
    {
        _level = level;
        grid = level.currentGrid;
        round = new RoundInfo();
        _commander = new Commander();
        _elimChecker = new ElimChecker();
        _moveDoneElements.Clear();
        _delayBornElements.Clear();
        _sideElimCells.Clear();
        _sideShakes.Clear();
        _targetFinders.Clear();
        _firedBombs.Clear();
        _matchCount = 0;
        _cheatRoundEnd = false;
        _isStable = true;
        _state = EngineState.Initialized;

        // the level's pieces without a colour are dyed so that the board starts with no match
        // and at least one swap
        bool colorless = false;
        ForEachCell(grid.range, (cell) => { colorless |= cell.element != null && cell.element.isJelly && cell.element.color == ElementColor.None; return false; });
        if (colorless)
        {
            new UnMatch.UnMatchHandler().UnmatchAll(grid, true);
        }
    }

    /// <summary>
    /// When a level is left: the commands' static round data (the colour bombs' claimed colours,
    /// the sailing ship) and the engine's own round data and listeners go.
    /// </summary>
    public static void ClearRoundBasedDataStatic()
    {
        ElimColorCmd.Reset();
        SailingCmd.ClearInstance();
        if (IsInstantiated)
        {
            Instance._commander.ForceClear();
            Instance._moveDoneElements.Clear();
            Instance._delayBornElements.Clear();
            Instance._sideElimCells.Clear();
            Instance._sideShakes.Clear();
            Instance.StateChangeEvent = null;
            Instance.grid = null;
            Instance._level = null;
            Instance._state = EngineState.Created;
        }
    }

    /// <summary>The cheat ends the running round at once.</summary>
    public void setCheatRoundEnd()
    {
        _cheatRoundEnd = true;
        _commander.ForceClear();
        _isStable = true;
        if (_state == EngineState.RoundRunning)
        {
            round.End();
        }
        _state = EngineState.RoundEnded;
    }

    void Update()
    {
        if (grid == null || _level == null || _state == EngineState.Created || _state == EngineState.Destroyed)
        {
            return;
        }
        if (!_isStable && _state != EngineState.RoundRunning)
        {
            StartRound();
        }
        if (_state == EngineState.RoundRunning)
        {
            Step(Time.deltaTime);
        }
    }

    void StartRound()
    {
        _cheatRoundEnd = false;
        _matchCount = 0;
        _elimChecker = new ElimChecker();
        _elimedThisStep.Clear();
        round.Start();
        _state = EngineState.RoundRunning;
        RaiseStateChange();
    }

    void EndRound()
    {
        ResetCellsOnStable();
        _firedBombs.Clear();
        _isStable = true;
        round.End();
        _state = EngineState.RoundEnded;
        RaiseStateChange();
    }

    void RaiseStateChange()
    {
        if (StateChangeEvent != null)
        {
            StateChangeEvent(_state);
        }
    }

    /// <summary>
    /// One frame of a round: commands, then drops and refills, then the landed elements; when
    /// nothing is left to do, the matches, and when there is none, the round's end.
    /// </summary>
    void Step(float deltaTime)
    {
        _commander.Update(deltaTime);
        if (_cheatRoundEnd)
        {
            _moveDoneElements.Clear();
            return;
        }
        if (_isStable)
        {
            // made stable from outside: the level's end cleared the commands (the round stops here), or
            // the tips' command (ElementSoftTutorialCmd) closed, whose round ends as any other
            round.End();
            _state = EngineState.RoundEnded;
            if (LevelController.Current != null && LevelController.Current.PlayStep != LevelPlayStep.JammingTime)
            {
                RaiseStateChange();
            }
            return;
        }
        if (_commander.StartSecondBombCmds())
        {
            return;
        }
        DropAndRefill();
        SettleMovedElements();

        if (!_commander.isEmpty || HasMovingElement())
        {
            return;
        }
        List<MatchInfo> matches = FindMatches(grid.activeRange);
        if (matches.Count > 0)
        {
            EliminateMatches(matches);
            return;
        }
        if (TriggerJammingBomb())
        {
            return;
        }
        EndRound();
    }

    void ResetCellsOnStable()
    {
        ForEachCell(grid.activeRange, (cell) => { cell.ResetCellReceiveModeOnStable(); return false; });
    }

    bool HasMovingElement()
    {
        bool moving = false;
        ForEachCell(grid.activeRange, (cell) =>
        {
            if ((cell.element != null && cell.element.isMoving) || cell.isWaitReceive)
            {
                moving = true;
            }
            return false;
        });
        return moving;
    }

    void ForEachCell(GridRange range, CellFilter action)
    {
        for (int r = range.minRow; r <= range.maxRow; r++)
        {
            for (int c = range.minCol; c <= range.maxCol; c++)
            {
                CellModel cell = grid.GetCellAt(r, c);
                if (cell != null)
                {
                    action(cell);
                }
            }
        }
    }

    #endregion

    #region drop and refill

    /// <summary>
    /// Each empty cell that may receive takes the element of its prev cell, or, at the head of a
    /// stream, a new element from its generator. Cells nearer the tails go first, so a column falls
    /// together.
    /// </summary>
    void DropAndRefill()
    {
        List<CellModel> cells = new List<CellModel>();
        ForEachCell(grid.activeRange, (cell) => { if (cell.available) { cells.Add(cell); } return false; });
        cells.Sort((a, b) => a.posWeight.CompareTo(b.posWeight));

        for (int i = 0; i < cells.Count; i++)
        {
            CellModel cell = cells[i];
            if (!CanReceiveNow(cell))
            {
                continue;
            }
            CellModel from = cell.prev;
            if (from != null)
            {
                if (CanDropFrom(from, cell))
                {
                    StartMove(from.element, from, cell, null);
                }
                continue;
            }
            if (cell.HasGenerator() && cell.generatorEnable)
            {
                Generate(cell);
            }
        }
    }

    bool CanReceiveNow(CellModel cell)
    {
        return cell.element == null && cell.isAllowReceive && !cell.isReciveLocked && !cell.HasDeadLock
            && !_commander.IsContainDelayRecvs(cell) && (cell.obstacle == null || cell.obstacle.MoveWithElement());
    }

    bool CanDropFrom(CellModel from, CellModel to)
    {
        ElementModel elem = from.element;
        if (elem == null || elem.isDead || elem.isMoving || !elem.isMovable || elem.isRanged || elem.isElimLocked)
        {
            return false;
        }
        if (from.isDropLocked || from.HasDeadLock || (from.obstacle != null && !from.obstacle.isMovable))
        {
            return false;
        }
        if (elem.row != from.row || elem.col != from.col)
        {
            return false;
        }
        return !grid.IsBorderBlock(from, to);
    }

    void StartMove(ElementModel elem, CellModel from, CellModel to, CellModel generatorCell)
    {
        Vector2 direction = from != null ? new Vector2(to.col - from.col, to.row - from.row) : to.direction;
        if (Mathf.Abs(direction.x) + Mathf.Abs(direction.y) != 1f)
        {
            direction = from != null ? from.direction : to.direction;
        }
        if (from != null)
        {
            // the cell the element falls out of takes elements again (MatchCmd and the square bombs close the cell they put a new piece in)
            from.AllowToReceive();
        }
        to.WaitToReceive();
        _commander.AddCommand(new MoveElementCmd(elem, direction, to, generatorCell));
    }

    void Generate(CellModel cell)
    {
        ElementModel elem = _level.GenerateOneElement(cell);
        if (elem == null)
        {
            return;
        }
        // in a level that counts for the time-limited decor, a new piece may carry inspiration (its drop probability by the max level)
        TimeLimitedDecorActivityController decor = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (decor != null && decor.IsCanGetAwardsInLevel(Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            elem.RandomInspiration(TimeLimitedDecorActivityCommonConf.Instance.GetInspirationDropProbability(Singleton<GameManager>.Instance.User.CurrMaxLevel));
        }
        // The new element starts one cell before the generator, off the board, and moves in.
        elem.SetPosition(cell.row - (int)cell.direction.y, cell.col - (int)cell.direction.x);
        Grid view = LevelController.Current.currGridView;
        view.AddItem(AssetUtility.CreateElement(elem, true));
        StartMove(elem, null, cell, cell);
    }

    /// <summary>An element that moved and has nowhere further to go lands: its speed is spent.</summary>
    void SettleMovedElements()
    {
        if (_moveDoneElements.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<ElementModel, Vector2> kv in _moveDoneElements)
        {
            ElementModel elem = kv.Key;
            if (elem.isMoving)
            {
                continue;
            }
            elem.moveInfo.velocity = 0;
            elem.moveInfo.lengthLeft = 0;
            Element view = LevelController.Current.currGridView.GetElement(elem);
            if (view != null && view.CanShowFallingOrDroppedAnim())
            {
                view.ShowDroppedAnim(kv.Value);
            }
        }
        _moveDoneElements.Clear();
    }

    public void SetCellRecvDelayTime(CellModel cell, float delayTime)
    {
        if (cell == null)
        {
            return;
        }
        _commander.SetCellRecvDelayTime(cell, delayTime);
    }

    public void SetCellRecvDelayTime(GridRange range, float delayTime)
    {
        for (int r = range.minRow; r <= range.maxRow; r++)
        {
            for (int c = range.minCol; c <= range.maxCol; c++)
            {
                SetCellRecvDelayTime(grid.GetCellAt(r, c), delayTime);
            }
        }
    }

    public void SetCellDropDelayTime(CellModel cell, float delayTime)
    {
        _commander.SetCellDropDelayTime(cell, delayTime);
    }

    /// <summary>The receive delay of the cell has run out: it takes elements again.</summary>
    public void SetCellAllowReceive(CellModel cell)
    {
        if (cell.element == null || cell.element.isDead)
        {
            cell.AllowToReceive();
        }
    }

    public void AddCommond(BaseCommand cmd, float delay = 0f, bool delayStart = false)
    {
        _commander.AddCommand(cmd, delay, delayStart);
        _isStable = false;
    }

    #endregion

    #region matches

    /// <summary>
    /// Runs of three or more matchable cells of one colour in a row or a column; runs that share a
    /// cell are one match. Four in a line make a striped bomb, five a colour bomb, an L or T a
    /// square bomb, in the cell that the player moved when there is one.
    /// </summary>
    public List<MatchInfo> FindMatches(GridRange range, CellModel preferCell1 = null, CellModel preferCell2 = null)
    {
        List<List<CellModel>> runs = new List<List<CellModel>>();
        for (int r = range.minRow; r <= range.maxRow; r++)
        {
            CollectRuns(runs, r, range.minCol, 0, 1, range.maxCol - range.minCol + 1);
        }
        for (int c = range.minCol; c <= range.maxCol; c++)
        {
            CollectRuns(runs, range.minRow, c, 1, 0, range.maxRow - range.minRow + 1);
        }

        // join runs that share a cell
        List<MatchInfo> result = new List<MatchInfo>();
        bool[] used = new bool[runs.Count];
        for (int i = 0; i < runs.Count; i++)
        {
            if (used[i])
            {
                continue;
            }
            used[i] = true;
            List<CellModel> cells = new List<CellModel>(runs[i]);
            int longest = runs[i].Count;
            int lines = 1;
            bool grown = true;
            while (grown)
            {
                grown = false;
                for (int j = 0; j < runs.Count; j++)
                {
                    if (used[j] || !runs[j].Exists(cells.Contains))
                    {
                        continue;
                    }
                    used[j] = true;
                    grown = true;
                    lines++;
                    longest = Mathf.Max(longest, runs[j].Count);
                    foreach (CellModel c in runs[j])
                    {
                        if (!cells.Contains(c))
                        {
                            cells.Add(c);
                        }
                    }
                }
            }
            result.Add(CreateMatchInfo(cells, longest, lines, runs[i], preferCell1, preferCell2));
        }
        return result;
    }

    void CollectRuns(List<List<CellModel>> runs, int row, int col, int dRow, int dCol, int length)
    {
        List<CellModel> run = new List<CellModel>();
        for (int k = 0; k <= length; k++)
        {
            CellModel cell = k < length ? grid.GetActiveCellAt(row + dRow * k, col + dCol * k) : null;
            if (cell != null && cell.matchable && run.Count > 0 && run[run.Count - 1].CanMatch(cell)
                && !grid.IsBorderBlock(run[run.Count - 1], cell))
            {
                run.Add(cell);
                continue;
            }
            if (run.Count >= 3)
            {
                runs.Add(run);
            }
            run = new List<CellModel>();
            if (cell != null && cell.matchable)
            {
                run.Add(cell);
            }
        }
    }

    MatchInfo CreateMatchInfo(List<CellModel> cells, int longest, int lines, List<CellModel> firstRun, CellModel prefer1, CellModel prefer2)
    {
        ElementColor color = cells[0].element.color;
        ElementModel complex = null;
        if (longest >= 5)
        {
            complex = ElementModel.CreateBomb(BombType.Color, ElementColor.None);
        }
        else if (lines > 1)
        {
            complex = ElementModel.CreateBomb(BombType.Square, color);
        }
        else if (longest == 4)
        {
            bool horizontal = firstRun[0].row == firstRun[1].row;
            complex = ElementModel.CreateBomb(horizontal ? BombType.Vertical : BombType.Horizontal, color);
        }
        if (complex == null)
        {
            return new MatchInfo(cells);
        }
        CellModel fixedCell = null;
        if (prefer1 != null && cells.Contains(prefer1))
        {
            fixedCell = prefer1;
        }
        else if (prefer2 != null && cells.Contains(prefer2))
        {
            fixedCell = prefer2;
        }
        else if (lines > 1)
        {
            // the corner of an L or the middle of a T: the cell with neighbours in both directions
            fixedCell = cells.Find((c) => cells.Exists((o) => o.row == c.row && o != c) && cells.Exists((o) => o.col == c.col && o != c));
        }
        if (fixedCell == null)
        {
            fixedCell = firstRun[firstRun.Count / 2];
        }
        return new MatchInfo(cells, complex, fixedCell, fixedCell);
    }

    /// <summary>Starts a MatchCmd for each match; then the cells beside them take their side hits.</summary>
    public void EliminateMatches(List<MatchInfo> matches)
    {
        for (int i = 0; i < matches.Count; i++)
        {
            _matchCount++;
            _commander.AddCommand(new MatchCmd(matches[i], MATCH_SCORE * matches[i].matchCells.Count));
        }
        StartSideEliminate();
        StartSideShake();
        _isStable = false;
    }

    /// <summary>The first cell with jam among them; a match with it spreads the jam to the others.</summary>
    public CellModel hasJamInCellArrays(List<CellModel> cells)
    {
        if (cells == null)
        {
            return null;
        }
        for (int i = 0; i < cells.Count; i++)
        {
            if (cells[i] != null && cells[i].hasJam)
            {
                return cells[i];
            }
        }
        return null;
    }

    #endregion

    #region eliminate

    /// <summary>
    /// Hits what the cell holds once: the top layer (a curtain or plank takes nothing, an obstacle
    /// first, else the element, else the addition beneath). A dead element leaves the cell and is
    /// counted for the targets. A match also hits the neighbours that are cleared from the side.
    /// Returns the score.
    /// </summary>
    public int EliminateCell(CellModel cell, ElimSource source = ElimSource.Undefined, bool canFormComplex = false, CellModel jamSourceCell = null, ElimChecker checker = null)
    {
        if (cell == null || !cell.available)
        {
            return 0;
        }
        if (checker == null)
        {
            checker = _elimChecker;
        }
        if (jamSourceCell != null && jamSourceCell.hasJam && cell.CanJam && source.Has(ElimSource.Match))
        {
            cell.hasJam = true;
        }
        if (cell.HasCurtain && !cell.Curtain.isOpen)
        {
            return 0;
        }

        int score = 0;
        ObstacleModel obstacle = cell.obstacle;
        if (obstacle != null && !obstacle.isDead && (!source.Has(ElimSource.Match) || obstacle.isElimByMatchElimDown)
            && checker.PassMultipleHit(source, obstacle, cell.pos))
        {
            obstacle.hp = obstacle.hp - 1;
            score += MATCH_SCORE;
            int index = obstacle.isDead ? _level.TryAddElimItemToTargets(ItemType.Obstacle, (int)obstacle.type, obstacle.color) : -1;
            // the view shows the hit (and at the end flies to its target and goes); a container's
            // view also brings out the element it hid, into the cell
            _commander.AddCommand(obstacle.type == ObstacleType.Container ? (BaseCommand)new BreakContainerCmd(obstacle) : new BreakObstacleCmd(obstacle, index));
            if (obstacle.isDead)
            {
                cell.RemoveObstacle();
            }
            if (!obstacle.isPassElim)
            {
                return score;
            }
        }

        ElementModel elem = cell.element;
        if (elem != null && !elem.isDead && !elem.isMoving && checker.PassMultipleHit(source, elem, cell.pos))
        {
            bool canHit = source.Has(ElimSource.Match) ? elem.isElimByMatch || canFormComplex : (elem.isElimByBomb || elem.isSideElimByMatch || source == ElimSource.Undefined || source == ElimSource.None);
            if (canHit)
            {
                elem.Eliminate();
                score += MATCH_SCORE;
                if (elem.isDead)
                {
                    int index = -1;
                    if (!canFormComplex)
                    {
                        index = _level.TryAddElimItemToTargets(ItemType.Element, (int)elem.type, elem.color);
                        // a piece taken counts for the level's activities: its colour (the juicer's fruit), a red for
                        // the toy car, its inspiration (the time-limited decor)
                        LevelController.Current.OnCollectElementForCarEvent(elem);
                        LevelController.Current.OnCollectElementForJuicer(elem);
                        LevelController.Current.OnCollectEleForInspiration(elem);
                    }
                    bool setOff = elem.isBomb && !_firedBombs.Contains(elem);
                    if (setOff)
                    {
                        // a bomb taken by a blast goes off in turn (one going off already is not set off again by its own blast);
                        // its own command plays and takes its view (a colour bomb's holds its cell until then)
                        TriggerBomb(cell, null);
                    }
                    for (int r = elem.row; r < elem.row + elem.rowSpan; r++)
                    {
                        for (int c = elem.col; c < elem.col + elem.colSpan; c++)
                        {
                            CellModel covered = grid.GetCellAt(r, c);
                            if (covered != null && covered.element == elem)
                            {
                                covered.RemoveElement();
                                covered.AllowToReceive();
                            }
                        }
                    }
                    if (index >= 0)
                    {
                        Element view = LevelController.Current.currGridView.GetElement(elem);
                        if (view != null)
                        {
                            view.ShowCollectAnim(index);
                        }
                    }
                    if (!canFormComplex && !setOff)
                    {
                        _commander.AddCommand(ElimCommandFor(elem, index));
                    }
                }
                else
                {
                    _commander.AddCommand(ElimCommandFor(elem, -1));
                }
            }
        }

        AdditionModel addition = cell.addition;
        if (addition != null && !addition.isDead && (elem == null || elem.isDead) && checker.PassMultipleHit(source, addition, cell.pos))
        {
            addition.hp = addition.hp - 1;
            score += MATCH_SCORE;
            // tiles count by their layers, every hit; other additions when they go
            bool counts = addition.isDead || addition.type == AdditionType.Tiles;
            int index = counts ? _level.TryAddElimItemToTargets(ItemType.Addition, (int)addition.type, ElementColor.None) : -1;
            if (addition.isDead)
            {
                cell.addition = null;
            }
            _commander.AddCommand(new CrushAdditionCmd(addition, index));
        }

        if (source.Has(ElimSource.Match))
        {
            for (int i = 0; i < SIDE_DIRECTIONS.Length; i++)
            {
                CellModel side = grid.GetActiveCellAt(cell.row + (int)SIDE_DIRECTIONS[i].y, cell.col + (int)SIDE_DIRECTIONS[i].x);
                if (side != null && !grid.IsBorderBlock(cell, side))
                {
                    _sideElimCells.Add(side);
                }
            }
        }
        _elimedThisStep.Add(cell);
        if (_level != null)
        {
            _level.score += score;
        }
        return score;
    }

    /// <summary>
    /// The command that shows a hit on the element: the pieces with a play of their own (a fish
    /// flies to the targets, a firework launches, a key opens its door …) get theirs, any other
    /// the plain one.
    /// </summary>
    BaseCommand ElimCommandFor(ElementModel elem, int targetIndex)
    {
        switch (elem.type)
        {
            case ElementType.Fish:
                return elem.isDead ? new ElimFishCmd(elem, _targetFinders) : (BaseCommand)new ElimElementCmd(elem, targetIndex);
            case ElementType.FireWork:
                return new ElimFireWorkCmd(elem, targetIndex, _targetFinders);
            case ElementType.AddStep:
                return new ElimAddStepElemCmd(elem);
            case ElementType.Alternater:
                return new ElimAlternatorCmd(elem, targetIndex);
            case ElementType.Key:
                return new ElimKeyCmd(elem);
            case ElementType.Lawnmower:
                return new ElimLawnmowerCmd(elem);
            case ElementType.Lock:
                return new ElimLockCmd(elem, targetIndex);
            case ElementType.RedCarpetRolls:
                return new ElimRedCarpetRollsCmd(elem);
            case ElementType.TrainTicket:
                return new ElimTicketCmd(elem);
            default:
                return new ElimElementCmd(elem, targetIndex);
        }
    }

    /// <summary>Hits the cells beside this step's matches whose element or obstacle is cleared from the side.</summary>
    public void StartSideEliminate()
    {
        List<CellModel> cells = new List<CellModel>(_sideElimCells);
        _sideElimCells.Clear();
        for (int i = 0; i < cells.Count; i++)
        {
            CellModel cell = cells[i];
            if (_elimedThisStep.Contains(cell))
            {
                continue;
            }
            bool sideHit = (cell.obstacle != null && cell.obstacle.isSideElimByMatch)
                || (cell.obstacle == null && cell.element != null && !cell.element.isDead && cell.element.isSideElimByMatch && !cell.element.isElimByMatch);
            if (sideHit)
            {
                EliminateCell(cell, ElimSource.Side);
                SetCellRecvDelayTime(cell, GameConfig.ELIMINATE_TIME);
            }
        }
        _elimedThisStep.Clear();
    }

    /// <summary>Remembers a cell whose element is shaken by a blast beside it.</summary>
    public void TryAddSideShake(GridPosition pos, Vector2[] directions = null, float distance = 0.2f, float time = 0.2f)
    {
        _sideShakes.Add(new KeyValuePair<GridPosition, Vector2[]>(pos, directions ?? SIDE_DIRECTIONS));
    }

    /// <summary>The elements beside the remembered cells shake.</summary>
    public void StartSideShake()
    {
        for (int i = 0; i < _sideShakes.Count; i++)
        {
            GridPosition pos = _sideShakes[i].Key;
            Vector2[] dirs = _sideShakes[i].Value;
            for (int d = 0; d < dirs.Length; d++)
            {
                CellModel cell = grid.GetActiveCellAt(pos.row + (int)dirs[d].y, pos.col + (int)dirs[d].x);
                if (cell == null || cell.element == null || cell.element.isMoving)
                {
                    continue;
                }
                Element view = LevelController.Current.currGridView.GetElement(cell.element);
                if (view != null)
                {
                    view.ShowShakeAnim();
                }
            }
        }
        _sideShakes.Clear();
    }

    public void PlayShakeSquareEffect(GridPosition center)
    {
        for (int r = -1; r <= 1; r++)
        {
            for (int c = -1; c <= 1; c++)
            {
                if (r != 0 || c != 0)
                {
                    TryAddSideShake(new GridPosition(center.row + r, center.col + c), new Vector2[] { new Vector2(c, r) });
                }
            }
        }
        StartSideShake();
    }

    public void EliminateBorder(BorderModel border)
    {
        if (border == null || border.IsSteady || border.Hp <= 0)
        {
            return;
        }
        border.Hp = border.Hp - 1;
        _commander.AddCommand(new ElimBorderCmd(border));
    }

    /// <summary>Clears the whole cell (every layer) and keeps it closed for recieveDelayTime.</summary>
    public void ClearCell(CellModel cell, float recieveDelayTime)
    {
        _commander.AddCommand(new ClearCellCmd(cell, recieveDelayTime));
        _isStable = false;
    }

    /// <summary>The element leaves the board at once, without being counted.</summary>
    public void ElementDisappear(CellModel cell)
    {
        if (cell == null || cell.element == null)
        {
            return;
        }
        ElementModel elem = cell.element;
        cell.RemoveElement();
        Element view = LevelController.Current.currGridView.GetElement(elem);
        if (view != null)
        {
            LevelController.Current.currGridView.DestroyItem(view);
        }
    }

    public void ElimElementKey(Element view)
    {
        _commander.AddCommand(new ElimKeyCmd(view.element));
    }

    public void ElimTrainTicket(Element view)
    {
        _commander.AddCommand(new ElimTicketCmd(view.element));
    }

    public void AddScore(int score)
    {
        _level.score += score;
    }

    #endregion

    #region swap

    /// <summary>
    /// The pair that swapping the two cells makes, or null when the swap does nothing (no match
    /// and no bomb).
    /// </summary>
    public SwapablePair TrySwapping(CellModel active, CellModel passive)
    {
        if (active == null || passive == null || !active.swapable || !passive.swapable || grid.IsBorderBlock(active, passive))
        {
            return null;
        }
        ElementModel a = active.element;
        ElementModel p = passive.element;
        if (a.isBomb && p.isBomb)
        {
            return new SwapablePair(active, passive, SwapType.Bomb_Bomb);
        }
        if (a.isBomb || p.isBomb)
        {
            ElementModel bomb = a.isBomb ? a : p;
            return new SwapablePair(active, passive, BombSwapType(bomb));
        }

        // look at the board as if the two were swapped
        active.ReplaceElement(p);
        passive.ReplaceElement(a);
        MatchInfo activeMatch = FindMatchAt(active, active, passive);
        MatchInfo passiveMatch = FindMatchAt(passive, active, passive);
        active.ReplaceElement(a);
        passive.ReplaceElement(p);

        if (activeMatch == null && passiveMatch == null)
        {
            return null;
        }
        return new SwapablePair(active, passive, SwapType.Normal, activeMatch, passiveMatch);
    }

    static SwapType BombSwapType(ElementModel bomb)
    {
        switch ((BombType)bomb.subType)
        {
            case BombType.Square:
                return SwapType.Square_Normal;
            case BombType.Cross:
                return SwapType.Cross_Normal;
            case BombType.Color:
                return SwapType.Color_Normal;
            default:
                return SwapType.Striped_Normal;
        }
    }

    MatchInfo FindMatchAt(CellModel cell, CellModel prefer1, CellModel prefer2)
    {
        int rowMin = Mathf.Max(grid.activeRange.minRow, cell.row - 2), rowMax = Mathf.Min(grid.activeRange.maxRow, cell.row + 2);
        int colMin = Mathf.Max(grid.activeRange.minCol, cell.col - 2), colMax = Mathf.Min(grid.activeRange.maxCol, cell.col + 2);
        List<MatchInfo> matches = FindMatches(GridRange.Get(rowMin, colMin, rowMax, colMax), prefer1, prefer2);
        return matches.Find((m) => m.matchCells.Contains(cell));
    }

    /// <summary>The swap is made in the models; the round it starts eliminates what it made.</summary>
    public void DoSwapping(SwapablePair pair)
    {
        SwapCell(pair.activeCell, pair.passiveCell, false, false);
        round.isSwapDoneThisRound = true;
        if (pair.type != SwapType.Normal)
        {
            ElementModel a = pair.activeCell.element;
            ElementModel p = pair.passiveCell.element;
            if (a.isBomb)
            {
                TriggerBomb(pair.activeCell, p);
            }
            else if (p.isBomb)
            {
                TriggerBomb(pair.passiveCell, a);
            }
        }
        else
        {
            List<MatchInfo> matches = FindMatches(grid.activeRange, pair.activeCell, pair.passiveCell);
            if (matches.Count > 0)
            {
                EliminateMatches(matches);
            }
        }
        _isStable = false;
    }

    /// <summary>
    /// Swaps the two cells' elements (and the obstacles that move with them) in the models; with
    /// moveView the views go to their new cells at once.
    /// </summary>
    public void SwapCell(CellModel cell1, CellModel cell2, bool moveView = false, bool startRound = false)
    {
        ElementModel e1 = cell1.element;
        ElementModel e2 = cell2.element;
        cell1.RemoveElement();
        cell2.RemoveElement();
        cell1.AddElement(e2);
        cell2.AddElement(e1);

        ObstacleModel o1 = cell1.obstacle;
        ObstacleModel o2 = cell2.obstacle;
        if ((o1 == null || o1.MoveWithElement()) && (o2 == null || o2.MoveWithElement()))
        {
            cell1.RemoveObstacle();
            cell2.RemoveObstacle();
            cell1.AddObstacle(o2);
            cell2.AddObstacle(o1);
        }
        if (moveView)
        {
            MoveViewToModel(e1);
            MoveViewToModel(e2);
        }
        if (startRound)
        {
            _isStable = false;
        }
    }

    void MoveViewToModel(ElementModel elem)
    {
        if (elem == null)
        {
            return;
        }
        Element view = LevelController.Current.currGridView.GetElement(elem);
        if (view != null)
        {
            TransformUtil.SetPositionXY(view.transform, elem.col, elem.row);
        }
    }

    /// <summary>What the destination's element becomes: cell2 takes cell1's element, cell1 is left empty.</summary>
    public void ReplaceCell(CellModel destination, CellModel source, bool moveView, bool startRound)
    {
        ElementModel elem = source.element;
        ElementModel old = destination.element;
        source.RemoveElement();
        if (old != null)
        {
            Element oldView = LevelController.Current.currGridView.GetElement(old);
            if (oldView != null)
            {
                LevelController.Current.currGridView.DestroyItem(oldView);
            }
        }
        destination.RemoveElement();
        destination.AddElement(elem);
        if (moveView)
        {
            MoveViewToModel(elem);
        }
        if (startRound)
        {
            _isStable = false;
        }
    }

    /// <summary>Any swap on the board that does something.</summary>
    public bool CheckSwappable()
    {
        return GetAllSwapablePairs(grid.activeRange).Count > 0;
    }

    public List<SwapablePair> GetAllSwapablePairs(GridRange range)
    {
        List<SwapablePair> pairs = new List<SwapablePair>();
        for (int r = range.minRow; r <= range.maxRow; r++)
        {
            for (int c = range.minCol; c <= range.maxCol; c++)
            {
                CellModel cell = grid.GetActiveCellAt(r, c);
                if (cell == null || !cell.swapable)
                {
                    continue;
                }
                AddPair(pairs, cell, grid.GetActiveCellAt(r, c + 1));
                AddPair(pairs, cell, grid.GetActiveCellAt(r + 1, c));
            }
        }
        return pairs;
    }

    void AddPair(List<SwapablePair> pairs, CellModel cell, CellModel other)
    {
        if (other == null || !other.swapable)
        {
            return;
        }
        SwapablePair pair = TrySwapping(cell, other);
        if (pair != null)
        {
            pairs.Add(pair);
        }
    }

    public SwapablePair GetRandomSwapablePairs(GridModel gridModel, GridRange range)
    {
        List<SwapablePair> pairs = GetAllSwapablePairs(range);
        if (pairs.Count == 0)
        {
            return null;
        }
        return pairs[UnityEngine.Random.Range(0, pairs.Count)];
    }

    /// <summary>
    /// Gives the board new colours where nothing can be swapped: the unmatch handler dyes the
    /// movable jellies again so that there is no match and at least one swap. Returns the cells
    /// whose element changed.
    /// </summary>
    public List<CellModel> Shuffle()
    {
        List<CellModel> cells = new List<CellModel>();
        Dictionary<CellModel, ElementColor> oldColors = new Dictionary<CellModel, ElementColor>();
        ForEachCell(grid.activeRange, (cell) =>
        {
            bool covered = (cell.HasCurtain && !cell.Curtain.isOpen && round.shuffleType != ShuffleType.ContainCellsUnderCurtains)
                || (cell.HasPlank && round.shuffleType != ShuffleType.ContainCellsUnderPlanks);
            if (cell.available && cell.element != null && cell.element.canShuffle && cell.swapable && !covered)
            {
                oldColors.Add(cell, cell.element.color);
                cell.element.color = ElementColor.None;
                cells.Add(cell);
            }
            return false;
        });
        if (cells.Count == 0)
        {
            return null;
        }
        new UnMatch.UnMatchHandler().UnmatchAll(grid, true);
        bool dyed = cells.TrueForAll((c) => c.element.color != ElementColor.None);
        if (!dyed || !CheckSwappable())
        {
            foreach (KeyValuePair<CellModel, ElementColor> kv in oldColors)
            {
                kv.Key.element.color = kv.Value;
            }
            return null;
        }
        return cells;
    }

    #endregion

    #region bombs

    /// <summary>A tap on a bomb sets it off, when the board is stable.</summary>
    public bool TriggerBombByClick(CellModel cell)
    {
        if (cell == null || !_isStable || cell.element == null || !cell.element.isBomb || cell.HasDeadLock)
        {
            return false;
        }
        TriggerBomb(cell, null);
        _isStable = false;
        return true;
    }

    void TriggerBomb(CellModel cell, ElementModel other)
    {
        ElementModel bomb = cell.element;
        _firedBombs.Add(bomb);
        if (other != null)
        {
            _firedBombs.Add(other);
        }
        if (other != null && other.isColorBomb && !bomb.isColorBomb)
        {
            // a colour bomb swapped with another bomb: the colour bomb's command takes that one in
            TriggerBomb(grid.GetCellAt(other.row, other.col), bomb);
            return;
        }
        if (other != null && other.isBomb && TriggerBombPair(cell, bomb, other))
        {
            round.isAnyBombExploded = true;
            return;
        }
        switch ((BombType)bomb.subType)
        {
            case BombType.Square:
                // the colourless square (the game's bombs lose their colour, GameConfig.HOP_TYPE 0) clears its area
                _commander.AddCommand(new ElimSquareNoColorCmd(bomb));
                break;
            case BombType.Color:
                _commander.AddCommand(other != null ? new ElimColorCmd(bomb, other) : new ElimColorCmd(bomb));
                if (other != null)
                {
                    // swapped, the colour bomb leaves its cell; tapped, the command's own effect holds the cell until it goes
                    LeaveCell(cell);
                }
                break;
            case BombType.Cross:
                _commander.AddCommand(new ElimSquareStripedCmd(cell.row, cell.col));
                break;
            default:
                _commander.AddCommand(new ElimStripedCmd(bomb));
                break;
        }
        round.isAnyBombExploded = true;
    }

    /// <summary>
    /// Two bombs swapped together start their pair's command; false for a pair that has none (the
    /// first bomb goes off alone). The sweeps take both pieces; a piece that the command only fades
    /// leaves its cell, which the command's blast opens again.
    /// </summary>
    bool TriggerBombPair(CellModel cell, ElementModel bomb, ElementModel other)
    {
        CellModel otherCell = grid.GetCellAt(other.row, other.col);
        if (bomb.isColorBomb && other.isColorBomb)
        {
            _commander.AddCommand(new ElimColorColorCmd(bomb, other));
            LeaveCell(cell);
            LeaveCell(otherCell);
        }
        else if (bomb.isSquareBomb && other.isSquareBomb)
        {
            _commander.AddCommand(new ElimSquareSquareNoColorCmd(bomb, other));
            LeaveCell(otherCell);
        }
        else if ((BombType)bomb.subType == BombType.Cross && (BombType)other.subType == BombType.Cross)
        {
            _commander.AddCommand(new ElimCrossCrossCmd(bomb, other));
        }
        else if (bomb.isStripedBomb && other.isStripedBomb)
        {
            _commander.AddCommand(new ElimStripedStripedCmd(bomb, other));
        }
        else if ((bomb.isSquareBomb && other.isStripedBomb) || (bomb.isStripedBomb && other.isSquareBomb))
        {
            _commander.AddCommand(new ElimSquareStripedCmd(bomb, other, cell));
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A bomb that its command only fades leaves its cell at once (no piece stays without a view); the cell takes
    /// no falling piece until the command's blast opens it again.
    /// </summary>
    void LeaveCell(CellModel cell)
    {
        cell.RemoveElement();
        cell.ForbidToReceive();
    }

    /// <summary>The elements of that colour that a colour bomb takes (the ones that show it and may be hit); none for None
    /// (no colour was left to choose).</summary>
    public List<ElementModel> GetColorBombTargets(ElementColor color, List<ElementModel> except, bool onlyPlain = false)
    {
        List<ElementModel> result = new List<ElementModel>();
        ForEachCell(grid.activeRange, (cell) =>
        {
            ElementModel elem = cell.element;
            if (elem != null && !elem.isDead && color != ElementColor.None && cell.showedColor == color && !cell.HasDeadLock
                && (except == null || !except.Contains(elem)) && (!onlyPlain || !elem.isBomb) && !result.Contains(elem))
            {
                result.Add(elem);
            }
            return false;
        });
        return result;
    }

    /// <summary>The colour most cells show, leaving out the given ones; Waiting when none is left (LevelSkipBar's colour bombs and
    /// Elim8DirectionCmd read it so).</summary>
    public ElementColor GetMajorColor(List<ElementColor> exceptColors = null)
    {
        ElementColor major = GetMajorColor(exceptColors, false);
        return major == ElementColor.None ? ElementColor.Waiting : major;
    }

    /// <summary>The colour most cells show, leaving out the given ones and, onlyPlain, the bombs' cells; None when none is
    /// left (ElimColorCmd reads it so).</summary>
    public ElementColor GetMajorColor(List<ElementColor> exceptColors, bool onlyPlain)
    {
        Dictionary<ElementColor, int> counts = new Dictionary<ElementColor, int>();
        ForEachCell(grid.activeRange, (cell) =>
        {
            ElementColor color = cell.showedColor;
            if (color != ElementColor.None && color < ElementColor.Grey && (exceptColors == null || !exceptColors.Contains(color))
                && (!onlyPlain || !cell.element.isBomb))
            {
                int n;
                counts.TryGetValue(color, out n);
                counts[color] = n + 1;
            }
            return false;
        });
        ElementColor major = ElementColor.None;
        int best = 0;
        foreach (KeyValuePair<ElementColor, int> kv in counts)
        {
            if (kv.Value > best)
            {
                best = kv.Value;
                major = kv.Key;
            }
        }
        return major;
    }

    public ElementColor GetMajorColor(ElementColor exceptColor)
    {
        return GetMajorColor(new List<ElementColor> { exceptColor });
    }

    /// <summary>A bomb that is replaced by another (made while it exploded) puts that one in its cell when it is gone.</summary>
    public void AddDelayBornElement(ElementModel element, ElementModel born)
    {
        _delayBornElements[element] = born;
    }

    public ElementModel GetDelayBornElement(ElementModel element)
    {
        ElementModel born;
        if (_delayBornElements.TryGetValue(element, out born))
        {
            _delayBornElements.Remove(element);
            return born;
        }
        return null;
    }

    public void GiftComplex()
    {
        round.isAnyBombExploded = true;
    }

    /// <summary>
    /// The grand finale of a won level (jamming time): the top bar's targets give way to its coins,
    /// from the level's pass reward; each move left becomes a bomb on a free piece, in the configured
    /// order (then squares); one round runs in which every bomb on the board goes off in turn
    /// (Step), each sending its coins to the top bar. That round's end pays the win out.
    /// </summary>
    public IEnumerator ShowGrandFinalBoom()
    {
        LevelTopBar.Current.ShowCashReward(LevelSetConfig.Current.PassLevelReward);
        LevelSkipBar.Instance.OnJammingTimeStart();
        List<BombType> order = LevelSetConfig.Current.GetJammingBombOrder();
        List<CellModel> cells = LevelController.Current.GetAvailableJammingTimeCells();
        int count = Mathf.Min(_level.moves, cells.Count);
        for (int i = 0; i < count; i++)
        {
            BombType type = i < order.Count ? order[i] : BombType.Square;
            ReplaceElementWithEffect(cells[i].element, ElementModel.CreateBomb(type), 0.5f, 0.2f * i);
            _level.moves--;
        }
        _isStable = false;
        yield break;
    }

    /// <summary>In jamming time the board's next bomb that can fire (none under an obstacle or a plank, as
    /// LevelSkipBar counts them) goes off and its coins fly to the top bar; false when none is left.</summary>
    bool TriggerJammingBomb()
    {
        if (LevelController.Current == null || LevelController.Current.PlayStep != LevelPlayStep.JammingTime)
        {
            return false;
        }
        CellModel cell = grid.GetSortedBombs().Find(c => !c.HasObstacle() && !c.HasPlank);
        if (cell == null)
        {
            return false;
        }
        Vector3 worldPos = LevelController.Current.currGridView.transform.TransformPoint(new Vector3(cell.col, cell.row, 0f));
        _commander.AddCommand(new FlyingCashCmd(LevelSetConfig.Current.GetBombReward(cell.element.subType), worldPos));
        TriggerBomb(cell, null);
        return true;
    }

    #endregion

    #region replace

    /// <summary>
    /// newElement takes rawElement's place in its cells; the old view goes (with destroyOld) and
    /// the new one is made.
    /// </summary>
    public void ReplaceElement(ElementModel rawElement, ElementModel newElement, bool destroyOld = true, bool createView = true)
    {
        CellModel cell = grid.GetCellAt(rawElement.row, rawElement.col);
        Grid view = LevelController.Current.currGridView;
        Element oldView = view.GetElement(rawElement);
        rawElement.alternateElement = newElement;
        if (cell != null)
        {
            cell.RemoveElement();
            cell.AddElement(newElement);
        }
        else
        {
            newElement.SetPosition(rawElement.row, rawElement.col);
        }
        if (oldView != null)
        {
            if (destroyOld)
            {
                view.DestroyItem(oldView);
            }
            else
            {
                view.RemoveFromMap(oldView);
            }
        }
        if (createView && view.GetElement(newElement) == null)
        {
            view.AddItem(AssetUtility.CreateElement(newElement, false));
        }
    }

    /// <summary>As ReplaceElement; true when the old view stays to play the change.</summary>
    public bool ReplaceElementForBakeElement(ElementModel rawElement, ElementModel newElement, bool destroyOld, bool createView = true)
    {
        ReplaceElement(rawElement, newElement, destroyOld, createView);
        return !destroyOld;
    }

    public void ReplaceElementWithEffect(ElementModel rawElement, ElementModel newElement, float duration, float delay)
    {
        // at the level's end (jamming time) the leftover moves become bombs this way
        JammingTimeCmd.Source source = LevelController.Current.PlayStep == LevelPlayStep.JammingTime ? JammingTimeCmd.Source.JammingTime : JammingTimeCmd.Source.Undefined;
        _commander.AddCommand(new JammingTimeCmd(rawElement, newElement, duration, true, source), delay);
    }

    public void ReplaceElementCakeEvent(ElementModel rawElement, ElementModel newElement, float duration, float delay)
    {
        _commander.AddCommand(new JammingTimeCmd(rawElement, newElement, duration, false, JammingTimeCmd.Source.BakeEventCake), delay);
    }

    #endregion

    #region cells

    public CellModel[] GetActiveCells(GridModel gridModel, CellFilter filter, bool random = false, int maxCount = int.MaxValue)
    {
        List<CellModel> cells = new List<CellModel>();
        GridRange range = gridModel.activeRange;
        for (int r = range.minRow; r <= range.maxRow; r++)
        {
            for (int c = range.minCol; c <= range.maxCol; c++)
            {
                CellModel cell = gridModel.GetActiveCellAt(r, c);
                if (cell != null && (filter == null || filter(cell)))
                {
                    cells.Add(cell);
                }
            }
        }
        if (random)
        {
            cells.RandomShuffle();
        }
        if (cells.Count > maxCount)
        {
            cells.RemoveRange(maxCount, cells.Count - maxCount);
        }
        // none is null: the callers check for null (LevelController.CheckAndMakeIdleHint indexes what is not)
        return cells.Count > 0 ? cells.ToArray() : null;
    }

    /// <summary>The active cells holding an element of that type (and colour, unless None); with excludeDeadLock, not the locked ones.</summary>
    public CellModel[] GetActiveCells(GridModel gridModel, ElementType type, ElementColor color = ElementColor.None, bool random = false, int maxCount = int.MaxValue, bool excludeDeadLock = true)
    {
        return GetActiveCells(gridModel, (cell) => cell.element != null && cell.element.type == type
            && (color == ElementColor.None || cell.element.color == color) && (!excludeDeadLock || !cell.HasDeadLock)
            && cell.element.row == cell.row && cell.element.col == cell.col, random, maxCount);
    }

    /// <summary>The elements of that type in the grid's cells outside the active range (not yet seen).</summary>
    public ElementModel[] GetUnActiveCells(GridModel gridModel, ElementType type, ElementColor color = ElementColor.None, bool random = false, int maxCount = int.MaxValue)
    {
        List<ElementModel> elements = new List<ElementModel>();
        for (int r = 0; r < gridModel.rowSpan; r++)
        {
            for (int c = 0; c < gridModel.colSpan; c++)
            {
                CellModel cell = gridModel.GetCellAt(r, c);
                if (cell == null || gridModel.activeRange.Contains(r, c) || cell.element == null)
                {
                    continue;
                }
                ElementModel elem = cell.element;
                if (elem.type == type && (color == ElementColor.None || elem.color == color) && !elements.Contains(elem))
                {
                    elements.Add(elem);
                }
            }
        }
        if (random)
        {
            elements.RandomShuffle();
        }
        if (elements.Count > maxCount)
        {
            elements.RemoveRange(maxCount, elements.Count - maxCount);
        }
        return elements.ToArray();
    }

    /// <summary>
    /// The active cells within power steps of (row, col) in a square, the centre left out unless
    /// includeSelf; with cutCorners the square's corners lose cornerSize cells (power 1 gives the
    /// four neighbours, power 2 the 5x5 square without its four corner cells).
    /// </summary>
    public List<CellModel> GetAdjacentCells(int row, int col, int power, int minPower = 0, CellFilter filter = null, bool includeSelf = false, bool cutCorners = true, int cornerSize = 1)
    {
        List<CellModel> cells = new List<CellModel>();
        for (int r = row - power; r <= row + power; r++)
        {
            for (int c = col - power; c <= col + power; c++)
            {
                int dr = Mathf.Abs(r - row), dc = Mathf.Abs(c - col);
                if (Mathf.Max(dr, dc) < minPower || (dr == 0 && dc == 0 && !includeSelf))
                {
                    continue;
                }
                if (cutCorners && dr + dc > 2 * power - cornerSize)
                {
                    continue;
                }
                CellModel cell = grid.GetActiveCellAt(r, c);
                if (cell != null && (filter == null || filter(cell)))
                {
                    cells.Add(cell);
                }
            }
        }
        return cells;
    }

    /// <summary>Where a music note may go next: the cells its stream leads to.</summary>
    public List<CellModel> GetNextCellsForMusicNote(CellModel cell)
    {
        List<CellModel> cells = new List<CellModel>();
        if (cell.next != null)
        {
            cells.Add(cell.next);
        }
        return cells;
    }

    /// <summary>The colours the level uses, as ElementColor values.</summary>
    public static List<int> GetAllUsedColorTypes()
    {
        List<int> colors = new List<int>();
        int[] weights = GetDefaultColorWeights();
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] > 0)
            {
                colors.Add(i);
            }
        }
        return colors;
    }

    /// <summary>
    /// The weight of each colour (indexed by ElementColor) for dyeing the board: the seed's
    /// unmatch colours, else the generators' jelly colours, else the plain six.
    /// </summary>
    public static int[] GetDefaultColorWeights()
    {
        int[] weights = new int[Enum.GetNames(typeof(ElementColor)).Length];
        LevelModel level = IsInstantiated ? Instance._level : null;
        Dictionary<ElementColor, int> source = null;
        if (level != null && level.confUnmatchColors != null && level.confUnmatchColors.Count > 0)
        {
            source = level.confUnmatchColors;
        }
        else if (level != null && level.ItemGeneratorManager != null)
        {
            source = level.ItemGeneratorManager.GetAvailableElementColors();
        }
        if (source != null)
        {
            foreach (KeyValuePair<ElementColor, int> kv in source)
            {
                weights[(int)kv.Key] = kv.Value;
            }
            return weights;
        }
        for (int i = 0; i < DEFAULT_COLORS.Length; i++)
        {
            weights[(int)DEFAULT_COLORS[i]] = 1;
        }
        return weights;
    }

    #endregion

    #region props and specials

    /// <summary>
    /// Uses a prop on (row, col): the spoon hits the cell, the broom clears the row, the glove
    /// moves the chosen cell's element to the target cell. True when it was used.
    /// </summary>
    public bool UseProps(PropsType prop, CellModel cell, int row, int col, CellModel targetCell)
    {
        if (cell == null || !_isStable || !cell.CanUseProp(prop))
        {
            return false;
        }
        switch (prop)
        {
            case PropsType.Spoon:
                EliminateCell(cell, ElimSource.Bomb);
                SetCellRecvDelayTime(cell, GameConfig.ELIMINATE_TIME);
                break;
            case PropsType.Broom:
                _commander.AddCommand(new UseBroomCmd(row, col));
                break;
            case PropsType.Glove:
                if (targetCell == null)
                {
                    return false;
                }
                _commander.AddCommand(new UseGloveCmd(cell, targetCell));
                break;
            default:
                return false;
        }
        round.isUsedPropThisRound = true;
        _isStable = false;
        return true;
    }

    /// <summary>
    /// The finders that rank the cells a fish flies to: the seed's forced items first, then the
    /// level's targets by kind, the board's special pieces, and any other piece last.
    /// </summary>
    public void InitAllTargetFinders()
    {
        _targetFinders.Clear();
        FishTargetFinderModel fishModel = _level.fishTargetModel;
        bool dynamicPriority = fishModel != null && fishModel.priorityBasedOnRemainNum;
        if (fishModel != null && (fishModel.forcedElement != ElementType.None || fishModel.forcedObstacle != ObstacleType.None))
        {
            _targetFinders.Add(new CertainItemsFinder(fishModel.forcedElement, fishModel.forcedObstacle));
        }
        _targetFinders.Add(new CollectElementFinder(_level, dynamicPriority));
        _targetFinders.Add(new CollectObstacleFinder(_level, dynamicPriority));
        _targetFinders.Add(new CollectAdditionFinder(_level, dynamicPriority));
        _targetFinders.Add(new ContainerFinder(_level));
        _targetFinders.Add(new CuckooClockFinder(_level));
        _targetFinders.Add(new LawnmowerJellyFinder(_level));
        _targetFinders.Add(new PlankElementFinder(_level));
        _targetFinders.Add(new BearFinder());
        _targetFinders.Add(new DoorKeyFinder());
        _targetFinders.Add(new EnvelopeFinder());
        _targetFinders.Add(new ExitMusicNoteFinder());
        _targetFinders.Add(new PianoFinder());
        _targetFinders.Add(new PillowBagFinder());
        _targetFinders.Add(new PopcornBucketFinder());
        _targetFinders.Add(new TrainTicketFinder());
        _targetFinders.Add(new RedCarpetRollsFinder());
        _targetFinders.Add(new DefaultTargetFinder());
    }

    public void OnCameraMoveBegan()
    {
        round.isCameraMoved = true;
    }

    public bool TryRingAfterTutor()
    {
        if (grid.telephoneCurrent == null || round.isTelephoneRinged)
        {
            return false;
        }
        round.isTelephoneRinged = true;
        AddCommond(new RingNextTelephoneCmd());
        return true;
    }

    /// <summary>Clocks count the added moves up.</summary>
    public void TryTriggerClockCountUp(int value)
    {
        CellModel[] clocks = GetActiveCells(grid, ElementType.Clock, ElementColor.None, false, int.MaxValue, false);
        if (clocks != null)
        {
            AddCommond(new CountUpClockCmd(clocks, value));
        }
    }

    /// <summary>The guitar streak's boosters fly onto these cells and become bombs there.</summary>
    public void StartGuitarCmd(CellModel[] cells, List<AutoStartPropType> awards)
    {
        AddCommond(new UseGuitarStartPropCmd(cells, awards));
    }

    /// <summary>
    /// At a swap of a level that the snowball fight scores: the swaps left before its snowman throws (the
    /// config's operateCount, at least one) count down; at the last one it throws the level's snowballs.
    /// </summary>
    public void PlaySnowBallCountDown()
    {
        if (!round.isSnowBallTriggered)
        {
            round.isSnowBallTriggered = true;
            SnowBallActivityController snowBall = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
            if (snowBall == null || !CanGetLevelActivityAward(ActivityType.SnowballEvent) || snowBall.GetSnowCount(true) <= 0)
            {
                return;
            }
            int left = SwapsLeftBeforeThrow(snowBall.GetOperateCount());
            if (left > 0)
            {
                _commander.AddCommand(new SnowBallActivityCountDownCmd(left));
            }
            else if (left == 0)
            {
                AddCommond(new SnowManCmd(snowBall.GetSnowCount(true), snowBall.GetPerSnowScore()));
            }
        }
    }

    /// <summary>The animal ball's thrower, as the snowball's snowman.</summary>
    public void PlayAnimalBallCountDown()
    {
        if (!round.isAnimalBallTriggered)
        {
            round.isAnimalBallTriggered = true;
            AnimalBallActivityController animalBall = ActivityManager.Instance.GetController<AnimalBallActivityController>(ActivityType.AnimalballEvent);
            if (animalBall == null || !CanGetLevelActivityAward(ActivityType.AnimalballEvent) || animalBall.GetBallCount(true) <= 0)
            {
                return;
            }
            int left = SwapsLeftBeforeThrow(AnimalBallActivityConfig.Instance.GetOperateCount());
            if (left > 0)
            {
                _commander.AddCommand(new AnimalBallActivityCountDownCmd(left));
            }
            else if (left == 0)
            {
                AddCommond(new AnimalManCmd(animalBall.GetBallCount(true), AnimalBallActivityConfig.Instance.GetPerBallScore()));
            }
        }
    }

    bool CanGetLevelActivityAward(ActivityType type)
    {
        LevelActivityController levelActivity = LevelController.Current == null || LevelController.Current.activityManager == null
            ? null : LevelController.Current.activityManager.GetLevelActivityController(type);
        return levelActivity != null && levelActivity.CanGetAward();
    }

    /// <summary>Swaps still to make after this one (the level log counts the swaps made before it).</summary>
    int SwapsLeftBeforeThrow(int operateCount)
    {
        return Math.Max(1, operateCount) - (LevelController.Current.levelLog.SwapCount + 1);
    }

    public void OnCleanCollectionModel(CollectionModel collection)
    {
        _commander.AddCommand(new OnCollectionCleanedCmd(collection));
    }

    public void StartMouseMoveCmd(MouseModel mouse)
    {
        _commander.AddCommand(new MouseMoveCmd(mouse, new MiceHelper()));
    }

    public void RemovePillowBagCmd(ElementModel pillowBag)
    {
        grid.RemovePillowBag(pillowBag);
    }

    public void AddCollectElementForPlank(ElementModel element)
    {
        PlankModel plank = grid.GetPlank(element, true);
        if (plank != null)
        {
            _commander.AddCommand(new CollectElementForPlank(element, plank));
        }
    }

    public void AddCollectJellyForLawnmoverCmd(ElementModel element)
    {
        ElementModel lawnmower = grid.GetLawnmower(element.color);
        if (lawnmower != null)
        {
            _commander.AddCommand(new CollectJellyForLawnmower(element, lawnmower));
        }
    }

    #endregion
}
