/// <summary>
/// What the player did with a time-limited decoration panel (tracking, as an int).
/// </summary>
public enum TrackType
{
    Show,
    Hide,
    Click,
}
