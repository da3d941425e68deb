/*
 * Rewarded button that grants one energy. On success it counts the watch, flies a prop with amount
 * 1, adds one energy with source VideoAds and tracks the claim, and after any outcome it rechecks
 * visibility without tracking.
 */
using UnityEngine;
using QuabeRex;

public class AdsButtonEnergy : AdsButton
{
    [SerializeField]
    private FlyProp flyProp;

    protected override string placement { get { return "P1_ADD_LIFE"; } }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            GameManager.Instance.User.videoAdsModel.watchedCountEnergy++;
            // The fly amount matches AddEnergy(1) and the ".1" in GetAward.
            flyProp.item.num = 1;
            flyProp.Fly();
            GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.VideoAds);
            TrackReward();
        }

        CheckVisibleAndSetActive(false);
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfModel.Current.energyShowCountMax <= 0;
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainCountEnergy <= 0;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Energy) + ".1";
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.EnergyBox;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.energyUnlockLevel;
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.energyNeadRecordPay;
    }
}
