/*
 * Stores a bitmask per grid corner telling which of the four cells around it pass
 * CornerItemChecker, recomputed over a range by Refresh. Corners with mask 0 are not stored, so
 * GetItemID returns 0 for them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CornerItemGridModel
{
    Dictionary<GridPosition, int> _cornerItemID;

    CornerItemChecker _itemChecker;

    public CornerItemGridModel(CornerItemChecker checker)
    {
        _cornerItemID = new Dictionary<GridPosition, int>();
        _itemChecker = checker;
    }

    public CornerItemChecker itemChecker
    {
        get { return _itemChecker; }
    }

    public int GetItemID(GridPosition pos)
    {
        int id;
        if(_cornerItemID.TryGetValue(pos,out id))
        {
            return id;
        }

        return 0;
    }

    /// <summary>
    /// True when at most one bit is set. Example: 4 &amp; 3 = 0 gives true, 6 &amp; 5 = 4 gives
    /// false, and 0 gives true.
    /// </summary>
    public bool isIdAngle(int id)
    {
        return (id & (id - 1)) == 0;
    }


    // 覆盖刷新，需要多处理一列和一行的衔接位置
    public void Refresh(GridRange range)
    {
        // Growing both spans by one also covers the corners along the far edges of the range.
        GridRange nRange = new GridRange(
            range.minRow, range.minCol, range.rowSpan + 1, range.colSpan + 1);

        int minRow = nRange.minRow;
        int maxRow = nRange.maxRow;
        int minCol = nRange.minCol;
        int maxCol = nRange.maxCol; 

        for (int row = minRow; row <= maxRow; row++)
        {
            for (int col = minCol; col <= maxCol; col++)
            {
                int check_1 = _itemChecker.VerifyCornerItem(row, col - 1) ? 1 : 0;
                int check_2 = _itemChecker.VerifyCornerItem(row - 1, col - 1) ? 1 : 0;
                int check_3 = _itemChecker.VerifyCornerItem(row, col) ? 1 : 0;
                int check_4 = _itemChecker.VerifyCornerItem(row - 1, col) ? 1 : 0;
                // Bit 0 is cell (row, col-1), bit 1 (row, col), bit 2 (row-1, col-1), bit 3
                // (row-1, col). Example: only (row, col) and (row-1, col) passing gives 2 | 8 =
                // 10.
                int id = check_1 | (check_3 << 1) | (check_2 << 2) | (check_4 << 3);

                GridPosition pos1 = new GridPosition(row, col);

                int originalID;

                if (_cornerItemID.TryGetValue(pos1, out originalID))
                {
                    if(id == originalID)
                        continue;

                    _cornerItemID.Remove(pos1);
                }

                if(id == 0)
                    continue;

                _cornerItemID.Add(pos1, id);
            }
        }
    }
}
