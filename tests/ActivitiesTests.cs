using System;
using System.IO;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The running activities as the game gets them at start from its server (the stand-in), whose schedule
/// runs the food truck from a minute ago for a day and the balloon from tomorrow on.</summary>
[Collection("Engine")]
public class ActivitiesTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_FoodTruck_B", 101, -60, 1440, null), ("DailyEvent_Balloon_A", 102, TimeUtil.SECONDS_PER_DAY, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtStartTheGameAsksTheServerForItsActivitiesAndKeepsTheRunningOne()
    {
        Assert.Contains("\"cmd\":\"getVaildActivityIDs\"", _server.Log.ToString());
        var controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
        Assert.NotNull(controller);
        Assert.Equal(ActivityPeriod.Started, controller.GetPeriod());
        Assert.Null(ActivityManager.Instance.GetController(ActivityType.DailyEvent_Balloon_A));

        MTJSONObject saved = MTJSON.Deserialize(File.ReadAllText(Path.Combine(Application.persistentDataPath, "activity_conf.db")));
        Assert.Single(saved.list);
        Assert.Equal(101, saved.list[0].GetInt("activityID"));
        Assert.Equal("DailyEvent_FoodTruck_B", saved.list[0].GetString("type"));
    }
}

/// <summary>The food truck as the server schedules it for a day: its opening cutscene, truck, entry and screen, a
/// scoop a won level, two spoons at the second, kept in the save, and 50 coins at the fifth.</summary>
[Collection("Engine")]
public class FoodTruckTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_FoodTruck_B", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void TheTruckOpensWithItsCutsceneCountsWonLevelsAndPaysItsRowsAtTheSecondAndFifthScoops()
    {
        var controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>() != null, 600);
        FoodTruckActivityMainUI box = UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>();
        // the opening cutscene has played (ReadyToStart no more), the truck and the entry are on the map
        Assert.Equal(ActivityStatus.Normal, controller.GetStatus());
        Assert.True(IcecreamCar.instance != null && IcecreamCar.instance.gameObject.activeInHierarchy);
        Assert.True(FoodTruckActivityEntry.Instance != null && FoodTruckActivityEntry.Instance.gameObject.activeInHierarchy);
        Assert.Equal("LV.2", box.giftBoxLevel.text);
        box.ClosePanel();
        Frames.Run(60);

        var model = controller.GetUserModel<FoodTruckActivityUserModel>();
        int spoons = GameManager.Instance.User.GetProp(PropsType.Spoon, true);
        MapLevel.Win();
        Assert.Equal(1, model.foodCount);
        MapLevel.Win();
        Assert.Equal(2, model.foodCount);
        Assert.Equal(spoons + 2, GameManager.Instance.User.GetProp(PropsType.Spoon, true));
        Player.Quit();
        World.Launch();
        Assert.Equal(spoons + 2, GameManager.Instance.User.GetProp(PropsType.Spoon, true));

        // three more scoops from the cheat panel (its button closes it): the fifth pays its row's 50 coins
        int cash = GameManager.Instance.User.Cash;
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        Assert.True(InputFeed.Type("_inputField", "3"));
        Assert.True(InputFeed.Click("Add Icecream"));
        Assert.Equal(5, ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B).GetUserModel<FoodTruckActivityUserModel>().foodCount);
        Assert.Equal(cash + 50, GameManager.Instance.User.Cash);
    }
}

/// <summary>A food truck scheduled for one minute: when its time is up on the map, its end cutscene plays and the
/// truck and its entry go.</summary>
[Collection("Engine")]
public class FoodTruckEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_FoodTruck_B", 201, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndOfItsTimeTheTruckLeavesWithItsEndCutscene()
    {
        var controller = ActivityManager.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<FoodTruckActivityMainUI>().ClosePanel();
        Assert.NotNull(IcecreamCar.instance);

        Frames.Run(4000);
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.True(controller.GetUserModel().isCloseCutsceneFinished);
        Assert.Null(IcecreamCar.instance);
        Assert.True(FoodTruckActivityEntry.Instance == null || !FoodTruckActivityEntry.Instance.gameObject.activeInHierarchy);
    }
}

/// <summary>The open present with one chest after one won level: its box, the chest opened over the level's reward
/// panel and its coins kept in the save.</summary>
[Collection("Engine")]
public class OpenPresentTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("OpenPresent", 201, -60, 1440, "\"awardCount\": 1")));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelOpensThePresentAndPaysItsCoins()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<OpenPresentActivityMainUI>() != null, 600);
        OpenPresentActivityMainUI box = UnityEngine.Object.FindObjectOfType<OpenPresentActivityMainUI>();
        Assert.NotNull(box);
        box.OnClosed();
        Frames.Run(60);

        int cash = GameManager.Instance.User.Cash;
        LevelEndTests.Swap(MapLevel.Play(), true);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<OpenGiftView>() != null, 900);
        Assert.Equal("Present opened!", UnityEngine.Object.FindObjectOfType<OpenGiftView>().GetComponentInChildren<UnityEngine.UI.Text>().text);
        int paid = cash + LevelTopBar.Current.CoinReward + 50;
        Assert.Equal(paid, GameManager.Instance.User.Cash);
        Player.Quit();
        World.Launch();
        Assert.Equal(paid, GameManager.Instance.User.Cash);
    }
}

/// <summary>The daily win: its box, a sticker for a won level, a reward it cannot pay refused and one it can traded
/// for coins kept in the save.</summary>
[Collection("Engine")]
public class DailyWinTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyWinEvent", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelsStickerIsTradedForTheRewardItPays()
    {
        World.RunUntil(() => DailyWinActivityMainUI.Instance != null, 600);
        DailyWinActivityMainUI.Instance.ClosePanel();
        Frames.Run(120);

        MapLevel.Win();
        World.RunUntil(() => DailyWinActivityMainUI.Instance != null, 600);
        var model = ActivityManager.Instance.GetController<DailyWinActivityController>(ActivityType.DailyWinEvent).GetUserModel<DailyWinActivityUserModel>();
        Assert.Equal(1, model.paperCount);
        Frames.Run(120);

        // the second reward costs three stickers: its button is off
        int cash = GameManager.Instance.User.Cash;
        Assert.False(InputFeed.Click("rewards/second/get"));
        Assert.Equal(1, model.paperCount);
        Assert.True(InputFeed.Click("rewards/first/get"));
        Frames.Run(300);
        Assert.Equal(0, model.paperCount);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
        Player.Quit();
        World.Launch();
        Assert.Equal(cash + 20, GameManager.Instance.User.Cash);
    }
}

/// <summary>The lucky streak: its box at start, a won level's streak on its box, put aside while the next level is
/// played.</summary>
[Collection("Engine")]
public class LuckyStreakTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_LuckyStreak", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelMakesTheStreakAndTheNextLevelPutsItAside()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>().ClosePanel();
        Frames.Run(60);
        var model = ActivityManager.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak).GetUserModel<LuckyStreakActivityUserModel>();

        MapLevel.Win();
        Assert.Equal(1, model.streakCount);
        PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("2");
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>() != null, 120);
        Frames.Run(60);
        Assert.Equal("1 win in a row! Keep going!", UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>().chatBubbleLabel.GetComponent<UnityEngine.UI.Text>().text);
        UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>().ClosePanel();
        Frames.Run(60);

        // the next level puts the streak aside as it starts: only its win gives it back, so a lost level ends it
        MapLevel.Play();
        Assert.Equal(0, model.streakCount);
        Assert.Equal(1, model.lastStreakCount);
    }

    // A won level, then the next one lost: its warning, kept playing (the Add5 box again), then given up breaks the streak.
    [Fact]
    public void TheNextLevelLostWarnsAndItsGiveUpBreaksTheStreak()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>().ClosePanel();
        Frames.Run(60);
        var controller = ActivityManager.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak);
        MapLevel.Win();
        Assert.Equal(1, controller.GetStreakCount(false));
        MapLevel.LoseLevelOneThroughTheWarning<LuckyStreakPomptAddFive>(false, true);
        Assert.Equal(0, controller.GetStreakCount(false));
    }

    // No streak yet: a lost level's refused moves lead straight to the retry box, no warning.
    [Fact]
    public void ALostLevelWithNoStreakHasNoWarning()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<LuckyStreakActivityMainUI>().ClosePanel();
        Frames.Run(60);
        UnityEngine.Random.InitState(0);   // the board as a fresh program draws it: its swaps of no red win nothing
        LevelController level = MapLevel.Play();
        for (int move = 0; move < 3; move++) LevelEndTests.Swap(level, false);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AddFiveStep>() != null, 300);
        Assert.True(InputFeed.Click("Add5/closeButton"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 900);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelStart>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<LuckyStreakPomptAddFive>());
    }
}

/// <summary>The guitar streak: its box at start, the musician on the map, a won level's streak on its box, put aside
/// while the next level is played.</summary>
[Collection("Engine")]
public class GuitarStreakTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("DailyEvent_GuitarStreak", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AWonLevelMakesTheStreakAndTheNextLevelPutsItAside()
    {
        World.RunUntil(() => GuitarStreakActivityMainUI.Instance != null, 600);
        Assert.NotNull(GuitarStreakActivityMapItem.Instance);
        GuitarStreakActivityMainUI.Instance.ClosePanel();
        Frames.Run(60);
        var model = ActivityManager.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak).GetUserModel<GuitarStreakActivityUserModel>();

        MapLevel.Win();
        Assert.Equal(1, model.streakCount);
        PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("2");
        World.RunUntil(() => GuitarStreakActivityMainUI.Instance != null, 120);
        Frames.Run(60);
        Assert.Equal("1 win in a row!", GuitarStreakActivityMainUI.Instance.streakLabel.GetComponent<UnityEngine.UI.Text>().text);
        GuitarStreakActivityMainUI.Instance.ClosePanel();
        Frames.Run(60);

        // the next level puts the streak aside as it starts: only its win gives it back, so a lost level ends it
        MapLevel.Play();
        Assert.Equal(0, model.streakCount);
        Assert.Equal(1, model.lastStreakCount);
    }

    // A won level, then the next one lost: its warning, kept playing (the Add5 box again), then given up breaks the streak.
    [Fact]
    public void TheNextLevelLostWarnsAndItsGiveUpBreaksTheStreak()
    {
        World.RunUntil(() => GuitarStreakActivityMainUI.Instance != null, 600);
        GuitarStreakActivityMainUI.Instance.ClosePanel();
        Frames.Run(60);
        var controller = ActivityManager.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak);
        MapLevel.Win();
        Assert.Equal(1, controller.GetStreakCount(false));
        MapLevel.LoseLevelOneThroughTheWarning<GuitarStreakPomptAddFive>(false, true);
        Assert.Equal(0, controller.GetStreakCount(false));
    }

    [Fact]
    public void AfterTwoWinsInARowTheNextLevelStartsWithTheStreaksBoostersOnTheBoard()
    {
        World.RunUntil(() => GuitarStreakActivityMainUI.Instance != null, 600);
        GuitarStreakActivityMainUI.Instance.ClosePanel();
        Frames.Run(60);
        MapLevel.Win();
        MapLevel.Win();

        // the third level: its start flies the guitar's two boosters onto the board, the square award as the cross bomb
        // its skin shows (GameConfig.GetBombType) and a colour bomb
        LevelController level = MapLevel.Play();
        Frames.Run(600);
        GridModel grid = level.level.currentGrid;
        int cross = 0, colour = 0;
        for (int r = 0; r < grid.rowSpan; r++)
            for (int c = 0; c < grid.colSpan; c++)
            {
                ElementModel e = grid.GetCellAt(r, c) != null ? grid.GetCellAt(r, c).element : null;
                if (e != null && e.type == ElementType.Bomb && e.subType == (int)BombType.Cross) cross++;
                if (e != null && e.isColorBomb) colour++;
            }
        Assert.Equal(1, cross);
        Assert.Equal(1, colour);
    }
}
