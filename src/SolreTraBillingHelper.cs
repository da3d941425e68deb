/// <summary>
/// Names of the events that PurchaseBillingHelper sends while it checks receipts with the
/// billing server.
/// </summary>
public static class SolreTraBillingHelper
{
    /// <summary>A receipt was queued for the check; arg: the PurchaseBillingItem.</summary>
    public const string PurchaseBillingItem_AddEvent = "SolreTraBillingHelper.PurchaseBillingItem_AddEvent";
    /// <summary>The check of a receipt began; arg: the PurchaseBillingItem.</summary>
    public const string PurchaseBillingItem_CheckStartEvent = "SolreTraBillingHelper.PurchaseBillingItem_CheckStartEvent";
    /// <summary>The check of a receipt ended; args: the PurchaseBillingItem, the server's code (-1: no answer).</summary>
    public const string PurchaseBillingItem_CheckEndEvent = "SolreTraBillingHelper.PurchaseBillingItem_CheckEndEvent";
    /// <summary>A purchase result was stored; arg: the PurchaseResult.</summary>
    public const string PurchaseResultEvent = "SolreTraBillingHelper.PurchaseResultEvent";
}
