using System;
using EngineHost;
using Xunit;

/// <summary>The consent asked at the launch where it applies (GAME_CONSENT_APPLIES), before the map.</summary>
public class ConsentTests
{
    [Fact]
    public void WhereConsentAppliesTheLaunchWaitsForTheAgreementThenGoesToTheMapAndDoesNotAskAgain()
    {
        Environment.SetEnvironmentVariable("GAME_CONSENT_APPLIES", "1");
        try
        {
            using (new SaveFolder())
            {
                World.Launch();
                Assert.Equal("LauncherScene", Scenes.ActiveName);
                Assert.False(GameManager.Instance.isLaunched);
                GDPRConsentUI consent = UnityEngine.Object.FindObjectOfType<GDPRConsentUI>();
                Assert.True(consent.gameObject.activeInHierarchy);
                Assert.False(GDPRManager.Approved);

                consent.OnButtonAgreeClcik();
                Frames.Run(600);
                Assert.True(GDPRManager.Approved);
                Assert.Equal("MapScene", Scenes.ActiveName);
                Player.Quit();

                World.Launch();
                Assert.Equal("MapScene", Scenes.ActiveName);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_CONSENT_APPLIES", null);
        }
    }

    [Fact]
    public void WhereConsentAppliesTheAgreementLetsTheRewardedAdsLoadInTheSameRun()
    {
        Environment.SetEnvironmentVariable("GAME_CONSENT_APPLIES", "1");
        try
        {
            // the stand-in's getFunctionStatus turns the rewarded ads on
            using (new SaveFolder())
            using (new ServerStandIn(ServerStandIn.NoActivities))
            {
                World.Launch();
                Assert.False(HopVideoAds.instance.IsCachedRewarded());

                UnityEngine.Object.FindObjectOfType<GDPRConsentUI>().OnButtonAgreeClcik();
                Frames.Run(600);
                Assert.True(HopVideoAds.instance.IsCachedRewarded());
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_CONSENT_APPLIES", null);
        }
    }
}
