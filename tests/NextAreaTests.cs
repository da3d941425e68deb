using Xunit;

/// <summary>The next area: finishing the Doorway's chain opens the Entrance and its first task.</summary>
public class NextAreaTests : LaunchedGame
{
    [Fact]
    public void FinishingTheDoorwayOpensTheEntranceAndItsFirstTask()
    {
        MapPlayer.DoFirstTask();
        MapPlayer.WinLevelOne();
        MapPlayer.DoFirstTask();
        Assert.False(MapManager.Current.mapArea["Entrance"].IsUnlock);

        MapPlayer.DoFirstTask();
        Assert.True(MapManager.Current.mapArea["Entrance"].IsUnlock);
        Assert.Equal("T_EntranceFixGate", MapPlayer.OpenTaskList().taskKey);
    }
}
