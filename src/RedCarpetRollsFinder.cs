/// <summary>
/// Setup sets the priority to 900 and counts the active cells on the current grid that pass
/// RedCarpetModel.VerifyFilter, treating a null result as zero. GetCellPriority gives cells passing
/// VerifyRedCarpetRollsFilter 890 while that count is above zero and 900 otherwise. Other cells get
/// -1.
/// </summary>
public class RedCarpetRollsFinder : TargetFinder
{

    private const int RED_CARPET_ROLLS_PRIORITY = 900;

    private int _redCarpetCount = 0;

    private GridModel CurGridModel
    {
        get
        {
            return LevelController.Current.level.currentGrid;
        }
    }

    public override void Setup()
    {
        Priority = RED_CARPET_ROLLS_PRIORITY;

        CellModel[] redCarpetCells = Engine.Instance.GetActiveCells(CurGridModel, RedCarpetModel.VerifyFilter, false, int.MaxValue);
        _redCarpetCount = redCarpetCells != null ? redCarpetCells.Length : 0;
    }

    private static Engine.CellFilter cmf;

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (ElementModel.VerifyRedCarpetRollsFilter(cell))
        {
            int detaPriority = _redCarpetCount > 0 ? -10 : 0;
            return _priority + detaPriority;
        }

        return -1;
    }
}
