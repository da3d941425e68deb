using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* search on a grid map of rows of cells (map[row][col]), four directions, one step each.
/// A cell can be stepped on when its value is not 0; the start is always allowed. After
/// AStarSearch, astarPathList holds the cells (x = row, y = col) from the start to the goal, both
/// included, and astarPathCount their number: 0 when the goal cannot be reached.
/// </summary>
public class PathFind
{
    private static readonly int[] DROW = { -1, 1, 0, 0 };
    private static readonly int[] DCOL = { 0, 0, -1, 1 };

    public List<Vector2Int> astarPathList = new List<Vector2Int>();

    public int astarPathCount
    {
        get { return astarPathList.Count; }
    }

    public void AStarSearch(List<List<int>> map, int startRow, int startCol, int endRow, int endCol)
    {
        astarPathList.Clear();
        if (!Inside(map, startRow, startCol) || !Inside(map, endRow, endCol) || map[endRow][endCol] == 0)
        {
            return;
        }

        var start = new Vector2Int(startRow, startCol);
        var goal = new Vector2Int(endRow, endCol);
        var cost = new Dictionary<Vector2Int, int>();
        var from = new Dictionary<Vector2Int, Vector2Int>();
        var closed = new HashSet<Vector2Int>();
        var open = new List<Vector2Int>();
        cost[start] = 0;
        open.Add(start);

        while (open.Count > 0)
        {
            // The open cell of lowest cost plus distance left; the first found wins ties, so a
            // search repeats exactly.
            int best = 0;
            for (int i = 1; i < open.Count; i++)
            {
                if (cost[open[i]] + Distance(open[i], goal) < cost[open[best]] + Distance(open[best], goal))
                {
                    best = i;
                }
            }
            Vector2Int cell = open[best];
            open.RemoveAt(best);
            if (cell == goal)
            {
                for (Vector2Int c = goal; ; c = from[c])
                {
                    astarPathList.Insert(0, c);
                    if (c == start)
                    {
                        break;
                    }
                }
                return;
            }
            closed.Add(cell);

            for (int d = 0; d < 4; d++)
            {
                var next = new Vector2Int(cell.x + DROW[d], cell.y + DCOL[d]);
                if (!Inside(map, next.x, next.y) || map[next.x][next.y] == 0 || closed.Contains(next))
                {
                    continue;
                }
                int nextCost = cost[cell] + 1;
                int known;
                if (!cost.TryGetValue(next, out known))
                {
                    open.Add(next);
                }
                else if (nextCost >= known)
                {
                    continue;
                }
                cost[next] = nextCost;
                from[next] = cell;
            }
        }
    }

    private static bool Inside(List<List<int>> map, int row, int col)
    {
        return row >= 0 && row < map.Count && col >= 0 && col < map[row].Count;
    }

    private static int Distance(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }
}
