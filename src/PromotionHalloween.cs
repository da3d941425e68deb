/*
 * Runs a single-gift Halloween sale whose reward hand-off is tied to the House map. OnAwardDone
 * marks the user model completed when the House map is current, and otherwise queues itself with
 * CrossMapTaskManager for that map. It is called after each purchase and once at init, where it
 * only resumes an award that is still pending.
 */
using QuabeRex.Utils;
using System;
using UnityEngine;

/// <summary>
/// 万圣节活动逻辑
/// </summary>
public class PromotionHalloween : PromotionBase<PromotionHalloween>
{
    #region Events

    public const string EVENT_STATE_CHANGED = "PromotionHalloween.StateChanged";

    #endregion

    #region IAP

    public const string IAP_KEY_GIFT = "com.matchington.mansion.halloweenblackcat999";

    #endregion

    private const string _ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/BlackCatSale/BlackCatSaleEntry.prefab";

    protected override string[] GetIAPKeys()
    {
        return new[] { IAP_KEY_GIFT };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(HalloweenGiftEntry);
    }

    public override string MapButtonPath => _ENTRY_PREFAB_PATH;

    protected override System.Type GetMainUIType()
    {
        return typeof(HalloweenGiftBox);
    }

    protected override System.Type GetPreopenUIType()
    {
        return typeof(HalloweenGiftPreOpenBox);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Feature_Halloween_Blackcat;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    public IGameIapItem FirstGift => GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_GIFT);

    protected override void OnInited()
    {
        base.OnInited();
        OnAwardDone(true);
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
        OnAwardDone();
    }

    public bool OnAwardDone(bool init = false)
    {
        HalloweenBlackCatUserModel localUserModel = userModel as HalloweenBlackCatUserModel;
        HalloweenBlackCatController localController = controller as HalloweenBlackCatController;
        // Needs both the user model and the controller in their Halloween types; otherwise nothing
        // happens and false is returned.
        if (localUserModel == null
            || localController == null)
            return false;

        // 走关卡发放
        if (init && !localUserModel.awardDone)
        {
            return false;
        }

        if (localController != null)
        {
            // 防止没有次数的时候走关卡发放
            if (HopEnvController.Current != null 
                &&QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap ==MapType.House)
            {
                (userModel as HalloweenBlackCatUserModel).isCompleted = true;
                (userModel as HalloweenBlackCatUserModel).awardDone = false;
                return true;
            }

            // A purchase sets the pending flag so a later init can resume the award; at init the
            // flag is already set.
            if (!init)
                (userModel as HalloweenBlackCatUserModel).awardDone = true;
            // The queued task for MapType.House re-runs OnAwardDone with init false and returns
            // its result.
            CrossMapTaskManager.Instance.AddTask(MapType.House, () =>
            {
                return OnAwardDone();
            });
        }
        else
        {
            MTDebug.LogError("[PromotionHalloween] OnAwardDone: HalloweenBlackCatController is null.");
        }
        return false;
    }
}
