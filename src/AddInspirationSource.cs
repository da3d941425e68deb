/// <summary>
/// Where time-limited decoration inspiration came from.
/// </summary>
public enum AddInspirationSource
{
    Cheat,
    LevelWin,
    NewbieTask,
}
