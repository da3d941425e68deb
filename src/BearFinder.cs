/*
 * Scores antique boxes sitting on an antique collection at 900 when their hp is 1 and at 899
 * otherwise; every other cell gets -1.
 */
using UnityEngine;

public class BearFinder : TargetFinder
{
    public BearFinder()
    {
        _priority = 900;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.HasElement() && cell.element.type == ElementType.AntiqueBox && cell.collectionModel != null && cell.collectionModel.type == CollectionType.Antique)
        {
            if (cell.element.hp == 1)
            {
                return _priority;
            }
            return (_priority - 1);
        }
        return -1;
    }
}
