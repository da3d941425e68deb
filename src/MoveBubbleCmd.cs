/*
 * Rotates a chain of cells in one animated move. The element on the chain's first cell (the
 * target) goes to the last cell, and each bubble element shifts one cell toward the head, carrying
 * any obstacle on its cell. The constructor resolves the views, and Start picks a direction per
 * item and starts the animations. Update re-places items crossing a teleporter, shaft or cross
 * cell once 0.06 s have passed. Done, at 0.467 s, writes the new positions into the element,
 * obstacle and cell models. CheckTargetCross and CheckBubbleCross, called from Start, decide which
 * items need that re-placement.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class MoveBubbleCmd : BaseCommand
{
    private const float ANIM_BUBBLE_MOVE_TIME = 0.467f;

    private GridModel _gridModel;
    private Grid _gridView;
    /// <summary>
    /// View of the element on the chain's first cell. The chain needs at least one more cell, since
    /// Start and Done index the bubble lists.
    /// </summary>
    private Element _targetElem;
    /// <summary>
    /// Views for chain cells 1 to n-1, in chain order. The obstacle list runs parallel, has the
    /// same length and may hold nulls.
    /// </summary>
    private List<Element> _bubbleElems;
    private Obstacle _targetObstacle;
    private List<Obstacle> _bubbleObstacles;

    private float _animTime;
    /// <summary>
    /// Cell whose neighbour the target reappears next to after crossing, or null. It is cleared
    /// once Update uses it.
    /// </summary>
    private CellModel _targetCrossCell;
    /// <summary>
    /// Maps crossing bubbles to their cell's prev cell, or is null when none cross. The obstacle
    /// map uses the same keys.
    /// </summary>
    private Dictionary<Element, CellModel> _bubbleCrossCells;
    private Dictionary<Element, Obstacle> _bubbleCrossObstacles;

    /// <summary>
    /// Delay before crossing items are re-placed.
    /// </summary>
    private float _moveHalfTime = 0.06f;

    public MoveBubbleCmd(List<CellModel> bubbleTargetChain)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;

        _targetElem = _gridView.GetElement(bubbleTargetChain[0].element);
        _targetObstacle = _gridView.GetObstacle(bubbleTargetChain[0].obstacle);
        _bubbleElems = new List<Element>(bubbleTargetChain.Count - 1);
        _bubbleObstacles = new List<Obstacle>(bubbleTargetChain.Count - 1);
        for (int i = 1; i < bubbleTargetChain.Count; i++)
        {
            _bubbleElems.Add(_gridView.GetElement(bubbleTargetChain[i].element));
            _bubbleObstacles.Add(_gridView.GetObstacle(bubbleTargetChain[i].obstacle));
        }
    }

    public override void Start()
    {
        base.Start();
        int topIndex = _bubbleElems.Count - 1;
        Vector2 moveDir = Vector2.zero;
        Vector2 crossDir = Vector2.zero;
        GridPosition firstPos = new GridPosition(_targetElem.row, _targetElem.col);
        // With two or more bubbles, the target view jumps to the second-to-last bubble's cell and
        // moves one cell into the last. Example: with target (5,3) and bubbles (4,3), (3,3), it is
        // placed at (4,3) and moves along (0,-1) as (col, row).
        if (_bubbleElems.Count > 1)
        {
            firstPos.row = _bubbleElems[topIndex - 1].row;
            firstPos.col = _bubbleElems[topIndex - 1].col;
            _targetElem.transform.SetPositionXY(firstPos.col, firstPos.row, true);
            if (_targetObstacle)
            {
                _targetObstacle.transform.SetPositionXY(firstPos.col, firstPos.row, true);
            }
            moveDir.x = _bubbleElems[topIndex].col - firstPos.col;
            moveDir.y = _bubbleElems[topIndex].row - firstPos.row;
        }
        else
        {
            // With a single bubble, the target moves straight toward it.
            moveDir.x = _bubbleElems[0].col - _targetElem.col;
            moveDir.y = _bubbleElems[0].row - _targetElem.row;
        }

        // A crossing at the target's start cell replaces the direction with the cell's flow
        // direction.
        crossDir = CheckTargetCross(firstPos.row, firstPos.col);
        if (crossDir != Vector2.zero)
        {
            moveDir = crossDir;
        }

        _targetElem.ShowMoveAnim(false, moveDir);
        if (_targetObstacle != null)
        {
            _targetObstacle.ShowMoveAnim(false, moveDir);
        }
        // Each bubble moves toward the previous chain item, and the first toward the target,
        // unless it crosses. Masking and UpView lift it for the animation.
        for (; topIndex >= 0; topIndex--)
        {
            Element item = _bubbleElems[topIndex];
            crossDir = CheckBubbleCross(item, _bubbleObstacles[topIndex]);
            if (crossDir != Vector2.zero)
            {
                moveDir = crossDir;
            }
            else if (topIndex > 0)
            {
                moveDir.x = _bubbleElems[topIndex - 1].col - item.col;
                moveDir.y = _bubbleElems[topIndex - 1].row - item.row;
            }
            else
            {
                moveDir.x = _targetElem.col - item.col;
                moveDir.y = _targetElem.row - item.row;
            }
            item.isGridMasked = true;
            item.ShowBubbleMove(moveDir);
            LevelController.Current.UpView(item.transform, 1);

            Obstacle obstacleView = _bubbleObstacles[topIndex];
            if (obstacleView != null)
            {
                obstacleView.isGridMasked = true;
                obstacleView.ShowBubbleMove(moveDir);
                LevelController.Current.UpView(obstacleView.transform, 1);
            }
        }

        _animTime = 0;
        // The target's model stays flagged as moving until Done.
        _targetElem.element.isMoving = true;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        _animTime += deltaTime;
        if (_animTime >= ANIM_BUBBLE_MOVE_TIME)
        {
            Done();
        }
        else if (_targetCrossCell != null || _bubbleCrossCells != null)
        {
            if (_animTime >= _moveHalfTime)
            {
                CellModel cell;
                Vector2 moveDir = Vector2.zero;
                int moveDeltaRow = 0;
                int moveDeltaCol = 0;
                if (_targetCrossCell != null)
                {
                    cell = _targetCrossCell;
                    moveDir = cell.direction;

                    moveDeltaRow = (int)moveDir.y;
                    moveDeltaCol = (int)moveDir.x;

                    // The target restarts one cell behind the next cell along the flow and resumes
                    // its animation at the elapsed time, so it seems to leave the crossing.
                    _targetElem.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                    _targetElem.ShowMoveAnim(false, moveDir, _animTime);

                    if (_targetObstacle != null)
                    {
                        _targetObstacle.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                        _targetObstacle.ShowMoveAnim(false, moveDir, _animTime);
                    }
                    _targetCrossCell = null;
                }
                if (_bubbleCrossCells != null)
                {
                    var iter = _bubbleCrossCells.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        Element elem = iter.Current.Key;
                        cell = _bubbleCrossCells[elem];
                        // Bubbles move against the flow, so each restarts one cell past its
                        // recorded prev cell along the flow, at col + dir.x and row + dir.y.
                        moveDir = -cell.direction;
                        moveDeltaRow = (int)moveDir.y;
                        moveDeltaCol = (int)moveDir.x;

                        elem.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                        elem.ShowBubbleMove(moveDir, _animTime);

                        Obstacle obstacle = _bubbleCrossObstacles[elem];
                        if (obstacle != null)
                        {
                            obstacle.transform.SetPositionXY(cell.col - moveDeltaCol, cell.row - moveDeltaRow, true);
                            obstacle.ShowBubbleMove(moveDir, _animTime);
                        }
                    }
                    _bubbleCrossCells = null;
                    _bubbleCrossObstacles = null;
                }
            }
        }
    }

    protected override void Done()
    {
        GridModel gridModel = LevelController.Current.level.currentGrid;
        int lastIndex = _bubbleElems.Count - 1;
        // The last bubble's cell is read before the loop moves that bubble; it becomes the
        // target's destination.
        GridPosition targetPos = new GridPosition(_bubbleElems[lastIndex].row, _bubbleElems[lastIndex].col);

        // Going from last to first lets each bubble read its neighbour's position before that
        // neighbour moves. Bubble 0 reads the target's position before the target is moved further
        // down.
        for (; lastIndex >= 0; lastIndex--)
        {
            Element item = _bubbleElems[lastIndex];
            Obstacle itemObstacle = _bubbleObstacles[lastIndex];
            if (lastIndex > 0)
            {
                item.model.SetPosition(_bubbleElems[lastIndex - 1].row, _bubbleElems[lastIndex - 1].col);
                // The item stays masked only if its model is not grid-unmasked and either the
                // camera is moving or its new cell is outside the viewport.
                bool masked = !item.model.IsGridUnMasked && (GridCamera.current.isMoving
                    || !GridCamera.current.viewport.IsIn(item.model.row, item.model.col));
                item.isGridMasked = masked;
                if (itemObstacle != null)
                {
                    itemObstacle.model.SetPosition(_bubbleElems[lastIndex - 1].row, _bubbleElems[lastIndex - 1].col);
                    itemObstacle.isGridMasked = masked;
                }
                item.element.SwapMinPosWeights(_bubbleElems[lastIndex - 1].element);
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
            // The cell model takes the element and its obstacle, or null when the obstacle view
            // fails its implicit bool test.
            cellModel.ReplaceElement(item.element);
            cellModel.obstacle = itemObstacle ? itemObstacle.obstacle : null;
            LevelController.Current.currGridView.ResetItemZOrder(item);
            item.ShowStillAnim();
            if (itemObstacle != null)
            {
                itemObstacle.transform.SetPositionXY(item.col, item.row, true);
                itemObstacle.ShowStillAnim();
            }
        }
        // The target lands on the last bubble's old cell, and its moving flag is cleared.
        _targetElem.model.SetPosition(targetPos.row, targetPos.col);
        _targetElem.transform.SetPositionXY(_targetElem.col, _targetElem.row, true);
        CellModel targetCellModel = gridModel.GetCellAt(_targetElem.row, _targetElem.col);
        targetCellModel.ReplaceElement(_targetElem.element);
        _targetElem.element.isMoving = false;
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
        return "MoveBubbleCmd";
    }

    /// <summary>
    /// Tests the target's start cell. If the cell is an in-teleporter, or the next cell along its
    /// direction is a shaft or cross cell, it returns that direction and records the cell's next.
    /// Otherwise it returns zero, leaving _targetCrossCell null.
    /// </summary>
    private Vector2 CheckTargetCross(int row, int col)
    {
        Vector2 crossDir = Vector2.zero;
        _targetCrossCell = null;
        CellModel currCell = _gridModel.GetCellAt(row, col);
        Vector2 currDir = currCell.direction;
        int deltaRow = (int)currDir.y;
        int deltaCol = (int)currDir.x;
        CellModel nextCell = _gridModel.GetCellAt(row + deltaRow, col + deltaCol);
        if (currCell.isInTeleporter || (nextCell != null && (nextCell.isShaft || nextCell.couldBeCross)))
        {
            crossDir = currCell.direction;
            _targetCrossCell = currCell.next;
        }
        return crossDir;
    }

    /// <summary>
    /// Mirrors that test for a bubble: an out-teleporter, or a shaft or cross cell one step against
    /// its direction. It returns the reversed direction and records the cell's prev; Add throws on
    /// a repeated element.
    /// </summary>
    private Vector2 CheckBubbleCross(Element bubbleElem, Obstacle obstale)
    {
        Vector2 crossDir = Vector2.zero;
        CellModel currCell = _gridModel.GetCellAt(bubbleElem.row, bubbleElem.col);
        Vector2 currDir = currCell.direction;
        int deltaRow = (int)currDir.y;
        int deltaCol = (int)currDir.x;
        CellModel nextCell = _gridModel.GetCellAt(bubbleElem.row - deltaRow, bubbleElem.col - deltaCol);
        if (currCell.isOutTeleporter || (nextCell != null && (nextCell.isShaft || nextCell.couldBeCross)))
        {
            crossDir = -currCell.direction;
            if (_bubbleCrossCells == null)
            {
                _bubbleCrossCells = new Dictionary<Element, CellModel>();
                _bubbleCrossObstacles = new Dictionary<Element, Obstacle>();
            }
            _bubbleCrossCells.Add(bubbleElem, currCell.prev);
            _bubbleCrossObstacles.Add(bubbleElem, obstale);
        }
        return crossDir;
    }
}
