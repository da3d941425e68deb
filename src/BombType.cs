/// <summary>
/// Sub type of a Bomb (or Fish) element: 1 and 2 are the striped bombs, which an unset bomb becomes.
/// </summary>
public enum BombType
{
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    Square = 3,
    Color = 4,
    Cross = 5,
    HorOrVer = 6,
    BigBomb2x2 = 7,
    RandomBomb = 8,
    MusicRange = 9,
}
