/*
 * Targets cuckoo-clock elements on cells without an obstacle, but only while the level still has
 * clock goals remaining for that colour.
 */
using UnityEngine;

public class CuckooClockFinder : TargetFinder
{
    private LevelModel _levelModel;

    public CuckooClockFinder(LevelModel lModel)
    {
        _priority = 900;
        _levelModel = lModel;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (!cell.HasObstacle())
        {
            ElementModel elementModel = cell.element;

            if (elementModel != null && elementModel.type == ElementType.CuckooClock )
            {
                int nTarget = _levelModel.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)elementModel.type, elementModel.color);
                if (nTarget > 0)
                {
                    // A clock at hp 1 scores 901, above a clock at hp 2, which scores 900. Any
                    // other hp value is not targeted.
                    if( elementModel.hp == 2)
                    {
                        return _priority;
                    }
                    else if (elementModel.hp == 1)
                    {
                        return _priority + 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
        }

        return -1;
    }
}
