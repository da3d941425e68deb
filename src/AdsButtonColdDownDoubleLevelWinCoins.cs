/*
 * Button on the level-win screen that doubles the coin reward. It fades in on Start through the
 * CanvasGroupFade on the same object, and on success asks the parent UILevelReward to double the
 * coins. It is hidden outright, with no tracking, on beach activity levels or when the hard-level
 * reward increase applies. The award string is "id.amount", with -1 as the amount when required
 * references are null.
 */
using QuabeRex;


public class AdsButtonColdDownDoubleLevelWinCoins : AdsButton
{
    /// <summary>
    /// Fetched from the same GameObject in Awake and used by Start and FadeAway without a null
    /// check.
    /// </summary>
    CanvasGroupFade _canvasFade;

    protected override string placement { get { return "DOUBLE_REWARDS"; } }

    protected override void Awake()
    {
        base.Awake();
        _canvasFade = GetComponent<CanvasGroupFade>();
    }

    void Start()
    {
        _canvasFade.FadeInAnim();
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            TrackReward();
            GameManager.Instance.User.videoAdsModel.watchedCountLevelWin++;
            // Requires a UILevelReward on this object or a parent.
            GetComponentInParent<UILevelReward>().DoubleCoins();
        }    
        CheckVisibleAndSetActive(false);
    }

    /// <summary>
    /// Disables clicks and fades the group out; the GameObject stays active.
    /// </summary>
    public void FadeAway()
    {
        _button.interactable = false;
        _canvasFade.FadeOutAnim();
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfModel.Current.levelWinShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.LevelWin;
    }

    public override string GetAward()
    {
        if(LevelTopBar.Current == null)
        {
            MTDebug.LogError("AdsButtonColdDownDoubleLevelWinCoins LevelTopBar.Current is null");
            return UserModel.GetSystemId(SysteItemType.Diamond) + ".-1";
        }

        if(VideoAdsConfModel.Current == null)
        {
            MTDebug.LogError("AdsButtonColdDownDoubleLevelWinCoins VideoAdsConfig.Current is null");
            return UserModel.GetSystemId(SysteItemType.Diamond) + ".-1";
        }

        // With CoinReward 50 and levelWinCoinsTimes 2, the amount part is 100.
        return UserModel.GetSystemId(SysteItemType.Diamond) + "." +
            LevelTopBar.Current.CoinReward * VideoAdsConfModel.Current.levelWinCoinsTimes;
    }

    protected override bool CheckCountEnough()
    {
        // Missing game state counts as out of views, which hides the button with reason
        // CountEnough.
        if (GameManager.Instance == null)
        {
            MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance is null]");
            return true;
        }            
            
        if (GameManager.Instance.User == null)
        {
            MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance.User is null]");
            return true;
        }
            

        if (GameManager.Instance.User.videoAdsModel == null)
        {
            MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance.User.videoAdsModel is null]");
            return true;
        }        

        return GameManager.Instance.User.videoAdsModel.remainCountLevelWin <= 0;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfModel.Current.LevelWinUnlockLevel;
    }

    public override void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        // This early exit skips all tracking and leaves hideReason as it was.
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel()
            || HardLevelController.Instance.NeedIncreaseHardLevelReward())
        {
            gameObject.SetActive(false);
            return;
        }

        base.CheckVisibleAndSetActive(sendTrack);
    }

    protected override bool BlockBranchLevel()
    {
        return !GameManager.Instance.CurrLevelStatus.IsMainOrBonusLevel();
    }

    protected override bool NeadRecordPay()
    {
        return VideoAdsConfModel.Current.levelWinTaskNeadRecordPay;
    }
}
