namespace QuabeRex.Purchase
{
    /// <summary>State of the store platform's start.</summary>
    public enum PurchaseInitResult
    {
        Initing,
        Success,
        NetworkError,
        GooglePurchaseNotAvailable,
    }
}
