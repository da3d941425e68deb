/// <summary>
/// Gives priority 900 to any cell without jam when the fish's own cell has jam; otherwise -1.
/// </summary>
public class SprawlJamFinder :TargetFinder
{
    public SprawlJamFinder()
    {
        _priority = 900;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (fishCell.hasJam && !cell.hasJam)
        {
            return _priority;
        }

        return -1;
    }
}
