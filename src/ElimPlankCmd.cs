/*
 * Plays the elimination of a plank that covers a rectangle of cells, then clears the plank from
 * those cells. Update runs in two phases keyed on _isPlayAniming. In the first phase it polls the
 * plank view until ReadyToRun is true. It then starts the collect and elimination effects, lifts
 * the model's invincibility and calls ScaleForPlank(true) on every item view under the plank. In
 * the second phase it counts down the effect's duration before finishing. ShowMaskCell and
 * RemovePlank both walk the rectangle given by the model's row, col, rowSpan and colSpan.
 */
using QuabeRex.Actions;
using UnityEngine;

public class ElimPlankCmd : BaseCommand
{
    private PlankView _plankView;
    private PlankModel _plankModel;
    private GridModel _grid;
    private bool _isPlayAniming;
    private float _elimitLeftTime;
    /// <summary>
    /// -1 is the value used when no target is given; it is passed unchanged to ShowCollectAnim.
    /// </summary>
    private int _targetIndex = -1;
    public ElimPlankCmd(PlankModel model, GridModel grid, int targetIndex = -1)
    {
        _plankModel = model;
        _targetIndex = targetIndex;
        // The view is looked up once, here, so it must already be registered with the current grid
        // view when the command is built.
        _plankView = LevelController.Current.currGridView.GetPlank(model);
        _grid = grid;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        // Once the effect has started, each tick subtracts deltaTime from the countdown; until
        // then each tick only polls the view.
        if (_isPlayAniming)
        {
            _elimitLeftTime -= deltaTime;
            if (_elimitLeftTime <= 0f)
            {
                // The command is marked done and the cells are cleared in the same frame.
                // Resetting the flag afterwards keeps a later tick from restarting the effect.
                Done();
                RemovePlank();
                _isPlayAniming = false;
            }
        }
        else
        {
            if (_plankView.ReadyToRun)
            {
                _plankView.ShowCollectAnim(_targetIndex);
                _plankModel.isInvincible = false;
                // The countdown is whatever duration the view returns. For example, a returned 0.8
                // at 60 fps ends after about 48 ticks.
                _elimitLeftTime = _plankView.ShowElimPlankEffect();
                _isPlayAniming = true;
                ShowMaskCell();
            }
        }
    }

    /// <summary>
    /// Clears every cell from (row, col) to (row+rowSpan-1, col+colSpan-1), skipping null cells. A
    /// 2x3 plank at (4,1) clears rows 4-5 and columns 1-3.
    /// </summary>
    private void RemovePlank()
    {
        for (int i = 0; i < _plankModel.rowSpan; i++)
        {
            for (int j = 0; j < _plankModel.colSpan; j++)
            {
                CellModel cell = _grid.GetCellAt(_plankModel.row + i, _plankModel.col + j);
                if (cell != null)
                {
                    cell.RemovePlank();
                }
            }
        }
    }

    /// <summary>
    /// Walks the same rectangle column by column, with i as the column and j as the row. Each
    /// cell's items are checked in the order addition, element, obstacle, collection. A missing
    /// addition, element or obstacle view logs an error and skips the rest of that cell, including
    /// its collection. A missing collection view only logs.
    /// </summary>
    private void ShowMaskCell()
    {
        int startCol = _plankModel.col;
        int startRow = _plankModel.row;
        int totalCol = _plankModel.colSpan;
        int totalRow = _plankModel.rowSpan;
        var objects = LevelController.Current.currGridView.items;
        for (int i = startCol; i < startCol + totalCol; i++)
        {
            for (int j = startRow; j < startRow + totalRow; j++)
            {
                CellModel cell = _grid.GetCellAt(j, i);
                if (cell == null)
                {
                    continue;
                }

                if (cell.HasAddition())
                {
                    if (!objects.ContainsKey(cell.addition))
                    {
                        MTDebug.LogError(string.Format("[ElimPlankCmd.ShowMaskCell]The addition view has not exist in items! row[{0}], col[{1}]", j, i));
                        continue;
                    }
                    else
                    {
                        ItemView additionView = objects[cell.addition];
                        additionView.ScaleForPlank(true);
                    }
                }

                if (cell.HasElement())
                {
                    if (!objects.ContainsKey(cell.element))
                    {
                        MTDebug.LogError(string.Format("[ElimPlankCmd.ShowMaskCell]The element view has not exist in items! row[{0}], col[{1}]", j, i));
                        continue;
                    }
                    else
                    {
                        ItemView elementView = objects[cell.element];
                        elementView.ScaleForPlank(true);
                    }
                }

                if (cell.HasObstacle())
                {
                    if (!objects.ContainsKey(cell.obstacle))
                    {
                        // When the cell has a chain, a missing obstacle view is skipped without
                        // logging, but the continue still skips the cell's collection.
                        if(!cell.HasChain())
                            MTDebug.LogError(string.Format("[ElimPlankCmd.ShowMaskCell]The obstacle view has not exist in items! row[{0}], col[{1}]", j, i));
                        continue;
                    }
                    else
                    {
                        ItemView obstacleView = objects[cell.obstacle];
                        obstacleView.ScaleForPlank(true);
                    }
                }

                if (cell.HasCollection())
                {
                    Collection collectionView = LevelController.Current.currGridView.GetCollection(cell.collectionModel);
                    if (collectionView == null)
                    {
                        MTDebug.LogError(string.Format("[ElimPlankCmd.ShowMaskCell]The collection view has not exist in items! row[{0}], col[{1}]", j, i));
                    }
                    else
                    {
                        collectionView.ScaleForPlank(true);
                    }
                }
            }
        }
    }
}
