namespace QuabeRex.Purchase
{
    /// <summary>Steps of the purchase system's start, sent with SolreTraManager.InitEvent.</summary>
    public enum SolreTraInitEvent
    {
        ManagerInit,
        ManagerInitSucc,
        ManagerInitFailed,
        PlatformInit,
        PlatformInitSucc,
        PlatformInitFailed,
    }
}
