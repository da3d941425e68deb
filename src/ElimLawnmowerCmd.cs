/*
 * Drives a lawnmower element across the grid in its facing direction, clearing each cell it passes
 * and ending with a target collection. The constructor builds the path through FindPath and
 * NextCell, then works out the travel target and how long the run takes. Update then eases the
 * view along that straight line using the view's speed curve. It clears path cells in order as the
 * eased progress reaches them, and each cell is cleared only once because its entry is nulled
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 消除割草机
/// </summary>
public class ElimLawnmowerCmd : ElimElementCmd
{
    Grid _grid;
    ElementLawnmower _lawnmower;
    /// <summary>
    /// Cells ahead of the lawnmower in walking order; entries become null once cleared, and
    /// trailing null cells are trimmed when the path is built.
    /// </summary>
    LinkedList<CellModel> _path;//行进路线

    Vector3 _moveBeginLocalPos;
    Vector3 _moveTargetLocalPos;

    float _passTime;
    float _moveTime;

    public ElimLawnmowerCmd(ElementModel element) : base(element, 0)
    {
        _element = element;
        _grid = LevelController.Current.currGridView;
        _view = _grid.GetElement(_element);
        _lawnmower = _view as ElementLawnmower;

        FindPath();

        // Moves the view to the depth between item tops and effects so it draws over the cells it
        // crosses during the run.
        _lawnmower.transform.localPosition = new Vector3(_lawnmower.transform.localPosition.x, _lawnmower.transform.localPosition.y, LevelController.Current.currGridView.GetZBetweenItemTopAndEffect());

        _moveBeginLocalPos = _lawnmower.transform.localPosition;
        if (_path.Count == 0)
            _moveTargetLocalPos = _moveBeginLocalPos;
        else
            _moveTargetLocalPos = _lawnmower.transform.localPosition + new Vector3(_path.Last.Value.col - _lawnmower.model.col, _path.Last.Value.row - _lawnmower.model.row, 0);

        // 0.15 s per cell, clamped to 0.6–1.3 s unless the path is empty: 3 cells give 0.45 → 0.6
        // s, 6 cells 0.9 s, and 10 cells 1.5 → 1.3 s.
        _moveTime = _path.Count * 0.15f;
        if (_moveTime != 0)
            _moveTime = Mathf.Clamp(_moveTime, 0.6f, 1.3f);
    }

    public override void Start()
    {
        _passTime = 0;
        Engine.Instance.SetCellRecvDelayTime(_element.range, GameConfig.ELIMINATE_TIME);
    }

    public override void Update(float deltaTime)
    {
        _passTime += deltaTime;
        // Clamping lets the final check below compare for exact equality; with an empty path
        // moveTime is 0, so the command finishes on its first Update without clearing anything.
        _passTime = Mathf.Clamp(_passTime, 0, _moveTime);
        if (_moveTime != 0)
        {
            float value = _lawnmower.moveSpeedCurve.Evaluate(_passTime / _moveTime);

            _lawnmower.transform.localPosition = _moveBeginLocalPos + (_moveTargetLocalPos - _moveBeginLocalPos) * value;

            // Cells with index up to passIndex are cleared; with 4 cells and a curve value of 0.5,
            // passIndex is 2 and indexes 0–2 go, and at value 1 every cell is reached.
            int passIndex = (int)(value * _path.Count);
            LinkedListNode<CellModel> cmodel = _path.First;
            int i = 0;
            while (cmodel != null)
            {
                if (i > passIndex)
                    break;
                if (cmodel.Value != null)
                {
                    Engine.Instance.ClearCell(cmodel.Value, 0.5f);
                    // Nulling the entry keeps later frames from clearing the same cell again,
                    // because the loop always walks from the front.
                    cmodel.Value = null;
                }
                ++i;
                cmodel = cmodel.Next;
            }
        }

        if (_passTime == _moveTime)
        {
            // Collects toward the level target only while some of this element type is still
            // required.
            if (LevelController.Current.level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)_lawnmower.element.type, ElementColor.None) > 0)
            {
                int score = LevelController.Current.level.TryAddElimItemToTargets(ItemType.Element, (int)_lawnmower.element.type, ElementColor.None);
                _lawnmower.ShowCollectAnim(score);
            }
            _lawnmower.Over();
            Done();
        }

    }

    void FindPath()
    {
        _path = new LinkedList<CellModel>();
        GridPosition nextCell = NextCell(_lawnmower.row, _lawnmower.col);
        while (_grid.model.IsValidCell(nextCell.row, nextCell.col))
        {
            _path.AddLast(_grid.model.GetCellAt(nextCell));
            nextCell = NextCell(nextCell.row, nextCell.col);
        }
        // Drops null cells from the end so the last entry, used for the move target, is a real
        // cell.
        for (LinkedListNode<CellModel> it = _path.Last; it != null; it = _path.Last)
        {
            if (it.Value != null)
                break;
            else
                _path.RemoveLast();
        }
    }

    GridPosition NextCell(int row, int col)
    {
        switch (_lawnmower.element.direction)
        {
            case QuabeRex.Utils.Direction.Left:
                return new GridPosition(row, col - 1);
            case QuabeRex.Utils.Direction.Right:
                return new GridPosition(row, col + 1);
            case QuabeRex.Utils.Direction.Up:
                // Up increases the row, matching the positive y offset used for the move target.
                return new GridPosition(row + 1, col);
            case QuabeRex.Utils.Direction.Down:
                return new GridPosition(row - 1, col);
        }
            // Unknown directions are logged and then treated as Left.
            MTDebug.LogError("割草机方向不支持：" + _lawnmower.element.direction);
            return new GridPosition(row, col - 1);
    }
}
