/*
 * Represents a nozzle at a board cell pointing in a config direction. targetPos adds direction.y
 * to the row and direction.x to the column, so (1,0) at row 2, column 3 gives row 2, column 4.
 */
using UnityEngine;
using System;

public class OutBubbleNozzleModel : ItemModel
{
    public Vector2 direction;

    public OutBubbleNozzleModel(OutBubbleNozzleConfig conf)
    {
        _row = conf.row;
        _col = conf.col;
        direction = conf.direction;
        _name = "OutBubbleNozzle:" + _row + "_" + _col;
    }

    public GridPosition targetPos
    {
        get
        {
            return new GridPosition(_row + (int)direction.y, _col + (int)direction.x);
        }
    }

    public override string ToString()
    {
        return _name;
    }
}
