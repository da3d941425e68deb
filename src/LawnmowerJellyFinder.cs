/// <summary>
/// Gives priority 900 to a cell with no obstacle whose element is a jelly or marked jelly and whose
/// color has a matching lawnmower on the current grid view's model. Other cells get -1.
/// </summary>
public class LawnmowerJellyFinder : TargetFinder
{
    private LevelModel _levelModel;
    public LawnmowerJellyFinder(LevelModel lModel)
    {
        _priority = 900;
        _levelModel = lModel;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (!cell.HasObstacle())
        {
            ElementModel e = cell.element;
            if (e != null && e.IsJellyOrMarkedJelly)
            {
                if (LevelController.Current.currGridView.model.HasSpecifiedLawnmower(e.color))
                    return _priority;
            }
        }
        return -1;
    }
}
