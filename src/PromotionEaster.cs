/*
 * Runs an Easter sale with three gifts, one free and two paid, each recorded per activity id in
 * the user's sale records under slots "1" to "3". OpenMainUI builds the list of gifts whose slot
 * is not yet recorded and passes it to the popup manager. OnPurchasedGift records the bought slot,
 * sends one tracking event per gift until Reset, then raises the purchase-changed event.
 * RefreshNeedAutoShowMainUI and CanClosePromotion read the same records to decide auto-showing and
 * closing, and a missing controller or an activity id of 0 counts as no activity.
 */
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// 复活节促销活动逻辑
/// </summary>
public class PromotionEaster : PromotionBase<PromotionEaster>
{
    public const string EVENT_STATE_CHANGED = "PromotionEaster.StateChanged";

    public const string EVENT_PURCHASE_STATE_CHANGED = "PromotionEaster.PurchaseStateChanged";

    #region IAP
    public const string IAP_KEY_FREE = "com.matchington.mansion.easterfree";

    public const string IAP_KEY_SECOND = "com.matchington.mansion.easter499";

    public const string IAP_KEY_THIRD = "com.matchington.mansion.easter999";
    #endregion

    public IGameIapItem FreeGift => GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_FREE);
    public IGameIapItem SecondGift => GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_SECOND);
    public IGameIapItem ThirdGift => GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_THIRD);
    /// <summary>
    /// Number of sale slots the user has recorded for the current activity id; 0 when there is no
    /// controller or the config id is 0.
    /// </summary>
    public int alreadyGetCount
    {
        get
        {
            var num = 0;
            if (controller != null && controller.GetConfig().Id != 0)
            {
                var activityId = controller.GetConfig().Id.ToString();
                return QuabeRex.Singleton<GameManager>.Instance.User.HasGotSaleCount(activityId);
            }
            return num;
        }
    }
    /// <summary>
    /// Set once the matching gift's purchase has been tracked, so repeated purchase callbacks send
    /// the tracking event only once until Reset clears it.
    /// </summary>
    private bool _firstCheckTag = false;

    private bool _secondCheckTag = false;

    private bool _thirdCheckTag = false;

    /// <summary>
    /// Reused buffer for the gifts passed to the main UI; it is cleared and refilled on every
    /// OpenMainUI call.
    /// </summary>
    private List<IGameIapItem> _allItemList = new List<IGameIapItem>();

    public override string MapButtonPath => "Assets/Art/AbResources/Activity/EasterSale/EasterSaleEntry.prefab";

    protected override string[] GetIAPKeys()
    {
        return new[] { IAP_KEY_FREE, IAP_KEY_SECOND,IAP_KEY_THIRD };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(EasterSaleActivityEntry);
    }

    protected override System.Type GetMainUIType()
    {
        return typeof(EasterSaleActivityMainUI);
    }

    protected override System.Type GetPreopenUIType()
    {
        // 没有预开启弹窗
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Easter_Sale;
    }
    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    protected override void RefreshNeedAutoShowMainUI()
    {
        // 检查父类逻辑（判断买没买过第一个礼包、是否处于活动时间里）
        base.RefreshNeedAutoShowMainUI();

        // Only overrides a negative result from the base check: the window auto-shows when slots
        // 1, 2 and 3 are all recorded and slot 4 is not.
        if (!_isNeedAutoShowPromotioinMainUI)
        {
            var activityId = controller != null ? controller.GetConfig().Id.ToString() : "0";
            if (activityId != "0")
            {
                _isNeedAutoShowPromotioinMainUI = QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "1") && QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "2")
                    && QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "3") && !QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "4");
            }
        }
    }

    protected override bool TryAutoShowPromotionMainUI()
    {
        return OpenMainUI(source: "0", auto: true);
    }

    public bool OpenMainUI(string source, bool auto)
    {
        // With no controller or a config id of 0, no slot is checked and an empty list is still
        // passed to the popup manager.
        _allItemList.Clear();
        var activityId = controller == null ? "0" : controller.GetConfig().Id.ToString();
        if (activityId != "0")
        {
            // Each gift is listed only while its slot is unrecorded; e.g. once the free gift is
            // recorded, the list holds the second and third gifts in that order.
            if (!QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "1"))
            {
                _allItemList.Add(FreeGift);
            }

            if (!QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "2"))
            {
                _allItemList.Add(SecondGift);
            }

            if (!QuabeRex.Singleton<GameManager>.Instance.User.HasGotSale(activityId, "3"))
            {
                _allItemList.Add(ThirdGift);
            }
        }

        return PopupPanelManager.Current.ShowEasterSaleMainUI(_allItemList, source, auto);
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
        // Each branch updates the record before tracking, so alreadyGetCount in the tracking call
        // is read after that update.
        if (gift.iapKey == IAP_KEY_FREE)
        {
            if (controller != null && controller.GetConfig().Id != 0)
            {
                QuabeRex.Singleton<GameManager>.Instance.User.UpdateHasGotSaleItem(controller.GetConfig().Id.ToString(), "1");
            }

            if (!_firstCheckTag)
            {
                Tracker.Instance.TrackEasterSaleGift("1", alreadyGetCount.ToString(), GetCurrentGiftLeftTime().ToString());
                _firstCheckTag = true;
            }
        }
        else if (gift.iapKey == IAP_KEY_SECOND)
        {
            if (controller != null && controller.GetConfig().Id != 0)
            {
                QuabeRex.Singleton<GameManager>.Instance.User.UpdateHasGotSaleItem(controller.GetConfig().Id.ToString(), "2");
            }

            if (!_secondCheckTag)
            {
                Tracker.Instance.TrackEasterSaleGift("2", alreadyGetCount.ToString(), GetCurrentGiftLeftTime().ToString());
                _secondCheckTag = true;
            }
        }
        else if (gift.iapKey == IAP_KEY_THIRD)
        {
            if (controller != null && controller.GetConfig().Id != 0)
            {
                QuabeRex.Singleton<GameManager>.Instance.User.UpdateHasGotSaleItem(controller.GetConfig().Id.ToString(), "3");
            }

            if (!_thirdCheckTag)
            {
                Tracker.Instance.TrackEasterSaleGift("3", alreadyGetCount.ToString(), GetCurrentGiftLeftTime().ToString());
                _thirdCheckTag = true;
            }
        }
        // Raised for every gift passed in, including keys that match none of the three branches.
        QuabeRex.EventManager.ExecuteEvent(EVENT_PURCHASE_STATE_CHANGED);
    }

    protected override bool CanClosePromotion()
    {
        // An expired gift timer lets the promotion close; otherwise it may close only when the
        // recorded count for the activity is exactly 4, and with no controller it may always
        // close.
        if (GetCurrentGiftLeftTime() <= 0)
        {
            return true;
        }
        else
        {
            if (controller != null)
            {
                var activityId = controller.GetConfig().Id.ToString();
                return QuabeRex.Singleton<GameManager>.Instance.User.HasGotSaleCount(activityId) == 4;
            }

            return true;
        }
    }

    protected override void Reset()
    {
        // Clearing the tags lets later purchases be tracked again.
        base.Reset();
        _firstCheckTag = false;
        _secondCheckTag = false;
        _thirdCheckTag = false;
    }
}
