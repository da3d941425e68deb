/// <summary>
/// Gives a cell holding a TrainTicket element priority 900 while the current grid's train model is
/// active; every other case returns -1.
/// </summary>
public class TrainTicketFinder : TargetFinder {
    public TrainTicketFinder(){
        _priority = 900;
    }

    public override int GetCellPriority(CellModel cell, CellModel fishCell) {
        if (!LevelController.Current.currGridView.model.trainModel.IsActive()) {
            return -1;
        }
        if (cell.HasElement() && cell.element.type == ElementType.TrainTicket) {
            return _priority;
        }
        return -1;
    }
}
