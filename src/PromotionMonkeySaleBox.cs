/*
 * Runs a buyable gift-box sale. Each purchase adds one unopened box and one purchase count, and
 * the sale can show while purchases stay under the configured maximum. As an order action, Execute
 * hands out pending boxes on the active main map in normal state. If assets are ready, it opens a
 * gift view whose box click draws the reward; if not, it grants a drawn reward at once, or a
 * default one when the sale is closed. Rewards come first from guaranteed thresholds, then from
 * cumulative weights that grow with purchases, and a skin result is swapped for a weighted pick
 * among unowned furniture in its time window.
 */
using QuabeRex;
using QuabeRex.Purchase;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class PromotionMonkeySaleBox : PromotionBase<PromotionMonkeySaleBox>, IOrderAction
{
    /// <summary>
    /// Handed to the base class as the state-changed event name.
    /// </summary>
    public const string EVT_ON_STAGE_CHANGED = "MonkeySaleBox.OnStageChanged";
    protected override string[] GetIAPKeys()
    {
        return new string[] { "com.matchington.mansion.monkeyboxsale099" };
    }
    protected override System.Type GetMapButtonType()
    {
        return typeof(MonkeyBoxSaleEntry);
    }
    public override string MapButtonPath
    {
        get
        {
            return "Assets/Art/AbResources/Activity/MonkeyBoxSale/MonkeyBoxSale_Entry.prefab";
        }
    }
    protected override System.Type GetMainUIType()
    {
        return typeof(MonkeyBoxSaleMain);
    }

    protected override System.Type GetPreopenUIType()
    {
        return typeof(MonkeyBoxSalePreopen);
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.MonkeyBoxSale;
    }

    protected override string GetStateChangedEventName()
    {
        return EVT_ON_STAGE_CHANGED;
    }

    MonkeyBoxSaleServerUserModel _serverUserModel;
    private PropertyViewDelayInfo<int> _delayInfoGold;//万一礼物框 玩家没返回游戏 延迟状态可以保持
    /// <summary>
    /// Energy counterpart of the gold delay info. It is set only when the drawn reward is energy or
    /// unlimited energy.
    /// </summary>
    private PropertyViewDelayInfo<EnergyStruct> _delayInfoEnergy;

    /// <summary>
    /// Needs assets ready, the sale open or pre-open, and at least one purchase left. With a
    /// maximum of 3 and 3 purchases made, 3 - 3 = 0, so it cannot show.
    /// </summary>
    public override bool CanShow
    {
        get
        {
            return AssetsReady && (IsOpen || IsPreOpen) && RemainPurchaseTimes > 0;
        }
    }

    protected override void OnInited()
    {
        base.OnInited();
        InitActivityRef();
    }

    protected override void OnPromotionOpen()
    {
        base.OnActivityOpen();
        InitActivityRef();
    }

    /// <summary>
    /// Records the purchase as one unopened box, which Execute hands out later. User data is then
    /// marked dirty for sync.
    /// </summary>
    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        base.OnPurchasedGift(gift);
        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(SolreTraResult.Succ, gift));
        serverUserModel.boxNotOpenCount++;
        serverUserModel.purchaseTimes++;
        Tracker.Instance.Track("gotGiftBox", new string[] { gift.iapKey, gift.iapId, currentActivityID.ToString() });
        Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
    }
    /// <summary>
    /// The sale may close only once the gift time has run out, meaning it is zero or below.
    /// </summary>
    protected override bool CanClosePromotion()
    {
        if (GetCurrentGiftLeftTime() <= 0)
        {
            return true;
        }
        return false;
    }

    public MonkeyBoxSaleServerUserModel serverUserModel
    {
        get
        {
            if (_serverUserModel == null)
            {
                _serverUserModel = Singleton<GameManager>.Instance.User.GetDataModel<MonkeyBoxSaleServerUserModel>();
            }
            return _serverUserModel;
        }
    }

    /// <summary>
    /// Runs only while the sale is open and an activity manager exists. A running activity id newer
    /// than the stored one resets the saved progress and stores the new id. With the same id, no
    /// unopened boxes and no purchases left, the user model is marked completed.
    /// </summary>
    void InitActivityRef()
    {
        if (IsOpen && Singleton<ActivityManager>.Instance != null)
        {
            int curActivityId = Singleton<ActivityManager>.Instance.GetGoingOnActivityId(ActivityType.MonkeyBoxSale);
            if (curActivityId > serverUserModel.activityID)
            {
                serverUserModel.Reset();
                serverUserModel.activityID = curActivityId;
            }
            else if (curActivityId == serverUserModel.activityID && serverUserModel.boxNotOpenCount <= 0 && RemainPurchaseTimes <= 0)
            {
                _userModel.SetCompleted();
            }
        }
    }

    /// <summary>
    /// Returns 0 without a server model. Otherwise it is the configured maximum minus purchases
    /// made, which can drop below zero, so callers compare with &gt; 0 or &lt;= 0.
    /// </summary>
    public int RemainPurchaseTimes
    {
        get
        {
            if (serverUserModel == null)
            {
                return 0;
            }
            return MonkeyBoxSaleConfig.Instance.maxBuyTimes - serverUserModel.purchaseTimes;
        }
    }
    /// <summary>
    /// Returns -1 when no activity manager exists.
    /// </summary>
    public int currentActivityID
    {
        get
        {
            if (Singleton<ActivityManager>.Instance == null)
            {
                return -1;
            }
            return Singleton<ActivityManager>.Instance.GetConfigID(ActivityType.MonkeyBoxSale);
        }
    }
    /// <summary>
    /// Collects ids of previewable furniture whose time window strictly contains the current UTC
    /// time. The out list is created even when nothing matches, and the result is true only if at
    /// least one id was added.
    /// </summary>
    public bool CanPreviewFurnitures(out List<string> skins)
    {
        List<MonkeyBoxSaleConfig.MonkeyBoxSaleFurniture> furnitures = MonkeyBoxSaleConfig.Instance.furnitures;
        skins = new List<string>();
        long currentTimeStamp = TimeUtil.GetUTCTimestamp();
        foreach (MonkeyBoxSaleConfig.MonkeyBoxSaleFurniture furniture in furnitures)
        {
            if (furniture.canPreview && currentTimeStamp > furniture.timeFrom && currentTimeStamp < furniture.timeTo)
            {
                skins.Add(furniture.ID);
            }
        }
        return !(skins.Count == 0);
    }

    /// <summary>
    /// weight holds a running total, not the entry's own weight. A draw can therefore walk the list
    /// and stop at the first total above the rolled number.
    /// </summary>
    struct MonkeyBoxRandom
    {
        public int weight;
        public int index;
        public SystemAwardItem award;

        public MonkeyBoxRandom(int Weight, int Index, SystemAwardItem Award)
        {
            weight = Weight;
            index = Index;
            award = Award;
        }
    }
    /// <summary>
    /// Shared scratch list. GetRandomAwards fills it, GetFinalRandomReward reads it, and
    /// GetRandomFurniture clears and refills it, so GetFinalRandomReward must read its pick before
    /// asking for furniture.
    /// </summary>
    List<MonkeyBoxRandom> _randomInfos = new List<MonkeyBoxRandom>();
    public SystemAwardItem GetRandomAwards(int purchaseTimes, long curTimeStamp)
    {
        _randomInfos.Clear();

        // The purchase count is reduced by one and floored at 0, so the first purchase is compared
        // with minTime and maxTime as count 0.
        purchaseTimes = Mathf.Max(purchaseTimes - 1, 0);

        List<SystemAwardItem> list = GetFurnituresCanGet(curTimeStamp);
        List<MonkeyBoxSaleConfig.MonkeyBoxSaleWeight> weightList = MonkeyBoxSaleConfig.Instance.weights;
        // Guarantee pass: the first weight entry whose maxTime has been reached and that is not
        // yet marked obtained is marked and granted directly. A skin entry with no furniture
        // available is skipped, so a later entry can qualify.
        for (int i = 0; i < weightList.Count; i++)
        {
            if (purchaseTimes >= weightList[i].maxTime && !serverUserModel.IsAwardAlreadyGet(i))
            {
                serverUserModel.AddAwardAlreadyGet(weightList[i].index);
                SysteItemType itemType = (SysteItemType)weightList[i].type;
                if (itemType == SysteItemType.Skin)
                {
                    if (list.Count == 0)
                    {
                        continue;
                    }
                    return GetRandomFurniture(list);
                }
                else
                {
                    return new SystemAwardItem(itemType, weightList[i].subType, weightList[i].count);
                }
            }
        }
        // Weighted pass: entries whose minTime has been reached join the pool. Skin entries are
        // left out once obtained or when no furniture is available, and zero weights are skipped.
        for (int i = 0; i < weightList.Count; i++)
        {
            MonkeyBoxSaleConfig.MonkeyBoxSaleWeight itemConfig = weightList[i];
            if (purchaseTimes >= itemConfig.minTime)
            {
                if (itemConfig.type == (int)SysteItemType.Skin && (serverUserModel.IsAwardAlreadyGet(i) || list.Count == 0)) //家具已经全满级了
                {
                    continue;
                }
                //加权平均
                int weight = itemConfig.weight;
                if (weight == 0)
                {
                    continue;
                }
                // Weight grows geometrically with purchases past minTime. For weight 10, ratio 2,
                // minTime 1 and a shifted count of 3, the result is 10 * 2^(3-1) = 40. The power
                // is truncated to int.
                int powTimes = Mathf.Max(0, purchaseTimes - itemConfig.minTime);
                int ratio = (int)Mathf.Pow(itemConfig.weightRatio, powTimes);
                weight *= ratio;
                int preWeight = 0;
                if (_randomInfos.Count != 0)
                {
                    preWeight = _randomInfos[_randomInfos.Count - 1].weight;
                }
                // Stored as a running total, so entries of 40 and then 15 are stored as 40 and 55.
                weight += preWeight;
                SystemAwardItem tempAward = new SystemAwardItem((SysteItemType)itemConfig.type, itemConfig.subType, itemConfig.count);
                MonkeyBoxRandom tempRandom = new MonkeyBoxRandom(weight, itemConfig.index, tempAward);
                _randomInfos.Add(tempRandom);
            }
        }
        return GetFinalRandomReward(list);
    }

    /// <summary>
    /// Lists furniture whose time window strictly contains the timestamp and whose skin the user
    /// does not yet own at the configured level. Each one is offered as a single skin award.
    /// </summary>
    List<SystemAwardItem> GetFurnituresCanGet(long curTimeStamp)
    {
        List<SystemAwardItem> list = new List<SystemAwardItem>();
        List<MonkeyBoxSaleConfig.MonkeyBoxSaleFurniture> furnitures = MonkeyBoxSaleConfig.Instance.furnitures;
        UserModel userModel = Singleton<GameManager>.Instance.User;
        for (int i = 0; i < furnitures.Count; i++)
        {
            if (curTimeStamp <= furnitures[i].timeFrom)
            {
                continue;
            }
            if (curTimeStamp >= furnitures[i].timeTo)
            {
                continue;
            }
            string tempKey;
            int level = 0;
            // Splits the configured id into a skin key and a level, so ownership is checked at
            // that level.
            SkinInfoItem.GetItemKeyByKey(furnitures[i].ID, out tempKey, out level);
            SkinStatus tempStatus = userModel.GetSkinStatus(tempKey, true);
            if (!tempStatus.IsOwnSkin(level))//如果可以发放此家具
            {
                list.Add(new SystemAwardItem(SysteItemType.Skin, furnitures[i].ID, 1));
            }
        }
        return list;
    }

    /// <summary>
    /// Rolls in [0, total) and picks the first entry whose running total is above the roll. With
    /// totals 40 and 55, a roll of 39 picks the first entry and 40 picks the second. The pick is
    /// marked obtained, and a skin pick is replaced by a furniture item drawn from the given list.
    /// </summary>
    SystemAwardItem GetFinalRandomReward(List<SystemAwardItem> furnitures)
    {
        SystemAwardItem resultReward = null;
        int maxWeight = _randomInfos[_randomInfos.Count - 1].weight;
        int randomWeight = Random.Range(0, maxWeight);
        for (int i = 0; i < _randomInfos.Count; i++)
        {
            if (randomWeight < _randomInfos[i].weight)
            {
                serverUserModel.AddAwardAlreadyGet(_randomInfos[i].index);
                resultReward = _randomInfos[i].award;
                break;
            }
        }
        if (resultReward.type == SysteItemType.Skin)
        {
            resultReward = GetRandomFurniture(furnitures);
        }
        return resultReward;
    }

    /// <summary>
    /// Builds running totals over the available furniture from each item's configured weight,
    /// skipping zero weights, then draws the same way as GetFinalRandomReward. An item matches its
    /// config when the award subtype's string form equals the config id. Returns null when no
    /// running total is above the roll.
    /// </summary>
    SystemAwardItem GetRandomFurniture(List<SystemAwardItem> furnitures)
    {
        List<MonkeyBoxSaleConfig.MonkeyBoxSaleFurniture> furnitureConfigs = MonkeyBoxSaleConfig.Instance.furnitures;
        _randomInfos.Clear();
        for (int i = 0; i < furnitures.Count; i++)
        {
            SystemAwardItem item = furnitures[i];
            for (int j = 0; j < furnitureConfigs.Count; j++)
            {
                MonkeyBoxSaleConfig.MonkeyBoxSaleFurniture config = furnitureConfigs[j];
                if (config.weight == 0)
                    continue;
                if (item.subType.ToString() == config.ID)
                {
                    int weight = 0;
                    if (_randomInfos.Count != 0)
                    {
                        weight = _randomInfos[_randomInfos.Count - 1].weight;
                    }
                    weight += config.weight;
                    MonkeyBoxRandom tempRandom = new MonkeyBoxRandom(weight, 0, item);
                    _randomInfos.Add(tempRandom);
                }
            }
        }
        int maxWeight = _randomInfos[_randomInfos.Count - 1].weight;
        int randomWeight = UnityEngine.Random.Range(0, maxWeight);
        for (int k = 0; k < _randomInfos.Count; k++)
        {
            if (randomWeight < _randomInfos[k].weight)
            {
                return _randomInfos[k].award;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false when no box is pending. If the sale is open and assets are ready, the gift
    /// view is shown and the reward is drawn later on box click. If the sale is open without
    /// assets, a reward is drawn and granted now. If the sale is closed, the configured default
    /// award is granted with the gold.
    /// </summary>
    bool CheckToSendBoxReward()
    {
        if (serverUserModel != null && serverUserModel.boxNotOpenCount > 0)
        {
            SystemAwardItem goldItem = MonkeyBoxSaleConfig.Instance.goldAward;
            SystemAwardItem randomReward = null;
            bool tempIsDefaultAward = true;
            if (IsOpen)
            {
                if (AssetsReady)
                {
                    MonkeyBoxSaleGiftView.MonkeyBoxSaleGiftViewParams param = new MonkeyBoxSaleGiftView.MonkeyBoxSaleGiftViewParams();
                    param.clearDelayInfo = ClearDelayInfo;
                    param.onBoxClicked = OnBoxClicked;
                    PopupPanelManager.Current.ShowMonkeyBoxSaleGiftView(param);
                    return true;

                }
                else
                {
                    randomReward = GetRandomAwards(serverUserModel.purchaseTimes, TimeUtil.GetUTCTimestamp());
                    tempIsDefaultAward = false;
                }
            }
            else
            {
                randomReward = MonkeyBoxSaleConfig.Instance.defaultAward;
            }
            GetAward(goldItem, randomReward, tempIsDefaultAward);
            ShowDefaultGiftView(goldItem, randomReward);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Used as the close callback of both reward views. It removes the delayed counter displays
    /// added by GetAward and drops the references.
    /// </summary>
    void ClearDelayInfo()
    {
        if (_delayInfoGold != null)
        {
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(_delayInfoGold);
            _delayInfoGold = null;
        }
        if (_delayInfoEnergy != null)
        {
            UserInfo.Current.energyPropertyView.RemoveDelayInfo(_delayInfoEnergy);
            _delayInfoEnergy = null;
        }
    }
    /// <summary>
    /// Called by the gift view on box click. It draws a reward for the current purchase count,
    /// grants it with the gold, and returns gold first, then the random award, for display.
    /// </summary>
    List<SystemAwardItem> OnBoxClicked()
    {
        SystemAwardItem goldItem = MonkeyBoxSaleConfig.Instance.goldAward;
        SystemAwardItem randomReward = GetRandomAwards(serverUserModel.purchaseTimes, TimeUtil.GetUTCTimestamp());
        GetAward(goldItem, randomReward, false);
        return new List<SystemAwardItem>() { goldItem, randomReward };
    }
    void ShowDefaultGiftView(SystemAwardItem gold, SystemAwardItem randomAward)
    {

        // Lists the random award before the gold, the opposite of OnBoxClicked's list.
        PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(new List<SystemAwardItem> { randomAward, gold }, "UIRewardAnimation/DeepLinkAward",
            _delayInfoGold, _delayInfoEnergy, null, string.Empty, true, string.Empty, string.Empty, string.Empty, ClearDelayInfo));
    }
    /// <summary>
    /// Grants the gold and the random award, then registers delayed counter displays with a
    /// float.MaxValue delay, so the counters stay held until ClearDelayInfo removes them. A diamond
    /// reward is added to the gold display amount, so 100 gold plus 20 diamonds shows 120. Energy
    /// and unlimited energy go to the energy display.
    /// </summary>
    void GetAward(SystemAwardItem gold, SystemAwardItem randomAward, bool isDefaultAward)
    {
        //发奖励
        int preAddCount = gold.num;
        Singleton<GameManager>.Instance.User.GetAward(gold, TrackGotSource.MonkeyBoxSale);
        Singleton<GameManager>.Instance.User.GetAward(randomAward, TrackGotSource.MonkeyBoxSale);
        Tracker.Instance.TrackMonkeyBoxSaleGotGift(serverUserModel.purchaseTimes, randomAward, isDefaultAward);
        if (randomAward.type == SysteItemType.Diamond)
        {
            preAddCount += randomAward.num;
        }
        else if (randomAward.type == SysteItemType.Energy)
        {
            PropertyViewDelayInfo<EnergyStruct> info = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(randomAward.num, 0), true, false);
            _delayInfoEnergy = info;
        }
        else if (randomAward.type == SysteItemType.UnlimitEnergy)
        {
            PropertyViewDelayInfo<EnergyStruct> info = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, randomAward.num), true, false);
            _delayInfoEnergy = info;
        }
        _delayInfoGold = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, preAddCount, true, false);

        //发奖励结束
        serverUserModel.boxNotOpenCount--;
        // One box has just been used up; the sale is completed when no boxes remain unopened and
        // no purchases are left.
        if (serverUserModel.boxNotOpenCount <= 0 && RemainPurchaseTimes <= 0)
        {
            _userModel.SetCompleted();
        }
        Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.MonkeyBoxSaleAward;
    }

    /// <summary>
    /// Returns false when the game manager or environment is missing. Otherwise it hands out a
    /// pending box only on the active main map in normal state.
    /// </summary>
    public bool Execute()
    {
        GameManager gManager = Singleton<GameManager>.Instance;
        if (gManager == null)
        {
            return false;
        }
        HopEnvController env = HopEnvController.Current;
        if (env == null)
        {
            return false;
        }
        if (gManager.IsActiveMainMapScene() &&
            env.Status == HopEnvStatus.Normal)
        {
            if (CheckToSendBoxReward())
            {
                return true;
            }
        }
        return false;
    }
}
