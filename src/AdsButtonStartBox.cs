/*
 * Rewarded button on the level-start panel. On success it counts the watch both for the start box
 * overall and for the current level, hides the start panel and opens a reward box with the prop
 * data from LevelStart. Its extra gates require some energy, enough failures on the last main
 * level, room in the per-level watch limit and in its own count, and a downloaded asset bundle.
 */
using QuabeRex;
using System.Collections.Generic;
using UnityEngine;

public class AdsButtonStartBox : AdsButton
{
    public LevelStart levelStart;

    protected override string placement { get { return "START_BOX"; } }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            GameManager.Instance.User.videoAdsModel.watchedCountStartBox++;
            GameManager.Instance.User.videoAdsModel.watchCountCurLevel++;            

            TrackReward();
            // The prop data is read from levelStart before that panel is hidden, and then passed
            // to the reward box.
            List<StartPropModel> propDatas = levelStart.GetPropData();
            PopupPanelManager.Current.HideStartBox(levelStart);
            PopupPanelManager.Current.ShowStartBoxAdsRewardBox(propDatas);
        }
    }

    /// <summary>
    /// Unlike the base, a missing ad only shows the notice: the button stays, and neither HideEntry
    /// nor onHide is sent.
    /// </summary>
    protected override void ShowAds()
    {
        if (HopVideoAds.instance.IsCachedRewarded())
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.BeginPlay, GetTrackSource(), GetAward(), hideReason);
            HopVideoAds.instance.ShowRewardedAds(ShowOver, placement, false);
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
        }
    }

    public override string GetAward()
    {
        VideoAdsConfModel.RewardItem e = GameManager.Instance.User.videoAdsModel.config.GetStartBoxAward();
        // Returns "Unknow" when the config has no start-box award item.
        if (e == null || e.item == null)
        {
            return "Unknow";
        }
        return UserModel.GetSystemId(e.item.type, e.item.subType) + "." + e.item.num;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.startBoxUnlockLevel;
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.startBoxNeadRecordPay;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.LevelStartPanel;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfModel.Current.startBoxShowCountMax <= 0;
    }

    protected override bool NoEnergyStartBox()
    {
        // Blocks whenever energy is zero or below.
        return GameManager.Instance.User.EnergyStatus.Energy <= 0;  
    }

    protected override bool FailTimeNotEnough()
    {
        return GameManager.Instance.User.videoAdsModel.failCountLastMainLevel < GameManager.Instance.User.videoAdsModel.config.startBoxActiveFailTimes;
    }

    protected override bool CountEnoughPerLevel()
    {
        // With a limit of 1, one watch in this level sets watchCountCurLevel to 1 and blocks
        // further views.
        if (GameManager.Instance.User.videoAdsModel.watchCountCurLevel >= GameManager.Instance.User.videoAdsModel.config.startBoxWatchTimesOneLevel)    
            return true;

        return false;
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainedCountStartBox <= 0;
    }

    protected override bool ResNotReady()
    {
        // Same pattern as the add-five button: a missing bundle blocks the button and starts its
        // download.
        if (AssetBundleManager.Instance.HasMissingAssets(true, "startboxads.ab"))
        {
            AssetBundleManager.Instance.DownloadMissingAssets(true, "startboxads.ab");
            return true;
        }

        return false;
    }
}
