/*
 * Extra-moves button. A click does not play an ad itself: it calls OnTurplate on the AddFiveStep
 * and opens the turnplate box. On top of the base gates it shows only on main or bonus levels,
 * only after enough failures on the last main level, only while the per-fail watch limit in the
 * level log is not reached, and only once its asset bundle is present.
 */
using QuabeRex;
using UnityEngine;


public class AdsButtonColdDownAdd5 : AdsButton 
{
    [SerializeField]
    private AddFiveStep _addFive;

    protected override string placement { get { return "EXTRA_MOVES"; } }

    /// <summary>
    /// Sends ClickAddFiveEntry instead of the base ClickEntry.
    /// </summary>
    protected override void TrackClickEntry()
    {
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClickAddFiveEntry, GetTrackSource(), GetAward(), hideReason);
    }

    /// <summary>
    /// Replaces the base ShowAds entirely, so there is no cache check, no BeginPlay track and no
    /// no-ads notice at this point.
    /// </summary>
    protected override void ShowAds()
    {
        _addFive.OnTurplate();
        PopupPanelManager.Current.ShowAddFiveTurnplateBox();
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
    }

    void OnEnable()
    {
        CheckVisibleAndSetActive();
    }

    public override bool CheckClosed()
    {
		return VideoAdsConfModel.Current.addFiveShowCountMax <= 0;
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainCountAddFiveTurnplate <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.AddFive;
    }

    public override string GetAward()
    {
        return "none";
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.addFiveUnlockLevel;
    }

    protected override bool BlockBranchLevel()
    {
        return !GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel();
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.addFiveNeadRecordPay;
    }

    protected override bool AddFiveFailTimesNotEnougth()
    {
		// With addFiveFailTimes at 2 and one recorded failure, 1 < 2 holds and the button stays
		// hidden.
		return GameManager.Instance.User.videoAdsModel.failCountLastMainLevel < GameManager.Instance.User.videoAdsModel.config.addFiveFailTimes;
    }

    protected override bool TimeLimitOneFail()
    {
		// Blocks once the watch count in the current level log reaches the configured limit.
		return LevelController.Current.levelLog.addFiveAdsTimes >= GameManager.Instance.User.videoAdsModel.config.addFiveWatchTimesOneFail;
    }

    /// <summary>
    /// A missing bundle both blocks the button and starts the download, so a later visibility check
    /// (for example on re-enable) can show it once the bundle arrives.
    /// </summary>
    protected override bool ResNotReady()
    {
        if (AssetBundleManager.Instance.HasMissingAssets(true, "addfiveads.ab"))
        {
            AssetBundleManager.Instance.DownloadMissingAssets(true, "addfiveads.ab");
            return true;
        }

        return false;
    }
}
