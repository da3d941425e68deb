/*
 * Configures the winter-sale promotion for the base class: one IAP gift key, the entry, main and
 * pre-open UI types, the entry prefab path, the activity type and the state-change event name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex.Purchase;

public class PromotionWinter : PromotionBase<PromotionWinter>
{
    public const string EVENT_STATE_CHANGED = "PromotionWinter.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.winter499";

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(WinterSaleActivityEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/WinterSale/WinterSaleEntry.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(WinterSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return typeof(WinterSaleActivityPreopenUI);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Winter_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    /// <summary>
    /// Looked up from GameIAPConfig on each access, by the single key that GetIAPKeys also reports.
    /// </summary>
    public IGameIapItem Gift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_GIFT);
        }
    }
}
