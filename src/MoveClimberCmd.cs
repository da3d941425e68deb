/*
 * Rotates a vertical chain. The target element on the chain's first cell drops to the last
 * climber's cell, while each climber moves up one cell into the previous item's cell. Start masks
 * every item and plays the animations: the target moves down and the climbers up, with teleporter
 * directions when the target and first climber form a matched pair. Once 0.06 s have passed,
 * Update re-places the target and any climber crossing a teleporter, shaft or cross cell. After
 * 0.933 s, Done commits positions to the element, obstacle and cell models and clears the moving
 * flags.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class MoveClimberCmd : BaseCommand
{
    private const float ANIM_CLIMBER_MOVE_TIME = 0.933f;
    private const float MOVE_HALE_TIME = 0.06f;

    private GridModel _gridModel;
    private Grid _gridView;
    private Element _targetElem;
    private List<Element> _climberElems;
    private Obstacle _targetObstacle;
    private List<Obstacle> _climberObstacles;

    private float _animTime;
    /// <summary>
    /// Keeps the mid-animation re-placement in Update to a single run.
    /// </summary>
    private bool _targetPosSetOver;
    private Dictionary<Element, CellModel> _climberCrossCells;
    private Dictionary<Element, Obstacle> _climberCrossObstacles;

    public MoveClimberCmd(List<CellModel> climberTargetChain)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;

        _targetElem = _gridView.GetElement(climberTargetChain[0].element);
        _targetObstacle = _gridView.GetObstacle(climberTargetChain[0].obstacle);
        _climberElems = new List<Element>(climberTargetChain.Count - 1);
        _climberObstacles = new List<Obstacle>(climberTargetChain.Count - 1);
        for (int i = 1; i < climberTargetChain.Count; i++)
        {
            _climberElems.Add(_gridView.GetElement(climberTargetChain[i].element));
            _climberObstacles.Add(_gridView.GetObstacle(climberTargetChain[i].obstacle));
        }
    }

    public override void Start()
    {
        base.Start();
        Vector2 moveDir = Vector2.zero;
        // The target moves down by default. A matched teleporter between its cell and the first
        // climber's cell uses the in-teleporter's direction, or the out-teleporter's direction
        // reversed.
        moveDir = Vector2.down;

        CellModel cellModel = _gridModel.GetCellAt(_targetElem.row, _targetElem.col);
        CellModel firstClimber = _gridModel.GetCellAt(_climberElems[0].model.position);
        if (cellModel.IsMatchedTeleporter(firstClimber))
        {
            if (cellModel.isInTeleporter)
            {
                moveDir = cellModel.direction;
            }
            else if (cellModel.isOutTeleporter)
            {
                moveDir = -cellModel.direction;
            }
        }
        _targetElem.ShowMoveAnim(false, moveDir);
        if (_targetObstacle != null)
        {
            _targetObstacle.ShowMoveAnim(false, moveDir);
        }
        for (int i = 0; i < _climberElems.Count; i++)
        {
            Element item = _climberElems[i];
            // Every climber starts moving up; Update corrects the ones that cross.
            moveDir = Vector2.up;
            item.ShowBubbleMove(moveDir);
            item.PrepareForMask();
            item.isGridMasked = true;
            LevelController.Current.UpView(item.transform, 1);
            Obstacle obstacleView = _climberObstacles[i];
            if (obstacleView != null)
            {
                obstacleView.isGridMasked = true;
                obstacleView.ShowBubbleMove(moveDir);
                LevelController.Current.UpView(obstacleView.transform, 1);
            }
        }

        _animTime = 0;
        // Moving flags on the target and on every climber stay set until Done.
        _targetElem.element.isMoving = true;
        _targetElem.PrepareForMask();
        _targetElem.isGridMasked = true;
        foreach (var item in _climberElems)
        {
            item.element.isMoving = true;
        }
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _animTime += deltaTime;
        if (_animTime > ANIM_CLIMBER_MOVE_TIME)
        {
            Done();
        }
        else if (_animTime >= MOVE_HALE_TIME)
        {
            if (!_targetPosSetOver)
            {
                _targetPosSetOver = true;
                CellModel cell;
                Vector2 moveDir = Vector2.zero;
                int moveDeltaRow = 0;
                int moveDeltaCol = 0;
                // The target is placed one row above the last climber's cell, because down is
                // (0,-1) and row - (-1) = row + 1. It then moves down, resuming at the elapsed
                // time. Example: a last climber on row 2 puts the target on row 3.
                moveDir = Vector2.down;
                cell = _gridModel.GetCellAt(_climberElems[_climberElems.Count - 1].model.position);

                moveDeltaRow = (int)moveDir.y;
                moveDeltaCol = (int)moveDir.x;

                _targetElem.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                _targetElem.ShowMoveAnim(false, moveDir, _animTime);

                if (_targetObstacle != null)
                {
                    _targetObstacle.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                    _targetObstacle.ShowMoveAnim(false, moveDir, _animTime);
                }

                // prevCell walks the chain: the target's cell first, then each climber's cell,
                // whether or not that climber is re-placed.
                CellModel prevCell = _gridModel.GetCellAt(_targetElem.row, _targetElem.col);
                for (int i = 0; i < _climberElems.Count; i++)
                {
                    Element climberElem = _climberElems[i];
                    CellModel climberCell = _gridModel.GetCellAt(climberElem.row, climberElem.col);
                    bool matchedTeleporter = false;
                    // A climber crosses when it forms a matched teleporter with prevCell, or when
                    // the cell one row above it is a shaft or cross cell.
                    if (climberCell.IsMatchedTeleporter(prevCell))
                    {
                        matchedTeleporter = true;
                    }
                    else
                    {
                        CellModel nextClimberCell = _gridModel.GetCellAt(climberElem.row + 1, climberElem.col);
                        if (nextClimberCell != null)
                        {
                            if (nextClimberCell.isShaft || nextClimberCell.couldBeCross)
                            {
                                matchedTeleporter = true;
                            }
                        }
                    }
                    if (!matchedTeleporter)
                    {
                        prevCell = climberCell;
                        continue;
                    }

                    moveDir = Vector2.up;
                    // Only the first climber, heading into the target's cell, takes a teleporter
                    // direction: reversed for an in-teleporter, unchanged for an out-teleporter.
                    // The others keep moving up.
                    if (i == 0)  //from target to climber
                    {
                        if (prevCell.isInTeleporter)
                        {
                            moveDir = -prevCell.direction;
                        }
                        else if (prevCell.isOutTeleporter)
                        {
                            moveDir = prevCell.direction;
                        }
                    }

                    moveDeltaRow = (int)moveDir.y;
                    moveDeltaCol = (int)moveDir.x;

                    // The climber restarts one step behind prevCell along its direction and
                    // resumes its animation. Example: moving up with prevCell on row 5, it is
                    // placed on row 4.
                    cell = prevCell;
                    climberElem.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                    climberElem.ShowBubbleMove(moveDir, _animTime);

                    if (_climberObstacles[i] != null)
                    {
                        _climberObstacles[i].transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                        _climberObstacles[i].ShowMoveAnim(false, moveDir, _animTime);
                    }
                    prevCell = climberCell;
                }
            }
        }
    }

    protected override void Done()
    {
        GridModel gridModel = LevelController.Current.level.currentGrid;
        int lastIndex = _climberElems.Count - 1;
        // The last climber's cell is read before the loop moves it; it becomes the target's
        // destination.
        GridPosition targetPos = new GridPosition(_climberElems[lastIndex].row, _climberElems[lastIndex].col);

        // Going from last to first lets each climber read its neighbour's position before that
        // neighbour moves. Climber 0 reads the target's position before the target is moved.
        for (; lastIndex >= 0; lastIndex--)
        {
            Element item = _climberElems[lastIndex];
            Obstacle itemObstacle = _climberObstacles[lastIndex];
            if (lastIndex > 0)
            {
                item.model.SetPosition(_climberElems[lastIndex - 1].row, _climberElems[lastIndex - 1].col);
                // The climber stays masked only if its model is not grid-unmasked and either the
                // camera is moving or its new cell is outside the viewport.
                bool masked = !item.model.IsGridUnMasked && (GridCamera.current.isMoving
                    || !GridCamera.current.viewport.IsIn(item.model.row, item.model.col));
                item.isGridMasked = masked;
                if (itemObstacle != null)
                {
                    itemObstacle.model.SetPosition(_climberElems[lastIndex - 1].row, _climberElems[lastIndex - 1].col);
                    itemObstacle.isGridMasked = masked;
                }
                item.element.SwapMinPosWeights(_climberElems[lastIndex - 1].element);
            }
            else
            {
                item.model.SetPosition(_targetElem.row, _targetElem.col);
                bool masked = !item.model.IsGridUnMasked && (GridCamera.current.isMoving
                    || !GridCamera.current.viewport.IsIn(item.model.row, item.model.col));
                item.isGridMasked = masked;
                if (itemObstacle != null)
                {
                    itemObstacle.model.SetPosition(_targetElem.row, _targetElem.col);
                    itemObstacle.isGridMasked = masked;
                }
                item.element.SwapMinPosWeights(_targetElem.element);
            }
            item.transform.SetPositionXY(item.col, item.row, true);
            CellModel cellModel = gridModel.GetCellAt(item.row, item.col);
            cellModel.ReplaceElement(item.element);
            // The cell takes the climber's obstacle, or null when the obstacle view fails its
            // implicit bool test.
            cellModel.obstacle = itemObstacle ? itemObstacle.obstacle : null;
            LevelController.Current.currGridView.ResetItemZOrder(item);
            item.ShowStillAnim();
            if (itemObstacle != null)
            {
                itemObstacle.transform.SetPositionXY(item.col, item.row, true);
                itemObstacle.ShowStillAnim();
            }
        }
        _targetElem.model.SetPosition(targetPos.row, targetPos.col);
        // The target is always unmasked at the end, whatever the camera state.
        _targetElem.isGridMasked = false;
        _targetElem.transform.SetPositionXY(_targetElem.col, _targetElem.row, true);
        CellModel targetCellModel = gridModel.GetCellAt(_targetElem.row, _targetElem.col);
        targetCellModel.ReplaceElement(_targetElem.element);
        _targetElem.element.isMoving = false;
        foreach (var item in _climberElems)
        {
            item.element.isMoving = false;
        }
        targetCellModel.obstacle = _targetObstacle ? _targetObstacle.obstacle : null;
        _targetElem.ShowStillAnim();
        if (_targetObstacle != null)
        {
            _targetObstacle.model.SetPosition(targetPos.row, targetPos.col);
            _targetObstacle.transform.SetPositionXY(_targetElem.col, _targetElem.row, true);
            _targetObstacle.ShowStillAnim();
        }
        base.Done();
    }

    public override string ToString()
    {
        return "MoveClimberCmd";
    }
}
