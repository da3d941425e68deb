/*
 * Groups the cells of one belt and records whether at least one of them is active in the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConveyorBelt
{
    private bool _isActive = true;
    public List<CellModel> conveyorCells;

    public ConveyorBelt()
    {
        conveyorCells = new List<CellModel>();
    }

    public bool isActive
    {
        get { return _isActive; }
    }

    public void RefreshActive(GridModel grid)
    {
        if (conveyorCells == null || conveyorCells.Count == 0)
        {
            return;
        }
        // Stops at the first active cell; an empty or null list keeps the previous value, which
        // starts as true.
        foreach (CellModel conveyorCell in conveyorCells)
        {
            if (grid.IsActiveCell(conveyorCell))
            {
                _isActive = true;
                return;
            }
        }
        _isActive = false;
    }
}
