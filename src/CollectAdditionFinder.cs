/*
 * Targets cells without an obstacle whose addition type still has collection goals left in the
 * level. With dynamic priority on, the score rises by the remaining count, capped at 99.
 */
using UnityEngine;

public class CollectAdditionFinder : TargetFinder
{
    private LevelModel _levelModel;
    bool _dynamicPriority;

    public CollectAdditionFinder(LevelModel lModel, bool confDynamicPriority = false)
    {
        _priority = 900;
        _levelModel = lModel;
        _dynamicPriority = confDynamicPriority;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        AdditionModel additionModel = cell.addition;

        if (!cell.HasObstacle() && additionModel != null)
        {
            int nTarget = _levelModel.CheckThenGetRemainNumOfTarget(ItemType.Addition, (int)additionModel.type, ElementColor.None);

            if (nTarget > 0)
            {
                // For example, 5 left gives 905, and 150 left gives 999.
                return _dynamicPriority ? _priority + Mathf.Min(nTarget, 99) : _priority;
            }
        }
        return -1;
    }
}
