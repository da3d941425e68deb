/// <summary>
/// Kind of a board-game cell, read as an int from the grid table ("type"). The name is also the
/// first part of the cell's prefab name (NormalAward cells add their award kind).
/// </summary>
public enum BoardGameActivtyCellType
{
    NormalAward,
    GroupAward,
    JackCoin,
    Random,
    Rerool,
}
