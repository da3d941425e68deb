/// <summary>
/// Bombs that an activity award puts on the board when a level starts.
/// </summary>
public enum AutoStartPropType
{
    None = 0,
    ColorBomb = 1,
    Line_H = 2,
    Line_V = 3,
    Square = 4,
    Line = 5,
    SmallPair = 6,
}
