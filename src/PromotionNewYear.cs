/*
 * Configures the new-year promotion on PromotionBase with one IAP key, the map button and its
 * prefab path, the main and pre-open UI types, the Feature_NewYear_Sale activity type, and the
 * state-changed event name that NewYearGiftPreOpenBox subscribes to.
 */
using QuabeRex;
using System;

public class PromotionNewYear : PromotionBase<PromotionNewYear> {
    public const string EVENT_STATE_CHANGED = "PromotionNewYear.StateChanged";

    public const string IAP_KEY_GIFT = "com.matchington.mansion.newyear499";

    protected override string[] GetIAPKeys() {
        return new string[]{ IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType() {
        return typeof(NewYearGiftEntry);
    }

    protected override Type GetMainUIType() {
        return typeof(NewYearGiftBox);
    }

    public override string MapButtonPath {
        get { return NewYearActivityController.ENTRY_PREFAB_PATH; }
    }

    protected override Type GetPreopenUIType() {
        return typeof(NewYearGiftPreOpenBox);
    }

    protected override ActivityType GetPromotionType() {
        return ActivityType.Feature_NewYear_Sale;
    }

    protected override string GetStateChangedEventName() {
        return EVENT_STATE_CHANGED;
    }
}
