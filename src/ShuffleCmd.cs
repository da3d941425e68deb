using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine;

/// <summary>
/// Shows a shuffle of the board, whose models Engine.Shuffle has already given new colours: the
/// shuffled elements gather at the board's centre, change their look and go back to their cells.
/// It runs on its own (not in the Commander) and raises DoneEvent when the views are back.
/// </summary>
public class ShuffleCmd : BaseCommand
{
    public const float GATHER_TIME = 0.3f;
    public const float BACK_TIME = 0.3f;

    private List<CellModel> _cells;

    public ShuffleCmd(List<CellModel> cells)
    {
        _cells = cells;
    }

    public override void Start()
    {
        base.Start();
        Grid gridView = LevelController.Current.currGridView;
        GridRange range = gridView.model.activeRange;
        Vector3 center = new Vector3((range.minCol + range.maxCol) * 0.5f, (range.minRow + range.maxRow) * 0.5f, 0f);
        for (int i = 0; i < _cells.Count; i++)
        {
            ElementModel elem = _cells[i].element;
            Element view = elem != null ? gridView.GetElement(elem) : null;
            if (view == null)
            {
                continue;
            }
            Vector3 toCenter = new Vector3(center.x - elem.col, center.y - elem.row, 0f);
            view.gameObject.RunActions(new MTMoveBy(GATHER_TIME, toCenter), new MTCallFunc(view.UpdateView), new MTMoveBy(BACK_TIME, -toCenter));
        }
        gridView.gameObject.RunActions(new MTDelayTime(GATHER_TIME + BACK_TIME), new MTCallFunc(Done));
    }

    public override string ToString()
    {
        return "ShuffleCmd";
    }
}
