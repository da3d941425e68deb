/// <summary>
/// Pairs a mouse collection with its start cell and its destination. toCell stays null until a
/// target is chosen, and isValid becomes false when a newer entry for the same collection replaces
/// it.
/// </summary>
public class MouseModel
{
    public CollectionModel collectionModel; // 对应的物件
    public CellModel toCell; // 要到达的点
    public CellModel fromCell; // 出发点
    public bool isValid; //是否有效

    public MouseModel(CollectionModel mouse, CellModel cell)
    {
        collectionModel = mouse;
        fromCell = cell;
        toCell = null;
        isValid = true;
    }

    public override string ToString()
    {
        string str = string.Format("[MouseModel] cm:{0} from:{1}", collectionModel.pos, fromCell.pos);
        if (toCell != null)
            str += " to:" + toCell.pos;
        return str;
    }
}
