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
        /// <summary>The same result as Succ, under the name the purchase prompts read.</summary>
        Success = Succ,
    }
}
