using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The time-limited decor as its server's schedule runs it (house "house1"): its opening letter, whose button takes the
/// house's key into the user's data and shows the house's brief, and its entry on the map.</summary>
[Collection("Engine")]
public class TimeLimitedDecorOpeningTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("TimeLimitedDecor", 1013, 10080)
        .Replace("\"duration\"", "\"unlockHouseIds\": \"house1\", \"duration\""));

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
}

/// <summary>The Halloween event as its server's schedule runs it: its opening box at the launch, and its entry on the map
/// once the box is closed.</summary>
[Collection("Engine")]
public class HalloweenOpeningTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("Halloween_Event_A", 1008, 10080));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsOpeningBoxShowsAndClosedLeavesItsEntryOnTheMap()
    {
        Frames.Run(300);
        Assert.NotNull(HalloweenActivityMainUI.instance);
        Assert.True(InputFeed.Click("HalloweenIntroPopup/closeBtn"));
        Frames.Run(200);
        Assert.Null(HalloweenActivityMainUI.instance);
        Assert.NotNull(Object.FindObjectOfType<HalloweenActivityEntry>());
    }
}
