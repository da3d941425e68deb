/*
 * Runs a timed coin-sale offer. CheckToOpen, called at the main view or diamond shop, makes sure
 * the popup's asset bundle is present, expires the running offer, and when none runs picks a new
 * DiamondPayItem by level, install age, cash and recent purchases. The singleton keeps the running
 * offer, its start time, the earliest time for the next offer and the previous offer's grade, and
 * persists them through SerializeToJson and DeserializeFromJson. Init sets the open state and
 * subscribes to purchase results, and a successful purchase of the running offer closes it early.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Purchase;

public class PromotionDaily : IPromotion
{
    public const string EVENT_STATE_CHANGED = "PromotionDaily.StateChanged"; // param == bool isOpen

    #region private

    private static PromotionDaily _instance;

    private int _costCoins;
    /// <summary>
    /// UTC seconds before which no new offer is chosen; 0 means none has ever been chosen, which
    /// selects FirstTimeGiftLogic.
    /// </summary>
    private long _nextGiftTime;
    /// <summary>
    /// The last offer chosen, kept after it closes so NextTimeGiftLogic can start from its Grade.
    /// </summary>
    private DiamondPayItem _lastIap;
    private DiamondPayItem _currentGift;
    /// <summary>
    /// UTC seconds when the current offer started; it is the base for the remaining time and for
    /// the purchase window in PurchasedGrade.
    /// </summary>
    private long _lastGiftTime;
    private bool _isOpen;
    /// <summary>
    /// Set once the asset download has started, so CheckToOpen requests it only once.
    /// </summary>
    private bool _isDownloadingAssets;

    private PromotionDaily() { }

    public static PromotionDaily Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionDaily();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
        get
        {
            return typeof(HopUIDiamondGiftEntry);
        }
    }

    public Type GiftBoxType
    {
        get
        {
            return typeof(CoinSaleGiftBoxPop);
        }
    }

    /// <summary>
    /// True only while the flag is set and the offer still has time left; the setter fires
    /// EVENT_STATE_CHANGED only on a real change.
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }
        private set
        {
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED, _isOpen);
            }
        }
    }

    /// <summary>
    /// Coins spent during the current offer. It resets to 0 when a new offer starts, and a positive
    /// value keeps the next offer at the same grade.
    /// </summary>
    public int CostCoins
    {
        get
        {
            return _costCoins;
        }
        set
        {
            _costCoins = value;
        }
    }

    public DiamondPayItem CurrentGift
    {
        get
        {
            return _currentGift;
        }
    }

    public bool CanShow
    {
        get
        {
            return IsOpen && AssetsReady;
        }
    }

    /// <summary>
    /// Grade of the most expensive purchase between the current offer's start and now, or -1 when
    /// there is none or its key is not in DiamondPayConfig.
    /// </summary>
    private int PurchasedGrade
    {
        get
        {
            long currTime = TimeUtil.GetUTCTimestamp(true);
            string iapKey = GameManager.Instance.User.GetExpensivestPurchaseRecord((int)_lastGiftTime, (int)currTime);
            if (iapKey != null)
            {
                DiamondPayItem item = DiamondPayConfig.Current.GetPayItem(iapKey);
                if (item != null)
                {
                    return item.Grade;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// True when the popup's asset bundle has nothing missing.
    /// </summary>
    private bool AssetsReady
    {
        get
        {
            return
                !AssetBundleManager.Instance.HasMissingAssets(true, new string[] { "CoinSaleGiftBox.ab".ToLower() });
        }
    }

    #endregion private

    #region public

    /// <summary>
    /// IsOpen is computed from whatever offer is loaded at this point, so it reflects saved data
    /// only if DeserializeFromJson ran before.
    /// </summary>
    public void Init()
    {
        IsOpen = GetCurrentGiftLeftTime() > 0;
        EventManager.RegisterEvent<PurchaseResult>(SolreTraBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        if (checkPoint != PromotionCheckPoint.MainView &&
            checkPoint != PromotionCheckPoint.DiamondShop)
        {
            return new PromotionCheckResult(false, false);
        }

        // Missing assets start a download once and report closed. Later calls go on, and CanShow
        // keeps the popup hidden until the bundle is ready.
        if (!AssetsReady && !_isDownloadingAssets)
        {
            AssetBundleManager.Instance.DownloadMissingAssets(true, new string[] { "CoinSaleGiftBox.ab".ToLower() });
            _isDownloadingAssets = true;
            return new PromotionCheckResult(false, false);
        }

        if (CurrentGift != null)
        {
            int leftTime = GetCurrentGiftLeftTime();
            // An expired offer is closed with leftTime 0, so _nextGiftTime stays unchanged.
            if (leftTime <= 0)
            {
                CloseCurrentGift(leftTime);
            }
        }

        bool tryShowPopup = false;
        if (CurrentGift == null)
        {
            long ts = TimeUtil.GetUTCTimestamp(true);
            DiamondPayItem giftItem = null;
            if (_nextGiftTime == 0)
            {
                giftItem = FirstTimeGiftLogic();
            }
            else
            {
                giftItem = NextTimeGiftLogic();
            }

            // An item is used only when the store reports it purchasable.
            if (giftItem != null && 
                SolreTraManager.Instance.CheckPayItemsAvailable(giftItem) == CheckIAPItemAvailableResult.Success)
            {
                // The next offer waits for this offer's duration plus a random interval: a start
                // at 1000 with interval 600 and duration 3600 gives 5200.
                _nextGiftTime = ts + giftItem.GetIntervalTime() + giftItem.DurationTime;
                _costCoins = 0;
                _lastIap = giftItem;
                _currentGift = giftItem;
                _lastGiftTime = ts;

                Tracker.Instance.TrackPromotionStarted(giftItem.iapId, giftItem.iapKey);

                tryShowPopup = true;
            }
        }

        IsOpen = GetCurrentGiftLeftTime() > 0;

        bool hasShowPopup = false;
        // The popup opens automatically only for a newly chosen offer, at the main view, once the
        // assets are ready.
        if (CanShow && tryShowPopup && checkPoint == PromotionCheckPoint.MainView)
        {
            hasShowPopup = PopupPanelManager.Current.ShowSaleGiftBoxUI(CurrentGift, "AutoPop", true);
        }
        
        return new PromotionCheckResult(IsOpen, hasShowPopup);
    }

    /// <summary>
    /// Returns the remaining seconds, 0 once expired, or -1 when there is no offer; IsOpen treats
    /// both 0 and -1 as closed.
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null)
        {
            int pastTime = (int)(TimeUtil.GetUTCTimestamp(true) - _lastGiftTime);
            return Mathf.Max(CurrentGift.DurationTime - pastTime, 0);
        }
        return -1;
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        if (result.code != 0)
        {
            return;
        }
        string iapKey = result.iapKey;
        // Matches the purchase key against the offer's store ID, not its config key.
        if (CurrentGift != null && iapKey == CurrentGift.iapId)
        {
            CloseCurrentGift(-1);
        }
    }

    /// <summary>
    /// The first offer needs the level limit. Then either the later install-day threshold applies
    /// with cash below its coin limit, or else the earlier day threshold with cash below its own
    /// limit. Days use whole-day division, e.g. 200000 seconds gives 2.
    /// </summary>
    private DiamondPayItem FirstTimeGiftLogic()
    {
        // Activity config
        int levelLimit = CommonConfig.FirstPromotionComeOutLevel;
        int purchasedGrade = PurchasedGrade;
        int ts = (int)TimeUtil.GetUTCTimestamp(true);
        UserModel userInfo = GameManager.Instance.User;
        int dayFromInstall = (ts - userInfo.InstallTime) / 60 / 60 / 24;

        // Trigger config
        DiamondPayItem item = null;
        if (userInfo.CurrMaxLevel >= levelLimit)
		{
            if (dayFromInstall >= CommonConfig.OtherPromotionComeOutDay)
			{
                if (userInfo.CashBase < CommonConfig.OtherPromotionComeOutCoins)
				{
                    // A grade-0 purchase gives a grade-0 offer; any other value, including -1 for
                    // no purchase, goes to GetPayGiftItemNextGrace.
                    if (purchasedGrade == 0)
                    {
                        item = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false);
                    }
                    else
                    {
                        item = DiamondPayConfig.Current.GetPayGiftItemNextGrace(purchasedGrade, true);
                    }
				}
			}
            else if (dayFromInstall >= CommonConfig.FirstPromotionComeOutDay)
			{
                if (userInfo.CashBase < CommonConfig.FirstPromotionComeOutCoins)
				{
                    // In the earlier window, only a grade-0 purchase yields an offer.
                    if (purchasedGrade == 0)
					{
                        item = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false);
					}
				}
			}
		}
        return item;
    }

    /// <summary>
    /// Later offers start only after _nextGiftTime, from the last offer's grade (0 when none). A
    /// purchase since that offer started uses GetPayGiftItemNextGrace. Coins spent keep the same
    /// grade, with 0 raised to 2. Otherwise GetPayGiftItemPreviousGrace is used.
    /// </summary>
    private DiamondPayItem NextTimeGiftLogic()
    {
        DiamondPayItem item = null;
        int ts = (int)TimeUtil.GetUTCTimestamp(true);
        if (ts > _nextGiftTime)
        {
            int grade = _lastIap == null ? 0 : _lastIap.Grade;
            if (PurchasedGrade >= 0)
            {
                item = DiamondPayConfig.Current.GetPayGiftItemNextGrace(grade, true);
            }
            else if (_costCoins > 0)
            {
                if (grade == 0)
                {
                    grade = 2;
                }
                item = DiamondPayConfig.Current.GetPayGiftItemByGrace(grade, false);
            }
            else
            {
                item = DiamondPayConfig.Current.GetPayGiftItemPreviousGrace(grade, false);
            }
        }

        if (item != null)
        {
            UserModel user = GameManager.Instance.User;
            // The chosen item is offered only while the user's cash is below its ComeOutCoins.
            if (user.CashBase < item.ComeOutCoins)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Shortens the wait for the next offer by the unused time: closing with 1000 seconds left
    /// moves 5200 to 4200, so the interval counts from the close.
    /// </summary>
    private void CloseCurrentGift(long leftTime = -1)
    {
        if (leftTime < 0)
        {
            leftTime = GetCurrentGiftLeftTime();
        }
        _nextGiftTime -= leftTime;
        _currentGift = null;
        IsOpen = false;
    }

    /// <summary>
    /// Only the DEATH type restores state, and missing keys give 0 or null; _isOpen is not changed
    /// here.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
    {
        if (curJson == null)
        {
            return;
        }
        if (type == UserDataDeserializeType.DEATH)
        {
            _nextGiftTime = curJson.GetLong("DiamondGift_NextGiftTime", 0);
            _costCoins = curJson.GetInt("DiamondGift_CostCoin", 0);

            MTJSONObject lastIapJson = curJson.Get("DiamondGift_lastIap");
            if (lastIapJson != null && lastIapJson.isDict)
            {
                _lastIap = new DiamondPayItem();
                _lastIap.DeserializeFromJson(lastIapJson);
            }
            else
            {
                _lastIap = null;
            }

            MTJSONObject currentIapJson = curJson.Get("DiamondGift_currentIap");
            if (currentIapJson != null && currentIapJson.isDict)
            {
                _currentGift = new DiamondPayItem();
                _currentGift.DeserializeFromJson(currentIapJson);
            }
            else
            {
                _currentGift = null;
            }

            _lastGiftTime = curJson.GetLong("DiamondGift_lastGiftTime", 0);
        }
    }

    /// <summary>
    /// Writes the keys DeserializeFromJson reads, only for DEATH_AND_LIFE; other types get null.
    /// Absent offers are left out rather than written as null.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (type == UserDataSerializeType.DEATH_AND_LIFE)
		{
            MTJSONObject curJson = MTJSONObject.CreateDict();
            curJson.Set("DiamondGift_NextGiftTime", _nextGiftTime);
            curJson.Set("DiamondGift_CostCoin", _costCoins);
            if (_lastIap != null)
            {
                curJson.Set("DiamondGift_lastIap", _lastIap.SerializeToJson());
            }
            if (CurrentGift != null)
            {
                curJson.Set("DiamondGift_currentIap", CurrentGift.SerializeToJson());
            }
            curJson.Set("DiamondGift_lastGiftTime", _lastGiftTime);
            return curJson;
        }
		return null;
    }

    /// <summary>
    /// Clears the offer state without changing the open flag or firing the event.
    /// </summary>
    public void Reset()
    {
        _nextGiftTime = 0;
        _costCoins = 0;
        _lastIap = null;
        _lastGiftTime = 0;
        _currentGift = null;
    }

    #endregion public
}


/// <summary>
/// Result of CheckToOpen: whether the offer is open and whether a popup was shown.
/// </summary>
public struct PromotionCheckResult
{
    public bool IsOpen;
    public bool HasPopup;

    public PromotionCheckResult(bool isOpen, bool hasPopup)
    {
        IsOpen = isOpen;
        HasPopup = hasPopup;
    }
}
