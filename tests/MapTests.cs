using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>A task done from the task list: its stars spent, its building cutscene played, its object built on
/// the map in the player's skin and the next task opened; a tap on the map away from the buttons.</summary>
public class MapTests : LaunchedGame
{
    [Fact]
    public void ATaskWithEnoughStarsSpendsThemPlaysItsCutsceneBuildsItsObjectAndOpensTheNext()
    {
        UserModel user = GameManager.Instance.User;
        MapEnviromentObject door = MapManager.Current.GetMapEnviromentObject("O_DoorwayDoor");
        Assert.Equal(-1, door.CurrentSkinIndex);
        MapPlayer.DoFirstTask();
        MapLevel.Win();
        door = MapManager.Current.GetMapEnviromentObject("O_DoorwayDoor");

        MapPlayer.OpenTaskList().OnButtonClick();
        World.RunUntil(() => CutsceneManager.Current.Has("Assets/Art/AbResources/Cutscence/Doorway/CS_DoorwayFixDoor.prefab", true), 300);
        Assert.Equal(HopEnvStatus.Cutscene, HopEnvController.Current.Status);
        Assert.Equal(0, user.StarInfo.Star);
        World.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Normal, 300);

        Assert.Equal(TaskStatus.Finish, user.GetTaskInfo("T_DoorwayFixDoor").Status);
        Assert.Equal(0, door.CurrentSkinIndex);
        Assert.True(door.CurrSkin.activeInHierarchy);
        Assert.Equal(new System.Collections.Generic.List<string> { "T_DoorwayLayRug" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));
    }

    [Fact]
    public void ATapOnTheMapAwayFromEveryButtonOpensNothing()
    {
        // the home button's hidden mark (zero scale) over the screen's corner, the notice's hidden items at its centre, where no button of the map stands
        InputFeed.Drag(100, 300, 100, 300);
        InputFeed.Drag(540, 960, 540, 960);
        Frames.Run(60);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
        Assert.False(MapUIInfo.Current.gameObject.activeSelf);
        foreach (Transform box in UIManager.Instance.GetHolderByType(UIHolderType.Box)) Assert.False(box.gameObject.activeSelf, box.name + " opened");
    }
}
