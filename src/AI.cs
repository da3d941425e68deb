/*
 * Decides whether a new element of a given type may spawn and which music note colors are still
 * wanted, and estimates what an elimination of a group of cells will cause. SetLevelGenerate must
 * supply the weight model first, because CanGenerateType, CanGenerateMusic and
 * GetDefaultColorWeights all read it. CanGenerateType and RecodeCreate share lastCreateRound: once
 * a music note creation is recorded for the current round step, another one is refused in that
 * step. EstimateEliminateResult checks jam spread over the group first, then each eliminated cell,
 * then the cells bordering the group, and returns the first result that is not None.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI : QuabeRex.Singleton<AI>
{
    /// <summary>
    /// Assigned only through SetLevelGenerate; when it is null, CanGenerateType allows every type
    /// and CanGenerateMusic allows nothing, each after logging an error.
    /// </summary>
    private LevelGenerateWeightModel _levelGeneratorModels;
    /// <summary>
    /// 记录上次生成该类型的回合数，暂时只客户端维护
    /// </summary>
    public Dictionary<ElementType, int> lastCreateRound;
    /// <summary>
    /// Sets the level generate.
    /// </summary>
    /// <param name="levelGeneratorModels">Level generator models.</param>
    public void SetLevelGenerate(LevelGenerateWeightModel levelGeneratorModels)
    {
        _levelGeneratorModels = levelGeneratorModels;
    }
    public void PlayHint()
    {

    }

    /// <summary>
    /// Caps how many elements of a type may be on the grid at once, counting both active cells and
    /// unactive elements against the type's maxIn from genTypeConfs; music notes get extra limits
    /// from the level targets and from the once-per-round rule.
    /// </summary>
    public bool CanGenerateType(ElementType type)
    {
        if (_levelGeneratorModels == null)
        {
            MTDebug.LogError("AI:: _levelGeneratorModels is null");
            return true;
        }
        
        // Stays 0 when the type has no entry in genTypeConfs, and a cap of 0 means no count check
        // at all below.
        int maxNumber = 0;
        for (int i = 0; i < _levelGeneratorModels.genTypeConfs.Count; i++)
        {
            if (_levelGeneratorModels.genTypeConfs[i].type == type)
            {
                maxNumber = _levelGeneratorModels.genTypeConfs[i].maxIn;
                break;
            }
        }
        // Music notes are further limited by how many the level's music note targets still need,
        // summed over every color as numReq minus numElim.
        if (type == ElementType.MusicNote)
        {
            int musicTargetCount = 0;
            List<TargetModel> targets = LevelController.Current.level.targets;
            for (int i = 0; i < targets.Count; i++)
            {
                TargetModel target = targets[i];
                if (target.type == ItemType.Element && target.subType == (int)ElementType.MusicNote)
                {
                    musicTargetCount += target.numReq - target.numElim;
                }
            }
            if (musicTargetCount > 0)
            {
                // Example: maxIn 5 with 3 notes still needed gives a cap of 3; with maxIn 0 the
                // cap is just the 3 needed notes.
                maxNumber = maxNumber > 0 ? Mathf.Min(musicTargetCount, maxNumber) : musicTargetCount;
            }
            else
            {
                // No target still wants a music note, so none is generated whatever maxIn allows.
                return false;
            }
            if (lastCreateRound != null)
            {
                int createRound;
                // TryGetValue leaves createRound at 0 when there is no entry; an entry equal to
                // the current round step, written by RecodeCreate, blocks a second music note in
                // that round.
                lastCreateRound.TryGetValue(ElementType.MusicNote, out createRound);
                if (createRound == Engine.Instance.round.step)
                {
                    return false;
                }
            }
        }

        if (maxNumber > 0)
        {
            // Elements of this type count whether they sit in active cells or are returned as
            // unactive elements; either call may return null, which counts as zero.
            CellModel[] cells = Engine.Instance.GetActiveCells(
                LevelController.Current.level.currentGrid,
                type,
                ElementColor.None,
                false,
                int.MaxValue);
            ElementModel[] elements = Engine.Instance.GetUnActiveCells(
                LevelController.Current.level.currentGrid,
                type,
                ElementColor.None,
                false,
                int.MaxValue);
            int numberInMap = 0;
            if (cells != null)
                numberInMap = cells.Length;
            if (elements != null)
                numberInMap += elements.Length;
            // Example: cap 3 with 2 active and 1 unactive on the grid gives 3, so generation is
            // refused.
            if (numberInMap >= maxNumber)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// 判断是否可以产生粒子，并且给出不同颜色的概率
    /// </summary>
    public bool CanGenerateMusic(int[] colors)
    {
        // colors is filled in place with a weight per color index; entries from Blue upward are
        // zeroed here and the entries below Blue are written by the loop near the end.
        for (int i = (int)ElementColor.Blue; i < colors.Length; i++)
        {
            colors[i] = 0;
        }
        if (_levelGeneratorModels == null)
        {
            MTDebug.LogError("AI:: _levelGeneratorModels is null");
            // Returns before the lower entries of colors are written.
            return false;
        }
        CellModel[] cells = Engine.Instance.GetActiveCells(
            LevelController.Current.level.currentGrid,
            ElementType.MusicNote,
            ElementColor.None,
            false,
            int.MaxValue);
        // One remaining-demand counter per music note color, indexed by value minus one; it starts
        // from each target's unmet count and is lowered for every note already on the grid.
        int[] musicTargetCount = new int[(int)ElementColor.Blue];
        List<TargetModel> targets = LevelController.Current.level.targets;
        for (int i = 0; i < targets.Count; i++)
        {
            TargetModel target = targets[i];
            if (target.type == ItemType.Element && target.subType == (int)ElementType.MusicNote)
            {
                musicTargetCount[(int)target.color - 1] = target.numReq - target.numElim;
            }
        }
        // Notes already on the grid, active or not, will still count toward their target, so each
        // one lowers the demand for its color.
        if (cells != null)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].element != null && cells[i].element.type == ElementType.MusicNote)
                {
                    musicTargetCount[cells[i].element.subType - 1]--;
                }
            }
        }

        ElementModel[] elements = Engine.Instance.GetUnActiveCells(
            LevelController.Current.level.currentGrid,
            ElementType.MusicNote,
            ElementColor.None,
            false,
            int.MaxValue);
        if (elements != null)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                if (elements[i].type == ElementType.MusicNote)
                {
                    musicTargetCount[elements[i].subType - 1]--;
                }
            }
        }

        bool anyColorNeeded = false;

        // Each color with demand left gets weight 1000 and every other gets 0, so only
        // still-needed colors can be picked; example: demand {2, 0, -1} gives weights {1000, 0,
        // 0}.
        for (int i = 0; i < musicTargetCount.Length; i++)
        {
            if (musicTargetCount[i] > 0)
            {
                colors[i] = 1000;
                anyColorNeeded = true;
            }
            else
            {
                colors[i] = 0;
            }
        }
        // With no demand left for any color the caller gets false, and every weight this method
        // wrote is 0.
        if (anyColorNeeded == false)
        {
            MTDebug.LogError("music color is null.");
        }
        return anyColorNeeded;
    }

    /// <summary>
    /// 获取关卡基础颜色权重
    /// </summary>
    public int[] GetDefaultColorWeights()
    {
        int[] weights = _levelGeneratorModels.levelColorWeight;
        // Requires SetLevelGenerate to have run. The level weights are shifted up by one index so
        // index 0 stays 0; example: {10, 20, 30} becomes {0, 10, 20, 30}.
        int[] colors = new int[weights.Length + 1];
        weights.CopyTo(colors, 1);
        return colors;
    }

    /// <summary>
    /// Only music note creations are recorded, keeping just the latest round per type, which
    /// CanGenerateType reads to allow one music note per round.
    /// </summary>
    public void RecodeCreate(ElementType type, int round)
    {
        if (type == ElementType.MusicNote)
        {
            if (lastCreateRound == null)
            {
                // Created lazily on the first recorded music note.
                lastCreateRound = new Dictionary<ElementType, int>();
            }
            lastCreateRound[type] = round;
        }
    }

    public EliminateResult EstimateEliminateResult(List<CellModel> cells, LevelModel level)
    {
        // Only the first grid is read, here and in the music note check of GetEliminateResult.
        if (level.grids == null || level.grids.Count < 1)
        {
            return EliminateResult.None;
        }

        GridModel gridModel = level.grids[0];

        // Collects the cells bordering the group along SIDE_DIRECTIONS, where a direction's x
        // shifts the column and y the row; each is added once, and only if it is eliminateable and
        // not part of the group.
        List<CellModel> sideCellList = new List<CellModel>();
        EliminateResult result = EliminateResult.None;
        for (int i = 0; i < cells.Count; i++)
        {
            CellModel cell = cells[i];
            for (int j = 0; j < Engine.SIDE_DIRECTIONS.Length; j++)
            {
                Vector2 dir = Engine.SIDE_DIRECTIONS[j];
                GridPosition pos = new GridPosition(cell.row + (int)dir.y, cell.col + (int)dir.x);
                CellModel sideCell = gridModel.GetCellAt(pos);
                if (sideCell != null &&
                    !cells.Contains(sideCell) &&
                    !sideCellList.Contains(sideCell) &&
                    sideCell.eliminateable)
                {
                    sideCellList.Add(sideCell);
                }
            }
        }

        // Priority order: jam spread over the whole group, then each group cell in list order,
        // then each bordering cell; the first result other than None wins.
        result = GetJamSpreadResult(cells);
        if (result != EliminateResult.None)
        {
            return result;
        }

        for (int i = 0; i < cells.Count; i++)
        {
            result = GetEliminateResult(cells[i], level.targets, level);
            if (result != EliminateResult.None)
            {
                return result;
            }
        }

        for (int i = 0; i < sideCellList.Count; i++)
        {
            // Bordering cells pass side as true, so the target element check is skipped for them.
            result = GetEliminateResult(sideCellList[i], level.targets, level, true);
            if (result != EliminateResult.None)
            {
                return result;
            }
        }
        return result;
    }

    /// <summary>
    /// Checks one cell in fixed precedence: a collection addition with hp left, then any obstacle,
    /// then fly mob and cotton candy elements, then (for group cells only) an element that matches
    /// a target, then the music note check.
    /// </summary>
    private EliminateResult GetEliminateResult(CellModel cell, List<TargetModel> targets, LevelModel level, bool side = false)
    {
        if (cell.HasAddition() && cell.HasCollection() && cell.addition.hp > 0)
        {
            return EliminateResult.CollectionCollect;
        }
        if (cell.HasObstacle())
        {
            return EliminateResult.ObstacleBreak;
        }
        if (cell.element != null)
        {
            if (cell.element.type == ElementType.FlyMob)
            {
                return EliminateResult.FlyMobCollect;
            }
            if (cell.element.type == ElementType.CottonCandy)
            {
                return EliminateResult.CottonCandyCollect;
            }
            if (targets != null)
            {
                if (!side)
                {
                    for (int i = 0; i < targets.Count; i++)
                    {
                        // A target matches when it is an element target whose subType equals the
                        // element type and whose color equals the element color.
                        if (targets[i].type == ItemType.Element
                            && targets[i].subType == (int)cell.element.type
                            && targets[i].color == cell.element.color)
                        {
                            return EliminateResult.TargetElementCollect;
                        }
                    }
                }
            }
        }

        if (isPrevMusicNote(cell, level.grids[0]))
        {
            return EliminateResult.MusicNoteMove;
        }
        return EliminateResult.None;
    }

    private EliminateResult GetJamSpreadResult(List<CellModel> cellList)
    {
        // Jam spreads only when the group mixes jam and non-jam cells; example: 1 of 3 cells with
        // jam gives JamSpread, while 0 or 3 of 3 give None.
        int n = cellList.Count;
        int connectJamCount = 0;
        for (int i = 0; i < cellList.Count; i++)
        {
            if (cellList[i].HasAddition() && cellList[i].hasJam)
            {
                connectJamCount++;
            }
        }
        if (connectJamCount > 0 && connectJamCount < n)
        {
            return EliminateResult.JamSpread;
        }
        return EliminateResult.None;
    }

    private bool isPrevMusicNote(CellModel cell, GridModel grid)
    {
        return false;
    }

    /// <summary>
    /// Memoized depth-first search: returns whether an exit cell can be reached from cell by
    /// following GetNextCellsForMusicNote, storing the answer for each cell it settles so later
    /// calls reuse it.
    /// </summary>
    private bool GetEligibleCellsFromMusicNoteCellToExit(CellModel cell, Dictionary<CellModel, bool> cellsBetweenMusicNotesAndExits)
    {
        bool matched;
        if (cellsBetweenMusicNotesAndExits.TryGetValue(cell, out matched))
        {
            return matched;
        }

        if (cell.isExit)
        {
            cellsBetweenMusicNotesAndExits.Add(cell, true);
            return true;
        }

        List<CellModel> nextCells = Engine.Instance.GetNextCellsForMusicNote(cell);
        for (int i = 0; i < nextCells.Count; i++)
        {
            CellModel nextCell = nextCells[i];
            if (GetEligibleCellsFromMusicNoteCellToExit(nextCell, cellsBetweenMusicNotesAndExits))
            {
                // Stops at the first next cell that leads to an exit; the remaining next cells are
                // not explored.
                cellsBetweenMusicNotesAndExits.Add(cell, true);
                return true;
            }
        }

        // Recorded as false only after every next cell failed.
        cellsBetweenMusicNotesAndExits.Add(cell, false);
        return false;
    }

}
