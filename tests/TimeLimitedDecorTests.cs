using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The time-limited decor (house "house1"): its opening letter, whose button takes the house's key and shows
/// its brief, its entry; the brief's button into the house's own map (MapType.house1) with its HUD and the inspiration
/// in place of the stars, the HUD's play button to the main level with pieces that carry inspiration, swaps that take
/// them, won, and back in the house with the inspiration the level collected added.</summary>
[Collection("Engine")]
public class TimeLimitedDecorTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("TimeLimitedDecor", 1013, -60, 10080, "\"unlockHouseIds\": \"house1\"")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheLettersButtonTakesTheHousesKeyAndShowsItsBrief()
    {
        Frames.Run(300);
        var controller = ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor);
        TimeLimitedDecorHouseInfo house = controller.GetDefaultHouseInfo();
        Assert.Equal("house1", house.config.houseId);
        Assert.NotNull(Object.FindObjectOfType<TimeLimitedDecorActivityOpenMailUI>());
        Assert.False(house.gotHouseKey);

        Assert.True(InputFeed.Click("getKeyBtn"));
        Frames.Run(120);
        Assert.True(house.gotHouseKey);
        Assert.Null(Object.FindObjectOfType<TimeLimitedDecorActivityOpenMailUI>());
        Assert.NotNull(Object.FindObjectOfType<TimeLimitedDecorActivityHouseBriefUI>());
        Assert.NotNull(Object.FindObjectOfType<TimeLimitedDecorActivityEntry>());
    }

    [Fact]
    public void ALevelWonFromItsHouseBringsThePlayerBackToItWithTheLevelsInspiration()
    {
        EnterTheHouse();
        Assert.Equal(MapType.house1, GameManager.Instance.User.CurrentMap);
        Assert.NotNull(TimeLimitedDecorMapController.Current);
        Assert.NotNull(MapManager.Current.GetMapEnviromentObject("O_tld_1_1"));
        Assert.NotNull(Object.FindObjectOfType<TimeLimitedDecoActivityInspirationPropertyView>());
        var house = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        Assert.Equal(0, house.inspiration);

        LevelController level = MapLevel.Play("playBtn", startSeed: true);
        int carrying = 0;
        foreach (var row in level.level.currentGrid.cells) foreach (CellModel cell in row) if (cell != null && cell.element != null && cell.element.hasInspiration) carrying++;
        Assert.Equal(TimeLimitedDecorActivityCommonConf.Instance.initialInspirationElemCount, carrying);
        // swaps that take a piece carrying inspiration (or else match no red), then one that matches the target's reds
        for (int move = 0; move < 2 && level.levelLog.inspiration == 0; move++)
        {
            var pairs = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange);
            SwapablePair pick = pairs.Find(pair => Takes(pair.activeMatchInfo, pair.passiveCell, pair) || Takes(pair.passiveMatchInfo, pair.activeCell, pair))
                ?? pairs.Find(pair => !LevelEndTests.IsRed(pair.activeMatchInfo) && !LevelEndTests.IsRed(pair.passiveMatchInfo));
            Vector3 from = MapLevel.ScreenPointOf(level, pick.activeCell), to = MapLevel.ScreenPointOf(level, pick.passiveCell);
            InputFeed.Drag(from.x, from.y, to.x, to.y);
            Frames.Run(150);
            World.RunUntil(() => level.IsOperatable(), 600);
        }
        Assert.True(level.levelLog.inspiration > 0);
        if (level.PlayStep == LevelPlayStep.Playing && Object.FindObjectOfType<UILevelReward>() == null) LevelEndTests.Swap(level, true);
        World.RunUntil(() => Object.FindObjectOfType<UILevelReward>() != null, 900);
        int carried = level.levelLog.inspiration;
        Object.FindObjectOfType<UILevelReward>().OnClick();
        World.RunUntil(() => Scenes.ActiveName == "MapScene", 900);
        WaitForTheHouse();
        Assert.Equal(MapType.house1, GameManager.Instance.User.CurrentMap);
        Assert.True(carried > 0);
        Assert.Equal(carried, house.inspiration);
        // the house's map made anew, its area with its object and task marker (the map before the level ended with its scene)
        Assert.NotNull(MapManager.Current.GetMapEnviromentObject("O_tld_1_1"));
        Assert.True(InputFeed.Click("tld_1_1"));
        Frames.Run(300);
        // the decorating panel's confirm spends the level's inspiration on the house's object
        Assert.True(InputFeed.Click("confirmButton"));
        Frames.Run(300);
        Assert.True(house.GetHouseInfo("house1").IsObjUnlocked("tld_1_1"));
        // (the house's one object bought completes it, and the activity's end clears what inspiration is left)
        Assert.True(house.inspiration < carried);
    }

    [Fact]
    public void AHouseObjectThatCostsMoreInspirationThanHeldAsksForALevel()
    {
        EnterTheHouse();
        Assert.True(InputFeed.Click("tld_1_1"));
        Frames.Run(300);
        Assert.True(InputFeed.Click("confirmButton"));
        Frames.Run(300);
        Assert.NotNull(Object.FindObjectOfType<TimeLimitedDecorActivityAddInspirationPromptUI>());
        Assert.True(InputFeed.Click("TimeLimitedAddInspiration/playBtn"));
        Frames.Run(300);
        Assert.NotNull(Object.FindObjectOfType<LevelStart>());
    }

    // a match at one cell of the swap takes the piece the other cell sends there and those it lines up with
    private static bool Takes(MatchInfo match, CellModel sender, SwapablePair pair)
    {
        return match != null && (Carries(sender) || match.matchCells.Exists(cell => cell != pair.activeCell && cell != pair.passiveCell && Carries(cell)));
    }

    private static bool Carries(CellModel cell)
    {
        return cell.element != null && cell.element.hasInspiration;
    }

    // the opening letter's key taken, the house's brief's go
    internal static void EnterTheHouse()
    {
        Frames.Run(300);
        Assert.True(InputFeed.Click("getKeyBtn"));
        Frames.Run(120);
        Assert.True(InputFeed.Click("goBtn"));
        WaitForTheHouse();
    }

    internal static void WaitForTheHouse()
    {
        World.RunUntil(() => TimeLimitedDecoActivityMapUI.Instance != null && GameManager.Instance.isMapScene() && !LoadingTips.Instance.isLoading, 1200);
        Frames.Run(300);
    }
}

/// <summary>The time-limited decor house's progress (house "house1", its one object tld_1_1): the object bought with
/// inspiration (the cheat panel's Add Inspiration 200) moves the house's progress to its TLDActivityFeedBack row, whose
/// text the progress box shows until it closes by itself; the object is the player's, kept in the save over a restart.</summary>
[Collection("Engine")]
public class TimeLimitedDecorProgressTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("TimeLimitedDecor", 1013, -60, 10080, "\"unlockHouseIds\": \"house1\"")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AnObjectBoughtShowsTheHousesProgressAndIsKeptInTheSave()
    {
        TimeLimitedDecorTests.EnterTheHouse();
        MapPlayer.Cheat("", "Add Inspiration 200");
        Assert.True(InputFeed.Click("tld_1_1"));
        Frames.Run(300);
        Assert.True(InputFeed.Click("confirmButton"));
        Frames.Run(30);

        TimeLimitedDecorFeedBackView box = Object.FindObjectOfType<TimeLimitedDecorFeedBackView>();
        Assert.NotNull(box);
        Assert.Equal(LangConfig.Current.GetLangByKey("TLD_FeedBack_1"), box.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Frames.Run(300);
        Assert.Null(Object.FindObjectOfType<TimeLimitedDecorFeedBackView>());
        // the house complete closes the event, and once the box has closed its closing cutscene for a complete house plays
        Assert.True(ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor).GetUserModel().isCloseCutsceneFinished);

        // the program closed and started again on the same save folder
        Player.Quit();
        World.Launch();
        Assert.True(GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>().GetHouseInfo("house1").IsObjUnlocked("tld_1_1"));
        Assert.True(GameManager.Instance.User.GetSkinStatus("tld_1_1", false).IsOwnSkin(0));
    }

    [Fact]
    public void TheHouseDoneTextComesOnlyWhenTheProgressReachesItsRow()
    {
        // TLDActivityFeedBack's one row (1.0): a house half done, or done already before the unlock, has no text
        var feedback = TimeLimitedDecorActivityFeedbackConf.Current;
        Assert.Equal(string.Empty, feedback.GetFeedbackContent(0f, 0.5f));
        Assert.Equal(string.Empty, feedback.GetFeedbackContent(1f, 1f));
        Assert.Equal(LangConfig.Current.GetLangByKey("TLD_FeedBack_1"), feedback.GetFeedbackContent(0.5f, 1f));
    }
}

/// <summary>A time-limited decor of one minute whose time runs out while the player is in its house: its end box, whose
/// button takes the player home to the houses list (the house failed), whose back leads to the home map, where the
/// closing cutscene for an unfinished house plays and the entry goes.</summary>
[Collection("Engine")]
public class TimeLimitedDecorEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("TimeLimitedDecor", 1013, -60, 1, "\"unlockHouseIds\": \"house1\"")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndInItsHouseTheEndBoxTakesThePlayerHomeAndTheClosingCutscenePlays()
    {
        TimeLimitedDecorTests.EnterTheHouse();
        var controller = ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor);
        World.RunUntil(() => Object.FindObjectOfType<TimeLimitedDecoActivityEndPromptUI>() != null, 6000);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.True(InputFeed.Click("TimeLimitedEndPromptPanel/confirmBtn"));
        World.RunUntil(() => GameManager.Instance.User.CurrentMap == MapType.House, 1200);
        Frames.Run(600);
        Assert.Equal(HopEnvStatus.TimeLimitedDecorUIMap, HopEnvController.Current.Status);
        TimeLimitedDecorActivityHouseItemUI card = Object.FindObjectOfType<TimeLimitedDecorActivityHouseItemUI>();
        Assert.Equal("house1", card.houseInfo.config.houseId);

        Assert.True(InputFeed.Click("MapUIInfo/backButton"));
        World.RunUntil(() => controller.GetUserModel().isCloseCutsceneFinished, 1200);
        Assert.True(controller.GetUserModel().isCloseCutsceneFinished);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
        Assert.Null(Object.FindObjectOfType<TimeLimitedDecorActivityEntry>());
    }
}
