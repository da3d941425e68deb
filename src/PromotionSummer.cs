/*
 * Configures the summer-sale promotion for the base class: one IAP gift key, the entry, main and
 * pre-open UI types, the entry prefab path, the activity type and the state-change event name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex.Purchase;

public class PromotionSummer : PromotionBase<PromotionSummer> 
{
    public const string EVENT_STATE_CHANGED = "PromotionSummer.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.summer499";

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(SummerSaleActivityEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/SummerSale/SummerSaleEntry.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(SummerSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return typeof(SummerSaleActivityPreopenUI);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Summer_Sale;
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
