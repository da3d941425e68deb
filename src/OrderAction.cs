/*
 * Implementations of IOrderAction, each tagged with an IOrderActionType and run through a
 * bool-returning Execute that first checks its own preconditions. Some actions unregister
 * themselves through OrderActionManager.UnRegisterAction once they act, while others, such as the
 * Facebook and purchase ones, never do. Several actions share a guard that does nothing while the
 * map scene's HopEnvController status is not Normal. The actions cover bonus levels, building
 * cutscenes, the daily bonus (fetching its asset bundle first if it is missing), deep-link awards,
 * skin editing, the rating checker, a Facebook connect reward, important mail and pending purchase
 * results.
 */
using UnityEngine;
using System.Collections.Generic;


public class OrderActionBonusLevel : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.BonusLevel;
    }

    public bool Execute()
    {
        // While the map is in a non-Normal status such as Editer, it returns false and stays
        // registered.
        if (GameManager.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }

        if (GameManager.Instance.IsActivityMap())
        {
            return false;
        }

        // Unregisters before CheckBonusState, so one registration triggers the bonus check at most
        // once.
        OrderActionManager.UnRegisterAction(this);
        BonusDataManager.Instance.CheckBonusState();
        return true;
    }
}

public class OrderActionBuildingCutscene : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.BuildingCutscne;
    }
    public bool Execute()
    {
        if (GameManager.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }

        // Returns false even after replaying the cutscene and unregistering.
        MapManager.Current.ReplayBuildingCutscene(false);
        OrderActionManager.UnRegisterAction(this);
        return false;
    }
}

public class OrderActionDailyBonus : IOrderAction
{
    public const string ASSET_BUNDLE_NAME = "dailybonus.ab";
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.DailyBonus;
    }

    public bool Execute()
    {
        if (GameManager.Instance != null && GameManager.Instance.IsMainMapScene())
        {
            // Unregisters as soon as the main map is reached, whether the bonus is then shown, not
            // due, or still waiting on its bundle.
            OrderActionManager.UnRegisterAction(this);
            // A missing bundle is moved to the highest priority and downloaded; in that case this
            // call shows nothing and returns false.
            if (AssetBundleManager.Instance.HasMissingAssets(true, ASSET_BUNDLE_NAME))
            {
                AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, ASSET_BUNDLE_NAME);
                AssetBundleManager.Instance.DownloadMissingAssets(true, ASSET_BUNDLE_NAME);
            }
            else
            {
                // The popup is shown only when dailybonus.Check(0) passes.
                if (GameManager.Instance.User.dailybonus.Check(0))
                {
                    PopupPanelManager.Current.ShowDailyBonus();
                    return true;
                }
            }
        }
        return false;
    }
}

public class OrderActionDeepLinkAward : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.DeepLinkAward;
    }

    public bool Execute()
    {
        int code = -1;
        List<SystemAwardItem> awards;
        // If TryGetAwards fails, nothing is shown and false is returned.
        if (DeepLink.Instance.TryGetAwards(out code, out awards))
        {
            if (code == 0)
            {
                PropertyViewDelayInfo<int> diamondProperty = null;
                PropertyViewDelayInfo<EnergyStruct> energyProperty = null;
                PropertyViewDelayInfo<int> starProperty = null;

                // Every award is granted. Diamond, energy, unlimited energy and star awards also
                // queue a view update, but only the last one of each kind reaches the gift view.
                // Energy and unlimited energy share one slot, so with both present the later one
                // wins.
                for (int i = 0; i < awards.Count; ++i)
                {
                    SystemAwardItem item = awards[i];
                    GameManager.Instance.User.GetAward(item, TrackGotSource.DeepLink);
                    if (item.type == SysteItemType.Diamond)
                    {
                        diamondProperty = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, false, false);
                    } else if (item.type == SysteItemType.Energy)
                    {
                        energyProperty = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), false, false);
                    } else if (item.type == SysteItemType.UnlimitEnergy)
                    {
                        energyProperty = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), false, false);
                    } else if (item.type == SysteItemType.Star)
                    {
                        starProperty = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, item.num, false, false);
                    }
                }

                PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(awards, "UIRewardAnimation/DeepLinkAward",
                diamondProperty, energyProperty, starProperty, "TextLabelCongratulation", true));
            }else
            {
                string code2 = null;
                // Codes 6 and 7 give error key "2" and any other nonzero code gives "1"; for
                // example, code 3 shows "1".
                switch (code)
                {
                    case 6:
                    case 7:
                        code2 = "2";
                        break;
                    default:
                        code2 = "1";
                        break;
                }
                PopupPanelManager.Current.ShowDeepLinkAwardErrorBox(code2);
            }
            // True whenever TryGetAwards succeeds, whether awards or an error box were shown.
            return true;
        }
        return false;
    }
}

public class OrderActionEditSkin : IOrderAction
{
    /// <summary>
    /// Skin keys in the order they were added; the capacity of 5 is only the starting size.
    /// </summary>
    private List<string> _skinKeys = new List<string>(5);

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.EditSkin;
    }

    public bool Execute()
    {
        MapManager manager = MapManager.Current;
        if (manager == null)
        {
            return false;
        }

        // Keys are taken from the front, and keys whose indicator is missing or inactive are
        // dropped. The loop stops at the first usable key, so later keys stay queued for the next
        // Execute.
        while(_skinKeys.Count > 0)
        {
            string skinKey = _skinKeys[0];
            _skinKeys.RemoveAt(0);
            string indicatorKey;
            int amount;
            SkinInfoItem.GetItemKeyByKey(skinKey, out indicatorKey, out amount);
            MapIndicatorObject indicatorObj = null;
            if (manager.Indicators.TryGetValue(indicatorKey, out indicatorObj) && indicatorObj.IsActiveBase() && indicatorObj.IsActiveInEditerModel())
            {
                QuabeRex.EventManager.ExecuteEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, indicatorKey, 
                    SkinCustomizePanelEntry.OrderAction, amount, true);
                // Editer status also makes the Normal-status guard of the other actions fail while
                // editing.
                HopEnvController.Current.Status = HopEnvStatus.Editer;
                return true;
            }
        }
        return false;
    }

    public void AddEditSkin(string skinKey)
    {
        _skinKeys.Add(skinKey);
    }
}

/// <summary>
/// 评价APP
/// </summary>
public class OrderActionEvaluationBox : IOrderAction
{
    private EvaluationBoxAutoShowChecker _evalueBoxChecker;

    /// <summary>
    /// The checker is created and registered when the action is constructed, before the first
    /// Execute.
    /// </summary>
    public OrderActionEvaluationBox()
    {
        _evalueBoxChecker = new EvaluationBoxAutoShowChecker();
        _evalueBoxChecker.Register();
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.EvaluationBox;
    }

    public bool Execute()
    {
        if (GameManager.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }
        if (_evalueBoxChecker == null)
        {
            return false;
        }
        // The action unregisters once the checker asks for the box; Execute itself opens nothing.
        if (_evalueBoxChecker.ShouldPopupBox())
        {
            OrderActionManager.UnRegisterAction(this);
            return true;
        }
        return false;
    }
}

public class OrderActionFacebookConnectAward : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.FacebookConnectAward;
    }
    public bool Execute()
    {
        // The null checks come first so the later member reads short-circuit. This action does not
        // unregister itself.
        if (FacebookHelper.Instance != null && GameManager.Instance.User != null  && PopupPanelManager.Current != null
                && FacebookHelper.Instance.IsLoggedIn && GameManager.Instance.User.CouldReward1stConnGift())
        {
            PopupPanelManager.Current.ShowFB1stLoginAwardBox();
            return true;
        }
        return false;
    }
}

public class OrderActionImportantMsg : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ImportantMsg;
    }
    public bool Execute()
    {
        if (GameManager.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }

        if (MailManager.current == null)
        {
            return false;
        }

        if (!MailManager.current.canShowMsg)
        {
            return false;
        }

        // Skips when NetworkStatus reports no connection.
        if (!NetworkStatus.Instance.IsConnectivity)
        {
            return false;
        }

        ImportantMessageData msg = MailManager.current.CheckImportantMsg();
        if (msg != null)
        {
            MailManager.current.ShowMailLetterPaper(msg, true);
            // Clearing canShowMsg makes later calls return false until it is set true again.
            MailManager.current.canShowMsg = false;
            return true;
        }

        return false;
    }
}

public class OrderActionPurchaseNotice : IOrderAction
{
    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Purchase;
    }

    public bool Execute()
    {
        PurchaseBillingHelper helper = PurchaseBillingHelper.Instance;
        GameIAPConfig iapConfig = GameIAPConfig.Instance;
        if(helper != null && iapConfig != null)
        {
            // Walks the stored results from the first. Failed results, and successful ones whose
            // iapKey has no config item, are removed. The first successful, configured result
            // shows a success prompt and returns true without being removed here.
            QuabeRex.PurchaseResult result = helper.GetFristPurchaseResult(false);
            while(result != null)
            {
                if(result.code == 0)
                {
                    IGameIapItem iapConfigItem = iapConfig.GetIAPItemById(result.iapKey);
                    if(iapConfigItem == null)
                    {
                        helper.RemovePurchaseResult(result);
                    }else
                    {
                        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(QuabeRex.Purchase.SolreTraResult.Succ, iapConfigItem));
                        return true;
                    }
                }else
                {
                    helper.RemovePurchaseResult(result);
                }

                result = helper.GetFristPurchaseResult(false);
            }
        }
        return false;
    }
}
