namespace QuabeRex.Purchase
{
    /// <summary>How a purchase ended (None: no forced result, the store decides).</summary>
    public enum SolreTraResult
    {
        None,
        Succ,
        Cancel,
        Failed,
        Invalid,
        ServerError,
    }
}
