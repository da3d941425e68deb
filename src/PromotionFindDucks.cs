/*
 * Runs a duck sale that offers two gifts one at a time: the baby gift first, then the mama gift
 * once the baby gift is bought and the player has left the level scene. _currentGift holds the
 * gift on offer, and CanShow hides the promotion while it is null. OnInited picks that gift from
 * the purchased keys in FindDucksActivityUserModel, and RefreshCurrentGift, run before each
 * auto-popup check, switches it and fires a state change only when it differs. A purchase clears
 * the current gift, and a baby-gift purchase subscribes to scene unloads to unlock the mama gift.
 */
using UnityEngine.SceneManagement;
/// <summary>
/// 找鸭子的促销活动逻辑
/// </summary>
public class PromotionFindDucks : PromotionBase<PromotionFindDucks>
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/DuckSaleEntry.prefab";
    #region Events

    public const string EVENT_STATE_CHANGED = "PromotionFindDucks.StateChanged";

    #endregion

    #region IAP

    public const string IAP_KEY_BABY_GIFT = "com.matchington.mansion.littleduck499";

    public const string IAP_KEY_MAMA_GIFT = "com.matchington.mansion.motherduck1199";

    #endregion

    /// <summary>
    /// Gate for the mama gift in RefreshCurrentGift; set on init when the baby gift was already
    /// bought, or after leaving the level scene following that purchase.
    /// </summary>
    private bool _canOpenMAMAGift;

    private IGameIapItem _currentGift;

    public IGameIapItem currentGift
    {
        get { return _currentGift; }
    }

    protected override string[] GetIAPKeys()
    {
        return new[] { IAP_KEY_BABY_GIFT, IAP_KEY_MAMA_GIFT };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(FindDucksGiftEntry);
    }

    public override string MapButtonPath => ENTRY_PREFAB_PATH;

    protected override System.Type GetMainUIType()
    {
        return typeof(FindDucksGiftBox);
    }

    protected override System.Type GetPreopenUIType()
    {
        // 没有预开启弹窗
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    public override bool CanShow
    {
        get
        {
            return base.CanShow && currentGift != null;
        }
    }

    protected override void OnInited()
    {
        if (IsOpen)
        {
            // 初始化当前礼包
            var localUserModel = userModel as FindDucksActivityUserModel;
            // Nothing is offered until the user model reports a played level; with both gifts
            // bought, _currentGift is left unset.
            if (localUserModel != null && localUserModel.isOncePlayedLevel)
            {
                if (!localUserModel.PurchasedIAPKeys.Contains(IAP_KEY_BABY_GIFT))
                {
                    _canOpenMAMAGift = false;
                    _currentGift = GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_BABY_GIFT);
                }
                else if (!localUserModel.PurchasedIAPKeys.Contains(IAP_KEY_MAMA_GIFT))
                {
                    _canOpenMAMAGift = true;
                    _currentGift = GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_MAMA_GIFT);
                }
            }
        }
    }

    protected override bool BeforeCheckAutoPopupMainUI()
    {
        // Only refreshes the offered gift; the returned value is false on every call.
        RefreshCurrentGift();

        return false;
    }

    private void RefreshCurrentGift()
    {
        var localUserModel = userModel as FindDucksActivityUserModel;
        if (localUserModel != null && localUserModel.isOncePlayedLevel)
        {
            if (!localUserModel.PurchasedIAPKeys.Contains(IAP_KEY_BABY_GIFT))
            {
                // Comparing keys avoids firing a state change on every check while the same gift
                // stays on offer.
                if (currentGift == null || currentGift.iapKey != IAP_KEY_BABY_GIFT)
                {
                    _currentGift = GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_BABY_GIFT);
                    FireStateChangeEvent();
                }
            }
            else if (_canOpenMAMAGift && !localUserModel.PurchasedIAPKeys.Contains(IAP_KEY_MAMA_GIFT))
            {
                if (currentGift == null || currentGift.iapKey != IAP_KEY_MAMA_GIFT)
                {
                    _currentGift = GameIAPConfig.Instance.GetIAPItemByKey(IAP_KEY_MAMA_GIFT);
                    FireStateChangeEvent();
                }
            }
        }
    }

    protected override bool TryAutoShowPromotionMainUI()
    {
        // Shows only the currently offered gift, with "AutoPop" as the source string.
        return PopupPanelManager.Current.ShowPromotionUI(new[] { currentGift }, MainUIType, "AutoPop", true, true);
    }

    protected override bool CanClosePromotion()
    {
        // 由于Ducks活动的左上角显示原因，所以不预留关闭按钮
        return false;
    }

    protected override void OnPurchasedGift(IGameIapItem gift)
    {
        if (gift.iapKey == IAP_KEY_BABY_GIFT)
        {
            // 购买Baby礼包时，会刷新按钮展示
            FireStateChangeEvent();
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        // Cleared for any gift, so CanShow stays false until RefreshCurrentGift picks the next
        // one.
        _currentGift = null;
    }

    private void OnSceneUnloaded(Scene scene)
    {
        // 购买Baby礼包后，离开关卡场景时开放Mama礼包
        if (scene.name == SceneType.LevelScene.ToString())
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;

            _canOpenMAMAGift = true;
            FireStateChangeEvent();
            // 因为可能已经弹一次了，所以尝试修改判定值
            if (userModel != null && IsOpen)
            {
                userModel.LastAutoShowMainUITime = 0;
            }
        }
    }

    protected override void Reset()
    {
        base.Reset();
        _canOpenMAMAGift = false;
        _currentGift = null;
    }
}
