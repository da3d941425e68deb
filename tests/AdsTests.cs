using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The video-ad buttons with the server's ad settings (the stand-in's getIncentiveAdsConfig: isOpen on) and
/// no ad loaded (the ad network's stand-in fills none): each button takes its no-ad branch.</summary>
[Collection("Engine")]
public class AdsTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn();

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void WithTheAdsOpenAndNoAdLoadedTheStartBoxsAdButtonStaysHidden()
    {
        Assert.True(GameManager.Instance.User.videoAdsModel.config.isOpen);
        Assert.True(InputFeed.Click("ButtonPlay"));
        Frames.Run(120);
        LevelStart box = Object.FindObjectOfType<LevelStart>();
        Assert.NotNull(box);
        Assert.False(HopVideoAds.instance.IsCachedRewarded());
        Assert.False(box.GetComponentInChildren<AdsButtonStartBox>(true).gameObject.activeSelf);
        Assert.False(InputFeed.Click("_adsButton"));
    }
}
