using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The Halloween event as its server's schedule runs it: its opening box at the launch, and its entry on the map
/// once the box is closed.</summary>
[Collection("Engine")]
public class HalloweenOpeningTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.Schedule(("Halloween_Event_A", 1008, -60, 10080, null)));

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
