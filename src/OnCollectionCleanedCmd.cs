/*
 * Eliminates each cell under a collection's row and column span as a bomb elimination, and
 * finishes inside Start.
 */
using UnityEngine;

public class OnCollectionCleanedCmd : BaseCommand
{
    CollectionModel model; GridModel _grid;
    public OnCollectionCleanedCmd(CollectionModel cmodel)
    {
        this.model = cmodel;
        this._grid = LevelController.Current.level.currentGrid;
    }

    public override void Start()
    {
        GridRange range = new GridRange(model.row, model.col, model.rowSpan, model.colSpan);

        for (int i = 0; i < model.rowSpan; i++)
        {
            for (int j = 0; j < model.colSpan; j++)
            {
                CellModel occCell = _grid.GetCellAt(range.minRow + i, range.minCol + j);
                const float DURATION = 0.334f;
                if (occCell != null)
                {
                    // Cells holding a bomb element are skipped. Every other cell, empty ones
                    // included, is eliminated and given a receive delay of 0.334.
                    if (occCell.element == null || !occCell.element.isBomb)
                    {
                        Engine.Instance.EliminateCell(occCell, ElimSource.Bomb, false);
                        Engine.Instance.SetCellRecvDelayTime(occCell, DURATION);
                    }
                }
            }
        }
        
        
        this.Done();
    }
}
