/*
 * Marks the cells that lie on a path from a music note to an exit. Setup clears the cache and
 * resets a shared step budget. It then runs a memoized depth-first search from each active music
 * note along the cells GetNextCellsForMusicNote returns, skipping border-blocked moves.
 * GetCellPriority gives cells cached as reaching an exit 900, and 901 to the one recorded cell
 * nearest a note.
 */
using System.Collections.Generic;

public class ExitMusicNoteFinder : TargetFinder
{
    private Dictionary<CellModel, bool> _cellsBetweenMusicNotesAndExits;
    private CellModel _firstCellUnderMusicNote;
    private GridModel _grid;

    public ExitMusicNoteFinder()
    {
        _priority = 900;
        _grid = LevelController.Current.level.currentGrid;
        _cellsBetweenMusicNotesAndExits = new Dictionary<CellModel, bool>();
    }

    public override void Setup()
    {
        _cellsBetweenMusicNotesAndExits.Clear();
        CellModel[] cells = Engine.Instance.GetActiveCells(_grid, ElementType.MusicNote, ElementColor.None, true, int.MaxValue, false);
        if (cells == null)
            return;
        
        _infiniteLoop = 10000;
        _firstCellUnderMusicNote = null;
        for (int i = 0; i < cells.Length; ++i)
        {
            // Only searches made before a first cell has been recorded can record one, so later
            // notes never replace it.
            bool isHelp = _firstCellUnderMusicNote == null;
            CacheEligibleCellsFromMusicNoteToExit(cells[i], isHelp);
        }
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell)
    {
        bool priorityCell;
        if (_cellsBetweenMusicNotesAndExits.TryGetValue(cell, out priorityCell) && priorityCell)
        {
            int detaPriority = _firstCellUnderMusicNote == cell ? 1 : 0;
            return _priority + detaPriority;
        }
        
        return -1;
    }

    private int _infiniteLoop;
    private bool CacheEligibleCellsFromMusicNoteToExit(CellModel cell, bool help = false)
    {
        // The 10000-step budget is shared by all notes in one Setup. A cell still being searched
        // is not yet cached, so a cycle keeps recursing until the budget runs out, and then it
        // returns false.
        if(--_infiniteLoop < 0)
        {
            MTDebug.LogError("infiniteLoop found on musicNoteFinder!!!!");
            return false;
        }

        bool canGoToExit;
        if (_cellsBetweenMusicNotesAndExits.TryGetValue(cell, out canGoToExit))
        {
            return canGoToExit;
        }

        if (cell.isExit)
        {
            _cellsBetweenMusicNotesAndExits.Add(cell, true);
            return true;
        }

        var nextCells = Engine.Instance.GetNextCellsForMusicNote(cell);
        for (int i = nextCells.Count-1; i > -1; --i)
        {
            // A move is dropped when a border blocks the way between the two cells.
            if (_grid.IsBorderBlock(cell, nextCells[i]))
            {
                nextCells.RemoveAt(i);
            }
        }

        for (int i = 0; i < nextCells.Count; ++i)
        {
            if (CacheEligibleCellsFromMusicNoteToExit(nextCells[i], help))
            {
                _cellsBetweenMusicNotesAndExits[cell] = true;
                // Assignments happen as the recursion unwinds from the exit back toward the note.
                // The one that sticks is therefore the qualifying cell nearest the note.
                if (help && ElimFireWorkCmd.VerifyFireWorkTargetFilter(nextCells[i]))
                {
                    _firstCellUnderMusicNote = nextCells[i];
                }
                return true;
            }
        }

        _cellsBetweenMusicNotesAndExits[cell] = false;
        return false;
    }
}
