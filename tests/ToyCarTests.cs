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

    [Fact]
    public void TheCarChosenRacesAndTheGoalsReachedPayTheirAwards()
    {
        World.RunUntil(() => UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityIntroUI>() != null, 600);
        Assert.True(InputFeed.Click("joinButton"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("car2"));
        Frames.Run(60);
        Assert.Equal("You race car 2!", UnityEngine.Object.FindObjectOfType<ToyCarRacingActivityStartRaceUI>().carLabel.text);
        Assert.True(InputFeed.Click("okButton"));
        Frames.Run(60);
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
}

/// <summary>A toy-car race of one minute: when its time is up on the map, its end panel shows, and the race and its
/// entry go.</summary>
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
    }
}
