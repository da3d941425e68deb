/// <summary>
/// What came of buying an object of a time-limited decor house (TimeLimitedDecorHouseUserDataModel.BuyHouseObj).
/// </summary>
public enum BuyHouseObjResult
{
    Success,
    HouseNotExist,
    HouseNotOpen,
    ObjectNotExist,
    ObjectAlreadyUnlocked,
    InspirationNotEnough,
}
