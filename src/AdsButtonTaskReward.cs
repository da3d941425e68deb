/*
 * An ad button inside a VideoAdsRewardBox that offers one more watch for the extra-tasks coin
 * reward. A press first runs the box's RewardWatchAnother step with the box's event block raised,
 * and only then starts the ad through the base class. A successful watch pays coins and plays the
 * box's coin animation; a failed watch closes the box. Each time the box is hidden,
 * ADS_BUTTON_HIDE is raised through EventManager.
 */
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;

public class AdsButtonTaskReward : AdsButton
{
    [SerializeField]
    private VideoAdsRewardBox _boxContainer;

    public const string ADS_BUTTON_HIDE = "ADS_BUTTON_HIDE";

    protected override string placement { get { return HopVideoAds.PLACEMENT_EXTRA_TASKS; } }

    protected override void Awake()
    {
        base.Awake();

        // HideContainerBox is attached to the base onHide event here and detached in OnDestroy, so
        // it runs only while this component exists.
        onHide += HideContainerBox;
    }

    void OnDestroy()
    {
        onHide -= HideContainerBox;
    }

    void HideContainerBox()
    {
        PopupPanelManager.Current.HideVideoAdsRewardBox(_boxContainer);
        EventManager.ExecuteEvent(ADS_BUTTON_HIDE);
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);

        if (succ)
        {
            GameManager.Instance.User.videoAdsModel.watchedCountTask++;

            UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, VideoAdsConfModel.Current.taskCoinsReward, false);
            GameManager.Instance.User.AddCash(VideoAdsConfModel.Current.taskCoinsReward, TrackGotSource.VideoAds);
            TrackReward();

            _boxContainer.DelayPlayCoinAnim();
        }
        else
        {
            // On failure the box closes at once and the visibility check below is skipped.
            HideContainerBox();

            return;
        }

        CheckVisibleAndSetActive(false);

        // Raises ADS_BUTTON_HIDE without closing the box, and only when CheckVisibleAndSetActive
        // has turned the button off.
        if (!gameObject.activeSelf)
            EventManager.ExecuteEvent(ADS_BUTTON_HIDE);
    }

    protected override void ShowAds()
    {
        // Presses are ignored while the box is blocked or its intro animation plays. blockEvent
        // stays true until RewardWatchAnother calls back, so repeat presses during that step are
        // dropped too.
        if (_boxContainer.blockEvent || _boxContainer.inAnimationIsPlaying)
            return;

        _boxContainer.blockEvent = true;
        _boxContainer.RewardWatchAnother(() =>
            {
                _boxContainer.blockEvent = false;

                base.ShowAds();
            });
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainCountTask <= 0;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfModel.Current.taskShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.TaskReward;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Diamond) + "." + VideoAdsConfModel.Current.taskCoinsReward;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.taskUnlockLevel;
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.taskNeadRecordPay;
    }
}
