using System;
using System.IO;
using System.Text;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

/// <summary>The boosters of the level's bottom bar, used on the board as the player does.</summary>
[Collection("Engine")]
public class BoostersTests : IDisposable
{
    private readonly string _saveDir = Path.Combine(Path.GetTempPath(), "boosters-test-" + Guid.NewGuid().ToString("N"));

    public BoostersTests()
    {
        Directory.CreateDirectory(_saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", _saveDir);
        World.Launch();
    }

    public void Dispose()
    {
        LevelEditor.LevelEditorController.testLevelConf = null;
        Player.Reset();
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
        Directory.Delete(_saveDir, true);
    }

    // A 5x5 board of five colours with no three in a line; new pieces fall from the top row.
    static string LevelJson()
    {
        StringBuilder cells = new StringBuilder();
        for (int r = 0; r < 5; r++)
        {
            for (int c = 0; c < 5; c++)
            {
                if (cells.Length > 0) cells.Append(',');
                cells.Append("{\"element\":{\"type\":1,\"color\":" + ((r * 2 + c) % 5 + 1) + "}");
                if (r == 4) cells.Append(",\"generatorId\":1");
                cells.Append('}');
            }
        }
        return "{\"id\":1,\"moves\":20,\"starScores\":[100,200,300],"
            + "\"targets\":[{\"element\":{\"type\":1,\"color\":1},\"weight\":10}],"
            + "\"seeds\":[{\"id\":0,\"grids\":[{\"id\":0,\"startRow\":0,\"startCol\":0,\"rowSpan\":5,\"colSpan\":5,"
            + "\"cameraRowCount\":5,\"cameraColCount\":5,\"cells\":[" + cells + "]}],"
            + "\"generators\":[{\"id\":1,\"elements\":[{\"type\":1,\"weight\":1,\"useCustom\":true,\"colorWeight\":[0,1,1,1,1,1]}]}]}]}";
    }

    /// <summary>The test board played as BoardTests does, up to where it takes the player's input.</summary>
    internal static LevelController PlayTestLevel()
    {
        LevelEditor.LevelEditorController.testLevelConf = new LevelConfig(MTJSON.Deserialize(LevelJson()).dict);
        LevelEditor.LevelEditorController.testLevelSeed = 0;
        GameManager.Instance.GotoLevelScene(1);
        for (int i = 0; i < 600 && LevelController.Current == null; i++) Frames.Run(1);
        LevelController level = LevelController.Current;
        for (int i = 0; i < 900 && !level.IsOperatable(true); i++) Frames.Run(1);
        return level;
    }

    internal static LevelBottomBarItem BarItem(PropsType type)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<LevelBottomBarItem>(), i => i.type == type);
    }

    [Fact]
    public void SpoonFromTheBottomBarTappedOnACellClearsItsPieceAndIsSpent()
    {
        UserModel user = GameManager.Instance.User;
        user.LevelStatus.Reset(6);   // level 6 reached: the spoon (data/config PropConf) is unlocked
        user.AddProp(PropsType.Spoon, 2, TrackGotSource.Cheat);
        LevelController level = PlayTestLevel();
        GridModel grid = level.level.currentGrid;
        ElementModel target = grid.GetCellAt(2, 2).element;

        // The bar's spoon button, then a tap on the board's cell (2,2).
        BarItem(PropsType.Spoon).OnCliked();
        Assert.Equal(PropsType.Spoon, LevelBottomBar.Current.ActiveProp);
        Vector3 screen = Camera.main.WorldToScreenPoint(level.currGridView.transform.TransformPoint(new Vector3(2, 2, 0)));
        InputFeed.Drag(screen.x, screen.y, screen.x, screen.y);
        Frames.Run(150);

        Assert.True(target.isDead);
        Assert.NotNull(grid.GetCellAt(2, 2).element);
        Assert.Equal(1, user.GetProp(PropsType.Spoon, true));
        Assert.Equal(PropsType.None, LevelBottomBar.Current.ActiveProp);
    }
}
