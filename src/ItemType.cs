/// <summary>
/// What a level target (and an item on the board) is: an element, an obstacle, an addition, a
/// collection, jam or a plank. Level data stores it as an int.
/// </summary>
public enum ItemType
{
    None = 0,
    Empty = None,
    Element = 1,
    Obstacle = 2,
    Addition = 3,
    Collection = 4,
    Jam = 5,
    Plank = 6,
}
