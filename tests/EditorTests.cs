using System;
using System.IO;
using System.Reflection;
using EngineHost;
using LevelEditor;
using QuabeRex.Utils;
using UnityEngine;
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
            for (int i = 0; i < 600 && !(LevelEditorController.current != null && LevelEditorController.levelModel.isValid); i++) Frames.Run(1);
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
