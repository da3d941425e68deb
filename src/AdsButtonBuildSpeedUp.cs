/*
 * Rewarded-video button that shortens the build time of the TaskInfo given to it by its owner. The
 * label shows the configured number of hours. A successful ad counts the watch, subtracts the
 * configured seconds from SBuildTime and tracks the claim, and the button then rechecks its
 * visibility without tracking.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class AdsButtonBuildSpeedUp : AdsButton
{
    [HideInInspector]
    public TaskInfo taskInfo;

    [SerializeField]
    private Text _text;

    protected override string placement { get { return "SHORTEN_BUILD_TIME"; } }

    protected override void Awake()
    {
        base.Awake();
        // The label is formatted once in Awake, so later changes to the config do not reach it.
        _text.text = string.Format(LangConfig.Current.GetLangByKey("timeDisplay.hours"), VideoAdsConfModel.Current.buildingSpeedUpHours);
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            GameManager.Instance.User.videoAdsModel.watchedCountBuildingSpeedUp++;
            // taskInfo must be set before the ad completes. The amount taken off comes from
            // buildingSpeedUpSecs, not from the hours shown on the label.
            taskInfo.SBuildTime -= VideoAdsConfModel.Current.buildingSpeedUpSecs;
            TrackReward();
        }

        // Runs after both success and failure, so the button hides once its remaining count
        // reaches zero.
        CheckVisibleAndSetActive(false);
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainCountBuildingSpeedUp <= 0;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfModel.Current.buildingSpeedUpCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.BuildingSpeedUp;
    }

    public override string GetAward()
    {
        return "BuildingSpeedUp." + VideoAdsConfModel.Current.buildingSpeedUpHours;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.buildingSpeedUpUnlockLevel;
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.buildingSpeedUpTaskNeadRecordPay;
    }
}
