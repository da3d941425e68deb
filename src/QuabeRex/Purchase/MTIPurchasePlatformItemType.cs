namespace QuabeRex.Purchase
{
    /// <summary>Kind of store product; the value is the "type" of the IAP config (0 when it gives none).</summary>
    public enum MTIPurchasePlatformItemType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2,
    }
}
