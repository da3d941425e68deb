using System.Collections.Generic;

/// <summary>The board checks of TutorManager: while a step lists cells, only those may be used.</summary>
public partial class TutorManager
{
    public bool IsAllowMove(CellModel cell)
    {
        return _current == null || (cell != null && IsStepCell(cell.row, cell.col));
    }

    public bool CheckCellClickable(List<CellModel> cells)
    {
        if (_current == null)
        {
            return true;
        }
        foreach (CellModel cell in cells)
        {
            if (IsStepCell(cell.row, cell.col))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Whether the shown step highlights cell.</summary>
    public bool CheckCellHighlight(CellModel cell)
    {
        Step step = CurrentStep();
        return step != null && cell != null && step.cells.Count > 0 && IsStepCell(cell.row, cell.col);
    }
}
