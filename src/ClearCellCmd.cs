/*
 * Clears one cell layer by layer as a step-driven command. On its first Update it records the
 * obstacle, element and addition now in the cell and adjusts special element types. On each later
 * Update whose delay has run out, it asks the engine to eliminate the cell again while any
 * recorded object is still hittable. It finishes one frame after no target is left. Per-layer hit
 * budgets cap how many eliminations each recorded object receives.
 */
using UnityEngine;
using QuabeRex.Utils;

public class ClearCellCmd : BaseCommand
{
    private CellModel _targetCell;
    private float _delay;
    private int _step;

    /// <summary>
    /// These hold the objects present at the first step. HasTargetToHit compares them by reference,
    /// so anything that moves into the cell later is never hit.
    /// </summary>
    private ElementModel _markElem;
    private ObstacleModel _markObstacle;
    private AdditionModel _markAddition;

    /// <summary>
    /// These are the remaining hits per layer. 999 leaves a layer effectively unbounded, 1 allows
    /// exactly one hit and 0 allows none, because HasTargetToHit tests with a post-decrement.
    /// </summary>
    int hitAdditionMax;
    int hitObstacleMax;
    int hitElementMax;

    float _recieveDelayTime;

    public ClearCellCmd(CellModel cell, float recieveDelayTime)
    {
        // With no cell the command finishes at once, and Update then returns early on _isDone.
        if(cell == null)
        {
            Done();
            return;
        }
        _recieveDelayTime = recieveDelayTime;
        _targetCell = cell;
        _delay = 0f;
        hitAdditionMax = hitObstacleMax = hitElementMax = 999;
        _step = 0;
        _markElem = null;
        _markObstacle = null;
        _markAddition = null;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        if(_isDone) { return; }

        // This is re-issued on every Update while the command runs, before any step logic.
        if(_recieveDelayTime > 0)
        {
            Engine.Instance.SetCellRecvDelayTime(_targetCell, _recieveDelayTime);
        }

        // _delay starts at 0, so it is already negative on the step-1 frame and Booming runs
        // immediately. Only the container pause in HasTargetToHit holds it back.
        _delay -= deltaTime;

        if(_step == 0)
        {
            StartBoom();
            _step = 1;
        }
        else if(_step == 1)
        {
            if(_delay < 0)
            {
                Booming();
            }
        }
        else
        {
            Done();
        }
    }

    void StartBoom()
    {
        _markObstacle = _targetCell.obstacle;
        _markElem = _targetCell.element;

        // When the cell has no element but its obstacle holds a hidden element, that hidden
        // element is marked, so it still counts as a target once it becomes the cell's element.
        if (_markElem == null && _markObstacle != null && _markObstacle.hidenElement != null) {
			_markElem = _markObstacle.hidenElement;
		}

        _markAddition = _targetCell.addition;

        HandleSpecialElement();
    }

    void HandleSpecialElement()
    {
        //color bomb && endless well -> hitMax = 1
        if(_markElem != null)
        {
            if(_markElem.isColorBomb || _markElem.type == ElementType.EndlessWell)
            {
                hitElementMax = 1;
            }
            else if(_markElem.type == ElementType.Alternater)
            {
                if(_markElem.isInvincible) { _markElem.isInvincible = false; }
            }
            else if(_markElem.type == ElementType.MiceBox || _markElem.type == ElementType.AntiqueBox)
            {
                _markElem.hp = 1;
            }
            else if(_markElem.IsJellyOrMarkedJelly && _markElem.color == ElementColor.MagicMirror){}
            else if(_markElem.type == ElementType.Umbrella)
            {
                _markElem.hp = 1;
                foreach (var key in _markElem.umbrellaColorsToGet)
                {
                    _markElem.umbrellaColorsGot.Add(key);
                }
                _markElem.umbrellaColorsToGet.Clear();
            }
            else if(_markElem.type == ElementType.Door)
            {
                _markElem.hp = 1;
                LevelController.Current.currGridView.model.UseSpoonOnDoor(_markElem);
            }
            else if (_markElem.type == ElementType.Lamp)
            {
                // A lamp at 1 hp gets no element hits; any other lamp gets exactly one.
                if(_markElem.hp == 1)
                {
                    hitElementMax = 0;
                }
                else
                {
					hitElementMax = 1;
				}

            }
            else if(_markElem.type == ElementType.Telephone)
            {
                _markElem.isInvincible = false;
            }
            else if(_markElem.type == ElementType.Lawnmower)
            {
                hitElementMax = 0;
                LevelController.Current.currGridView.model.UseSpoonOnLawnmower(_markElem);
                (LevelController.Current.currGridView.GetElement(_markElem) as ElementLawnmower).FullProgressValue();
            }
        }


        // A container is cut to a single hit at 1 hp. Its previous hp is kept in hpBeforeClear and
        // clearMark is set.
        if(_markObstacle != null && _markObstacle.type == ObstacleType.Container)
        {
            _markObstacle.clearMark = true;
            _markObstacle.hpBeforeClear = _markObstacle.hp;
            hitObstacleMax = 1;
            _markObstacle.hp = 1;
        }
    }

    void Booming()
    {
        if(HasTargetToHit())
        {
            Engine e = Engine.Instance;
            e.EliminateCell(_targetCell, ElimSource.Lawnmower);
            e.StartSideEliminate();
        }
        else
        {
            // Step 2 makes the next Update call Done.
            _step = 2;
        }
    }

    bool HasTargetToHit()
    {
        ObstacleModel obt = _targetCell.obstacle;
        if(obt != null && obt == _markObstacle && obt.CanUseProp(PropsType.Spoon))
        {
            // Post-decrement means a budget of 1 passes once (1 > 0) and then fails (0 > 0). The
            // obstacle is checked before the element and the addition, so it is hit first.
            if(hitObstacleMax-- > 0)
            {
                if(obt.type == ObstacleType.Container && obt.hidenElement != null)
                {
                    // This pauses the next elimination for 0.5 s when a container hides an
                    // element.
                    _delay = 0.5f;
                }
                return true;
            }
        }

        ElementModel ele = _targetCell.element;
        if(ele != null && ele == _markElem && ele.type != ElementType.MusicNote && !ele.isColorBomb && ele.CanUseProp(PropsType.Spoon))
        {
            if(hitElementMax-- > 0)
            {
                return true;
            }
        }

        AdditionModel add = _targetCell.addition;
        if(add != null && add == _markAddition && add.CanUseProp(PropsType.Spoon))
        {
            if(hitAdditionMax-- > 0)
            {
                return true;
            }
        }

        return false;
    }

    protected override void Done()
    {
        base.Done();
    }
}
