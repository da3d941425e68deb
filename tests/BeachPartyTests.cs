using EngineHost;
using Xunit;

/// <summary>The beach levels (BranchLevelEvent) as the server schedules them with their level group: the entry on the map
/// and the intro box at the launch, its OK to the main box (wins in a row, shovels).</summary>
[Collection("Engine")]
public class BeachPartyTests : LaunchedGame
{
    private readonly ServerStandIn _server = new ServerStandIn(ServerStandIn.RunningAlone("BranchLevelEvent", 1004, 10080).Replace("\"duration\"", "\"levelGroup\": 1, \"duration\""));

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    [Fact]
    public void ItsIntroLeadsToItsMainBox()
    {
        for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<BeachActivityIntroUI>() == null; i++) Frames.Run(1);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BeachActivityEntry>());
        Assert.True(InputFeed.Click("BeachParty_ExplainPopup/okBtn"));
        Frames.Run(60);
        BeachActivityMainUI box = UnityEngine.Object.FindObjectOfType<BeachActivityMainUI>();
        Assert.Equal("Wins in a row: 0", box.winLabel.text);
        Assert.Equal("Shovels: 3", box.energyLabel.text);
    }
}
