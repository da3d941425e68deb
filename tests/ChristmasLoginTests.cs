using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The Christmas login as its server's schedule runs it from a minute ago for two weeks: its opening cutscene
/// on the map, its how-to, a level won from there, and the calendar that then stamps the day.</summary>
[Collection("Engine")]
public class ChristmasLoginTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ChristmasLogin", 1010, -60, 20160, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ALevelWonAfterTheOpeningStampsTheDayOnTheCalendar()
    {
        var controller = ActivityManager.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin);
        var model = controller.GetUserModel<ChristmasLoginActivityUserModel>();
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityPreUI>() != null, 900);
        Assert.True(model.isOpenCutsceneFinished);
        Assert.Equal(ActivityPeriod.Started, controller.GetPeriod());
        Assert.Equal(1, controller.GetAwardDay());

        // the how-to's button opens the start box of the map's level; won, the calendar opens with day 1 stamped
        WinALevelFromTheHowTo();
        ChristmasLoginActivityMainUI calendar = UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityMainUI>();
        Assert.NotNull(calendar);
        Assert.Equal(1, model.alreadyGetCount);
        Assert.True(calendar.loginItems[0].arrivedObj.activeSelf);
        Assert.True(calendar.loginItems[1].notArriveObj.activeSelf);
        // nothing more to stamp today
        Assert.False(controller.IsCanGetAward());
    }

    /// <summary>The how-to's button, the start box's play, a level won, its reward box tapped: on the map the calendar opens.</summary>
    private static void WinALevelFromTheHowTo()
    {
        MapLevel.Win(playButton: "letsGoBtn");
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityMainUI>() != null, 1800);
    }

    [Fact]
    public void TheDaysStampTakenIsKeptInTheSaveForTheNextStart()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityPreUI>() != null, 900);
        WinALevelFromTheHowTo();
        // the day's reward tapped: the calendar closes on the day's cutscene
        Frames.Run(300);
        Assert.True(InputFeed.Click("ChristmasLoginCalendar/reward"));
        Frames.Run(300);
        Player.Quit();

        // a new start reads the stamp back from user.db: no opening again, day 1 stamped and its cutscene played
        World.Launch();
        ChristmasLoginActivityUserModel model = null;
        World.RunUntil(() => (model = ActivityManager.Instance.GetUserModel<ChristmasLoginActivityUserModel>(ActivityType.ChristmasLogin)) != null && model.startTime > 0);
        Frames.Run(300);
        Assert.Equal(1, model.alreadyGetCount);
        Assert.True(model.cutsceneFinishStateList[0]);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityPreUI>());
        Assert.False(ActivityManager.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin).IsCanGetAward());
    }

    [Fact]
    public void ALevelOutOfMovesDuringTheEventOffersFiveMoreInTheChristmasBoxAndClosedIsLost()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityPreUI>() != null, 900);
        Assert.True(InputFeed.Click("closeBtn"));
        Frames.Run(60);
        UnityEngine.Random.InitState(0);
        LevelController level = MapLevel.Play();
        for (int move = 0; move < 3; move++) LevelEndTests.Swap(level, false);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<AddFiveStep>() != null, 300);
        Assert.Equal("ChristmasLoginAdd5", UnityEngine.Object.FindObjectOfType<AddFiveStep>().name);

        Assert.True(InputFeed.Click("ChristmasLoginAdd5/closeButton"));
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelStart>() != null, 900);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelStart>());
        Assert.Equal(0, ActivityManager.Instance.GetUserModel<ChristmasLoginActivityUserModel>(ActivityType.ChristmasLogin).alreadyGetCount);
    }
}

/// <summary>The Christmas login's end: a schedule that closes a minute after the launch; once it has passed, the closing
/// cutscene and the box of its awards (unlimited lives and one of each start prop), which a tap takes into the user's data.</summary>
[Collection("Engine")]
public class ChristmasLoginEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ChristmasLogin", 1010, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsWindowClosedItsAwardsAreTakenIntoTheUsersData()
    {
        var controller = ActivityManager.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin);
        var model = controller.GetUserModel<ChristmasLoginActivityUserModel>();
        UserModel user = GameManager.Instance.User;
        int squares = user.GetStartProp(StartPropType.Square, false);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollectAwardsView>() != null, 40000);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
        Assert.True(model.isCloseCutsceneFinished);

        Assert.True(InputFeed.Click("CollectAwardsView/mainContent"));
        Frames.Run(600);
        Assert.Equal(squares + 1, user.GetStartProp(StartPropType.Square, false));
        Assert.True(user.EnergyStatus.IsUnLimitEnergy);
    }
}

/// <summary>The Christmas login opened five days ago (five days open to stamp): each won level stamps the next day, up to
/// the fourth, whose calendar strikes day 4, shows its reward and closes on it as days 1-3 do.</summary>
[Collection("Engine")]
public class ChristmasLoginDaysTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ChristmasLogin", 1010, -5 * QuabeRex.Utils.TimeUtil.SECONDS_PER_DAY, 20160, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void FourLevelsWonStampTheFourthDayAndItsCalendarClosesOnItsReward()
    {
        var model = ActivityManager.Instance.GetUserModel<ChristmasLoginActivityUserModel>(ActivityType.ChristmasLogin);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityPreUI>() != null);
        Assert.True(InputFeed.Click("closeBtn"));
        Frames.Run(60);
        for (int day = 1; day <= 4; day++)
        {
            MapLevel.Win();
            World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityMainUI>() != null);
            Frames.Run(300);
            Assert.True(InputFeed.Click("ChristmasLoginCalendar/reward"));
            Frames.Run(300);
            Assert.Equal(day, model.alreadyGetCount);
            Assert.Null(UnityEngine.Object.FindObjectOfType<ChristmasLoginActivityMainUI>());
        }
        // the fourth day's cutscene played from its row (MCut E_Seasonal_Christmas_Day4)
        Assert.True(model.cutsceneFinishStateList[3]);
    }
}
