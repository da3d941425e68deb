/// <summary>
/// Defines a mothers day sale promotion with one in-app purchase gift, looked up by key in the IAP
/// config on every access. It supplies the shared promotion base with its IAP key, map entry button
/// type and prefab path, main and preopen UI types, activity type and state-changed event name. It
/// adds no behaviour of its own.
/// </summary>
public class PromotionMothersDay : PromotionBase<PromotionMothersDay>
{
    public const string EVENT_STATE_CHANGED = "PromotionMothersDay.StateChanged";

    public const string IAP_KEY_GIFT = "com.matchington.mansion.mother499";
    public IGameIapItem Gift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_GIFT);
        }
    }

    protected override string[] GetIAPKeys()
    {
        return new[] { IAP_KEY_GIFT };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(MothersDaySaleEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/MothersDaySale/MothersDaySaleEntry.prefab";
        }
    }

    protected override System.Type GetMainUIType()
    {
        return typeof(MothersDaySaleMainUI);
    }

    protected override System.Type GetPreopenUIType()
    {
        return typeof(MothersDaySalePreopenUI);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Mother_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }
}
