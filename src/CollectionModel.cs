/*
 * Tracks one collectible on the board: its origin cell, its size and type from config, and the set
 * of board cells still holding its pieces. Init records the cells of its block that match the
 * type, CleanAddition removes cells as they are cleared and reports when none are left, and
 * RefreshName resyncs the name and, for antiques, the tracked cell after the position changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionModel
{
    /// <summary>
    /// dir, rowSpan, colSpan and occurrence read and write this config, while row and col are
    /// copied from it in Init and then kept here.
    /// </summary>
    private CollectionConfig _conf;

    public string name;
    public bool isCollected;
    private HashSet<GridPosition> _cellPos;
    private int _row;
    private int _col;
    public CollectionType type
    {
        get { return _conf.type; }
    }

    public Vector2 dir
    {
        get { return _conf.dir; }
        set
        {
            _conf.dir = value;
        }
    }

    public int row
    {
        get { return _row; }
        set {
            _row = value;
        }
    }
    public int col
    {
        get { return _col; }
        set {
            _col = value;
        }
    }
    public int rowSpan
    {
        get { return _conf.rowSpan; }
        set
        {
            _conf.rowSpan = value;
        }
    }
    public int colSpan
    {
        get { return _conf.colSpan; }
        set
        {
            _conf.colSpan = value;
        }
    }
    public OccurrenceType occurrence
    {
        get { return _conf.occurrence; }
        set
        {
            _conf.occurrence = value;
        }
    }

    public GridPosition pos
    {
        get
        {
            return new GridPosition(row, col);
        }
    }

    public static CollectionModel Create(CollectionConfig conf, List<List<CellModel>> cells)
    {
        CollectionModel resultModel = new CollectionModel();
        resultModel.Init(conf, cells);
        return resultModel;
    }

    /// <summary>
    /// Every cells[i][j] of the block is read, so the block must lie inside the grid. Ducks and
    /// unicorns track cells with an addition, antiques track cells whose element is an antique box,
    /// other types track none. Example: row 2, col 5, spans 2 by 1 gives the name Collection.2_5
    /// and checks (2,5) and (3,5).
    /// </summary>
    public void Init(CollectionConfig conf, List<List<CellModel>> cells)
    {
        this._conf = conf;
        this._row = conf.row;
        this._col = conf.col;
        name = "Collection." + conf.row + "_" + conf.col;
        _cellPos = new HashSet<GridPosition>();
        for (int i = conf.row; i < conf.row + conf.rowSpan; i++)
        {
            for (int j = conf.col; j < conf.col + conf.colSpan; j++)
            {
                if (cells[i][j].addition != null)
                {
                    if (type == CollectionType.ToyDuck || type == CollectionType.ToyUnicorn)
                    {
                        _cellPos.Add(new GridPosition(i, j));
                        continue;
                    }
                }
                if (cells[i][j].element != null && cells[i][j].element.isAntiqueBox)
                {
                    if (type == CollectionType.Antique)
                    {
                        _cellPos.Add(new GridPosition(i, j));
                    }
                }
            }
        }
    }
//        生成过重力之后。根据当前位置刷新名字
    public  void RefreshName()
    {
        name = "Collection." + row + "_" + col;
        // An antique is tracked by one cell, reset to its current position.
        if (type == CollectionType.Antique)
        {
            _cellPos.Clear();
            _cellPos.Add(new GridPosition(row, col));
        }
    }

    /// <summary>
    /// Returns true only when the set ends up empty and the type is a toy or antique; an untracked
    /// cell still triggers the check, and null returns false. Example: a duck over two tracked
    /// cells returns false for the first cleared cell and true for the second.
    /// </summary>
    public bool CleanAddition(CellModel curModel)
    {
        if (curModel != null)
        {
            GridPosition pos = curModel.pos;
            if (_cellPos.Contains(pos))
            {
                _cellPos.Remove(pos);
            }
            if (_cellPos.Count == 0)
            {
                if (type == CollectionType.ToyDuck || type == CollectionType.ToyUnicorn)
                {
                    return true;
                }
            }
            if (_cellPos.Count == 0)
            {
                if (type == CollectionType.Antique)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Toys and mice use their enum name; any other type gives null.
    /// </summary>
    public string GetResource()
    {
        string resource = null;
        switch (type)
        {
            case CollectionType.ToyDuck:
                resource = type.ToString();
                break;
            case CollectionType.ToyUnicorn:
                resource = type.ToString();
                break;
            case CollectionType.Mice:
                resource = type.ToString();
                break;
            case CollectionType.Antique:
                resource = "SpineAntique";
                break;
            default:
                break;
        }
        return resource;
    }

}
