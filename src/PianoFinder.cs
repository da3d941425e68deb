/// <summary>
/// Gives priority 800 to a cell with no obstacle whose element is a piano, and -1 to every other
/// cell.
/// </summary>
public class PianoFinder : TargetFinder
{
    public PianoFinder()
    {
        _priority = 800;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (!cell.HasObstacle())
        {
            ElementModel e = cell.element;
            if (e != null && e.type == ElementType.Piano)
            {
                return _priority;
            }
        }
        return -1;
    }
}
