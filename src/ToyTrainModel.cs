using System.Collections.Generic;

/// <summary>
/// The toy train of a grid: its carriages (TrainCarriage elements, sub type 1 the head, the
/// highest the tail) stand on the track of road nodes. Each ticket collected moves it one cell on;
/// when the head reaches the station the train has won. Cells the train passes through are closed
/// while it rolls.
/// </summary>
public class ToyTrainModel
{
    private GridModel _grid;
    private List<CellModel> _lockedCells = new List<CellModel>();

    public LinkedList<ElementModel> trainCarriages = new LinkedList<ElementModel>();
    public int ticketCount;
    public bool collected;
    public bool win;

    public ToyTrainModel(GridModel grid)
    {
        _grid = grid;
        List<ElementModel> carriages = new List<ElementModel>();
        for (int r = 0; r < grid.rowSpan; r++)
        {
            for (int c = 0; c < grid.colSpan; c++)
            {
                CellModel cell = grid.GetCellAt(r, c);
                if (cell != null && cell.element != null && cell.element.type == ElementType.TrainCarriage && !carriages.Contains(cell.element))
                {
                    carriages.Add(cell.element);
                }
            }
        }
        carriages.Sort((a, b) => a.subType.CompareTo(b.subType));
        for (int i = 0; i < carriages.Count; i++)
        {
            trainCarriages.AddLast(carriages[i]);
        }
    }

    public bool IsActive()
    {
        return trainCarriages.Count > 0 && !win && !collected;
    }

    public ElementModel GetTrainHead()
    {
        return trainCarriages.Count > 0 ? trainCarriages.First.Value : null;
    }

    public CellModel GetTrainHeadCell()
    {
        ElementModel head = GetTrainHead();
        return head != null ? _grid.GetCellAt(head.position) : null;
    }

    /// <summary>The cells the carriages stand on, head first.</summary>
    public List<CellModel> trainCarriagesCells
    {
        get
        {
            List<CellModel> cells = new List<CellModel>();
            for (LinkedListNode<ElementModel> n = trainCarriages.First; n != null; n = n.Next)
            {
                cells.Add(_grid.GetCellAt(n.Value.position));
            }
            return cells;
        }
    }

    public CellModel NextTrack(CellModel cell)
    {
        if (cell == null || cell.roadNodeModel == null)
        {
            return null;
        }
        return _grid.GetCellAt(cell.roadNodeModel.NextGridPos());
    }

    public CellModel PreTrack(CellModel cell)
    {
        if (cell == null || cell.roadNodeModel == null)
        {
            return null;
        }
        return _grid.GetCellAt(cell.roadNodeModel.PreGridPos());
    }

    /// <summary>
    /// Spends one ticket to move the whole train one cell along the track: the head takes the next
    /// track cell (whatever element stood there leaves the board's model), each carriage the cell
    /// of the one before it. False when there is no ticket, no track ahead or the train has won.
    /// </summary>
    public bool MoveTrainFordwardOneCell()
    {
        if (ticketCount <= 0 || !IsActive())
        {
            return false;
        }
        CellModel headCell = GetTrainHeadCell();
        CellModel next = NextTrack(headCell);
        if (next == null)
        {
            return false;
        }
        ticketCount--;
        if (next.element != null && next.element.type == ElementType.TrainStation)
        {
            win = true;
            return false;
        }

        CellModel target = next;
        for (LinkedListNode<ElementModel> n = trainCarriages.First; n != null; n = n.Next)
        {
            ElementModel carriage = n.Value;
            CellModel from = _grid.GetCellAt(carriage.position);
            if (from != null && from.element == carriage)
            {
                from.RemoveElement();
            }
            target.RemoveElement();
            target.AddElement(carriage);
            target.ForbidToReceive();
            if (!_lockedCells.Contains(target))
            {
                _lockedCells.Add(target);
            }
            target = from;
        }
        if (target != null && !_lockedCells.Contains(target))
        {
            target.ForbidToReceive();
            _lockedCells.Add(target);
        }
        return true;
    }

    /// <summary>After the roll the cells it closed take elements again, except the ones the train stands on.</summary>
    public void ClearLockedCells()
    {
        List<CellModel> trainCells = trainCarriagesCells;
        for (int i = 0; i < _lockedCells.Count; i++)
        {
            if (!trainCells.Contains(_lockedCells[i]))
            {
                _lockedCells[i].AllowToReceive();
            }
        }
        _lockedCells.Clear();
    }
}
