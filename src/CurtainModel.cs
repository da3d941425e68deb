/// <summary>
/// A curtain item placed at the given cell and spanning 3 by 3 cells, open or closed as its config
/// says.
/// </summary>
public class CurtainModel : ItemModel
{
    public bool isOpen;
    public CurtainModel(CurtainConfig config, int row, int col) : base()
    {
        isOpen = config.isOpen;
        _row = row;
        _col = col;
        _rowSpan = 3;
        _colSpan = 3;
    }

}
