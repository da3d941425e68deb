/*
 * Runs a tea combination sale whose only gift key comes from the current activity config, or from
 * the last config of this type when no controller exists. There is no preopen UI, and Reset
 * empties the gifts so that the next AllGift read resolves them from the config current at that
 * time.
 */
using System;
using QuabeRex;

public class PromotionCombinationTeaSale : PromotionBase<PromotionCombinationTeaSale>
{
    public const string EVENT_STATE_CHANGED = "PromotionCombinationTeaSale.StateChanged";
    public PromotionCombinationTeaSale() : base() { }

    protected override string[] GetIAPKeys()
    {
        if (controller != null)
        {
            return new string[]{controller.GetConfig().PromotionSaleIAPKey};
        }
        else
        {
            // With no controller and no key in the last config, the empty array keeps AllGift
            // empty and the promotion never opens.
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
        return typeof(CombinationTeaSaleEntry);
    }

    public override string MapButtonPath
    {
        get { return "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_TeaEntry.prefab"; }
    }

    protected override Type GetMainUIType()
    {
        return typeof(CombinationTeaSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Combination_Tea_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    protected override void Reset()
    {
        base.Reset();

        // An empty array makes the next AllGift read call InitGifts with the current key.
        _allGift = new IGameIapItem[0];
    }
}
