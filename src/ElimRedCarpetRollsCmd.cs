/*
 * Rolls a red carpet outward, left and right along the row of an element's cell. It places a
 * carpet addition in each reachable cell and makes the items there jump. Start enters Waiting;
 * after 0.26 s, SetState(Rolling) spawns the roll effects and plays the sound. Each Rolling tick
 * turns elapsed time into a step count and advances _elimStep up to it. Even steps place new
 * carpets and odd steps push existing ones into their second scroll part. A side stops at the
 * first cell CanCarpet rejects. When both sides have stopped, the state becomes Done, which ends
 * the command.
 */
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElimRedCarpetRollsCmd : ElimElementCmd {
    private const string _redCarpetMovePathLeft = "Level/RedCarpetSmooth/RedCarpetMoveLeft";   
    private const string _redCarpetMovePathRight = "Level/RedCarpetSmooth/RedCarpetMoveRight";   
    /// <summary>
    /// Speed in cells per second, so JUMP_ELEMENT_TIME is the time for one cell: 1/7, about 0.143
    /// s.
    /// </summary>
    private const int REDCARPET_ROLL_SPEED = 7;
    public const float JUMP_ELEMENT_TIME = 1.0f / REDCARPET_ROLL_SPEED;

    private int _elimStep = 0;
    /// <summary>
    /// A side's flag becomes true at its first blocked cell and stays true until the next Start.
    /// </summary>
    private bool _rightDone, _leftDone;
    private RedCarpetAddition _rightLastAddedAddition;
    private RedCarpetAddition _leftLastAddedAddition;
    private RedCarpetMove _leftRoll;
    private RedCarpetMove _rightRoll;

    private GridModel CurGridModel
    {
        get
        {
            return LevelController.Current.level.currentGrid;
        }
    }

    private bool elimDone
    {
        get
        {
            return _leftDone && _rightDone;
        }
    }
    public ElimRedCarpetRollsCmd(ElementModel elementModel) : base(elementModel, 0)
    {
    }

    public override void Start()
    {
        base.Start();
        _leftDone = false;
        _rightDone = false;
        // _state starts as None, so this transition is never ignored and it resets _stateTime.
        SetState(State.Waiting);
    }

    /// <summary>
    /// Builds a roll only for a side whose neighbouring cell can take carpet; a blocked side is
    /// marked done immediately. The position uses col as x and row as y. If both sides are blocked,
    /// the Rolling loop would never run because elimDone is already true, so the centre carpet
    /// (step 0) is laid here instead.
    /// </summary>
    private void CreateRollsEffect()
    {
        Transform holder = LevelController.Current.currGridView.GetHolder(GridHolderType.RedCarpet);
        CellModel cell = CurGridModel.GetCellAt(_element.row, _element.col);
        Vector3 pos = new Vector3(cell.col, cell.row, -0.1f);

        if (CanCarpet(cell.row, cell.col - 1))
        {
            _leftRoll = SetRollsEffectProperties(_redCarpetMovePathLeft, holder, pos, true);
        }
        else
        {
            _leftDone = true;
        }

        if (CanCarpet(cell.row, cell.col + 1))
        {
            _rightRoll = SetRollsEffectProperties(_redCarpetMovePathRight, holder, pos, false);
        }
        else
        {
            _rightDone = true;
        }

        if (elimDone)
        {
            AppendAdditionByStep();
            _elimStep++;
        }
    }

    /// <summary>
    /// Instantiates the prefab under the holder at the given local position and unit scale, then
    /// returns its RedCarpetMove component.
    /// </summary>
    private RedCarpetMove SetRollsEffectProperties(string path, Transform holder, Vector3 pos, bool isLeft)
    {
        GameObject go = AssetUtility.InstantiatePrefab(path);
        go.transform.SetParent(holder, false);
        go.transform.localPosition = pos;
        go.transform.localScale = Vector3.one;

        return go.GetComponent<RedCarpetMove>();
    }

    public override void Update(float deltaTime)
    {
        // base.Update is not called; all timing runs off _stateTime, which SetState resets on
        // every transition.
        _stateTime += deltaTime;
        switch (_state)
        {
            case State.Waiting:
                if (_stateTime > 0.26f)
                    SetState(State.Rolling);
                break;
            case State.Rolling:
                // deltaPos is the number of cells each roll has travelled. curStep allows two
                // steps per cell plus a head start of two. At _stateTime 0.3 s: deltaPos = 2.1 and
                // curStep = (int)4.2 + 2 = 6, so steps 0-5 are processed. Steps 0, 2 and 4 place
                // carpets at offsets 0, 1 and 2, and steps 1, 3 and 5 advance the scroll at those
                // offsets. A long frame can run several steps in one tick.
                float deltaPos = _stateTime * REDCARPET_ROLL_SPEED;
                int curStep = (int)(deltaPos * 2) + 2;
                while (!elimDone && _elimStep < curStep)
                {
                    AppendAdditionByStep();
                    ContinueScrollAdditionByStep();
                    _elimStep++;
                }
                
                // While a side is active, its roll tracks deltaPos. On the first tick after the
                // side stops, the roll gets one last position, fades and is set to null, so that
                // branch runs only once. A roll never created stays null and is skipped.
                if(!_leftDone)
                {
                    _leftRoll.transform.localPosition = new Vector3(-deltaPos + _element.col, _element.row, -0.1f);
                }else if(_leftRoll != null)
                {
                    _leftRoll.transform.localPosition = new Vector3(-deltaPos + _element.col, _element.row, -0.1f);
                    _leftRoll.FadeAway();
                    _leftRoll = null;
                }
                if(!_rightDone)
                {
                    _rightRoll.transform.localPosition = new Vector3(deltaPos + _element.col, _element.row, -0.1f);
                }else if(_rightRoll != null)
                {
                    _rightRoll.transform.localPosition = new Vector3(deltaPos + _element.col, _element.row, -0.1f);
                    _rightRoll.FadeAway();
                    _rightRoll = null;
                }

                if (elimDone)
                {   // leftRoll can be set to null after the animation
                    SetState(State.Done);
                }
                break;
        }
    }

    private void AppendAdditionByStep()
    {
        // Step 2k handles offset k, so element column 5 at step 6 reaches columns 2 and 8.
        if ((_elimStep % 2) == 1) // append every even step
            return;

        int fromCurStep = _elimStep / 2;
        if (fromCurStep == 0)
        {
            CarpetAtCell(_element.row, _element.col, Direction.None, false);
            return;
        }
        // Carpets placed at the previous offset are told to ScrollDown before the next offset is
        // tried.
        if (_leftLastAddedAddition != null)
        {
            _leftLastAddedAddition.ScrollDown();
            _leftLastAddedAddition = null;
        }
        if (_rightLastAddedAddition != null)
        {
            _rightLastAddedAddition.ScrollDown();
            _rightLastAddedAddition = null;
        }
        int col = _element.col - fromCurStep;
        // The || keeps a stopped side stopped, even if a later cell in that direction could take
        // carpet.
        _leftDone = _leftDone || !CanCarpet(CurGridModel.GetCellAt(_element.row, col));
        if (!_leftDone)
        {
            _leftLastAddedAddition = CarpetAtCell(_element.row, col, Direction.Left, true);
        }
        col = _element.col + fromCurStep;
        _rightDone = _rightDone || !CanCarpet(CurGridModel.GetCellAt(_element.row, col));
        if (!_rightDone)
        {
            _rightLastAddedAddition = CarpetAtCell(_element.row, col, Direction.Right, true);
        }
    }

    private void ContinueScrollAdditionByStep()
    {
        // Step 2k+1 revisits offset k on each active side without a jump; step 3 revisits columns
        // element.col±1. Step 1 reaches the centre carpet, which is only advanced if it is in
        // ScrollingPart1.
        if ((_elimStep % 2) == 0)   // continue only in the odd step
            return;

        int fromCurStep = _elimStep / 2;
        int col = _element.col - fromCurStep;
        if (!_leftDone)
        {
            CarpetAtCell(_element.row, col, Direction.Left, false);
        }
        col = _element.col + fromCurStep;
        if (!_rightDone)
        {
            CarpetAtCell(_element.row, col, Direction.Right, false);
        }
    }

    /// <summary>
    /// Returns null when the cell can't take carpet. An empty cell gets a new RedCarpet model and
    /// view registered with the grid view, which starts still for the centre (Direction.None) and
    /// scrolling otherwise. An existing addition can only be a red carpet here; it is moved from
    /// ScrollingPart1 to part 2 toward dir, but only for a side direction. With jump set, the
    /// cell's items jump toward dir.
    /// </summary>
    private RedCarpetAddition CarpetAtCell(int row, int col, Direction dir, bool jump)
    {
        RedCarpetAddition lastScrollAdd = null;
        CellModel cell = CurGridModel.GetCellAt(row, col);
        if (CanCarpet(cell))
        {
            if (cell.addition == null)
            {
                cell.addition = AdditionModel.Factory.Create(AdditionType.RedCarpet);
                cell.addition.SetPosition(row, col);
                Addition addition = AssetUtility.CreateAddition(cell.addition);
                LevelController.Current.currGridView.AddItem(addition);
                lastScrollAdd = (RedCarpetAddition)addition;
                if (dir == Direction.None)
                {
                    lastScrollAdd.SetState(RedCarpetAddition.State.Still);
                }
                else
                {
                    lastScrollAdd.BeginScroll();
                }
            }
            else
            {
                lastScrollAdd = LevelController.Current.currGridView.GetAddition(cell.addition) as RedCarpetAddition;
                if (lastScrollAdd.state == RedCarpetAddition.State.ScrollingPart1 && dir != Direction.None)
                {
                    lastScrollAdd.ScrollPart2(dir == Direction.Right);
                }
            }

            if(jump)
                JumpElement(cell, dir == Direction.Left);
        }
        return lastScrollAdd;
    }

    private bool CanCarpet(int row, int col)
    {
        CellModel cell = CurGridModel.GetCellAt(row, col);
        return CanCarpet(cell);
    }

    /// <summary>
    /// A cell takes carpet only if it exists, is available, has no background and no plank, has no
    /// addition or only a red carpet, and has no element or an element that isn't steady.
    /// </summary>
    private bool CanCarpet(CellModel cell)
    {
        if (cell != null && cell.available && !cell.HasBackground
            && (cell.addition == null || cell.addition.IsRedCarpet)
            && !cell.HasPlank            
            && (cell.element == null || !cell.element.isSteady))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the jump on the chain view at the cell, on the obstacle if it is alive and on the
    /// element if it is alive. The element's strength is 1.0 when no obstacle view exists there,
    /// and 0.5 when one does, even a dead one.
    /// </summary>
    private void JumpElement(CellModel cell, bool toLeft)
    {
        if (cell == null)
            return;

        ChainController  chainController = LevelController.Current.currGridView.chainController;
        if(chainController != null)
        {
            ChainView chainView = chainController.GetChainViewByPos(cell.pos, cell.pos);
            if(chainView != null)
            {
                chainView.ShowJump(toLeft, 1.0f, cell.pos);
            }
        }

        Obstacle obs = LevelController.Current.currGridView.GetObstacle(cell.obstacle);
        if (obs != null && !obs.model.isDead)
        {
            obs.ShowJump();
        }

        Element elem = LevelController.Current.currGridView.GetElement(cell.element);
        if (elem != null && !elem.model.isDead)
        {
            elem.ShowJump(toLeft, obs == null ? 1.0f : 0.5f);
        }
    }

    /// <summary>
    /// Repeated states are ignored; any real transition resets _stateTime. Entering Rolling builds
    /// the rolls and plays the sound; entering Done finishes the command.
    /// </summary>
    private void SetState(State s)
    {
        if(s == _state)
            return;

        _state = s;
        _stateTime = 0;
        if (_state == State.Rolling)
        {
            CreateRollsEffect();
            SoundManager.Instance.PlaySoundRedCarpet();
        }
        else if (_state == State.Done)
        {   // make sure destroy after elimination
            Done();
        }
    }

    private enum State
    {
        None,
        Waiting,
        Rolling,
        Done
    }
    private State _state;
    private float _stateTime;
}
