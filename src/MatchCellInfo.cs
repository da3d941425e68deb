/*
 * Works out, for one anchor cell, which forms of a C12 could be built around it, and whether a
 * swap plus recoloring of open shuffle cells can complete each form. MatchCellInfo turns the run
 * bounds a caller has set (cStart/cIndex/cEnd and rStart/rIndex/rEnd) into a free length per
 * direction. From those lengths it builds one MatchUnitFormInfo per qualifying main/sub direction
 * pair and per qualifying refused direction. For each form, UpdateFreeCellsAndLimitInfo checks
 * IsSwapable, takes the three side cells from GetSideCells and separates settled cells from cells
 * still open in shuffleInfos. It then filters candidate color keys through GetBanColors and
 * keyElements, and fills freeCells and availyKeys only when it returns true.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class MatchCellInfo
{
    public int row;
    public int col;

    /// <summary>
    /// Column span of the run through the anchor and the anchor's offset in it; the caller sets
    /// these before UpdateInfos, since the constructor only collapses the span to the anchor's own
    /// column.
    /// </summary>
    public int cStart;
    public int cIndex;
    public int cEnd;

    /// <summary>
    /// Row counterpart of the column fields: rIndex is used as the count on the Down side and the
    /// rest of the span as the count on the Up side.
    /// </summary>
    public int rStart;
    public int rIndex;
    public int rEnd;

    /// <summary>
    /// Holds Up, Right, Down and Left once UpdateInfos has run; empty before that, so no form can
    /// be built until then.
    /// </summary>
    public Dictionary<Direction, int> dirLength = new Dictionary<Direction, int>();

    /// <summary>
    /// Rebuilt from scratch on every UpdateInfos call.
    /// </summary>
    public List<MatchUnitFormInfo> matchUnitFormInfos = new List<MatchUnitFormInfo>();

    /// <summary>
    /// Both spans start with zero length, so every direction length is 0 until the caller widens
    /// the bounds.
    /// </summary>
    public MatchCellInfo(int row, int col)
    {
        this.row = row;
        this.col = col;
        this.cStart = this.cEnd = col;
        this.rStart = this.rEnd = row;

    }


    /// <summary>
    /// Must run after the span fields are set. Example: rStart 3, rEnd 7, rIndex 2 give Up 7-3-2 =
    /// 2 and Down 2; cStart = cEnd = 5 with cIndex 0 give Right 0 and Left 0.
    /// </summary>
    public void UpdateInfos()
    {
        UpdateDirLength(Direction.Up, rEnd - rStart - rIndex);
        UpdateDirLength(Direction.Right, cEnd - cStart - cIndex);
        UpdateDirLength(Direction.Down, rIndex);
        UpdateDirLength(Direction.Left, cIndex);

        UpdateAvailablyMatchUnitFormInfos();
    }

    /// <summary>
    /// Adds or overwrites, so repeated calls keep exactly one entry per direction.
    /// </summary>
    private void UpdateDirLength(Direction dir, int length)
    {
        if (!dirLength.ContainsKey(dir))
        {
            dirLength.Add(dir, length);
        }
        else
        {
            dirLength[dir] = length;
        }
    }

    /// <summary>
    /// 根据锚点方向是否小于2确定最终的可用组合方式
    /// </summary>
    void UpdateAvailablyMatchUnitFormInfos()
    {
        // Two kinds of form come out: a main direction with at least 2 free cells paired with each
        // other direction that has at least 1, and a refused direction whose three other
        // directions all have at least 1. Example: Up 2, Right 1, Down 0, Left 1 give (Up, Right),
        // (Up, Left) and refuse Down; refusing Up fails because Down is 0.
        matchUnitFormInfos.Clear();
        // Records refused directions already turned into a form, so each one is added at most
        // once.
        Dictionary<Direction, bool> cacheRemoveDirChecks = new Dictionary<Direction, bool>();
        foreach (var item in dirLength)
        {
            if (item.Value >= 2)
            {
                foreach (var o in dirLength)
                {
                    if (item.Key == o.Key)
                    {
                        continue;
                    }
                    else
                    {
                        if (o.Value >= 1)
                        {
                            var matchinfo = new MatchUnitFormInfo(this.row, this.col, item.Key, o.Key, Direction.None);
                            matchUnitFormInfos.Add(matchinfo);
                        }
                    }



                }
            }

            // Runs independently of the main-axis check above, so the same direction can appear
            // both as a main axis and as a refused one.
            if (!cacheRemoveDirChecks.ContainsKey(item.Key))
            {
                bool canRmove = true;
                foreach (var o in dirLength)
                {
                    if (item.Key == o.Key)
                    {
                        continue;
                    }
                    else
                    {
                        // Any other direction with no free cell rules out refusing this one.
                        if (o.Value < 1)
                        {
                            canRmove = false;
                            break;
                        }
                    }
                }
                if (canRmove)
                {
                    cacheRemoveDirChecks.Add(item.Key, true);
                    var matchinfo = new MatchUnitFormInfo(this.row, this.col, Direction.None, Direction.None, item.Key);
                    matchUnitFormInfos.Add(matchinfo);
                }
            }

        }

    }
}

/// <summary>
/// 基于某个锚点的一种组合方式
/// </summary>

public class MatchUnitFormInfo
{
    /// <summary>
    /// Anchor position in grid coordinates, passed as is to GetCellAt and GetCellByDirection.
    /// </summary>
    public int baseRow;
    public int baseCol;
    /// <summary>
    /// A form uses either mainDir with subDir and refuseDir None, or refuseDir alone with the other
    /// two None, as MatchCellInfo builds them.
    /// </summary>
    public Direction mainDir = Direction.None;//主轴
    public Direction subDir = Direction.None;//副轴
    public Direction refuseDir = Direction.None;//排斥轴

    //可选择的C12的交换颜色
    public List<string> availyKeys = new List<string>();

    //需要替换颜色的格子
    public List<CellModel> freeCells = new List<CellModel>();


    public MatchUnitFormInfo(int row, int col, Direction mainDir, Direction subDir, Direction refuseDir)
    {
        baseRow = row;
        baseCol = col;
        this.mainDir = mainDir;
        this.subDir = subDir;
        this.refuseDir = refuseDir;
    }

    public string DebugInfo()
    {
        return string.Format("[MatchUnitFormInfo][baseRow = {0}, baseCol = {1}, mainDir = {2}, subDir = {3}, refuseDir = {4}]", baseRow, baseCol, mainDir, subDir, refuseDir);
    }

    /// <summary>
    /// 获取当前组合方式下，侧翼的棋子
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    public List<CellModel> GetSideCells(GridModel grid)
    {
        // Collects at most three cells and adds only non-null active ones, so the count drops
        // below three whenever one is missing; UpdateFreeCellsAndLimitInfo treats that as failure.
        var cells = new List<CellModel>();
        switch (this.refuseDir)
        {
            //无排斥方向的情况下，
            case Direction.None:
                {
                    //副方向上的棋子
                    var check1 = grid.GetCellByDirection(baseRow, baseCol, this.subDir.dirToV2());
                    if (check1 != null && grid.IsActiveCell(check1))
                    {
                        cells.Add(check1);
                    }
                    //主方向的侧翼棋子：相邻2个
                    var check2 = grid.GetCellByDirection(baseRow, baseCol, this.mainDir.dirToV2());
                    // Walks steps 1 and 2 along mainDir; the second step starts from the first
                    // cell even when that cell was inactive and therefore not added.
                    for (int i = 1; i < 3; i++)
                    {
                        if (i != 1)
                        {
                            check2 = grid.GetCellByDirection(check2.row, check2.col, this.mainDir.dirToV2());
                        }
                        if (check2 != null && grid.IsActiveCell(check2))
                        {
                            cells.Add(check2);
                        }
                    }
                    break;
                }
            // With a refused direction, the side is the anchor's neighbors in the three other
            // directions, added in Up, Down, Left, Right order; for refuseDir Left that is Up,
            // Down, Right.
            default:
                {
                    //非锚点方向，找到除去排斥方向的那一侧方向
                    Direction[] allDirs =
                    {
                        Direction.Up,
                        Direction.Down,
                        Direction.Left,
                        Direction.Right
                    };
                    for (int i = 0; i < allDirs.Length; i++)
                    {
                        var dir = allDirs[i];
                        if (dir != this.refuseDir)
                        {
                            var check = grid.GetCellByDirection(baseRow, baseCol, dir.dirToV2());
                            if (check != null && grid.IsActiveCell(check))
                            {
                                cells.Add(check);
                            }
                        }
                    }
                }
                break;
        }


        return cells;
    }

    /// <summary>
    /// 获取C12可能会和周边返回的任意一个颜色对比的颜色
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    public HashSet<string> GetBanColors(GridModel grid, Dictionary<CellModel, ShuffleInfo> shuffleInfos)
    {
        // Checks the anchor cell and, for forms without a refused direction, the cell three steps
        // along mainDir; each matchable one adds its match key, and UpdateFreeCellsAndLimitInfo
        // drops those keys from its candidates.
        HashSet<string> hashSet = new HashSet<string>();
        List<CellModel> checkCells = new List<CellModel>();
        checkCells.Add(grid.GetCellAt(this.baseRow, this.baseCol));
        switch (this.refuseDir)
        {
            case Direction.None:
                {
                    checkCells.Add(grid.GetCellByDirection(this.baseRow, this.baseCol, mainDir.dirToV2() * 3));
                }
                break;
        }
        for (int i = 0; i < checkCells.Count; i++)
        {
            var checkCell = checkCells[i];
            if (checkCell != null)
            {
                // A cell with a shuffleInfos entry counts only once that entry has a newElement; a
                // cell without an entry counts by its current state.
                if (shuffleInfos.ContainsKey(checkCell))
                {
                    if (shuffleInfos[checkCell].newElement != null)
                    {
                        if (checkCell.matchable)
                        {
                            hashSet.Add(checkCell.GetMatchKey());
                        }
                    }
                }
                else
                {
                    if (checkCell.matchable)
                    {
                        hashSet.Add(checkCell.GetMatchKey());
                    }
                }

            }
        }
        return hashSet;
    }

    /// <summary>
    /// 判斷當前的組合方式鍾，是否交換了格子之後可以構成C12
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    public bool IsSwapable(GridModel grid, Dictionary<CellModel, ShuffleInfo> shuffleInfos)
    {
        // Checks run in order: anchor swappable, no border on the swap side, neighbor swappable,
        // then no closed curtain and no plank on either cell; the first failure returns false.
        var centerCell = grid.GetCellAt(this.baseRow, this.baseCol);
        if (!IsCellSwapable(centerCell,shuffleInfos))
        {
            return false;
        }

        // The swap goes toward subDir, or, when a direction is refused, toward its opposite:
        // refuseDir Left is negated to the Right vector and converted back, so the swap goes
        // Right.
        Direction dir = this.subDir;
        if (this.refuseDir != Direction.None)
        {
            dir = (-this.refuseDir.dirToV2()).v2ToDir();
        }
        //交换方向上不能有墙，且目标格子可交换
        if (grid.IsBorderBlock(this.baseRow, this.baseCol, dir))
        {
            return false;
        }
        var targetCell = grid.GetCellByDirection(this.baseRow,this.baseCol,dir.dirToV2());
        if (!IsCellSwapable(targetCell, shuffleInfos))
        {
            return false;
        }
        Vector2 dirV2 = dir.dirToV2();
        // Offsets the row by the vector's y and the column by its x, which lands on the same
        // neighbor as targetCell.
        var check3 = grid.GetCellAt(this.baseRow + (int)dirV2.y, this.baseCol + (int)dirV2.x);
        if (centerCell != null)
        {
            if (centerCell.HasCurtain && !centerCell.Curtain.isOpen)
            {
                return false;
            }
        }
        if (check3 != null)
        {
            if (check3.HasCurtain && !check3.Curtain.isOpen)
            {
                return false;
            }
        }
        if (centerCell != null && centerCell.HasPlank)
        {
            return false;
        }
        if (check3 != null && check3.HasPlank)
        {
            return false;
        }


        return true;
    }

    /// <summary>
    /// A null cell is never swappable; a cell listed in shuffleInfos counts as swappable even when
    /// its swapable flag is false.
    /// </summary>
    public bool IsCellSwapable(CellModel checkCell,Dictionary<CellModel, ShuffleInfo> shuffleInfos)
    {
        if (checkCell == null || (!shuffleInfos.ContainsKey(checkCell) && !checkCell.swapable))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 更新组合方式能构成C12时，需要替换颜色的棋子列表，和填充的颜色
    /// </summary>
    /// <returns></returns>
    public bool UpdateFreeCellsAndLimitInfo(GridModel grid, Dictionary<CellModel, ShuffleInfo> shuffleInfos, Dictionary<string, List<ElementModel>> keyElements)
    {
        //清除之前算法计算过的信息
        availyKeys.Clear();
        // Both lists are emptied before any check, so every false return leaves them empty.
        freeCells.Clear();
        //组合方式发生了变化
        if (!IsSwapable(grid, shuffleInfos))
        {
            return false;
        }
        var sideCells = GetSideCells(grid);
        // Both GetSideCells shapes yield at most three cells, so fewer than three means a side
        // cell is missing or inactive.
        if (sideCells.Count < 3)
        {
            return false;
        }

        CellModel mCell = null;
        // Walks backwards so RemoveAt never shifts entries not yet visited. A cell is settled when
        // it has no shuffleInfos entry or already has a newElement; settled cells must be
        // matchable and must match the first settled cell met in this walk (mCell). Each settled
        // cell is removed, leaving only open shuffle cells in sideCells.
        for (int i = sideCells.Count - 1; i >= 0; i--)
        {
            var checkCell = sideCells[i];
            if (!shuffleInfos.ContainsKey(checkCell) || shuffleInfos[checkCell].newElement != null)
            {
                //没有洗牌的格子，且颜色必定C12（0，1，2级）同时爆炸格子必定C12
                if (!checkCell.matchable)
                {
                    return false;
                }

                //检测洗牌的新产生组合后的组合方式能否用于当前的份位置的换色
                if (mCell == null)
                {
                    mCell = checkCell;
                }
                else
                {
                    //必须能和第一个检测出来的棋子匹配
                    if (!checkCell.CanMatch(mCell))
                    {
                        return false;
                    }
                }
                //被校验过的棋子移除
                sideCells.RemoveAt(i);
            }
        }
        // Example with mCell set: mCell has key a, both open cells list a in availyableKey,
        // keyElements[a] holds at least 2 elements and a is not banned, so availyKeys becomes [a]
        // and freeCells the two open cells.
        var banColors = GetBanColors(grid, shuffleInfos);
        //由于颜色的检测，可能已经将所有的棋子是属于洗牌
        if (sideCells.Count > 0)
        {
            //用于判断当前的C12的换色可以换什么颜色
            List<string> avaliyKeys = new List<string>();
            if (mCell == null)
            {
                //通过之前算法计算的颜色，进行颜色的比对和替换
                Dictionary<string, int> allColors = new Dictionary<string, int>();
                for (int i = 0; i < sideCells.Count; i++)
                {
                    var checkCell = sideCells[i];
                    int length = shuffleInfos[checkCell].availyableKey.Count;
                    for (int j = 0; j < length; j++)
                    {
                        var key = shuffleInfos[checkCell].availyableKey[j];
                        if (!allColors.ContainsKey(key))
                        {
                            allColors.Add(key, 1);
                        }
                        else
                        {
                            allColors[key] += 1;
                        }
                    }

                }
                foreach (var item in allColors)
                {
                    if (item.Value == sideCells.Count)
                    {
                        //当前颜色方案足够需求
                        if (keyElements[item.Key].Count >= sideCells.Count)
                        {
                            bool canUse = true;
                            if (banColors.Contains(item.Key))
                            {
                                canUse = false;
                            }
                            if (canUse)
                            {
                                avaliyKeys.Add(item.Key);
                            }
                        }
                    }
                }
            }
            else
            {
                // With a settled cell present, its key is the only candidate, because every
                // settled side cell had to match it.
                string colorKey = mCell.GetMatchKey();
                if (keyElements.ContainsKey(colorKey) && keyElements[colorKey].Count >= sideCells.Count)
                {
                    bool canUse = true;
                    if (banColors.Contains(colorKey))
                    {
                        canUse = false;
                    }
                    if (canUse)
                    {
                        // The key is added only when the loop reaches the last open cell without a
                        // miss; the first cell lacking it breaks out with nothing added.
                        for (int i = 0; i < sideCells.Count; i++)
                        {
                            //所有选取颜色必须出现在所有洗牌格子的选取颜色列表中
                            if (shuffleInfos[sideCells[i]].availyableKey.Exists(x => {
                                return x.CompareTo(colorKey) == 0;
                            }))
                            {
                                //必须所有的均可用等用颜色才算ok
                                if (i == sideCells.Count - 1)
                                {
                                    avaliyKeys.Add(colorKey);
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (avaliyKeys.Count > 0)
            {
                freeCells.AddRange(sideCells);
                availyKeys.AddRange(avaliyKeys);
                return true;
            }


        }
        return false;
    }
}
