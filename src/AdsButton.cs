/*
 * Base behaviour for rewarded-video buttons: a click is tracked, the ad plays if one is cached,
 * and HopVideoAds reports the outcome to ShowOver. Visibility comes from CheckVisibleInner, a
 * fixed chain of gates in which the first failing gate stores hideReason and hides the button.
 * That reason then travels with every tracking call. Subclasses supply the placement, award text,
 * track source, unlock level, closed flag and pay rule, and may override the optional gates, which
 * return false (not blocking) by default. CheckVisibleAndSetActive applies the result to the
 * GameObject and reports show or hide.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using QuabeRex;


public abstract class AdsButton : MonoBehaviour
{
    [HideInInspector]
    protected Button _button;
    [HideInInspector]
    public Action onHide;

    /// <summary>
    /// Reason from the most recent visibility check, or None when the button was visible. It keeps
    /// its value until the next check and goes out with every TrackVideoAds call.
    /// </summary>
    protected VideoAdsTrackHideEntryReason hideReason;
    /// <summary>
    /// Placement name passed to HopVideoAds.ShowRewardedAds.
    /// </summary>
    protected abstract string placement { get; }

    public abstract string GetAward();
    public abstract VideoAdsTrackSource GetTrackSource();
    public abstract bool CheckClosed();

    protected abstract int GetUnlockLevel();
    /// <summary>
    /// When true, CheckPaid hides the button for users who paid before the unlock level.
    /// </summary>
    protected abstract bool NeadRecordPay();

    /// <summary>
    /// The click handler is wired only here, so a subclass that overrides Awake must call
    /// base.Awake or clicks do nothing.
    /// </summary>
    protected virtual void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(() =>
        {
            TrackClickEntry();
            ShowAds();
        }
        );
    }


    protected virtual void TrackClickEntry()
    {
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClickEntry, GetTrackSource(), GetAward(), hideReason);
    }

    /// <summary>
    /// The cache is checked again at click time. When no ad is ready, the button is hidden without
    /// the generic track (sendTrack false); a HideEntry with NotReady is sent explicitly instead,
    /// and then onHide is raised.
    /// </summary>
    protected virtual void ShowAds()
    {
        if (HopVideoAds.instance.IsCachedRewarded())
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.BeginPlay, GetTrackSource(), GetAward(), hideReason);
            HopVideoAds.instance.ShowRewardedAds(ShowOver, placement);
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
            CheckVisibleAndSetActive(false);
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), VideoAdsTrackHideEntryReason.NotReady);
            if (null != onHide)
            {
                onHide.Invoke();
            }
        }
    }

    /// <summary>
    /// Subclasses call this first and then grant their reward. Success counts toward the global
    /// watch total; failure shows the no-video notice.
    /// </summary>
    public virtual void ShowOver(bool succ)
    {
        if (succ)
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.PlayComplete, GetTrackSource(), GetAward(), hideReason);
            GameManager.Instance.User.videoAdsModel.watchedCountTotal++;
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.PlayFailed, GetTrackSource(), GetAward(), hideReason);
        }
    }

    /// <summary>
    /// Runs on every disable, including when CheckVisibleAndSetActive deactivates the GameObject,
    /// and passes ShowOver to ClearCallBackIfIsIt.
    /// </summary>
    public virtual void OnDisable()
    {
        HopVideoAds.instance.ClearCallBackIfIsIt(ShowOver);
    }


    /// <summary>
    /// Subclasses pass false after an ad finishes, to refresh visibility without sending another
    /// show or hide event.
    /// </summary>
    public virtual void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        bool visible = CheckVisible();

        gameObject.SetActive(visible);

        if (!sendTrack)
        {
            return;
        }

        if (visible)
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
        }
        else
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), hideReason);
        }
    }


    public virtual bool CheckVisible()
    {
        return CheckVisibleInner();
    }

    bool CheckVisibleInner()
    {
        // Reset first so that a visible result never carries a stale reason. Gate order matters:
        // with ads switched off in config and no network, the reason recorded is AdsNotOpen, not
        // NetworkNotReachable.
        hideReason = VideoAdsTrackHideEntryReason.None;

        if (!GameManager.Instance.User.videoAdsModel.config.isOpen)
        {
            hideReason = VideoAdsTrackHideEntryReason.AdsNotOpen;
            return false;
        }

        if (CheckCheckServerClose())
        {
            hideReason = VideoAdsTrackHideEntryReason.AdsNotOpenServer;
            return false;
        }

        if (CheckGDPRBlock())
        {
            hideReason = VideoAdsTrackHideEntryReason.GDPRBlock;
            return false;
        }

        if (HopVideoAds.instance.isLowMemoryDevice)
        {
            hideReason = VideoAdsTrackHideEntryReason.IsLowMemoryDevice;
            return false;
        }

        if (!NetworkStatus.Instance.IsConnectivity)
        {
            hideReason = VideoAdsTrackHideEntryReason.NetworkNotReachable;
            return false;
        }

        if (!HopVideoAds.instance.IsCachedRewarded())
        {
            hideReason = VideoAdsTrackHideEntryReason.NotReady;
            return false;
        }

        if (CheckLevelNotEnough())
        {
            hideReason = VideoAdsTrackHideEntryReason.LevelNotEnough;
            return false;
        }

        if (CheckClosed())
        {
            hideReason = VideoAdsTrackHideEntryReason.Closed;
            return false;
        }

        if (CheckPaid())
        {
            hideReason = VideoAdsTrackHideEntryReason.HasPaid;
            return false;
        }

        // A true result from CheckUnlockLimit blocks the button and is reported as
        // InstallDayLimit.
        if (GameManager.Instance.User.videoAdsModel.CheckUnlockLimit())
        {
            hideReason = VideoAdsTrackHideEntryReason.InstallDayLimit;
            return false;   
        }

        // The global remaining count for all sources is checked before this source's own
        // CheckCountEnough.
        if (GameManager.Instance.User.videoAdsModel.remainCountTotal <= 0)
        {
            hideReason = VideoAdsTrackHideEntryReason.GlobalCountEnough;
            return false;
        }

        if (CheckCountEnough())
        {
            hideReason = VideoAdsTrackHideEntryReason.CountEnough;
            return false;
        }
        // Cooldown is tested after the count limits, so a source that has run out of views reports
        // CountEnough, not Countdown. AdsButtonColdDown relies on Countdown to show its timer.
        if (CheckColdDown())
        {
            hideReason = VideoAdsTrackHideEntryReason.Countdown;
            return false;
        }

        // Overrides may start a download as a side effect, so the later gates are reached only
        // once the resources are present.
        if (ResNotReady())
        {
            hideReason = VideoAdsTrackHideEntryReason.ResNotReady;
            return false;
        }

        if (AllTaskComplete())
        {
            hideReason = VideoAdsTrackHideEntryReason.AllTaskComplete;
            return false;
        }

        if (CheckTaskAnimationBlock())
        {
            hideReason = VideoAdsTrackHideEntryReason.TaskAnimationBlock;
            return false;
        }

        if (CheckAddFiveNotFirstTime())
        {
            hideReason = VideoAdsTrackHideEntryReason.AddFiveNotFirstTime;
            return false;
        }

        if (AddFiveFailTimesNotEnougth())
        {
            hideReason = VideoAdsTrackHideEntryReason.AddFiveFailTimesNotEnough;
            return false;
        }

        if (TimeLimitOneFail())
        {
            hideReason = VideoAdsTrackHideEntryReason.AddFiveTimeLimitOneFail;
            return false;
        }

        if (NoEnergyStartBox())
        {
            hideReason = VideoAdsTrackHideEntryReason.NoEnergyStartBox;
            return false;
        }

        if (FailTimeNotEnough())
        {
            hideReason = VideoAdsTrackHideEntryReason.FailTimeNotEnough;
            return false;
        }

        if (CountEnoughPerLevel())
        {
            hideReason = VideoAdsTrackHideEntryReason.CountEnoughPerLevel;
            return false;
        }

        if (BlockBranchLevel())
        {
            hideReason = VideoAdsTrackHideEntryReason.BranchLevel;
            return false;
        }

        return true;
    }

    public virtual bool CheckCheckServerClose()
    {
        return !HopVideoAds.instance.rewardedServerOn;
    }

    public virtual bool CheckGDPRBlock()
    {
        return !HopVideoAds.instance.gdprApproved;
    }

    /// <summary>
    /// Compares CurrMaxLevel + 1. With an unlock level of 10 the gate opens once CurrMaxLevel
    /// reaches 9, because 9 + 1 &lt; 10 is false.
    /// </summary>
    protected virtual bool CheckLevelNotEnough()
    {
        return GameManager.Instance.User.CurrMaxLevel + 1 < GetUnlockLevel();
    }

    protected virtual bool BlockBranchLevel()
    {
        return false;
    }

    protected virtual bool CheckCountEnough()
    {
        return false;
    }

    protected virtual bool CheckColdDown()
    {
        return false;
    }

    protected virtual bool CheckTaskAnimationBlock()
    {
        return false;
    }

    protected virtual bool CheckAddFiveNotFirstTime()
    {
        return false;
    }

    protected virtual bool AllTaskComplete()
    {
        return false;
    }

    protected virtual bool CheckPaid()
    {
        return NeadRecordPay() && GameManager.Instance.User.UserPaidBeforeLevel(GetUnlockLevel());
    }

    /// <summary>
    /// Called by subclasses once the reward is granted; it sends ClaimReward with the current
    /// hideReason.
    /// </summary>
    protected void TrackReward()
    {
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClaimReward, GetTrackSource(), GetAward(), hideReason);
    }

    protected virtual bool AddFiveFailTimesNotEnougth()
    {
        return false;
    }

    protected virtual bool TimeLimitOneFail()
    {
        return false;
    }

    protected virtual bool ResNotReady()
    {
        return false;
    }

    protected virtual bool NoEnergyStartBox()
    {
        return false;
    }

    protected virtual bool FailTimeNotEnough()
    {
        return false;
    }

    protected virtual bool CountEnoughPerLevel()
    {
        return false;
    }
}
