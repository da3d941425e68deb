/*
 * Runs a new-neighbour sale that opens for players at or above a configured level who have not
 * closed it, and on first opening only for players who have never purchased. Opening sets the
 * remaining time from the configured duration. While the sale is open, one asset bundle download
 * is started, and the sale counts as asset-ready only after that download calls back and fires a
 * state-change event. While the sale is opened and not closed, per-frame ticks count down whole
 * seconds, catch up on wall-clock time that passed without ticks, and close the sale at zero.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
public class PromotionNewNeighbour : PromotionBase<PromotionNewNeighbour>, IPromotionUpdateHandler
{
    public const string EVENT_STATE_CHANGED = "PromotionNewNeighbour.StateChanged";
    public const string IAP_KEY = "com.matchington.mansion.newneighborsale99";
    public const string AB_NAME = "promotionnewneighbour.ab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/NewNeighbourSale/NewNeighbour_BuyPopup.prefab";
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/NewNeighbourSale/NewNeighbourEntry.prefab";

    private bool _isAssetReady = false;
    private bool _isDownloadingAsset = false;

    protected override string[] GetIAPKeys()
    {
        return new string[] { IAP_KEY };
    }

    protected override System.Type GetMapButtonType()
    {
        return typeof(NewNeighbourActivityEntry);
    }

    public override string MapButtonPath => ENTRY_PREFAB_PATH;

    protected override System.Type GetMainUIType()
    {
        return typeof(NewNeighbourActivityMainUI);
    }

    protected override System.Type GetPreopenUIType()
    {
        return null;
    }

    protected override ActivityType GetPromotionType()
    {
        return ActivityType.Promotion_NewNeighbour;
    }

    protected override string GetStateChangedEventName()
    {
        return EVENT_STATE_CHANGED;
    }

    /// <summary>
    /// Creates this promotion's own user model type on first access.
    /// </summary>
    public override IPromotionUserModel userModel
    {
        get
        {
            if (_userModel == null)
            {
                _userModel = new PromotionNewNeighbourUserModel();
            }
            return _userModel;
        }
    }

    protected override bool AssetsReady
    {
        get
        {
            return _isAssetReady; 
        }
    }

    protected override void OnPromotionOpen()
    {
        base.OnPromotionOpen();
        // Each opening resets the time left to the full configured duration and sets the refresh
        // time to now.
        userModel.TimeLeft = NewNeighbourSaleConf.Instance.duration;
        userModel.LastRefreshTime = TimeUtil.GetUTCTimestamp(true);
    }

    private void OnResourceReady()
    {
        _isAssetReady = true;
        _isDownloadingAsset = false;
        FireStateChangeEvent();
    }

    /// <summary>
    /// While closed, a promotion that has opened before reopens only if time is left, and one never
    /// opened opens only for users with no purchases. While open, it stays open only while time is
    /// left. An open promotion without assets starts one download, and the downloading flag
    /// prevents repeats.
    /// </summary>
    protected override void RefreshOpenStatus()
    {
        if (!_isOpen)
        {   
            if (!userModel.IsClosed
                && Singleton<GameManager>.Instance.User.CurrMaxLevel >= NewNeighbourSaleConf.Instance.openNeedLevel)
            {
                if (userModel.IsPromotionOpened)
                {
                    SetOpenStatus(GetCurrentGiftLeftTime() > 0);
                }
                else if (!Singleton<GameManager>.Instance.User.HasPurchased())
                {
                    SetOpenStatus(true);
                }
            }
        }
        else
        {
            SetOpenStatus(GetCurrentGiftLeftTime() > 0);
        }

        if (_isOpen && !_isAssetReady && !_isDownloadingAsset)
        {
            _isDownloadingAsset = true;
            AssetBundleHelper.instance.MakeSureHasAssetBundles(OnResourceReady, AB_NAME);  
        }
    }

    /// <summary>
    /// Returns -1 unless gifts exist and the promotion has opened and is not closed. Otherwise it
    /// returns the time left, truncated to int.
    /// </summary>
    public override int GetCurrentGiftLeftTime()
    {
        if (userModel != null && AllGift != null && AllGift.Length > 0 && !userModel.IsClosed && userModel.IsPromotionOpened)
        {
            return (int)userModel.TimeLeft;
        }
        return -1;
    }

    public void Update(float unscaledDeltaTime)
    {
        UpdateRemainDuration(unscaledDeltaTime);
    }

    /// <summary>
    /// Buffers fractional frame time so the countdown moves in whole seconds. Three frames of 0.4 s
    /// give 1.2, so one second is applied and 0.2 carries over.
    /// </summary>
    float _deltaBuff = 0;

    void UpdateRemainDuration(float unscaledDeltaTime)
    {
        if (userModel.IsPromotionOpened && !userModel.IsClosed)
        {
            _deltaBuff += unscaledDeltaTime;
            if (_deltaBuff < 1)
            {
                return;
            }

            // A missing refresh time is set to now, so the catch-up step does not subtract the
            // whole time since the epoch.
            if (userModel.LastRefreshTime <= 0)
            {
                userModel.LastRefreshTime = TimeUtil.GetUTCTimestamp(true);
            }

            int delta = (int)_deltaBuff;
            _deltaBuff -= delta;

            // The refresh time advances by the ticked seconds, then jumps to now when the wall
            // clock is ahead, for example after a pause. That gap is also taken off the time left:
            // 100 s left, 1 s ticked and the clock 30 s ahead give 100 - 1 - 30 = 69.
            userModel.LastRefreshTime += delta;
            long curUtcTs = TimeUtil.GetUTCTimestamp(true);
            long utcDelta = curUtcTs - userModel.LastRefreshTime;
            if (utcDelta >= 1)
            {
                userModel.LastRefreshTime += utcDelta;
            }

            // Nothing more is counted down once the time left reaches zero, though the refresh
            // time above keeps advancing.
            if (userModel.TimeLeft > 0)
            {
                userModel.TimeLeft -= delta;
                if (utcDelta >= 1)
                {
                    userModel.TimeLeft -= utcDelta;
                }
                // At zero or below, the time is clamped to 0, the user model is marked completed
                // and the promotion is closed.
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
