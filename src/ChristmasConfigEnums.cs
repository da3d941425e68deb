
/// <summary>
/// Names the Christmas config file and the columns of its reward table.
/// </summary>
public enum ChristmasConfigEnumsFileEnum
{
    ChristmasRewardConfig,
}

public enum KeyChristmasRewardConfigEnum
{
    Index,
    RewardItem,
    Price,
    Cutscene,
    HolidayOnly,
}
