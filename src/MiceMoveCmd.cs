/// <summary>
/// Moves a collection model from one cell to another on a timer, with a box reveal partway through.
/// Start arms step 1. Past 0.933 s, Update re-skins a mice box on the target cell once. At 1.666 s
/// it hands the collection to the target cell, moves its view, refreshes both cells' elements and
/// finishes.
/// </summary>
public class MiceMoveCmd : BaseCommand
{
    private CellModel _originCell = null;
    private CellModel _targetCell = null;
    private float _time = 0;
    private const float _brokeTime = 0.933f;
    private const float _arriveTime = 1.666f;
    private int _step = 0;

    public MiceMoveCmd(CellModel origin, CellModel target)
    {
        _originCell = origin;
        _targetCell = target;
        _time = 0;
    }

    public override void Start()
    {
        Grid grid = LevelController.Current.currGridView;
        _step = 1;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        // Adds UnityEngine.Time.deltaTime, not the passed deltaTime, to the running total that
        // both thresholds below read.
        _time = _time + UnityEngine.Time.deltaTime;
        
        Grid grid = LevelController.Current.currGridView;
        // The _step check makes the reveal run on a single frame, and only after Start has set
        // step 1.
        if (_time > _brokeTime && _step == 1)
        {
            //小老鼠揭开盒子
            if (_targetCell != null && _targetCell.element != null && _targetCell.element.type == ElementType.MiceBox)
            {
                Element element = grid.GetElement(_targetCell.element);
                if (element != null)
                {
                    // The skin name carries the box's current hp; for example, hp 2 gives
                    // "MiceBox_2_none".
                    string s = "MiceBox_" + element.model.hp + "_none";
                    element.SetAnimSkin(s, "MiceBox_move");
                }
            }
            _step = 2;
        }

        if (_time >= _arriveTime)
        {
            // When origin and target are the same cell, nothing is transferred and only the target
            // element is refreshed.
            if (_originCell != _targetCell)
            {
                // Row and column are copied onto the collection model before the target cell
                // adopts it, so the model reports its new cell.
                _originCell.collectionModel.col = _targetCell.col;
                _originCell.collectionModel.row = _targetCell.row;
                _targetCell.collectionModel = _originCell.collectionModel;

                _originCell.collectionModel = null;
                
                grid.MoveCollection(_targetCell.collectionModel, _originCell.row, _originCell.col, _targetCell.row, _targetCell.col);
            }

            if (_targetCell != null && _targetCell.element != null) {
                Element element = grid.GetElement(_targetCell.element);
                if (element != null) {
                    element.UpdateView();
                }
            }
            if (_originCell != null && _originCell.element != null && _originCell != _targetCell) {
                Element element = grid.GetElement(_originCell.element);
                if (element != null) {
                    element.UpdateView();
                }
            }

            Done();
        }
    }
}
