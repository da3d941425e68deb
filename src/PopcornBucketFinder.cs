/// <summary>
/// Setup asks GetActiveCells for cells holding a purple jelly or marked jelly and treats a null
/// result as none. GetCellPriority gives popcorn bucket cells 899 while such a purple element
/// exists and 900 otherwise. Every other cell gets -1.
/// </summary>
public class PopcornBucketFinder : TargetFinder
{
    private bool hasAnyPurpleElementOnBoard;
    private GridModel _grid;

    public PopcornBucketFinder()
    {
        hasAnyPurpleElementOnBoard = false;
        _grid = LevelController.Current.level.currentGrid;
        _priority = 900;
    }

    public override void Setup()
    {
        CellModel[] purpleElementOnboard = Engine.Instance.GetActiveCells(_grid, VerifyPurpleElement, false);
        hasAnyPurpleElementOnBoard = purpleElementOnboard != null;
    }

    private bool VerifyPurpleElement(CellModel cell)
    {
        return cell.HasElement() && cell.element.IsJellyOrMarkedJelly && cell.element.color == ElementColor.Purple;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.HasElement() && cell.element.type == ElementType.PopcornBucket)
        {
            if (hasAnyPurpleElementOnBoard)
            {
                return _priority - 1;
            }
            return _priority;
        }
        return -1;
    }
}
