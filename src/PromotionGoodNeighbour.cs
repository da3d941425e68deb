/*
 * Runs a rolling single-gift promotion: each gift is picked from grade-ranked config items using
 * the player's level, days since install, coin balance, recent purchases and coins spent.
 * RefreshOpenStatus keeps an activated gift open while time remains, or else tries to activate a
 * new one through FirstTimeGiftLogic (while nextGiftTime is 0) or NextTimeGiftLogic, writing the
 * gift key, times and countdown into PromotionGoodNeighbourUserModel. Once open, it requests the
 * asset bundle and reports readiness through AssetsReady. Update ticks TimeLeft down in whole
 * seconds corrected against the UTC clock, and OnCostCoin feeds the spending total used to choose
 * the next grade.
 */
using QuabeRex.Utils;

/// <summary>
/// 好邻居促销活动逻辑
/// </summary>
public class PromotionGoodNeighbour : PromotionBase<PromotionGoodNeighbour>, IPromotionUpdateHandler
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/HopUI/CoinSaleGiftBox/GoodNeighbourEntry.prefab";

    #region Events

    public const string EVENT_STATE_CHANGED = "PromotionGoodNeighbour.StateChanged";

    #endregion

    public const string AB_NAME = "coinsalegiftbox.ab";

    /// <summary>
    /// _isAssetReady backs AssetsReady; _isDownloadingAsset stops RefreshOpenStatus from requesting
    /// the bundle again while a download is under way.
    /// </summary>
    private bool _isAssetReady;
    private bool _isDownloadingAsset;

    public PromotionGoodNeighbour()
    {}

    protected override string[] GetIAPKeys()
    {
        // The key list follows the user model's current gift: one key while a gift is set, an
        // empty array otherwise.
        if (!string.IsNullOrEmpty((userModel as PromotionGoodNeighbourUserModel).currentGiftIapKey))
        {
            return new string[] { (userModel as PromotionGoodNeighbourUserModel).currentGiftIapKey };
        }

        return new string[0];
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(HopUIDiamondGiftEntry);
    }

    public override string MapButtonPath => ENTRY_PREFAB_PATH;

    protected override System.Type GetMainUIType()
    {
        return typeof(CoinSaleGiftBoxPop);
    }

    protected override System.Type GetPreopenUIType()
    {
        // 没有预开启弹窗
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Promotion_GoodNeighbour;
    }
    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }
    protected override bool AssetsReady
    {
        get { return _isAssetReady; }
    }

    #region UserModel

    private const float _DELTA_BUFF = 0;

    /// <summary>
    /// Accumulates unscaled frame time between countdown steps; only the fractional remainder is
    /// carried after each step.
    /// </summary>
    private float _deltaBuff = _DELTA_BUFF;

    public override IPromotionUserModel userModel
    {
        get
        {
            if (_userModel == null)
            {
                _userModel = new PromotionGoodNeighbourUserModel();
            }
            return _userModel;
        }
    }

    private IGoodNeighbourIAPItem lastGift
    {
        get
        {
            string iapKey = (userModel as PromotionGoodNeighbourUserModel).lastGiftIapKey;
            return GoodNeighbourIAPConfig.Instance.GetGoodNeighbourIapItemByIapKey(iapKey);
        }
    }

    public IGoodNeighbourIAPItem CurrentGift
    {
        get
        {
            string iapKey = (userModel as PromotionGoodNeighbourUserModel).currentGiftIapKey;
            return GoodNeighbourIAPConfig.Instance.GetGoodNeighbourIapItemByIapKey(iapKey);
        }
    }

    /// <summary>
    /// 玩家是否买过大于上一个礼包等级的礼包
    /// 返回买过的最高礼包等级，未买过则返回-1
    /// </summary>
    private int PurchasedGrade
    {
        get
        {
            // The search window runs from the last gift's activation time to now, starting at
            // timestamp 0 while lastGiftTime is still 0; -1 comes back when no purchase is found
            // or its key has no IAP item.
            var startTime = (int)(userModel as PromotionGoodNeighbourUserModel).lastGiftTime;

            long endTime = TimeUtil.GetUTCTimestamp(true);
            var iapKey = GameManager.Instance.User.GetExpensivestPurchaseRecord(startTime, (int)endTime);
            if (iapKey != null)
            {
                var iapItem = GameIAPConfig.Instance.GetIAPItemByKey(iapKey);
                if (iapItem != null)
                {
                    return iapItem.grade;
                }
            }

            return -1;
        }
    }

    public void OnCostCoin(int num)
    {
        // Zero and negative amounts are ignored, so costCoins only grows until a new gift resets
        // it to 0.
        if (num > 0)
        {
            (userModel as PromotionGoodNeighbourUserModel).costCoins += num;
        }
    }

    #endregion

    protected override void RefreshOpenStatus()
    {
        if (!_isOpen)
        {
            var localUserModel = userModel as PromotionGoodNeighbourUserModel;
            // An already activated gift stays open only while time remains; once its time is
            // spent, the model is marked completed instead.
            if(localUserModel.IsPromotionOpened)
            {
                // 已经激活此促销活动
                var remainTime = GetCurrentGiftLeftTime();
                if (remainTime > 0)
                {
                    SetOpenStatus(true);
                }
                else
                {
                    localUserModel.SetCompleted();
                }
            }
            else
            {
                // 检查是否应该激活此促销活动
                var currentTimestamp = TimeUtil.GetUTCTimestamp(true);

                IGoodNeighbourIAPItem newGiftIapItem = null;

                // While nextGiftTime is 0 the first-gift rules apply; once a gift has been
                // scheduled, the follow-up rules apply.
                if (localUserModel.nextGiftTime == 0)
                {
                    newGiftIapItem = FirstTimeGiftLogic();
                }
                else
                {
                    newGiftIapItem = NextTimeGiftLogic();
                }

                if (newGiftIapItem != null)
                {
                    // 设置下一个礼包的触发时间和当前礼包信息
                    localUserModel.nextGiftTime = currentTimestamp + newGiftIapItem.GetIntervalTime() + newGiftIapItem.DurationTime;
                    localUserModel.currentGiftIapKey = newGiftIapItem.iapKey;
                    localUserModel.lastGiftIapKey = newGiftIapItem.iapKey;
                    localUserModel.lastGiftTime = currentTimestamp;
                    // The spending total restarts for each gift, so NextTimeGiftLogic sees only
                    // coins spent since this activation.
                    localUserModel.costCoins = 0;

                    localUserModel.IsClosed = false;
                    localUserModel.TimeLeft = newGiftIapItem.DurationTime;
                    localUserModel.LastRefreshTime = currentTimestamp;

                    SetOpenStatus(true);
                }
            }
        }
        else
        {
            SetOpenStatus(GetCurrentGiftLeftTime() > 0);
        }

        // Both flags guard the request, so one is made only when none is pending and the bundle is
        // not yet marked ready.
        if (_isOpen && !_isAssetReady && !_isDownloadingAsset)
        {
            _isDownloadingAsset = true;
            AssetBundleHelper.instance.MakeSureHasAssetBundles(OnResourceReady, new[] { AB_NAME });
        }
    }

    private void OnResourceReady()
    {
        _isAssetReady = true;
        _isDownloadingAsset = false;

        FireStateChangeEvent();
    }


    public override int GetCurrentGiftLeftTime()
    {
        // Returns -1 when there are no gifts or the model is closed or not activated; otherwise
        // TimeLeft truncated to whole seconds, e.g. 59.9 becomes 59.
        if (userModel != null
            && AllGift != null
            && AllGift.Length > 0
            && !userModel.IsClosed
            && userModel.IsPromotionOpened)
        {
            return (int)userModel.TimeLeft;
        }
        return -1;
    }

    /// <summary>
    /// 第一个礼包的刷新逻辑
    /// </summary>
    /// <returns></returns>
    private IGoodNeighbourIAPItem FirstTimeGiftLogic()
    {
        // 首次礼包需要先满足等级、天数和金币条件才会显示
        var CommonFirstGoodNeighborUnlockLevel = CommonConfig.FirstPromotionComeOutLevel;
        var purchasedGrade = PurchasedGrade;
        var now = (int)TimeUtil.GetUTCTimestamp(true);

        var localUserModel = GameManager.Instance.User;
        // Whole days since install by integer division, e.g. 200000 seconds gives 2.
        int past_day = (now - localUserModel.InstallTime)/60/60/24;

        IGoodNeighbourIAPItem newGiftIapItem = null;
        if (localUserModel.CurrMaxLevel >= CommonFirstGoodNeighborUnlockLevel)
        {
            var  CommonFirstGoodNeighborUnlockDay =  CommonConfig.OtherPromotionComeOutDay;
            var  CommonFirstGoodNeighborUnlockCoins = CommonConfig.OtherPromotionComeOutCoins;

            // The later day threshold is checked first; the earlier FirstPromotionComeOut tier
            // only runs before that day is reached.
            if (past_day >= CommonFirstGoodNeighborUnlockDay)
            {
                if (localUserModel.CashBase < CommonFirstGoodNeighborUnlockCoins)
                {
                    // With a purchase grade other than 0, including -1 for none, the offer comes
                    // from GetNextGradeIapItem for that grade.
                    if (purchasedGrade == 0)
                    {
                        newGiftIapItem = GoodNeighbourIAPConfig.Instance.grade0IapItem;
                    }
                    else 
                    {
                        // 买的礼包直接跳到下一等级的礼包
                        newGiftIapItem = GoodNeighbourIAPConfig.Instance.GetNextGradeIapItem(purchasedGrade,true);
                    }
                }
            }
            else if( past_day >= CommonConfig.FirstPromotionComeOutDay)
            {
                if (localUserModel.CashBase < CommonConfig.FirstPromotionComeOutCoins)
                {
                    // In the early tier only a purchase grade of exactly 0 yields a gift; any
                    // other value returns null.
                    if (purchasedGrade == 0)
                    {
                        newGiftIapItem = GoodNeighbourIAPConfig.Instance.grade0IapItem;
                    }
                }
            }
        }
        return newGiftIapItem;
    }

    /// <summary>
    /// 后续礼包刷新逻辑
    /// </summary>
    /// <returns></returns>
    private IGoodNeighbourIAPItem NextTimeGiftLogic()
    {
        IGoodNeighbourIAPItem newGiftIapItem = null;

        var localUserModel = userModel as PromotionGoodNeighbourUserModel;
        var currentTimestamp = (int)TimeUtil.GetUTCTimestamp(true);

        // No follow-up gift is picked until the scheduled time has strictly passed.
        if (currentTimestamp > localUserModel.nextGiftTime)
        {
            int grade = lastGift == null ? 0 : lastGift.grade;

            // Any purchase since the last gift moves up from the last gift's grade, coin spending
            // keeps that grade (0 is raised to 2), and neither moves down; e.g. last grade 3 with
            // no purchase and no spending asks for the grade before 3.
            if (PurchasedGrade >= 0)
            {
                newGiftIapItem = GoodNeighbourIAPConfig.Instance.GetNextGradeIapItem(grade, true);
            }
            else if (localUserModel.costCoins > 0)
            {
                if (grade == 0)
                {
                    grade = 2;
                }
                newGiftIapItem = GoodNeighbourIAPConfig.Instance.GetIapItemByGrade(grade, false);
            }
            else
            {
                newGiftIapItem = GoodNeighbourIAPConfig.Instance.GetPreviousGradeIapItem(grade,false);
            }
        }

        if (newGiftIapItem != null)
        {
            // 检查条件：玩家当前金币是否小于触发条件
            var user = GameManager.Instance.User;
            // A picked gift is offered only while the player's coins are below its ComeOutCoins
            // threshold; otherwise null is returned.
            if (user.CashBase < newGiftIapItem.ComeOutCoins)
            {
                return newGiftIapItem;
            }
        }
        return null;
    }


    public void Update(float unscaledDeltaTime)
    {
        UpdateRemainDuration(unscaledDeltaTime);
    }

    private void UpdateRemainDuration(float unscaledDeltaTime)
    {
        // 当前礼包处于打开状态时，统计当前礼包剩余时间
        if (userModel.IsPromotionOpened && !userModel.IsClosed)
        {
            // Below one accumulated second nothing changes, so the countdown moves in whole-second
            // steps.
            _deltaBuff += unscaledDeltaTime;
            if (_deltaBuff < 1.0f)
            {
                return;
            }
            else
            {
                // 服务器时间校正机制，在UI Update中执行
                if (userModel.LastRefreshTime <= 0)
                {
                    userModel.LastRefreshTime = TimeUtil.GetUTCTimestamp(true);
                }

                // Whole seconds are taken and the fraction kept, e.g. a buffer of 1.3 counts 1
                // second and carries 0.3.
                var deltaTime = (int)_deltaBuff;
                _deltaBuff -= deltaTime;
                userModel.LastRefreshTime += deltaTime;

                var currentTimestamp = TimeUtil.GetUTCTimestamp(true);
                var deltaTimestamp = currentTimestamp - userModel.LastRefreshTime;

                // 计算自上次修改当前时间之后，可能发生的时间偏移，将时间偏移量消化到LastRefreshTime
                if (deltaTimestamp >= 1)
                {
                    userModel.LastRefreshTime += deltaTimestamp;
                }

                // 跟新时间
                if (userModel.TimeLeft > 0)
                {
                    userModel.TimeLeft -= deltaTime;

                    // E.g. a 1-second step with the clock 60 seconds ahead takes 61 from TimeLeft.
                    if (deltaTimestamp >= 1)
                    {
                        userModel.TimeLeft -= deltaTimestamp;
                    }

                    if (userModel.TimeLeft <= 0)
                    {
                        userModel.TimeLeft = 0;
                        userModel.SetCompleted();

                        SetOpenStatus(false);
                    }
                }
            }
        }
    }

    protected override bool IsCheckOpenPoint(PromotionCheckPoint checkPoint)
    {
        return checkPoint == PromotionCheckPoint.MapScene
            || checkPoint == PromotionCheckPoint.DiamondShop;
    }

    protected override void Reset()
    {
        base.Reset();
        // Reset also empties the gift array and the time buffer, so the next gift starts a fresh
        // countdown.
        _allGift = new IGameIapItem[0];

        _deltaBuff = _DELTA_BUFF;
    }
}
