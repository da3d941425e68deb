/*
 * Runs a sofa combination sale whose single gift key is taken from the current activity config, or
 * from the last config of this type when no controller exists. It has no preopen UI, and its Reset
 * clears the gift array so that the next AllGift read rebuilds it from whichever config is
 * current.
 */
using System;
using QuabeRex;

//组合促销-沙发
public class PromotionCombinationSofaSale : PromotionBase<PromotionCombinationSofaSale>
{
    public const string EVENT_STATE_CHANGED = "PromotionCombinationSofaSale.StateChanged";
    public PromotionCombinationSofaSale() : base() { }

    protected override string[] GetIAPKeys()
    {
        if (controller != null)
        {
            return new string[]{controller.GetConfig().PromotionSaleIAPKey};
        }
        else
        {
            // When neither source has a key, the empty array leaves AllGift empty, so
            // GetCurrentGiftLeftTime returns -1.
            ActivityConfig lastConfig = Singleton<ActivityManager>.Instance.GetLastActivityConfig(GetPromotionType()); 
            if (lastConfig != null && !string.IsNullOrEmpty(lastConfig.PromotionSaleIAPKey))
            {
                return new string[]{lastConfig.PromotionSaleIAPKey};
            }
        }
        return new string[0];
    }

    protected override Type GetMapButtonType()
    {
        return typeof(CombinationSofaSaleEntry);
    }

    public override string MapButtonPath
    {
        get { return "Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/ASetofNewSales_SofaEntry.prefab"; }
    }

    protected override Type GetMainUIType()
    {
        return typeof(CombinationSofaSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Combination_Sofa_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    protected override void Reset()
    {
        base.Reset();

        // Clearing here lets AllGift rerun InitGifts, so a later activity's key replaces the
        // previous one.
        _allGift = new IGameIapItem[0];
    }
}
