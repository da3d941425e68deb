/// <summary>
/// Targets key elements with priority 900, but only while the current grid's sorted door list is
/// not empty.
/// </summary>
public class DoorKeyFinder : TargetFinder
{
    public DoorKeyFinder()
    {
        _priority = 900;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (LevelController.Current.currGridView.model.doorsSorted.Count == 0) return -1;

        if (cell.HasElement() && cell.element.type == ElementType.Key)
        {
            return _priority;
        }

        return -1;
    }

}
