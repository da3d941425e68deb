/*
 * Models a road drawn across board cells as a linked list of nodes, each knowing the side it is
 * entered from and the side it leaves by. A node's type follows from those sides and from whether
 * it moves the camera. NextGridPos and PreGridPos turn a side into the neighbouring cell, and the
 * reverse-direction helpers test whether a pair of sides face each other.
 */
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex;
using System.Collections.Generic;
using System;

public class RoadModel
{
    public LinkedList<RoadNodeModel> roadNodes = new LinkedList<RoadNodeModel>();
}

public class RoadNodeModel : ItemModel
{
    public enum RoadNodeType
    {
        Normal = 0,			    //普通的
        Head,				    //头
        CheckPointTail, 		// 检查点单节路径的尾巴
        CheckPointHead,			// 检查点单节路径的头
        Destination,			//路径终点
    }

    /// <summary>
    /// Each direction is a single bit (Up 2, Down 4, Left 8, Right 16), and None is zero.
    /// </summary>
    public enum NextRoadNodeDirection
    {
        None = 0,
        Up = 1 << 1,
        Down = 1 << 2,
        Left = 1 << 3,
        Right = 1 << 4
    }

    public NextRoadNodeDirection entrySide;
    public NextRoadNodeDirection exitSide;
    public RoadNodeType roadNodeType;

    /// <summary>
    /// cameraMoveToId only decides the node's type; id and the row and column in conf are not
    /// stored here, so the name uses whatever _row and _col already hold.
    /// </summary>
    public RoadNodeModel(RoadNodeConfig conf, int cameraMoveToId)
    {
        exitSide = conf.exitSide;
        entrySide = conf.entrySide;
        // The ends of the road are its head and destination; a node that moves the camera is a checkpoint.
        if (exitSide == NextRoadNodeDirection.None)
        {
            roadNodeType = RoadNodeType.Destination;
        }
        else if (entrySide == NextRoadNodeDirection.None)
        {
            roadNodeType = RoadNodeType.Head;
        }
        else if (cameraMoveToId > 0)
        {
            roadNodeType = RoadNodeType.CheckPointHead;
        }
        else
        {
            roadNodeType = RoadNodeType.Normal;
        }
        _name = "RoadNode:" + _row + "_" + _col;
    }

    //下一个的位置
    public GridPosition NextGridPos()
    {
        // Up adds 1 to the row and Down subtracts 1, so Up from row 4, column 2 leads to row 5,
        // column 2. None and unknown values give GridPosition.invalid.
        switch (exitSide)
        {
            case NextRoadNodeDirection.None:
                return GridPosition.invalid;
            case NextRoadNodeDirection.Right:
                return new GridPosition(row, col + 1);
            case NextRoadNodeDirection.Left:
                return new GridPosition(row, col - 1);
            case NextRoadNodeDirection.Down:
                return new GridPosition(row - 1, col);
            case NextRoadNodeDirection.Up:
                return new GridPosition(row + 1, col);
            default:
                return GridPosition.invalid;
        }
    }

    //上一个的位置
    public GridPosition PreGridPos()
    {
        // entrySide names the side the previous node lies on, so it maps to a cell exactly as
        // exitSide does.
        switch (entrySide)
        {
            case NextRoadNodeDirection.None:
                return GridPosition.invalid;
            case NextRoadNodeDirection.Right:
                return new GridPosition(row, col + 1);
            case NextRoadNodeDirection.Left:
                return new GridPosition(row, col - 1);
            case NextRoadNodeDirection.Down:
                return new GridPosition(row - 1, col);
            case NextRoadNodeDirection.Up:
                return new GridPosition(row + 1, col);
            default:
                return GridPosition.invalid;
        }
    }

    public override string ToString()
    {
        return _name;
    }

    public static NextRoadNodeDirection GetReverseDirection(NextRoadNodeDirection direction)
    {
        switch (direction)
        {
            case NextRoadNodeDirection.Down:
                return NextRoadNodeDirection.Up;
            case NextRoadNodeDirection.Up:
                return NextRoadNodeDirection.Down;
            case NextRoadNodeDirection.Left:
                return NextRoadNodeDirection.Right;
            case NextRoadNodeDirection.Right:
                return NextRoadNodeDirection.Left;
            case NextRoadNodeDirection.None:
                return NextRoadNodeDirection.None;
            default:
                return NextRoadNodeDirection.None;
        }
    }

    /// <summary>
    /// An exit of Right and an entry of Left count as reverse; None paired with None also counts as
    /// reverse.
    /// </summary>
    public static bool IsReverseDirection(NextRoadNodeDirection d1, NextRoadNodeDirection d2)
    {
        return GetReverseDirection(d1) == d2;
    }
}
