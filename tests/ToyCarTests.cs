using System;
using EngineHost;
using UnityEngine.UI;
using Xunit;

/// <summary>The toy-car race as the server schedules it for a day: its intro box at the launch, a car chosen, its entry
/// and box; its score (the cheat panel's Add Toy Car Score) pays the awards of the goals it reaches on the next map
/// visit, kept in the save.</summary>
[Collection("Engine")]
public class ToyCarTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ToyCarEvent", 201, -60, 1440, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    /// <summary>From the intro box at the launch, car 2 chosen and its box closed.</summary>
    internal static void JoinCar2()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("joinButton"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("car2"));
        Frames.Run(60);
        Assert.Equal("You race car 2!", UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityStartRaceUI>().carLabel.text);
        Assert.True(InputFeed.Click("okButton"));
        Frames.Run(60);
    }

    [Fact]
    public void TheCarChosenRacesAndTheGoalsReachedPayTheirAwards()
    {
        JoinCar2();
        Assert.True(InputFeed.Click("ToyCarRacingEntry(Clone)(Clone)"));
        Frames.Run(60);
        ToyCarRacingActivityMainUI box = UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityMainUI>();
        Assert.Equal("Car 2", box.carLabel.text);
        Assert.Equal("Next prize at 1", box.nextAwardLabel.text);
        box.OnClose();
        Frames.Run(60);

        int cash = GameManager.Instance.User.Cash;
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        CheatPanel panel = UnityEngine.Object.FindObjectOfType<CheatPanel>();
        panel._inputField.text = "12";
        panel.onButtonClick(Array.Find(panel.GetComponentsInChildren<Button>(), b => b.GetComponentInChildren<Text>() != null && b.GetComponentInChildren<Text>().text == "Add Toy Car Score").gameObject);
        Frames.Run(30);
        MapLevel.Win();
        int paid = GameManager.Instance.User.Cash;
        Assert.True(paid >= cash + 130);
        var model = ActivityManager.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        Assert.Equal(2, model.personalAwardsReached);
        Assert.Empty(model.pendingAwards);
        Player.Quit();
        World.Launch();
        Assert.Equal(paid, GameManager.Instance.User.Cash);
    }

    /// <summary>The other cars' teams (a racer of each group the new player's group names; the player in the
    /// first's place) gain pillows as the race's minutes pass, shown in the box's standing.</summary>
    [Fact]
    public void TheOtherCarsMoveOverTheRacesTimeInTheStanding()
    {
        JoinCar2();
        var model = ActivityManager.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        Assert.Equal(new[] { 4, 3, 4 }, model.teams.ConvertAll(t => t.racers.Count));
        int before = model.GetTeamScore(model.teams[0]);
        Assert.True(before > 0);

        Frames.Run(3 * 3600);
        Assert.True(InputFeed.Click("ToyCarRacingEntry(Clone)(Clone)"));
        Frames.Run(60);
        Assert.True(model.GetTeamScore(model.teams[0]) > before);
        var standing = model.GetStanding();
        Text[] lines = UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityMainUI>().teamLabels;
        Assert.Equal("1. Car " + standing[0].carId + ": " + model.GetTeamScore(standing[0]) + " pillows", lines[0].text);
        Assert.True(model.GetTeamScore(standing[0]) >= model.GetTeamScore(standing[1]));
        Assert.Equal("3. Car " + standing[2].carId + ": " + model.GetTeamScore(standing[2]) + " pillows", lines[2].text);
    }
}

/// <summary>A toy-car race of one minute: when its time is up on the map, its end panel shows, and the race and its
/// entry go; with no car joined, no team award.</summary>
[Collection("Engine")]
public class ToyCarEndTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("ToyCarEvent", 201, -60, 1, null)));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void AtTheEndItsEndPanelShowsAndTheRaceGoes()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityIntroUI>() != null, 600);
        UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityIntroUI>().OnClose();
        Frames.Run(60);
        var controller = ActivityManager.Instance.GetController(ActivityType.ToyCarEvent);

        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityEndPanel>() != null);
        ToyCarRacingActivityEndPanel end = UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityEndPanel>();
        Assert.NotNull(end);
        Frames.Run(600);
        end.BoxOverlayClick();
        Frames.Run(600);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityEndPanel>());
        Assert.Equal(ActivityPeriod.Closed, controller.GetPeriod());
        Assert.Null(UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityEntry>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<CollectAwardsView>());
    }

    /// <summary>A car joined: the end panel closed pays the award of the place its car finished, once; a quit
    /// while the panel showed pays it on the next start.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheEndPanelClosedPaysThePlaceOfThePlayersCar(bool quitOnThePanel)
    {
        ToyCarTests.JoinCar2();
        var model = ActivityManager.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityEndPanel>() != null);
        int place = model.GetPlace();
        int cash = GameManager.Instance.User.Cash;
        if (quitOnThePanel)
        {
            Player.Quit();
            World.Launch();
            World.RunUntil(() => UnityEngine.Object.FindObjectOfType<CollectAwardsView>() != null, 900);
        }
        else
        {
            Frames.Run(600);
            UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityEndPanel>().BoxOverlayClick();
            Frames.Run(600);
        }

        Assert.Equal(cash + ToyCarActivityConfig.Current.teamAwards[place - 1][0].num, GameManager.Instance.User.Cash);
        Assert.Equal(LangConfig.Current.GetLangByKey("ToyCar_Place" + place), UnityEngine.Object.FindObjectOfType<CollectAwardsView>().title.GetComponent<Text>().text);
    }
}
