/// <summary>
/// Which kind of board-game cell paid an award (for tracking).
/// </summary>
public enum BoardGameActivityAwardSource
{
    Normal,
    Share,
    Random,
    JackPot,
}
