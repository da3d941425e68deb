/*
 * Keeps a level grid's camera stops and moves the camera through them in order. InitPoints must
 * run first. It sorts the grid's camera targets by predefinedId and gives each one its index and
 * cell range. InitWaterInfo and InitCameraSequenceLevelBegin read the resulting points.
 * GetNextSegment, GetPointContainCell and UpdateWaterLevel then look up stops by that index. Each
 * GridCameraPointConfig turns a cell plus a half-cell offset code into a position, derives its
 * visible cell window, and derives the lowest and highest occupied rows inside that window for
 * water levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraTrackPath
{
    /// <summary>
    /// Level-begin camera ids parsed from a '|' separated string; a negative entry marks a stop
    /// that ends its own camera move segment, and its absolute value is the id.
    /// </summary>
    public int[] cameraSequenceLevelBegin;

    private int _curCameraTarget = -1;
    private bool _isScrollType;
    public List<GridCameraPointConfig> points = new List<GridCameraPointConfig>();


    public int curCameraTarget
    {
        get { return _curCameraTarget; }
        set { _curCameraTarget = value; }
    }

    public bool HasPreview => cameraSequenceLevelBegin.Length > 1;

    public bool IsScrollType
    {
        get { return _isScrollType; }
        set { _isScrollType = value; }
    }

    /// <summary>
    /// Sets the point's water level and spreads it outward in both directions over neighbours with
    /// no configured level, stopping each side at the first point whose waterLevelConf is above -1.
    /// Example: confs [-1, 3, -1, -1, 5] with index 2 updates points 2 and 3 only.
    /// </summary>
    public void UpdateWaterLevel(int index, int waterLevel)
    {
        points[index].waterLevel = waterLevel;

        var cur = index + 1;
        var pre = index - 1;
        var cycle = 2;
        // The loop repeats while at least one side advanced in the last pass; a side that hits a
        // configured point is pushed out of range so it is never checked again.
        while (cycle > 0)
        {
            cycle = 0;
            if (cur < points.Count)
            {
                if (points[cur].waterLevelConf > -1)
                {
                    cur = points.Count;
                }
                else
                {
                    points[cur].waterLevel = waterLevel;

                    cur++;
                    cycle++;
                }
            }
            if (pre > -1)
            {
                if (points[pre].waterLevelConf > -1)
                {
                    pre = -1;
                }
                else
                {
                    points[pre].waterLevel = waterLevel;
                    pre--;
                    cycle++;
                }
            }
        }
    }

    /// <summary>
    /// An empty string falls back to the first sorted point, so InitPoints must have run. On a
    /// parse failure the array is left null and curCameraTarget is not set.
    /// </summary>
    public void InitCameraSequenceLevelBegin(string sequenceStr)
    {
        if (string.IsNullOrEmpty(sequenceStr))
        {
            cameraSequenceLevelBegin = new int[1];
            cameraSequenceLevelBegin[0] = points[0].predefinedId;
        }
        else
        {
            var split = sequenceStr.Split('|');
            cameraSequenceLevelBegin = new int[split.Length];
            for (var i = 0; i < split.Length; i++)
            {
                if (
                    !int.TryParse(split[i], out cameraSequenceLevelBegin[i]))
                {
                    MTDebug.LogError("[CameraTrackPath] InitCameraSequenceLevelBegin contain invalid charactor! + \n" + sequenceStr);
                    cameraSequenceLevelBegin = null;
                    return;
                }
            }
        }

        // The first entry may be negative (a key-stop mark), so its absolute value is the starting
        // camera id.
        curCameraTarget = Mathf.Abs(cameraSequenceLevelBegin[0]);
    }

    /// <summary>
    /// Rebuilds points in ascending predefinedId order. Each item's index is its position in that
    /// order, and cameraTargets is looked up with the id as key.
    /// </summary>
    public void InitPoints(GridModel grid)
    {
        points.Clear();
        var predefinedIds = new List<int>();
        foreach (var p in grid.cameraTargets)
        {
            predefinedIds.Add(p.Value.predefinedId);
        }
        predefinedIds.Sort();
        for (var i = 0; i < predefinedIds.Count; i++)
        {
            var item = grid.cameraTargets[predefinedIds[i]];
            item.index = i;

            item.InitRange(grid);

            points.Add(item);
        }
    }

    /// <summary>
    /// InitRange must already have run for every point, because InitWaterRange reads
    /// cellRangeBelongToThisPoint. Points with a configured level restore it relative to their
    /// lowest occupied row; the others get curWaterLevel.
    /// </summary>
    public void InitWaterInfo(GridModel grid)
    {
        var curWaterLevel = 0;
        for (var i = 0; i < points.Count; ++i)
        {
            points[i].InitWaterRange(grid);
            if (points[i].waterLevelConf > -1)
            {
                points[i].RecoverWaterLevel();
            }
            else
            {
                points[i].waterLevel = curWaterLevel;
            }
        }
    }

    public GridCameraPointConfig GetFirstSegment()
    {
        return points[0];
    }

    /// <summary>
    /// Returns null when there is only one point, when LevelController reports the current screen
    /// is not complete, when the current target id is not a known camera target, or when it is
    /// already the last point.
    /// </summary>
    public GridCameraPointConfig GetNextSegment(GridModel gm)
    {
        if (points.Count <= 1)
        {
            return null;
        }

        if (!LevelController.Current.TargetCompeleteCurrentScreen())
        {
            return null;
        }

        GridCameraPointConfig curPointConfig = null;

        if (gm.cameraTargets.TryGetValue(curCameraTarget, out curPointConfig))
        {
            if (curPointConfig.index == points.Count - 1)
            {
                return null;
            }
            return points[curPointConfig.index + 1];
        }

        return null;
    }

    /// <summary>
    /// Scans from the last point to the first, so where cell ranges overlap the higher index wins;
    /// a cell outside every range falls back to the first point.
    /// </summary>
    public GridCameraPointConfig GetPointContainCell(int row, int col)
    {
        for (var i = points.Count - 1; i >= 0; --i)
        {
            if (points[i].cellRangeBelongToThisPoint.Contains(row, col))
            {
                return points[i];
            }
        }
        return points[0];
    }
}

/// <summary>
/// One camera stop: a configured cell and half-cell offset, its position, its index in the sorted
/// path, its visible cell window and its water-level bounds.
/// </summary>
public class GridCameraPointConfig
{
    public readonly int predefinedId;
    public readonly int row;
    public readonly int col;
    public readonly int offset;
    /// <summary>
    /// A value of -1 (or below) means no configured water level. Otherwise it is an offset added to
    /// waterMinLevel.
    /// </summary>
    public readonly int waterLevelConf;

    public readonly Vector2 pos;
    public int index;
    /// <summary>
    /// Set from a negative sequence id; makes LookAtSequence end a move segment at this point.
    /// </summary>
    public bool keyPointStop;
    public GridRange cellRangeBelongToThisPoint;
    public int waterMinLevel;
    public int waterMaxLevel;
    public int waterLevel;

    public GridCameraPointConfig(int predefinedId, int row, int col, int offset, int waterLevelConf)
    {
        this.predefinedId = predefinedId;
        this.offset = offset;
        this.waterLevelConf = waterLevelConf;
        this.col = col;
        this.row = row;
        var x = (float)col;
        var y = (float)row;
        // Offset codes 1–8 shift the position by half a cell, with x as column and y as row.
        // Example: row 3, col 4, code 5 gives pos (3.5, 3.5); any other code leaves the cell
        // centre.
        switch (offset)
        {
            case 1:
                y += 0.5f;
                break;
            case 2:
                y -= 0.5f;
                break;
            case 3:
                x -= 0.5f;
                break;
            case 4:
                x += 0.5f;
                break;
            case 5:
                x -= 0.5f;
                y += 0.5f;
                break;
            case 6:
                x += 0.5f;
                y += 0.5f;
                break;
            case 7:
                x -= 0.5f;
                y -= 0.5f;
                break;
            case 8:
                x += 0.5f;
                y -= 0.5f;
                break;
            default:
                break;
        }
        pos = new Vector2(x, y);
    }

    //返回的原点值为无论在哪种分辨率下有无之前的缩放值
    public Vector2 posScaledWithBoard => pos * LevelController.Current.boardScale;

    /// <summary>
    /// Centres a cameraRowCount × cameraColCount window on pos, rounding by +0.5 and truncation,
    /// then clips it to the grid. Example: pos (6, 5), spans 9 × 8 gives top-left row (int)(5 − 4.5
    /// + 0.5) = 1, col (int)(6 − 4 + 0.5) = 2.
    /// </summary>
    public void InitRange(GridModel grid)
    {
        var rowSpan = grid.cameraRowCount;
        var colSpan = grid.cameraColCount;
        var halfRowSpan = rowSpan * 0.5f;
        var halfColSpan = colSpan * 0.5f;
        cellRangeBelongToThisPoint =
            new GridRange((int)(pos.y - halfRowSpan + 0.5f), (int)(pos.x - halfColSpan + 0.5f), rowSpan, colSpan)
                .intersection(grid.range);
    }

    public void InitWaterRange(GridModel grid)
    {
        // The starting values are deliberately inverted (min = bottom row, max = top row), so the
        // first occupied row found replaces them. If no cell is occupied, max stays below min and
        // the error below is logged.
        waterMinLevel = cellRangeBelongToThisPoint.maxRow;
        waterMaxLevel = cellRangeBelongToThisPoint.minRow;
        //横向
        for (int row0 = cellRangeBelongToThisPoint.minRow, row1 = cellRangeBelongToThisPoint.maxRow; row0 <= row1; row0++, row1--)
        {
            // Row pairs are walked from the outer edges inward: row0 goes down from the top and
            // row1 goes up from the bottom. The column scan stops early once both rows of the pair
            // have a non-null cell.
            var finded0 = false;
            var finded1 = false;
            for (int col = cellRangeBelongToThisPoint.minCol; col <= cellRangeBelongToThisPoint.maxCol; col++)
            {
                if (grid.cells[row0][col] != null)
                {
                    finded0 = true;
                    waterMinLevel = Math.Min(waterMinLevel, row0);
                }
                if (grid.cells[row1][col] != null)
                {
                    finded1 = true;
                    waterMaxLevel = Math.Max(waterMaxLevel, row1);
                }
                if (finded0 && finded1)
                {
                    break;
                }
            }
        }
        // Logs when the window has no occupied row, or when the occupied span is too short for the
        // configured level offset.
        if (waterMaxLevel < waterMinLevel || waterMaxLevel - waterMinLevel <
            waterLevelConf - 2)
        {
            MTDebug.LogError("[InitWaterRange] erroe waterMaxLevel = "
                          + waterMaxLevel + ", waterMinLevel = "
                          + waterMinLevel + ", waterLevelConf = " + waterLevelConf);
        }
    }

    public void RecoverWaterLevel()
    {
        if (waterLevelConf != -1)
        {
            // The configured level is relative to the lowest occupied row. Example: conf 2 with
            // waterMinLevel 3 gives level 5.
            waterLevel = waterLevelConf + waterMinLevel;
        }
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        var p = obj as GridCameraPointConfig;
        // Two configs count as equal when their positions match, whatever their ids.
        return p.pos == pos;
    }

    public override string ToString()
    {
        return "GridCameraPointConfig:" + pos + " " + row + ":" + col;
    }
}
