/*
 * Runs a Christmas sale with four fixed gifts, recording purchases on the user under the activity
 * config id with the marks "1" to "4". The main UI lists the first three gifts that are still
 * unbought plus the fourth, which is always shown. When the activity closes with the first three
 * bought and the fourth not, the fourth is granted through a purchase call that passes a success
 * result directly, with this class as the listener, whose callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;

//圣诞礼包
public class PromotionChristmas : PromotionBase<PromotionChristmas>, SolreTraManagerPurchaseListener
{
    public const string EVENT_STATE_CHANGED = "PromotionChristmas.StateChanged";
    public const string EVENT_PURCHASE_STATE_CHANGED = "PromotionChristmas.PurchaseStateChanged";

    public const string IAP_KEY_FIRST = "com.matchington.mansion.christmasfree";
    public const string IAP_KEY_SECOND = "com.matchington.mansion.christmas499";
    public const string IAP_KEY_THIRD = "com.matchington.mansion.christmas999";
    public const string IAP_KEY_FOURTH = "com.matchington.mansion.christmasfinal";

    /// <summary>
    /// Reused by OpenMainUI and cleared on each call.
    /// </summary>
    private List<IGameIapItem> _allItemList = new List<IGameIapItem>();

    public PromotionChristmas() : base()
    {

    }

    protected override string[] GetIAPKeys()
    {
        return new string[]{IAP_KEY_FIRST, IAP_KEY_SECOND, IAP_KEY_THIRD, IAP_KEY_FOURTH};
    }

    protected override Type GetMapButtonType()
    {
        return typeof(ChristmasSaleActivityEntry);
    }

    public override string MapButtonPath
    {
        get { return "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleEntry.prefab"; }
    }

    protected override Type GetMainUIType()
    {
        return typeof(ChristmasSaleActivityMainUI);
    }

    protected override Type GetPreopenUIType()
    {
        return typeof(ChristmasSalePreStartBox);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Christmas_Sale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    /// <summary>
    /// Each gift property looks the gift up in the config on every read, not in AllGift.
    /// </summary>
    public IGameIapItem FirstGift
    {
        get { return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_FIRST); }
    }

    public IGameIapItem SecondGift
    {
        get { return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_SECOND); }
    }

    public IGameIapItem ThirdGift
    {
        get { return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_THIRD); }
    }

    public IGameIapItem FourthGift
    {
        get { return GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_FOURTH); }
    }

    /// <summary>
    /// Returns 0 without a controller or when the config Id is 0; otherwise it returns the user's
    /// recorded count for that activity id.
    /// </summary>
    public int alreadyGetCount
    {
        get
        {
            int count = 0;
            if (controller != null && controller.GetConfig().Id != 0)
            {
                string actId = controller.GetConfig().Id.ToString();
                return GameManager.Instance.User.HasGotSaleCount(actId);
            }
            return count;
        }
    }

    //根据传入的index判断是否购买过
    public bool HasPurchasedGift(string iapMark)
    {
        // A missing controller and an Id of 0 both map to "0", which always reports not purchased.
        string actId = controller == null ? "0" : controller.GetConfig().Id.ToString();
        if (actId != "0")
        {
            return GameManager.Instance.User.HasGotSale(actId, iapMark);
        }
        return false;
    }

    public void OnPurchaseStarted(string key)
    {
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
    }

    /// <summary>
    /// For example, with marks 1 and 3 bought the list is [Second, Fourth].
    /// </summary>
    public bool OpenMainUI(int source, bool auto)
    {
        _allItemList.Clear();
        if (!HasPurchasedGift("1"))
        {
            _allItemList.Add(FirstGift);
        }

        if (!HasPurchasedGift("2"))
        {
            _allItemList.Add(SecondGift);
        }

        if (!HasPurchasedGift("3"))
        {
            _allItemList.Add(ThirdGift);
        }

        _allItemList.Add(FourthGift);

        return PopupPanelManager.Current.ShowChristmasSaleMainUI(_allItemList, source, auto);
    }

    protected override bool TryAutoShowPromotionMainUI()
    {
        // The auto popup uses the unknown source with the auto flag set.
        return OpenMainUI((int)ChristmasSalePaySource.UNKONWN, true);
    }

    //活动结束时，前三个礼包都已购买且最后一个未领取，则发放最后一个礼包
    protected override void OnActivityClose()
    {
        if ((userModel != null) && (controller != null) && HasPurchasedGift("1") && HasPurchasedGift("2") && HasPurchasedGift("3") && !HasPurchasedGift("4"))
        {
            // The grant goes through SolreTraManager with this object as listener and a forced
            // success result.
            SolreTraManager.Instance.PurchaseItem(FourthGift.iapId,PaySourceVia.ChristmasSaleBox.ToString() , this, SolreTraResult.Succ);
        }
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
        // Keys outside the four leave the index at 0, which skips recording and tracking; the
        // purchase-state event still fires.
        int index = 0;
        if (IAP_KEY_FIRST == gift.iapKey)
        {
            index = 1;
        }
        else if (IAP_KEY_SECOND == gift.iapKey)
        {
            index = 2;
        }
        else if (IAP_KEY_THIRD == gift.iapKey)
        {
            index = 3;
        }
        else if (IAP_KEY_FOURTH == gift.iapKey)
        {
            index = 4;
        }

        if (index != 0)
        {
            if (controller != null && controller.GetConfig().Id != 0)
            {
                // Recorded only when the config Id is nonzero, matching the "0" rule in
                // HasPurchasedGift.
                GameManager.Instance.User.UpdateHasGotSaleItem(controller.GetConfig().Id.ToString(), index.ToString());
            }

            Tracker.Instance.TrackChristmasSaleGift(index.ToString(), alreadyGetCount, GetCurrentGiftLeftTime().ToString());
        }
        EventManager.ExecuteEvent(EVENT_PURCHASE_STATE_CHANGED);
    }
}
