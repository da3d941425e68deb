/*
 * An ad button that grants the AddFiveTurnplateBox reward item after a rewarded video, tracked
 * under its own source. It bypasses the base show path. ShowAds checks for a cached rewarded ad
 * itself and then either plays it with an empty placement and without resuming music afterwards,
 * or shows the no-video box.
 */
using QuabeRex;
using UnityEngine;

public class AdsButtonTernplate : AdsButton
{
    [SerializeField]
    private AddFiveTurnplateBox _turnplateBox;

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);

        if (succ)
        {
            // A successful watch lowers watchedCountTotal by one, then hands the reward to the box
            // and logs a hidden-entry event.
            GameManager.Instance.User.videoAdsModel.watchedCountTotal--;

            _turnplateBox.OnSucc();

            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(),
                VideoAdsTrackHideEntryReason.AddFiveTurnplateHide);
        }
    }

    void OnEnable()
    {
        // Logs a ShowEntry event each time the object is enabled.
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(),
            GetAward(), hideReason);
    }

    protected override string placement { get { return string.Empty; } }

    protected override void ShowAds()
    {
        if (HopVideoAds.instance.IsCachedRewarded())
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.BeginPlay, GetTrackSource(), GetAward(), hideReason);

            // Passing autoResumeBg as false leaves background music stopped after the ad closes.
            HopVideoAds.instance.ShowRewardedAds(ShowOver, placement, false);
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
        }
    }

    public override bool CheckClosed()
    {
        // This button is never closed by configuration.
        return false;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.AddFiveTernplate;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(_turnplateBox.rewardItem.item.type, _turnplateBox.rewardItem.item.subType) + "." + _turnplateBox.rewardItem.item.num;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.addFiveUnlockLevel;
    }

    protected override bool BlockBranchLevel()
    {
        // Blocks the button on any level that is neither a main nor a bonus level.
        return !GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel();
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.addFiveNeadRecordPay;
    }
}
