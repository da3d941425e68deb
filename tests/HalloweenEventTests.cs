using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The Halloween event as its server's schedule runs it: its opening box's OK to its own map (MapType.Halloween),
/// the map's play button to a level of its first stage, won, back on its map a stage further, and the stage's award once its
/// two levels are won; its levels lost, its attempts spent and bought back.</summary>
[Collection("Engine")]
public class HalloweenEventTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("Halloween_Event_A", 1008, -60, 10080, null)));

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
        MapLevel.Win(null, "levelBtn");
        WaitForItsMap();
        Assert.Equal(1, model.winCount);
        Assert.Equal(3, model.energyLeft);
        Assert.Equal("1-2", HalloweenActivityMapUI.Instance.levelLabel.text);

        // the stage's last level: its award paid, its box shown; closed, the next stage
        int cash = GameManager.Instance.User.Cash;
        int levelCoins = MapLevel.Win(null, "levelBtn");
        WaitForItsMap();
        Assert.Equal(cash + levelCoins + HalloweenActivityConfig.Current.GetAwards(0)[0].num, GameManager.Instance.User.Cash);
        Assert.True(model.GetIsGotPeriodAwards(0));
        World.RunUntil(() => Object.FindObjectOfType<OpenGiftView>() != null, 600);
        Object.FindObjectOfType<OpenGiftView>().OnClick();
        World.RunUntil(() => model.period != 0, 600);
        Assert.Equal(1, model.period);
        Assert.Equal("2-1", HalloweenActivityMapUI.Instance.levelLabel.text);

        // the award's coins are in the save: a new start has them
        int saved = GameManager.Instance.User.Cash;
        World.Launch();
        Assert.Equal(saved, GameManager.Instance.User.Cash);
    }

    // A level lost on its map: its moves out, its +5 box (Halloween_Add5) refused, the attempts-lost warning
    // (Halloween_AttemptsLostPopup), kept playing (the +5 box again) or given up (the retry box, one attempt gone); the last
    // attempt lost goes straight back to the map, where the play button opens the candies box (Halloween_BuyCandies) and its
    // refill is paid in coins.
    [Fact]
    public void ItsAttemptsSpentByLostLevelsAreBoughtBackWithCoins()
    {
        Frames.Run(300);
        var model = ActivityManager.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A).GetUserModel<HalloweenActivityUserModel>();
        Assert.True(InputFeed.Click("HalloweenIntroPopup/okBtn"));
        WaitForItsMap();
        LevelController level = MapLevel.Play("levelBtn", startSeed: true);
        Assert.Equal(2, model.energyLeft);

        RunOutOfMoves(level);
        Assert.True(InputFeed.Click("Halloween_Add5/closeButton"));
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<HalloweenPromptQuitLevel>());
        Assert.True(InputFeed.Click("keepButton"));
        Frames.Run(120);
        Assert.NotNull(Object.FindObjectOfType<AddFiveStep>());
        GiveUp();
        Assert.NotNull(Object.FindObjectOfType<LevelStartHalloween>());
        Assert.Equal(2, model.energyLeft);

        // the retry spends the second attempt, its loss the third: the stage's wins are gone, and so is the retry box
        level = Retry(level);
        Assert.Equal(1, model.energyLeft);
        RunOutOfMoves(level);
        Assert.True(InputFeed.Click("Halloween_Add5/closeButton"));
        GiveUp();
        level = Retry(level);
        Assert.Equal(0, model.energyLeft);
        RunOutOfMoves(level);
        Assert.True(InputFeed.Click("Halloween_Add5/closeButton"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("quitButton"));
        World.RunUntil(() => Scenes.ActiveName == "MapScene" && HalloweenActivityMapUI.Instance != null && !LoadingTips.Instance.isLoading, 1200);
        Frames.Run(600);
        Assert.Equal(0, model.energyLeft);
        // the map loaded anew after the level shows the attempts again in place of the lives
        Assert.IsType<HalloweenActivityEnergyPropertyView>(UserInfo.Current.energyPropertyView);

        // no attempt left: the play button opens the candies box; its refill costs energyPrice coins
        Assert.True(InputFeed.Click("levelBtn"));
        Frames.Run(60);
        Assert.NotNull(HalloweenActivityBuyEnergyUI.instance);
        Assert.Null(Object.FindObjectOfType<LevelStartHalloween>());
        int cash = GameManager.Instance.User.Cash;
        Assert.True(InputFeed.Click("Halloween_BuyCandies/outOfEnergy/buyButton"));
        Frames.Run(120);
        Assert.Equal(3, model.energyLeft);
        Assert.Equal(cash - HalloweenActivityConfig.Current.energyPrice, GameManager.Instance.User.Cash);
        Assert.Null(HalloweenActivityBuyEnergyUI.instance);
    }

    // A quit from the settings bar after a move: the attempts-lost warning in place of the level's own quit box; its quit
    // loses the level (the retry box).
    [Fact]
    public void AQuitAfterAMoveInItsLevelWarnsThatTheAttemptIsLost()
    {
        Frames.Run(300);
        Assert.True(InputFeed.Click("HalloweenIntroPopup/okBtn"));
        WaitForItsMap();
        LevelEndTests.Swap(MapLevel.Play("levelBtn", startSeed: true), false, true);
        SettingsBar.Current.OnQuitClick();
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<HalloweenPromptQuitLevel>());
        Assert.Null(Object.FindObjectOfType<LevelQuit>());
        Assert.True(InputFeed.Click("quitButton"));
        World.RunUntil(() => Object.FindObjectOfType<LevelStartHalloween>() != null, 900);
        Assert.NotNull(Object.FindObjectOfType<LevelStartHalloween>());
    }

    // the level's moves (set to one, the cheat panel's Set Moves) spent on swaps that match none of its red target, until its +5 box shows
    private static void RunOutOfMoves(LevelController level)
    {
        MapPlayer.Cheat("1", "Set Moves");
        while (level.level.moves > 0 && Object.FindObjectOfType<AddFiveStep>() == null) LevelEndTests.Swap(level, false, true);
        World.RunUntil(() => Object.FindObjectOfType<AddFiveStep>() != null, 300);
        Assert.NotNull(Object.FindObjectOfType<AddFiveStep>());
    }

    // the retry box's play: the level anew, its board from the engine's random numbers at their start seed (as PlayFrom)
    private static LevelController Retry(LevelController lost)
    {
        Random.InitState(0);
        Assert.True(InputFeed.Click("buttonRetry"));
        World.RunUntil(() => LevelController.Current != lost, 600);
        LevelController level = LevelController.Current;
        World.RunUntil(() => level.PlayStep == LevelPlayStep.Playing && level.IsOperatable(), 900);
        return level;
    }

    // the +5 box refused again, the warning's quit: the level is lost (the retry box)
    private static void GiveUp()
    {
        Object.FindObjectOfType<AddFiveStep>().OnClose();
        Frames.Run(60);
        Assert.True(InputFeed.Click("quitButton"));
        World.RunUntil(() => Object.FindObjectOfType<LevelStartHalloween>() != null, 900);
        Frames.Run(60);
    }

    private static void WaitForItsMap()
    {
        World.RunUntil(() => HalloweenActivityMapUI.Instance != null && GameManager.Instance.isMapScene() && !LoadingTips.Instance.isLoading, 1200);
        Frames.Run(300);
    }
}

/// <summary>The Halloween event's end while the player is on its map: a schedule that closes a minute after the launch;
/// once it has passed, the alert that the event is over, and after it the way back to the home map.</summary>
[Collection("Engine")]
public class HalloweenEventEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("Halloween_Event_A", 1008, -60, 1, null)));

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
        World.RunUntil(() => HalloweenActivityMapUI.Instance != null, 1200);
        Assert.Equal(MapType.Halloween, GameManager.Instance.User.CurrentMap);

        World.RunUntil(() => Object.FindObjectOfType<Alert>() != null, 40000);
        Alert alert = Object.FindObjectOfType<Alert>();
        Assert.NotNull(alert);
        Assert.Equal(LangConfig.Current.GetLangByKey("Halloween_Event_End"), alert.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(ActivityPeriod.Closed, ActivityManager.Instance.GetPeriod(ActivityType.Halloween_Event_A));
        Assert.True(InputFeed.Click("btnOK"));
        World.RunUntil(() => GameManager.Instance.User.CurrentMap != MapType.Halloween, 1200);
        Assert.Equal(MapType.House, GameManager.Instance.User.CurrentMap);
    }
}
