/*
 * Runs a Day of the Dead sale with one fixed gift key and its own entry, main and preopen UI
 * types, using the base behaviour unchanged.
 */
using System;

public class PromotionDayOfTheDead : PromotionBase<PromotionDayOfTheDead>
{
    public const string EVENT_STATE_CHANGED = "PromotionDayOfTheDead.StateChanged";

    /// <summary>
    /// This is the only key InitGifts resolves; if the config lacks it, AllGift stays empty and the
    /// promotion cannot open.
    /// </summary>
    public const string IAP_KEY_GIFT = "com.matchington.mansion.dayofdead399";

    /// <summary>
    /// Returned by MapButtonPath and sent with the entry state event.
    /// </summary>
    private const string _ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/DayOfTheDeadSale/DayOfTheDeadSaleEntry.prefab";
    public PromotionDayOfTheDead() : base()
    {

    }

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(DayOfTheDeadGiftEntry);
    }

    public override string MapButtonPath
    {
        get { return _ENTRY_PREFAB_PATH; }
    }

    protected override Type GetMainUIType()
    {
        return typeof(DayOfTheDeadGiftBox);
    }

    protected override Type GetPreopenUIType()
    {
        return typeof(DayOfTheDeadGiftPreOpenBox);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_DayofDead;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }
}
