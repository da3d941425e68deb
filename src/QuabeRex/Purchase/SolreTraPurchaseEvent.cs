namespace QuabeRex.Purchase
{
    /// <summary>Steps of one purchase, sent with SolreTraManager.PurchaseEvent.</summary>
    public enum SolreTraPurchaseEvent
    {
        Start,
        Succ,
        Cancel,
        Error,
    }
}
