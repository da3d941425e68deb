/*
 * Builds chain obstacles linked to lock elements and the views that draw them. Init resets every
 * chain cell's hp to zero. It then walks from each lock through side-adjacent chain cells of the
 * lock's color, creating a connector view for each linked pair and a body view for each reached
 * cell. Each chain cell's hp ends as the number of locks that reached it, and each lock's reached
 * cells are kept for GetConnectedObstacles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChainController
{
    /// <summary>
    /// Maps each lock element to the chain cells its walk reached.
    /// </summary>
    Dictionary<ElementModel, HashSet<CellModel>>_lockChainMap;
    Dictionary<GridPosition, ChainView> _chainViews;
    Vector2[] _directions;
    GridModel _grid;
    Transform _chainParent;

    string _chainViewResource = "Level/Obstacles/Chain";

    public ChainController(){}

    public void Init(GridModel grid, Transform chainParent)
    {
        _grid = grid;
        _chainParent = chainParent;

        // With no locks Init stops here and both dictionaries stay null; GetChainViewByPos allows
        // for that.
        CellModel[] locks = Engine.Instance.GetActiveCells(grid, ElementType.Lock, ElementColor.None, false, int.MaxValue, false);
        if (locks == null){
            return;
        }

        _lockChainMap = new Dictionary<ElementModel, HashSet<CellModel>>();
        _chainViews = new Dictionary<GridPosition, ChainView>();

        _directions = Engine.SIDE_DIRECTIONS;

        CellModel[] chains = Engine.Instance.GetActiveCells(grid, VerifyChainObstacle, false, int.MaxValue);
        if (chains != null)
        {
            for (int i = 0; i < chains.Length; i++)
            {
                chains[i].obstacle.hp = 0;
            }
        }

        for (int i = 0; i < locks.Length; i++)
        {
            InitChainStreamByLock(locks[i]);
        }

        ValidateChains(chains);
    }

    void ValidateChains(CellModel[] chains)
    {
        if (chains != null)
        {
            for (int i = 0; i < chains.Length; i++)
            {
                // Zero hp means no lock of matching color reached this chain.
                if (chains[i].obstacle.hp == 0)
                {
                    MTDebug.LogError("Invalid Chain found at" + chains[i].pos);
                }
            }
        }
    }

    /// <summary>
    /// Only keys added in Init exist; the dictionary indexer throws for any other element.
    /// </summary>
    public HashSet<CellModel> GetConnectedObstacles(ElementModel lockElem)
    {
        return _lockChainMap[lockElem];
    }

    bool VerifyChainObstacle(CellModel cell)
    {
        return cell.HasObstacle() && cell.obstacle.type == ObstacleType.Chain;
    }

    public ChainView GetChainViewByPos(GridPosition pos1, GridPosition pos2)
    {
        if (_chainViews == null)
            return null;
        ChainView chain;
        if (_chainViews.TryGetValue(GetChainKey(pos1, pos2), out chain))
        {
            return chain;
        }
        return null;
    }

    #region Chain
    void InitChainStreamByLock(CellModel lockCell)
    {
        // The set is also the walk's visited list, so each cell gains at most one hp per lock.
        HashSet<CellModel> subSet = new HashSet<CellModel>();
        InitChainStream(lockCell, 0, lockCell.element.color, subSet);
        foreach(CellModel cell in subSet)
        {
            cell.obstacle.hp++;
        }
        _lockChainMap.Add(lockCell.element, subSet);
    }

    /// <summary>
    /// Depth-first walk over the side directions, starting at index mainDir and wrapping so each
    /// direction is tried once; with four directions and mainDir 2 the order is 2, 3, 0, 1. A new
    /// connector also creates the neighbour's body view, and recursion follows a neighbour only on
    /// its first entry into the set.
    /// </summary>
    void InitChainStream(CellModel cell, int mainDir, ElementColor color, HashSet<CellModel> obstacles)
    {
        int dir = 0;
        int ind = mainDir;

        while (dir < _directions.Length)
        {
            Vector2 direction = _directions[ind];
            GridPosition side = new GridPosition(cell.row + (int)direction.y, cell.col + (int)direction.x);
            CellModel nextCell = _grid.GetCellAt(side);
            if (nextCell != null && nextCell.HasObstacle() &&
                nextCell.obstacle.type == ObstacleType.Chain &&
                nextCell.obstacle.color == color)
            {
                if (CreateConnectedChain(cell, nextCell, direction, color))
                {
                    CreateCellBasedChain(nextCell, direction, color);
                }
                if (!obstacles.Contains(nextCell))
                {
                    obstacles.Add(nextCell);
                    InitChainStream(nextCell, ind, color, obstacles);
                }
            }

            ind++;
            if (ind >= _directions.Length)
                ind = 0;
            dir++;
        }
    }

    bool CreateConnectedChain(CellModel fromCell, CellModel toCell, Vector2 dir, ElementColor color)
    {
        var key = GetChainKey(fromCell.pos, toCell.pos);
        if (_chainViews.ContainsKey(key))
            return false;

        // True for vertical neighbours, where the y offset is larger.
        bool rotate = Mathf.Abs(dir.x) < Mathf.Abs(dir.y);
        // Midpoint of the two cells, slightly in front at z -0.1.
        Vector3 pos = new Vector3((fromCell.col + toCell.col) * 0.5f, (fromCell.row + toCell.row) * 0.5f, -0.1f);
        AddView(pos, key, color, rotate, true);
        return true;
    }

    bool CreateCellBasedChain(CellModel cell, Vector2 dir, ElementColor color)
    {
        var key = GetChainKey(cell.pos, cell.pos);
        if (_chainViews.ContainsKey(key))
            return false;

        bool rotate = Mathf.Abs(dir.x) < Mathf.Abs(dir.y);
        Vector3 pos = new Vector3(cell.col, cell.row);
        AddView(pos, key, color, rotate, false);
        return true;
    }

    void AddView(Vector3 vec, GridPosition key, ElementColor color, bool rotate, bool connected)
    {
        GameObject chainView = AssetUtility.InstantiatePrefab(_chainViewResource);
        chainView.transform.SetParent(_chainParent);
        chainView.transform.localPosition = vec;
        chainView.transform.localScale = Vector3.one;

        var view = chainView.GetComponent<ChainView>();
        view.Init(color, rotate, connected);
        _chainViews.Add(key, view);
    }

    /// <summary>
    /// Summing the two positions makes the key order-independent: cells (2,3) and (2,4) give (4,7),
    /// and the single cell (2,3) gives (4,6). An adjacent pair always yields one odd component and
    /// a single cell two even ones, so connector keys and body keys never collide.
    /// </summary>
    GridPosition GetChainKey(GridPosition pos1, GridPosition pos2)
    {
        return new GridPosition(pos1.row + pos2.row, pos1.col + pos2.col);
    }

    #endregion              
}
