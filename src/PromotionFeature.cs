/// <summary>
/// 七月夏季礼包
/// </summary>
public class PromotionFeature : PromotionBase<PromotionFeature>
{
    #region Events

    public const string EVENT_STATE_CHANGED = "PromotionFeature.StateChanged";

    #endregion

    #region IAP

    public const string IAP_KEY_GIFT = "com.matchington.mansion.summerprojectsale499";

    #endregion

    protected override string[] GetIAPKeys()
    {
        // One gift only; its key is the only value GetIAPKeys returns.
        return new[] { IAP_KEY_GIFT };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(FeatureGiftEntry);
    }

    public override string MapButtonPath => "Assets/Art/AbResources/Activity/CommonFeature/FeatureGiftEntry.prefab";

    protected override System.Type GetMainUIType()
    {
        // The main window reuses the coin-sale gift box pop-up type rather than a type of its own.
        return typeof(CoinSaleFeatureGiftBoxPop);
    }

    protected override System.Type GetPreopenUIType()
    {
        // 没有预开启弹窗
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Apple_Feature_0801;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    /// <summary>
    /// Auto-show is gated on the player's highest reached level: below 18 it returns false without
    /// running the base check, and at 18 or more the base decision applies.
    /// </summary>
    protected override bool TryAutoShowPromotionMainUI()
    {
        var user = QuabeRex.Singleton<GameManager>.Instance.User;

        if (user.CurrMaxLevel >= 18)
        {
            return base.TryAutoShowPromotionMainUI();
        }

        return false;
    }
}
