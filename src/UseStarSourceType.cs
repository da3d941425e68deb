/// <summary>
/// What stars were spent on (tracking).
/// </summary>
public enum UseStarSourceType
{
    Cheat,
    Task,
}
