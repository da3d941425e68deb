using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The lives box (EnergyBox) that a start with no life left opens: a refill with too few coins leads to the coin
/// shop, and its ask button to the box that asks friends for lives (Popup/SendAndAskLifeBox). The lives and coins are
/// taken with the cheat panel's "-1 Life" and "Reset Cash".</summary>
[Collection("Engine")]
public class LivesTests : LaunchedGame
{
    private static EnergyBox StartWithNoLifeAndNoCoins()
    {
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        for (int i = 0; i < CommonConfig.energyMax; i++) Assert.True(InputFeed.Click("-1 Life"));
        Assert.True(InputFeed.Click("Reset Cash"));
        Assert.True(InputFeed.Click("closeButton"));
        Frames.Run(60);
        Object.FindObjectOfType<MapUINormal>().OnPlayClick();
        Frames.Run(120);
        Object.FindObjectOfType<LevelStart>().OnPlay();
        Frames.Run(120);
        return Object.FindObjectOfType<EnergyBox>();
    }

    [Fact]
    public void WithTooFewCoinsTheRefillLeadsToTheCoinShopAndSpendsNothing()
    {
        EnergyBox box = StartWithNoLifeAndNoCoins();
        Assert.NotNull(box);
        Assert.True(InputFeed.Click("buyButton"));
        Frames.Run(120);
        Assert.NotNull(Object.FindObjectOfType<DiamondShopBox>());
        Assert.Equal(0, GameManager.Instance.User.Cash);
        Assert.Equal(0, GameManager.Instance.User.EnergyStatus.Energy);
    }

    [Fact]
    public void TheAskButtonOpensTheBoxThatAsksFriendsForLives()
    {
        Assert.NotNull(StartWithNoLifeAndNoCoins());
        Assert.True(InputFeed.Click("countdownAskButton"));
        Frames.Run(120);
        Assert.NotNull(Object.FindObjectOfType<SendMessageBox>());
        Assert.Null(Object.FindObjectOfType<EnergyBox>());
    }
}
