/// <summary>
/// Where the Christmas sale box was opened from (tracking, as an int).
/// </summary>
public enum ChristmasSalePaySource
{
    UNKONWN,
}
