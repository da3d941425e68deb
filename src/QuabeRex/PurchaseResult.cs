namespace QuabeRex
{
    /// <summary>The end of one paid purchase: code 0 is a valid purchase, any other code a refused one.</summary>
    public class PurchaseResult
    {
        public string iapKey;
        public int code;

        public PurchaseResult(string iapKey, int code)
        {
            this.iapKey = iapKey;
            this.code = code;
        }
    }
}
