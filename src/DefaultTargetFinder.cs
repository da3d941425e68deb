/// <summary>
/// Gives the DEFAULT_TARGET priority to pretzel obstacles and to any element that is neither jelly
/// nor a firework; every other cell gets -1.
/// </summary>
public class DefaultTargetFinder : TargetFinder
{
    public DefaultTargetFinder()
    {
        _priority = DEFAULT_TARGET;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.HasObstacle() && cell.obstacle.type == ObstacleType.Pretzel)
        {
            return _priority;
        }

        if (cell.HasElement() && !cell.element.isJelly && cell.element.type != ElementType.FireWork)
        {
            return _priority;
        }

        return -1;
    }
}
