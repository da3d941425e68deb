/// <summary>
/// Gives priority 800 to a cell with neither an obstacle nor a dead lock whose element is a jelly,
/// marked jelly, cupcake or bomb that the current grid view's model reports as having a matching
/// plank. Every other cell gets -1.
/// </summary>
public class PlankElementFinder : TargetFinder
{
    private LevelModel _levelModel;
    public PlankElementFinder(LevelModel lModel)
    {
        _priority = 800;
        _levelModel = lModel;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (!cell.HasObstacle() && !cell.HasDeadLock)
        {
            ElementModel e = cell.element;
            if (e != null)
            {
                if (e.IsJellyOrMarkedJelly || e.type == ElementType.CupCake || e.type == ElementType.Bomb)
                {
                    if (LevelController.Current.currGridView.model.HasSpecifiedPlank(e))
                        return _priority;
                }
            }
        }
        return -1;
    }
}
