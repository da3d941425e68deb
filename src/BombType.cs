/// <summary>
/// Sub type of a Bomb (or Fish) element: 1 and 2 are the striped bombs, which an unset bomb becomes. The
/// game's code also tests 6 for the cross bomb (ElementModel.isCrossBomb, MatchCmd's magic mirror) and 5
/// for its dye bomb (ElementModel.isDyeBomb), which no BombType names.
/// </summary>
public enum BombType
{
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    Square = 3,
    Color = 4,
    Cross = 6,
    HorOrVer = 10,
    BigBomb2x2 = 7,
    RandomBomb = 8,
    MusicRange = 9,
}
