/*
 * Targets any cell whose obstacle type still has collection goals remaining, and ignores colour.
 * It scores 900, or with dynamic priority 900 plus the remaining count capped at 99; for example,
 * 3 left gives 903. Other cells get -1.
 */
using UnityEngine;

public class CollectObstacleFinder : TargetFinder
{
    private LevelModel _levelModel;
    bool _dynamicPriority;

    public CollectObstacleFinder(LevelModel lModel, bool confDynamicPriority = false)
    {
        _priority = 900;
        _levelModel = lModel;
        _dynamicPriority = confDynamicPriority;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        ObstacleModel obstacleModel = cell.obstacle;

        if (obstacleModel != null)
        {
            int nTarget = _levelModel.CheckThenGetRemainNumOfTarget(ItemType.Obstacle, (int)obstacleModel.type, ElementColor.None);

            if (nTarget > 0)
            {
                return _dynamicPriority ? _priority + Mathf.Min(nTarget, 99) : _priority;
            }
        }
        return -1;
    }
}
