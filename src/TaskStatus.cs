/// <summary>
/// Where a map task stands for a player: not open yet, open to start with stars, being built
/// (timed tasks), or done.
/// </summary>
public enum TaskStatus
{
    Lock,
    Active,
    Build,
    Finish,
}
