namespace QuabeRex
{
    /// <summary>Where BanChecker's country lookup stands: not started, waiting, allowed or banned.</summary>
    public enum BanCheckerCheckStatus
    {
        None,
        Checking,
        Pass,
        Ban,
    }
}
