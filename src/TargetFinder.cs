/// <summary>
/// Base of the finders that tell a fish (or a firework) which cell to fly to: each gives a cell a
/// priority, -1 for a cell it does not want; the highest wins. Setup runs once before a search.
/// The level's own targets rank 900 and below; the seed's forced items rank above them, any other
/// piece far below.
/// </summary>
public abstract class TargetFinder
{
    public const int DEFAULT_TARGET = 100;
    public const int DEFAULT_CERTAIN_ITEMS = 1000;

    protected int _priority;

    public int Priority
    {
        get { return _priority; }
        set { _priority = value; }
    }

    public virtual void Setup()
    {
    }

    public abstract int GetCellPriority(CellModel cell, CellModel fishCell);
}
