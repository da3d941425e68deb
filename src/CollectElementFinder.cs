/*
 * Targets cells without an obstacle whose element type and colour still have goals remaining in
 * the level. Scoring matches the other collect finders: 900, or 900 plus the remaining count when
 * dynamic priority is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectElementFinder : TargetFinder
{
    private LevelModel _levelModel;
    bool _dynamicPriority;

    public static readonly HashSet<ElementType> nonCollectableElements = new HashSet<ElementType>()
    {
        ElementType.MusicNote,
    };

    public CollectElementFinder(LevelModel lModel, bool confDynamicPriority = false)
    {
        _levelModel = lModel;
        _priority = 900;
        _dynamicPriority = confDynamicPriority;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (!cell.HasObstacle())
        {
            ElementModel elementModel = cell.element;

            if (elementModel != null)
            {
                int nTarget = _levelModel.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)elementModel.type, elementModel.color);

                // A marked jelly with no goal of its own still counts toward plain Jelly goals of
                // the same colour, so it is checked again as Jelly.
                if (nTarget <= 0 && elementModel.type == ElementType.MarkedJelly)
                {
                    nTarget = _levelModel.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)ElementType.Jelly, elementModel.color);
                }

                if (nTarget > 0)
                {
                    // Capping at 99 keeps dynamic scores between 901 and 999.
                    return _dynamicPriority ? _priority + Mathf.Min(nTarget, 99) : _priority;
                }
            }
        }

        return -1;
    }
}
