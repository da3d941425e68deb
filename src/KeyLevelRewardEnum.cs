/// <summary>
/// Four members with implicit values zero through three in declaration order.
/// </summary>
public enum KeyLevelRewardEnum
{
    Value1,
    Value2,
    Value3,
    Value4
}
