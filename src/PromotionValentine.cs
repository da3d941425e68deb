/*
 * Configures the Valentine-sale promotion with one IAP gift and its UI types. On purchase it
 * restarts the BirdLoginController user model as a fresh five-day run. The model is reset, and its
 * record, refresh and open-day times are stamped with the current UTC timestamp. Open day is set
 * to 1, duration and time left to the five-day span, and purchaseGift is set; the day-count and
 * state events then fire.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Purchase;

public class PromotionValentine : PromotionBase<PromotionValentine>
{
    public const string EVENT_STATE_CHANGED = "PromotionValentine.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.valentinesday999";

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_GIFT };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(ValentineSaleActivityEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon1.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(ValentineSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return typeof(ValentineSaleActivityPreopenUI);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.ValentineSale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    public IGameIapItem Gift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_GIFT);
        }
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
        // purchaseGift must be set into true now
        BirdLoginController.Instance.GetUserModel().Reset();
        long ts = TimeUtil.GetUTCTimestamp(true);
        BirdLoginController.Instance.GetUserModel().firstRecordTime = ts;
        BirdLoginController.Instance.GetUserModel().lastRefreshTime = ts;
        BirdLoginController.Instance.GetUserModel().openDayRefreshTime = ts;
        BirdLoginController.Instance.GetUserModel().openDay = 1;
        // The span is the difference between the timestamps of local now and local now plus five
        // days, so duration and timeLeft start out equal.
        DateTime nowTime = TimeUtil.FromUTCTimestamp(ts).ToLocalTime();
        DateTime endTime = nowTime.AddDays(5);
        BirdLoginController.Instance.GetUserModel().duration = (long)TimeUtil.GetUTCTimestamp(endTime) - (long)TimeUtil.GetUTCTimestamp(nowTime);
        BirdLoginController.Instance.GetUserModel().timeLeft = BirdLoginController.Instance.GetUserModel().duration;
        BirdLoginController.Instance.GetUserModel().purchaseGift = true;

        // Fired only after every field is written, so listeners read the new run.
        EventManager.ExecuteEvent("BirdLoginController.DayCountChanged");
        EventManager.ExecuteEvent("BirdLoginController.StateChanged");
    }
}
