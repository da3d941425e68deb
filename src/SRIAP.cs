/*
 * Extends IAPItem with the fields a payment-wall offer needs. SetIapData fills the base fields
 * from an SR config entry, and SetSrData adds the full-price product and the badge from a payment
 * wall slot. The DiamondPayItem store-item constructor then copies these, including IntervalTime
 * and DurationTime.
 */
using System.Collections.Generic;
using System.Text;
using QuabeRex.Utils;
using ScientificRevenuePlugin.ScientificRevenuePurchase;

public class SRIAP : IAPItem
{
    public string IntervalTime;
    /// <summary>
    /// Offer lifetime in seconds; SetIapData leaves it at 3600.
    /// </summary>
    public int DurationTime = 3600;
    /// <summary>Store ID of the full-price product of the offer's slot (SetSrData).</summary>
    public string originalPriceIapId;
    public string badge;

    /// <summary>Takes the payment wall slot's data: its full-price product and its badge.</summary>
    public void SetSrData(PaymentWallSlot slot)
    {
        originalPriceIapId = slot.originalPrice;
        badge = slot.badge;
    }

    /// <summary>
    /// desKey takes the store ID, and the rewards from "Contents" are appended to the list that
    /// awardItems returns.
    /// </summary>
    public void SetIapData(MTJSONObject iapJson)
    {
        string key = null;
        key = "GooglePlayIapId";

        iapKey = iapJson.GetString("IapKey", string.Empty);
        iapID = iapJson.GetString(key, string.Empty);
        defaultPrice = iapJson.GetFloat("value", 0f);
        icon = iapJson.GetString("icon", string.Empty);
        desKey = iapID;
        type = iapJson.GetInt("type", 0);
        IntervalTime = iapJson.GetString("IntervalTime", string.Empty);
        isFree = iapJson.GetInt("Isfree", 0) == 1;

        List<MTJSONObject> awardsJson = iapJson.Get("Contents").list;
        for (int i = 0; i < awardsJson.Count; ++i)
        {
            awardItems.Add(new SystemAwardItem(awardsJson[i]));
        }
    }
}
