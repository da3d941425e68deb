using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The Halloween event as its server's schedule runs it: its opening box's OK to its own map (MapType.Halloween),
/// the map's play button to a level of its first stage, won, back on its map a stage further, and the stage's award once its
/// two levels are won.</summary>
[Collection("Engine")]
public class HalloweenEventTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("Halloween_Event_A", 1008, 10080));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsLevelsWonOnItsMapMoveItsStageOnAndPayItsAward()
    {
        Frames.Run(300);
        var model = ActivityManager.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A).GetUserModel<HalloweenActivityUserModel>();
        Assert.True(InputFeed.Click("HalloweenIntroPopup/okBtn"));
        WaitForItsMap();
        Assert.Equal(MapType.Halloween, GameManager.Instance.User.CurrentMap);
        Assert.Equal("1-1", HalloweenActivityMapUI.Instance.levelLabel.text);
        WinItsLevel();
        Assert.Equal(1, model.winCount);
        Assert.Equal(3, model.energyLeft);
        Assert.Equal("1-2", HalloweenActivityMapUI.Instance.levelLabel.text);

        // the stage's last level: its award paid, its box shown; closed, the next stage
        int cash = GameManager.Instance.User.Cash;
        int levelCoins = WinItsLevel();
        Assert.Equal(cash + levelCoins + HalloweenActivityConfig.Current.GetAwards(0)[0].num, GameManager.Instance.User.Cash);
        Assert.True(model.GetIsGotPeriodAwards(0));
        for (int i = 0; i < 600 && Object.FindObjectOfType<OpenGiftView>() == null; i++) Frames.Run(1);
        Object.FindObjectOfType<OpenGiftView>().OnClick();
        for (int i = 0; i < 600 && model.period == 0; i++) Frames.Run(1);
        Assert.Equal(1, model.period);
        Assert.Equal("2-1", HalloweenActivityMapUI.Instance.levelLabel.text);

        // the award's coins are in the save: a new start has them
        int saved = GameManager.Instance.User.Cash;
        World.Launch();
        Assert.Equal(saved, GameManager.Instance.User.Cash);
    }

    private static void WaitForItsMap()
    {
        for (int i = 0; i < 1200 && !(HalloweenActivityMapUI.Instance != null && GameManager.Instance.isMapScene() && !LoadingTips.Instance.isLoading); i++) Frames.Run(1);
        Frames.Run(300);
    }

    // the level's coins
    private static int WinItsLevel()
    {
        LevelController level = LevelEndTests.PlayFrom("levelBtn");
        Assert.True(GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel());
        LevelEndTests.Swap(level, true);
        for (int i = 0; i < 900 && Object.FindObjectOfType<UILevelReward>() == null; i++) Frames.Run(1);
        int coins = LevelTopBar.Current.CoinReward;
        Object.FindObjectOfType<UILevelReward>().OnClick();
        for (int i = 0; i < 900 && Scenes.ActiveName != "MapScene"; i++) Frames.Run(1);
        WaitForItsMap();
        return coins;
    }
}

/// <summary>The Halloween event's end while the player is on its map: a schedule that closes a minute after the launch;
/// once it has passed, the alert that the event is over, and after it the way back to the home map.</summary>
[Collection("Engine")]
public class HalloweenEventEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("Halloween_Event_A", 1008, 1));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsWindowClosedOnItsMapTheAlertLeadsBackHome()
    {
        Frames.Run(300);
        Assert.True(InputFeed.Click("HalloweenIntroPopup/okBtn"));
        for (int i = 0; i < 1200 && HalloweenActivityMapUI.Instance == null; i++) Frames.Run(1);
        Assert.Equal(MapType.Halloween, GameManager.Instance.User.CurrentMap);

        for (int i = 0; i < 40000 && Object.FindObjectOfType<Alert>() == null; i++) Frames.Run(1);
        Alert alert = Object.FindObjectOfType<Alert>();
        Assert.NotNull(alert);
        Assert.Equal(LangConfig.Current.GetLangByKey("Halloween_Event_End"), alert.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(ActivityPeriod.Closed, ActivityManager.Instance.GetPeriod(ActivityType.Halloween_Event_A));
        Assert.True(InputFeed.Click("btnOK"));
        for (int i = 0; i < 1200 && GameManager.Instance.User.CurrentMap == MapType.Halloween; i++) Frames.Run(1);
        Assert.Equal(MapType.House, GameManager.Instance.User.CurrentMap);
    }
}
