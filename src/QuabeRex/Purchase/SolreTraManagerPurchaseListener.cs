namespace QuabeRex.Purchase
{
    /// <summary>The screen that started a purchase, told when it starts and how it ends.</summary>
    public interface SolreTraManagerPurchaseListener
    {
        void OnPurchaseStarted(string key);
        void OnPurchaseFinished(string key, SolreTraResult result);
    }
}
