using Xunit;

/// <summary>The next area: finishing the Doorway's chain opens the Entrance and its first task, a task that
/// builds for an hour (its free speed-up ends it with its end-of-building cutscene).</summary>
public class NextAreaTests : LaunchedGame
{
    [Fact]
    public void FinishingTheDoorwayOpensTheEntranceAndItsFirstTask()
    {
        MapPlayer.DoFirstTask();
        MapLevel.Win();
        MapPlayer.DoFirstTask();
        Assert.False(MapManager.Current.mapArea["Entrance"].IsUnlock);

        MapPlayer.DoFirstTask();
        Assert.True(MapManager.Current.mapArea["Entrance"].IsUnlock);
        Assert.Equal("T_EntranceFixGate", MapPlayer.OpenTaskList().taskKey);
    }

    [Fact]
    public void TheEntrancesGateBuildsAndItsFreeSpeedUpEndsItWithItsCutscene()
    {
        UserModel user = GameManager.Instance.User;
        MapPlayer.DoFirstTask();
        MapLevel.Win();
        MapPlayer.DoFirstTask();
        MapPlayer.DoFirstTask();

        MapPlayer.DoFirstTask();
        Assert.Equal(TaskStatus.Build, user.GetTaskInfo("T_EntranceFixGate").Status);
        MapEnviromentObject gate = MapManager.Current.GetMapEnviromentObject("O_EntranceGate");
        Assert.Equal(-1, gate.CurrentSkinIndex);

        MapPlayer.OpenTaskList().OnButtonClick();
        string cutscene = "Assets/Art/AbResources/Cutscence/Entrance/CS_EntranceFixGate.prefab";
        World.RunUntil(() => CutsceneManager.Current.Has(cutscene, true), 300);
        Assert.True(CutsceneManager.Current.Has(cutscene, true));
        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_EntranceFixGate").Status);
        World.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Normal, 300);
        Assert.Equal(0, gate.CurrentSkinIndex);
        Assert.Equal("T_EntrancePlantFlowers", MapPlayer.OpenTaskList().taskKey);
    }
}
