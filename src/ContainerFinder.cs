/*
 * Gives every cell that holds a container a fixed priority of 800, and gives all other cells -1.
 */
using UnityEngine;

public class ContainerFinder : TargetFinder
{
    public ContainerFinder(LevelModel lModel)
    {
        _priority = 800;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        if (cell.HasContainer()) return _priority;
        return -1;
    }
}
