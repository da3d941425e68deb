/// <summary>
/// 父亲节活动
/// </summary>
public class PromotionFathersDaySale : PromotionBase<PromotionFathersDaySale>
{
    #region Events

    /// <summary>
    /// Handed to the base class through GetStateChangedEventName as this promotion's state-change
    /// event name.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionFathersDaySale.StateChanged";

    #endregion

    #region IAP

    public const string IAP_KEY = "com.matchington.mansion.father499";

    #endregion

    protected override string[] GetIAPKeys()
    {
        // A single IAP item makes up this promotion.
        return new[] { IAP_KEY };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(FathersDaySaleActivityEntry);
    }

    /// <summary>
    /// Asset path of the map entry prefab, paired with the FathersDaySaleActivityEntry type from
    /// GetMapButtonType.
    /// </summary>
    public override string MapButtonPath => "Assets/Art/AbResources/Activity/FatherDaySale/FatherDaySaleEntry.prefab";

    protected override System.Type GetMainUIType()
    {
        return typeof(FathersDaySaleActivityMainUI);
    }

    protected override System.Type GetPreopenUIType()
    {
        // Unlike the promotions here that return null, this one gives the base class a pre-open
        // window type.
        return typeof(FathersDaySaleActivityPreopenUI);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Father_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }
}
