/// <summary>
/// Four members with implicit values zero through three in declaration order.
/// </summary>
public enum KeyDailyBonusEnum
{
    Type,
    SubType,
    Count,
    IconName
}
