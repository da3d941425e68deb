/// <summary>
/// Side of the board a cell sits on, in the order the cells run round the board (cell index /
/// cells a side); the name is part of the cell's prefab name.
/// </summary>
public enum BoardGameActivitySideType
{
    LeftBottom,
    LeftUp,
    RightUp,
    RightBottom,
}
