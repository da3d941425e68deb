using System;
using System.IO;
using System.Reflection;
using EngineHost;
using LevelEditor;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class EditorTests
{
    // The editor's model, level database and open level live in statics made once a run (they outlive its
    // scene); a new start has none, so each test's save folder is the one they use.
    private static void FreshEditor()
    {
        typeof(LevelEditorController).GetField("_model", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void EditedLevelIsSavedThroughLevelDBAndLoadsBackTheSame()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "editor-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            World.Fresh();
            FreshEditor();
            Host.SceneSetup.RegisterAll();
            Scenes.Load("LevelEditorScene");
            Frames.Run(2);

            LevelEditorController editor = LevelEditorController.current;
            LELevelModel level = LevelEditorController.levelModel;
            Assert.True(editor.OpenLevel(7));
            Frames.Run(2);

            // A cell's element and obstacle, the moves and a target.
            LECellView cell = editor.grid.GetCell(0, 0);
            cell.GetProperty<LEElement>().SetData(ElementType.Jelly, 0, ElementColor.Blue);
            LEObstacle obstacle = LECellViewManager.Current.CreateCellProperty<LEObstacle>();
            obstacle.Deserialize(MTJSON.Deserialize("{\"obstacle\": {\"type\": 3, \"color\": 2}}"));
            cell.AddProperty(obstacle);
            level.SetMoves(33);
            LELevelTarget target = new GameObject("Target").AddComponent<LELevelTarget>();
            target.type = ItemType.Obstacle;
            target.subtype = (int)ObstacleType.Chain;
            target.color = ElementColor.ANY;
            target.amount = 5;
            level.SetTargets(new[] { target });

            level.Save();
            Assert.True(LevelEditorController.db.WriteLevelData(level.id, level.data));
            Assert.True(File.Exists(Path.Combine(saveDir, "LevelEditor/Versions/Current/Levels/7.conf")));

            editor.CloseCurrentLevel();
            Assert.True(editor.OpenLevel(7));
            Frames.Run(2);

            MTJSONObject cellData = editor.grid.GetCell(0, 0).Serialize();
            Assert.Equal((int)ElementType.Jelly, cellData["element"]["type"].i);
            Assert.Equal((int)ElementColor.Blue, cellData["element"]["color"].i);
            Assert.Equal((int)ObstacleType.Chain, cellData["obstacle"]["type"].i);
            Assert.Equal(ElementType.Jelly, editor.grid.GetCell(0, 1).GetProperty<LEElement>().type);
            Assert.Null(editor.grid.GetCell(0, 1).GetProperty<LEObstacle>());
            Assert.Equal(33, level.GetMoves());
            LELevelTarget loaded = new GameObject("Loaded").AddComponent<LELevelTarget>();
            level.GetTarget(1, loaded);
            Assert.Equal(ItemType.Obstacle, loaded.type);
            Assert.Equal((int)ObstacleType.Chain, loaded.subtype);
            Assert.Equal(5, loaded.amount);
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }

    [Fact]
    public void FromTheLaunchedGameTheEditorsDrawItemButtonLoadsTheBrushThatDrawsOnTheGrid()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "editor-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(saveDir, "LevelEditor"));
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        // a designer who logged in before on this machine (no level server answers a new login)
        File.WriteAllText(Path.Combine(saveDir, "LevelEditor/preferences.dat"), "{\"dataVersion\": 2, \"lastUsername\": \"designer\", \"lastVersion\": 1}");
        try
        {
            World.Launch();
            FreshEditor();
            GameManager.Instance.GotoLevelEditorScene(0);
            World.RunUntil(() => LevelEditorController.current != null && LevelEditorController.levelModel.isValid, 600);
            Frames.Run(2);
            LECellView cell = LevelEditorController.current.grid.GetCell(4, 6);
            Assert.Null(cell.GetProperty<LEObstacle>());

            Assert.True(InputFeed.Click("DrawItemPretzel"));
            InputFeed.Drag(540, 960, 620, 960);

            MTJSONObject cellData = cell.Serialize();
            Assert.Equal((int)ObstacleType.Pretzel, cellData["obstacle"]["type"].i);
            Assert.Equal((int)ElementType.Jelly, cellData["element"]["type"].i);
        }
        finally
        {
            Player.Reset();
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }
}

/// <summary>The level editor entered from the launched game (the cheat panel's editor button), up to where its
/// designer works on the level it opens.</summary>
internal static class EditorRun
{
    /// <summary>With the designer remembered in the save folder (the editor logs them in again without a password).</summary>
    internal static void OpenAsRememberedDesigner()
    {
        string folder = Path.Combine(Environment.GetEnvironmentVariable("GAME_SAVE_DIR"), "LevelEditor");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "preferences.dat"), "{\"dataVersion\": 2, \"lastUsername\": \"designer\", \"lastVersion\": 1}");
        Open();
        WaitForLevel();
    }

    /// <summary>The editor's scene, at its login when no designer is remembered.</summary>
    internal static void Open()
    {
        typeof(LevelEditorController).GetField("_model", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        PopupPanelManager.Current.ShowCheatBox();
        Frames.Run(30);
        Assert.True(InputFeed.Click("levelEditorBtn"));
        World.RunUntil(() => LevelEditorController.current != null, 600);
        Frames.Run(10);
    }

    internal static void WaitForLevel()
    {
        World.RunUntil(() => LevelEditorController.levelModel.isValid, 600);
        Frames.Run(2);
    }

    internal static string Shown(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    /// <summary>The draw item picked (from every draw item when the bar has none of its name) and drawn from one
    /// screen point to another.</summary>
    internal static void Draw(string item, float x1, float y1, float x2, float y2)
    {
        if (GameObject.Find("commonDrawItems/" + item) == null) Assert.True(InputFeed.Click("buttonAllDrawItems"));
        Assert.True(InputFeed.Click(item));
        Frames.Run(2);
        InputFeed.Drag(x1, y1, x2, y2);
    }

    /// <summary>The level tab's save (its alert closed).</summary>
    internal static void Save()
    {
        Assert.True(InputFeed.Click("tabLevel"));
        Assert.True(InputFeed.Click("panelLevel/buttonSave"));
        Frames.Run(2);
        Assert.Equal(string.Format("Save level({0}) successfully!", LevelEditorController.levelModel.id), Shown("messageText"));
        Assert.True(InputFeed.Click("LEAlertPanel"));
    }
}

/// <summary>The editor's level list: each level's row with its tags, the level's own tags added and removed.</summary>
[Collection("Engine")]
public class EditorLevelListTests : LaunchedGame
{
    [Fact]
    public void TheListShowsTheSavedLevelWithItsTagsAndATagIsAddedAndRemoved()
    {
        EditorRun.OpenAsRememberedDesigner();
        EditorRun.Draw("DrawItemPretzel", 540, 960, 620, 960);
        EditorRun.Save();
        Assert.True(InputFeed.Click("panelLevel/buttonLevel"));
        Frames.Run(10);
        Assert.Equal("1", EditorRun.Shown("LevelItem0/textLevel"));
        Assert.Equal("designer", EditorRun.Shown("LevelItem0/textAuthor"));
        Assert.Contains("[pretzel]", EditorRun.Shown("LevelItem0/textTags"));

        Assert.True(InputFeed.Type("InputNewTag", "easy,blue"));
        Assert.Equal("easy,blue", LevelEditorController.db.ReadLevelMetaData(1)["currUserTags"].s);
        Assert.Equal("blue", EditorRun.Shown("Tag_1/textTag"));
        Assert.True(InputFeed.Click("Tag_0/buttonDelTag"));
        Assert.Equal("blue", LevelEditorController.db.ReadLevelMetaData(1)["currUserTags"].s);
        Assert.Equal("blue", EditorRun.Shown("Tag_0/textTag"));
        Assert.Null(GameObject.Find("Tag_1"));
    }
}

/// <summary>The editor's config panel: the moves and a target set there and saved with the level.</summary>
[Collection("Engine")]
public class EditorConfigPanelTests : LaunchedGame
{
    [Fact]
    public void MovesAndATargetSetInThePanelAreSaved()
    {
        EditorRun.OpenAsRememberedDesigner();
        Assert.True(InputFeed.Click("tabConfig"));
        Assert.Equal("20", GameObject.Find("InputMoves").GetComponent<InputField>().text);
        Assert.True(InputFeed.Type("InputMoves", "25"));
        Assert.True(InputFeed.Click("Target2"));
        Assert.True(InputFeed.Click("TargetPretzel"));
        Assert.True(InputFeed.Type("Target2/InputAmount", "12"));
        Assert.True(InputFeed.Click("LELevelConfigPanel/buttonSave"));
        EditorRun.Save();

        MTJSONObject level = LevelEditorController.db.ReadLevelData(1);
        Assert.Equal(25, level["moves"].i);
        MTJSONObject target = level["targets"].list[1];
        Assert.Equal((int)ItemType.Obstacle, target["type"].i);
        Assert.Equal((int)ObstacleType.Pretzel, target["subType"].i);
        Assert.Equal(12, target["num"].i);
    }

    [Fact]
    public void MultipleDropStartMovesEndingInACommaAreSaved()
    {
        EditorRun.OpenAsRememberedDesigner();
        Assert.True(InputFeed.Click("tabConfig"));
        Assert.True(InputFeed.Click("multipleDropView/Title/Toggle"));
        Assert.True(InputFeed.Type("InputStartMove", "3,8,"));
        Assert.True(InputFeed.Click("LELevelConfigPanel/buttonSave"));
        Assert.Null(GameObject.Find("LELevelConfigPanel/buttonSave"));
        Assert.Equal(new[] { 3, 8, 0 }, LevelEditorController.levelModel.GetMultiDropInitCounts());
    }
}

/// <summary>Every draw item of the editor: a level drawn with five kinds, saved, and test-played to its end.</summary>
[Collection("Engine")]
public class EditorDrawItemsTests : LaunchedGame
{
    [Fact]
    public void ALevelOfFiveKindsDrawnIsSavedAndTestPlayedToItsEnd()
    {
        EditorRun.OpenAsRememberedDesigner();
        Assert.True(InputFeed.Click("tabConfig"));
        Assert.True(InputFeed.Type("InputMoves", "1"));
        Assert.True(InputFeed.Click("LELevelConfigPanel/buttonSave"));
        Assert.True(InputFeed.Click("tabEditor"));
        EditorRun.Draw("DrawItemPretzel", 400, 1060, 600, 1060);
        EditorRun.Draw("DrawItemChain", 400, 960, 600, 960);
        EditorRun.Draw("DrawItemBombHorizontal", 400, 860, 500, 860);
        EditorRun.Draw("DrawItemCupCake", 700, 860, 800, 860);
        EditorRun.Draw("DrawItemDyeRugRed", 700, 760, 800, 760);
        EditorRun.Save();
        string saved = MTJSON.Serialize(LevelEditorController.db.ReadLevelData(1));
        foreach (string kind in new[] { "\"obstacle\":{\"type\":1", "\"obstacle\":{\"type\":3", "\"element\":{\"type\":2,\"subType\":1", "\"element\":{\"type\":3", "\"dyeRug\":1" })
            Assert.Contains(kind, saved.Replace(" ", ""));

        Assert.True(InputFeed.Click("tabEditor"));
        Assert.True(InputFeed.Click("buttonTest"));
        World.RunUntil(() => LevelController.Current != null, 600);
        LevelController level = LevelController.Current;
        World.RunUntil(() => level.PlayStep == LevelPlayStep.Playing && level.IsOperatable(), 900);
        Assert.Equal(1, level.level.moves);
        SwapablePair pick = Engine.Instance.GetAllSwapablePairs(level.level.currentGrid.activeRange)[0];
        Vector3 from = MapLevel.ScreenPointOf(level, pick.activeCell), to = MapLevel.ScreenPointOf(level, pick.passiveCell);
        InputFeed.Drag(from.x, from.y, to.x, to.y);
        World.RunUntil(() => level.PlayStep == LevelPlayStep.Ended, 900);
        Assert.Equal(LevelPlayStep.Ended, level.PlayStep);
        Assert.Equal(0, level.level.moves);
    }

    [Fact]
    public void ALevelWithACollectionDrawnIsTestPlayed()
    {
        EditorRun.OpenAsRememberedDesigner();
        Assert.True(InputFeed.Click("tabEditor"));
        EditorRun.Draw("DrawItemCollectionToyDuck", 400, 960, 600, 960);
        EditorRun.Save();
        Assert.Contains("\"collection\":{\"type\":2", MTJSON.Serialize(LevelEditorController.db.ReadLevelData(1)).Replace(" ", ""));
        Assert.True(InputFeed.Click("tabEditor"));
        Assert.True(InputFeed.Click("buttonTest"));
        World.RunUntil(() => LevelController.Current != null, 600);
        LevelController level = LevelController.Current;
        World.RunUntil(() => level.PlayStep == LevelPlayStep.Playing && level.IsOperatable(), 900);
        Assert.Equal(LevelPlayStep.Playing, level.PlayStep);
        Grid grid = level.currGridView;
        Assert.NotNull(grid.GetCollection(grid.model.collections[0]));
    }
}
