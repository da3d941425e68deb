/*
 * Collects, for each pillow, the first blocking cell below each column it spans. GetCellPriority
 * gives 800 to any collected cell and -1 to others. Because of this, Setup must run before targets
 * are scored.
 */
using System.Collections.Generic;

public class PillowBagFinder : TargetFinder
{
    private List<CellModel> _targetCellsBelowPillowBag;

    private GridModel _grid;

    public PillowBagFinder()
    {
        _priority = 800;
        _grid = LevelController.Current.level.currentGrid;
        _targetCellsBelowPillowBag = new List<CellModel>();
    }

    public override void Setup()
    {
        int i, j;
        _targetCellsBelowPillowBag.Clear();
        List<ElementModel> pillow = Engine.Instance.grid.pillowModels;
        for (i = 0; i < pillow.Count; i++)
        {
            // Each search starts two rows past the pillow's row in every column it covers. For
            // example, a pillow at row 3, column 5 with a span of 2 starts at cells (5, 5) and (5,
            // 6).
            int r = pillow[i].row + 2;
            for (j = pillow[i].col; j < pillow[i].col + pillow[i].colSpan; j++)
            {
                // The visited list ends the walk if the chain of prev cells loops back on itself.
                var circleProtector = new List<CellModel>();
                CellModel c = Engine.Instance.grid.GetActiveCellAt(r, j);
                circleProtector.Add(c);
                while (c != null)
                {
                    // Dead-locked cells are passed over and the walk goes on to the previous cell.
                    if (!c.HasDeadLock)
                    {
                        if (c.HasObstacle())
                        {
                            _targetCellsBelowPillowBag.Add(c);
                            break;
                        }

                        ElementModel ele = c.element;
                        if (ele != null)
                        {
                            if (ele.IsJellyOrMarkedJelly || ele.type == ElementType.BakeEventElement)
                            {
                                // A jelly or bake event element matching either pillow target
                                // color is skipped, and so are bombs and empty cells. The first
                                // other element or obstacle found is the target.
                                if (ele.color != pillow[i].targetColor && ele.color != pillow[i].targetColor2)
                                {
                                    _targetCellsBelowPillowBag.Add(c);
                                    break;
                                }
                            }
                            else if (ele.type != ElementType.Bomb)
                            {
                                _targetCellsBelowPillowBag.Add(c);
                                break;
                            }
                        }
                    }
                    c = c.prev;
                    if (circleProtector.Contains(c))
                        break;
                    circleProtector.Add(c);
                }
            }
        }
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (_targetCellsBelowPillowBag.Contains(cell))
        {
            return _priority;
        }
        return -1;
    }
}
