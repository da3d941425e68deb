/*
 * Subclasses decide which grid cells qualify, build a corner item object for an id, and give the
 * element type.
 */
using UnityEngine;

public abstract class CornerItemChecker
{
    protected GridModel _grid;
    public CornerItemChecker(GridModel grid)
    {
        _grid = grid;
    }

    public abstract bool VerifyCornerItem(int row, int col);
    public abstract GameObject CreateCornerItem(int id);
    public abstract ElementType BundleType();
}
