using System;
using System.Collections.Generic;
using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

public class MapTests
{
    [Fact]
    public void FinishingATaskSpendsItsStarsOpensTheNextAndBuildsItsObjectInTheChosenSkin()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "map-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            // The launch as StartTests has it, to the map of a new player: the Doorway area's tasks
            // (data/config: clean up, fix the door, lay the rug) and its door with three skins.
            World.Launch();
            Assert.Equal("MapScene", Scenes.ActiveName);
            UserModel user = GameManager.Instance.User;
            MapManager map = MapManager.Current;
            // The door as the Doorway area's art brings it in (the area's prefab here has no art).
            GameObject area = GameObject.Find("Doorway");
            new GameObject("O_DoorwayDoor").AddComponent<MapEnviromentObject>().transform.SetParent(area.transform, false);
            map.LoadDataOfGameObject(area, false);
            MapEnviromentObject door = map.GetMapEnviromentObject("O_DoorwayDoor");
            Assert.Equal(-1, door.CurrentSkinIndex);
            user.StarInfo.AddStar(3 - user.StarInfo.Star, TrackGotSource.Cheat);

            // Each task is started from the task list as its card does it (see StartTask).
            Assert.Equal(new List<string> { "T_DoorwayCleanUp" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));
            StartTask(user, "T_DoorwayCleanUp");
            Assert.Equal(new List<string> { "T_DoorwayFixDoor" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));
            StartTask(user, "T_DoorwayFixDoor");
            Assert.Equal(1, user.StarInfo.Star);
            Assert.Equal(new List<string> { "T_DoorwayLayRug" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));

            // The skin panel on the new door: the third skin is tapped and kept.
            GameObject panelObject = new GameObject("SkinCustomizePanel", typeof(RectTransform));
            panelObject.SetActive(false);
            SkinCustomizePanel panel = panelObject.AddComponent<SkinCustomizePanel>();
            FieldFiller.FillComponent(panel, true, 0);
            panelObject.SetActive(true);
            SkinCustomizePanel.Current.Show("S_DoorwayDoor", true, SkinCustomizePanelEntry.Editer, 0);
            SkinChoiceItem[] choices = Array.FindAll(panel.GetComponentsInChildren<SkinChoiceItem>(), c => c.gameObject.activeInHierarchy);
            Assert.Equal(3, choices.Length);
            choices[2].OnClick();
            panel.OnConfirmClick();

            map.UpdateViews();
            Assert.Equal(2, user.GetSkinStatus("S_DoorwayDoor", false).CurrSkin);
            Assert.Equal(2, door.CurrentSkinIndex);
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }

    // What MapUITaskItem's click does for an open task that takes no building time: the task's
    // stars are spent and the task is finished, which opens the tasks waiting for it.
    private static void StartTask(UserModel user, string taskId)
    {
        TaskItem item = TaskConfig.Current.GetItem(taskId);
        Assert.True(user.StarInfo.ReduceStar(item.starCost, UseStarSourceType.Task));
        user.GetTaskInfo(taskId).SetStatus(TaskStatus.Finish, true);
    }
}
