using System.Collections.Generic;

namespace QuabeRex
{
    /// <summary>A store receipt waiting for the billing server's check.</summary>
    public class PurchaseBillingItem
    {
        public string iapKey;
        /// <summary>What the store gave with the purchase (receipt, order id …).</summary>
        public Dictionary<string, string> extra;

        public PurchaseBillingItem(string iapKey, Dictionary<string, string> extra)
        {
            this.iapKey = iapKey;
            this.extra = extra;
        }
    }
}
