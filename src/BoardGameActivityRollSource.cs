/// <summary>
/// Where a dice roll came from; roll counts are saved under these names.
/// </summary>
public enum BoardGameActivityRollSource
{
    None,
    DailyLogin,
    PassLevel,
    Rerool,
}
