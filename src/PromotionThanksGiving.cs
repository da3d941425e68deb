/*
 * Configures the Thanksgiving-sale promotion with four IAP gifts, its entry and main UI types and
 * its event names, with no pre-open UI. On close it fires the state-change event and may grant the
 * fourth gift through SolreTraManager, with this object as listener; its start and finish
 * callbacks do nothing. Each bought gift is tracked with its position in the set, the count of
 * bought keys and the time left, and then the purchase-state event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;

public class PromotionThanksGiving : PromotionBase<PromotionThanksGiving>, SolreTraManagerPurchaseListener
{
    public const string EVENT_STATE_CHANGED = "PromotionThanksGiving.StateChanged";
    public const string EVENT_PURCHASE_STATE_CHANGED = "PromotionThanksGiving.PurchaseStateChanged";
    public const string IAP_KEY_FIRST = "com.matchington.mansion.thanksgivingfree";
    public const string IAP_KEY_SECOND = "com.matchington.mansion.thanksgiving399";
    public const string IAP_KEY_THIRD = "com.matchington.mansion.thanksgiving999";
    public const string IAP_KEY_FOURTH = "com.matchington.mansion.thanksgivingfinal";

    public IGameIapItem FirstGift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_FIRST);
        }
    }

    public IGameIapItem SecondGift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_SECOND);
        }
    }

    public IGameIapItem ThirdGift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_THIRD);
        }
    }

    public IGameIapItem FourthGift
    {
        get
        {
            return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_FOURTH);
        }
    }

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY_FIRST, IAP_KEY_SECOND, IAP_KEY_THIRD, IAP_KEY_FOURTH };
    }

    protected override Type GetMapButtonType()
    {
        return typeof(ThanksGivingSaleActivityEntry);
    }

    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/ThanksgivingSale/ThanksgivingSaleEntry.prefab";
        }
    }

    protected override Type GetMainUIType()
    {
        return typeof(ThanksGivingSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Thanksgiving_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    /// <summary>
    /// Base close handling runs before the state-change event and the grant check.
    /// </summary>
    protected override void OnActivityClose()
    {
        base.OnActivityClose();
        FireStateChangeEvent();
        // Needs both the user model and the controller; without either, no grant is attempted.
        if (userModel != null && controller != null)
        {
            // Grants the fourth gift free only if the first three were bought and the fourth was
            // not; passing SolreTraResult.Succ marks it as succeeded without a payment.
            if (userModel.PurchasedIAPKeys.Contains(FirstGift.iapKey)
                && userModel.PurchasedIAPKeys.Contains(SecondGift.iapKey)
                && userModel.PurchasedIAPKeys.Contains(ThirdGift.iapKey)
                && !userModel.PurchasedIAPKeys.Contains(FourthGift.iapKey))
            {
                // 如果过期的时候用户有前三个礼包，并且第四个礼包还没买，则赠送第四个礼包
                SolreTraManager.Instance.PurchaseItem(FourthGift.iapId, PaySourceVia.ThanksGivingSaleBox.ToString(), this, SolreTraResult.Succ);
            }
        }
    }

    #region SolreTraManagerPurchaseListener

    public void OnPurchaseStarted(string key)
    {
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
        // Base handling still runs when the model or controller is missing; only tracking and the
        // purchase event are skipped.
        if (userModel == null || controller == null)
        {
            return;
        }
        // Gift position for tracking is 1 to 4 by key, or 0 if the key matches none. Example:
        // buying ThirdGift sends "3" as the first tracked value, followed by the bought-key count
        // and the time left.
        int giftTag = 0;
        if (gift.iapKey == FirstGift.iapKey)
        {
            giftTag = 1;
        }
        if (gift.iapKey == SecondGift.iapKey)
        {
            giftTag = 2;
        }
        if (gift.iapKey == ThirdGift.iapKey)
        {
            giftTag = 3;
        }
        if (gift.iapKey == FourthGift.iapKey)
        {
            giftTag = 4;
        }
        Tracker.Instance.Track("ThanksgivingGift", new string[] { giftTag.ToString(), userModel.PurchasedIAPKeys.Count.ToString(), userModel.TimeLeft.ToString() });
        // Separate from EVENT_STATE_CHANGED, and raised only when the user model and controller
        // exist.
        EventManager.ExecuteEvent(EVENT_PURCHASE_STATE_CHANGED);
    }

    #endregion
}
