/// <summary>
/// Base of the finders that tell a fish (or a firework) which cell to fly to: each gives a cell a
/// priority, -1 for a cell it does not want; the highest wins. Setup runs once before a search.
/// </summary>
public abstract class TargetFinder
{
    protected int _priority;

    public int priority
    {
        get { return _priority; }
    }

    public virtual void Setup()
    {
    }

    public abstract int GetCellPriority(CellModel cell, CellModel fishCell);
}
