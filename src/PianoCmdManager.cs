/*
 * A lazily created singleton that coordinates every ElimPianoCmd of a level. It picks note colours
 * and targets from the active grid and keeps a list of colours already chosen, so successive
 * pianos prefer different colours. It also orders the booms: the first ready piano starts the
 * first boom, and each finished boom starts the next. When the finish after the last boom arrives,
 * all pianos eliminate together and the note callbacks run. Its lists are emptied when a level
 * starts and after that final elimination.
 */
using System;
using System.Collections.Generic;

public sealed class PianoCmdManager
{
    private static PianoCmdManager _instance;

    private int _pianoBoomCount;

    /// <summary>
    /// _pianoBoomCount indexes the next piano in this list to boom.
    /// </summary>
    private List<ElimPianoCmd> _pianoCmds = new List<ElimPianoCmd>();
    private List<ElementColor> _exceptColors = new List<ElementColor>();
    /// <summary>
    /// Because this is a set, a delegate registered twice is called once.
    /// </summary>
    private HashSet<Action> _noteCallbacks = new HashSet<Action>();

    public static PianoCmdManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PianoCmdManager();
            }
            return _instance;
        }
    }

    public PianoCmdManager()
    {
        QuabeRex.EventManager.RegisterEvent("LevelController_LEVEL_DOSTART_EVENT", Reset);
    }

    ~PianoCmdManager()
    {
        QuabeRex.EventManager.UnregisterEvent("LevelController_LEVEL_DOSTART_EVENT", Reset);
    }

    private void Reset()
    {
        _pianoCmds.Clear();
        _exceptColors.Clear();
        _noteCallbacks.Clear();
        _pianoBoomCount = 0;
    }

    public void RegPianoCmd(ElimPianoCmd cmd)
    {
        _pianoCmds.Add(cmd);
    }

    public void RegNoteCallback(Action callback)
    {
        _noteCallbacks.Add(callback);
    }

    /// <summary>
    /// Counts eligible cells per shown colour over the inclusive active range, skipping excluded
    /// colours, and returns the most common one. On a tie, the colour the dictionary yields first
    /// wins. Example: red 5 and blue 7 with blue excluded gives red.
    /// </summary>
    public ElementColor GetMajorColor(bool checkExcept = true)
    {
        Dictionary<ElementColor, int> colorDict = new Dictionary<ElementColor, int>();

        GridModel gridModel = LevelController.Current.level.currentGrid;
        int minRow = gridModel.activeRange.minRow;
        int maxRow = gridModel.activeRange.maxRow;
        int minCol = gridModel.activeRange.minCol;
        int maxCol = gridModel.activeRange.maxCol;
        for (int i = minRow; i <= maxRow; i++)
        {
            for (int j = minCol; j <= maxCol; j++)
            {
                CellModel cellModel = gridModel.GetCellAt(i, j);
                if (cellModel == null)
                {
                    continue;
                }

                ElementColor color = cellModel.showedColor;
                if (color == ElementColor.None)
                {
                    continue;
                }

                if (!TargetFilter(cellModel))
                {
                    continue;
                }

                if (checkExcept && _exceptColors.Contains(color))
                {
                    continue;
                }

                if (colorDict.ContainsKey(color))
                {
                    colorDict[color]++;
                }
                else
                {
                    colorDict.Add(color, 1);
                }
            }
        }

        ElementColor majorColor = ElementColor.None;
        int maxCount = 0;
        foreach (KeyValuePair<ElementColor, int> pair in colorDict)
        {
            if (maxCount < pair.Value)
            {
                majorColor = pair.Key;
                maxCount = pair.Value;
            }
        }

        // The winner is excluded for later pianos. If nothing qualified, one retry ignores the
        // exclusions and may return and add an excluded colour again. None is returned when no
        // cell is eligible at all.
        if (majorColor != ElementColor.None)
        {
            _exceptColors.Add(majorColor);
        }
        else if (checkExcept)
        {
            majorColor = GetMajorColor(false);
        }

        return majorColor;
    }

    /// <summary>
    /// Returns the elements of every eligible cell showing the colour, or an empty list for None.
    /// </summary>
    public List<ElementModel> GetPianoTargets(ElementColor targetColor)
    {
        List<ElementModel> targetModelList = new List<ElementModel>();

        if (targetColor == ElementColor.None)
        {
            return targetModelList;
        }

        GridModel gridModel = LevelController.Current.level.currentGrid;
        int minRow = gridModel.activeRange.minRow;
        int maxRow = gridModel.activeRange.maxRow;
        int minCol = gridModel.activeRange.minCol;
        int maxCol = gridModel.activeRange.maxCol;
        for (int i = minRow; i <= maxRow; i++)
        {
            for (int j = minCol; j <= maxCol; j++)
            {
                CellModel cellModel = gridModel.GetCellAt(i, j);
                if (cellModel == null || cellModel.showedColor != targetColor)
                {
                    continue;
                }

                if (!TargetFilter(cellModel))
                {
                    continue;
                }

                targetModelList.Add(cellModel.element);
            }
        }

        return targetModelList;
    }

    /// <summary>
    /// A cell is eligible only when it is bomb-eliminable, holds a match element that is not
    /// elimination-locked, and has no chain, plank or container.
    /// </summary>
    private bool TargetFilter(CellModel cellModel)
    {
        if (cellModel.element == null || cellModel.isElimByBomb == false || cellModel.element.isMatchElement == false)
        {
            return false;
        }

        if (cellModel.element == null || cellModel.element.isElimLocked)
        {
            return false;
        }

        if (cellModel.HasChain() || cellModel.HasPlank || cellModel.HasContainer())
        {
            return false;
        }

        return true;
    }

    public void TryRemoveColor(ElementColor color)
    {
        if (_exceptColors.Contains(color))
        {
            _exceptColors.Remove(color);
        }
    }

    public void OnPianoReady()
    {
        // Only the first ready piano starts the sequence; once a boom has begun, later ready calls
        // do nothing.
        if (_pianoBoomCount > 0)
        {
            return;
        }
        TryBoomNext();
    }

    public void OnPianoBoomFinish()
    {
        // After the last boom finishes, all pianos eliminate at once. The Reset inside ElimAll
        // empties the list, so the TryBoomNext that follows does nothing.
        if (_pianoBoomCount >= _pianoCmds.Count)
        {
            ElimAll();
        }
        TryBoomNext();
    }

    private void TryBoomNext()
    {
        if (_pianoBoomCount < _pianoCmds.Count)
        {
			// The post-increment booms the piano at the current index and moves the index on.
			_pianoCmds[_pianoBoomCount++].OnStartBoom();
        }
    }

    private void ElimAll()
    {
		for (int i = 0; i < _pianoCmds.Count; i++)
		{
			_pianoCmds[i].OnStartElim();
		}
        foreach (Action item in _noteCallbacks)
        {
            if (item != null)
            {
                item();
            }
        }
        // Clearing here ends the sequence, so pianos registered afterwards start a new one from
        // index 0.
        Reset();
    }
}
