/// <summary>
/// Gives a cell priority 900 only when it holds a bomb-clearable element under an ice layer
/// addition with a ToyUnicorn collection. Cells with an obstacle that bombs can't clear, and all
/// other cells, get -1.
/// </summary>
public class EnvelopeFinder : TargetFinder
{
    public EnvelopeFinder()
    {
        _priority = 900;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.HasObstacle() && !cell.obstacle.isElimByBomb)
        {
            return -1;
        }
        if (cell.HasElement() 
            && cell.element.isElimByBomb 
            && cell.HasAddition() 
            && cell.addition.IsIceLayer
            && cell.collectionModel != null
            && cell.collectionModel.type == CollectionType.ToyUnicorn)
        {
            return _priority;
        }

        return -1;
    }
}
