/*
 * Matches cells against optional sets of obstacle, element, addition and collection types. A null
 * set places no constraint, while a non-null set must contain the cell's matching type. A cell
 * passes only if every configured set matches, which gives it the DEFAULT_CERTAIN_ITEMS priority;
 * otherwise it gets -1.
 */
using System;
using System.Collections.Generic;

public class CertainItemsFinder : TargetFinder
{
    private HashSet<ElementType> elemTypes = null;
    private HashSet<ObstacleType> obTypes = null;
    private HashSet<AdditionType> adiTypes = null;
    private HashSet<CollectionType> collecTypes = null;

    public CertainItemsFinder(HashSet<ObstacleType> oTypes = null, HashSet<ElementType> eTypes = null, HashSet<AdditionType> aTypes = null, HashSet<CollectionType> cTypes = null)
    {
        _priority = DEFAULT_CERTAIN_ITEMS;
        this.elemTypes = eTypes;
        this.obTypes = oTypes;
        this.adiTypes = aTypes;
        this.collecTypes = cTypes;
    }

    /// <summary>
    /// Passing None for a parameter leaves that set null, so it does not filter. For example,
    /// giving only an element type leaves the other three sets null, and any cell holding that
    /// element matches.
    /// </summary>
    public CertainItemsFinder(ElementType eType = ElementType.None, ObstacleType oType = ObstacleType.None, AdditionType aType = AdditionType.None, CollectionType cType = CollectionType.None)
    {
        _priority = DEFAULT_CERTAIN_ITEMS;
        if (eType != ElementType.None)
        {
            this.elemTypes = new HashSet<ElementType>();
            this.elemTypes.Add(eType);
        }
        if (oType != ObstacleType.None)
        {
            this.obTypes = new HashSet<ObstacleType>();
            this.obTypes.Add(oType);
        }
        if (aType != AdditionType.None)
        {
            this.adiTypes = new HashSet<AdditionType>();
            this.adiTypes.Add(aType);
        }
        if (cType != CollectionType.None)
        {
            this.collecTypes = new HashSet<CollectionType>();
            this.collecTypes.Add(cType);
        }
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (this.obTypes != null)
        {
            // A cell without an obstacle is tested as ObstacleType.None, so putting None in the
            // set lets cells with no obstacle pass this filter.
            ObstacleType oType = cell.HasObstacle() ? cell.obstacle.type : ObstacleType.None;
            if (!this.obTypes.Contains(oType))
            {
                return -1;
            }
        }

        if (this.elemTypes != null && !(cell.HasElement() && this.elemTypes.Contains(cell.element.type)))
        {
            return -1;
        }

        if (this.adiTypes != null && !(cell.HasAddition() && this.adiTypes.Contains(cell.addition.type)))
        {
            return -1;
        }

        if (this.collecTypes != null && !(cell.collectionModel != null && this.collecTypes.Contains(cell.collectionModel.type)))
        {
            return -1;
        }

        return _priority;
    }
}
