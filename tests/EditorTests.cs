using System;
using System.IO;
using EngineHost;
using LevelEditor;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

public class EditorTests
{
    // The cell prefab that holds one of every property the test edits (the editor's prefab asset).
    private static void AddPropertyPrefab<T>(LECellView prefabCell) where T : LECellProperty
    {
        GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.transform.SetParent(prefabCell.transform, false);
        go.AddComponent<T>();
    }

    [Fact]
    public void EditedLevelIsSavedThroughLevelDBAndLoadsBackTheSame()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "editor-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            Player.Reset();
            Host.SceneSetup.RegisterAll();
            Scenes.Load("LevelEditorScene");
            LECellView prefabCell = LECellViewManager.Current.fullPropertyCellViewPrefab;
            AddPropertyPrefab<LEElement>(prefabCell);
            AddPropertyPrefab<LEObstacle>(prefabCell);
            new GameObject("OperationManager", typeof(RectTransform)).AddComponent<OperationManager>();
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
}
