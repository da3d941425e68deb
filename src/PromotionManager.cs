/*
 * Keeps one shared instance of each promotion and passes game events on to them: user reset,
 * server data overwrite, popup close and per-frame ticks. Init sorts the promotions by configured
 * priority. Ticks start only after the map scene's enter event has fired once. As an order action,
 * Execute runs open checks at the map checkpoint and returns true when a promotion then blocks the
 * scene. Open checks skip promotions with no config entry, and a closed one checks only if no open
 * promotion has a smaller priority number, unless its config turns that gating off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class PromotionManager : Singleton<PromotionManager>, IOrderAction
{
    /// <summary>
    /// Each entry is the shared singleton instance of its promotion type. Init reorders this list
    /// in place, so every later loop runs in configured priority order rather than in this listing
    /// order.
    /// </summary>
    public List<IPromotion> promotions = new List<IPromotion>()
    {

        PromotionBase<PromotionEaster>.Instance ,
        PromotionBase<PromotionValentine>.Instance ,
        PromotionBase<PromotionWinter>.Instance ,
        PromotionBase<PromotionSpring>.Instance,
        PromotionBase<PromotionThanksGiving>.Instance,
        PromotionBase<PromotionSaveMoney>.Instance,
        PromotionBase<PromotionChristmas>.Instance,
        PromotionBase<PromotionHalloween>.Instance,
        PromotionBase<PromotionDayOfTheDead>.Instance,
        PromotionBase<PromotionNewNeighbour>.Instance,
        PromotionBase<PromotionNewYear>.Instance,
        PromotionBase<PromotionCombinationSofaSale>.Instance,
        PromotionBase<PromotionCombinationTeaSale>.Instance,
        PromotionBase<PromotionCombinationClockSale>.Instance,
        PromotionBase<PromotionCombinationPackageSale>.Instance,
        PromotionBase<PromotionFindDucks>.Instance,
        PromotionBase<PromotionGoodNeighbour>.Instance,
        PromotionBase<PromotionMonkeySaleBox>.Instance,
        PromotionBase<PromotionMothersDay>.Instance,
        PromotionBase<PromotionFathersDaySale>.Instance,
        PromotionBase<PromotionSummer>.Instance,
    };

    LocalPromotionDataModelManager _localDataModelManager = null;
    /// <summary>
    /// Filled lazily by GetPromotionConfItem. A promotion whose lookup returns null is not cached,
    /// so it is looked up again on every call.
    /// </summary>
    Dictionary<IPromotion, PromotionCommonConfItem> _promotionDict = new Dictionary<IPromotion, PromotionCommonConfItem>();

    /// <summary>
    /// Fetched from the current user's data models on first access and reused after that.
    /// </summary>
    public LocalPromotionDataModelManager localDataModelManager
    {
        get
        {
            if (_localDataModelManager == null)
            {
                _localDataModelManager = Singleton<GameManager>.Instance.User.GetDataModel<LocalPromotionDataModelManager>();
            }
            return _localDataModelManager;
        }
    }

    PromotionManager()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            return;
        }
    }
    /// <summary>
    /// Gates Update. The map-enter event sets it and nothing here resets it, so promotion timers do
    /// not tick before the player first reaches the map.
    /// </summary>
    bool _enteredMapScene = false;
    public void Init()
    {
        // The map-enter handler unregisters itself on its first call, so it runs only once.
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnFinishedEnterMapScene);
        EventManager.RegisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, OnUserModelReset);
        EventManager.RegisterEvent(UserModel.ServerOverriderEvent, OnArchivingChanged);
        EventManager.RegisterEvent<Type>("PopupPanel.close", OnPopupPanelClose);
        // Sorts ascending by configured priority, so a smaller number comes first. For priorities
        // 3 and 1 the comparer gives 3 - 1 = 2 > 0, which puts the priority-1 promotion ahead. An
        // undefined promotion type is only logged and is still sorted.
        promotions.Sort((PromotionA, PromotionB) =>
        {
            if (PromotionA.PromotionType == ActivityType.Undefine)
            {
                Debug.LogError(PromotionA.GetType() + " promotionType is undefined");
            }
            if (PromotionB.PromotionType == ActivityType.Undefine)
            {
                Debug.LogError(PromotionB.GetType() + " promotionType is undefined");
            }
            return PromotionCommonConf.Instance.GetPromotionPriority(PromotionA.PromotionType) - PromotionCommonConf.Instance.GetPromotionPriority(PromotionB.PromotionType);
        });
        // Promotions are initialised after sorting, so they start in priority order.
        for (int i = 0; i < promotions.Count; i++)
        {
            promotions[i].Init();
        }
    }

    /// <summary>
    /// Only the first promotion whose main UI type matches the closed panel is considered. If it
    /// can show and has a user model, its last auto-show time is set to its last refresh time.
    /// </summary>
    void OnPopupPanelClose(Type panelType)
    {
        for (int i = 0; i < promotions.Count; i++)
        {
            IPromotion promotion = promotions[i];
            if (promotion.MainUIType == panelType)
            {
                if (promotion.CanShow && promotion.userModel != null)
                {
                    promotion.userModel.LastAutoShowMainUITime = promotion.userModel.LastRefreshTime;
                }
                break;
            }
        }
    }

    void OnArchivingChanged()
    {
        for (int i = 0; i < promotions.Count; i++)
        {
            promotions[i].OnArchivingChanged();
        }
    }

    /// <summary>
    /// Passed on only when the reset is for the current user.
    /// </summary>
    void OnUserModelReset(UserModel user)
    {
        if (user.CurrUser)
        {
            for (int i = 0; i < promotions.Count; i++)
            {
                promotions[i].OnUserModelReset();
            }
        }
    }

    void OnFinishedEnterMapScene(bool changeScene)
    {
        _enteredMapScene = true;
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnFinishedEnterMapScene);
    }

    /// <summary>
    /// Only promotions that also implement IPromotionUpdateHandler get ticks. They receive unscaled
    /// delta time, so time scaling does not change their timers.
    /// </summary>
    void Update()
    {
        if (!_enteredMapScene)
        {
            return;
        }

        for (int i = 0; i < promotions.Count; i++)
        {
            IPromotionUpdateHandler cur = (promotions[i] as IPromotionUpdateHandler);
            if (cur != null)
            {
                cur.Update(Time.unscaledDeltaTime);
            }
        }
    }

    /// <summary>
    /// On the map scene, returns false at once while the environment is not in its normal state.
    /// Otherwise, open checks run only on the active main map in normal state, and true is returned
    /// only when a promotion then blocks the scene.
    /// </summary>
    public bool Execute()
    {
        if (Singleton<GameManager>.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }
        if (Singleton<GameManager>.Instance.IsActiveMainMapScene() && HopEnvController.Current.Status == HopEnvStatus.Normal)
        {
            PromotionCheckOpen(PromotionCheckPoint.MapScene);
            if (PromotionBlockSceneCheck())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks promotions in sorted order and tracks the smallest priority number among those that
    /// are open or pre-open. A closed promotion checks opening only if its priority is not above
    /// that minimum, or if its config sets openByPriority to false. Example: the first promotion
    /// has priority 1, and since the minimum starts at int.MaxValue it checks. If it opens, the
    /// minimum becomes 1, and a later priority-3 one with openByPriority true is skipped because 3
    /// &gt; 1.
    /// </summary>
    public void PromotionCheckOpen(PromotionCheckPoint checkPoint)
    {
        int minPriority = int.MaxValue;
        for (int i = 0; i < promotions.Count; i++)
        {
            IPromotion promotion = promotions[i];
            PromotionCommonConfItem confItem = GetPromotionConfItem(promotion);
            if (confItem == null)
            {
                continue;
            }
            int itemPriority = confItem.priority;
            // 未开启或未预开启的促销检查。
            if (!promotion.IsOpen && !promotion.IsPreOpen)
            {
                if (itemPriority <= minPriority || !confItem.openByPriority)
                {
                    promotion.CheckOpen(checkPoint);
                }
            }
            // Tested again after CheckOpen, so a promotion that has just opened also lowers the
            // minimum for the ones after it.
            if (promotion.IsOpen || promotion.IsPreOpen)
            {
                minPriority = itemPriority < minPriority ? itemPriority : minPriority;
            }
        }
    }

    /// <summary>
    /// Stops at the first promotion, in priority order, that reports blocking.
    /// </summary>
    bool PromotionBlockSceneCheck()
    {
        for (int i = 0; i < promotions.Count; i++)
        {
            IPromotion promotion = promotions[i];
            if (promotion.BlockSceneCheck())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first match in priority order, or null when no promotion uses that button type.
    /// </summary>
    public IPromotion GetPromotionByMapButtonType(Type mapButtonType)
    {
        for (int i = 0; i < promotions.Count; i++)
        {
            if (promotions[i].MapButtonType == mapButtonType)
            {
                return promotions[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A matching promotion with no config is skipped and the search goes on. Returns int.MaxValue
    /// when no configured promotion uses this button type.
    /// </summary>
    public int GetEntryPriorityByMapButtonType(Type mapButtonType)
    {
        for (int i = 0; i < promotions.Count; i++)
        {
            if (promotions[i].MapButtonType == mapButtonType)
            {
                PromotionCommonConfItem confItem = GetPromotionConfItem(promotions[i]);
                if (confItem != null)
                {
                    return confItem.entryPriority;
                }
            }
        }
        return int.MaxValue;
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Promotion;
    }

    public PromotionCommonConfItem GetPromotionConfItem(IPromotion promotion)
    {
        PromotionCommonConfItem confItem = null;
        // On a cache miss, falls back to the shared config, looked up by promotion type.
        if (!_promotionDict.TryGetValue(promotion, out confItem))
        {
            confItem = PromotionCommonConf.Instance.GetPromotionConfItem(promotion.PromotionType);
            if (confItem != null)
            {
                _promotionDict[promotion] = confItem;
            }
        }
        return confItem;
    }
}
