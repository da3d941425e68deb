using System;
using System.Collections.Generic;
using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;

public class MapTests
{
    // The map's tables as the editor keeps them (ConfCreator/Config/<table>.conf): a chain of three
    // tasks, the door that the second one builds, and the door's three skins.
    private static readonly Dictionary<string, string> Tables = new Dictionary<string, string>
    {
        { "TaskConfig", @"{""TaskConfig"": {
            ""T_CleanUp"": {""areaId"": ""Doorway"", ""active"": [], ""star"": 1, ""buildTime"": 0, ""icon"": ""CleanUp""},
            ""T_FixDoor"": {""areaId"": ""Doorway"", ""active"": [""T_CleanUp""], ""star"": 2, ""buildTime"": 0, ""icon"": ""FixDoor""},
            ""T_LayRug"": {""areaId"": ""Doorway"", ""active"": [""T_FixDoor""], ""star"": 2, ""buildTime"": 0, ""icon"": ""LayRug""}}}" },
        { "ObjectConfig", @"{""ObjectConfig"": {
            ""O_Door"": {""special"": false, ""active"": [""T_FixDoor""], ""show"": [], ""hide"": [], ""areaId"": ""Doorway"", ""skinId"": ""S_Door""}}}" },
        { "SkinConfig", @"{""SkinConfig"": {""S_Door"": {""objs"": [""O_Door""], ""SkinInfoId"": ""S_Door""}}}" },
        { "SkinInfoConfig", @"{""SkinInfoConfig"": {
            ""S_Door_0"": {""id"": ""S_Door"", ""index"": 0, ""initFree"": true, ""cutscene"": []},
            ""S_Door_1"": {""id"": ""S_Door"", ""index"": 1, ""initFree"": true, ""cutscene"": []},
            ""S_Door_2"": {""id"": ""S_Door"", ""index"": 2, ""initFree"": true, ""cutscene"": []}}}" },
        { "SkinGroupConfig", @"{""SkinGroupConfig"": {}}" },
    };

    [Fact]
    public void FinishingATaskSpendsItsStarsOpensTheNextAndBuildsItsObjectInTheChosenSkin()
    {
        string root = Path.Combine(Path.GetTempPath(), "map-test-" + Guid.NewGuid().ToString("N"));
        string confDir = Path.Combine(root, "data", "ConfCreator", "Config");
        Directory.CreateDirectory(confDir);
        Directory.CreateDirectory(Path.Combine(root, "save"));
        foreach (var table in Tables)
        {
            File.WriteAllText(Path.Combine(confDir, table.Key + ".conf"), table.Value);
        }
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(root, "data"));
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Path.Combine(root, "save"));
        try
        {
            Player.Reset();
            TaskConfig.Current.Init(true);
            MapObjectConfig.Current.Init(true);
            SkinConfig.Current.Init(true);

            // The map with its player and the door, as an area's art brings it in.
            UserModel user = UserModel.Create(true, null, UserDataDeserializeType.Local);
            user.StarInfo.AddStar(4, TrackGotSource.Cheat);
            MapManager map = new GameObject("MapManager").AddComponent<MapManager>();
            GameObject area = new GameObject("Doorway");
            new GameObject("O_Door").AddComponent<MapEnviromentObject>().transform.SetParent(area.transform, false);
            map.LoadDataOfGameObject(area, false);
            map.User = user;
            MapEnviromentObject door = map.GetMapEnviromentObject("O_Door");
            Assert.Equal(-1, door.CurrentSkinIndex);

            // Each task is started from the task list as its card does it (see StartTask).
            Assert.Equal(new List<string> { "T_CleanUp" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));
            StartTask(user, "T_CleanUp");
            Assert.Equal(new List<string> { "T_FixDoor" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));
            StartTask(user, "T_FixDoor");
            Assert.Equal(1, user.StarInfo.Star);
            Assert.Equal(new List<string> { "T_LayRug" }, user.GetTasks(TaskStatus.Active, TaskStatus.Build));

            // The skin panel on the new door: the third skin is tapped and kept.
            GameObject panelObject = new GameObject("SkinCustomizePanel", typeof(RectTransform));
            panelObject.SetActive(false);
            SkinCustomizePanel panel = panelObject.AddComponent<SkinCustomizePanel>();
            FieldFiller.FillComponent(panel, true, 0);
            panelObject.SetActive(true);
            SkinCustomizePanel.Current.Show("S_Door", true, SkinCustomizePanelEntry.Editer, 0);
            SkinChoiceItem[] choices = Array.FindAll(panel.GetComponentsInChildren<SkinChoiceItem>(), c => c.gameObject.activeInHierarchy);
            Assert.Equal(3, choices.Length);
            choices[2].OnClick();
            panel.OnConfirmClick();

            map.UpdateViews();
            Assert.Equal(2, user.GetSkinStatus("S_Door", false).CurrSkin);
            Assert.Equal(2, door.CurrentSkinIndex);
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(root, true);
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
