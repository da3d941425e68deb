/// <summary>
/// Five members with implicit values zero through four in declaration order.
/// </summary>
public enum KeyStartPropConfEnum
{
    id,
    unlockLv,
    price,
    priceType,
    initNum,
}
