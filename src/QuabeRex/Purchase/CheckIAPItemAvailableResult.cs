namespace QuabeRex.Purchase
{
    /// <summary>Whether items can be bought now, from SolreTraManager.CheckPayItemsAvailable.</summary>
    public enum CheckIAPItemAvailableResult
    {
        Success,
        PurchaseSystemInitializing,
        NetworkError,
        GooglePurchaseNotAvailable,
        FetchPriceFail,
    }
}
