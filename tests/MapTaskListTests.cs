using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The task list that the map's home button opens (MapUIInfo's task panel), the add-star box of a
/// task the player has too few stars for, its tabs and the back button to the map.</summary>
public class MapTaskListTests : LaunchedGame
{
    [Fact]
    public void TheHomeButtonListsTheOpenTaskItsTabsSwitchAndBackReturnsToTheMap()
    {
        MapUITaskItem card = MapPlayer.OpenTaskList();
        Assert.True(MapUIInfo.Current.gameObject.activeSelf);
        Assert.Equal("Clean up the doorway", card.titleText.textStr);

        // its tabs: the characters' panel, and back to the tasks
        Assert.True(InputFeed.Click("toggles/characterInfo"));
        Frames.Run(120);
        Assert.Equal(HopEnvStatus.CharacterInfo, HopEnvController.Current.Status);
        Assert.True(InputFeed.Click("toggles/task"));
        Frames.Run(120);
        Assert.Equal(HopEnvStatus.Task, HopEnvController.Current.Status);

        MapUIInfo.Current.OnBackClick();
        Frames.Run(120);
        Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
        Assert.False(MapUIInfo.Current.gameObject.activeSelf);
        Assert.True(Object.FindObjectOfType<MapUINormal>() != null);
    }

    [Fact]
    public void ATaskOfMoreStarsThanThePlayerHasOpensTheAddStarBox()
    {
        MapPlayer.DoFirstTask();
        MapUITaskItem card = MapPlayer.OpenTaskList();
        Assert.Equal("T_DoorwayFixDoor", card.taskKey);

        card.OnButtonClick();
        Frames.Run(60);
        Assert.NotNull(Object.FindObjectOfType<AddStarBox>());
        Assert.Equal(TaskStatus.Active, GameManager.Instance.User.GetTaskInfo("T_DoorwayFixDoor").Status);
    }

    [Fact]
    public void TheCardSlidesInByWindow2InAndATapOnItOpensItsTask()
    {
        MapPlayer.OpenTaskList();
        Assert.True(InputFeed.Click("MapUITask/holder/item/content"));
        Frames.Run(5);
        Assert.NotEqual(TaskStatus.Active, GameManager.Instance.User.GetTaskInfo("T_DoorwayCleanUp").Status);
    }

    [Fact]
    public void ADoneTaskShowsItsNewTasksInTheNoticeAndMarksTheHomeButtonUntilItsClick()
    {
        ButtonHome home = Object.FindObjectOfType<ButtonHome>();
        Assert.True(Objects.OutOfView(home.caution.transform));
        Assert.All(Object.FindObjectsOfType<NewTaskPopupItem>(), item => Assert.True(Objects.OutOfView(item.transform)));
        MapPlayer.OpenTaskList().OnButtonClick();
        NewTaskPopupItem shown = null;
        World.RunUntil(() => (shown = System.Array.Find(Object.FindObjectsOfType<NewTaskPopupItem>(), item => item.TestState(NewTaskPopupItem.State.Show))) != null, 900);
        Assert.NotNull(shown);
        Assert.NotNull(shown.iconImage.sprite);
        Assert.False(Objects.OutOfView(shown.transform));
        World.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Normal, 600);
        Frames.Run(120);
        Assert.True(GameManager.Instance.User.NewTaskAvailable);
        Assert.False(Objects.OutOfView(home.caution.transform));

        Assert.True(InputFeed.Click("ButtonHome"));
        Assert.False(GameManager.Instance.User.NewTaskAvailable);
        Assert.DoesNotContain(Object.FindObjectsOfType<NewTaskPopupItem>(), item => item.TestState(NewTaskPopupItem.State.Show) || item.TestState(NewTaskPopupItem.State.Waiting));
        Assert.All(Object.FindObjectsOfType<NewTaskPopupItem>(), item => Assert.True(Objects.OutOfView(item.transform)));
        World.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Task, 300);
        MapUIInfo.Current.OnBackClick();
        Frames.Run(120);
        Assert.True(Objects.OutOfView(home.caution.transform));
    }

    [Fact]
    public void TheHomeButtonsCautionPlaysItsInClipThroughBeforeItsStillLoop()
    {
        ButtonHome home = Object.FindObjectOfType<ButtonHome>();
        MapPlayer.OpenTaskList().OnButtonClick();
        World.RunUntil(() => HopEnvController.Current.Status == HopEnvStatus.Normal && !Objects.OutOfView(home.caution.transform), 900);
        Assert.False(Objects.OutOfView(home.caution.transform));
        Assert.Equal(ButtonHome.CAUSION_ANIM_IN, home.caution.AnimationState.GetCurrent(0).Animation.Name);

        // the "in" clip (a second) plays through, then the "still" loop
        Frames.Run(10);
        Assert.Equal(ButtonHome.CAUSION_ANIM_IN, home.caution.AnimationState.GetCurrent(0).Animation.Name);
        World.RunUntil(() => home.caution.AnimationState.GetCurrent(0).Animation.Name == ButtonHome.CAUSION_ANIM_STILL, 60);
        Assert.Equal(ButtonHome.CAUSION_ANIM_STILL, home.caution.AnimationState.GetCurrent(0).Animation.Name);
    }
}
